/*
 * Fills the page's state when it loads: the signed-in user's role, the role and company lists, and
 * the user found from the email in the route. UpdateUser validates the MudBlazor form and only
 * then saves the edited user through the user service. Errors in either step are shown as an error
 * snackbar with the exception message. A successful save shows a confirmation and returns to the
 * root page.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.DAL.Api;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.PortailWeb.Providers;
using Telnorex.CoffreFort.PortailWeb.Shared.SelectUserRole;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;


namespace Telnorex.CoffreFort.PortailWeb.Pages
{
    [Route("/EditUser/{EmailUser}")]
    [Authorize]
    public partial class EditForm
    {
        [Parameter]
        public string EmailUser { get; set; }

        public string Role { get; set; }

        public MudForm? form;

        [Inject] private IUserService _userService { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] NavigationManager Navigation { get; set; }
        [Inject] CustomAuthenticationStateProvider customAuthenticationStateProvider {  get; set; }

        /// <summary>
        /// Starts as an empty model, so bindings have an object before loading finishes.
        /// </summary>
        public UserModel currentUser { get; set; } =  new UserModel();
        public List<string> Roles { get; set;} = new List<string>();
        public List<string> Companies { get; set; } = new List<string>();

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Calls run one after another, so a failure skips the remaining loads and leaves
                // their defaults in place.
                Role = await customAuthenticationStateProvider.GetUserRoleAsync();
                Roles = await _userService.GetRolesAsync();
                Companies = await _userService.GetCompaniesAsync();
                currentUser = await _userService.GetUserByLoginAsync(EmailUser);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                snackbar.Add(ex.Message, Severity.Error);
            }
        }

        public async Task UpdateUser()
        {
            // Validation must finish before IsValid is read, so invalid input is never sent to the
            // service.
            await form.Validate();

            if (form.IsValid)
            {
                try
                {
                    await _userService.UpdateUserAsync(currentUser);
                    snackbar.Add("Utilisateur bien mis à jour", Severity.Success);
                    // Passing false navigates within the app without forcing a full page reload.
                    Navigation.NavigateTo("/", false);
                }
                catch (Exception ex)
                {
                    snackbar.Add(ex.Message, Severity.Error);
                }
            }
        }
    }
}
