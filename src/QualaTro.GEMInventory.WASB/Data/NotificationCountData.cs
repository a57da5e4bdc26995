/*
 * Plain data holder for a notification count label and a flag for showing its badge.
 */
namespace QualaTro.GEMInventory.WASB.Data
{
    public class NotificationCountData
    {
        public string NotificationCountLable { get; set; }
        public bool   NotificationCountBadgeVisibility { get; set; }
    }
}
