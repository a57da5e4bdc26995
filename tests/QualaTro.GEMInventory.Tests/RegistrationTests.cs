/*
 * Checks that the registration success page greets the user named in its RegisteredUser parameter.
 */
using Bunit;
using QualaTro.GEMInventory.WASB.Pages;

namespace QualaTro.GEMInventory.Tests;

public class RegistrationTests : PageTest
{
    [Fact]
    public void RegistrationSuccessGreetsTheRegisteredUser()
    {
        var cut = Render<RegistrationSuccess>(parameters => parameters.Add(page => page.RegisteredUser, "Ann Perera"));

        Assert.Contains("Hi Ann Perera", cut.Markup);
    }
}
