/*
 * Tracks a trial period and a stored license key in one signed record kept in two places: the
 * current user's registry and a hidden file under common application data. Evaluate loads that
 * record, or creates it on first run, flags backward clock moves, caches it and saves it, and then
 * returns a LicenseState. The other TrialManager methods work on the cached record through Record
 * and save after each change. TrialStore merges the two stored copies on load, dropping any copy
 * whose HMAC does not match this machine's id, and writes the same signed string to both on save.
 */
using System.Globalization;
using System.IO;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Services;

public static class TrialManager
{
    /// <summary>
    /// TrialDays sets the trial length. RevalidateAfterDays is how often an activated key must be
    /// checked again, and OfflineGraceDays is the extra allowance after that.
    /// </summary>
    public const int TrialDays = 14;
    public const int RevalidateAfterDays = 30;
    public const int OfflineGraceDays = 30;
    /// <summary>
    /// Clock differences within two hours in either direction are not treated as tampering.
    /// </summary>
    private static readonly TimeSpan ClockSlack = TimeSpan.FromHours(2);

    private static TrialRecord? _record;
    /// <summary>
    /// Before Evaluate runs, this gives an empty record, and any method that saves would then write
    /// that blank record to both stores.
    /// </summary>
    public static TrialRecord Record => _record ??= new TrialRecord();

    /// <summary>
    /// The checks run in priority order: an activated key wins over a tamper flag, and a tamper
    /// flag wins over remaining trial days.
    /// </summary>
    public static LicenseState Evaluate()
    {
        var now = DateTime.UtcNow;
        var record = TrialStore.Load();

        // Load returns null only when nothing at all is stored, since unreadable data comes back
        // as a tampered record, so this branch marks a genuine first run.
        if (record is null)
        {
            record = new TrialRecord { InstalledUtc = now, LastSeenUtc = now };
            _record = record;
            TrialStore.Save(record);
            return LicenseState.Trial;
        }

        // With the last-seen time at 10:00, a clock reading of 07:30 is before the 08:00 limit and
        // flags tampering, while 08:30 does not.
        if (record.LastSeenUtc != default && now < record.LastSeenUtc - ClockSlack)
            record.ClockTampered = true;
        if (record.InstalledUtc > now + ClockSlack)
            record.ClockTampered = true;
        // LastSeenUtc only moves forward, so later runs keep comparing against the latest time
        // ever seen. The tamper flag, once saved, stays until MarkActivated or MarkValidated
        // clears it.
        if (now > record.LastSeenUtc)
            record.LastSeenUtc = now;

        _record = record;
        TrialStore.Save(record);

        if (record.IsActivatedForCurrentEdition)
            return LicenseState.Activated;
        if (record.ClockTampered)
            return LicenseState.Tampered;
        return DaysLeft(record, now) > 0 ? LicenseState.Trial : LicenseState.Expired;
    }

    public static int DaysLeft() => DaysLeft(Record, DateTime.UtcNow);

    /// <summary>
    /// Elapsed time is cut to whole days: installed 13.9 days ago gives 1 day left, and 14.0 days
    /// gives 0, which means Expired. An install date in the future clamps to the full 14, and an
    /// unset one also returns 14.
    /// </summary>
    private static int DaysLeft(TrialRecord record, DateTime now)
    {
        if (record.InstalledUtc == default)
            return TrialDays;
        var elapsed = (int)(now - record.InstalledUtc).TotalDays;
        return Math.Max(0, TrialDays - Math.Max(0, elapsed));
    }

    /// <summary>
    /// Stores the trimmed key stamped with the current edition, marks it validated now and clears
    /// the tamper flag, filling in the install date if it was never set. The key itself is not
    /// checked here.
    /// </summary>
    public static void MarkActivated(string key)
    {
        var record = Record;
        var now = DateTime.UtcNow;
        if (record.InstalledUtc == default)
            record.InstalledUtc = now;
        record.LastSeenUtc = now;
        record.LicenseKey = key.Trim();
        record.LicenseEdition = Edition.Suffix;
        record.LastValidatedUtc = now;
        record.ClockTampered = false;
        TrialStore.Save(record);
    }

    /// <summary>
    /// Returns false for records without a key for this edition. Otherwise it returns true when the
    /// key was never validated or the last validation is at least 30 days old; 30.0 days already
    /// counts.
    /// </summary>
    public static bool NeedsRevalidation()
    {
        var record = Record;
        if (!record.IsActivatedForCurrentEdition)
            return false;
        // Keys that predate edition stamping must be re-presented for validation.
        if (record.LicenseEdition.Length == 0)
            return true;
        if (record.LastValidatedUtc == default)
            return true;
        return (DateTime.UtcNow - record.LastValidatedUtc).TotalDays >= RevalidateAfterDays;
    }

    /// <summary>
    /// Restamps the edition and the validation time but keeps the stored key. This is what gives an
    /// edition-less key its edition.
    /// </summary>
    public static void MarkValidated()
    {
        var record = Record;
        record.LicenseEdition = Edition.Suffix;
        record.LastValidatedUtc = DateTime.UtcNow;
        record.ClockTampered = false;
        TrialStore.Save(record);
    }

    /// <summary>
    /// Only the license fields are cleared; the install date, last-seen time and tamper flag stay,
    /// so trial days keep counting from the original install.
    /// </summary>
    public static void ClearLicense()
    {
        var record = Record;
        record.LicenseKey = string.Empty;
        record.LicenseEdition = string.Empty;
        record.LastValidatedUtc = default;
        TrialStore.Save(record);
    }

    /// <summary>
    /// Expires once 60 days (30 plus 30) have passed since the last validation. Between 30 and 60
    /// days NeedsRevalidation is already true but this is still false.
    /// </summary>
    public static bool OfflineGraceExpired()
    {
        var record = Record;
        if (!record.IsActivatedForCurrentEdition)
            return false;
        if (record.LastValidatedUtc == default)
            return true;
        return (DateTime.UtcNow - record.LastValidatedUtc).TotalDays >= RevalidateAfterDays + OfflineGraceDays;
    }
}

/// <summary>
/// A default DateTime means "not set" throughout; Stamp and Unstamp store it as "0".
/// </summary>
public sealed class TrialRecord
{
    public DateTime InstalledUtc { get; set; }
    public DateTime LastSeenUtc { get; set; }
    public string LicenseKey { get; set; } = string.Empty;
    /// <summary>Edition suffix the stored key was validated under.</summary>
    public string LicenseEdition { get; set; } = string.Empty;
    public DateTime LastValidatedUtc { get; set; }
    public bool ClockTampered { get; set; }

    public bool HasLicenseKey => LicenseKey.Length > 0;

    /// <summary>True when a key exists and belongs to this edition.</summary>
    public bool IsActivatedForCurrentEdition =>
        HasLicenseKey && (LicenseEdition.Length == 0 || LicenseEdition.Equals(Edition.Suffix, StringComparison.Ordinal));
}

public static class TrialStore
{
    /// <summary>
    /// The registry value is written under the current user, while FilePath sits under common
    /// application data, which is shared by all users of the machine.
    /// </summary>
    private const string RegPath = @"Software\DaltaRen\Runtime";
    private const string RegValue = "Cfg";
    private const string FileDir = "DaltaRen";
    private const string FileName = ".mscfg";

    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        FileDir, FileName);

    /// <summary>
    /// Merges the registry and file copies; a copy that is missing or rejected is ignored, unless
    /// something was actually stored there.
    /// </summary>
    public static TrialRecord? Load()
    {
        var regRaw = ReadRegistry();
        var fileRaw = ReadFile();
        var regRecord = Parse(regRaw);
        var fileRecord = Parse(fileRaw);

        // Something was stored before but no longer parses under this device's keys
        // (profile migration, edited payload...). Never treat that as a brand-new install.
        var storedButUnreadable =
            (!string.IsNullOrWhiteSpace(regRaw) && regRecord is null) ||
            (!string.IsNullOrWhiteSpace(fileRaw) && fileRecord is null);

        // When stored data exists but neither copy is readable, the result is a blank record
        // flagged as tampered, which Evaluate reports as Tampered.
        if (regRecord is null && fileRecord is null)
            return storedButUnreadable ? new TrialRecord { ClockTampered = true } : null;
        if (regRecord is null)
        {
            fileRecord!.ClockTampered |= storedButUnreadable;
            return fileRecord;
        }
        if (fileRecord is null)
        {
            regRecord.ClockTampered |= storedButUnreadable;
            return regRecord;
        }

        // The key and its edition come from the copy with the later validation time, and a tie
        // prefers the registry. The install date is the earliest set one, e.g. day 1 from one copy
        // and day 5 from the other gives day 1.
        var newest = regRecord.LastValidatedUtc >= fileRecord.LastValidatedUtc ? regRecord : fileRecord;
        // Two different non-empty keys in the two copies mark the merged record as tampered.
        var keyDisagrees = regRecord.HasLicenseKey && fileRecord.HasLicenseKey &&
                           !regRecord.LicenseKey.Equals(fileRecord.LicenseKey, StringComparison.Ordinal);

        return new TrialRecord
        {
            InstalledUtc = Earliest(regRecord.InstalledUtc, fileRecord.InstalledUtc),
            LastSeenUtc = Latest(regRecord.LastSeenUtc, fileRecord.LastSeenUtc),
            LicenseKey = newest.LicenseKey,
            LicenseEdition = newest.LicenseEdition,
            LastValidatedUtc = Latest(regRecord.LastValidatedUtc, fileRecord.LastValidatedUtc),
            ClockTampered = storedButUnreadable || keyDisagrees || regRecord.ClockTampered || fileRecord.ClockTampered
        };
    }

    public static void Save(TrialRecord record)
    {
        var payload = Serialize(record);
        // The stored form is the payload, a "|", then an uppercase hex HMAC. Both writes ignore
        // their own errors, so one store can end up stale.
        var signed = payload + "|" + Sign(payload, MachineId.Current);
        WriteRegistry(signed);
        WriteFile(signed);
    }

    /// <summary>
    /// Version 2 uses seven fields. The key is Base64 so a "|" inside it cannot split fields. Times
    /// are kept to whole seconds in UTC, so sub-second precision is lost on a round trip.
    /// </summary>
    private static string Serialize(TrialRecord record) =>
        string.Join("|",
            "2",
            Stamp(record.InstalledUtc),
            Stamp(record.LastSeenUtc),
            Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(record.LicenseKey)),
            Stamp(record.LastValidatedUtc),
            record.ClockTampered ? "1" : "0",
            record.LicenseEdition);

    private static TrialRecord? Parse(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;

        // The hex signature contains no "|", so the last separator splits it off. A cut at 0 or
        // less means there is no separator or the payload is empty.
        var cut = raw.LastIndexOf('|');
        if (cut <= 0)
            return null;

        var payload = raw[..cut];
        var sig = raw[(cut + 1)..];
        // The signature is checked before any field is read, so a changed field makes the whole
        // copy unreadable.
        if (!SignatureIsValid(payload, sig))
            return null;

        var f = payload.Split('|');

        // v1: Key is stored raw.
        if (f.Length == 6 && f[0] == "1")
        {
            // Version 1 records carry no edition, and an empty LicenseEdition still counts as
            // activated but forces NeedsRevalidation.
            return new TrialRecord
            {
                InstalledUtc = Unstamp(f[1]),
                LastSeenUtc = Unstamp(f[2]),
                LicenseKey = f[3],
                LastValidatedUtc = Unstamp(f[4]),
                ClockTampered = f[5] == "1"
            };
        }

        // v2: Key is base64 and carries its edition stamp.
        if (f.Length != 7 || f[0] != "2")
            return null;

        // Invalid Base64 in the key field rejects the copy instead of throwing.
        try
        {
            return new TrialRecord
            {
                InstalledUtc = Unstamp(f[1]),
                LastSeenUtc = Unstamp(f[2]),
                LicenseKey = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(f[3])),
                LastValidatedUtc = Unstamp(f[4]),
                ClockTampered = f[5] == "1",
                LicenseEdition = f[6]
            };
        }
        catch (FormatException)
        {
            return null;
        }
    }

    /// <summary>Accepts the current machine id or the previous one.</summary>
    private static bool SignatureIsValid(string payload, string signature)
    {
        if (FixedTimeEquals(signature, Sign(payload, MachineId.Current)))
            return true;
        // A record signed under the previous machine id stays readable, and the next Save signs it
        // again with the current id.
        var legacy = MachineId.Previous;
        return legacy.Length > 0 && FixedTimeEquals(signature, Sign(payload, legacy));
    }

    /// <summary>
    /// The HMAC key is a SHA-256 hash of a fixed prefix joined to the device id, so the same
    /// payload signs differently on another machine. The result is 64 uppercase hex characters.
    /// </summary>
    private static string Sign(string payload, string deviceId)
    {
        var key = System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes("DaltaRen|store|v1|" + deviceId));
        var mac = System.Security.Cryptography.HMACSHA256.HashData(key, System.Text.Encoding.UTF8.GetBytes(payload));
        return Convert.ToHexString(mac);
    }

    /// <summary>
    /// Every character pair is compared, so the loop time does not depend on where the first
    /// mismatch is; only a length mismatch returns early.
    /// </summary>
    private static bool FixedTimeEquals(string left, string right)
    {
        if (left.Length != right.Length)
            return false;
        var diff = 0;
        for (var i = 0; i < left.Length; i++)
            diff |= left[i] ^ right[i];
        return diff == 0;
    }

    /// <summary>
    /// ToUniversalTime treats an Unspecified kind as local time; every caller here passes values
    /// taken from UtcNow.
    /// </summary>
    private static string Stamp(DateTime time) =>
        time == default ? "0" : time.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

    /// <summary>
    /// An unparsable date field reads as "not set" instead of rejecting the record, and parsed
    /// values come back with Kind Utc.
    /// </summary>
    private static DateTime Unstamp(string value)
    {
        if (value != "0" && DateTime.TryParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time))
            return time;
        return default;
    }

    /// <summary>
    /// Default values are skipped so an unset date never wins as the earliest. Latest needs no such
    /// check because default is the smallest DateTime.
    /// </summary>
    private static DateTime Earliest(DateTime left, DateTime right)
    {
        if (left == default) return right;
        if (right == default) return left;
        return left < right ? left : right;
    }

    private static DateTime Latest(DateTime left, DateTime right) => left > right ? left : right;

    /// <summary>
    /// Any registry error or a non-string value reads as nothing stored.
    /// </summary>
    private static string? ReadRegistry()
    {
        try
        {
            using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegPath);
            return key?.GetValue(RegValue) as string;
        }
        catch { return null; }
    }

    private static void WriteRegistry(string value)
    {
        try
        {
            using var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegPath);
            key?.SetValue(RegValue, value, Microsoft.Win32.RegistryValueKind.String);
        }
        catch { }
    }

    private static string? ReadFile()
    {
        try { return File.Exists(FilePath) ? File.ReadAllText(FilePath) : null; }
        catch { return null; }
    }

    /// <summary>
    /// File.WriteAllText fails on a file marked Hidden, so the attributes are reset to Normal
    /// before writing and then set back to Hidden and System afterwards.
    /// </summary>
    private static void WriteFile(string value)
    {
        try
        {
            var dir = Path.GetDirectoryName(FilePath);
            if (dir is null) return;
            Directory.CreateDirectory(dir);
            if (File.Exists(FilePath))
                File.SetAttributes(FilePath, FileAttributes.Normal);
            File.WriteAllText(FilePath, value);
            File.SetAttributes(FilePath, FileAttributes.Hidden | FileAttributes.System);
        }
        catch { }
    }
}
