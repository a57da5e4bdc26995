/*
 * Declares one async call that yields a string response.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface IHelloWorldService
    {
        Task<string> GetRespose();
    }
}
