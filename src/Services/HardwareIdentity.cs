/*
 * Reads four WMI properties once per process: the product UUID, the baseboard serial, the BIOS
 * serial and the processor id. Each property takes the first value that is not a placeholder, or
 * an empty string.
 */
using System;
using System.Management;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// Low-level hardware properties read once through WMI. Placeholder
/// manufacturer strings are never treated as unique hardware IDs.
/// </summary>
internal static class HardwareIdentity
{
    private static readonly Lazy<HardwareIdentitySnapshot> Cached = new(Read);

    internal static HardwareIdentitySnapshot Current => Cached.Value;

    private static HardwareIdentitySnapshot Read() => new(
        QueryFirst(wmiClass: "Win32_ComputerSystemProduct", property: "UUID"),
        QueryFirst(wmiClass: "Win32_BaseBoard", property: "SerialNumber"),
        QueryFirst(wmiClass: "Win32_BIOS", property: "SerialNumber"),
        QueryFirst(wmiClass: "Win32_Processor", property: "ProcessorId"));

    private static string QueryFirst(string wmiClass, string property)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}");
            foreach (var item in searcher.Get())
            {
                using (item)
                {
                    var value = item[property]?.ToString() ?? string.Empty;
                    // Goes through instances such as several processors and stops at the first
                    // real value.
                    if (!IsPlaceholder(value)) return value;
                }
            }
        }
        catch { }
        return string.Empty;
    }

    /// <summary>
    /// The check trims and upper-cases first, so "To Be Filled By O.E.M." counts as a placeholder.
    /// </summary>
    private static bool IsPlaceholder(string value) => string.IsNullOrWhiteSpace(value) || value.Trim().ToUpperInvariant() switch
    {
        "0" or "NONE" or "NULL" or "UNKNOWN" or "DEFAULT STRING" or "TO BE FILLED BY O.E.M." or
        "TO BE FILLED BY OEM" or "SYSTEM SERIAL NUMBER" or "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF" or
        "00000000-0000-0000-0000-000000000000" => true,
        _ => false,
    };
}
