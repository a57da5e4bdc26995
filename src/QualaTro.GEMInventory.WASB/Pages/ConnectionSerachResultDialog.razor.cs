/*
 * Shows a dialog of user search results and lets the signed-in user send, accept or remove
 * connections for each one. On initialization it reads the authentication state, sends
 * unauthenticated users to login, and loads the stored username and display name from browser
 * local storage. Those two values identify the requester in every request the three action methods
 * send through the user service. Each action checks the result's friendship status first and
 * reports the service outcome in a snackbar.
 */
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using System.Net.Http.Json;
using System.Security.Claims;

namespace QualaTro.GEMInventory.WASB.Pages
{
    public partial class ConnectionSerachResultDialog : ComponentBase
    {
        /// <summary>
        /// Authenticated principal captured in OnInitializedAsync; null until then.
        /// </summary>
        public ClaimsPrincipal user;

        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public IUserService UserService { get; set; }
        [Inject] private ISnackbar Snackbar { get; set; }
        [Inject] public IDialogService DialogService { get; set; }
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog host; Close uses it to dismiss the dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        [CascadingParameter]
        public Task<AuthenticationState> authenticationStateTask { get; set; }

        /// <summary>
        /// Passed in by the code that opens the dialog; the action methods each receive one of its
        /// items.
        /// </summary>
        [Parameter] public List<SimpleUserSearchDetails> SearchResults { get; set; }
        [Parameter] public string SearchText { get; set; }
        /// <summary>
        /// Set true for authenticated users and cleared only when SearchResults was supplied, so a
        /// null list leaves it true.
        /// </summary>
        public bool IsLoading { get; set; }

        public bool IsDisplayNoResults { get; set; }

        /// <summary>
        /// Read from local storage key "username" and sent as the requester email in every
        /// connection request.
        /// </summary>
        public string Username { get; set; }
        public string DisplayName { get; set; }

        public string NoResultMessage { get; set; } = "No Result";
        public string SuccessMessage { get; set; } = "Search Results";

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Awaiting the cascaded task yields the current authentication state; an exception
                // here or in the storage reads below goes to the catch.
                user = (await authenticationStateTask).User;

                if (user.Identity.IsAuthenticated)
                {
                    IsLoading = true;

                    Username = await LocalStorage.GetItemAsync<string>("username");
                    DisplayName = await LocalStorage.GetItemAsync<string>("displayName");

                    if (SearchResults != null)
                    {
                        IsLoading = false;
                    }
                }
                else
                {
                    NavigationManager.NavigateTo("login");
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended to the error route as a path segment.
                NavigationManager.NavigateTo("error/" + ex.Message);
            }
        }
        private async Task AddConnection(SimpleUserSearchDetails searchDetails)
        {
            // Only a result with status NotFriends can receive a new request; a null result or any
            // other status does nothing.
            if (searchDetails != null && searchDetails.Status == FriendshipStatus.NotFriends)
            {
                if (await UserService.AddConnection(new AddConnecationRequest
                {
                    RequesterEmail = Username,
                    RequesterDisplayName = DisplayName,
                    ConnectionEmail = searchDetails.UserEmail,
                    ConnectionDisplayName = searchDetails.DisplayName
                }))
                {
                    Snackbar.Add("Connection request was sent, please wait for the acceptance.", Severity.Success);
                }
                else
                {
                    Snackbar.Add("Unable to send the connection request.", Severity.Error);
                }
            }
        }

        private async Task AcceptConnection(SimpleUserSearchDetails searchDetails)
        {
            // Accepting applies only to a pending request (status Requested); the link ID selects
            // which link the service accepts.
            if (searchDetails != null && searchDetails.Status == FriendshipStatus.Requested)
            {
                if (await UserService.AcceptConnection(new ChangeConnectionRequest
                {
                    RequesterEmail = Username,
                    RequesterDisplayName = DisplayName,
                    LinkID = searchDetails.LinkID
                }))
                {
                    Snackbar.Add("Connection request was accepted.", Severity.Success);
                }
                else
                {
                    Snackbar.Add("Unable to accept the connection request.", Severity.Error);
                }
            }
        }

        private async Task DeleteConnection(SimpleUserSearchDetails searchDetails)
        {
            // Removal applies to every status except NotFriends, covering both pending requests
            // and existing connections.
            if (searchDetails != null && searchDetails.Status != FriendshipStatus.NotFriends)
            {
                bool? result = await DialogService.ShowMessageBox(
                    "GEMSTRACK | Remove Connection",
                    "Do you want to remove the connection between you and " + searchDetails.DisplayName + "?",
                    yesText: "Yes", cancelText: "No");

                // Any non-null reply counts as confirmation; the message box returns null when the
                // cancel button ("No") is chosen, so that choice skips the delete.
                bool confirmed = result != null;
                // Re-renders after the message box closes and before the delete call is made.
                StateHasChanged();

                if (confirmed)
                {
                    if (await UserService.DeleteConnection(new ChangeConnectionRequest
                    {
                        RequesterEmail = Username,
                        RequesterDisplayName = DisplayName,
                        LinkID = searchDetails.LinkID
                    }))
                    {
                        Snackbar.Add("Connection request was deleted.", Severity.Success);
                    }
                    else
                    {
                        Snackbar.Add("Unable to delete the connection request.", Severity.Error);
                    }
                }
            }
        }

        private void Close()
        {
            // Cancel closes the dialog without returning a result to the caller.
            MudDialog.Cancel();
        }
    }
}
