using System;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// The earlier machine fingerprint: processor id followed by the
/// motherboard serial, or empty when neither is available.
/// </summary>
public static class LegacyHardwareId
{
    private static readonly Lazy<string> Cached = new(Compute);

    public static string Current => Cached.Value;

    private static string Compute()
    {
        var hardware = HardwareIdentity.Current;
        // Empty only when both values are missing. Processor "ABC" with no board serial gives
        // "ABC".
        if (hardware.ProcessorId.Length == 0 && hardware.BoardSerial.Length == 0) return string.Empty;
        return hardware.ProcessorId + hardware.BoardSerial;
    }
}
