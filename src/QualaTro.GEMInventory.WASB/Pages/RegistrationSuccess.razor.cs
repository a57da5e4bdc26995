/*
 * Renders a registration-confirmation page whose URL carries the registered user's name, building
 * the component tree in code through a RenderTreeBuilder instead of markup. A centered MudGrid
 * holds two items: a full-width header of three centered text lines, and a responsive card. The
 * card greets the user, asks them to verify their email, and links to the login page. The
 * RegisteredUser route value is the only input, and nothing is fetched or stored, so each render
 * depends on that parameter alone.
 */
using QualaTro.GEMInventory.WASB.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace QualaTro.GEMInventory.WASB.Pages
{
    /// <summary>
    /// The route template binds the last path segment to RegisteredUser; for example,
    /// /registration-success/guest sets it to "guest".
    /// </summary>
    [Layout(typeof(DefaultLayout))]
    [Route("/registration-success/{RegisteredUser}")]
    public class RegistrationSuccess : ComponentBase
    {
        /// <summary>
        /// The router fills this from the {RegisteredUser} segment, and the card header below reads
        /// it on every render.
        /// </summary>
        [Parameter] public string? RegisteredUser { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals that rise in source order and are unique across
        /// every nested fragment here. Render diffing matches frames by these numbers, so reusing
        /// or reordering them would mismatch elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, nameof(MudGrid.Justify), Justify.Center);
            // Each ChildContent is a RenderFragment lambda that gets its own builder, but it keeps
            // using this method's sequence numbering.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(3);
                // A span of 12 fills all twelve grid columns, so the header spans the full width
                // at every breakpoint.
                grid.AddComponentParameter(4, "xs", 12);
                grid.AddAttribute(5, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudText>(6);
                    header.AddComponentParameter(7, "Align", Align.Center);
                    header.AddComponentParameter(8, "Typo", Typo.h4);
                    header.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, "GEMSTRACK")));
                    header.CloseComponent();
                    // This whitespace only separates the rendered elements in the HTML and has no
                    // effect on the layout.
                    header.AddMarkupContent(11, "\r\n        ");

                    header.OpenComponent<MudText>(12);
                    header.AddComponentParameter(13, "Align", Align.Center);
                    header.AddComponentParameter(14, "Typo", Typo.h6);
                    header.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Sri Lankan GEM Inventory")));
                    header.CloseComponent();
                    header.AddMarkupContent(17, "\r\n        ");

                    header.OpenComponent<MudText>(18);
                    header.AddComponentParameter(19, "Align", Align.Center);
                    header.AddComponentParameter(20, "Color", Color.Info);
                    header.AddComponentParameter(21, "Typo", Typo.subtitle1);
                    header.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, "Register User")));
                    header.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(24, "\r\n    ");

                grid.OpenComponent<MudItem>(25);
                // The card spans 12 of 12 columns on small screens, 6 from md and 4 from lg.
                // Justify.Center on the grid keeps the narrower card centered.
                grid.AddComponentParameter(26, "xs", 12);
                grid.AddComponentParameter(27, "md", 6);
                grid.AddComponentParameter(28, "lg", 4);
                grid.AddAttribute(29, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudCard>(30);
                    item.AddComponentParameter(31, "Elevation", 1);
                    item.AddComponentParameter(32, "Outlined", true);
                    item.AddComponentParameter(33, "Square", true);
                    item.AddAttribute(34, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardHeader>(35);
                        card.AddAttribute(36, "ChildContent", (RenderFragment)(cardHeader =>
                        {
                            cardHeader.OpenComponent<MudText>(37);
                            cardHeader.AddComponentParameter(38, "Typo", Typo.h4);
                            cardHeader.AddAttribute(39, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(40, "Hi ");
                                // AddContent writes the name as text, so it is HTML-encoded rather
                                // than parsed; a value such as <b>x</b> appears literally.
                                text.AddContent(41, RegisteredUser);
                            }));
                            cardHeader.CloseComponent();
                        }));
                        card.CloseComponent();
                        card.AddMarkupContent(42, "\r\n            ");

                        card.OpenComponent<MudCardContent>(43);
                        card.AddAttribute(44, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudText>(45);
                            content.AddComponentParameter(46, "Typo", Typo.body1);
                            content.AddAttribute(47, "ChildContent", (RenderFragment)(text =>
                                text.AddContent(48, "Your registration process is completed. Please verify your email.")));
                            content.CloseComponent();
                        }));
                        card.CloseComponent();
                        card.AddMarkupContent(49, "\r\n            ");

                        card.OpenComponent<MudCardActions>(50);
                        card.AddAttribute(51, "ChildContent", (RenderFragment)(actions =>
                        {
                            actions.OpenComponent<MudButton>(52);
                            // With Href set, the button acts as a link to the relative path
                            // "login" rather than running a click handler.
                            actions.AddComponentParameter(53, "Href", "login");
                            actions.AddComponentParameter(54, "DropShadow", false);
                            actions.AddComponentParameter(55, "FullWidth", true);
                            actions.AddComponentParameter(56, "Variant", Variant.Filled);
                            actions.AddComponentParameter(57, "Class", "my-3");
                            actions.AddComponentParameter(58, "Color", Color.Primary);
                            actions.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "To Login")));
                            actions.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // Every Open call is matched by a Close at the same nesting level; closing out of
            // order would break the tree.
            builder.CloseComponent();
        }
    }
}
