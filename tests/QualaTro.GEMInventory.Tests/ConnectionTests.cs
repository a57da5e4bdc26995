/*
 * Exercise connections between two registered users through the main layout's search box: sending
 * a request, accepting it, removing it, and the unread notification badge. The second user's steps
 * are done by signing in as that user and rendering the layout again. Results are checked in the
 * markup, in snackbar messages and directly through IUserService and INotificationService.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;

namespace QualaTro.GEMInventory.Tests;

public class ConnectionTests : PageTest
{
    [Fact]
    public async Task SearchAddsAConnectionThatTheOtherUserAccepts()
    {
        await Register("ann@example.com", "Ann Perera");
        await Register("bob@example.com", "Bob Fernando");
        await SignIn("ann@example.com");
        var cut = RenderLayout();

        Search(cut, "bob");
        WaitFor(cut, () => Assert.Contains("bob@example.com", cut.Markup));
        Click(cut, "Add Connection");
        // Exactly one snackbar starting with this text must appear, so a duplicated send fails
        // here.
        WaitFor(cut, () => Assert.Single(Service<MudBlazor.ISnackbar>().ShownSnackbars, snackbar => snackbar.Message.StartsWith("Connection request was sent")));

        await SignIn("bob@example.com");
        cut = RenderLayout();
        Search(cut, "Ann");
        // Bob finds Ann's pending request marked Requested and accepts it from the same search
        // result.
        WaitFor(cut, () => Assert.Contains("Requested", cut.Markup));
        Click(cut, "Accept");
        WaitFor(cut, () => Assert.Contains(Service<MudBlazor.ISnackbar>().ShownSnackbars, snackbar => snackbar.Message == "Connection request was accepted."));

        // Acceptance must link both sides: each user's friend list holds exactly the other user's
        // email.
        Assert.Equal("bob@example.com", Assert.Single((await Service<IUserService>().GetFriends("ann@example.com")).Friends).FriendID);
        Assert.Equal("ann@example.com", Assert.Single((await Service<IUserService>().GetFriends("bob@example.com")).Friends).FriendID);
        Search(cut, "Ann");
        // Once connected, the search result for Ann links to her profile page.
        WaitFor(cut, () => Assert.Contains("profile/ann@example.com", cut.FindAll("a").Select(link => link.GetAttribute("href"))));
    }

    [Fact]
    public async Task RemoveConnectionRemovesIt()
    {
        await Register("ann@example.com", "Ann Perera");
        await Register("bob@example.com", "Bob Fernando");
        // Connect leaves Ann signed in, so the layout renders as Ann.
        await Connect("ann@example.com", "Ann Perera", "bob@example.com");
        var cut = RenderLayout();

        Search(cut, "bob");
        WaitFor(cut, () => Assert.Contains("Connected since", cut.Markup));
        Click(cut, "Remove Connection");
        Click(cut, "Yes");

        WaitFor(cut, () => Assert.Contains(Service<MudBlazor.ISnackbar>().ShownSnackbars, snackbar => snackbar.Message == "Connection request was deleted."));
        Assert.Empty((await Service<IUserService>().GetFriends("ann@example.com")).Friends);
    }

    [Fact]
    public async Task NotificationCountShowsUnreadNotificationsAndMarkingOneReadLowersIt()
    {
        await Register("ann@example.com", "Ann Perera");
        await Register("bob@example.com", "Bob Fernando");
        await Connect("ann@example.com", "Ann Perera", "bob@example.com");
        await AddItem("G-1", ItemType.Gem, "ann@example.com", partner: "bob@example.com");
        await SignIn("bob@example.com");
        var cut = RenderLayout();
        // Bob's badge is expected to show 2 unread notifications once the connection and the 25%
        // partnership exist; reading one must drop it to 1, both in the badge and in the service.
        WaitFor(cut, () => Assert.Equal("2", cut.Find("span.mud-badge").TextContent.Trim()));

        // The first menu activator button is taken to be the notification menu.
        cut.FindAll(".mud-menu-activator button")[0].Click();
        WaitFor(cut, () => Assert.Contains("Ann Perera added you as a 25% partner of item G-1.", cut.Markup));
        cut.FindAll(".mud-list-item").First(item => item.TextContent.Contains("partner of item G-1")).Click();

        WaitFor(cut, () => Assert.Equal("1", cut.Find("span.mud-badge").TextContent.Trim()));
        Assert.Equal(1, await Service<INotificationService>().GetNotificationCount("bob@example.com"));
    }

    /// <summary>
    /// Renders MainLayout with a plain text body, so only the layout's own controls are under test.
    /// </summary>
    private IRenderedComponent<Microsoft.AspNetCore.Components.Authorization.CascadingAuthenticationState> RenderLayout()
        => RenderPage<MainLayout>(parameters => parameters.Add(layout => layout.Body, (RenderFragment)(body => body.AddContent(0, "page"))));

    /// <summary>
    /// Types into the field whose placeholder is Search users, then clicks the first button whose
    /// icon markup contains the given path fragment, since that button has no text.
    /// </summary>
    private static void Search(IRenderedComponent<IComponent> cut, string text)
    {
        cut.FindComponents<MudBlazor.MudTextField<string>>().Single(field => field.Instance.Placeholder == "Search users").Find("input").Change(text);
        cut.FindAll("button").First(button => button.InnerHtml.Contains("M15.5 14h")).Click();
    }
}
