// Stand-in for the GardeRen bank's HTTP API server: starts the bank on 127.0.0.1 with a plain HTTP port and a
// mutual-TLS port. Usage: dotnet run --project stubs/GardeRenBank [-- --plain-port 5410 --tls-port 5411
// --certificate <pfx> --registry-interval <seconds>]
namespace GardeRenBank;

internal static class Program
{
    private static Task Main(string[] args) => BankServer.Build(BankOptions.Parse(args)).RunAsync();
}
