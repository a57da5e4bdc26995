/*
 * Sign-in page under the auth layout. SignIn first checks that both fields are filled. It then
 * sends the email and the result of EncryptionProvider.SHA256Encrypt over the password, with the
 * email as its second argument, to the auth service. When a token comes back, the token, its
 * expiry and the email go to the custom authentication state provider before navigating home.
 * Empty fields produce a warning, and a missing token produces an error.
 */
using Microsoft.AspNetCore.Components;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Providers;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;
using QuateTor.Security.Crypto;

namespace QualaTro.GEMInventory.WASB.Pages
{
    [Layout(typeof(AuthLayout))]
    [Route("/login")]
    public partial class Login : ComponentBase
    {
        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [Inject]
        public IAuthService AuthService { get; set; }

        /// <summary>
        /// Injected as the concrete type that Program registers, so MarkUserAsAuthenticated can be
        /// called on it.
        /// </summary>
        [Inject]
        public CustomAuthenticationStateProvider AuthenticationStateProvider { get; set; }

        public string UserEmail { get; set; }
        public string Password { get; set; }
        public bool ShowWarningMessage { get; set; }
        public string WarningMessage { get; set; }
        public bool ShowErrorMessage { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsProcessing { get; set; }

        private async Task SignIn()
        {
            IsProcessing = true;
            // Both message flags are cleared first so a message from an earlier attempt does not
            // remain beside the new result.
            ShowErrorMessage = false;
            ShowWarningMessage = false;

            if (string.IsNullOrWhiteSpace(UserEmail) || string.IsNullOrWhiteSpace(Password))
            {
                ShowWarningMessage = true;
                WarningMessage = "Please fill all required detalis.";
            }
            else
            {
                AuthResponce response = await AuthService.ValidateUser(new AuthRequest
                {
                    UserEmail = UserEmail,
                    Password = EncryptionProvider.SHA256Encrypt(Password, UserEmail)
                });

                // A null response and a response without a token are both reported as wrong
                // credentials.
                if (response?.Token != null)
                {
                    // Authentication state is updated before navigating, so the home page, which
                    // the router can guard, sees the user as signed in.
                    await AuthenticationStateProvider.MarkUserAsAuthenticated(response.Token, response.ExpiredOn, UserEmail);
                    NavigationManager.NavigateTo("home");
                }
                else
                {
                    ShowErrorMessage = true;
                    ErrorMessage = "Entered email or password is wrong.";
                }
            }
            // Reset on every path, including the warning branch, so the form is usable again after
            // each attempt.
            IsProcessing = false;
        }
    }
}
