/*
 * Declares an async upload that takes multipart form content and returns an upload result.
 */
using System.Net.Http;
using System.Threading.Tasks;
using QualaTro.GEMInventory.Model;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface IImageService
    {
        Task<FileUploadResult> UploadImage(MultipartFormDataContent content);
    }

}
