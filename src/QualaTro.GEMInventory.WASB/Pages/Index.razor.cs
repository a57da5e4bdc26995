/*
 * Sends a visitor at the site root to the home page if the cascaded authentication state reports
 * an authenticated user, and to the login page otherwise. The redirect happens once, when the
 * component initializes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using System.Threading.Tasks;

namespace QualaTro.GEMInventory.WASB.Pages
{
    [Route("/")]
    public class Index : ComponentBase
    {
        public ClaimsPrincipal user;

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [CascadingParameter]
        public Task<AuthenticationState> AuthenticationStateTask { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The cascaded task is supplied by an enclosing authentication-state provider and is
            // awaited before any routing decision.
            user = (await AuthenticationStateTask).User;

            if (user.Identity.IsAuthenticated == true)
            {
                // Relative paths such as "home" resolve against the application's base URI.
                NavigationManager.NavigateTo("home");
            }
            else
            {
                NavigationManager.NavigateTo("login");
            }
        }
    }

}
