using Bunit;
using CoffreFortApi;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MudBlazor;
using Telnorex.CoffreFort.Portail.BLL;

namespace Telnorex.CoffreFort.PortailWeb.Tests;

/// <summary>
/// A bUnit context with the portal's own services (Program.AddPortailServices), pointed at a fresh
/// stand-in API started in-process on 127.0.0.1.
/// </summary>
public abstract class PortalContext : BunitContext, IAsyncLifetime
{
    protected WebApplication Api { get; private set; }

    protected Store Store => Api.Services.GetRequiredService<Store>();

    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    protected virtual string[] ApiArgs => [];

    public async Task InitializeAsync()
    {
        Api = StandInApi.Build(["--urls", "http://127.0.0.1:0", .. ApiArgs]);
        await Api.StartAsync();
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "portal.appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string> { ["CoffreFortApi:BaseUrl"] = Api.Urls.First() + "/" })
            .Build();
        // bUnit's placeholders give way to the real authorization services that the portal registers.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        Services.AddSingleton<IConfiguration>(configuration);
        Program.AddPortailServices(Services, configuration);
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    async Task IAsyncLifetime.DisposeAsync()
    {
        await base.DisposeAsync();
        await Api.DisposeAsync();
    }

    protected Task SignInAsync(string login = "sophie.martin@coffre-fort.test", string password = "Super123!") =>
        Services.GetRequiredService<ILoginService>().LoginAsync(login, password, false);

    /// <summary>Renders the component beside the popover, dialog and snackbar providers that MainLayout and App give it.</summary>
    protected IRenderedComponent<Bunit.Rendering.ContainerFragment> RenderPage<TComponent>(params (string Name, object Value)[] parameters) where TComponent : IComponent =>
        Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(2);
            builder.CloseComponent();
            builder.OpenComponent<TComponent>(3);
            foreach (var (name, value) in parameters)
                builder.AddAttribute(4, name, value);
            builder.CloseComponent();
        });

    /// <summary>Clicks the item of the open menu that holds the text.</summary>
    protected static void ClickMenuItem(IRenderedComponent<IComponent> cut, string text) =>
        cut.WaitForAssertion(() => cut.FindAll(".mud-popover-open .mud-list-item").Single(item => item.TextContent.Contains(text)).Click(), Wait);
}
