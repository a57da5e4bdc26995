/*
 * Builds the signed-in user's home dashboard in C# rather than Razor markup. OnInitializedAsync
 * reads the cascaded authentication state and looks up the user by the username kept in browser
 * local storage. It then passes display data to an ancestor through a cascading callback and
 * fetches the user's item counts. BuildRenderTree lays out a welcome panel and three count cards,
 * with a loading overlay shown while IsLoading is true. Small static helpers return
 * RenderFragments and add only the optional parameters that are given, so MudBlazor defaults apply
 * to the rest.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;
using MudBlazor;
using System.Security.Claims;
using System.Threading.Tasks;

namespace QualaTro.GEMInventory.WASB.Pages
{
    [Layout(typeof(MainLayout))]
    [Route("/home")]
    [Authorize]
    public class Home : ComponentBase
    {
        /// <summary>
        /// Raw SVG path markup passed as a MudButton StartIcon string, because MudBlazor icons are
        /// SVG content strings.
        /// </summary>
        private const string FolderIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 6h-8l-2-2H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V8c0-1.1-.9-2-2-2zm0 12H4V8h16v10z\"/>";
        private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
        /// <summary>
        /// Inline style for the number shown in every count card.
        /// </summary>
        private const string CountStyle = "font-family: monospace; font-size:2.5rem";

        /// <summary>
        /// Null until OnInitializedAsync has awaited the authentication state.
        /// </summary>
        public ClaimsPrincipal? user;
        [Inject]
        public ILocalStorageService LocalStorage { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [CascadingParameter]
        public Task<AuthenticationState> AuthenticationStateTask { get; set; }

        [Inject]
        public IUserService UserService { get; set; }

        [Inject]
        public IHomeService HomeService { get; set; }

        [Inject]
        public INotificationService NotificationService { get; set; }

        /// <summary>
        /// Cascaded by name from an ancestor, which receives the loaded user's display data so it
        /// can show the signed-in user.
        /// </summary>
        [CascadingParameter(Name = "LoggedUserChangedCallback")]
        public EventCallback<LoggedUserData> LoggedUserChanged { get; set; }
        /// <summary>
        /// Starts as an empty object so the welcome text can render before loading finishes. It
        /// becomes null if the user lookup finds nothing, which the null-conditional in
        /// RenderWelcome covers.
        /// </summary>
        public UserDetails LoggedUser { get; set; } = new UserDetails();
        /// <summary>
        /// Starts as an empty object so the count cards can render before the fetch completes. The
        /// counts keep their defaults when the user lookup returns null.
        /// </summary>
        public OwnItemsCount OwnItemsCount { get; set; } = new OwnItemsCount();
        public InventoryCount InventoryCount { get; set; }
        /// <summary>
        /// Bound to the overlay's Visible parameter, so the hourglass covers the page while this is
        /// true.
        /// </summary>
        public bool IsLoading { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders at the first incomplete await, so the page can draw once with default
            // values before any data arrives.
            user = (await AuthenticationStateTask).User;
            IsLoading = true;
            if (user.Identity.IsAuthenticated)
            {
                // Reads the key that holds the username in local storage. The value is null if the
                // key was never written.
                var username = await LocalStorage.GetItemAsync<string>("username");
                LoggedUser = await UserService.GetUser(username);
                // Without a user, the callback and the count fetch are both skipped, but IsLoading
                // is still cleared below.
                if (LoggedUser != null)
                {
                    // Caches the display name in local storage under its own key.
                    await LocalStorage.SetItemAsync("displayName", LoggedUser.DisplayName);
                    var loggedUser = new LoggedUserData
                    {
                        DisplayName = LoggedUser.DisplayName,
                        UserEmail = LoggedUser.UserEmail,
                        ProfilePicture = LoggedUser.ProfilePicture,
                        ProfileLetters = LoggedUser.DisplayName.GetProfileLetters(),
                    };
                    // Notifies the ancestor before the counts are fetched, so the shown user can
                    // update while the counts are still loading.
                    await LoggedUserChanged.InvokeAsync(loggedUser);
                    OwnItemsCount = await HomeService.GetOwnItemsCount(username);
                }
                // Clears the overlay only on the authenticated path. The other branch leaves the
                // page by navigation instead.
                IsLoading = false;
            }
            else
            {
                // The relative "login" is resolved against the app's base URI.
                NavigationManager.NavigateTo("login");
            }
        }

        /// <summary>
        /// Each call site uses a fixed sequence number so the renderer's diff can match frames
        /// between renders. Every nested RenderFragment numbers its own frames independently.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddComponentParameter(1, "MaxWidth", MaxWidth.Medium);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudGrid>(3);
                content.AddComponentParameter(4, "ChildContent", (RenderFragment)(grid =>
                {
                    // The method group RenderWelcome converts to a RenderFragment. With xs 12 it
                    // spans the full grid width.
                    grid.AddContent(5, GridItem(12, null, null, RenderWelcome));
                    grid.AddContent(6, GridItem(12, null, null, Text(Typo.h6, null, null, "Overview")));
                    // xs 12 with md 4 puts the three cards side by side from the medium breakpoint
                    // up (3 × 4 = 12 columns) and stacks them on narrower screens. Only this card
                    // gets a title class.
                    grid.AddContent(7, GridItem(12, 4, "mb-6", CountCard("img/home/gem.png", "Total Gems", "home-subtitle mb-4", OwnItemsCount.GemCount)));
                    grid.AddContent(8, GridItem(12, 4, "mb-6", CountCard("img/home/diamond.png", "Total Diamonds", null, OwnItemsCount.DiamondCount)));
                    grid.AddContent(9, GridItem(12, 4, "mb-6", CountCard("img/home/ring.png", "Total Jewellery", null, OwnItemsCount.JewelryCount)));
                }));
                content.CloseComponent();
                // Absolute positioning keeps the overlay inside the container rather than covering
                // the whole viewport.
                content.OpenComponent<MudOverlay>(10);
                content.AddComponentParameter(11, "Visible", IsLoading);
                content.AddComponentParameter(12, "Absolute", true);
                content.AddComponentParameter(13, "LightBackground", true);
                content.AddComponentParameter(14, "ChildContent", Image("img/Hourglass.gif", null, null));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads LoggedUser each time it renders, so the greeting updates after the fetch triggers
        /// a re-render.
        /// </summary>
        private void RenderWelcome(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Square", false);
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Class", "my-4");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(5);
                // The three items take 4 + 3 + 3 = 10 of 12 columns on medium screens, and
                // SpaceBetween spreads the leftover space between them.
                paper.AddComponentParameter(6, "Justify", Justify.SpaceBetween);
                paper.AddComponentParameter(7, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.AddContent(8, GridItem(12, 4, "mt-6 mx-2", item =>
                    {
                        item.AddContent(9, Text(Typo.h4, "mb-4", null, greeting =>
                        {
                            greeting.AddContent(10, "Hello, ");
                            // If LoggedUser is null, this adds a null string, so only "Hello, " is
                            // shown.
                            greeting.AddContent(11, LoggedUser?.DisplayName);
                        }));
                        item.AddContent(12, Text(Typo.h6, "mb-4", null, "Discover GemsTrack, the ultimate ERP for your gemstone business. Key features: inventory management & organization, secure and tracking."));
                    }));
                    grid.AddContent(13, GridItem(12, 3, "mt-6 mx-2", item =>
                    {
                        item.AddContent(14, Image("img/home/inventory.png", "mb-4", null));
                        item.AddContent(15, Text(Typo.h6, "home-subtitle mb-4", null, "Inventory"));
                        item.AddContent(16, Text(Typo.body1, "mb-4", null, "Manage your gemstones, diamonds and jewellery"));
                        item.OpenComponent<MudStack>(17);
                        item.AddComponentParameter(18, "Row", true);
                        item.AddComponentParameter(19, "ChildContent", (RenderFragment)(stack =>
                        {
                            // Both hrefs are relative, so they resolve against the base URI like
                            // the login redirect.
                            stack.AddContent(20, Button("inventory", FolderIcon, Color.Primary, false, "Open Inventory"));
                            stack.AddContent(21, Button("add-item", AddIcon, Color.Success, false, "Add Item"));
                        }));
                        item.CloseComponent();
                    }));
                    grid.AddContent(22, GridItem(12, 3, "mt-6 mx-2", item =>
                    {
                        item.AddContent(23, Image("img/home/marketplace.png", "mb-4", null));
                        item.AddContent(24, Text(Typo.h6, "home-subtitle mb-4", null, "Marketplace"));
                        item.AddContent(25, Text(Typo.body1, "mb-4", null, "Buy and sell gemstones, diamonds and jewellery"));
                        // Passes no href and sets disabled, so the button renders greyed out and
                        // has no link.
                        item.AddContent(26, Button(null, null, Color.Secondary, true, "Enter"));
                    }));
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Takes the count as an object, so any numeric type can be passed. AddContent renders it
        /// as its string form. The image is drawn 48 pixels square.
        /// </summary>
        private static RenderFragment CountCard(string image, string title, string? titleClass, object count) => builder =>
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Square", false);
            builder.AddComponentParameter(2, "Outlined", true);
            builder.AddComponentParameter(3, "Class", "pa-4");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(5);
                paper.AddComponentParameter(6, "Row", true);
                paper.AddComponentParameter(7, "Justify", Justify.SpaceBetween);
                paper.AddComponentParameter(8, "AlignItems", AlignItems.Center);
                paper.AddComponentParameter(9, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.AddContent(10, Image(image, null, 48));
                    stack.AddContent(11, Text(Typo.h6, titleClass, null, title));
                    // The inner fragment starts its own numbering at 0, so it cannot clash with
                    // the sequence numbers of the enclosing stack.
                    stack.AddContent(12, Text(Typo.h5, null, CountStyle, value => value.AddContent(0, count)));
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// When md or cssClass is null, its parameter is skipped and MudItem keeps its default. The
        /// sequence numbers stay fixed whether or not a parameter is added.
        /// </summary>
        private static RenderFragment GridItem(int xs, int? md, string? cssClass, RenderFragment content) => builder =>
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", xs);
            if (md != null)
            {
                builder.AddComponentParameter(2, "md", md);
            }
            if (cssClass != null)
            {
                builder.AddComponentParameter(3, "Class", cssClass);
            }
            builder.AddComponentParameter(4, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps a plain string in a fragment and passes it to the RenderFragment overload, so both
        /// overloads build the same MudText.
        /// </summary>
        private static RenderFragment Text(Typo typo, string? cssClass, string? style, string text)
            => Text(typo, cssClass, style, content => content.AddContent(0, text));

        private static RenderFragment Text(Typo typo, string? cssClass, string? style, RenderFragment content) => builder =>
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", typo);
            if (cssClass != null)
            {
                builder.AddComponentParameter(2, "Class", cssClass);
            }
            if (style != null)
            {
                builder.AddComponentParameter(3, "Style", style);
            }
            builder.AddComponentParameter(4, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// A size sets both Width and Height to the same value. A null size leaves the image at its
        /// natural dimensions.
        /// </summary>
        private static RenderFragment Image(string src, string? cssClass, int? size) => builder =>
        {
            builder.OpenComponent<MudImage>(0);
            builder.AddComponentParameter(1, "Src", src);
            if (cssClass != null)
            {
                builder.AddComponentParameter(2, "Class", cssClass);
            }
            if (size != null)
            {
                builder.AddComponentParameter(3, "Width", size);
                builder.AddComponentParameter(4, "Height", size);
            }
            builder.CloseComponent();
        };

        /// <summary>
        /// Every button uses the text variant at small size. Href, StartIcon and Disabled are added
        /// only when they differ from the defaults.
        /// </summary>
        private static RenderFragment Button(string? href, string? icon, Color color, bool disabled, string label) => builder =>
        {
            builder.OpenComponent<MudButton>(0);
            if (href != null)
            {
                builder.AddComponentParameter(1, "Href", href);
            }
            if (icon != null)
            {
                builder.AddComponentParameter(2, "StartIcon", icon);
            }
            if (disabled)
            {
                builder.AddComponentParameter(3, "Disabled", true);
            }
            builder.AddComponentParameter(4, "Variant", Variant.Text);
            builder.AddComponentParameter(5, "Size", Size.Small);
            builder.AddComponentParameter(6, "Color", color);
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, label)));
            builder.CloseComponent();
        };
    }
}
