/*
 * Wraps the backend API's authentication endpoints for the UI. The constructor points the injected
 * HttpClient at the APIBaseURL setting, and the two methods either post credentials or query a
 * token against that address. Any failure comes back as null or false instead of an exception.
 */
using QualaTro.GEMInventory.Model;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class AuthService : IAuthService
    {
        public HttpClient _httpClient { get; }

        public AuthService(HttpClient httpClient, IConfiguration Configuration)
        {
            // Relative paths such as auth/validateUser resolve against this base address, and new
            // Uri throws if the setting is missing, so construction fails without it.
            httpClient.BaseAddress = new Uri(Configuration["APIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        public async Task<AuthResponce?> ValidateUser(AuthRequest request)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync<AuthRequest>("auth/validateUser", request);
                // The body is parsed whatever the status code, so any reply that deserializes
                // yields a response object. A body of JSON null gives null.
                var responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<AuthResponce>(await response.Content.ReadAsStringAsync());
                if (responseData is not null) return await Task.FromResult(responseData);
                else return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public async Task<bool> ValidateToken(string username, string token)
        {
            try
            {
                // Both values are URI-escaped and null becomes an empty string, so a token
                // containing + or & stays a single query value.
                return await _httpClient.GetFromJsonAsync<bool>(@"auth/validateUserToken?userToken=" + Uri.EscapeDataString(token ?? string.Empty) + "&userEmail=" + Uri.EscapeDataString(username ?? string.Empty));
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
