/*
 * Declares async authentication: turning a user request into a response, and checking a token
 * against a username.
 */
using System.Threading.Tasks;
using QualaTro.GEMInventory.Model;
using System.Net.Http;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface IAuthService
    {
        Task<AuthResponce> ValidateUser(AuthRequest request);
        Task<bool> ValidateToken(string username, string token);
     }
}
