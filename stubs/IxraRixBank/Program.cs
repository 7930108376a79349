// Stand-in for the IxraRix bank's HTTP API: the host and its routes (identity/connect/token and open-api/v1/...).
// Start: dotnet run --project stubs/IxraRixBank [-- --Urls=http://127.0.0.1:5210]
namespace IxraRixBank;

public static class BankApp
{
    public static async Task Main(string[] args) => await Build(args).RunAsync();

    /// <summary>Builds the bank; settings from IxraRixBank.json beside the program, then the command line.</summary>
    public static WebApplication Build(string[] args, BankOptions? options = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "IxraRixBank.json"), optional: true)
            .AddCommandLine(args);
        builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? "http://127.0.0.1:5210");
        options ??= builder.Configuration.GetSection("Bank").Get<BankOptions>() ?? new BankOptions();
        builder.Services.AddSingleton(options).AddSingleton<TokenService>().AddSingleton<Bank>();

        var app = builder.Build();
        app.MapPost("identity/connect/token", async (HttpRequest request, TokenService tokens) =>
            request.HasFormContentType
                ? tokens.Handle(await request.ReadFormAsync())
                : Results.Json(new { error = "invalid_request" }, statusCode: 400));

        app.MapPost("open-api/v1/{**path}", async (string path, HttpRequest request, TokenService tokens, Bank bank) =>
        {
            if (tokens.Authenticate(request.Headers.Authorization) is not { } owner) return Unauthorized();
            if (Bank.Kinds.FirstOrDefault(k => k.Path == path) is not { } kind) return Results.NotFound();
            using var reader = new StreamReader(request.Body);
            return bank.Post(kind, owner, await reader.ReadToEndAsync());
        });

        app.MapGet("open-api/v1/{**path}", (string path, HttpRequest request, TokenService tokens, Bank bank) =>
        {
            if (tokens.Authenticate(request.Headers.Authorization) is not { } owner) return Unauthorized();
            var status = path.EndsWith("/status");
            var rest = status ? path[..^"/status".Length] : path;
            var slash = rest.LastIndexOf('/');
            if (slash < 0 || !long.TryParse(rest[(slash + 1)..], out var id) ||
                Bank.Kinds.FirstOrDefault(k => k.Path == rest[..slash]) is not { } kind)
                return Results.NotFound();
            return status ? bank.Status(kind, owner, id) : bank.Result(kind, owner, id);
        });
        return app;
    }

    private static IResult Unauthorized() => Results.Text("Токен доступа недействителен или истёк", "text/plain", statusCode: 401);
}
