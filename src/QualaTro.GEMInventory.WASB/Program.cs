/*
 * Entry point of the Blazor WebAssembly client. It mounts App on the #app element and HeadOutlet
 * after the head element, then registers services through AddServices and runs the host.
 * AddServices adds MudBlazor, browser local storage, core authorization, the authentication state
 * provider and one typed HttpClient for each service interface.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using QualaTro.GEMInventory.WASB;
using QualaTro.GEMInventory.WASB.Providers;
using QualaTro.GEMInventory.WASB.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// Registration has to happen before Build, since the service collection is fixed once the host is
// built.
Program.AddServices(builder.Services);

await builder.Build().RunAsync();

public partial class Program
{
    public static void AddServices(IServiceCollection services)
    {
        services.AddMudServices();
        services.AddBlazoredLocalStorage();
        services.AddAuthorizationCore();
        services.AddScoped<CustomAuthenticationStateProvider>();
        // The base AuthenticationStateProvider resolves to the same scoped
        // CustomAuthenticationStateProvider instance, so changes raised through the concrete type
        // reach components that use the base type.
        services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<CustomAuthenticationStateProvider>());
        services.AddHttpClient<IAuthService, AuthService>();
        services.AddHttpClient<IHelloWorldService, HelloWorldService>();
        services.AddHttpClient<IHomeService, HomeService>();
        services.AddHttpClient<IImageService, ImageService>();
        services.AddHttpClient<IInventoryService, InventoryService>();
        services.AddHttpClient<INotificationService, NotificationService>();
        services.AddHttpClient<IUserService, UserService>();
    }
}
