/*
 * Deletes the user named by UserLogin through the user service, asks the parent to reload its
 * list, and then closes the dialog, while Cancel dismisses it without deleting. A failed delete
 * shows the exception message in a snackbar, and the list is not reloaded.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared.DeleteUser
{
    /// <summary>
    /// Fenêtre modale de suppression d'un user
    /// </summary>
    public partial class DeleteUserDialog
    {
        /// <summary>
        /// Fenêtre modale parent
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Login de l'utilisateur à supprimer
        /// </summary>
        [Parameter]
        public string UserLogin { get; set; }

        [Parameter]
        public EventCallback ReloadUsers { get; set; }

        [Inject]
        private IUserService _userService { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        private async Task Submit()
        {
            try
            {
                await _userService.DeleteUserAsync(this.UserLogin);
                // Runs only when the delete did not throw.
                await this.ReloadUsers.InvokeAsync();
            }
            catch (Exception ex)
            {
                this.snackbar.Add(ex.Message, Severity.Error);
            }
            // Reached after a success and after a caught error alike, so the caller receives
            // Ok(true) in both cases.
            MudDialog.Close(DialogResult.Ok(true));
        }

        private void Cancel() => MudDialog.Cancel();
    }
}
