// Stand-in for the GardeRen bank's back office: keeps the documents posted to it, hands out ids and correlation ids,
// moves statuses on each time a status is asked for, refuses a registry submitted too soon after the last one (429)
// and answers 404 for a document it does not hold.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json.Nodes;

namespace GardeRenBank;

public enum DocumentKind { Letter, Payment, Registry, Payroll, PayrollPayment, Rsts, Svo, Spd, SpdCorrection, ContractApplication }

public sealed class BankDocument
{
    public required DocumentKind Kind { get; init; }
    public required string Id { get; init; }
    public required JsonNode? Body { get; init; }
    public string Status { get; set; } = "SUBMITTED";
    public string? Reason { get; set; }
}

public sealed record BankResult(HttpStatusCode Status, JsonNode? Body, string? Error = null)
{
    public static BankResult Ok(JsonNode? body) => new(HttpStatusCode.OK, body);
    public static BankResult Fail(HttpStatusCode status, string error) => new(status, null, error);
}

public sealed class Bank
{
    private readonly ConcurrentDictionary<string, BankDocument> _documents = new();
    private readonly ConcurrentDictionary<string, DateTime> _lastRegistry = new();
    private readonly TimeSpan _registryInterval;
    private long _lastId;

    public Bank(TimeSpan registryInterval) => _registryInterval = registryInterval;

    public IReadOnlyCollection<BankDocument> Documents => _documents.Values.ToList();

    private string NextId() => Interlocked.Increment(ref _lastId).ToString();

    private BankResult Keep(DocumentKind kind, string id, JsonNode? body, JsonNode? reply)
    {
        if (!_documents.TryAdd(kind + ":" + id, new BankDocument { Kind = kind, Id = id, Body = body }))
            return BankResult.Fail(HttpStatusCode.Conflict, $"Document {id} has already been received");
        return BankResult.Ok(reply);
    }

    private static string? Text(JsonNode? node, params string[] path)
    {
        foreach (var name in path)
            node = node is JsonObject o ? o[name] : null;
        return node is JsonValue v && v.TryGetValue<string>(out var s) && !string.IsNullOrWhiteSpace(s) ? s : null;
    }

    public BankResult AcceptLetter(JsonNode? body)
    {
        if (body is not JsonObject)
            return BankResult.Fail(HttpStatusCode.BadRequest, "Letter body is not a JSON object");
        var id = NextId();
        return Keep(DocumentKind.Letter, id, body, new JsonObject { ["id"] = id });
    }

    public BankResult AcceptPayment(JsonNode? body)
    {
        if (body is not JsonObject)
            return BankResult.Fail(HttpStatusCode.BadRequest, "Payment body is not a JSON object");
        var id = NextId();
        return Keep(DocumentKind.Payment, id, body, new JsonObject { ["id"] = id, ["status"] = "SUBMITTED" });
    }

    public BankResult AcceptRegistry(string token, JsonNode? body)
    {
        if (body is null)
            return BankResult.Fail(HttpStatusCode.BadRequest, "Registry body is not JSON");
        var now = DateTime.UtcNow;
        var last = _lastRegistry.GetOrAdd(token, DateTime.MinValue);
        if (now - last < _registryInterval || !_lastRegistry.TryUpdate(token, now, last))
            return BankResult.Fail(HttpStatusCode.TooManyRequests, "Registry submission is busy, try again later");
        return Keep(DocumentKind.Registry, NextId(), body, null);
    }

    public BankResult AcceptPayroll(JsonNode? body)
    {
        if (Text(body, "companyAccountNumber") is null)
            return BankResult.Fail(HttpStatusCode.BadRequest, "companyAccountNumber is required");
        var correlationId = Text(body, "correlationId") ?? Guid.NewGuid().ToString();
        return Keep(DocumentKind.Payroll, correlationId, body, new JsonObject { ["correlationId"] = correlationId });
    }

    public BankResult AcceptPayrollPayment(JsonNode? body)
    {
        var registryId = Text(body, "paymentRegistryId");
        if (registryId is null)
            return BankResult.Fail(HttpStatusCode.BadRequest, "paymentRegistryId is required");
        if (!_documents.ContainsKey(DocumentKind.Payroll + ":" + registryId))
            return BankResult.Fail(HttpStatusCode.NotFound, $"Payment registry {registryId} not found");
        return Keep(DocumentKind.PayrollPayment, Text(body, "id") ?? NextId(), body, null);
    }

    /// <summary>RSTS and SVO carry their id as document.id; SPD and its correction as documentId.</summary>
    public BankResult AcceptDocument(DocumentKind kind, JsonNode? body)
    {
        var spd = kind is DocumentKind.Spd or DocumentKind.SpdCorrection;
        var id = spd ? Text(body, "documentId") : Text(body, "document", "id");
        if (id is null)
            return BankResult.Fail(HttpStatusCode.BadRequest, spd ? "documentId is required" : "document.id is required");
        return Keep(kind, id, body, spd ? new JsonObject { ["documentId"] = id } : new JsonObject { ["id"] = id });
    }

    public BankResult AcceptContractApplication(string kind, JsonNode? body)
    {
        var id = Text(body, "openApiApplicationId");
        if (id is null)
            return BankResult.Fail(HttpStatusCode.BadRequest, "openApiApplicationId is required");
        var reply = body!.DeepClone();
        reply["status"] = "SUBMITTED";
        return Keep(DocumentKind.ContractApplication, id, body, reply);
    }

    /// <summary>An SPD (or its correction) goes SUBMITTED → PROCESSING → ACCEPTED, or REJECTED when it lists no documents.</summary>
    public BankResult SpdStatus(string? documentId)
    {
        var document = Find(documentId, DocumentKind.SpdCorrection, DocumentKind.Spd);
        if (document is null)
            return BankResult.Fail(HttpStatusCode.NotFound, $"Document {documentId} not found");
        lock (document)
        {
            document.Status = document.Status switch
            {
                "SUBMITTED" => "PROCESSING",
                "PROCESSING" when document.Body?["documents"] is JsonArray { Count: > 0 } => "ACCEPTED",
                "PROCESSING" => "REJECTED",
                var final => final
            };
            if (document.Status == "REJECTED")
                document.Reason = "The reference lists no documents";
            return BankResult.Ok(new JsonObject
            {
                ["status"] = document.Status, ["documentId"] = document.Id, ["errorMessage"] = document.Reason
            });
        }
    }

    /// <summary>A contract application goes SUBMITTED → PROCESSING → ACCEPTED.</summary>
    public BankResult ContractStatus(string? applicationId)
    {
        var document = Find(applicationId, DocumentKind.ContractApplication);
        if (document is null)
            return BankResult.Fail(HttpStatusCode.NotFound, $"Application {applicationId} not found");
        lock (document)
        {
            document.Status = document.Status switch { "SUBMITTED" => "PROCESSING", "PROCESSING" => "ACCEPTED", var s => s };
            return BankResult.Ok(new JsonObject { ["status"] = document.Status, ["openApiApplicationId"] = document.Id });
        }
    }

    private BankDocument? Find(string? id, params DocumentKind[] kinds)
        => id is null ? null : kinds.Select(k => _documents.GetValueOrDefault(k + ":" + id)).FirstOrDefault(d => d != null);
}
