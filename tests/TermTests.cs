/*
 * Tests the terms page (list, add, update, delete) and the bulk import dialog on the users page,
 * checking the grid and the API's Store. Rows flattens each row's first three cells into "name |
 * date | delay" strings, so whole rows compare as plain text. Import tests open the dialog through
 * OpenImportDialog, which also picks the delay, then feed a file through Upload before pressing
 * IMPORTER.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telnorex.CoffreFort.PortailWeb.Pages;

namespace Telnorex.CoffreFort.PortailWeb.Tests;

public class TermTests : PortalContext
{
    /// <summary>
    /// Only the first three cells are kept, so any later action column does not affect comparisons.
    /// </summary>
    private static string[] Rows(IRenderedComponent<IComponent> cut) =>
        cut.FindAll("tbody tr").Select(row => string.Join(" | ", row.QuerySelectorAll("td").Take(3).Select(td => td.TextContent.Trim()))).ToArray();

    /// <summary>
    /// Trimmed text must match exactly; Single throws if no button, or more than one, carries it.
    /// </summary>
    private static IElement Button(IRenderedComponent<IComponent> cut, string text) =>
        cut.FindAll("button").Single(b => b.TextContent.Trim() == text);

    /// <summary>Renders the users page and opens its import dialog with the delay "1 mois avant".</summary>
    private IRenderedComponent<IComponent> OpenImportDialog()
    {
        var cut = RenderPage<Accueil>();
        Button(cut, "Importer des échéances en masse").Click();
        // The dialog renders asynchronously, so the click on its select retries until the control
        // exists.
        cut.WaitForAssertion(() => cut.Find(".mud-dialog .mud-select .mud-input-control").Click(), Wait);
        ClickMenuItem(cut, "1 mois avant");
        return cut;
    }

    /// <summary>Drops the file on the import dialog: the bytes given, else those of tests/Data.</summary>
    private static void Upload(IRenderedComponent<IComponent> cut, string file, byte[]? bytes = null) =>
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(bytes ?? File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", file)), file));

    [Fact]
    public async Task TermsPageListsTheUsersTerms()
    {
        await SignInAsync();
        var cut = RenderPage<Terms>(("UserLogin", "jean.dupont@acme.fr"));

        cut.WaitForAssertion(() => Assert.Contains("Jean Dupont (jean.dupont@acme.fr)", cut.Markup), Wait);
        // Names come back upper-cased and dates in dd/MM/yyyy.
        Assert.Equal(["HABILITATION ÉLECTRIQUE | 31/03/2027 | 1 mois avant", "VISITE MÉDICALE | 15/06/2027 | 7 jours avant"], Rows(cut));
    }

    [Fact]
    public async Task AddTermNeedsEveryFieldThenReloadsTheList()
    {
        await SignInAsync();
        var cut = RenderPage<Terms>(("UserLogin", "julie.bernard@bati-ouest.fr"));
        // The chosen user starts with a single term, which the Store check below relies on.
        cut.WaitForAssertion(() => Assert.Single(Rows(cut)), Wait);

        Button(cut, "Créer une nouvelle échéance").Click();
        // AJOUTER is pressed on an empty form to trigger validation first.
        cut.WaitForAssertion(() => Button(cut, "AJOUTER").Click(), Wait);
        cut.WaitForAssertion(() => Assert.Contains("La date est obligatoire", cut.Markup), Wait);
        // Still one term for that login: validation stopped the request.
        Assert.Single(Store.Terms, t => t.Login == "julie.bernard@bati-ouest.fr");

        cut.Find(".mud-dialog input").Change("Permis poids lourd");
        cut.FindAll(".mud-dialog .mud-picker input")[0].Click();
        // Moves the calendar one month forward before choosing a day.
        cut.WaitForAssertion(() => cut.Find(".mud-popover-open .mud-picker-nav-button-next").Click(), Wait);
        // Days carrying the mud-hidden class are skipped, so the visible 15 is clicked.
        cut.FindAll(".mud-popover-open .mud-picker-calendar-day").First(day => day.TextContent.Trim() == "15" && !day.ClassList.Contains("mud-hidden")).Click();
        cut.Find(".mud-dialog .mud-select .mud-input-control").Click();
        ClickMenuItem(cut, "3 mois avant");
        Button(cut, "AJOUTER").Click();

        // Matches the forward navigation: picked on 20 January, the expected date is 15/02 of the
        // same year; AddMonths keeps the month correct even from the 31st.
        var date = DateTime.Today.AddMonths(1);
        cut.WaitForAssertion(() => Assert.Contains($"PERMIS POIDS LOURD | 15/{date:MM/yyyy} | 3 mois avant", Rows(cut)), Wait);
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
    }

    [Fact]
    public async Task UpdateThenDeleteATerm()
    {
        await SignInAsync();
        var cut = RenderPage<Terms>(("UserLogin", "jean.dupont@acme.fr"));
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Length), Wait);

        // Index 1 is the second row, the term whose Id is 2 in the Store checks.
        cut.WaitForAssertion(() => cut.FindAll("tbody tr")[1].QuerySelector("button").Click(), Wait);
        cut.WaitForAssertion(() => cut.Find(".mud-dialog input").Input("Visite médicale annuelle"), Wait);
        cut.Find(".mud-dialog .mud-select .mud-input-control").Click();
        ClickMenuItem(cut, "15 jours avant");
        Button(cut, "ENREGISTRER").Click();
        cut.WaitForAssertion(() => Assert.Contains("VISITE MÉDICALE ANNUELLE | 15/06/2027 | 15 jours avant", Rows(cut)), Wait);
        Assert.Equal("Visite médicale annuelle", Store.Terms.Single(t => t.Id == 2).Name);

        // The same row button reopens the edit dialog, which also offers deletion.
        cut.WaitForAssertion(() => cut.FindAll("tbody tr")[1].QuerySelector("button").Click(), Wait);
        cut.WaitForAssertion(() => Button(cut, "SUPPRIMER CETTE ÉCHÉANCE").Click(), Wait);
        cut.WaitForAssertion(() => Assert.Equal(["HABILITATION ÉLECTRIQUE | 31/03/2027 | 1 mois avant"], Rows(cut)), Wait);
        Assert.DoesNotContain(Store.Terms, t => t.Id == 2);
    }

    [Theory]
    [InlineData("import-terms.xls", "Import réussi !", 3)]
    [InlineData("import-terms-unknown-login.xls", "Ligne 3 : l'utilisateur inconnu@acme.fr est inconnu", 0)]
    public async Task ImportAddsEveryRowOrNone(string file, string message, int added)
    {
        await SignInAsync();
        int before = Store.Terms.Count;
        var cut = OpenImportDialog();
        Upload(cut, file);
        cut.WaitForAssertion(() => Assert.Contains(file, cut.Find(".mud-dialog").TextContent), Wait);
        Button(cut, "IMPORTER").Click();

        cut.WaitForAssertion(() => Assert.Contains(message, cut.Markup), Wait);
        // Either every row of the file is added or none is: 3 for the valid file, 0 when one login
        // is unknown.
        Assert.Equal(added, Store.Terms.Count - before);
        // Skip(before) assumes new terms are appended; each must carry DeadLineNotif 2.
        Assert.All(Store.Terms.Skip(before), t => Assert.Equal(2, t.DeadLineNotif));
        // The dialog stays open only when the import added nothing.
        Assert.Equal(added == 0, cut.FindAll(".mud-dialog").Count == 1);
    }

    [Fact]
    public async Task AFileOver500KiBIsRefusedAndTheEarlierFileIsDropped()
    {
        await SignInAsync();
        int before = Store.Terms.Count;
        var cut = OpenImportDialog();
        Upload(cut, "import-terms.xls");
        cut.WaitForAssertion(() => Assert.Contains("import-terms.xls", cut.Find(".mud-dialog").TextContent), Wait);
        // 600 × 1024 = 614400 bytes exceeds the 512000-byte limit.
        Upload(cut, "gros.xls", new byte[600 * 1024]);

        cut.WaitForAssertion(() => Assert.Contains("exceeds the maximum of 512000 bytes", cut.Markup), Wait);
        // The refused file must not be listed and no upload spinner may remain.
        Assert.DoesNotContain("gros.xls", cut.Find(".mud-dialog").TextContent);
        Assert.Empty(cut.FindAll(".mud-dialog .mud-progress-circular"));
        Button(cut, "IMPORTER").Click();
        // The earlier accepted file was dropped too, so importing now reports a missing file and
        // the Store stays unchanged.
        cut.WaitForAssertion(() => Assert.Contains("Le fichier Excel est obligatoire", cut.Markup), Wait);
        Assert.Equal(before, Store.Terms.Count);
    }
}
