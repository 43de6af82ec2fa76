/*
 * Starts the WebAssembly portal: the root components are mounted, AddPortailServices fills the
 * container from configuration, and only then is the host built and run, because registrations
 * made after Build are not seen by the running app.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.DAL.Api;
using Telnorex.CoffreFort.Portail.Model.Settings;
using Telnorex.CoffreFort.PortailWeb;
using Telnorex.CoffreFort.PortailWeb.Provider;
using Telnorex.CoffreFort.PortailWeb.Providers;
using Telnorex.CoffreFort.PortailWeb.StateContainer;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

Program.AddPortailServices(builder.Services, builder.Configuration);

await builder.Build().RunAsync();

public partial class Program
{
    /// <summary>
    /// Enregistre les services du portail ; appelé au démarrage et par les tests
    /// </summary>
    public static void AddPortailServices(IServiceCollection services, IConfiguration configuration)
    {
        services.AddMudServices();
        services.AddBlazoredLocalStorage();
        services.AddHttpClient();
        // Binds the CoffreFortApi section to the options from which every API service reads its
        // base address and endpoint paths.
        services.Configure<CoffreFortApiConfiguration>(configuration.GetSection("CoffreFortApi"));
        services.Configure<ThemeConfiguration>(configuration.GetSection("Theme"));

        services.AddScoped<ITokenProvider, TokenProvider>();
        services.AddScoped<CustomAuthenticationStateProvider>();
        // The concrete provider is registered once, and AuthenticationStateProvider resolves to
        // that same scoped instance, so code injecting either type shares one state; registering
        // both with AddScoped of two types would create two instances.
        services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<CustomAuthenticationStateProvider>());
        services.AddAuthorizationCore();

        services.AddScoped<ILoginService, LoginService>();
        services.AddScoped<IUserService, UserService>();
        services.AddScoped<ITermService, TermService>();
        services.AddScoped<IContractService, ContractService>();
        services.AddScoped<UsersStateContainerService>();
    }
}
