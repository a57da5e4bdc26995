using Microsoft.AspNetCore.Components;
using QualaTro.GEMInventory.WASB.Services;
using QualaTro.GEMInventory.WASB.Shared;
using System.Threading.Tasks;

namespace QualaTro.GEMInventory.WASB.Pages
{
    [Layout(typeof(EmptyLayout))]
    [Route("/helloworld")]
    public class HelloWorld : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "h1");
            __builder.AddContent(1, Responce);
            __builder.CloseElement();
        }

        public string Responce { get; set; }
        protected override async Task OnInitializedAsync()
        {
            Responce = await HelloWorldService.GetRespose();
        }
        [Inject]
        private IHelloWorldService HelloWorldService { get; set; }
    }
}
