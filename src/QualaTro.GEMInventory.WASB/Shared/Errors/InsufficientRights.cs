using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace QualaTro.GEMInventory.WASB.Shared.Errors
{
    [Layout(typeof(DefaultLayout))]
    [Route("/insufficient-rights")]
    public class InsufficientRights : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudContainer>(0);
            __builder.AddComponentParameter(1, "Fixed", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
            __builder.AddComponentParameter(2, "Class", (object)"d-flex align-center justify-center mud-width-full");
            __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<MudBlazor.MudPaper>(4);
                __builder2.AddComponentParameter(5, "Width", (object)"800px");
                __builder2.AddComponentParameter(6, "Elevation", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(0));
                __builder2.AddComponentParameter(7, "Style", (object)"background-color:transparent");
                __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<MudBlazor.MudGrid>(9);
                    __builder3.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenComponent<MudBlazor.MudItem>(11);
                        __builder4.AddComponentParameter(12, "xs", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(3));
                        __builder4.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MudBlazor.MudImage>(14);
                            __builder5.AddComponentParameter(15, "Src", (object)"img/norights.jpg");
                            __builder5.AddComponentParameter(16, "Class", (object)"object-fill");
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(17, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudDivider>(18);
                        __builder4.AddComponentParameter(19, "Vertical", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(20, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudItem>(21);
                        __builder4.AddComponentParameter(22, "xs", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(9));
                        __builder4.AddAttribute(23, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {

                            __builder5.OpenComponent<MudBlazor.MudText>(24);
                            __builder5.AddComponentParameter(25, "Class", (object)"py-2");
                            __builder5.AddComponentParameter(26, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Color.Primary));
                            __builder5.AddComponentParameter(27, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Typo.h3));
                            __builder5.AddComponentParameter(28, "Style", (object)"mud-primary-text");
                            __builder5.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                            {
                                __builder6.AddContent(30, "Insufficient Privileges!");
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(31, "\r\n                ");
                            __builder5.OpenComponent<MudBlazor.MudText>(32);
                            __builder5.AddComponentParameter(33, "Class", (object)"py-2");
                            __builder5.AddComponentParameter(34, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Typo.body1));
                            __builder5.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                            {
                                __builder6.AddContent(36, "Sorry, You don't have rights to do this operation.");
                            }));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(37, "\r\n                ");
                            __builder5.OpenComponent<MudBlazor.MudLink>(38);
                            __builder5.AddComponentParameter(39, "Class", (object)"py-2");
                            __builder5.AddComponentParameter(40, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Typo.caption));
                            __builder5.AddComponentParameter(41, "Href", (object)"home");
                            __builder5.AddAttribute(42, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                            {
                                __builder6.AddContent(43, "BACK TO HOME");
                            }));
                            __builder5.CloseComponent();

                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(44, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudDivider>(45);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(46, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudItem>(47);
                        __builder4.AddComponentParameter(48, "xs", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(12));
                        __builder4.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MudBlazor.MudAlert>(50);
                            __builder5.AddComponentParameter(51, "Severity", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Severity.Warning));
                            __builder5.AddComponentParameter(52, "Dense", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                            __builder5.AddComponentParameter(53, "Class", (object)"my-2");
                            __builder5.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                            {
                                __builder6.AddMarkupContent(55, "\r\n                    If you think something is broken, report a problem. Send message to support@inventory-app.example\r\n                ");
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
