/*
 * Tests user management: the home list and its search, role-dependent row menus, editing, deletion
 * with confirmation, creation and password renewal. Store starts with six users, five of them
 * active, and each change is checked both in the markup and in Store. OpenRowMenu opens a row's
 * action menu and returns its item count, so tests can compare what different roles see.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Telnorex.CoffreFort.PortailWeb.Pages;

namespace Telnorex.CoffreFort.PortailWeb.Tests;

public class UserTests : PortalContext
{
    [Fact]
    public async Task HomeListsTheUsersAndSearchesByName()
    {
        await SignInAsync();
        var cut = Render<App>();
        // Six rows against five active users means the list includes one inactive user.
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("tbody tr").Count), Wait);
        Assert.Contains("5 utilisateurs actifs", cut.Markup);
        Assert.Contains("DUPONT", cut.Find("tbody tr:nth-child(3)").TextContent);

        cut.Find("input[placeholder='Rechercher par nom ou prénom']").Input("DUP");
        // The partial name "DUP" narrows the grid to exactly the two matching last names.
        cut.WaitForAssertion(() => Assert.Equal(["DUPONT", "DUPUIS"], cut.FindAll("tbody tr td:first-child").Select(td => td.TextContent.Trim())), Wait);
    }

    [Fact]
    public async Task AnAdminManagesOnlyUsers()
    {
        // Signs in with the admin account rather than the default one.
        await SignInAsync("alain.durand@coffre-fort.test", "Admin123!");
        var cut = RenderPage<Accueil>();
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("tbody tr").Count), Wait);

        // An admin's own row offers 1 action, another user's row 4.
        Assert.Equal(1, OpenRowMenu(cut, "alain.durand@coffre-fort.test"));
        // Clicking the overlay closes the open menu before the next one is opened.
        cut.Find(".mud-overlay").Click();
        Assert.Equal(4, OpenRowMenu(cut, "claire.dupuis@acme.fr"));
        cut.Find(".mud-overlay").Click();

        var edit = RenderPage<EditForm>(("EmailUser", "claire.dupuis@acme.fr"));
        edit.WaitForAssertion(() => Assert.Contains("Claire Dupuis", edit.Markup), Wait);
        edit.FindAll(".mud-select .mud-input-control")[0].Click();
        // An admin may assign only the User role.
        edit.WaitForAssertion(() => Assert.Equal(["User"], edit.FindAll(".mud-popover-open .mud-list-item").Select(i => i.TextContent.Trim())), Wait);
    }

    [Fact]
    public async Task EditSavesTheUserAndRefusesAnEmptiedField()
    {
        await SignInAsync();
        var cut = RenderPage<EditForm>(("EmailUser", "jean.dupont@acme.fr"));
        cut.WaitForAssertion(() => Assert.Contains("Jean Dupont", cut.Markup), Wait);

        // The first input is the last name; emptying it must block the save.
        cut.Find("input").Change("");
        cut.FindAll("button").Single(b => b.TextContent.Contains("ENREGISTRER")).Click();
        cut.WaitForAssertion(() => Assert.Contains("Le nom est obligatoire", cut.Markup), Wait);
        // The Store keeps the old name, so the refused save sent nothing.
        Assert.Equal("Dupont", Store.FindUser("jean.dupont@acme.fr").LastName);

        cut.Find("input").Change("Dupond");
        // The second select is the company.
        cut.FindAll(".mud-select .mud-input-control")[1].Click();
        ClickMenuItem(cut, "Bati Ouest");
        // Unchecking the box must store Active as false.
        cut.Find("input[type=checkbox]").Change(false);
        cut.FindAll("button").Single(b => b.TextContent.Contains("ENREGISTRER")).Click();

        cut.WaitForAssertion(() => Assert.Contains("Utilisateur bien mis à jour", cut.Markup), Wait);
        var user = Store.FindUser("jean.dupont@acme.fr");
        Assert.Equal(("Dupond", "Bati Ouest", false), (user.LastName, user.Society, user.Active));
    }

    [Fact]
    public async Task DeleteRemovesTheUserOnlyOnceConfirmed()
    {
        await SignInAsync();
        var cut = Render<App>();
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("tbody tr").Count), Wait);

        OpenRowMenu(cut, "claire.dupuis@acme.fr");
        ClickMenuItem(cut, "Supprimer l'utilisateur");
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent == "Annuler").Click(), Wait);
        Assert.NotNull(Store.FindUser("claire.dupuis@acme.fr"));

        OpenRowMenu(cut, "claire.dupuis@acme.fr");
        ClickMenuItem(cut, "Supprimer l'utilisateur");
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent == "Confirmer la suppression").Click(), Wait);
        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("tbody tr").Count), Wait);
        Assert.Null(Store.FindUser("claire.dupuis@acme.fr"));
        Assert.Contains("4 utilisateurs actifs", cut.Markup);
    }

    [Fact]
    public async Task CreateAddsAUserOnceTheFormIsComplete()
    {
        await SignInAsync();
        var cut = RenderPage<CreateUserForm>();
        // Kept as a lambda so the same button is found and clicked before and after filling the
        // form.
        var create = () => cut.FindAll("button").Single(b => b.TextContent.Contains("CRÉER")).Click();

        create();
        cut.WaitForAssertion(() => Assert.Contains("Le mot de passe est obligatoire", cut.Markup), Wait);
        // Still six users: the incomplete form created nobody.
        Assert.Equal(6, Store.Users.Count);

        // Inputs are filled in order: last name, first name, email, password, matching the tuple
        // checked at the end.
        string[] values = ["Petit", "Lucie", "lucie.petit@acme.fr", "Lucie123!"];
        for (int i = 0; i < values.Length; i++)
            cut.FindAll("input")[i].Change(values[i]);
        cut.FindAll(".mud-select .mud-input-control")[0].Click();
        ClickMenuItem(cut, "User");
        cut.FindAll(".mud-select .mud-input-control")[1].Click();
        ClickMenuItem(cut, "Acme");
        cut.Find("input[type=checkbox]").Change(true);
        create();

        cut.WaitForAssertion(() => Assert.Contains("Utilisateur bien créé", cut.Markup), Wait);
        var user = Store.FindUser("lucie.petit@acme.fr");
        Assert.Equal(("Petit", "Lucie", "Lucie123!", "User", "Acme", true), (user.LastName, user.FirstName, user.Password, user.Role, user.Society, user.Active));
    }

    [Fact]
    public async Task ARenewedPasswordSignsTheUserIn()
    {
        await SignInAsync();
        var cut = RenderPage<UpdatePasswordForm>(("EmailUser", "jean.dupont@acme.fr"));
        cut.WaitForAssertion(() => Assert.Contains("Jean Dupont (jean.dupont@acme.fr)", cut.Markup), Wait);

        cut.Find("input").Change("Nouveau456!");
        cut.FindAll("button").Single(b => b.TextContent.Contains("ENREGISTRER")).Click();

        cut.WaitForAssertion(() => Assert.Contains("Mot de passe bien mis à jour", cut.Markup), Wait);
        // Signing in with the new password confirms the Store was updated.
        await SignInAsync("jean.dupont@acme.fr", "Nouveau456!");
    }

    /// <summary>Opens the row menu of the user and counts its items.</summary>
    private static int OpenRowMenu(IRenderedComponent<IComponent> cut, string email)
    {
        // Single throws unless exactly one row contains the email.
        cut.FindAll("tbody tr").Single(row => row.TextContent.Contains(email)).QuerySelector(".mud-menu-activator").Click();
        int count = 0;
        // count is assigned inside the retried check, so it holds the first non-zero item count
        // once the menu opens.
        cut.WaitForAssertion(() => Assert.NotEqual(0, count = cut.FindAll(".mud-popover-open .mud-list-item").Count), Wait);
        return count;
    }
}
