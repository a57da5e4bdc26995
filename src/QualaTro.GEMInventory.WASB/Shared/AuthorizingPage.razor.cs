/*
 * Code-behind for a Blazor page rendered inside DefaultLayout and for two layout components.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;

namespace QualaTro.GEMInventory.WASB.Shared;

[Layout(typeof(DefaultLayout))]
public partial class AuthorizingPage : ComponentBase
{
}

public partial class EmptyLayout:LayoutComponentBase
{
}

public partial class FixedFooter : LayoutComponentBase
{
    /// <summary>
    /// Blazor sets this by injection before rendering; default! only quiets nullable warnings.
    /// </summary>
    [Inject] private IConfiguration Configuration { get; set; } = default!;
}
