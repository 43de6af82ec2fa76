/*
 * Renders the top bar for a signed-in user: a logo link home, a greeting and welcome line, a count
 * of active users, the user's name and an avatar menu whose single item logs out.
 * OnInitializedAsync reads the display name once from the authentication state provider. It then
 * subscribes the component's re-render to the users state container, so the active count is
 * recomputed whenever that container raises its change event. Dispose removes that same handler,
 * and errors during initialization are shown as an error snackbar rather than thrown.
 */
using System.Linq;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.PortailWeb.StateContainer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared
{
    /// <summary>
    /// Implements IDisposable so the framework calls Dispose when the component is removed, which
    /// detaches the handler added in OnInitializedAsync.
    /// </summary>
    public class AppBar : ComponentBase, IDisposable
    {
        #region CONSTRUCTORS

        #endregion

        #region SERVICES


        [Inject]
        private IUserService _userService { get; set; }
        [Inject]
        private ILoginService _loginService { get; set; }
        [Inject]
        private Providers.CustomAuthenticationStateProvider _customAuthenticationStateProvider { get; set; }
        [Inject]
        private ISnackbar snackbar { get; set; }
        /// <summary>
        /// Shared holder of the user list; its OnStateChange event drives re-renders of the
        /// active-user count.
        /// </summary>
        [Inject] private UsersStateContainerService _usersStateContainer { get; set; }
        #endregion

        #region PARAMETERS
        #endregion

        #region FIELD

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Set once during initialization and shown twice, in the greeting and beside the avatar.
        /// It stays null if the lookup throws, which renders the greeting as "Bonjour  !".
        /// </summary>
        public string UserName { get; set; }
        #endregion

        #region EVENTS

        #endregion

        #region METHODS
        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
            try
            {

                // Awaited before subscribing, so if the name lookup throws, the handler is never
                // attached and the error goes to the snackbar.
                UserName = await _customAuthenticationStateProvider.GetUniqueName();

                // Passing StateHasChanged as the handler means each container change triggers a
                // fresh BuildRenderTree, which recounts active users from the current ListUsers.
                _usersStateContainer.OnStateChange += StateHasChanged;
            }
            catch (Exception ex)
            {
                snackbar.Add(ex.Message, Severity.Error);
            }
        }

        public void Dispose()
        {
            // Removing a handler that was never added is a no-op for delegates, so this also works
            // when initialization failed before subscribing. Without it, the container would keep
            // a reference to this removed component.
            _usersStateContainer.OnStateChange -= StateHasChanged;
        }

        /// <summary>
        /// Wired to the menu item's click. The provider is notified only after LogOutAsync
        /// completes; if that call throws, StateChanged is not reached.
        /// </summary>
        public async Task LogOut()
        {
            await _loginService.LogOutAsync();
            _customAuthenticationStateProvider.StateChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed literals that Blazor uses to match nodes between renders, so
        /// each must stay tied to its source position rather than be computed at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAppBar>(0);
            builder.AddAttribute(1, "Class", "gradiant-background py-2 mud-width-full");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(barContent =>
            {
                barContent.OpenElement(3, "a");
                barContent.AddAttribute(4, "href", "/");
                barContent.OpenComponent<MudImage>(5);
                barContent.AddAttribute(6, "Src", "images/logo.svg");
                barContent.CloseComponent();
                barContent.CloseElement();

                barContent.OpenComponent<MudContainer>(7);
                barContent.AddAttribute(8, "Class", "d-flex flex-column mx-0");
                barContent.AddAttribute(9, "MaxWidth", MaxWidth.Medium);
                barContent.AddAttribute(10, "ChildContent", (RenderFragment)(containerContent =>
                {
                    containerContent.OpenComponent<MudText>(11);
                    containerContent.AddAttribute(12, "Typo", Typo.body2);
                    containerContent.AddAttribute(13, "ChildContent", (RenderFragment)(greetingContent =>
                    {
                        greetingContent.AddContent(14, "Bonjour ");
                        greetingContent.AddContent(15, UserName);
                        greetingContent.AddContent(16, " !");
                    }));
                    containerContent.CloseComponent();

                    containerContent.OpenComponent<MudText>(17);
                    containerContent.AddAttribute(18, "Typo", Typo.subtitle1);
                    containerContent.AddAttribute(19, "ChildContent", (RenderFragment)(welcomeContent =>
                    {
                        welcomeContent.AddContent(20, "Bienvenue sur votre plateforme administrateur");
                    }));
                    containerContent.CloseComponent();
                }));
                barContent.CloseComponent();

                barContent.OpenComponent<MudSpacer>(21);
                barContent.CloseComponent();

                barContent.OpenComponent<MudText>(22);
                barContent.AddAttribute(23, "Typo", Typo.body2);
                barContent.AddAttribute(24, "ChildContent", (RenderFragment)(countContent =>
                {
                    countContent.OpenElement(25, "b");
                    // Counts only users whose Active flag is true. For example, four users with
                    // three active renders 3. When ListUsers is null, the null-conditional yields
                    // a null int and no number appears before the label.
                    countContent.AddContent(26, _usersStateContainer.ListUsers?.Where(x => x.Active).Count());
                    countContent.AddContent(27, " utilisateurs actifs");
                    countContent.CloseElement();
                }));
                barContent.CloseComponent();

                // The raw markup is inserted unencoded and serves as a static separator between
                // the count and the user name.
                barContent.AddMarkupContent(28, "<div class=\"vertical-divider py-4 mx-6\"></div>");

                barContent.OpenComponent<MudText>(29);
                barContent.AddAttribute(30, "Typo", Typo.body2);
                barContent.AddAttribute(31, "Class", "pr-6");
                barContent.AddAttribute(32, "ChildContent", (RenderFragment)(nameContent =>
                {
                    nameContent.AddContent(33, UserName);
                }));
                barContent.CloseComponent();

                barContent.OpenComponent<MudMenu>(34);
                barContent.AddAttribute(35, "AnchorOrigin", Origin.BottomRight);
                barContent.AddAttribute(36, "ActivatorContent", (RenderFragment)(activatorContent =>
                {
                    activatorContent.OpenComponent<MudImage>(37);
                    activatorContent.AddAttribute(38, "Src", "images/avatar.svg");
                    activatorContent.CloseComponent();

                    activatorContent.OpenComponent<MudIconButton>(39);
                    activatorContent.AddAttribute(40, "Icon", Icons.Material.Filled.ArrowDropDown);
                    activatorContent.AddAttribute(41, "Color", Color.Tertiary);
                    activatorContent.CloseComponent();
                }));
                barContent.AddAttribute(42, "ChildContent", (RenderFragment)(menuContent =>
                {
                    menuContent.OpenComponent<MudMenuItem>(43);
                    // The factory binds the callback to this component as receiver, so the
                    // component re-renders after LogOut runs.
                    menuContent.AddAttribute(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LogOut));
                    menuContent.AddAttribute(45, "ChildContent", (RenderFragment)(itemContent =>
                    {
                        itemContent.AddContent(46, "Se déconnecter");
                    }));
                    menuContent.CloseComponent();
                }));
                barContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion METHODS
    }
}
