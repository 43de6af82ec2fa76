/*
 * Renders a MudBlazor confirmation dialog in code, with the Content text as body followed by
 * ANNULER and CONFIRMER buttons. Both buttons close the cascaded dialog instance with an Ok
 * result, carrying true for confirm and false for cancel. Callers therefore read the boolean Data
 * rather than checking for cancellation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared.Confirmation;

public class ConfirmationDialog : ComponentBase
{
    /// <summary>
    /// Null when not shown inside a MudBlazor dialog; the ?. calls then make both buttons do
    /// nothing.
    /// </summary>
    [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }
    /// <summary>
    /// Text affiché en contenu de la popup
    /// </summary>
    [Parameter] public string? Content { get; set; }
    

    protected void Submit() => MudDialog?.Close(DialogResult.Ok(true));
    private void Cancel() => MudDialog?.Close(DialogResult.Ok(false));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that Blazor's diff uses to match frames; keep them
        // unique and unchanged between renders.
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content => content.AddContent(2, Content)));
        builder.AddAttribute(3, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(4);
            actions.AddAttribute(5, "Color", Color.Primary);
            actions.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(7, "Variant", Variant.Filled);
            actions.AddAttribute(8, "DisableElevation", true);
            actions.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, "ANNULER")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(11);
            actions.AddAttribute(12, "Color", Color.Secondary);
            actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(14, "Variant", Variant.Filled);
            actions.AddAttribute(15, "DisableElevation", true);
            actions.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, "CONFIRMER")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
