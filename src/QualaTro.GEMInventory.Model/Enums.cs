/*
 * Enumerations shared by the model and the client for item kind, stone attributes, user lookup and
 * sign-in outcomes, friendship and partnership states, and credit sale progress.
 */
namespace QualaTro.GEMInventory.Model
{
    public enum ItemType { Gem, Diamond, Jewelry }

    /// <summary>
    /// Unknown comes first in these attribute enums, so a default or unset value reads as Unknown,
    /// while UserStatus defaults to Not_Found.
    /// </summary>
    public enum GemCategory { Unknown, Sapphire, Ruby, Spinel, Garnet, Topaz, Chrysoberyl, Alexandrite, Moonstone, Tourmaline, Zircon, Aquamarine, Other }

    public enum ItemState { Unknown, Raw, Rough, Cut, Polished }

    public enum Shape { Unknown, Round, Oval, Cushion, Emerald, Pear, Marquise, Heart, Princess, Cabochon, Other }

    public enum Intensity { Unknown, Light, Medium, Strong, Vivid }

    public enum Clarity { Unknown, EyeClean, SlightlyIncluded, Included, HeavilyIncluded }

    public enum Treatment { Unknown, Unheated, Heated, Other }

    public enum UserStatus { Not_Found, Active, InvalidUser, Failure }

    public enum AuthenticationType { Local }

    public enum FriendshipStatus { NotFriends, Requested, Friends }

    public enum RequestedBy { Me, Other }

    public enum PartnershipStatus { OwnerRequested, PartnerRequested, PartnerRejected }

    public enum CreditSaleStatus { CreatedAndTaskCreated, CreatedTaskAcknowledged, Rejected, DateExpiered, Sold }
}
