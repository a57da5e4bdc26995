extern alias api;

using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Providers;
using QualaTro.GEMInventory.WASB.Services;
using QuateTor.Security.Crypto;

namespace QualaTro.GEMInventory.Tests;

/// <summary>
/// Renders the app's pages with the services Program.cs registers, their HttpClients reaching the API stand-in in process,
/// and the browser's localStorage kept in memory.
/// </summary>
public abstract class PageTest : BunitContext
{
    protected const string Password = "Secret#123";

    private readonly WebApplicationFactory<api::Program> api = new();
    private int mobileNumber;

    protected PageTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddJsonFile("appsettings.json").Build());
        Program.AddServices(Services);
        Services.ConfigureHttpClientDefaults(http => http.ConfigurePrimaryHttpMessageHandler(() => api.Server.CreateHandler()));
        Services.AddSingleton<IJSRuntime>(new LocalStorageJSRuntime(JSInterop.JSRuntime));
    }

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    protected T Service<T>() where T : notnull => Services.GetRequiredService<T>();

    protected IRenderedComponent<CascadingAuthenticationState> RenderPage<TPage>(Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent
        => Render<CascadingAuthenticationState>(state => state.AddChildContent(parameters ?? (_ => { })));

    protected async Task Register(string email, string displayName)
    {
        Assert.True(await Service<IUserService>().RegisterUser(new UserDetails
        {
            UserEmail = email,
            DisplayName = displayName,
            Password = EncryptionProvider.SHA256Encrypt(Password, email),
            MobileNumber = $"07700000{++mobileNumber:D2}",
            Status = UserStatus.Active
        }));
    }

    protected async Task SignIn(string email)
    {
        AuthResponce response = await Service<IAuthService>().ValidateUser(new AuthRequest { UserEmail = email, Password = EncryptionProvider.SHA256Encrypt(Password, email) });
        await Service<CustomAuthenticationStateProvider>().MarkUserAsAuthenticated(response.Token, response.ExpiredOn, email);
    }

    protected override void Dispose(bool disposing)
    {
        api.Dispose();
        base.Dispose(disposing);
    }

    private sealed class LocalStorageJSRuntime(IJSRuntime browser) : IJSRuntime
    {
        private readonly Dictionary<string, string> items = new();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            switch (identifier)
            {
                case "localStorage.getItem":
                    return ValueTask.FromResult((TValue)(object)items.GetValueOrDefault((string)args[0]));
                case "localStorage.setItem":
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
