/*
 * A routed page, open only to authorized users, that shows the signed-in user's profile. It has a
 * summary card, editable account details and a list of connections. OnInitializedAsync reads the
 * username from local storage, then loads the user, friends and owned-item counts through the
 * injected services. It copies the editable values into page properties that the text fields bind
 * to, while Me keeps the last server copy. BuildRenderTree writes the MudBlazor markup by hand
 * through small helpers: IsLoading swaps real content for skeletons, and EnableEdit with
 * TextFieldVariant toggles edit mode. Save, Reset and ChangePassword all change those shared
 * fields.
 */
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Net.Http.Json;
using System.Security.Claims;

namespace QualaTro.GEMInventory.WASB.Pages
{
    /// <summary>
    /// The page is a plain class with no markup, so its route, layout and authorization requirement
    /// are given as attributes.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/my-profile")]
    public class MyProfile : ComponentBase
    {
        [Inject]
        public ILocalStorageService LocalStorage { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Set once from the cascaded authentication state, where it decides between loading the
        /// profile and redirecting to login.
        /// </summary>
        public ClaimsPrincipal user;

        [CascadingParameter]
        public Task<AuthenticationState> AuthenticationStateTask { get; set; }

        [Inject]
        public IUserService UserService { get; set; }

        [Inject]
        public IHomeService HomeService { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }

        /// <summary>
        /// Starts as an empty instance rather than null so the render helpers, which read Me's
        /// members, have an object before GetUser returns. GetUser's result replaces it later.
        /// </summary>
        public UserDetails Me { get; set; } = new UserDetails();
        /// <summary>
        /// Holds the avatar text and is filled only when Me has no profile picture, because
        /// otherwise the avatar shows the image.
        /// </summary>
        public string ProfileLetters { get; set; }
        /// <summary>
        /// Sum of the three counts in OwnItemsCount. For example, 2 gems, 5 jewelry items and 1
        /// diamond give 8.
        /// </summary>
        public int TotalInventoryItemsCount { get; set; }
        public int TotalFriendsCount { get; set; }
        /// <summary>
        /// Replaced only when the fetched friend list has entries, so it stays an empty list
        /// otherwise and the loop in AddFriendList writes nothing.
        /// </summary>
        public List<Friend> Friends { get; set; } = new List<Friend>();

        /// <summary>
        /// The route template has no segment for this value. OnInitializedAsync overwrites it with
        /// the stored username, and it is then the key for every service call and the UserEmail
        /// sent when saving.
        /// </summary>
        [Parameter]
        public string UserID { get; set; }

        public OwnItemsCount OwnItemsCount { get; set; } = new OwnItemsCount();
        public InventoryCount InventoryCount { get; set; }
        public bool IsLoading { get; set; }
        /// <summary>
        /// Changes together with TextFieldVariant: EditData sets true with Outlined, and Save (on
        /// success) and Reset set false with Text. The fields read it to decide ReadOnly.
        /// </summary>
        public bool EnableEdit { get; set; }
        /// <summary>
        /// These four are the bound working copies the user edits. Me keeps the server values so
        /// Reset can restore them.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string MobileNUmber { get; set; }
        public Variant TextFieldVariant { get; set; }

        /// <summary>
        /// Each step depends on the previous one: the authentication check, then the username, then
        /// the user, then friends and item counts keyed by that username. IsLoading is cleared only
        /// when loading completes; the not-found and login branches navigate away instead.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Awaiting needs an authentication state cascaded from an ancestor; if none is
            // provided the task property is null and the await throws.
            user = (await AuthenticationStateTask).User;

            IsLoading = true;

            if (user.Identity.IsAuthenticated)
            {
                // The identity used below comes from the local storage key rather than from the
                // claims in user. A missing key yields null, which is passed on to GetUser.
                UserID = await LocalStorage.GetItemAsync<string>("username");

                Me = (await UserService.GetUser(UserID));

                if (Me is not null)
                {
                    FirstName = Me.FirstName;
                    LastName = Me.LastName;
                    Address = Me.Address;
                    MobileNUmber = Me.MobileNumber;

                    try
                    {
                        // Only the friend lookup is guarded: any exception from it leaves the
                        // count at zero and the page still loads. Exceptions from GetUser or
                        // GetOwnItemsCount are not caught here.
                        FriendList friendList = await UserService.GetFriends(UserID);

                        if (friendList is not null)
                        {
                            // If Friends itself is null, reading Count throws and the catch below
                            // sets the count to zero.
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

                    // May return null, which is why the total below is computed only inside a null
                    // check.
                    OwnItemsCount = await HomeService.GetOwnItemsCount(UserID);

                    if (Me.ProfilePicture is null)
                    {
                        ProfileLetters = Me.DisplayName.GetProfileLetters();
                    }

                    if (OwnItemsCount is not null)
                    {
                        TotalInventoryItemsCount = OwnItemsCount.GemCount + OwnItemsCount.JewelryCount + OwnItemsCount.DiamondCount;
                    }
                }
                else
                {
                    // The message travels in the path segment. The early return skips clearing
                    // IsLoading, since the page is being left.
                    NavigationManager.NavigateTo("error/User not found", false, false);
                    return;
                }

                IsLoading = false;
            }
            else
            {
                NavigationManager.NavigateTo("login");
            }
        }

        /// <summary>
        /// Enters edit mode without any service call. It returns a Task only so it matches the
        /// Func&lt;Task&gt; that AddActionButton turns into a click callback.
        /// </summary>
        private async Task EditData()
        {
            EnableEdit = true;
            TextFieldVariant = Variant.Outlined;
        }

        /// <summary>
        /// Sends the current bound values, then on success reloads the user so the display reflects
        /// what the server stored.
        /// </summary>
        private async Task Save()
        {
            IsLoading = true;

            // First and last names are joined with a single space. For example, "Jo" and an empty
            // last name give "Jo " with a trailing space. UserID doubles as the email in the
            // request.
            UserDetailsUpdateRequest data = new UserDetailsUpdateRequest()
            {
                Address = Address,
                DisplayName = FirstName + " " + LastName,
                MobileNumber = MobileNUmber,
                UserEmail = UserID
            };

            // The item counts are not fetched again. The total is recomputed from the
            // OwnItemsCount loaded at start.
            if (await UserService.EditUserDetails(data))
            {
                Me = (await UserService.GetUser(UserID));

                if (Me is not null)
                {
                    FirstName = Me.FirstName;
                    LastName = Me.LastName;
                    Address = Me.Address;
                    MobileNUmber = Me.MobileNumber;

                    if (Me.ProfilePicture is null)
                    {
                        ProfileLetters = Me.DisplayName.GetProfileLetters();
                    }

                    if (OwnItemsCount is not null)
                    {
                        TotalInventoryItemsCount = OwnItemsCount.GemCount + OwnItemsCount.JewelryCount + OwnItemsCount.DiamondCount;
                    }
                }

                // Edit mode ends only on success. On failure the fields stay editable and keep the
                // user's input so the save can be retried.
                IsLoading = false;
                EnableEdit = false;
                TextFieldVariant = Variant.Text;
            }
            else
            {
                IsLoading = false;
                Snackbar.Add("Unable to save the details.", Severity.Error);
            }
        }

        /// <summary>
        /// Restores the working copies from Me, the last loaded values, and leaves edit mode.
        /// Nothing is sent to the server.
        /// </summary>
        private async Task Reset()
        {
            EnableEdit = false;
            TextFieldVariant = Variant.Text;
            FirstName = Me.FirstName;
            LastName = Me.LastName;
            Address = Me.Address;
            MobileNUmber = Me.MobileNumber;
        }

        /// <summary>
        /// Opens the dialog with the username, display name and the password value held in Me. The
        /// dialog's result drives which snackbar appears, and a cancel shows none.
        /// </summary>
        private async Task ChangePassword()
        {
            DialogParameters<ChangePasswordDialog> parameters = new DialogParameters<ChangePasswordDialog>
            {
                { x => x.Username, UserID },
                { x => x.DisplayName, Me.DisplayName },
                { x => x.CurrentEncryptedPassword, Me.Password }
            };
            var dialog = await DialogService.ShowAsync<ChangePasswordDialog>("Change Password Dialog", parameters);
            // Completes only when the dialog closes. Data is then expected to be a bool, since the
            // cast below throws for any other non-null type.
            var result = await dialog.Result;

            if (!result.Canceled)
            {
                if (result.Data != null)
                {
                    if ((bool)result.Data)
                    {
                        // Reloading Me after a successful change means the next dialog opening
                        // receives the updated password value rather than the one loaded at start.
                        IsLoading = true;

                        Me = (await UserService.GetUser(UserID));

                        if (Me is not null)
                        {
                            FirstName = Me.FirstName;
                            LastName = Me.LastName;
                            Address = Me.Address;
                            MobileNUmber = Me.MobileNumber;

                            if (Me.ProfilePicture is null)
                            {
                                ProfileLetters = Me.DisplayName.GetProfileLetters();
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
                    Snackbar.Add("Unbale to change the password.", Severity.Error);
                }
            }
        }

        /// <summary>
        /// Raw SVG inner markup passed unchanged as the StartIcon or Icon parameter of the button
        /// and tooltip helpers.
        /// </summary>
        private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
        private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";
        private const string ChangePasswordIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M2,17h20v2H2V17z M3.15,12.95L4,11.47l0.85,1.48l1.3-0.75L5.3,10.72H7v-1.5H5.3l0.85-1.47L4.85,7L4,8.47L3.15,7l-1.3,0.75 L2.7,9.22H1v1.5h1.7L1.85,12.2L3.15,12.95z M9.85,12.2l1.3,0.75L12,11.47l0.85,1.48l1.3-0.75l-0.85-1.48H15v-1.5h-1.7l0.85-1.47 L12.85,7L12,8.47L11.15,7l-1.3,0.75l0.85,1.47H9v1.5h1.7L9.85,12.2z M23,9.22h-1.7l0.85-1.47L20.85,7L20,8.47L19.15,7l-1.3,0.75 l0.85,1.47H17v1.5h1.7l-0.85,1.48l1.3,0.75L20,11.47l0.85,1.48l1.3-0.75l-0.85-1.48H23V9.22z\"/></g></g>";
        private const string ResetIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>";
        private const string BusinessesIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 7V3H2v18h20V7H12zM6 19H4v-2h2v2zm0-4H4v-2h2v2zm0-4H4V9h2v2zm0-4H4V5h2v2zm4 12H8v-2h2v2zm0-4H8v-2h2v2zm0-4H8V9h2v2zm0-4H8V5h2v2zm10 12h-8v-2h2v-2h-2v-2h2v-2h-2V9h8v10zm-2-8h-2v2h2v-2zm0 4h-2v2h2v-2z\"/>";
        private const string ViewProfileIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>";
        private const string UnfriendIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M16.5,3c-0.96,0-1.9,0.25-2.73,0.69L12,9h3l-3,10l1-9h-3l1.54-5.39C10.47,3.61,9.01,3,7.5,3C4.42,3,2,5.42,2,8.5 c0,4.13,4.16,7.18,10,12.5c5.47-4.94,10-8.26,10-12.5C22,5.42,19.58,3,16.5,3z\"/></g>";

        /// <summary>
        /// Draws a cover image, then a container whose grid overlaps it upward, holding two
        /// outlined cards. On medium screens they split the 12 columns as 4 and 8, and on
        /// extra-small screens each takes a full row. Sequence numbers are literal constants so
        /// Blazor's diff can match frames between renders, and the helpers open regions so each can
        /// restart its numbering at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Negative margins stretch the cover wider than the surrounding content on the left,
            // top and right.
            builder.AddAttribute(1, "style", "margin-left: -48px; margin-top: -24px; margin-right: -48px");
            builder.OpenComponent<MudImage>(2);
            builder.AddComponentParameter(3, "Src", "img/profile-cover.jpg");
            builder.AddComponentParameter(4, "Style", "height: 200px; width: 100%;");
            builder.AddComponentParameter(5, "ObjectFit", ObjectFit.Cover);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudContainer>(6);
            builder.AddComponentParameter(7, "MaxWidth", MaxWidth.Medium);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(0);
                // The negative top margin class pulls the cards up so they sit over the lower part
                // of the cover image.
                container.AddComponentParameter(1, "Class", "mt-n16");
                container.AddComponentParameter(2, "Justify", Justify.SpaceBetween);
                container.AddComponentParameter(3, "ChildContent", (RenderFragment)(grid =>
                {
                    AddOutlinedCardItem(grid, 0, 4, BuildProfileSummary);
                    AddOutlinedCardItem(grid, 1, 8, BuildProfileTabs);
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in an item, an outlined card and the card's content area. The region keeps
        /// the inner sequence numbers 0 to 3 from clashing with the caller's numbering.
        /// </summary>
        private static void AddOutlinedCardItem(RenderTreeBuilder builder, int sequence, int mediumColumns, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "md", mediumColumns);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudCard>(0);
                item.AddComponentParameter(1, "Outlined", true);
                item.AddComponentParameter(2, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardContent>(0);
                    card.AddComponentParameter(1, "ChildContent", content);
                    card.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The skeleton or the details are chosen on every render from IsLoading. The cast on the
        /// first branch gives the conditional a type, since two method groups alone have none.
        /// </summary>
        private void BuildProfileSummary(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "Justify", Justify.FlexStart);
            builder.AddComponentParameter(3, "Spacing", 2);
            builder.AddComponentParameter(4, "Class", "pt-4");
            builder.AddComponentParameter(5, "ChildContent", IsLoading ? (RenderFragment)BuildProfileSummarySkeleton : BuildProfileSummaryDetails);
            builder.CloseComponent();
        }

        /// <summary>
        /// The picture and letters branches use different sequence numbers (3 and 4), so switching
        /// between them is seen by the diff as a different parameter rather than a changed value.
        /// </summary>
        private void BuildProfileSummaryDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAvatar>(0);
            builder.AddComponentParameter(1, "Style", "height:120px; width:120px; font-size:2.5rem;");
            builder.AddComponentParameter(2, "Color", Color.Tertiary);
            if (Me.ProfilePicture != null)
            {
                builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(avatar => AddImage(avatar, Me.ProfilePicture)));
            }
            else
            {
                builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(0, ProfileLetters)));
            }
            builder.CloseComponent();

            AddText(builder, 5, Typo.h5, Me.DisplayName);
            AddDivider(builder, 6);
            // Only the year of the join date is shown.
            AddText(builder, 7, Typo.body2, $"Member Since {Me.JoinedDate.Year}");

            // Zero and one get their own wording; any other count, for example 8, is printed
            // before the plural label.
            string inventoryText = TotalInventoryItemsCount switch
            {
                0 => "No Inventery Items Yet",
                1 => "Only 1 Inventery Item",
                _ => $"{TotalInventoryItemsCount} Inventery Items"
            };
            AddText(builder, 8, Typo.body2, inventoryText);

            string connectionsText = TotalFriendsCount switch
            {
                0 => "No Connections Yet",
                1 => "Only 1 Connections",
                _ => $"{TotalFriendsCount} Connections"
            };
            AddText(builder, 9, Typo.body2, connectionsText);
        }

        /// <summary>
        /// Mirrors the details layout: a circle the size of the 120px avatar, then lines and a
        /// divider in the same order. It is static because it reads no page state.
        /// </summary>
        private static void BuildProfileSummarySkeleton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSkeleton>(0);
            builder.AddComponentParameter(1, "SkeletonType", SkeletonType.Circle);
            builder.AddComponentParameter(2, "Width", "120px");
            builder.AddComponentParameter(3, "Height", "120px");
            builder.CloseComponent();

            AddLineSkeleton(builder, 4);
            AddDivider(builder, 5);
            AddLineSkeleton(builder, 6);
            AddLineSkeleton(builder, 7);
            AddLineSkeleton(builder, 8);
        }

        /// <summary>
        /// Only the account tab switches to a skeleton while loading. The connections tab relies on
        /// TotalFriendsCount, which stays 0 until friends load, so it shows the empty message
        /// meanwhile.
        /// </summary>
        private void BuildProfileTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTabs>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Rounded", false);
            builder.AddComponentParameter(3, "ApplyEffectsToContainer", true);
            builder.AddComponentParameter(4, "PanelClass", "pa-6");
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MudTabPanel>(0);
                tabs.AddComponentParameter(1, "Text", "ACCOUNT DETAILS");
                tabs.AddComponentParameter(2, "ChildContent", IsLoading ? (RenderFragment)BuildAccountDetailsSkeleton : BuildAccountDetails);
                tabs.CloseComponent();

                tabs.OpenComponent<MudTabPanel>(3);
                tabs.AddComponentParameter(4, "Text", "MY CONNECTIONS");
                tabs.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildConnections);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Two half-width columns of fields, then a full-width row of action buttons. Each field's
        /// lambda writes the edited value back into the matching page property.
        /// </summary>
        private void BuildAccountDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(grid =>
            {
                AddHalfColumn(grid, 0, column =>
                {
                    AddTextField(column, 0, "First Name", FirstName, value => FirstName = value);
                    AddTextField(column, 1, "Mobile Number", MobileNUmber, value => MobileNUmber = value);
                });
                AddHalfColumn(grid, 1, column =>
                {
                    AddTextField(column, 0, "Last Name", LastName, value => LastName = value);
                    AddTextField(column, 1, "Address", Address, value => Address = value);
                });

                grid.OpenComponent<MudItem>(2);
                grid.AddComponentParameter(3, "xs", 12);
                grid.AddComponentParameter(4, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudBreakpointProvider>(0);
                    item.AddComponentParameter(1, "ChildContent", (RenderFragment)(provider =>
                    {
                        // The button set is written twice, each copy shown at one breakpoint
                        // range. Small screens get full-width stacked buttons (compact false), and
                        // medium and up get a row of small buttons.
                        AddVisibleAt(provider, 0, Breakpoint.SmAndDown, visible => AddActionButtons(visible, false));
                        AddVisibleAt(provider, 1, Breakpoint.MdAndUp, visible => AddActionButtons(visible, true));
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void BuildAccountDetailsSkeleton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(grid =>
            {
                AddHalfColumn(grid, 0, column =>
                {
                    AddLineSkeleton(column, 0);
                    AddLineSkeleton(column, 1);
                });
                AddHalfColumn(grid, 1, column =>
                {
                    AddLineSkeleton(column, 0);
                    AddLineSkeleton(column, 1);
                });
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Edit and Save use different region sequences (0 and 1), so toggling EnableEdit replaces
        /// one button with the other instead of reusing its parameters.
        /// </summary>
        private void AddActionButtons(RenderTreeBuilder builder, bool compact)
        {
            builder.OpenComponent<MudStack>(0);
            if (compact)
            {
                builder.AddComponentParameter(1, "Row", true);
            }
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(stack =>
            {
                if (!EnableEdit)
                {
                    AddActionButton(stack, 0, EditData, EditIcon, Color.Info, "Edit Details", compact);
                }
                else
                {
                    AddActionButton(stack, 1, Save, SaveIcon, Color.Warning, "Save Details", compact);
                }
                AddActionButton(stack, 2, ChangePassword, ChangePasswordIcon, Color.Primary, "Change Password", compact);
                AddActionButton(stack, 3, Reset, ResetIcon, Color.Secondary, "Reset", compact);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Creating the callback with this as receiver makes the page re-render after the handler's
        /// task completes, so changes such as IsLoading or EnableEdit appear without an explicit
        /// StateHasChanged.
        /// </summary>
        private void AddActionButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string icon, Color color, string text, bool compact)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(2, "StartIcon", icon);
            // Small size and full width are alternatives, kept on separate sequence numbers (3 and
            // 4) so the diff treats them as distinct parameters.
            if (compact)
            {
                builder.AddComponentParameter(3, "Size", Size.Small);
            }
            else
            {
                builder.AddComponentParameter(4, "FullWidth", true);
            }
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Color", color);
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Value plus ValueChanged is the manual form of two-way binding: setValue stores the typed
        /// text in the page property, and the next render passes it back as Value. ReadOnly follows
        /// EnableEdit on each render.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "ReadOnly", !EnableEdit);
            builder.AddComponentParameter(3, "Variant", TextFieldVariant);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// With no friends it returns after the message. The message and the list use different
        /// sequence numbers (0 versus 1 and 2) so they never share a frame.
        /// </summary>
        private void BuildConnections(RenderTreeBuilder builder)
        {
            if (TotalFriendsCount == 0)
            {
                AddText(builder, 0, Typo.body2, "No Connections Yet");
                return;
            }

            builder.OpenComponent<MudBreakpointProvider>(1);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(provider =>
            {
                AddVisibleAt(provider, 0, Breakpoint.SmAndDown, visible => AddFriendList(visible, false));
                AddVisibleAt(provider, 1, Breakpoint.MdAndUp, visible => AddFriendList(visible, true));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Every loop iteration reuses the same sequence numbers, which is how Blazor expects
        /// repeated content. No keys are set, so items are matched by position when the list
        /// changes.
        /// </summary>
        private void AddFriendList(RenderTreeBuilder builder, bool wide)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(list =>
            {
                foreach (Friend friend in Friends)
                {
                    list.OpenComponent<MudPaper>(0);
                    list.AddComponentParameter(1, "Class", "pa-4");
                    list.AddComponentParameter(2, "Elevation", 0);
                    list.AddComponentParameter(3, "Style", "background-color: var(--mud-palette-background-grey)");
                    // The lambda captures friend. Each foreach iteration has its own variable, so
                    // each card renders its own friend.
                    list.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper => AddFriendCard(paper, friend, wide)));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// When wide, the identity block and the action icons sit in one row pushed to opposite
        /// ends. Otherwise the outer stack keeps its default vertical layout and the icons fall
        /// below the name.
        /// </summary>
        private static void AddFriendCard(RenderTreeBuilder builder, Friend friend, bool wide)
        {
            builder.OpenComponent<MudStack>(0);
            if (wide)
            {
                builder.AddComponentParameter(1, "Row", true);
                builder.AddComponentParameter(2, "Justify", Justify.SpaceBetween);
            }
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudStack>(0);
                card.AddComponentParameter(1, "Row", true);
                card.AddComponentParameter(2, "ChildContent", (RenderFragment)(identity =>
                {
                    identity.OpenComponent<MudAvatar>(0);
                    identity.AddComponentParameter(1, "Size", Size.Large);
                    identity.AddComponentParameter(2, "Color", Color.Tertiary);
                    if (friend.FriendProfilePic != null)
                    {
                        identity.AddComponentParameter(3, "ChildContent", (RenderFragment)(avatar => AddImage(avatar, friend.FriendProfilePic)));
                    }
                    else
                    {
                        // The letters are computed from the friend's display name on each render
                        // rather than cached like ProfileLetters.
                        identity.AddComponentParameter(4, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(0, friend.FriendDisplayName.GetProfileLetters())));
                    }
                    identity.CloseComponent();

                    identity.OpenComponent<MudStack>(5);
                    identity.AddComponentParameter(6, "Justify", Justify.Center);
                    identity.AddComponentParameter(7, "Spacing", 0);
                    identity.AddComponentParameter(8, "ChildContent", (RenderFragment)(names =>
                    {
                        AddText(names, 0, Typo.body1, friend.FriendDisplayName);
                        AddText(names, 1, Typo.body2, friend.FriendID);
                    }));
                    identity.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudStack>(3);
                card.AddComponentParameter(4, "Row", true);
                card.AddComponentParameter(5, "ChildContent", (RenderFragment)(actions =>
                {
                    AddTooltipIcon(actions, 0, "See Businesses", BusinessesIcon, Color.Tertiary);
                    AddTooltipIcon(actions, 1, "View Profile", ViewProfileIcon, Color.Secondary);
                    AddTooltipIcon(actions, 2, "Unfriend", UnfriendIcon, Color.Error);
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps an icon button in a tooltip that shows the given text.
        /// </summary>
        private static void AddTooltipIcon(RenderTreeBuilder builder, int sequence, string tooltip, string icon, Color color)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", tooltip);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudIconButton>(0);
                content.AddComponentParameter(1, "Icon", icon);
                content.AddComponentParameter(2, "Color", color);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Invert makes MudHidden show the content only within the given breakpoint instead of
        /// hiding it there. Callers place these inside a MudBreakpointProvider.
        /// </summary>
        private static void AddVisibleAt(RenderTreeBuilder builder, int sequence, Breakpoint breakpoint, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudHidden>(0);
            builder.AddComponentParameter(1, "Breakpoint", breakpoint);
            builder.AddComponentParameter(2, "Invert", true);
            builder.AddComponentParameter(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Full width on extra-small screens and half (6 of 12 columns) from medium up, with its
        /// content stacked vertically.
        /// </summary>
        private static void AddHalfColumn(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "md", 6);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudStack>(0);
                item.AddComponentParameter(1, "ChildContent", content);
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Takes object so both strings and other values pass through AddContent. A null value
        /// renders as empty text.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, object text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", typo);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Opens no region. Each caller invokes it as the only content of its own fragment, so its
        /// fixed sequence numbers cannot clash.
        /// </summary>
        private static void AddImage(RenderTreeBuilder builder, string source)
        {
            builder.OpenComponent<MudImage>(0);
            builder.AddComponentParameter(1, "Src", source);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a divider with a small vertical margin between summary lines.
        /// </summary>
        private static void AddDivider(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudDivider>(0);
            builder.AddComponentParameter(1, "Class", "my-2");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// One placeholder bar at full width and 50px tall, standing in for a line of text or a
        /// field while data loads.
        /// </summary>
        private static void AddLineSkeleton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSkeleton>(0);
            builder.AddComponentParameter(1, "Width", "100%");
            builder.AddComponentParameter(2, "Height", "50px");
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
