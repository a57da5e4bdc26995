/*
 * Drive sign-in, sign-out and the periodic token re-check through the rendered Login page, the
 * main layout and CustomAuthenticationStateProvider. Each test checks the accessToken kept in
 * localStorage and the resulting user. A last test renders the error pages with fixed texts. Every
 * test but that one first registers its user through the PageTest helpers.
 */
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components;
using QualaTro.GEMInventory.WASB.Pages;
using QualaTro.GEMInventory.WASB.Providers;
using QualaTro.GEMInventory.WASB.Shared;
using QualaTro.GEMInventory.WASB.Shared.Errors;

namespace QualaTro.GEMInventory.Tests;

public class AuthTests : PageTest
{
    [Fact]
    public async Task SignInWithTheRightPasswordReachesHomeAndStoresTheToken()
    {
        await Register("ann@example.com", "Ann Perera");
        var cut = RenderPage<Login>();

        Fill(cut, "Email", "ann@example.com");
        Fill(cut, "Password", Password);
        // The Login page is expected to store a token in the in-memory localStorage, go to /home
        // and report the email as the user's name.
        Click(cut, "Login");

        WaitFor(cut, () => Assert.EndsWith("/home", Navigation.Uri));
        Assert.NotNull(await Service<ILocalStorageService>().GetItemAsync<string>("accessToken"));
        var state = await Service<CustomAuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.Equal("ann@example.com", state.User.Identity.Name);
    }

    [Fact]
    public async Task SignInWithAWrongPasswordShowsTheErrorAndStoresNothing()
    {
        await Register("ann@example.com", "Ann Perera");
        var cut = RenderPage<Login>();

        // Submitting with both fields empty comes first, so the required-field message is checked
        // before the failing sign-in.
        Click(cut, "Login");
        WaitFor(cut, () => Assert.Contains("Please fill all required detalis.", cut.Markup));

        Fill(cut, "Email", "ann@example.com");
        Fill(cut, "Password", "Wrong#123");
        Click(cut, "Login");

        WaitFor(cut, () => Assert.Contains("Entered email or password is wrong.", cut.Markup));
        Assert.Null(await Service<ILocalStorageService>().GetItemAsync<string>("accessToken"));
        // Staying on the root URI shows that a refused sign-in does not navigate anywhere.
        Assert.EndsWith("/", Navigation.Uri);
    }

    [Fact]
    public async Task SignOutClearsTheStoredToken()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        var cut = RenderPage<MainLayout>(parameters => parameters.Add(layout => layout.Body, (RenderFragment)(body => body.AddContent(0, "page"))));

        // The avatar opens the user menu; both clicks are retried inside WaitFor until the popover
        // content has rendered.
        WaitFor(cut, () => cut.Find(".mud-avatar").Click());
        WaitFor(cut, () => cut.FindAll(".mud-list-item").Single(item => item.TextContent.Contains("Sign Out")).Click());

        WaitFor(cut, () => Assert.EndsWith("/login", Navigation.Uri));
        Assert.Null(await Service<ILocalStorageService>().GetItemAsync<string>("accessToken"));
        var state = await Service<CustomAuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.False(state.User.Identity.IsAuthenticated);
    }

    [Fact]
    public async Task AStoredTokenIsCheckedAgainOnceTheCheckIsDue()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        var storage = Service<ILocalStorageService>();
        var provider = Service<CustomAuthenticationStateProvider>();

        // Moving lastCheck one minute beyond ValidateUserTokenDurationFromMins makes the check
        // due: with a duration of 30, lastCheck becomes 31 minutes ago. The still-valid token
        // passes.
        await storage.SetItemAsync("lastCheck", DateTime.Now.AddMinutes(-provider.ValidateUserTokenDurationFromMins - 1));
        Assert.True((await provider.GetAuthenticationStateAsync()).User.Identity.IsAuthenticated);

        // The test expects no re-check yet, because the previous call made the check fresh. Only
        // once lastCheck is made stale again is the refused token rejected and the user signed
        // out.
        await storage.SetItemAsync("accessToken", "refused-by-the-api");
        Assert.True((await provider.GetAuthenticationStateAsync()).User.Identity.IsAuthenticated);
        await storage.SetItemAsync("lastCheck", DateTime.Now.AddMinutes(-provider.ValidateUserTokenDurationFromMins - 1));
        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity.IsAuthenticated);
    }

    [Fact]
    public void ErrorPagesRenderTheirTexts()
    {
        Assert.Contains("Item is null", Render<Error>(parameters => parameters.Add(page => page.Message, "Item is null")).Markup);
        Assert.Contains("Unauthorized!", Render<Error401>().Markup);
        Assert.Contains("Opps! Page not found", Render<Error404>().Markup);
        Assert.Contains("Insufficient Privileges!", Render<InsufficientRights>().Markup);
    }
}
