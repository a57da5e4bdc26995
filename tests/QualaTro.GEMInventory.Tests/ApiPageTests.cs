/*
 * bUnit tests that render the app's pages against the API and check the markup shown, the address
 * navigated to, and what the user service returns afterwards. Rendering, field filling, clicking,
 * waiting and data setup (Register, SignIn, AddItem, Connect) come from the PageTest base class.
 * The tests create the users and items they need through those helpers before rendering a page.
 */
using Blazored.LocalStorage;
using Bunit;
using QualaTro.GEMInventory.Model;
using QualaTro.GEMInventory.WASB.Pages;
using QualaTro.GEMInventory.WASB.Services;

namespace QualaTro.GEMInventory.Tests;

public class ApiPageTests : PageTest
{
    [Fact]
    public void HelloWorldShowsTheApiGreeting()
    {
        var cut = Render<HelloWorld>();

        // Expects the exact greeting text that the API's helloworld route returns.
        WaitFor(cut, () => Assert.Equal("Hello World, from the GEMInventory API", cut.Find("h1").TextContent));
    }

    [Fact]
    public async Task RegisterUserRegistersAndShowsSuccess()
    {
        var cut = RenderPage<RegisterUser>();
        FillRegistration(cut, "ann@example.com", "Secret#123");

        Click(cut, "Register");

        // FillRegistration enters first name Ann and last name Perera, so the display name is "Ann
        // Perera", with the space URL-encoded as %20 in the success address.
        WaitFor(cut, () => Assert.EndsWith("registration-success/Ann%20Perera", Navigation.Uri));
        var user = await Service<IUserService>().GetUser("ann@example.com");
        Assert.Equal("Perera", user.LastName);
        Assert.Equal(UserStatus.Active, await Service<IUserService>().IsUserExists("ann@example.com"));
    }

    [Fact]
    public async Task RegisterUserRefusesEmptyFieldsAWeakPasswordMismatchesAndTakenDetails()
    {
        // Each step corrects the previous problem so that the next validation is reached: empty
        // form, weak password, mismatched confirmation, taken mobile number, taken email.
        var cut = RenderPage<RegisterUser>();
        Click(cut, "Register");
        WaitFor(cut, () => Assert.Contains("Please fill all required detalis.", cut.Markup));

        FillRegistration(cut, "ann@example.com", "secret#123");
        Click(cut, "Register");
        WaitFor(cut, () => Assert.Contains("Uppercase characters(A-Z) required.", cut.Markup));

        // Password is still the lowercase "secret#123", so this expects the mismatch message to
        // come before the uppercase rule.
        Fill(cut, "Confirm Password", "Secret#1234");
        Click(cut, "Register");
        WaitFor(cut, () => Assert.Contains("Password and Confirm Password are not matched.", cut.Markup));

        // Bob takes 0771234567, the mobile number that FillRegistration always enters.
        await Service<IUserService>().RegisterUser(new UserDetails { UserEmail = "bob@example.com", DisplayName = "Bob Fernando", MobileNumber = "0771234567" });
        FillRegistration(cut, "ann@example.com", "Secret#123");
        Click(cut, "Register");
        WaitFor(cut, () => Assert.Contains("Entered mobile number is registed with another user.", cut.Markup));

        await Register("ann@example.com", "Ann Perera");
        FillRegistration(cut, "ann@example.com", "Secret#123");
        Click(cut, "Register");
        // Bob still holds the mobile number here, so expecting the email message means the email
        // is checked before the mobile number.
        WaitFor(cut, () => Assert.Contains("Entered email has registered account.", cut.Markup));
        // A refused registration leaves the page at the site root.
        Assert.EndsWith("/", Navigation.Uri);
    }

    [Fact]
    public async Task HomeShowsTheUsersCounts()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        await AddItem("G-1", ItemType.Gem, "ann@example.com");
        await AddItem("G-2", ItemType.Gem, "ann@example.com");
        await AddItem("D-1", ItemType.Diamond, "ann@example.com");

        var cut = RenderPage<Home>();

        // The three h5 headings hold the gem, diamond and jewelry counts in that order: two gems
        // and one diamond give 2, 1 and 0.
        WaitFor(cut, () => Assert.Equal(new[] { "2", "1", "0" }, cut.FindAll("h5").Select(count => count.TextContent)));
        Assert.Contains("Hello, Ann Perera", cut.Markup);

        // Points local storage at an email with no account; the page must then show zero counts
        // and an empty greeting rather than fail.
        await Service<ILocalStorageService>().SetItemAsync("username", "gone@example.com");
        var unknown = RenderPage<Home>();
        WaitFor(unknown, () => Assert.Equal(new[] { "0", "0", "0" }, unknown.FindAll("h5").Select(count => count.TextContent)));
        Assert.Contains("Hello, </h4>", unknown.Markup);
    }

    [Fact]
    public async Task MyProfileSavesEditedDetails()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        var cut = RenderPage<MyProfile>();
        // "Member Since" appearing is used as the sign that the profile has finished loading.
        WaitFor(cut, () => Assert.Contains("Member Since", cut.Markup));

        Click(cut, "Edit Details");
        // Only the last name changes, yet DisplayName becomes "Ann Silva", so the saved display
        // name is rebuilt from first and last name.
        Fill(cut, "Last Name", "Silva");
        Fill(cut, "Address", "Kandy");
        Click(cut, "Save Details");

        WaitFor(cut, () => Assert.Contains("Edit Details", cut.Markup));
        var user = await Service<IUserService>().GetUser("ann@example.com");
        Assert.Equal("Ann Silva", user.DisplayName);
        Assert.Equal("Kandy", user.Address);

        Click(cut, "Edit Details");
        // Switching the component's UserID to an unknown email makes the save fail; the form must
        // stay in edit mode with no loading skeletons left.
        cut.FindComponent<MyProfile>().Instance.UserID = "gone@example.com";
        Click(cut, "Save Details");
        WaitFor(cut, () =>
        {
            Assert.Contains("Unable to save the details.", Service<MudBlazor.ISnackbar>().ShownSnackbars.Select(snackbar => snackbar.Message));
            Assert.Contains("Save Details", cut.Markup);
            Assert.Empty(cut.FindComponents<MudBlazor.MudSkeleton>());
        });

        await Service<ILocalStorageService>().SetItemAsync("username", "gone@example.com");
        var unknown = RenderPage<MyProfile>();
        // A stored username with no account sends the page to the error route.
        WaitFor(unknown, () => Assert.EndsWith("error/User not found", Navigation.Uri));
    }

    [Fact]
    public async Task MyProfileShowsTheUsersAndConnectionsPictures()
    {
        // The third argument is a profile picture data URL that the page is expected to render
        // unchanged as an img src.
        await Register("ann@example.com", "Ann Perera", "data:image/png;base64,QU5O");
        await Register("bob@example.com", "Bob Fernando", "data:image/png;base64,Qk9C");
        await Connect("ann@example.com", "Ann Perera", "bob@example.com");

        var cut = RenderPage<MyProfile>();
        WaitFor(cut, () => Assert.Contains("Member Since", cut.Markup));
        // The connections are shown only after the MY CONNECTIONS tab is clicked.
        cut.FindAll(".mud-tab").First(tab => tab.TextContent.Contains("MY CONNECTIONS")).Click();

        WaitFor(cut, () => Assert.Contains("data:image/png;base64,Qk9C", cut.FindAll("img").Select(image => image.GetAttribute("src"))));
        Assert.Contains("data:image/png;base64,QU5O", cut.FindAll("img").Select(image => image.GetAttribute("src")));
    }

    [Fact]
    public async Task ChangePasswordDialogChangesThePasswordAndRefusesAWrongCurrentOne()
    {
        await Register("ann@example.com", "Ann Perera");
        await SignIn("ann@example.com");
        var cut = RenderPage<MyProfile>();
        WaitFor(cut, () => Assert.Contains("Member Since", cut.Markup));
        Click(cut, "Change Password");
        WaitFor(cut, () => Assert.Contains("Change Password for Ann Perera", cut.Markup));

        // A wrong current password comes first and must keep the dialog open with an error
        // message.
        Fill(cut, "Current Password", "Wrong#123");
        Fill(cut, "New Password", "Better#456");
        Fill(cut, "Confirme New Password", "Better#456");
        Click(cut, "Change Password");
        WaitFor(cut, () => Assert.Contains("Current password is wrong.", cut.Markup));

        // Password from the base class is the one the account was registered with, since the
        // change now succeeds with it.
        Fill(cut, "Current Password", Password);
        Click(cut, "Change Password");
        WaitFor(cut, () => Assert.Contains("Password changed.", Service<MudBlazor.ISnackbar>().ShownSnackbars.Select(snackbar => snackbar.Message)));
        var stored = await Service<IUserService>().GetPasswordDetails(new UsernameRequest { Username = "ann@example.com" });
        // The stored password must equal the new password hashed with the user's email as salt.
        Assert.Equal(QuateTor.Security.Crypto.EncryptionProvider.SHA256Encrypt("Better#456", "ann@example.com"), stored.CurrentPassword);

        // A request without a current password is refused, and the stored hash is checked to still
        // be the earlier one.
        Assert.False(await Service<IUserService>().ChangePassword(new ChangePasswordRequest { UserEmail = "ann@example.com", NewPassword = "anything" }));
        stored = await Service<IUserService>().GetPasswordDetails(new UsernameRequest { Username = "ann@example.com" });
        Assert.Equal(QuateTor.Security.Crypto.EncryptionProvider.SHA256Encrypt("Better#456", "ann@example.com"), stored.CurrentPassword);
    }

    [Fact]
    public async Task ProfileShowsAnotherUsersDetails()
    {
        await Register("ann@example.com", "Ann Perera");
        await Register("bob@example.com", "Bob Fernando");
        await SignIn("ann@example.com");

        var cut = RenderPage<Profile>(parameters => parameters.Add(page => page.UserID, "bob@example.com"));

        WaitFor(cut, () => Assert.Contains("Bob Fernando", cut.Markup));
        // "Bob Fernando" is shown split into first and last name fields, in that order.
        Assert.Equal(new[] { "Bob", "Fernando" }, cut.FindComponents<MudBlazor.MudTextField<string>>().Select(field => field.Instance.Value));
        // "BF" is made from the first letters of the two names.
        Assert.Contains("BF", cut.Markup);

        await Register("cal@example.com", "Cal Silva", "data:image/png;base64,Q0FM");
        var pictured = RenderPage<Profile>(parameters => parameters.Add(page => page.UserID, "cal@example.com"));
        // With a picture registered, the avatar shows an img with that data URL instead of
        // initials.
        WaitFor(pictured, () => Assert.Equal("data:image/png;base64,Q0FM", pictured.Find(".mud-avatar img").GetAttribute("src")));

        var unknown = RenderPage<Profile>(parameters => parameters.Add(page => page.UserID, "nobody@example.com"));
        // An unknown UserID sends the page to the error route.
        WaitFor(unknown, () => Assert.EndsWith("error/User not found", Navigation.Uri));
    }

    /// <summary>
    /// Fills every registration field by its label; the mobile number and PIN are fixed, so only
    /// the email and password vary between calls.
    /// </summary>
    private static void FillRegistration(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut, string email, string password)
    {
        Fill(cut, "Email", email);
        Fill(cut, "FirstName", "Ann");
        Fill(cut, "LastName", "Perera");
        Fill(cut, "Password", password);
        Fill(cut, "Confirm Password", password);
        Fill(cut, "Mobile Number", "0771234567");
        Fill(cut, "PIN", "1234");
        Fill(cut, "Confirm PIN", "1234");
    }
}
