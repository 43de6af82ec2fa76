/*
 * A MudBlazor dialog form for adding a term, with three required fields bound two-way to NewTerm:
 * the name, the limit date and the notification delay. Submit validates through the MudForm
 * captured at render, calls ITermService.AddTermAsync for UserLogin, asks the parent to reload its
 * list and closes with Ok(true). Any exception is shown in a snackbar and the dialog stays open.
 * Cancel ends it with a canceled result.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Enum;
using Telnorex.CoffreFort.PortailWeb.Converters;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared.CreateTerm;

public class AddTermDialog : ComponentBase
{
    [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }
    [Parameter] public string? UserLogin { get; set; }
    [Parameter] public EventCallback ReloadTerms { get; set; }
    [Inject] private ITermService? _termService { get; set; }
    [Inject] private ISnackbar? snackbar { get; set; }

    /// <summary>
    /// One instance lives for the dialog's lifetime and is mutated by the ValueChanged callbacks,
    /// so Submit sends whatever the fields last wrote.
    /// </summary>
    public TermModel? NewTerm { get; set; } = new();

    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is null until the first render.
    /// </summary>
    public MudForm? form;

    private async Task Submit()
    {
        // Validate runs the Required rules of the form's fields, and IsValid is read only after it
        // finishes.
        await form.Validate();
        if (form.IsValid)
        {
            try
            {
                // The list is reloaded only after the add succeeds, and the dialog closes last; an
                // exception from either call skips the close.
                await _termService.AddTermAsync(UserLogin, NewTerm);
                await ReloadTerms.InvokeAsync();
                MudDialog.Close(DialogResult.Ok(true));
            }
            catch (Exception ex)
            {
                snackbar.Add(ex.Message, Severity.Error);
            }
        }
    }
    /// <summary>
    /// Cancel, not Close, so the caller's result is marked canceled instead of carrying data.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "Class", "pa-4");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudForm>(3);
            content.AddAttribute(4, "Model", NewTerm);
            content.AddAttribute(5, "class", "d-flex flex-column gap-6 pa-4");
            content.AddAttribute(6, "ChildContent", (RenderFragment)(fields =>
            {
                fields.OpenComponent<MudTextField<string>>(7);
                fields.AddAttribute(8, "Variant", Variant.Outlined);
                fields.AddAttribute(9, "Label", "Nom de la certification");
                fields.AddAttribute(10, "RequiredError", "Le nom est obligatoire");
                fields.AddAttribute(11, "Required", true);
                // Value plus ValueChanged is a hand-written two-way binding: typing "ISO" calls
                // the callback, sets NewTerm.Name to "ISO", and the next render passes it back as
                // Value.
                fields.AddAttribute(12, "Value", NewTerm.Name);
                fields.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewTerm.Name = value));
                fields.CloseComponent();

                fields.OpenComponent<MudDatePicker>(14);
                // Recomputed from the local clock on each render, so earlier dates cannot be
                // picked.
                fields.AddAttribute(15, "MinDate", DateTime.Now);
                fields.AddAttribute(16, "Color", Color.Secondary);
                fields.AddAttribute(17, "RequiredError", "La date est obligatoire");
                fields.AddAttribute(18, "Placeholder", "Date limite de validité");
                fields.AddAttribute(19, "Variant", Variant.Outlined);
                fields.AddAttribute(20, "AdornmentColor", Color.Secondary);
                fields.AddAttribute(21, "Required", true);
                fields.AddAttribute(22, "Date", NewTerm.LimitDate);
                // The callback is typed DateTime?, so LimitDate must accept null.
                fields.AddAttribute(23, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => NewTerm.LimitDate = value));
                fields.CloseComponent();

                fields.OpenComponent<MudSelect<DeadLineNotifType>>(24);
                fields.AddAttribute(25, "Color", Color.Secondary);
                fields.AddAttribute(26, "Variant", Variant.Outlined);
                fields.AddAttribute(27, "RequiredError", "Le délai de notification est obligatoire");
                fields.AddAttribute(28, "Required", true);
                fields.AddAttribute(29, "Value", NewTerm.DeadLineNotif);
                fields.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<DeadLineNotifType>(this, value => NewTerm.DeadLineNotif = value));
                fields.AddAttribute(31, "ChildContent", (RenderFragment)(items =>
                {
                    // One option per enum value, in the order Enum.GetValues returns them,
                    // labelled by DeadLineNotifTypeStringConverter. The loop reuses sequence
                    // numbers 32 to 35 for each item, which Blazor matches by position.
                    foreach (DeadLineNotifType item in Enum.GetValues(typeof(DeadLineNotifType)))
                    {
                        items.OpenComponent<MudSelectItem<DeadLineNotifType>>(32);
                        items.AddAttribute(33, "Value", item);
                        items.AddAttribute(34, "ChildContent", (RenderFragment)(text =>
                            text.AddContent(35, DeadLineNotifTypeStringConverter.GetDeadlineNotifTypeString(item))));
                        items.CloseComponent();
                    }
                }));
                fields.CloseComponent();
            }));
            // Stores the rendered MudForm in form so Submit can validate it.
            content.AddComponentReferenceCapture(36, value => form = (MudForm)value);
            content.CloseComponent();
        }));
        builder.AddAttribute(37, "DialogActions", (RenderFragment)(actions =>
        {
            // Wraps both buttons in a centered flex row.
            actions.OpenElement(38, "div");
            actions.AddAttribute(39, "class", "d-flex gap-2 justify-center ma-auto");

            actions.OpenComponent<MudButton>(40);
            actions.AddAttribute(41, "Color", Color.Primary);
            actions.AddAttribute(42, "Variant", Variant.Filled);
            actions.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(44, "DisableElevation", true);
            actions.AddAttribute(45, "ChildContent", (RenderFragment)(text => text.AddContent(46, "ANNULER")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(47);
            actions.AddAttribute(48, "Color", Color.Secondary);
            actions.AddAttribute(49, "Variant", Variant.Filled);
            actions.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(51, "DisableElevation", true);
            actions.AddAttribute(52, "ChildContent", (RenderFragment)(text => text.AddContent(53, "AJOUTER")));
            actions.CloseComponent();

            actions.CloseElement();
        }));
        builder.CloseComponent();
    }
}
