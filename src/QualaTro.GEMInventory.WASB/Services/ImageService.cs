/*
 * Uploads images as multipart form data to a separate image API, whose base address comes from the
 * ImageAPIBaseURL setting rather than APIBaseURL.
 */
using QualaTro.GEMInventory.Model;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Services
{
    public class ImageService : IImageService
    {
        public HttpClient _httpClient { get; }

        public ImageService(HttpClient httpClient, IConfiguration Configuration)
        {
            httpClient.BaseAddress = new Uri(Configuration["ImageAPIBaseURL"]);
            httpClient.DefaultRequestHeaders.Add("User-Agent", "BlazorServer");
            _httpClient = httpClient;
        }

        public async Task<FileUploadResult?> UploadImage(MultipartFormDataContent content)
        {
            try
            {
                var response = await _httpClient.PostAsync(@"images/upload", content);
                // The status code is not checked. The body is read as a FileUploadResult either
                // way, and a body that is not valid JSON throws into the catch.
                return await response.Content.ReadFromJsonAsync<FileUploadResult>();
            }
            catch (Exception ex)
            {
                // Failures are written to the console with the full exception text and reported to
                // the caller as null.
                Console.WriteLine($"File Upload Failed: {ex}");
                return null;
            }
        }
    }
}
