/*
 * Blazor profile page for /profile/{UserID}, open only to authorized users. On initialization it
 * checks the cascaded authentication state, then loads the user's details, friend list and
 * owned-item counts through the injected services. It copies the user fields into editable
 * properties and derives the initials and the total inventory count. ChangePassword opens a
 * MudBlazor dialog and, when the dialog reports success, reloads the user and shows a snackbar.
 */
using Blazored.LocalStorage;

using QualaTro.GEMInventory.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;
using System.Security.Claims;

namespace QualaTro.GEMInventory.WASB.Pages;

[Route("/profile/{UserID}")]
[Authorize]
[Layout(typeof(Shared.MainLayout))]
public partial class Profile : ComponentBase
{
    /// <summary>
    /// Holds the principal taken from AuthenticationStateTask during initialization; it is read
    /// only there, to pick the navigation branch.
    /// </summary>
    public ClaimsPrincipal user;

    [Inject]
    public Services.IUserService UserService { get; set; }

    [Inject]
    public Services.IHomeService HomeService { get; set; }

    [Inject]
    public ILocalStorageService LocalStorage { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    IDialogService DialogService { get; set; }

    /// <summary>
    /// Cascaded from an ancestor component and awaited once, at the start of OnInitializedAsync.
    /// </summary>
    [CascadingParameter]
    public Task<AuthenticationState> AuthenticationStateTask { get; set; }
    [Inject]
    ISnackbar Snackbar { get; set; }

    public string ProfileLetters { get; set; }

    /// <summary>
    /// Sum of the gem, jewelry and diamond counts; it stays 0 when the count service returns null.
    /// </summary>
    public int TotalInventoryItemsCount { get; set; } = 0;

    public int TotalFriendsCount { get; set; } = 0;

    /// <summary>
    /// Route value that keys every service call and is passed to the dialog as Username.
    /// </summary>
    [Parameter]
    public string UserID { get; set; }

    /// <summary>
    /// Starts as an empty instance so markup can bind before loading; it is then replaced by
    /// GetUser's result, which may be null.
    /// </summary>
    public UserDetails User { get; set; } = new UserDetails();

    public InventoryCount InventoryCount { get; set; }

    public List<Friend> Friends { get; set; } = new List<Friend>();

    public OwnItemsCount OwnItemsCount { get; set; } = new OwnItemsCount();

    public bool IsLoading { get; set; } = false;

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Address { get; set; }

    public string MobileNUmber { get; set; }

    public Variant TextFieldVariant { get; set; }

    /// <summary>
    /// Branches in order: an unauthenticated user goes to login, a blank UserID or unknown user
    /// goes to the error route, and otherwise everything is loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        //this if using AuthorizeView doesnt recognize authenticated context so we need this instead
        user = (await AuthenticationStateTask).User;

        // Set back to false only at the end of the found-user path; the navigation branches leave
        // it true.
        IsLoading = true;

        if (user.Identity.IsAuthenticated)
        {
            if (!string.IsNullOrWhiteSpace(UserID))
            {
                User = await UserService.GetUser(UserID);
                if (User is not null)
                {
                    FirstName = User.FirstName;
                    LastName = User.LastName;
                    Address = User.Address;
                    MobileNUmber = User.MobileNumber;

                    // A throwing friend lookup leaves the count at 0 and Friends as the empty list
                    // instead of ending initialization.
                    try
                    {
                        var friendList = await UserService.GetFriends(UserID);
                        if (friendList is not null)
                        {
                            // Friends is replaced only by a non-empty list, so an empty result
                            // keeps the initial empty list.
                            if (friendList.Friends.Count > 0)
                            {
                                Friends = friendList.Friends;
                                TotalFriendsCount = Friends.Count;
                            }
                            else
                            {
                                TotalFriendsCount = 0;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        TotalFriendsCount = 0;
                    }

                    // Not inside the try, so an exception here propagates out of initialization.
                    OwnItemsCount = await HomeService.GetOwnItemsCount(UserID);

                    if (User.ProfilePicture == null)
                    {
                        // Initials stand in for a missing picture; ProfileLetters stays null when
                        // a picture exists.
                        ProfileLetters = User.DisplayName.GetProfileLetters();
                    }
                    if (OwnItemsCount is not null)
                    {
                        // For example, 3 gems, 2 jewelry items and 1 diamond give a total of 6.
                        TotalInventoryItemsCount = OwnItemsCount.GemCount + OwnItemsCount.JewelryCount + OwnItemsCount.DiamondCount;
                    }
                }
                else
                {
                    // Returning here skips the IsLoading reset below.
                    NavigationManager.NavigateTo("error/User not found", false, false);
                    return;
                }


                IsLoading = false;
            }
            else
            {
                NavigationManager.NavigateTo("error/User not found", false, false);
            }
        }
        else
        {
            NavigationManager.NavigateTo("login", forceLoad: false);
        }
    }

    #region Event Handler

    /// <summary>
    /// Opens the dialog with the user's identity and stored password value, then acts on its
    /// boolean result.
    /// </summary>
    private async Task ChangePassword()
    {


        var parameters = new DialogParameters<ChangePasswordDialog>();
        parameters.Add(x => x.Username, UserID);
        parameters.Add(x => x.DisplayName, User.DisplayName);
        parameters.Add(x => x.CurrentEncryptedPassword, User.Password);

        // OPEN DIALOG
        var dialog = await DialogService.ShowAsync<ChangePasswordDialog>("Change Password Dialog", parameters);

        //RETRIEVE RESULT
        var result = await dialog.Result;

        // PASS DATA

        if (!result.Canceled)
        {
            if (result.Data is not null)
            {
                // The dialog's data is cast to bool, so a non-bool payload would throw
                // InvalidCastException.
                if ((bool)result.Data)
                {
                    IsLoading = true;

                    // Only the user is re-fetched; the total is recomputed from the OwnItemsCount
                    // loaded at initialization.
                    User = await UserService.GetUser(UserID);

                    if (User is not null)
                    {
                        FirstName = User.FirstName;
                        LastName = User.LastName;
                        Address = User.Address;
                        MobileNUmber = User.MobileNumber;

                        if (User.ProfilePicture == null)
                        {
                            ProfileLetters = User.DisplayName.GetProfileLetters();
                        }
                        if (OwnItemsCount is not null)
                        {
                            TotalInventoryItemsCount = OwnItemsCount.GemCount + OwnItemsCount.JewelryCount + OwnItemsCount.DiamondCount;
                        }
                    }

                    IsLoading = false;

                    Snackbar.Add("Password changed.", Severity.Success);
                }
                else
                {
                    Snackbar.Add("Unbale to change the password.", Severity.Error);
                }
            }
            else
            {
                // A confirmed dialog that returns no data is reported as a failure.
                Snackbar.Add("Unbale to change the password.", Severity.Error);
            }

        }
        else
        {
            // Cancelling the dialog changes nothing and shows no message.
            return;
        }

    }

    #endregion
}
