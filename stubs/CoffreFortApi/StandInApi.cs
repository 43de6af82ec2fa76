// Stand-in for the vault's web API, which can't be had here (see README): a minimal API over the in-memory Store.
// It signs its own JWTs (claims unique_name and role) and refuses every call but sign-in, refresh and reset without one.
// Mails are written to the console.
using System.Security.Cryptography;
using System.Text;
using ExcelDataReader;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace CoffreFortApi;

public record LoginRequest(string Login, string Password);
public record TokenPair(string AccessToken, string RefreshToken);
public record ResetRequest(string Login, string Code);
public record PasswordRequest(string Password);
public record ImportRequest(byte[] File, int DeadLineNotif);

public static class StandInApi
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(builder.Configuration["Jwt:Key"]!));
        var lifetime = TimeSpan.FromSeconds(builder.Configuration.GetValue<double>("Jwt:LifetimeSeconds"));
        var validation = new TokenValidationParameters
        {
            IssuerSigningKey = key,
            ValidateIssuer = false,
            ValidateAudience = false,
            ClockSkew = TimeSpan.Zero,
            NameClaimType = "unique_name",
            RoleClaimType = "role"
        };
        var expiredAllowed = validation.Clone();
        expiredAllowed.ValidateLifetime = false;

        builder.Services.AddSingleton(Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.WithOrigins(builder.Configuration["PortalOrigin"]!).AllowAnyHeader().AllowAnyMethod()));
        builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o =>
        {
            o.MapInboundClaims = false;
            o.TokenValidationParameters = validation;
        });
        builder.Services.AddAuthorization();
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        var app = builder.Build();
        var gate = new SemaphoreSlim(1);
        app.Use(async (context, next) =>
        {
            await gate.WaitAsync();
            try { await next(); } finally { gate.Release(); }
        });
        app.UseCors();
        app.UseAuthentication();
        app.UseAuthorization();

        TokenPair Issue(Store store, User user)
        {
            string access = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Claims = new Dictionary<string, object> { ["unique_name"] = user.Email, ["role"] = user.Role },
                Expires = DateTime.UtcNow.Add(lifetime),
                SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256)
            });
            string refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            store.RefreshTokens[refresh] = access;
            return new TokenPair(access, refresh);
        }

        IResult Error(string message, int status = 400) => Results.Text(message, statusCode: status);

        var auth = app.MapGroup("/api/auth");
        auth.MapPost("/login", (LoginRequest request, Store store) =>
        {
            var user = store.FindUser(request.Login);
            return user != null && user.Password == request.Password ? Results.Ok(Issue(store, user)) : Error("Identifiant ou mot de passe incorrect");
        });
        auth.MapPost("/refresh", async (TokenPair request, Store store) =>
        {
            var checkedToken = await new JsonWebTokenHandler().ValidateTokenAsync(request.AccessToken, expiredAllowed);
            var user = checkedToken.IsValid ? store.FindUser((string)checkedToken.Claims["unique_name"]) : null;
            if (user == null || !store.RefreshTokens.Remove(request.RefreshToken, out var issuedWith) || issuedWith != request.AccessToken)
                return Error("Jeton de rafraîchissement invalide", 401);
            return Results.Ok(Issue(store, user));
        });
        auth.MapPost("/logout", (HttpContext context, Store store) =>
        {
            string access = context.Request.Headers.Authorization.ToString()["Bearer ".Length..];
            foreach (var refresh in store.RefreshTokens.Where(pair => pair.Value == access).Select(pair => pair.Key).ToList())
                store.RefreshTokens.Remove(refresh);
            return Results.Ok();
        }).RequireAuthorization();
        auth.MapPost("/reset-password", (ResetRequest request, Store store) =>
        {
            var code = store.ResetCodes.FirstOrDefault(c => c.Code == request.Code && string.Equals(c.Login, request.Login, StringComparison.OrdinalIgnoreCase));
            var user = store.FindUser(request.Login);
            if (code == null || user == null || code.Expires < DateTime.UtcNow)
                return Error("Lien invalide ou expiré");
            store.ResetCodes.Remove(code);
            user.Password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(9));
            Mail(user.Email, "Votre nouveau mot de passe", $"Votre nouveau mot de passe : {user.Password}");
            return Results.Ok();
        });

        var api = app.MapGroup("/api").RequireAuthorization();

        api.MapGet("/roles", (Store store) => store.Roles);
        api.MapGet("/companies", (Store store) => store.Companies);

        api.MapGet("/users", (Store store) => store.Users.Select(Public));
        api.MapGet("/users/{login}", (string login, Store store) => store.FindUser(login) is { } user ? Results.Ok(Public(user)) : Error("Utilisateur introuvable", 404));
        api.MapPost("/users", (User user, Store store) =>
        {
            if (new[] { user.Email, user.Password, user.FirstName, user.LastName, user.Role, user.Society }.Any(string.IsNullOrWhiteSpace))
                return Error("Tous les champs sont obligatoires");
            if (store.FindUser(user.Email) != null)
                return Error("Un utilisateur existe déjà avec cette adresse e-mail");
            store.Users.Add(user);
            return Results.Ok();
        });
        api.MapPut("/users/{login}", (string login, User changes, Store store) =>
        {
            var user = store.FindUser(login);
            if (user == null)
                return Error("Utilisateur introuvable", 404);
            (user.FirstName, user.LastName, user.Role, user.Society, user.Active) = (changes.FirstName, changes.LastName, changes.Role, changes.Society, changes.Active);
            return Results.Ok();
        });
        api.MapDelete("/users/{login}", (string login, Store store) =>
        {
            var user = store.FindUser(login);
            if (user == null)
                return Error("Utilisateur introuvable", 404);
            store.Users.Remove(user);
            store.Terms.RemoveAll(t => t.Login == user.Email);
            return Results.Ok();
        });
        api.MapPut("/users/{login}/password", (string login, PasswordRequest request, Store store) =>
        {
            var user = store.FindUser(login);
            if (user == null)
                return Error("Utilisateur introuvable", 404);
            if (string.IsNullOrWhiteSpace(request.Password))
                return Error("Le mot de passe est obligatoire");
            user.Password = request.Password;
            return Results.Ok();
        });

        api.MapGet("/terms/user/{login}", (string login, Store store) => store.Terms.Where(t => string.Equals(t.Login, login, StringComparison.OrdinalIgnoreCase)));
        api.MapPost("/terms/user/{login}", (string login, Term term, Store store) =>
        {
            var user = store.FindUser(login);
            if (user == null)
                return Error("Utilisateur introuvable", 404);
            if (string.IsNullOrWhiteSpace(term.Name) || term.LimitDate == null)
                return Error("Le nom et la date sont obligatoires");
            term.Id = store.NextTermId();
            term.Login = user.Email;
            store.Terms.Add(term);
            return Results.Ok();
        });
        api.MapPut("/terms/{id:int}", (int id, Term changes, Store store) =>
        {
            var term = store.Terms.FirstOrDefault(t => t.Id == id);
            if (term == null)
                return Error("Échéance introuvable", 404);
            (term.Name, term.LimitDate, term.DeadLineNotif) = (changes.Name, changes.LimitDate, changes.DeadLineNotif);
            return Results.Ok();
        });
        api.MapDelete("/terms/{id:int}", (int id, Store store) => store.Terms.RemoveAll(t => t.Id == id) > 0 ? Results.Ok() : Error("Échéance introuvable", 404));
        api.MapPost("/terms/import", (ImportRequest request, Store store) =>
        {
            // First sheet: a header row, then one term a row: user login, term name, date.
            if (request.File == null)
                return Error("Le fichier Excel est obligatoire");
            var imported = new List<Term>();
            try
            {
                using var reader = ExcelReaderFactory.CreateBinaryReader(new MemoryStream(request.File));
                reader.Read();
                for (int row = 2; reader.Read(); row++)
                {
                    if (reader.IsDBNull(0))
                        continue;
                    string login = reader.GetValue(0).ToString()!.Trim();
                    var user = store.FindUser(login);
                    if (user == null)
                        return Error($"Ligne {row} : l'utilisateur {login} est inconnu");
                    if (reader.GetValue(2) is not DateTime date)
                        return Error($"Ligne {row} : la date est invalide");
                    imported.Add(new Term { Login = user.Email, Name = Convert.ToString(reader.GetValue(1)) ?? "", LimitDate = date, DeadLineNotif = request.DeadLineNotif });
                }
            }
            catch (Exception e) when (e is ExcelDataReader.Exceptions.ExcelReaderException or IOException)
            {
                return Error("Le fichier n'est pas un fichier Excel (.xls) lisible");
            }
            foreach (var term in imported)
            {
                term.Id = store.NextTermId();
                store.Terms.Add(term);
            }
            return Results.Ok();
        });

        api.MapGet("/contracts", (Store store) => store.Contracts);
        api.MapPost("/contracts/reminder", (Store store) => Remind(store.Contracts.Where(c => c.IsApproved == null)));
        api.MapPost("/contracts/reminder/company/{company}", (string company, Store store) => Remind(store.Contracts.Where(c => c.IsApproved == null && c.UserCompanie == company)));
        api.MapPost("/contracts/reminder/contract", (Contract contract, Store store) =>
            Remind(store.Contracts.Where(c => c.IsApproved == null && c.Name == contract.Name && c.UserLogin == contract.UserLogin)) > 0 ? Results.Ok() : Error("Contrat introuvable ou déjà traité", 404));

        return app;
    }

    private static object Public(User user) => new { user.Email, user.FirstName, user.LastName, user.Role, user.Society, user.Active };

    private static int Remind(IEnumerable<Contract> contracts)
    {
        int count = 0;
        foreach (var contract in contracts)
        {
            Mail(contract.UserLogin, "Relance : contrat en attente", $"Le contrat « {contract.Name} » attend votre validation.");
            count++;
        }
        return count;
    }

    private static void Mail(string to, string subject, string body) => Console.WriteLine($"[MAIL] À : {to} | Objet : {subject} | {body}");
}
