/*
 * Client for the API's items endpoints: adding inventory and items, attaching images, ownership
 * and partnership, editing, and looking up an item's details, partnership, credit sale, video and
 * images. Write methods serialize their argument with Newtonsoft.Json, post it as application/json
 * and parse the reply body as the result. Read methods call GetFromJsonAsync with a query string.
 * Every method catches exceptions. Writes turn a failure into false or an error response object,
 * and reads turn it into null. Nothing in this class orders the insert calls, so any sequence of
 * item, images and ownership is left to the caller.
 */
using QualaTro.GEMInventory.Model;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class InventoryService : IInventoryService
    {
        public HttpClient _httpClient { get; }

        public InventoryService(HttpClient httpClient, IConfiguration Configuration)
        {
            httpClient.BaseAddress = new Uri(Configuration["APIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        /// <summary>
        /// Always returns an AddInventoryResponce. Only a 200 OK body is parsed. Any other status,
        /// including 201, yields a response built from that status alone.
        /// </summary>
        public async Task<AddInventoryResponce> Add(AddInventoryRequest request)
        {
            try
            {
                string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, @"items/add");
                // StringContent defaults to text/plain, so the next line replaces the content type
                // and the body is sent labelled as JSON.
                requestMessage.Content = new StringContent(requestData);
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await _httpClient.SendAsync(requestMessage);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<AddInventoryResponce>(await response.Content.ReadAsStringAsync());
                    // A body of literal null parses to null, and that case falls back to a
                    // response carrying just the OK status.
                    if (responseData is not null) return await Task.FromResult(responseData);
                    else return new AddInventoryResponce(response.StatusCode);
                }
                else return new AddInventoryResponce(response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions, such as a network failure or an unparsable body, are reported as
                // NotFound with the exception message. A caller checking the status sees NotFound
                // for these as well as for a real 404.
                return new AddInventoryResponce(System.Net.HttpStatusCode.NotFound, ex.Message);
            }
        }

        public async Task<bool> AddItem(InventoryItem item)
        {
            try
            {
                string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, @"items/addItem");
                requestMessage.Content = new StringContent(requestData);
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await _httpClient.SendAsync(requestMessage);
                // The status code is not checked. The reply must be a JSON boolean, and a body
                // that is not, such as an HTML error page, throws and ends in the catch as false.
                var responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                return await Task.FromResult(responseData);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> InsertItemImages(List<InventoryItemImage> inventoryItemImages)
        {
            try
            {
                // The whole list goes in one request, and an empty list is still posted, as [].
                string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(inventoryItemImages);
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, @"items/addItemImages");
                requestMessage.Content = new StringContent(requestData);
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await _httpClient.SendAsync(requestMessage);
                var returnResult = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                return await Task.FromResult(returnResult);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> InsertOwnershipData(Ownership ownership)
        {
            try
            {
                string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(ownership);
                // The endpoint path is items/updateOwnership, and the reply is read as a boolean
                // as in AddItem.
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, @"items/updateOwnership");
                requestMessage.Content = new StringContent(requestData);
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await _httpClient.SendAsync(requestMessage);
                var returnResult = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                return await Task.FromResult(returnResult);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<List<InventoryItemForDisplay>?> GetMyInventoryItems(string username)
        {
            try
            {
                // The username is escaped, with null sent as empty. Null here means the request
                // failed, which callers must tell apart from an empty list meaning no items.
                return await _httpClient.GetFromJsonAsync<List<InventoryItemForDisplay>>(@"items/getMyInventoryItems?username=" + Uri.EscapeDataString(username ?? string.Empty));

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<bool> InsertPartnershipData(Partnership partnership)
        {
            try
            {
                string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(partnership);
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, @"items/addPartnership");
                requestMessage.Content = new StringContent(requestData);
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var response = await _httpClient.SendAsync(requestMessage);
                // True only when the server's reply body is the JSON value true. Any other status
                // or body gives false, either by parsing or through the catch.
                var returnResult = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                return await Task.FromResult(returnResult);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<InventoryItem?> GetInventoryItem(string itemId)
        {
            try
            {
                // itemId is appended as is, without escaping, so it must already be valid inside a
                // query string. For example, an id containing & would split into two parameters.
                return await _httpClient.GetFromJsonAsync<InventoryItem>(@"items/getInventoryItem?itemId=" + itemId);

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<bool> EditItem(InventoryItem item)
        {
            try
            {
                string requestData = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, @"items/editItem");
                requestMessage.Content = new StringContent(requestData);
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                // Same request shape as AddItem, posted to items/editItem, and it succeeds only on
                // a true reply.
                var response = await _httpClient.SendAsync(requestMessage);
                var returnResult = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                return await Task.FromResult(returnResult);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<Partnership?> GetPartnership(string itemId)
        {
            try
            {
                // GetFromJsonAsync returns null for a JSON null body, so null here covers both "no
                // partnership sent" and a failed request.
                return await _httpClient.GetFromJsonAsync<Partnership>(@"items/getInventoryItemPartnership?itemId=" + itemId);

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<CreditSale?> GetItemCreditSale(string itemId)
        {
            try
            {
                // Same unescaped itemId rule as GetInventoryItem, with null on any failure.
                return await _httpClient.GetFromJsonAsync<CreditSale>(@"items/getInventoryItemCreditSale?itemId=" + itemId);

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<string?> GetInventoryItemVideo(string itemId)
        {
            try
            {
                // The reply must be a JSON string in quotes. A bare unquoted body fails to parse
                // and yields null.
                return await _httpClient.GetFromJsonAsync<string>(@"items/getInventoryItemVideo?itemId=" + itemId);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<List<string>?> GetInventoryItemImages(string itemId)
        {
            try
            {
                // Returns the list of strings the server sends for the item, or null on any
                // failure, as with the other lookups.
                return await _httpClient.GetFromJsonAsync<List<string>>(@"items/getInventoryItemImages?itemId=" + itemId);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
