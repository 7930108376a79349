// Stand-in for the Raiffeisen bank's HTTP API server: the OAuth2 authorization server (/authorize, /token), the
// bearer token check every API call meets (401 for an unknown or expired token), and the API endpoints the adapter
// 010 calls: statements and paged transactions, the ruble full status (pain.002) and the currency group and
// individual statuses (pain.002).
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace RaiffeisenBank;

public sealed class BankOptions
{
    public int Port { get; set; } = 5310;
    public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromMinutes(5);
    public Dictionary<string, string> Clients { get; } = new();

    public static BankOptions Parse(string[] args)
    {
        var o = new BankOptions();
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": o.Port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                case "--access-token-seconds": o.AccessTokenLifetime = TimeSpan.FromSeconds(double.Parse(args[i + 1], CultureInfo.InvariantCulture)); break;
                case "--client": o.Clients[args[i + 1].Split(':')[0]] = args[i + 1].Split(':', 2)[1]; break;
            }
        }
        if (o.Clients.Count == 0)
            o.Clients["transit-client"] = "transit-secret";
        return o;
    }
}

public static class BankServer
{
    private static readonly XNamespace Pain002 = "urn:iso:std:iso:20022:tech:xsd:pain.002.001.03";

    public static WebApplication Build(BankOptions options)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, options.Port));
        builder.Services.AddSingleton(new Bank(options.Clients, options.AccessTokenLifetime));
        var app = builder.Build();
        var bank = app.Services.GetRequiredService<Bank>();
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            if (path is "/authorize" or "/token" || Authenticate(context, bank))
                await next(context);
        });
        Map(app, bank);
        return app;
    }

    /// <summary>Bearer token check: the user goes into Items["user"]; an unknown or expired token gets 401.</summary>
    private static bool Authenticate(HttpContext context, Bank bank)
    {
        var header = context.Request.Headers.Authorization.ToString();
        var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
        var user = bank.UserOf(token, out var expired);
        if (user != null)
        {
            context.Items["user"] = user;
            return true;
        }
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        context.Response.Headers.WWWAuthenticate = expired
            ? "Bearer error=\"invalid_token\", error_description=\"The access token expired\""
            : "Bearer error=\"invalid_token\"";
        return false;
    }

    private static void Map(WebApplication app, Bank bank)
    {
        app.MapGet("/authorize", (HttpRequest r) =>
        {
            string? Q(string name) => r.Query[name].FirstOrDefault();
            var clientId = Q("client_id");
            var redirectUri = Q("redirect_uri");
            if (clientId == null || !bank.IsClient(clientId) || string.IsNullOrEmpty(redirectUri))
                return Results.BadRequest(new { error = "invalid_client" });
            if (Q("response_type") != "code" || string.IsNullOrEmpty(Q("code_challenge")))
                return Results.BadRequest(new { error = "invalid_request" });
            var code = bank.Authorize(clientId, redirectUri, Q("code_challenge")!, Q("code_challenge_method") ?? "plain", Q("login_hint"));
            var query = $"code={Uri.EscapeDataString(code)}" + (Q("state") is { } state ? $"&state={Uri.EscapeDataString(state)}" : "");
            return Results.Redirect(redirectUri + (redirectUri.Contains('?') ? "&" : "?") + query);
        });

        app.MapPost("/token", async (HttpRequest r) =>
        {
            // Client authentication: Authorization: Basic base64(client_id:client_secret).
            var header = r.Headers.Authorization.ToString();
            string[] basic;
            try
            {
                basic = header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)
                    ? Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())).Split(':', 2)
                    : [];
            }
            catch (FormatException)
            {
                basic = [];
            }
            if (basic.Length != 2 || !bank.IsClient(basic[0], basic[1]))
                return Results.Json(new { error = "invalid_client" }, statusCode: 401);
            if (!r.HasFormContentType)
                return Results.BadRequest(new { error = "invalid_request" });
            var form = await r.ReadFormAsync();
            if (form["client_id"].FirstOrDefault() is { } formClient && formClient != basic[0])
                return Results.Json(new { error = "invalid_client" }, statusCode: 401);
            var tokens = form["grant_type"].FirstOrDefault() switch
            {
                "authorization_code" => bank.ExchangeCode(basic[0], form["code"].ToString(), form["redirect_uri"].FirstOrDefault(),
                    form["code_verifier"].FirstOrDefault()),
                "refresh_token" => bank.Refresh(basic[0], form["refresh_token"].ToString()),
                _ => null
            };
            return tokens == null
                ? Results.BadRequest(new { error = "invalid_grant" })
                : Results.Json(new
                {
                    access_token = tokens.AccessToken,
                    token_type = "Bearer",
                    expires_in = tokens.ExpiresIn,
                    refresh_token = tokens.RefreshToken,
                    id_token = tokens.IdToken
                });
        });

        // Statements: the day's statement only for a closed day, the intraday one only for today.
        app.MapGet("/api/v1/accounts/{account}/statements", (HttpContext c, string account) => Statements(c, bank, account, false));
        app.MapGet("/api/v1/accounts/{account}/statements/intraday", (HttpContext c, string account) => Statements(c, bank, account, true));
        app.MapGet("/api/v1/statement/transactions", (HttpContext c) => Transactions(c, bank, false));
        app.MapGet("/api/v1/statement/transactions/intraday", (HttpContext c) => Transactions(c, bank, true));

        app.MapGet("/products/cib-rur-payment/iso20022/message/{msgId}/status/full", (HttpContext c, string msgId) =>
            Status(c, bank, msgId, false, m => StatusReport(m, m.GroupRejection != null ? [] : m.Payments, true)));
        app.MapGet("/v2/currency-transfers/iso20022/{msgId}/status", (HttpContext c, string msgId) =>
            Status(c, bank, msgId, true, m => StatusReport(m, [], true)));
        app.MapGet("/v2/currency-transfers/iso20022/{msgId}/payments/{pmtInfId}/status", (HttpContext c, string msgId, string pmtInfId) =>
            Status(c, bank, msgId, true, m => m.Payments.FirstOrDefault(p => p.PmtInfId == pmtInfId) is { } p
                ? StatusReport(m, [p], false)
                : null));
    }

    private static IResult Statements(HttpContext c, Bank bank, string number, bool intraday)
    {
        var account = bank.AccountOf((string)c.Items["user"]!, number);
        if (account == null)
            return Results.NotFound(new { error = $"Account {number} not found" });
        if (!TryDate(c, "from", out var from) || !TryDate(c, "to", out var to))
            return Results.BadRequest(new { error = "from and to are required (yyyy-MM-dd)" });
        var statements = new List<JsonObject>();
        for (var date = from; date <= to; date = date.AddDays(1))
        {
            if ((date == DateTime.Today) == intraday && bank.Statement(account, date) is { } statement)
                statements.Add(statement);
        }
        return Page(c, statements);
    }

    private static IResult Transactions(HttpContext c, Bank bank, bool intraday)
    {
        var number = c.Request.Query["account"].ToString();
        var account = bank.AccountOf((string)c.Items["user"]!, number);
        if (account == null)
            return Results.NotFound(new { error = $"Account {number} not found" });
        if (!TryDate(c, "statementDate", out var date))
            return Results.BadRequest(new { error = "statementDate is required (yyyy-MM-dd)" });
        return Page(c, (date == DateTime.Today) == intraday ? bank.Transactions(account, date) : []);
    }

    /// <summary>limit/offset paging and the fields filter (a comma separated list of names; none gives all).</summary>
    private static IResult Page(HttpContext c, List<JsonObject> rows)
    {
        var q = c.Request.Query;
        var offset = int.TryParse(q["offset"], out var o) ? Math.Max(o, 0) : 0;
        var limit = int.TryParse(q["limit"], out var l) ? Math.Clamp(l, 1, 1000) : 1000;
        var fields = q["fields"].ToString().Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var page = new JsonArray();
        foreach (var row in rows.Skip(offset).Take(limit))
        {
            var item = new JsonObject();
            foreach (var (key, value) in row.Where(p => fields.Count == 0 || fields.Contains(p.Key)))
                item[key] = value?.DeepClone();
            page.Add(item);
        }
        return Results.Text(page.ToJsonString(), "application/json", Encoding.UTF8);
    }

    private static bool TryDate(HttpContext c, string name, out DateTime date) =>
        DateTime.TryParseExact(c.Request.Query[name].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

    /// <summary>Answers a status read of a held message (404 for one the user does not have), then moves it on.</summary>
    private static IResult Status(HttpContext c, Bank bank, string msgId, bool currency, Func<HeldMessage, XDocument?> report)
    {
        var message = bank.MessageOf((string)c.Items["user"]!, msgId, currency);
        var document = message == null ? null : report(message);
        if (message == null || document == null)
            return Results.NotFound(new { error = $"Payment {msgId} not found" });
        bank.MoveOn(message);
        return Results.Text(document.Declaration + Environment.NewLine + document.Root, "application/xml", Encoding.UTF8);
    }

    /// <summary>pain.002 CustomerPaymentStatusReport: the group status (with its reason when the whole message is
    /// rejected) and, for the given payments, PmtInfSts, its reason, TxSts and the receipt and operation dates.</summary>
    private static XDocument StatusReport(HeldMessage message, IEnumerable<HeldPayment> payments, bool withGroupStatus)
    {
        XElement E(string name, params object?[] content) => new(Pain002 + name, content);
        XElement? Reason(string? text) => string.IsNullOrEmpty(text) ? null : E("StsRsnInf", E("AddtlInf", text));
        var group = E("OrgnlGrpInfAndSts", E("OrgnlMsgId", message.MsgId), E("OrgnlMsgNmId", "pain.001.001.03"),
            withGroupStatus ? E("GrpSts", Bank.GroupStatus(message)) : null,
            withGroupStatus ? Reason(message.GroupRejection) : null);
        var report = E("CstmrPmtStsRpt",
            E("GrpHdr", E("MsgId", Guid.NewGuid().ToString("N")), E("CreDtTm", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture))),
            group,
            payments.Select(p => E("OrgnlPmtInfAndSts",
                E("OrgnlPmtInfId", p.PmtInfId),
                E("PmtInfSts", p.Status),
                p.Status == "RJCT" ? Reason(p.Reason) : null,
                E("TxInfAndSts", E("TxSts", p.Status),
                    E("SplmtryData", E("Envlp",
                        E("ReceiptDate", message.ReceivedOn.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                        p.Status == "ACSC" ? E("OperationDate", DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) : null))))));
        return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(Pain002 + "Document", report));
    }
}
