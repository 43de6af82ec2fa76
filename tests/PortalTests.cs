/*
 * Checks pieces that need no API data: the French labels for reminder delays, the SurveyPrompt
 * title and the colours MainLayout's theme takes from the theme settings.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using Telnorex.CoffreFort.Portail.Model.Enum;
using Telnorex.CoffreFort.PortailWeb.Converters;
using Telnorex.CoffreFort.PortailWeb.Shared;

namespace Telnorex.CoffreFort.PortailWeb.Tests;

public class PortalTests : PortalContext
{
    [Theory]
    [InlineData(DeadLineNotifType.SevenDays, "7 jours avant")]
    [InlineData(DeadLineNotifType.FifteenDays, "15 jours avant")]
    [InlineData(DeadLineNotifType.OneMonth, "1 mois avant")]
    [InlineData(DeadLineNotifType.ThreeMonths, "3 mois avant")]
    [InlineData((DeadLineNotifType)42, "")]
    public void EveryReminderDelayHasItsFrenchLabel(DeadLineNotifType delay, string label) =>
        Assert.Equal(label, DeadLineNotifTypeStringConverter.GetDeadlineNotifTypeString(delay));

    [Fact]
    public void SurveyPromptShowsItsTitle() =>
        Assert.Equal("Votre avis", Render<SurveyPrompt>(p => p.Add(x => x.Title, "Votre avis")).Find("strong").TextContent);

    [Fact]
    public void MainLayoutBuildsItsThemeFromTheThemeSettings()
    {
        // MainLayout is wrapped in CascadingAuthenticationState because it consumes the
        // authentication state cascade.
        var cut = Render<CascadingAuthenticationState>(p => p.AddChildContent<MainLayout>());

        var palette = cut.FindComponent<MudThemeProvider>().Instance.Theme.PaletteLight;
        // MudBlazor renders colours as #rrggbbaa, hence the trailing ff alpha.
        Assert.Equal("#1b3a5cff", palette.Primary.Value);
        Assert.Equal("#f2f4f7ff", palette.BackgroundGray.Value);
    }
}
