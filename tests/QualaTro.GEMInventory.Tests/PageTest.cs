/*
 * Base class for the page tests. Each test instance builds a bUnit context with the app's own
 * services, points every HttpClient at an in-process API host, and keeps localStorage in a
 * dictionary. Data helpers (Register, Connect, SignIn, AddItem) call the app's services directly,
 * while RenderPage, Fill, Click and WaitFor drive rendered markup. Tests register users, sign one
 * in, then render a page. Sign-in state lives in the provider and the in-memory localStorage, so a
 * later SignIn replaces the earlier user.
 */
extern alias api;

using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Providers;
using QualaTro.GEMInventory.WASB.Services;
using QuateTor.Security.Crypto;

namespace QualaTro.GEMInventory.Tests;

/// <summary>
/// Renders the app's pages with the services Program.cs registers, their HttpClients reaching the API stand-in in process,
/// and the browser's localStorage kept in memory.
/// </summary>
public abstract class PageTest : BunitContext, IAsyncLifetime
{
    /// <summary>
    /// Every registered user shares this password; Register and SignIn hash it with the email in
    /// the same way, so the stored and sent values match.
    /// </summary>
    protected const string Password = "Secret#123";

    /// <summary>
    /// WebApplicationFactory starts the API host on first use of Server, and this instance is
    /// disposed with the test.
    /// </summary>
    private readonly WebApplicationFactory<api::Program> api = new();
    /// <summary>
    /// Counts registrations so each user in one test gets a distinct mobile number.
    /// </summary>
    private int mobileNumber;

    protected PageTest()
    {
        // Loose mode lets unplanned JS calls return default values instead of failing the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddJsonFile("appsettings.json").Build());
        // The app's registrations come first, so the HttpClient default and the IJSRuntime added
        // after them take effect; resolving IJSRuntime returns the last registration.
        Program.AddServices(Services);
        // Every HttpClient the app creates sends its requests to the in-process test server rather
        // than the network.
        Services.ConfigureHttpClientDefaults(http => http.ConfigurePrimaryHttpMessageHandler(() => api.Server.CreateHandler()));
        Services.AddSingleton<IJSRuntime>(new LocalStorageJSRuntime(JSInterop.JSRuntime));
    }

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    protected T Service<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Renders a page as App.razor does: under the authentication state, beside MudBlazor's popover and dialog providers.</summary>
    protected IRenderedComponent<CascadingAuthenticationState> RenderPage<TPage>(Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent
        => Render<CascadingAuthenticationState>(state => state
            .AddChildContent<MudPopoverProvider>()
            .AddChildContent<MudDialogProvider>()
            .AddChildContent(parameters ?? (_ => { })));

    /// <summary>
    /// Retries for up to 10 seconds until a string text field with this exact label exists, then
    /// changes the first input or textarea inside it.
    /// </summary>
    protected static void Fill(IRenderedComponent<IComponent> cut, string label, string value)
        => cut.WaitForAssertion(() => cut.FindComponents<MudTextField<string>>().First(field => field.Instance.Label == label).Find("input,textarea").Change(value), TimeSpan.FromSeconds(10));

    /// <summary>
    /// Clicks the first button whose trimmed text equals the given text exactly, retrying for up to
    /// 10 seconds while the page renders.
    /// </summary>
    protected static void Click(IRenderedComponent<IComponent> cut, string text)
        => cut.WaitForAssertion(() => cut.FindAll("button").First(button => button.TextContent.Trim() == text).Click(), TimeSpan.FromSeconds(10));

    protected static void WaitFor(IRenderedComponent<IComponent> cut, Action assertion) => cut.WaitForAssertion(assertion, TimeSpan.FromSeconds(10));

    protected async Task Register(string email, string displayName, string profilePicture = null)
    {
        // The first call gives 0770000001 and the second 0770000002, as D2 pads the counter to two
        // digits.
        Assert.True(await Service<IUserService>().RegisterUser(new UserDetails
        {
            UserEmail = email,
            DisplayName = displayName,
            Password = EncryptionProvider.SHA256Encrypt(Password, email),
            MobileNumber = $"07700000{++mobileNumber:D2}",
            ProfilePicture = profilePicture,
            Status = UserStatus.Active
        }));
    }

    protected async Task Connect(string requester, string requesterName, string connection)
    {
        var users = Service<IUserService>();
        // The connection user finds the pending request by searching for the requester's email,
        // then accepts it with that single result's LinkID.
        Assert.True(await users.AddConnection(new AddConnecationRequest { RequesterEmail = requester, RequesterDisplayName = requesterName, ConnectionEmail = connection }));
        var found = await users.SearchConnections(new SearchRequest { SearchText = requester, RequesterEmail = connection });
        Assert.True(await users.AcceptConnection(new ChangeConnectionRequest { RequesterEmail = connection, LinkID = found.Single().LinkID }));
        // Ends with the requester signed in, which callers rely on when rendering afterwards.
        await SignIn(requester);
    }

    protected async Task SignIn(string email)
    {
        // Gets a real token from the API and hands it to the provider, bypassing the Login page.
        AuthResponce response = await Service<IAuthService>().ValidateUser(new AuthRequest { UserEmail = email, Password = EncryptionProvider.SHA256Encrypt(Password, email) });
        await Service<CustomAuthenticationStateProvider>().MarkUserAsAuthenticated(response.Token, response.ExpiredOn, email);
    }

    protected async Task AddItem(string id, ItemType type, string owner, string partner = null)
    {
        // A 25 percent partnership is added only when a partner email is given, and
        // HasAPartnership follows the same condition.
        var response = await Service<IInventoryService>().Add(new AddInventoryRequest
        {
            NewInventoryItem = new InventoryItem
            {
                ID = id, Type = type, Description = "Blue sapphire", Color = "Blue", CurrentWeightInCarat = 2.5, Cost = "1000", Price = "1500",
                Clarity = "EyeClean", Intensity = "Vivid", Treatment = "Unheated", Size = "5 mm x 4 mm x 3 mm", Image = "iVBORw0KGgo=",
                AddedBy = owner, HasAPartnership = partner != null, PartnershipID = partner
            },
            NewInventoryItemOwnership = new AddOwnershipRequst { ItemId = id, CurrentOwner = owner },
            NewInventoryItemPartnership = partner == null ? null : new AddPartnershipRequest { ItemID = id, PartnerID = partner, Presentage = 25 },
            NewInventoryItemImages = new List<InventoryItemImage> { new InventoryItemImage { ItemId = id, ItemImage = "/9j/4AAQ" } }
        });
        Assert.True(response.OverallResult);
    }

    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// The bUnit context and its services are disposed before the API host.
    /// </summary>
    async Task IAsyncLifetime.DisposeAsync()
    {
        await base.DisposeAsync();
        await api.DisposeAsync();
    }

    /// <summary>
    /// Serves the browser's localStorage calls from an in-memory dictionary: get, set and remove
    /// act on it, and any other call goes to bUnit's JS runtime.
    /// </summary>
    private sealed class LocalStorageJSRuntime(IJSRuntime browser) : IJSRuntime
    {
        private readonly Dictionary<string, string> items = new();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            switch (identifier)
            {
                case "localStorage.getItem":
                    // A missing key yields null, as localStorage.getItem does.
                    return ValueTask.FromResult((TValue)(object)items.GetValueOrDefault((string)args[0]));
                case "localStorage.setItem":
                    // Setting a key overwrites any earlier value for it.
                    items[(string)args[0]] = (string)args[1];
                    return ValueTask.FromResult(default(TValue));
                case "localStorage.removeItem":
                    items.Remove((string)args[0]);
                    return ValueTask.FromResult(default(TValue));
                default:
                    return browser.InvokeAsync<TValue>(identifier, cancellationToken, args);
            }
        }
    }
}
