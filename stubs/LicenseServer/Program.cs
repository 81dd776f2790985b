// Stand-in for the DaltaRen licence server, which cannot be had here. It is not the real server:
// it listens on loopback only and always refuses. Every request, activate, validate or restore,
// gets "ok": false with a reason and a message, and one printed line saying what the client sent.
// Start: dotnet run --project stubs/LicenseServer -- PORT
using System.Text.Json.Serialization;

var port = args.Length > 0 ? int.Parse(args[0]) : 8765;
var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();

app.MapPost("/{**path}", (LicenseRequest request) =>
{
    Console.WriteLine($"{request.Action} edition={request.Edition} device={request.DeviceHash}");
    return Results.Json(new LicenseReply(false, "invalid_key",
        $"This licence server stand-in refuses every request ({request.Action})."));
});

await app.StartAsync();
Console.WriteLine($"Licence server stand-in listening on http://127.0.0.1:{port}/");
await app.WaitForShutdownAsync();

/// <summary>The client's request, as LicenseClient sends it.</summary>
internal sealed record LicenseRequest(
    [property: JsonPropertyName("action")] string? Action,
    [property: JsonPropertyName("license_key")] string? LicenseKey,
    [property: JsonPropertyName("device_hash")] string? DeviceHash,
    [property: JsonPropertyName("legacy_ids")] string[]? LegacyIds,
    [property: JsonPropertyName("edition")] string? Edition,
    [property: JsonPropertyName("app_id")] string? AppId,
    [property: JsonPropertyName("protocol_version")] int ProtocolVersion,
    [property: JsonPropertyName("app_version")] string? AppVersion);

internal sealed record LicenseReply(
    [property: JsonPropertyName("ok")] bool Ok,
    [property: JsonPropertyName("reason")] string Reason,
    [property: JsonPropertyName("message")] string Message);
