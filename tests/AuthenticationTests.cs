/*
 * Exercises sign-in, sign-out, password reset and access-token refresh through the portal's own
 * services against the in-process API that PortalContext starts, checking both the rendered markup
 * and the API's Store. Each class gives that API its own arguments through ApiArgs, so the token
 * lifetime differs per class. Every UI step that waits on an HTTP round trip goes through
 * WaitForAssertion, which retries until the check passes or Wait (5 s) runs out.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.PortailWeb.Pages;

namespace Telnorex.CoffreFort.PortailWeb.Tests;

public class AuthenticationTests : PortalContext
{
    [Fact]
    public async Task VisitorIsSentToSignInThenSignsInAndOut()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        var cut = Render<App>();
        // With nobody signed in, rendering App must end on the sign-in route; the redirect happens
        // asynchronously, hence the retrying wait.
        cut.WaitForAssertion(() => Assert.EndsWith("/authenticate", navigation.Uri), Wait);

        // bUnit's Change raises onchange and Input raises oninput, so each field gets the event
        // named here.
        cut.Find("input[type=text]").Change("sophie.martin@coffre-fort.test");
        cut.Find("input[type=password]").Input("mauvais");
        cut.Find("button").Click();
        cut.WaitForAssertion(() => Assert.Contains("Identifiant ou mot de passe incorrect", cut.Markup), Wait);
        // A wrong password leaves the URI unchanged besides showing the error.
        Assert.EndsWith("/authenticate", navigation.Uri);

        cut.Find("input[type=password]").Input("Super123!");
        cut.Find("button").Click();
        // A successful sign-in lands exactly on the base URI, not merely on some other page.
        cut.WaitForAssertion(() => Assert.Equal(navigation.BaseUri, navigation.Uri), Wait);
        cut.WaitForAssertion(() => Assert.Contains("Bonjour sophie.martin@coffre-fort.test !", cut.Markup), Wait);

        cut.Find("header .mud-menu-activator").Click();
        ClickMenuItem(cut, "Se déconnecter");
        cut.WaitForAssertion(() => Assert.EndsWith("/authenticate", navigation.Uri), Wait);
        // Sign-out must clear the client token and also remove every refresh token from the API's
        // Store, so it reaches the server.
        Assert.Null(await Services.GetRequiredService<ITokenProvider>().GetTokenAsync());
        Assert.Empty(Store.RefreshTokens);

        // NavigateTo runs inside InvokeAsync so it executes on the renderer's dispatcher; a
        // protected page visited after sign-out must send the visitor back to sign-in.
        cut.InvokeAsync(() => navigation.NavigateTo("/Contrats"));
        cut.WaitForAssertion(() => Assert.EndsWith("/authenticate", navigation.Uri), Wait);
        cut.WaitForAssertion(() => Assert.Contains("Bienvenue !", cut.Markup), Wait);
    }

    [Theory]
    [InlineData("a1b2c3d4", "jean.dupont@acme.fr", "Votre nouveau mot de passe a été envoyé par mail.")]
    [InlineData("perime01", "claire.dupuis@acme.fr", "Le lien a expiré")]
    public async Task ResetAnswersWithTheCodesValidity(string code, string login, string answer)
    {
        // The password is read before the reset so the check below can tell whether the reset
        // replaced it.
        string oldPassword = Store.FindUser(login).Password;
        var cut = RenderPage<ResetPassword>(("Code", code));
        cut.Find("input").Input(login);
        // Blur follows Input so the field also sees its focus-out before the button is clicked.
        cut.Find("input").Blur();
        cut.Find("button").Click();

        cut.WaitForAssertion(() => Assert.Contains(answer, cut.Markup), Wait);
        string password = Store.FindUser(login).Password;
        // Only the success message (the one starting with "Votre") may come with a changed
        // password; the expired-link case must leave it untouched.
        Assert.Equal(answer.StartsWith("Votre"), password != oldPassword);
        // Signs in with whatever password the Store now holds, changed or not.
        await SignInAsync(login, password);
    }
}

public class TokenRefreshTests : PortalContext
{
    /// <summary>
    /// A one-second token lifetime lets the test wait out expiry quickly.
    /// </summary>
    protected override string[] ApiArgs => ["--Jwt:LifetimeSeconds=1"];

    [Fact]
    public async Task AnExpiredAccessTokenIsRefreshedAndTheUserStaysSignedIn()
    {
        await SignInAsync();
        var tokenProvider = Services.GetRequiredService<ITokenProvider>();
        string first = await tokenProvider.GetTokenAsync();

        // 2100 ms exceeds the 1 s lifetime with margin, so the first token is expired by the
        // second call.
        await Task.Delay(2100);

        string second = await tokenProvider.GetTokenAsync();
        // A different token plus a successful API call shows the refresh happened and the session
        // survived it.
        Assert.NotEqual(first, second);
        Assert.NotEmpty(await Services.GetRequiredService<IUserService>().GetListUsersAsync());
    }
}

public class TokenExpiredOnArrivalTests : PortalContext
{
    /// <summary>
    /// With a zero lifetime every token the API issues is already expired when it arrives.
    /// </summary>
    protected override string[] ApiArgs => ["--Jwt:LifetimeSeconds=0"];

    [Fact]
    public async Task ARefreshedTokenThatStillLooksExpiredIsReturnedWithoutAnotherRefresh()
    {
        await SignInAsync();
        // WaitAsync(Wait) bounds the call to 5 s, so endless refreshing fails the test instead of
        // hanging it.
        string token = await Services.GetRequiredService<ITokenProvider>().GetTokenAsync().WaitAsync(Wait);
        // Single throws unless the Store holds exactly one refresh-token entry, and its value must
        // equal the token returned.
        Assert.Equal(token, Store.RefreshTokens.Values.Single());
    }
}
