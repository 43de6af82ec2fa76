/*
 * Top-level layout that builds a MudBlazor theme from configured colors, then renders the theme,
 * dialog and snackbar providers ahead of the page layout. Inside the layout, AuthorizeView picks
 * one of two branches. Authorized users get the AppBar plus the routed page body in a styled
 * container, and everyone else gets the body alone without the bar.
 */
using Telnorex.CoffreFort.Portail.Model.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Options;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        #region CONSTRUCTORS

        #endregion

        #region SERVICES

        /// <summary>
        /// Bound configuration section; its Value is read field by field when the theme is built.
        /// </summary>
        [Inject]
        private IOptions<ThemeConfiguration> Theme { get; set; }
        #endregion

        #region PARAMETERS
        #endregion

        #region FIELD

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Null until OnInitializedAsync assigns it, and passed to MudThemeProvider on every
        /// render.
        /// </summary>
        private MudTheme _customTheme { get; set; }
        #endregion

        #region EVENTS

        #endregion

        #region METHODS
        /// <summary>
        /// Contains no await, so it completes synchronously and the theme is already set when
        /// BuildRenderTree first runs. Color strings are wrapped in new(...) to convert them into
        /// the palette's color type, while the two Lighten values are assigned as given.
        /// ActionDefault reuses the primary color, and hover opacity is fixed at 0.1.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _customTheme = new()
            {


                PaletteLight = new PaletteLight()
                {
                    Primary = new(Theme.Value.PrimaryColor),
                    PrimaryLighten = Theme.Value.PrimaryLighten,
                    Secondary = new(Theme.Value.SecondaryColor),
                    SecondaryLighten = Theme.Value.SecondaryLighten,
                    Tertiary = new(Theme.Value.TertiaryColor),
                    TextPrimary = new(Theme.Value.TextPrimaryColor),
                    PrimaryContrastText = new(Theme.Value.PrimaryContrastText),
                    TextSecondary = new(Theme.Value.TextSecondaryColor),
                    SecondaryContrastText = new(Theme.Value.SecondaryContrastText),
                    Divider = new(Theme.Value.DividerColor),
                    ActionDefault = new(Theme.Value.PrimaryColor),
                    BackgroundGray = new(Theme.Value.BackgroundGrey),
                    HoverOpacity = 0.1
                },
                Typography = new Typography()
                {

                    Default = new Default()
                    {
                        FontFamily = new[] { "Open Sans", "sans-serif" },
                    },

                    H5 = new H5()
                    {
                        FontWeight = 800
                    },
                    Button = new Button()
                    {
                        FontWeight = 800,
                        TextTransform = "none"
                    },
                }

            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudThemeProvider>(0);
            builder.AddAttribute(1, "Theme", _customTheme);
            builder.CloseComponent();

            // Dialogs opened anywhere below this layout render without a header.
            builder.OpenComponent<MudDialogProvider>(2);
            builder.AddAttribute(3, "NoHeader", true);
            builder.CloseComponent();

            builder.OpenComponent<MudSnackbarProvider>(4);
            builder.CloseComponent();

            builder.OpenComponent<MudLayout>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(layoutContent =>
            {
                layoutContent.OpenComponent<AuthorizeView>(7);
                // Only this branch includes AppBar, so its user-name lookup and state subscription
                // happen only for authenticated users.
                layoutContent.AddAttribute(8, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedContent =>
                {
                    authorizedContent.OpenComponent<AppBar>(9);
                    authorizedContent.CloseComponent();

                    authorizedContent.OpenElement(10, "div");
                    authorizedContent.AddAttribute(11, "class", "page mud-height-full background-grey");
                    authorizedContent.AddContent(12, Body);
                    authorizedContent.CloseElement();
                }));
                // Renders the same Body as the authorized branch, but without the AppBar and
                // without the page class.
                layoutContent.AddAttribute(13, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedContent =>
                {
                    notAuthorizedContent.OpenElement(14, "div");
                    notAuthorizedContent.AddAttribute(15, "class", "mud-height-full background-grey");
                    notAuthorizedContent.AddContent(16, Body);
                    notAuthorizedContent.CloseElement();
                }));
                layoutContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion METHODS
    }
}
