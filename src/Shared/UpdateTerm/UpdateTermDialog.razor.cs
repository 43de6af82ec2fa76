/*
 * Builds a dialog that edits one term: a required name, a limit date and a notification delay. All
 * three fields write straight into CurrentTerm. Save and delete both validate the captured form
 * first, then call the term service, then await ReloadTerms so the parent can refresh, and only
 * then close the dialog with an OK result. If any of those steps throws, the message goes to a
 * snackbar and the dialog stays open. Cancel closes without calling the service.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model.Enum;
using Telnorex.CoffreFort.PortailWeb.Converters;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;


namespace Telnorex.CoffreFort.PortailWeb.Shared.UpdateTerm;
public class UpdateTermDialog : ComponentBase
{
    /// <summary>
    /// This value cascades from the MudBlazor dialog host. Close and Cancel go through it, so this
    /// component has to be shown as a dialog rather than placed inline.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    [Parameter]
    public string UserLogin { get; set; }

    [Parameter]
    public Portail.Model.TermModel CurrentTerm { get; set; } = new();


    /// <summary>
    /// This is awaited after a successful update or delete, before the dialog closes. A failure in
    /// the parent's reload is caught and reported like a service error.
    /// </summary>
    [Parameter]
    public EventCallback ReloadTerms { get; set; }

    [Inject]
    private ITermService _termService { get; set; }
    [Inject]
    private ISnackbar snackbar { get; set; }


    /// <summary>
    /// This is assigned by the reference capture in BuildFormContent, so it stays null until the
    /// dialog has rendered once. Submit and Delete both dereference it.
    /// </summary>
    public MudForm form;


    private async Task Submit()
    {
        // IsValid is read only after validation has finished, so it reflects the current field
        // values.
        await form.Validate();

        if (form.IsValid)
        {

            try
            {
                // The order is update, then the parent reload, then close. If the update throws,
                // nothing after it runs.
                await _termService.UpdateDocumentDeadLineAsync(CurrentTerm);
                await ReloadTerms.InvokeAsync();

                MudDialog.Close(DialogResult.Ok(true));

            }
            catch (Exception e)
            {
                snackbar.Add(e.Message, Severity.Error);

            }

        }

    }
    private async Task Delete()
    {
        // Delete also requires a valid form, so a term with an empty required field cannot be
        // deleted from here, even though only its Id is sent.
        await form.Validate();

        if (form.IsValid)
        {

            try
            {
                await _termService.DeleteDocumentDeadLineAsync(CurrentTerm.Id);
                await ReloadTerms.InvokeAsync();

                MudDialog.Close(DialogResult.Ok(true));

            }
            catch (Exception e)
            {
                snackbar.Add(e.Message, Severity.Error);

            }

        }

    }

    /// <summary>
    /// The dialog closes with a cancelled result. Because the fields bind directly, edits already
    /// typed are still present in the caller's CurrentTerm object.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Cancel();
    }

    /// <summary>
    /// This renders the dialog shell. The form and the action buttons are supplied as two separate
    /// fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "Class", "pa-4");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)BuildFormContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddAttribute(1, "Model", CurrentTerm);
        builder.AddAttribute(2, "class", "d-flex flex-column gap-6 pa-4");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildFormFields);
        // The reference capture is what gives Submit and Delete access to the form's validation
        // state.
        builder.AddComponentReferenceCapture(4, value => form = (MudForm)value);
        builder.CloseComponent();
    }

    private void BuildFormFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddAttribute(1, "Variant", Variant.Outlined);
        builder.AddAttribute(2, "Label", "Nom de la certification");
        builder.AddAttribute(3, "RequiredError", "Le nom est obligatoire");
        builder.AddAttribute(4, "Required", true);
        // Immediate pushes each keystroke through ValueChanged, rather than waiting for the field
        // to lose focus.
        builder.AddAttribute(5, "Immediate", true);
        builder.AddAttribute(6, "Value", CurrentTerm.Name);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CurrentTerm.Name = value));
        builder.CloseComponent();

        builder.OpenComponent<MudDatePicker>(8);
        // DateTime.Now is taken again on every render, so dates earlier than the moment of
        // rendering cannot be picked.
        builder.AddAttribute(9, "MinDate", DateTime.Now);
        builder.AddAttribute(10, "Color", Color.Secondary);
        builder.AddAttribute(11, "RequiredError", "La date est obligatoire");
        builder.AddAttribute(12, "Placeholder", "Date limite de validité");
        builder.AddAttribute(13, "Variant", Variant.Outlined);
        builder.AddAttribute(14, "AdornmentColor", Color.Secondary);
        builder.AddAttribute(15, "Required", true);
        builder.AddAttribute(16, "Date", CurrentTerm.LimitDate);
        // The picker reports a nullable date, and null is stored as-is. The Required flag is what
        // stops the form from validating while no date is set.
        builder.AddAttribute(17, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => CurrentTerm.LimitDate = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<DeadLineNotifType>>(18);
        builder.AddAttribute(19, "Color", Color.Secondary);
        builder.AddAttribute(20, "Dense", true);
        builder.AddAttribute(21, "Variant", Variant.Outlined);
        builder.AddAttribute(22, "RequiredError", "Le délai de notification est obligatoire");
        builder.AddAttribute(23, "Required", true);
        builder.AddAttribute(24, "Value", CurrentTerm.DeadLineNotif);
        builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<DeadLineNotifType>(this, value => CurrentTerm.DeadLineNotif = value));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)BuildNotifItems);
        builder.CloseComponent();
    }

    private void BuildNotifItems(RenderTreeBuilder builder)
    {
        // There is one option for every value of DeadLineNotifType. Each label comes from the
        // converter, and the enum value itself is what gets bound.
        foreach (DeadLineNotifType item in Enum.GetValues(typeof(DeadLineNotifType)))
        {
            builder.OpenComponent<MudSelectItem<DeadLineNotifType>>(0);
            builder.AddAttribute(1, "Value", item);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, DeadLineNotifTypeStringConverter.GetDeadlineNotifTypeString(item))));
            builder.CloseComponent();
        }
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column gap-2 justify-center ma-auto");

        builder.OpenComponent<MudButton>(2);
        builder.AddAttribute(3, "Color", Color.Secondary);
        // Each button's handler is wrapped in an EventCallback tied to this component, so the
        // dialog re-renders after Submit, Delete or Cancel completes.
        builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(5, "Variant", Variant.Filled);
        builder.AddAttribute(6, "DisableElevation", true);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, "ENREGISTRER")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(9);
        builder.AddAttribute(10, "Color", Color.Dark);
        builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
        builder.AddAttribute(12, "Variant", Variant.Filled);
        builder.AddAttribute(13, "DisableElevation", true);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, "SUPPRIMER CETTE ÉCHÉANCE")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(16);
        builder.AddAttribute(17, "Color", Color.Primary);
        builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(19, "Variant", Variant.Filled);
        builder.AddAttribute(20, "DisableElevation", true);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(22, "ANNULER")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
