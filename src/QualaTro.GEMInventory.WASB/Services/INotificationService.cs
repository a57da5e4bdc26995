/*
 * Declares async notification calls: listing and counting a user's notifications, and marking one
 * read by its int id.
 */
using System.Threading.Tasks;
using QualaTro.GEMInventory.Model;
using System.Collections.Generic;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface INotificationService
    {
        Task<List<DisplayNotificationItem>> GetDisplayNotificationItems(string userid);
        Task<int> GetNotificationCount(string userID);
        Task NotificationMarkAsRead(int notificationID);
    }

}
