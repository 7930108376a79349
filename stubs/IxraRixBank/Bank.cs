// Stand-in for the IxraRix bank's open-api: keeps the packs a client posts, hands out plain-text ids, moves their
// statuses on, and builds statements, account requisites and letters from the bank out of what it holds.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace IxraRixBank;

/// <summary>One kind of pack: its route under open-api/v1, its package type code, whether it must carry signatures.</summary>
public record PackKind(string Path, int Type, bool Signed);

public class Pack
{
    public long Id { get; init; }
    public PackKind Kind { get; init; } = null!;
    public TokenPrincipal Owner { get; init; } = null!;
    public string SourceId { get; init; } = "";
    public JsonObject Body { get; init; } = null!;
    public DateTime Created { get; init; } = DateTime.UtcNow;
    public int Step { get; set; }
}

public class Bank
{
    public static readonly PackKind[] Kinds =
    {
        new("payments/ruble/pack", 2, true),
        new("payments/ruble/revocation/pack", 43, true),
        new("letters/pack", 1, true),
        new("letters/pack/from-bank", 6, false),
        new("statements", 4, false),
        new("accounts/requisites/pack/from-bank", 21, false),
    };

    /// <summary>The statuses a pack goes through, one step per status query; the last is final.</summary>
    private static readonly string[] Steps = { "Accepted", "Processing", "Processed" };

    private readonly ConcurrentDictionary<long, Pack> _packs = new();
    private long _lastId = 1000;

    /// <summary>Takes a posted pack: 200 with its id as plain text, or a 4xx with the bank's reason as plain text.</summary>
    public IResult Post(PackKind kind, TokenPrincipal owner, string body)
    {
        JsonObject? root;
        try { root = JsonNode.Parse(body) as JsonObject; }
        catch (JsonException) { root = null; }
        var header = Get(root, "header");
        var sourceId = (string?)Get(header, "sourceId");
        if (root is null || string.IsNullOrEmpty(sourceId) || Get(header, "type") is null)
            return Text("Некорректный пакет: нет заголовка (header.sourceId, header.type)", 400);
        var type = (int)Get(header, "type")!;
        if (type != kind.Type)
            return Text($"Тип пакета {type} не соответствует запросу (ожидается {kind.Type})", 400);
        if (kind.Signed && (Get(root, "signatures") as JsonArray ?? new JsonArray())
                .All(s => string.IsNullOrEmpty((string?)Get(s, "signature"))))
            return Text("Пакет не подписан", 400);
        var duplicate = _packs.Values.FirstOrDefault(p => p.Kind == kind && p.Owner.Client == owner.Client && p.SourceId == sourceId);
        if (duplicate is not null)
            return Text($"Пакет с sourceId {sourceId} уже принят (id {duplicate.Id})", 409);

        var payload = Get(root, "payload");
        if (kind.Type == 4)
        {
            var number = (string?)Get(Get(payload, "filter"), "accountNumber");
            if (owner.Client.Accounts.All(a => a.Number != number))
                return Text($"Счёт {number} не найден", 404);
        }
        if (kind.Type == 21 && (Get(payload, "clientIds") as JsonArray ?? new JsonArray())
                .Any(id => (long?)id != owner.Client.Id))
            return Text("Запрошены реквизиты чужого клиента", 403);
        if (kind.Type == 1 && (long?)Get(Get(payload, "client"), "id") != owner.Client.Id)
            return Text("Письмо отправлено не от имени клиента", 403);

        var pack = new Pack
        {
            Id = Interlocked.Increment(ref _lastId), Kind = kind, Owner = owner, SourceId = sourceId, Body = root
        };
        _packs[pack.Id] = pack;
        return Text(pack.Id.ToString(), 200);
    }

    /// <summary>
    /// The status of a pack; each query moves it one step on until it is final. A request whose period starts after
    /// it ends is rejected at the last step.
    /// </summary>
    public IResult Status(PackKind kind, TokenPrincipal owner, long id)
    {
        if (Find(kind, owner, id) is not { } pack) return Text($"Пакет {id} не найден", 404);
        var step = pack.Step;
        pack.Step = Math.Min(step + 1, Steps.Length - 1);
        var range = Get(Get(Get(pack.Body, "payload"), "filter"), "dateRange");
        var rejected = step == Steps.Length - 1 && DateTime.TryParse((string?)Get(range, "from"), out var from) &&
                       DateTime.TryParse((string?)Get(range, "to"), out var to) && from > to;
        return Results.Json(new
        {
            id = pack.Id, sourceId = pack.SourceId, timestamp = DateTime.UtcNow,
            status = rejected
                ? new { id = "Rejected", comment = (string?)"Начало периода позже его конца" }
                : new { id = Steps[step], comment = (string?)null },
            items = Array.Empty<object>()
        });
    }

    /// <summary>The result of a statement, requisites or letters-from-bank request, built from what the bank holds.</summary>
    public IResult Result(PackKind kind, TokenPrincipal owner, long id)
    {
        if (Find(kind, owner, id) is not { } pack) return Text($"Пакет {id} не найден", 404);
        var client = owner.Client;
        var payload = Get(pack.Body, "payload");
        switch (kind.Type)
        {
            case 4:
                var filter = Get(payload, "filter");
                var number = (string)Get(filter, "accountNumber")!;
                var range = Get(filter, "dateRange");
                var from = DateTime.TryParse((string?)Get(range, "from"), out var f) ? f.Date : DateTime.MinValue;
                var to = DateTime.TryParse((string?)Get(range, "to"), out var t) ? t.Date.AddDays(1) : DateTime.MaxValue;
                var operations = OwnPacks(owner, 2)
                    .Where(p => p.Created >= from && p.Created < to && Get(p.Body, "payload")?.ToJsonString().Contains(number) == true)
                    .Select(p => new { packId = p.Id, sourceId = p.SourceId, date = p.Created, status = Steps[p.Step] });
                var statement = new
                {
                    messageInfo = new
                    {
                        id = pack.Id.ToString(), creationDateTime = DateTime.UtcNow,
                        recipient = new { id = client.Id, name = client.BriefName, inn = client.Inn, kpp = client.Kpp }
                    },
                    statement = new { account = new { number }, operations }
                };
                return Results.Json(new
                {
                    header = new { sourceId = pack.SourceId, type = kind.Type },
                    payload = Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(statement))
                        .TrimEnd('=').Replace('+', '-').Replace('/', '_')
                });
            case 21:
                return Results.Json(new
                {
                    clients = new[]
                    {
                        new
                        {
                            client.Id, client.BriefName, client.FullName, client.Inn, client.Ogrn, client.Okpo, client.Oktmo,
                            kpps = new[] { new { isMain = true, value = client.Kpp } },
                            accounts = client.Accounts
                        }
                    }
                }, new JsonSerializerOptions(JsonSerializerDefaults.Web));
            case 6:
                var letterRange = Get(Get(payload, "filter"), "dateRange");
                var letterFrom = DateTime.TryParse((string?)Get(letterRange, "from"), out var lf) ? lf : DateTime.MinValue;
                var letterTo = DateTime.TryParse((string?)Get(letterRange, "to"), out var lt) ? lt : DateTime.MaxValue;
                // The bank answers each letter the client has sent.
                var items = OwnPacks(owner, 1).Where(p => p.Created >= letterFrom && p.Created <= letterTo)
                    .SelectMany(p => (Get(Get(p.Body, "payload"), "items") as JsonArray ?? new JsonArray()).Select(letter => new
                    {
                        id = $"{p.Id}-1", previousSourceId = p.SourceId, clientId = client.Id.ToString(), categoryId = 1,
                        createdDateTime = p.Created.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ"),
                        subject = $"Ответ на письмо «{(string?)Get(letter, "subject")}»",
                        body = $"Письмо принято банком, пакет {p.Id}."
                    }));
                var letters = new { client = new { id = client.Id }, items };
                return Results.Json(new
                {
                    header = new { sourceId = pack.SourceId, type = kind.Type },
                    payload = Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(letters)),
                    signatures = Array.Empty<object>()
                });
            default:
                return Text("Not found", 404);
        }
    }

    private Pack? Find(PackKind kind, TokenPrincipal owner, long id) =>
        _packs.TryGetValue(id, out var pack) && pack.Kind == kind && pack.Owner.Client == owner.Client ? pack : null;

    private IEnumerable<Pack> OwnPacks(TokenPrincipal owner, int type) =>
        _packs.Values.Where(p => p.Owner.Client == owner.Client && p.Kind.Type == type).OrderBy(p => p.Id);

    /// <summary>A property by name regardless of case, as the senders write camelCase or PascalCase.</summary>
    private static JsonNode? Get(JsonNode? node, string name) =>
        node is JsonObject obj ? obj.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value : null;

    private static IResult Text(string text, int status) => Results.Text(text, "text/plain", Encoding.UTF8, status);
}
