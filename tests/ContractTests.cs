/*
 * Tests the contracts grid, its per-company reminder menu and the confirmation dialog against six
 * contracts, three of them pending. Every test starts from RenderContractsAsync, which signs in
 * and waits for all six rows. Reminders go through ChooseCompany then Answer, or through a row's
 * own button, and success shows up as a message in the markup.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Telnorex.CoffreFort.PortailWeb.Pages;

namespace Telnorex.CoffreFort.PortailWeb.Tests;

public class ContractTests : PortalContext
{
    /// <summary>
    /// Signing in must precede rendering, or the page's data calls would go out without a token.
    /// </summary>
    private async Task<IRenderedComponent<IComponent>> RenderContractsAsync()
    {
        await SignInAsync();
        var cut = RenderPage<Contracts>();
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("tbody tr").Count), Wait);
        return cut;
    }

    private static void ChooseCompany(IRenderedComponent<IComponent> cut, string company)
    {
        // The toolbar menu opens a popover, so ClickMenuItem retries until its items appear.
        cut.Find(".mud-toolbar .mud-menu button").Click();
        ClickMenuItem(cut, company);
    }

    private static void Answer(IRenderedComponent<IComponent> cut, string question, string button)
    {
        // Waits for the dialog text to contain the question, then clicks the button whose text
        // matches exactly; Single throws on zero or several matches.
        cut.WaitForAssertion(() => Assert.Contains(question, cut.Find(".mud-dialog").TextContent), Wait);
        cut.FindAll(".mud-dialog button").Single(b => b.TextContent == button).Click();
    }

    [Fact]
    public async Task GridShowsEveryContractAndTheMenuEachCompanyOnce()
    {
        var cut = await RenderContractsAsync();

        // The fourth cell holds the status; the three pending rows match the three row buttons
        // counted next.
        Assert.Equal(["En attente", "Validé", "Refusé", "En attente", "En attente", "Validé"], cut.FindAll("tbody tr td:nth-child(4)").Select(td => td.TextContent.Trim()));
        Assert.Equal(3, cut.FindAll("tbody tr button").Count);
        cut.Find(".mud-toolbar .mud-menu button").Click();
        // Six contracts yield only the catch-all item plus each company once, with no duplicates.
        cut.WaitForAssertion(() => Assert.Equal(["Toutes les sociétés", "Acme", "Bati Ouest"], cut.FindAll(".mud-popover-open .mud-list-item").Select(i => i.TextContent.Trim())), Wait);
    }

    [Fact]
    public async Task ReminderToAllSendsEveryPendingContract()
    {
        var cut = await RenderContractsAsync();
        ChooseCompany(cut, "Toutes les sociétés");
        Assert.Contains("Rappel global", cut.Find(".mud-dialog").TextContent);
        // 3 is the total pending count in the grid above.
        Answer(cut, "Voulez-vous envoyer un rappel pour 3 contrats ?", "CONFIRMER");

        cut.WaitForAssertion(() => Assert.Contains("3 mails de relance envoyés", cut.Markup), Wait);
    }

    [Fact]
    public async Task ReminderToACompanySendsItsPendingContracts()
    {
        var cut = await RenderContractsAsync();
        ChooseCompany(cut, "Bati Ouest");
        // 2 of the 3 pending contracts belong to this company, leaving 1 for the other, as the
        // cancel test expects.
        Answer(cut, "Voulez-vous envoyer un rappel pour 2 contrats ?", "CONFIRMER");

        cut.WaitForAssertion(() => Assert.Contains("2 mails de relance envoyés pour l'entreprise Bati Ouest", cut.Markup), Wait);
    }

    [Fact]
    public async Task ReminderToOneContract()
    {
        var cut = await RenderContractsAsync();
        // Single throws unless exactly one row mentions the contract.
        cut.FindAll("tbody tr").Single(row => row.TextContent.Contains("Chantier Nantes")).QuerySelector("button").Click();

        cut.WaitForAssertion(() => Assert.Contains("Relance envoyé pour le contrat Chantier Nantes", cut.Markup), Wait);
    }

    [Fact]
    public async Task ACancelledReminderSendsNothing()
    {
        var cut = await RenderContractsAsync();
        ChooseCompany(cut, "Acme");
        Answer(cut, "Voulez-vous envoyer un rappel pour 1 contrats ?", "ANNULER");

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
        // The 500 ms pause gives any late message time to render before its absence is checked.
        await Task.Delay(500);
        Assert.DoesNotContain("mails de relance envoyés", cut.Markup);
    }
}
