/*
 * Code-behind of the app's shared layout. On start it restores the signed-in user from browser
 * local storage and loads that user's unread notification count. It can also load the notification
 * list, mark a notification read, search users into a results dialog, and sign out. LoggedUser is
 * the state every service call here reads, so it must be set (by OnInitializedAsync or
 * LoggedUserChangedCallback) before those calls mean anything. The notification methods catch
 * service failures and show a zeroed count or an error snackbar instead of throwing.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Data;
using QualaTro.GEMInventory.WASB.Pages;
using QualaTro.GEMInventory.WASB.Providers;
using QualaTro.GEMInventory.WASB.Services;

namespace QualaTro.GEMInventory.WASB.Shared
{
    public partial class MainLayout : LayoutComponentBase
    {
        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public CustomAuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] public IUserService UserService { get; set; }
        [Inject] public INotificationService NotificationService { get; set; }
        [Inject] private IDialogService DialogService { get; set; }
        [Inject] private ISnackbar Snackbar { get; set; }

        public EventCallback<LoggedUserData> LoggedUserChangedCallback { get; set; }
        public LoggedUserData LoggedUser { get; set; } = new LoggedUserData();
        public NotificationCountData NotificationCount { get; set; } = new NotificationCountData();
        public List<DisplayNotificationItem> Notifications { get; set; } = new List<DisplayNotificationItem>();
        public string SearchText { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Wraps OnLoggedUserChanged in an EventCallback whose receiver is this layout, so
            // invoking it replaces LoggedUser, reloads the count and re-renders the layout.
            LoggedUserChangedCallback = EventCallback.Factory.Create<LoggedUserData>(this, OnLoggedUserChanged);

            // When no "username" is stored, LoggedUser stays the empty default and no notification
            // count is requested.
            var username = await LocalStorage.GetItemAsync<string>("username");
            if (username != null)
            {
                var displayName = await LocalStorage.GetItemAsync<string>("displayName");
                await OnLoggedUserChanged(new LoggedUserData
                {
                    UserEmail = username,
                    DisplayName = displayName,
                    ProfileLetters = displayName.GetProfileLetters()
                });
            }
        }

        private async Task OnLoggedUserChanged(LoggedUserData loggedUser)
        {
            LoggedUser = loggedUser;
            // The count belongs to one user, so it is reloaded every time the user is replaced.
            await LoadNotificationCount();
        }

        private async Task LoadNotificationCount()
        {
            try
            {
                // For example, a count of 3 gives label "3" with the badge shown, and a count of 0
                // gives label "0" with the badge hidden.
                int count = await NotificationService.GetNotificationCount(LoggedUser.UserEmail);
                NotificationCount = new NotificationCountData
                {
                    NotificationCountLable = count.ToString(),
                    NotificationCountBadgeVisibility = count > 0
                };
            }
            catch (Exception)
            {
                // On failure the count is replaced by a fresh object, so an earlier user's count
                // is not left on screen.
                NotificationCount = new NotificationCountData();
            }
        }

        private async Task LoadNotifications()
        {
            try
            {
                // If the call throws, Notifications keeps whatever list it held before.
                Notifications = await NotificationService.GetDisplayNotificationItems(LoggedUser.UserEmail);
            }
            catch (Exception)
            {
                Snackbar.Add("Unable to load the notifications.", Severity.Error);
            }
        }

        private async Task MarkAsRead(DisplayNotificationItem notification)
        {
            try
            {
                // The server is updated first; if it throws, the item stays unread locally and the
                // count is not reloaded.
                await NotificationService.NotificationMarkAsRead(notification.ID);
                // Setting the flag on the shown item updates the open list without fetching it
                // again.
                notification.IsRead = true;
                // The badge count is fetched again rather than decremented, so it matches the
                // server.
                await LoadNotificationCount();
            }
            catch (Exception)
            {
                Snackbar.Add("Unable to mark the notification as read.", Severity.Error);
            }
        }

        private async Task Search()
        {
            // Empty or whitespace-only text is refused before any service call is made.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                Snackbar.Add("Please enter a name or an email to search.", Severity.Warning);
                return;
            }

            var results = await UserService.SearchConnections(new SearchRequest { SearchText = SearchText, RequesterEmail = LoggedUser.UserEmail });
            // A null result counts as a failure, but an empty list still opens the dialog.
            if (results == null)
            {
                Snackbar.Add("Unable to search the users.", Severity.Error);
                return;
            }

            // The dialog gets both the results and the text typed, so it can show what was
            // searched for.
            DialogParameters<ConnectionSerachResultDialog> parameters = new DialogParameters<ConnectionSerachResultDialog>
            {
                { x => x.SearchResults, results },
                { x => x.SearchText, SearchText }
            };
            await DialogService.ShowAsync<ConnectionSerachResultDialog>("Search Results", parameters);
        }

        private async Task SignOut()
        {
            // The user is marked as logged out before navigating, so the login page does not start
            // with a signed-in state.
            await AuthenticationStateProvider.MarkUserAsLoggedOut();
            NavigationManager.NavigateTo("login");
        }
    }
}
