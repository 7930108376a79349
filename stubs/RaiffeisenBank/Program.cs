// Stand-in for the Raiffeisen bank's HTTP API server: starts the bank on 127.0.0.1 (plain HTTP).
// Usage: dotnet run --project stubs/RaiffeisenBank [-- --port 5310 --access-token-seconds 300
// --client transit-client:transit-secret]
namespace RaiffeisenBank;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var app = BankServer.Build(BankOptions.Parse(args));
        await app.RunAsync();
    }
}
