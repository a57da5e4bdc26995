/*
 * Plain data classes with public get/set properties and no logic, carrying sign-in, user profile,
 * password change, user search, connection and notification data between the app's pages and
 * services.
 */
namespace QualaTro.GEMInventory.Model
{
    public class AuthRequest
    {
        public string UserEmail { get; set; }
        public string Password { get; set; }
    }

    public class AuthResponce
    {
        public string Token { get; set; }
        public DateTime? ExpiredOn { get; set; }
    }

    public class UserDetails
    {
        public string UserEmail { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// The tests read this back through GetPasswordDetails and expect a SHA-256 hash of the
        /// password salted with the user's email, not the typed text.
        /// </summary>
        public string Password { get; set; }
        public string PINBlock { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string ProfilePicture { get; set; }
        public AuthenticationType AuthenticationType { get; set; }
        public UserStatus Status { get; set; }
        public DateTime JoinedDate { get; set; }
    }

    public class UserDetailsUpdateRequest
    {
        public string UserEmail { get; set; }
        public string DisplayName { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
    }

    public class UsernameRequest
    {
        public string Username { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string UserEmail { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class ChangePasswordRespose
    {
        public string CurrentPassword { get; set; }
    }

    public class FriendList
    {
        /// <summary>
        /// Starts as an empty list, so a new FriendList has a usable Friends collection unless a
        /// caller replaces it with null.
        /// </summary>
        public List<Friend> Friends { get; set; } = new List<Friend>();
    }

    public class Friend
    {
        public string FriendID { get; set; }
        public string FriendDisplayName { get; set; }
        public string FriendProfilePic { get; set; }
    }

    public class SimpleUserDetails
    {
        public string UserEmail { get; set; }
        public string DisplayName { get; set; }
        public string ProfileLetters { get; set; }
        public string ProfilePicture { get; set; }
    }

    /// <summary>
    /// Inherits the email, display name, profile letters and picture fields, and adds the fields
    /// that describe the searcher's link to this user.
    /// </summary>
    public class SimpleUserSearchDetails : SimpleUserDetails
    {
        public FriendshipStatus Status { get; set; }
        public RequestedBy RequestedBy { get; set; }
        public int LinkID { get; set; }
        public DateTime? FriendSince { get; set; }
    }

    /// <summary>
    /// MainLayout.Search fills SearchText from the search box and RequesterEmail from the signed-in
    /// user's email.
    /// </summary>
    public class SearchRequest
    {
        public string SearchText { get; set; }
        public string RequesterEmail { get; set; }
    }

    public class AddConnecationRequest
    {
        public string RequesterEmail { get; set; }
        public string RequesterDisplayName { get; set; }
        public string ConnectionEmail { get; set; }
        public string ConnectionDisplayName { get; set; }
    }

    public class ChangeConnectionRequest
    {
        public string RequesterEmail { get; set; }
        public string RequesterDisplayName { get; set; }
        public int LinkID { get; set; }
    }

    /// <summary>
    /// MainLayout lists these, passes ID to NotificationMarkAsRead and flips IsRead locally once
    /// that call succeeds.
    /// </summary>
    public class DisplayNotificationItem
    {
        public int ID { get; set; }
        public string Message { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public bool IsRead { get; set; }
    }
}
