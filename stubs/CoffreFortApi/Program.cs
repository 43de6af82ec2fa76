// Starts the stand-in for the vault's web API (see README and StandInApi.cs).
namespace CoffreFortApi;

public static class Program
{
    public static void Main(string[] args) => StandInApi.Build(args).Run();
}
