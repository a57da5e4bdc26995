/*
 * Renders the page at /insufficient-rights inside DefaultLayout, telling the user they lack rights
 * for an operation. BuildRenderTree builds the MudBlazor markup by hand. A centered container
 * holds an 800px transparent paper. Inside it, a grid places an image and a vertical divider
 * beside a heading, a message and a link home, then a horizontal divider and a warning alert. Each
 * nested RenderFragment lambda writes into its own builder, and every Open call is closed on that
 * same builder before the lambda ends.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace QualaTro.GEMInventory.WASB.Shared.Errors
{
    [Layout(typeof(DefaultLayout))]
    [Route("/insufficient-rights")]
    public class InsufficientRights : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals rising through the whole tree. The renderer
            // diffs frames by them, so new frames need fresh numbers rather than reused or shifted
            // ones.
            builder.OpenComponent<MudContainer>(0);
            builder.AddComponentParameter(1, "Fixed", false);
            builder.AddComponentParameter(2, "Class", "d-flex align-center justify-center mud-width-full");
            // ChildContent is supplied as a RenderFragment attribute. Its lambda receives a
            // separate builder, here paper, which emits the container's inner content when the
            // container renders.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudPaper>(4);
                paper.AddComponentParameter(5, "Width", "800px");
                paper.AddComponentParameter(6, "Elevation", 0);
                paper.AddComponentParameter(7, "Style", "background-color:transparent");
                paper.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudGrid>(9);
                    grid.AddAttribute(10, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<MudItem>(11);
                        // The grid counts in twelfths. The image takes xs 3 and the text column xs
                        // 9, which together fill one row, and the later xs 12 item takes a full
                        // row of its own.
                        items.AddComponentParameter(12, "xs", 3);
                        items.AddAttribute(13, "ChildContent", (RenderFragment)(image =>
                        {
                            image.OpenComponent<MudImage>(14);
                            image.AddComponentParameter(15, "Src", "img/norights.jpg");
                            image.AddComponentParameter(16, "Class", "object-fill");
                            image.CloseComponent();
                        }));
                        items.CloseComponent();
                        // Whitespace-only markup between components. It adds a text node but
                        // nothing visible in the grid layout.
                        items.AddMarkupContent(17, "\r\n            ");
                        items.OpenComponent<MudDivider>(18);
                        // Vertical makes this divider a separator between the image and text
                        // columns. The later divider stays horizontal and sits above the alert.
                        items.AddComponentParameter(19, "Vertical", true);
                        items.CloseComponent();
                        items.AddMarkupContent(20, "\r\n            ");
                        items.OpenComponent<MudItem>(21);
                        items.AddComponentParameter(22, "xs", 9);
                        items.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
                        {

                            text.OpenComponent<MudText>(24);
                            text.AddComponentParameter(25, "Class", "py-2");
                            text.AddComponentParameter(26, "Color", Color.Primary);
                            text.AddComponentParameter(27, "Typo", Typo.h3);
                            text.AddComponentParameter(28, "Style", "mud-primary-text");
                            text.AddAttribute(29, "ChildContent", (RenderFragment)(content =>
                            {
                                // Plain text passed to AddContent is HTML-encoded on output,
                                // unlike the AddMarkupContent calls.
                                content.AddContent(30, "Insufficient Privileges!");
                            }));
                            text.CloseComponent();
                            text.AddMarkupContent(31, "\r\n                ");
                            text.OpenComponent<MudText>(32);
                            text.AddComponentParameter(33, "Class", "py-2");
                            text.AddComponentParameter(34, "Typo", Typo.body1);
                            text.AddAttribute(35, "ChildContent", (RenderFragment)(content =>
                            {
                                content.AddContent(36, "Sorry, You don't have rights to do this operation.");
                            }));
                            text.CloseComponent();
                            text.AddMarkupContent(37, "\r\n                ");
                            text.OpenComponent<MudLink>(38);
                            text.AddComponentParameter(39, "Class", "py-2");
                            text.AddComponentParameter(40, "Typo", Typo.caption);
                            // The relative href home resolves against the page's base address, so
                            // the link reaches the same target from any route.
                            text.AddComponentParameter(41, "Href", "home");
                            text.AddAttribute(42, "ChildContent", (RenderFragment)(content =>
                            {
                                content.AddContent(43, "BACK TO HOME");
                            }));
                            text.CloseComponent();

                        }));
                        items.CloseComponent();
                        items.AddMarkupContent(44, "\r\n            ");
                        items.OpenComponent<MudDivider>(45);
                        items.CloseComponent();
                        items.AddMarkupContent(46, "\r\n            ");
                        items.OpenComponent<MudItem>(47);
                        items.AddComponentParameter(48, "xs", 12);
                        items.AddAttribute(49, "ChildContent", (RenderFragment)(alert =>
                        {
                            alert.OpenComponent<MudAlert>(50);
                            // Warning severity with Dense gives a compact, warning-coloured alert
                            // on its own full-width row.
                            alert.AddComponentParameter(51, "Severity", Severity.Warning);
                            alert.AddComponentParameter(52, "Dense", true);
                            alert.AddComponentParameter(53, "Class", "my-2");
                            alert.AddAttribute(54, "ChildContent", (RenderFragment)(content =>
                            {
                                // AddMarkupContent inserts this string as raw markup, so any HTML
                                // placed in it would be rendered rather than escaped.
                                content.AddMarkupContent(55, "\r\n                    If you think something is broken, report a problem. Send message to support@inventory-app.example\r\n                ");
                            }));
                            alert.CloseComponent();
                        }));
                        items.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
