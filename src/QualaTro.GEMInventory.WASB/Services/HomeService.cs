/*
 * Fetches the number of items held by one owner from the API, with the HttpClient's base address
 * taken from APIBaseURL.
 */
using QualaTro.GEMInventory.Model;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class HomeService : IHomeService
    {
        public HttpClient _httpClient { get; }

        public HomeService(HttpClient httpClient, IConfiguration Configuration)
        {
            httpClient.BaseAddress = new Uri(Configuration["APIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        public async Task<OwnItemsCount?> GetOwnItemsCount(string owner)
        {
            try
            {
                // The owner is URI-escaped and null is sent as an empty value.
                return await _httpClient.GetFromJsonAsync<OwnItemsCount>(@"home/getOwnItemCount?owner=" + Uri.EscapeDataString(owner ?? string.Empty));
            }
            catch (Exception ex)
            {
                // On failure this returns a freshly constructed OwnItemsCount rather than null, so
                // callers always get an object back from this path.
                return new OwnItemsCount();
            }
        }
    }
}
