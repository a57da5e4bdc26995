/*
 * Renders one h1 heading holding the text returned by the injected hello-world service, fetched
 * once when the component initializes, at the /helloworld route under EmptyLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;
using System.Threading.Tasks;

namespace QualaTro.GEMInventory.WASB.Pages
{
    [Layout(typeof(EmptyLayout))]
    [Route("/helloworld")]
    public class HelloWorld : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h1");
            builder.AddContent(1, Responce);
            builder.CloseElement();
        }

        public string Responce { get; set; }
        /// <summary>
        /// The first render can run before this await finishes and show an empty heading;
        /// ComponentBase renders again once the task completes and Responce is set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Responce = await HelloWorldService.GetRespose();
        }
        [Inject]
        private IHelloWorldService HelloWorldService { get; set; }
    }
}
