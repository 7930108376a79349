// Stand-in for the Raiffeisen bank's HTTP API server: starts the bank on 127.0.0.1 (plain HTTP).
// Usage: dotnet run --project stubs/RaiffeisenBank [-- --port 5310 --access-token-seconds 300
// --client transit-client:transit-secret]
using RaiffeisenBank;

var options = BankOptions.Parse(args);
var app = BankServer.Build(options);
await app.RunAsync();
