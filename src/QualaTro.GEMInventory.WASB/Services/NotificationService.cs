/*
 * Reads a user's notifications and their count from the API and marks single notifications as
 * read, using an HttpClient bound to APIBaseURL. Unlike the other services in this folder, its
 * catch blocks rethrow. Network errors, non-success statuses and parse failures therefore reach
 * the caller, which must handle them.
 */
using QualaTro.GEMInventory.Model;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class NotificationService : INotificationService
    {
        public HttpClient _httpClient { get; }

        public NotificationService(HttpClient httpClient, IConfiguration Configuration)
        {
            httpClient.BaseAddress = new Uri(Configuration["APIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        public async Task<List<DisplayNotificationItem>?> GetDisplayNotificationItems(string userid)
        {
            try
            {
                // The user id is escaped and sent as the username parameter, with null becoming
                // empty.
                return await _httpClient.GetFromJsonAsync<List<DisplayNotificationItem>>(@"notifications/get?username=" + Uri.EscapeDataString(userid ?? string.Empty));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<int> GetNotificationCount(string userID)
        {
            try
            {
                // The body must be a bare JSON number. Anything else throws to the caller rather
                // than returning zero.
                return await _httpClient.GetFromJsonAsync<int>(@"notifications/getCount?username=" + Uri.EscapeDataString(userID ?? string.Empty));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task NotificationMarkAsRead(int notificationID)
        {
            try
            {
                // A GET with the id in the query string. The boolean reply is discarded, so only
                // an exception signals failure, and a false reply passes silently.
                await _httpClient.GetFromJsonAsync<bool>($"notifications/markAsRead?notificationID={notificationID}");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
