using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Tests;

/// <summary>
/// Tests that touch the saved trial record or settings run one after another.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class SavedState : ICollectionFixture<SavedState>, IDisposable
{
    public const string Name = "Saved state";

    /// <summary>
    /// The setting that points LicenseClient elsewhere. While these tests run it points at a
    /// loopback port where nothing listens, unless a test starts the licence server stand-in.
    /// </summary>
    public const string LicenseUrl = "DALTAREN_LICENSE_URL";
    public const string Nowhere = "http://127.0.0.1:1/";

    /// <summary>Where TrialStore keeps its file copy of the trial record.</summary>
    public static readonly string TrialPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DaltaRen", ".mscfg");

    private readonly Dictionary<string, (byte[]? Bytes, bool FolderExisted)> _before = new[] { TrialPath, AppState.SettingsPath }
        .ToDictionary(path => path, path => (File.Exists(path) ? File.ReadAllBytes(path) : null, Directory.Exists(Path.GetDirectoryName(path))));
    private readonly string? _licenseUrl = Environment.GetEnvironmentVariable(LicenseUrl);

    public SavedState() => Environment.SetEnvironmentVariable(LicenseUrl, Nowhere);

    /// <summary>
    /// Puts back what was there before the tests, and removes what they made.
    /// </summary>
    public void Dispose()
    {
        Environment.SetEnvironmentVariable(LicenseUrl, _licenseUrl);
        foreach (var (path, (bytes, folderExisted)) in _before)
        {
            if (File.Exists(path)) File.SetAttributes(path, FileAttributes.Normal);
            if (bytes is not null) File.WriteAllBytes(path, bytes);
            else if (File.Exists(path)) File.Delete(path);
            if (!folderExisted && Directory.Exists(Path.GetDirectoryName(path))) Directory.Delete(Path.GetDirectoryName(path)!);
        }
    }

    public static void ForgetTrial()
    {
        if (!File.Exists(TrialPath)) return;
        File.SetAttributes(TrialPath, FileAttributes.Normal);
        File.Delete(TrialPath);
    }
}
