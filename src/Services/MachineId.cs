using System.Security.Cryptography;
using System.Text;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// The device identity sent to the licence server and used to sign the trial record.
/// </summary>
public static class MachineId
{
    private static readonly Lazy<string> Cached = new(Compute);

    /// <summary>
    /// A stable SHA-256 hex of the hardware identifiers.
    /// </summary>
    public static string Current => Cached.Value;

    /// <summary>
    /// The earlier fingerprint, or empty when the hardware gave none.
    /// </summary>
    public static string Previous => LegacyHardwareId.Current;

    /// <summary>
    /// The current id first, then the previous one when it is not empty and differs.
    /// </summary>
    public static IReadOnlyList<string> RestoreCandidates =>
        Previous.Length > 0 && Previous != Current ? [Current, Previous] : [Current];

    private static string Compute()
    {
        var hardware = HardwareIdentity.Current;
        var text = string.Join("|", hardware.SystemUuid, hardware.BoardSerial, hardware.BiosSerial, hardware.ProcessorId);
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
