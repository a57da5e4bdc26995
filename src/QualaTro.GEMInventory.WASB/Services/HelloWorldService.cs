/*
 * Calls the API's helloworld endpoint through an HttpClient bound to the APIBaseURL setting and
 * returns the JSON string it replies with.
 */
using QualaTro.GEMInventory.Model;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class HelloWorldService : IHelloWorldService
    {
        public HttpClient _httpClient { get; }

        public HelloWorldService(HttpClient httpClient, IConfiguration Configuration)
        {
            httpClient.BaseAddress = new Uri(Configuration["APIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        public async Task<string?> GetRespose()
        {
            try
            {
                return await _httpClient.GetFromJsonAsync<string>(@"helloworld");
            }
            catch (Exception ex)
            {
                // Any failure, including a network error or a non-success status (GetFromJsonAsync
                // throws on those), is reported as the literal text Error instead of an exception.
                return "Error";
            }
        }
    }
}
