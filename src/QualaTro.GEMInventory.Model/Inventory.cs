/*
 * Data shapes for inventory items and for the requests and responses around adding them, plus
 * ownership, partnership, credit sale, count and upload records. An add request bundles the item
 * with its ownership, partnership and image records. The response reports an HTTP status, a
 * message and a separate success flag for each insert or notify step. The types carry settable
 * properties, and the only computed members are ClearCost and ClearPrice.
 */
using System.Net;

namespace QualaTro.GEMInventory.Model
{
    public class InventoryItem
    {
        public string ID { get; set; }
        public ItemType Type { get; set; }
        public GemCategory GemCategory { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public Shape Shape { get; set; }
        public ItemState CurrentState { get; set; }
        public ItemState OriginalState { get; set; }
        /// <summary>
        /// Clarity, intensity and treatment are free text here, not the Clarity, Intensity and
        /// Treatment enums.
        /// </summary>
        public string Clarity { get; set; }
        public string Intensity { get; set; }
        public string Treatment { get; set; }
        public string Size { get; set; }
        public string CounrtyOfOrigin { get; set; }
        public string LocationOfOrigin { get; set; }
        /// <summary>
        /// Nullable, unlike CurrentWeightInCarat, so an item can have no recorded original weight.
        /// </summary>
        public double? OriginalWeightInCarat { get; set; }
        public double CurrentWeightInCarat { get; set; }
        /// <summary>
        /// Cost and price are stored as text and read as numbers only through ClearCost and
        /// ClearPrice.
        /// </summary>
        public string Cost { get; set; }
        public string Price { get; set; }
        /// <summary>
        /// double.TryParse uses the current culture and yields 0 for null, empty or non-numeric
        /// text, so "1250.5" gives 1250.5 and "n/a" gives 0, which looks the same as a real zero.
        /// </summary>
        public double ClearCost => double.TryParse(Cost, out double cost) ? cost : 0;
        public double ClearPrice => double.TryParse(Price, out double price) ? price : 0;
        public bool HidePriceWhenDisplay { get; set; }
        public bool HasCertificate { get; set; }
        public string CertificateID { get; set; }
        public string Image { get; set; }
        public string VideoFilePath { get; set; }
        public bool HasAPartnership { get; set; }
        public string PartnershipID { get; set; }
        public string AddedBy { get; set; }
        public DateTime AddedDateTime { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
    }

    public class InventoryItemImage
    {
        public string ItemId { get; set; }
        public string ItemImage { get; set; }
    }

    /// <summary>
    /// Reduced form of an item holding only ID, type, description, current weight and image, which
    /// is the list the inventory page loads.
    /// </summary>
    public class InventoryItemForDisplay
    {
        public string ID { get; set; }
        public ItemType Type { get; set; }
        public string Description { get; set; }
        public double CurrentWeightInCarat { get; set; }
        public string Image { get; set; }
    }

    public class AddInventoryRequest
    {
        public InventoryItem NewInventoryItem { get; set; }
        public AddOwnershipRequst NewInventoryItemOwnership { get; set; }
        public AddPartnershipRequest NewInventoryItemPartnership { get; set; }
        public List<InventoryItemImage> NewInventoryItemImages { get; set; }
    }

    public class AddInventoryResponce
    {
        /// <summary>
        /// Leaves StatusCode at 0, which is no named status, and every flag false, for callers or
        /// serializers that set the properties afterwards.
        /// </summary>
        public AddInventoryResponce() { }

        /// <summary>
        /// Sets only status and message, so OverallResult and every step flag stay false unless
        /// assigned later.
        /// </summary>
        public AddInventoryResponce(HttpStatusCode statusCode, string message = null)
        {
            StatusCode = statusCode;
            Message = message;
        }

        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public bool OverallResult { get; set; }
        public bool InsertItemResult { get; set; }
        public bool InsertOwnershipResult { get; set; }
        public bool InsertPartnershipResult { get; set; }
        public bool InsertItemVideoResult { get; set; }
        public bool NotifyPartnershipResult { get; set; }
    }

    public class AddOwnershipRequst
    {
        public string ItemId { get; set; }
        public string CurrentOwner { get; set; }
        public string PreviousOwner { get; set; }
        public DateTime OwnedDate { get; set; }
        public string OwnershipStatus { get; set; }
    }

    public class Ownership
    {
        public string ItemId { get; set; }
        public string CurrentOwner { get; set; }
        public DateTime OwnedDate { get; set; }
    }

    public class AddPartnershipRequest
    {
        public string ItemID { get; set; }
        public string PartnerID { get; set; }
        public int Presentage { get; set; }
        /// <summary>
        /// Status is a string here, while Partnership uses the PartnershipStatus enum.
        /// </summary>
        public string Status { get; set; }
        public DateTime AddedDatetime { get; set; }
    }

    public class Partnership
    {
        public string ItemID { get; set; }
        public string PartnerID { get; set; }
        public SimpleUserDetails Partner { get; set; }
        public int Presentage { get; set; }
        public PartnershipStatus Status { get; set; }
    }

    public class CreditSale
    {
        public SimpleUserDetails Buyer { get; set; }
        public double? PromisedPrice { get; set; }
        public double? SoldPrice { get; set; }
        public CreditSaleStatus Status { get; set; }
    }

    public class OwnItemsCount
    {
        public int GemCount { get; set; }
        public int DiamondCount { get; set; }
        public int JewelryCount { get; set; }
    }

    public class InventoryCount
    {
    }

    public class FileUploadResult
    {
        public bool Uploaded { get; set; }
        public string FileName { get; set; }
    }
}
