using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Tests;

/// <summary>
/// Tests that touch the saved trial record or settings run one after another.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class SavedState : ICollectionFixture<SavedState>, IDisposable
{
    public const string Name = "Saved state";

    /// <summary>Where TrialStore keeps its file copy of the trial record.</summary>
    public static readonly string TrialPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DaltaRen", ".mscfg");

    private readonly Dictionary<string, (byte[]? Bytes, bool FolderExisted)> _before = new[] { TrialPath, AppState.SettingsPath }
        .ToDictionary(path => path, path => (File.Exists(path) ? File.ReadAllBytes(path) : null, Directory.Exists(Path.GetDirectoryName(path))));

    /// <summary>
    /// Puts back what was there before the tests, and removes what they made.
    /// </summary>
    public void Dispose()
    {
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
