/*
 * Renders a secondary-styled alert box with a pencil icon, the Title parameter in bold, and a
 * fixed survey invitation whose link opens in a new tab.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telnorex.CoffreFort.PortailWeb.Shared
{
    public class SurveyPrompt : ComponentBase
    {

        #region CONSTRUCTORS

        #endregion

        #region SERVICES

        #endregion

        #region PARAMETERS

        [Parameter]
        public string Title { get; set; }
        #endregion

        #region FIELD

        #endregion

        #region PROPERTIES

        #endregion

        #region EVENTS

        #endregion

        #region METHODS
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-secondary mt-4");
            builder.AddMarkupContent(2, "<span class=\"oi oi-pencil me-2\" aria-hidden=\"true\"></span>\n    ");
            builder.OpenElement(3, "strong");
            // Title goes through AddContent, so it is HTML-encoded, unlike the markup segments
            // around it; a null Title leaves the strong element empty.
            builder.AddContent(4, Title);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n\n    ");
            // Static markup is emitted as-is, including the whitespace text nodes around the link.
            builder.AddMarkupContent(6, "<span class=\"text-nowrap\">\n        Please take our\n        <a target=\"_blank\" class=\"font-weight-bold link-dark\" href=\"https://go.microsoft.com/fwlink/?linkid=2186157\">brief survey</a></span>\n    and tell us what you think.\n");
            builder.CloseElement();
        }
        #endregion METHODS
    }
}
