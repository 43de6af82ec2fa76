/*
 * Code-behind for the authorized root page. On initialization it loads the user list, hands it to
 * the shared users state container, then reads the current user's role. A quick filter narrows the
 * shown users by first or last name. The page opens dialogs for deleting a user and for mass term
 * import, and the delete dialog gets ReloadUsers as a callback so the list and shared state
 * refresh after a deletion.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Constants;
using Telnorex.CoffreFort.PortailWeb.Providers;
using Telnorex.CoffreFort.PortailWeb.Shared;
using Telnorex.CoffreFort.PortailWeb.Shared.DeleteUser;
using Telnorex.CoffreFort.PortailWeb.Shared.ImportTerms;
using Telnorex.CoffreFort.PortailWeb.StateContainer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telnorex.CoffreFort.PortailWeb.Pages
{
    [Authorize]
    [Route("/")]
    public partial class Accueil
    {
        public List<UserModel> Utilisateurs { get; set; } = new List<UserModel>();

        [Inject] private IUserService _userService { get; set; }

        [Inject] private ISnackbar snackbar { get; set; }

        [Inject] private IDialogService dialogService { get; set; }

        [Inject] private IConfiguration Configuration { get; set; } = null;

        [Inject] private UsersStateContainerService _userStateContainer { get; set; }

        [Inject] private CustomAuthenticationStateProvider customAuthenticationStateProvider { get; set; }

        [Inject] NavigationManager Navigation { get; set; }

        private string _searchString;

        public string Role { get; set; }

        private void OpenDeleteDialog(string userLogin)
        {
            // ReloadUsers is bound to this component, so when the dialog invokes it the refresh
            // runs here.
            var parameters = new DialogParameters<DeleteUserDialog>
            {
                { x => x.UserLogin, userLogin },
                { x => x.ReloadUsers, EventCallback.Factory.Create(this, ReloadUsers) },
            };

            var options = new DialogOptions()
            {
                CloseOnEscapeKey = true
            };

            dialogService.Show<DeleteUserDialog>(string.Empty, parameters, options);
        }

        /// <summary>
        /// Keeps every user when the search text is empty or whitespace; otherwise keeps a user
        /// whose last or first name contains it ignoring case, e.g. "dup" keeps "Dupont".
        /// </summary>
        private Func<UserModel, bool> _quickFilter => x =>
        {
            if (!string.IsNullOrWhiteSpace(_searchString) && x.LastName.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0 && x.FirstName.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
                return false;

            return true;
        };


        private void OpenMassImportTerm()
        {
            var options = new DialogOptions()
            {
                CloseOnEscapeKey = true
            };

            dialogService.Show<ImportTermsDialog>(string.Empty, options);
        }

        public async Task ReloadUsers()
        {
            try
            {
                Utilisateurs = await _userService.GetListUsersAsync();
                // Publishes the same list to the container so other components see the reloaded
                // users.
                _userStateContainer.SetValue(Utilisateurs);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // On failure Utilisateurs keeps its previous value and the container is not
                // updated.
                snackbar.Add(ex.Message, Severity.Error);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
            await ReloadUsers();

            // ReloadUsers catches its own exceptions, so the role is still read after a failed
            // load.
            Role = await customAuthenticationStateProvider.GetUserRoleAsync();
        }
    }
}
