/*
 * Imports terms from an uploaded file. OnInputFileChanged reads the chosen file into
 * FormModel.File as bytes, and Submit validates the form before passing those bytes and
 * DeadLineNotif to the term service. The uploadingFile and isFormSubmiting flags are set while
 * each of these steps runs, and errors from either step appear in a snackbar.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Enum;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared.ImportTerms
{
    public partial class ImportTermsDialog
    {
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        public ImportTermModel FormModel { get; set; } = new();
        public MudForm? Form;

        [Inject]
        private ITermService TermService { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }

        private async Task Submit()
        {
            // IsValid is read only after Validate has run over the current field values.
            await this.Form.Validate();
            if (this.Form.IsValid)
            {
                this.isFormSubmiting = true;
                try
                {
                    await this.TermService.ImportTerms(this.FormModel.File, this.FormModel.DeadLineNotif);
                    // Closes only after an import that did not throw; on an error the dialog stays
                    // open and the snackbar shows the message.
                    MudDialog.Close(DialogResult.Ok(true));
                    this.Snackbar.Add("Import réussi !", Severity.Success);
                }
                catch (Exception ex)
                {
                    this.Snackbar.Add(ex.Message, Severity.Error);
                }
                // Cleared after both a success and a caught error.
                this.isFormSubmiting = false;
            }
        }

        private void Cancel() => MudDialog.Cancel();

        private bool isFormSubmiting = false;

        private static string DefaultDragClass = "relative rounded-lg border-2 border-dashed pa-4 mt-4 mud-width-full mud-height-full z-10";

        string DragClass = DefaultDragClass;

        bool uploadingFile = false;

        string fileName;

        private async Task OnInputFileChanged(InputFileChangeEventArgs e)
        {
            ClearDragClass();
            this.uploadingFile = true;
            this.fileName = e.File.Name;
            try
            {
                // 1024 * 500 = 512,000 bytes; a larger file makes OpenReadStream throw, and the
                // catch below handles it.
                long maxFileSize = 1024 * 500;
                using Stream stream = e.File.OpenReadStream(maxFileSize);
                using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                // The whole file is held in memory, and its bytes become the form's File, which
                // Submit sends later.
                this.FormModel.File = ms.ToArray();
            }
            catch (Exception ex)
            {
                // Neither the refused file's name nor an earlier file's bytes stay on the form.
                await Clear();
                this.Snackbar.Add(ex.Message, Severity.Error);
            }
            this.uploadingFile = false; 
        }

        private async Task Clear()
        {
            this.fileName = null;
            this.FormModel.File = null;
            ClearDragClass();
            await Task.Delay(100);
        }

        private void SetDragClass()
        {
            // Adds a primary border to the default classes; ClearDragClass restores the plain
            // default.
            DragClass = $"{DefaultDragClass} mud-border-primary";
        }

        private void ClearDragClass()
        {
            DragClass = DefaultDragClass;
        }
    }
}
