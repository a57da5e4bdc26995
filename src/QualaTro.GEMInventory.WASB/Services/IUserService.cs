/*
 * Declares async user calls: existence checks, registration, profile and password changes, and
 * connection handling by search, add, delete, accept and block. Lookups by username or mobile
 * number return a status, details or a friend list.
 */
using QualaTro.GEMInventory.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace QualaTro.GEMInventory.WASB.Services
{
    public interface IUserService
    {
        Task<UserStatus> IsUserExists(string username);
        Task<bool> RegisterUser(UserDetails userDetails);
        Task<bool> IsMobileNumberExists(string mobileNumber);
        Task<UserDetails> GetUser(string username);
        Task<FriendList> GetFriends(string username);
        Task<bool> EditUserDetails(UserDetailsUpdateRequest data);
        Task<bool> ChangePassword(ChangePasswordRequest data);
        Task<ChangePasswordRespose> GetPasswordDetails(UsernameRequest request);
        Task<List<SimpleUserSearchDetails>> SearchConnections(SearchRequest request);
        Task<bool> AddConnection(AddConnecationRequest request);
        /// <summary>
        /// Delete, accept and block all take the same ChangeConnectionRequest, while adding uses
        /// its own request type.
        /// </summary>
        Task<bool> DeleteConnection(ChangeConnectionRequest request);
        Task<bool> AcceptConnection(ChangeConnectionRequest request);
        Task<bool> BlockConnection(ChangeConnectionRequest request);
    }

}
