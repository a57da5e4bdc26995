/*
 * Declares async inventory operations: adding items, their images, and ownership and partnership
 * records; reading a user's items and an item's details, media, partnership and credit sale; and
 * editing items.
 */
using System.Threading.Tasks;
using QualaTro.GEMInventory.Model;
using System.Collections.Generic;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface IInventoryService
    {
        Task<bool>      AddItem(InventoryItem  item);
        /// <summary>
        /// Unlike AddItem, this takes a request object and returns a response object instead of a
        /// bool.
        /// </summary>
        Task<AddInventoryResponce> Add(AddInventoryRequest request);       
        Task<bool>      InsertItemImages(List<InventoryItemImage> inventoryItemImages);
        Task<bool>      InsertOwnershipData(Ownership ownership);
        Task<bool>      InsertPartnershipData(Partnership partnership);
        Task<List<InventoryItemForDisplay>> GetMyInventoryItems(string  username);
        Task<InventoryItem>     GetInventoryItem(string itemId);
        Task<Partnership>       GetPartnership(string itemId);
        Task<CreditSale>        GetItemCreditSale(string itemId);
        /// <summary>
        /// The video comes back as one string, while the images below come back as a list of
        /// strings, both keyed by item id.
        /// </summary>
        Task<string>            GetInventoryItemVideo(string itemId);
        Task<List<string>>      GetInventoryItemImages(string itemId);
        Task<bool>      EditItem(InventoryItem item);
    }
}
