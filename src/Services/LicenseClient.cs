/*
 * Posts a JSON request to the license server for activate, validate or restore, each carrying the
 * device hash, the earlier identifiers, the app id, the edition and the version, and decodes the
 * reply into LicenseResponse. Every failure, including a network error, a timeout, an empty body
 * or bad JSON, comes back as an "offline" response instead of an exception, so callers decide only
 * from Ok and FailureCode.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace DaltaRen.Desktop.Services;

public sealed class LicenseResponse
{
    [JsonPropertyName("ok")] public bool Ok { get; set; }
    [JsonPropertyName("reason")] public string? Reason { get; set; }
    [JsonPropertyName("error")] public string? Error { get; set; }
    [JsonPropertyName("message")] public string? Message { get; set; }
    [JsonPropertyName("status")] public string? Status { get; set; }
    [JsonPropertyName("license_key")] public string? LicenseKey { get; set; }

    /// <summary>
    /// Prefers Reason over Error, trimmed and lower-cased; e.g. a null Reason and an Error of "
    /// Expired " give "expired".
    /// </summary>
    [JsonIgnore]
    public string FailureCode
        => (Reason ?? Error ?? string.Empty).Trim().ToLowerInvariant();
}

/// <summary>
/// Client for the license server. Every request carries the current
/// device identity together with the earlier identifiers of the same
/// machine.
/// </summary>
public static class LicenseClient
{
    public const string BaseUrl = "https://license-server.example/a7f2/windows-license.php";

    /// <summary>
    /// Application identifier sent with every request.
    /// </summary>
    public const string AppId = "com.example.daltaren.windows";

    /// <summary>
    /// Protocol version sent with every request.
    /// </summary>
    public const int ProtocolVersion = 1;

    /// <summary>
    /// The address requests go to: the environment variable DALTAREN_LICENSE_URL when it is set,
    /// otherwise BaseUrl.
    /// </summary>
    private static string Url => Environment.GetEnvironmentVariable("DALTAREN_LICENSE_URL") is { Length: > 0 } url ? url : BaseUrl;

    /// <summary>
    /// One shared client with a 15-second timeout; a timeout throws and is turned into the offline
    /// response.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };

    public static Task<LicenseResponse> ActivateAsync(string key) => SendAsync("activate", key);
    public static Task<LicenseResponse> ValidateAsync(string key) => SendAsync("validate", key);
    public static Task<LicenseResponse> RestoreAsync() => SendAsync("restore", null);

    private static async Task<LicenseResponse> SendAsync(string action, string? key)
    {
        // legacy_ids sends every restore candidate except the first element.
        var candidates = MachineId.RestoreCandidates;
        var payload = new System.Collections.Generic.Dictionary<string, object?>
        {
            ["action"] = action,
            ["protocol_version"] = ProtocolVersion,
            ["app_id"] = AppId,
            ["edition"] = Core.Edition.Suffix,
            ["device_hash"] = MachineId.Current,
            ["legacy_ids"] = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(candidates, 1)),
            ["app_version"] = AppVersion(),
        };
        // Restore passes no key, so the field is omitted; a given key is trimmed.
        if (key != null) payload["license_key"] = key.Trim();

        try
        {
            using var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
            using var response = await Http.PostAsync(Url, content).ConfigureAwait(false);
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The HTTP status is not consulted: the result comes from the body alone, and an empty
            // body counts as offline.
            if (string.IsNullOrWhiteSpace(body)) return Offline();
            var parsed = JsonSerializer.Deserialize<LicenseResponse>(body,
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            // A body of JSON null deserializes to null and also becomes offline.
            return parsed ?? Offline();
        }
        catch (Exception)
        {
            return Offline();
        }
    }

    /// <summary>
    /// Falls back to "unknown" when the assembly has no version.
    /// </summary>
    private static string AppVersion()
        => Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "unknown";

    private static LicenseResponse Offline() => new()
    {
        Ok = false,
        Reason = "offline",
        Message = "Could not reach the activation server.",
    };
}
