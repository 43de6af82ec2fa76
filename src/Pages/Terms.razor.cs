/*
 * A Blazor page, reached with or without a user login in the route, shows one user's terms
 * (deadlines) in a MudBlazor data grid, with a button to create a term and an edit button on each
 * row. On initialization it loads the term list first and then the user's identity, which is shown
 * under the title. Both dialogs receive the login and an EventCallback bound to ReloadTerms, so
 * when a dialog invokes it the list is fetched again and this page re-renders. The markup is built
 * by hand with RenderTreeBuilder using fixed sequence numbers. Service exceptions are caught and
 * shown as error snackbars.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.PortailWeb.Converters;
using Telnorex.CoffreFort.PortailWeb.Shared.CreateTerm;
using Telnorex.CoffreFort.PortailWeb.Shared.UpdateTerm;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace Telnorex.CoffreFort.PortailWeb.Pages
{
    /// <summary>
    /// Access requires an authorized user. Because of the second route, UserLogin is null when the
    /// page is opened at /Terms.
    /// </summary>
    [Authorize]
    [Route("/Terms/{UserLogin}")]
    [Route("/Terms")]
    public class Terms : ComponentBase
    {
        [Parameter]
        public string UserLogin { get; set; }

        [Inject]
        private IDialogService dialogService { get; set; }
        [Inject]
        private ITermService termService { get; set; }
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private IUserService _userService { get; set; }


        /// <summary>
        /// Starts as an empty list so the grid can render before loading finishes, or after a
        /// failed load.
        /// </summary>
        public List<TermModel> UserTerms { get; set; } = new();
        /// <summary>
        /// Starts as a placeholder instance so the identity line can read FirstName, LastName and
        /// Email before the lookup completes, or after it throws.
        /// </summary>
        public UserModel currentUser { get; set; } = new CreateUserModel();

        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
            // ReloadTerms catches its own exceptions, so the user lookup below still runs when
            // loading the terms fails.
            await this.ReloadTerms();
            try
            {
                // If this throws, currentUser keeps its placeholder and only a snackbar reports
                // the error.
                this.currentUser = await _userService.GetUserByLoginAsync(UserLogin);
            }
            catch (Exception ex)
            {
                snackbar.Add(ex.Message, Severity.Error);
            }

        }

        /// <summary>
        /// Public because both dialogs receive it as their ReloadTerms callback. On failure the
        /// previous list stays in place.
        /// </summary>
        public async Task ReloadTerms()
        {
            try
            {
                // A new list replaces the old reference, so the grid's Items parameter changes on
                // the next render.
                UserTerms = await termService.GetDocumentDeadLinesAsync(UserLogin);
            }
            catch (Exception ex)
            {
                snackbar.Add(ex.Message, Severity.Error);
            }
        }


        private void OpenUpdateTermDialog(TermModel selectedTerm)
        {
            var parameters = new DialogParameters<UpdateTermDialog>();
            parameters.Add(x => x.UserLogin, UserLogin);
            parameters.Add(x => x.CurrentTerm, selectedTerm);
            // Binding the callback to this page means that invoking it makes Blazor re-render the
            // page after the reload task completes.
            parameters.Add(x => x.ReloadTerms, EventCallback.Factory.Create(this, ReloadTerms));

            var options = new DialogOptions { CloseOnEscapeKey = true };
            // The dialog reference is not awaited or kept, so the page learns about changes only
            // through the ReloadTerms callback.
            dialogService.Show<UpdateTermDialog>(string.Empty, parameters, options);
        }

        private void OpenAddTermDialog()
        {
            var parameters = new DialogParameters<AddTermDialog>();
            parameters.Add(x => x.UserLogin, UserLogin);
            parameters.Add(x => x.ReloadTerms, EventCallback.Factory.Create(this, ReloadTerms));

            var options = new DialogOptions { CloseOnEscapeKey = true };
            dialogService.Show<AddTermDialog>(string.Empty, parameters, options);
        }

        /// <summary>
        /// Returns null when LimitDate has no value, which leaves that grid cell empty. Otherwise
        /// the date is written as two-digit day, two-digit month and four-digit year, separated by
        /// slashes.
        /// </summary>
        private string GetLimiteDateFormat(TermModel model)
        {
            return model.LimitDate?.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Sequence numbers are constants tied to each call site. Blazor's diff uses them to match
        /// frames between renders, so they must not be computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "Class", "rounded-lg mx-6 my-4 py-9 px-9 d-flex flex-column");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(4, "div");
                paper.AddAttribute(5, "class", "d-flex justify-space-between mud-width-full");

                // This inner div stacks the page title above the user's identity on the left of
                // the header row.
                paper.OpenElement(6, "div");
                paper.OpenComponent<MudText>(7);
                paper.AddAttribute(8, "Class", "secondary-text-color pb-6");
                paper.AddAttribute(9, "Typo", Typo.h5);
                paper.AddAttribute(10, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddMarkupContent(11, "Mettre à jour les échéances");
                }));
                paper.CloseComponent();
                paper.OpenComponent<MudText>(12);
                paper.AddAttribute(13, "Color", Color.Primary);
                paper.AddAttribute(14, "ChildContent", (RenderFragment)(identity =>
                {
                    identity.OpenElement(15, "b");
                    // Until GetUserByLoginAsync succeeds, these values come from the placeholder
                    // model.
                    identity.AddContent(16, currentUser.FirstName);
                    identity.AddContent(17, " ");
                    identity.AddContent(18, currentUser.LastName);
                    identity.AddContent(19, " (");
                    identity.AddContent(20, currentUser.Email);
                    identity.AddContent(21, ")");
                    identity.CloseElement();
                }));
                paper.CloseComponent();
                paper.CloseElement();

                paper.OpenComponent<MudSpacer>(22);
                paper.CloseComponent();

                paper.OpenComponent<MudButton>(23);
                paper.AddAttribute(24, "DisableElevation", true);
                // OpenAddTermDialog takes no arguments, so the factory wraps it and ignores the
                // MouseEventArgs.
                paper.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAddTermDialog));
                paper.AddAttribute(26, "Color", Color.Secondary);
                paper.AddAttribute(27, "Class", "ma-auto pa-2");
                paper.AddAttribute(28, "Variant", Variant.Filled);
                paper.AddAttribute(29, "Size", Size.Small);
                paper.AddAttribute(30, "ChildContent", (RenderFragment)(addContent =>
                {
                    addContent.OpenComponent<MudIcon>(31);
                    addContent.AddAttribute(32, "Icon", Icons.Material.Filled.Add);
                    addContent.CloseComponent();
                    addContent.AddMarkupContent(33, "Créer une nouvelle échéance");
                }));
                paper.CloseComponent();

                paper.CloseElement();

                // On sm and wider screens the layout is an 8-column centre between two 2-column
                // gutters. On xs the centre takes all 12 columns and the gutters get 0.
                paper.OpenComponent<MudGrid>(34);
                paper.AddAttribute(35, "Class", "py-10");
                paper.AddAttribute(36, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(37);
                    grid.AddAttribute(38, "sm", 2);
                    grid.AddAttribute(39, "xs", 0);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(40);
                    grid.AddAttribute(41, "sm", 8);
                    grid.AddAttribute(42, "xs", 12);
                    // The method group is cast to a RenderFragment, so BuildTermsGrid renders
                    // inside the centre item with its own builder.
                    grid.AddAttribute(43, "ChildContent", (RenderFragment)BuildTermsGrid);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(44);
                    grid.AddAttribute(45, "sm", 2);
                    grid.AddAttribute(46, "xs", 0);
                    grid.CloseComponent();
                }));
                paper.CloseComponent();

                paper.OpenElement(47, "div");
                paper.AddAttribute(48, "class", "d-flex justify-center");
                paper.OpenComponent<MudButton>(49);
                paper.AddAttribute(50, "DisableElevation", true);
                // Setting Href makes the button navigate to the site root as a link instead of
                // raising a click handler.
                paper.AddAttribute(51, "Href", "/");
                paper.AddAttribute(52, "Color", Color.Primary);
                paper.AddAttribute(53, "Class", "d-flex flex-row");
                paper.AddAttribute(54, "Variant", Variant.Filled);
                paper.AddAttribute(55, "ChildContent", (RenderFragment)(back =>
                {
                    back.AddMarkupContent(56, "RETOUR");
                }));
                paper.CloseComponent();
                paper.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void BuildTermsGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<TermModel>>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "Class", "user-table pt-5 mx-16 flex-grow-0 paper-shadow");
            // The grid reads from whichever list UserTerms holds at render time.
            builder.AddAttribute(3, "Items", UserTerms);
            builder.AddAttribute(4, "Hover", true);
            builder.AddAttribute(5, "Dense", true);
            builder.AddAttribute(6, "Breakpoint", Breakpoint.Sm);
            builder.AddAttribute(7, "LoadingProgressColor", Color.Info);
            builder.AddAttribute(8, "Height", "55vh");
            builder.AddAttribute(9, "FixedHeader", true);
            builder.AddAttribute(10, "Columns", (RenderFragment)(columns =>
            {
                // Each expression gives both the cell value and the sort key of its column. The
                // distinct sequences 11, 12 and 13 open separate regions for the three calls.
                AddPropertyColumn(columns, 11, x => x.Name.ToUpper(), "Nom de l’échéance");
                AddPropertyColumn(columns, 12, x => GetLimiteDateFormat(x), "Date limite de validité");
                // The notification delay is shown as text produced by the converter rather than as
                // its raw value.
                AddPropertyColumn(columns, 13, x => DeadLineNotifTypeStringConverter.GetDeadlineNotifTypeString(x.DeadLineNotif), "Délai de notification de rappel");

                columns.OpenComponent<TemplateColumn<TermModel>>(14);
                columns.AddAttribute(15, "Sortable", false);
                // Each row's CellContext supplies its own Item, and the lambda captures it, so
                // every edit button opens the dialog for its own row.
                columns.AddAttribute(16, "CellTemplate", (RenderFragment<CellContext<TermModel>>)(context => cell =>
                {
                    cell.OpenComponent<MudIconButton>(17);
                    cell.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenUpdateTermDialog(context.Item)));
                    cell.AddAttribute(19, "Icon", Icons.Material.Filled.Edit);
                    cell.AddAttribute(20, "Color", Color.Secondary);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void AddPropertyColumn(RenderTreeBuilder builder, int sequence, Expression<Func<TermModel, string>> property, string title)
        {
            // Opening a region starts a fresh sequence scope. That lets the inner numbers 0 to 8
            // repeat on every call without clashing with sibling columns.
            builder.OpenRegion(sequence);
            builder.OpenComponent<PropertyColumn<TermModel, string>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "HeaderTemplate", (RenderFragment<HeaderContext<TermModel>>)(context => header =>
            {
                header.OpenComponent<MudText>(3);
                header.AddAttribute(4, "Typo", Typo.body2);
                header.AddAttribute(5, "Color", Color.Secondary);
                header.AddAttribute(6, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(7, "b");
                    // The title string is captured by the closure and rendered in bold inside the
                    // header template.
                    text.AddContent(8, title);
                    text.CloseElement();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

    }
}
