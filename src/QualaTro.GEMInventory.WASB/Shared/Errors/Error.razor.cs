/*
 * Error page under the default layout that receives Message from the last segment of the
 * /error/{Message} route.
 */
using Microsoft.AspNetCore.Components;

namespace QualaTro.GEMInventory.WASB.Shared.Errors
{
    [Layout(typeof(DefaultLayout))]
    [Route("/error/{Message}")]
    public partial class Error : ComponentBase
    {
        [Parameter] public string Message { get; set; }
    }
}
