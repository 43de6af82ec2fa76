/*
 * Shows every contract loaded from the contract service in a paged grid and lets the user send
 * reminder mails for contracts that have no approval decision yet. The reminders go to all such
 * contracts, to one company's contracts, or to a single contract. The render tree is built by
 * hand: BuildRenderTree nests the toolbar and the grid, and their helpers add menu items, columns
 * and cells. A menu entry opens a confirmation dialog, and only a confirmed dialog reaches the
 * service. A row button calls the service directly and uses SingleSendingValues to swap its icon
 * for a spinner while that contract's call is running.
 */
using System.Linq.Expressions;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.PortailWeb.Shared.Confirmation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Pages
{
    /// <summary>
    /// The route and the authorization requirement are set as attributes because the page is a
    /// plain class with no markup.
    /// </summary>
    [Authorize]
    [Route("/Contrats")]
    public class Contracts : ComponentBase
    {
        [Inject]
        private IContractService ContractService { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }

        [Inject]
        IDialogService dialogService { get; set; }

        /// <summary>
        /// Liste des contrats.
        /// </summary>
        public List<ContractModel> ContractsList { get; set; }

        /// <summary>
        /// liste des sociétés.
        /// </summary>
        public List<string> CompaniesList { get; set; }

        /// <summary>
        /// Permet de savoir si on envoi les mails de relance à tout le monde.
        /// </summary>
        protected bool IsGlobalSending { get; set; }

        /// <summary>
        /// Valeur d'envoie individuelle.
        /// </summary>
        protected IDictionary<ContractModel, bool> SingleSendingValues { get; set; }

        /// <summary>
        /// The dictionary is created here so that the reminder button's lookup and the per-contract
        /// flag writes never meet a null collection, even before any send.
        /// </summary>
        public Contracts()
        {
            SingleSendingValues = new Dictionary<ContractModel, bool>();
        }

        /// <summary>
        /// Initialise la page.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // This runs the synchronous base hook from inside the asynchronous override.
            base.OnInitialized();

            // ContractsList and CompaniesList are assigned only here, so a reminder does not
            // update the grid or the approval states it shows.
            ContractsList = await ContractService.GetAllContractsAsync();
            // Distinct keeps one menu entry per company value, in order of first appearance; for
            // companies A, B, A the menu lists A then B.
            CompaniesList = ContractsList.Select(contract => contract.UserCompanie).Distinct().ToList();
        }

        /// <summary>
        /// Envoi le rappel pour tous les contrats.
        /// </summary>
        protected async Task SendRemiderAsync()
        {
            try
            {
                // The flag is set before the await, so anything rendered while the service call is
                // pending sees it as true.
                IsGlobalSending = true;
                int nbMailSend = await ContractService.SendRemiderAsync();
                Snackbar.Add($"{nbMailSend} mails de relance envoyés", Severity.Success);
            }
            catch (Exception e)
            {
                Snackbar.Add("Erreur lors de l'envoi de la relance " + e.Message, Severity.Error);
            }
            // This line sits after the try/catch, so the flag is cleared whether the send
            // succeeded or threw.
            IsGlobalSending = false;
        }

        /// <summary>
        /// Envoi le rappel pour tous les contrats pour une entreprise.
        /// </summary>
        protected async Task SendRemiderByCompanyAsync(string company)
        {
            try
            {
                // The count in the success message comes from the service, not from the count
                // shown in the confirmation dialog.
                int nbMailSend = await ContractService.SendRemiderByCompanyAsync(company);
                Snackbar.Add($"{nbMailSend} mails de relance envoyés pour l'entreprise {company}", Severity.Success);
            }
            catch (Exception e)
            {
                Snackbar.Add("Erreur lors de l'envoi de la relance " + e.Message, Severity.Error);
            }
            IsGlobalSending = false;
        }

        /// <summary>
        /// Envoi le rappel pour un contrat spécifique.
        /// </summary>
        protected async Task SendRemiderAsync(ContractModel contrat)
        {
            try
            {
                // The event callback re-renders when this method first yields at the await, so the
                // row's button shows the spinner for the whole call. It re-renders again when the
                // method finishes, after the flag is reset.
                SingleSendingValues[contrat] = true;
                await ContractService.SendRemiderAsync(contrat);
                Snackbar.Add("Relance envoyé pour le contrat " + contrat.Name, Severity.Success);
            }
            catch (Exception e)
            {
                Snackbar.Add("Erreur lors de l'envoi de la relance " + e.Message, Severity.Error);
            }
            // The flag is reset outside the catch block, so a failed send still gives the normal
            // icon back to the button.
            SingleSendingValues[contrat] = false;
        }

        /// <summary>
        /// Ouvre le dialogue de confirmation.
        /// </summary>
        private async Task OpenConfirmationDialog(string company)
        {
            // Only contracts with no approval value are counted, and "All" skips the company
            // filter. For five contracts of which three are pending, two of them from company X,
            // "All" shows 3 and "X" shows 2. The number is only shown in the dialog text.
            int nbMailSend = (company == "All") ? ContractsList.Where(contract => !contract.IsApproved.HasValue).ToList().Count : ContractsList.Where(contract => !contract.IsApproved.HasValue && contract.UserCompanie == company).ToList().Count;

            var parameters = new DialogParameters<ConfirmationDialog>();
            parameters.Add(x => x.Content, $"Voulez-vous envoyer un rappel pour {nbMailSend} contrats ?");

            var options = new DialogOptions() { NoHeader = false };

            // The dialog title is "Rappel global" for the global entry and the company name
            // otherwise. Awaiting Result suspends the method until the user closes the dialog.
            DialogResult result = (company == "All") ? await dialogService.Show<ConfirmationDialog>("Rappel global", parameters, options).Result : await dialogService.Show<ConfirmationDialog>(company, parameters, options).Result;

            // A send happens only when a result exists, the dialog was not cancelled and its data
            // cast to bool is true. Any other outcome ends the method without calling the service.
            if (result != null && !result.Canceled && (bool)result.Data)
                if (company == "All")
                    await SendRemiderAsync();
                else
                    await SendRemiderByCompanyAsync(company);
        }

        /// <summary>
        /// Construit l'affichage de la page.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers must be constant literals for each call site, so Blazor's diff can
            // match frames between renders.
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "Class", "rounded-lg mx-6 my-4 d-flex flex-column");
            // The paper's child content renders the toolbar and then the grid, so the toolbar sits
            // above the table.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                RenderToolBar(paperBuilder);
                RenderContractsGrid(paperBuilder);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit la barre d'outils avec le choix de la société.
        /// </summary>
        private void RenderToolBar(RenderTreeBuilder builder)
        {
            // Sequence numbers continue from the caller's numbering, but they are scoped to the
            // child-content fragment they are written into.
            builder.OpenComponent<MudToolBar>(4);
            builder.AddAttribute(5, "Class", "pt-5 px-8");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(toolBarBuilder =>
            {
                toolBarBuilder.OpenComponent<MudText>(7);
                toolBarBuilder.AddAttribute(8, "Class", "secondary-text-color");
                toolBarBuilder.AddAttribute(9, "Typo", Typo.h5);
                toolBarBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(11, "Les contrats")));
                toolBarBuilder.CloseComponent();

                toolBarBuilder.OpenComponent<MudSpacer>(12);
                toolBarBuilder.CloseComponent();

                toolBarBuilder.OpenComponent<MudText>(13);
                toolBarBuilder.AddAttribute(14, "Class", "mr-2");
                toolBarBuilder.AddAttribute(15, "Typo", Typo.body1);
                toolBarBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(17, "Sélectionnez une société pour un rappel global :")));
                toolBarBuilder.CloseComponent();

                // The menu's items come from RenderCompanyMenuItems, which runs each time the menu
                // content renders and reads CompaniesList at that moment.
                toolBarBuilder.OpenComponent<MudMenu>(18);
                toolBarBuilder.AddAttribute(19, "Label", "Choisir une société");
                toolBarBuilder.AddAttribute(20, "Variant", Variant.Filled);
                toolBarBuilder.AddAttribute(21, "Size", Size.Medium);
                toolBarBuilder.AddAttribute(22, "Color", Color.Primary);
                toolBarBuilder.AddAttribute(23, "FullWidth", true);
                toolBarBuilder.AddAttribute(24, "StartIcon", Icons.Material.Filled.MailOutline);
                toolBarBuilder.AddAttribute(25, "EndIcon", Icons.Material.Filled.ArrowDropDown);
                toolBarBuilder.AddAttribute(26, "AnchorOrigin", Origin.BottomLeft);
                toolBarBuilder.AddAttribute(27, "TransformOrigin", Origin.TopLeft);
                // The method group is converted to a RenderFragment, so it gets its own builder
                // and its own sequence scope.
                toolBarBuilder.AddAttribute(28, "ChildContent", (RenderFragment)RenderCompanyMenuItems);
                toolBarBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit les entrées du menu des sociétés.
        /// </summary>
        private void RenderCompanyMenuItems(RenderTreeBuilder builder)
        {
            // The fixed "All" entry comes first and is the value OpenConfirmationDialog checks for
            // a global reminder.
            RenderMenuItem(builder, "Toutes les sociétés", () => OpenConfirmationDialog("All"));

            foreach (string company in CompaniesList)
            {
                // The loop variable is captured by each lambda. Since a C# foreach variable is
                // fresh on each pass, every item opens the dialog for its own company.
                RenderMenuItem(builder, company, () => OpenConfirmationDialog(company));
            }
        }

        /// <summary>
        /// Construit une entrée du menu.
        /// </summary>
        private void RenderMenuItem(RenderTreeBuilder builder, string label, Func<Task> onClick)
        {
            builder.OpenComponent<MudMenuItem>(29);
            // Passing this as the receiver makes the component re-render after the click handler's
            // task completes.
            builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudText>(32);
                itemBuilder.AddAttribute(33, "Typo", Typo.body2);
                itemBuilder.AddAttribute(34, "Class", "secondary-text-color");
                itemBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(36, label)));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit la grille des contrats.
        /// </summary>
        private void RenderContractsGrid(RenderTreeBuilder builder)
        {
            // The grid is typed on ContractModel, so columns, cell contexts and the pager all use
            // that same type argument.
            builder.OpenComponent<MudDataGrid<ContractModel>>(37);
            builder.AddAttribute(38, "Elevation", 0);
            builder.AddAttribute(39, "Class", "user-table pt-5 px-4");
            // The grid gets the list instance held in ContractsList, and nothing on this page
            // reassigns it after initialization.
            builder.AddAttribute(40, "Items", ContractsList);
            builder.AddAttribute(41, "Hover", true);
            builder.AddAttribute(42, "Breakpoint", Breakpoint.Sm);
            builder.AddAttribute(43, "LoadingProgressColor", Color.Info);
            builder.AddAttribute(44, "Height", "70vh");
            // With 100 rows per page the pager text follows InfoFormat; with 250 contracts the
            // first page reads "1-100 sur 250".
            builder.AddAttribute(45, "RowsPerPage", 100);
            builder.AddAttribute(46, "FixedHeader", true);
            // Columns are built in RenderColumns, where each property column gets its own sequence
            // number.
            builder.AddAttribute(47, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(48, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<ContractModel>>(49);
                pagerBuilder.AddAttribute(50, "RowsPerPageString", "Lignes par page :");
                pagerBuilder.AddAttribute(51, "InfoFormat", "{first_item}-{last_item} sur {all_items}");
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit les colonnes de la grille.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            // Each property column uses four consecutive sequence numbers from its base, and the
            // bases step by ten so the ranges never overlap.
            RenderPropertyColumn(builder, 60, x => x.Name, "Nom du contrat");
            RenderPropertyColumn(builder, 70, x => x.UserLogin, "Adresse e-mail");
            RenderPropertyColumn(builder, 80, x => x.UserCompanie, "Société");
            // Only the approval column passes a cell template, so it shows an icon and a label
            // instead of the raw nullable value.
            RenderPropertyColumn(builder, 90, x => x.IsApproved, "Approuvé", RenderApprovalCell);

            // The reminder column has no bound property and no header, and sorting is off because
            // it holds nothing to sort on.
            builder.OpenComponent<TemplateColumn<ContractModel>>(100);
            builder.AddAttribute(101, "Sortable", false);
            // RenderReminderCell is an instance method because its button calls SendRemiderAsync
            // and reads SingleSendingValues.
            builder.AddAttribute(102, "CellTemplate", (RenderFragment<CellContext<ContractModel>>)RenderReminderCell);
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit une colonne liée à une propriété du contrat.
        /// </summary>
        private static void RenderPropertyColumn<TProperty>(RenderTreeBuilder builder, int sequence, Expression<Func<ContractModel, TProperty>> property, string title, RenderFragment<CellContext<ContractModel>> cellTemplate = null)
        {
            // TProperty is inferred from the lambda, so a column like IsApproved gets a nullable
            // bool as its type argument.
            builder.OpenComponent<PropertyColumn<ContractModel, TProperty>>(sequence);
            builder.AddAttribute(sequence + 1, "Property", property);
            // Each header ignores its context and renders only the title that was captured. For
            // base 90, Property is 91, HeaderTemplate is 92 and CellTemplate is 93.
            builder.AddAttribute(sequence + 2, "HeaderTemplate", (RenderFragment<HeaderContext<ContractModel>>)(context => headerBuilder => RenderHeader(headerBuilder, title)));
            // The cell template is added only when one is given, so the other columns keep the
            // grid's default cell rendering.
            if (cellTemplate != null)
                builder.AddAttribute(sequence + 3, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit l'en-tête d'une colonne.
        /// </summary>
        private static void RenderHeader(RenderTreeBuilder builder, string title)
        {
            // These sequence numbers start again at 0 because the header fragment builds its own
            // render tree.
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", Typo.body2);
            builder.AddAttribute(2, "Color", Color.Secondary);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
            {
                // The raw HTML b element makes the title bold inside the MudText.
                textBuilder.OpenElement(4, "b");
                textBuilder.AddContent(5, title);
                textBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Construit la cellule d'état d'approbation d'un contrat.
        /// </summary>
        private static RenderFragment RenderApprovalCell(CellContext<ContractModel> context) => builder =>
        {
            // This fragment is created for each cell and reads the item from the captured context.
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "d-flex");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                string icon;
                Color color;
                string label;

                // A missing value means pending, with an hourglass and the warning color. True
                // shows a check mark in the success color, and false shows a cross in the error
                // color.
                if (!context.Item.IsApproved.HasValue)
                {
                    icon = Icons.Material.Filled.HourglassTop;
                    color = Color.Warning;
                    label = "En attente";
                }
                else if (context.Item.IsApproved.GetValueOrDefault())
                {
                    icon = Icons.Material.Filled.Done;
                    color = Color.Success;
                    label = "Validé";
                }
                else
                {
                    icon = Icons.Material.Filled.Close;
                    color = Color.Error;
                    label = "Refusé";
                }

                // The icon and the text share the color picked above, so each state is drawn in
                // one color.
                containerBuilder.OpenComponent<MudIcon>(3);
                containerBuilder.AddAttribute(4, "Icon", icon);
                containerBuilder.AddAttribute(5, "Color", color);
                containerBuilder.AddAttribute(6, "Class", "mr-1");
                containerBuilder.CloseComponent();

                containerBuilder.OpenComponent<MudText>(7);
                containerBuilder.AddAttribute(8, "Color", color);
                containerBuilder.AddAttribute(9, "Typo", Typo.body2);
                containerBuilder.AddAttribute(10, "Class", "my-auto");
                containerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.OpenElement(12, "b");
                    textBuilder.AddContent(13, label);
                    textBuilder.CloseElement();
                }));
                containerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Construit la cellule du bouton de rappel pour un contrat en attente.
        /// </summary>
        private RenderFragment RenderReminderCell(CellContext<ContractModel> context) => builder =>
        {
            // Contracts that already have a decision get an empty cell. This matches the dialog
            // count, which also counts only contracts with no approval value.
            if (context.Item.IsApproved.HasValue)
                return;

            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "DisableElevation", true);
            builder.AddAttribute(2, "Class", "mr-1");
            builder.AddAttribute(3, "Color", Color.Primary);
            // The lambda captures the row's item, so a click sends the reminder for that contract
            // only.
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SendRemiderAsync(context.Item)));
            builder.AddAttribute(5, "Variant", Variant.Filled);
            builder.AddAttribute(6, "Size", Size.Small);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                // TryGetValue leaves isSending false for a contract that was never sent, so a
                // missing key shows the normal icon.
                SingleSendingValues.TryGetValue(context.Item, out bool isSending);

                // The spinner and the icon use different sequence numbers, so the diff treats them
                // as separate frames when the state changes.
                if (isSending)
                {
                    buttonBuilder.OpenComponent<MudProgressCircular>(8);
                    buttonBuilder.AddAttribute(9, "Class", "mr-1");
                    buttonBuilder.AddAttribute(10, "Size", Size.Small);
                    buttonBuilder.AddAttribute(11, "Color", Color.Secondary);
                    buttonBuilder.AddAttribute(12, "Indeterminate", true);
                    buttonBuilder.CloseComponent();
                }
                else
                {
                    buttonBuilder.OpenComponent<MudIcon>(13);
                    buttonBuilder.AddAttribute(14, "Icon", Icons.Material.Filled.MailOutline);
                    buttonBuilder.AddAttribute(15, "Class", "mr-1");
                    buttonBuilder.CloseComponent();
                }

                // The label stays the same in both states, and only the leading spinner or icon
                // changes.
                buttonBuilder.AddContent(16, "Envoyer un rappel");
            }));
            builder.CloseComponent();
        };
    }
}
