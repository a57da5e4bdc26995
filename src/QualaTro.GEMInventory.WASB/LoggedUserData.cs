/*
 * Holds the logged user's display name, email, picture and profile letters as plain settable
 * properties.
 */
namespace QualaTro.GEMInventory.WASB
{
    public class LoggedUserData
    {
        public string DisplayName { get; set; }
        public string UserEmail { get; set; }
        public string ProfilePicture { get; set; }
        public string ProfileLetters { get; set; }
    }
}
