// Part of the stand-in for the vault's web API (see README): the in-memory store, loaded from seed.json at start.
using System.Text.Json;

namespace CoffreFortApi;

public class User
{
    public string Email { get; set; } = "";
    public string? Password { get; set; }
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Role { get; set; } = "";
    public string Society { get; set; } = "";
    public bool Active { get; set; }
}

public class Term
{
    public int Id { get; set; }
    public string Login { get; set; } = "";
    public string Name { get; set; } = "";
    public DateTime? LimitDate { get; set; }
    public int DeadLineNotif { get; set; }
}

public record Contract(string Name, string UserLogin, string UserCompanie, bool? IsApproved);

public record ResetCode(string Login, string Code, DateTime Expires);

public class Store
{
    public List<string> Roles { get; set; } = new();
    public List<string> Companies { get; set; } = new();
    public List<User> Users { get; set; } = new();
    public List<Term> Terms { get; set; } = new();
    public List<Contract> Contracts { get; set; } = new();
    public List<ResetCode> ResetCodes { get; set; } = new();

    /// <summary>Refresh token → the access token it was issued with.</summary>
    public Dictionary<string, string> RefreshTokens { get; } = new();

    public static Store Load(string path) => JsonSerializer.Deserialize<Store>(File.ReadAllText(path))!;

    public User? FindUser(string login) => Users.FirstOrDefault(u => string.Equals(u.Email, login, StringComparison.OrdinalIgnoreCase));

    public int NextTermId() => Terms.Count == 0 ? 1 : Terms.Max(t => t.Id) + 1;
}
