/*
 * Checks the trial licence flow: StartupLicense.CheckAsync and TrialManager read a trial record
 * that TrialStore keeps in a file, and decide whether the app may start. The record is judged by
 * its age, its signature, its last-seen time and any activated key with its edition. The tests
 * join the saved-state collection, so they run one after another. Each test also begins with no
 * trial file, so the first call always behaves as a first run.
 */
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Tests;

[Collection(SavedState.Name)]
public class LicenseTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this delete runs before each one.
    /// </summary>
    public LicenseTests() => SavedState.ForgetTrial();

    /// <summary>
    /// Both times are counted back from now, so a negative lastSeenDaysAgo puts the last-seen time
    /// in the future.
    /// </summary>
    private static void SaveTrial(double installedDaysAgo, double lastSeenDaysAgo = 0) => TrialStore.Save(new TrialRecord
    {
        InstalledUtc = DateTime.UtcNow.AddDays(-installedDaysAgo),
        LastSeenUtc = DateTime.UtcNow.AddDays(-lastSeenDaysAgo),
    });

    [Fact]
    public async Task FirstRunStartsTheTrialAndIsLetIn()
    {
        var result = await StartupLicense.CheckAsync();

        Assert.Equal(new StartupLicenseResult(true, LicenseState.Trial, ""), result);
        Assert.Equal(TrialManager.TrialDays, TrialManager.DaysLeft());
        Assert.True(File.Exists(SavedState.TrialPath));
        // The second start reads the same record back.
        Assert.Equal(LicenseState.Trial, TrialManager.Evaluate());
    }

    [Fact]
    public async Task ExpiredTrialIsDenied()
    {
        SaveTrial(installedDaysAgo: 13.5);
        Assert.Equal(LicenseState.Trial, TrialManager.Evaluate());
        // Half a day left still counts as a whole day.
        Assert.Equal(1, TrialManager.DaysLeft());

        SaveTrial(installedDaysAgo: 14);
        Assert.Equal(new StartupLicenseResult(false, LicenseState.Expired, "licenseExpired"), await StartupLicense.CheckAsync());
    }

    [Fact]
    public void TamperedOrCopiedRecordIsNotTrusted()
    {
        SaveTrial(installedDaysAgo: 20);
        var saved = File.ReadAllText(SavedState.TrialPath);
        // The saved file may carry attributes that would block the rewrite, so they are cleared
        // first.
        File.SetAttributes(SavedState.TrialPath, FileAttributes.Normal);

        // An edited date no longer matches the signature; nor does a record signed on another
        // machine. Neither counts as a first run.
        var edited = saved.Replace("|" + DateTime.UtcNow.AddDays(-20).ToString("yyyyMMdd"), "|" + DateTime.UtcNow.ToString("yyyyMMdd"));
        // Guards the edit itself: without it, an unchanged text would pass the test for the wrong
        // reason.
        Assert.NotEqual(saved, edited);
        File.WriteAllText(SavedState.TrialPath, edited);
        Assert.Equal(LicenseState.Tampered, TrialManager.Evaluate());

        File.SetAttributes(SavedState.TrialPath, FileAttributes.Normal);
        // Keeps everything up to the last '|' and swaps the field after it, the signature, for one
        // that cannot match.
        File.WriteAllText(SavedState.TrialPath, saved[..saved.LastIndexOf('|')] + "|" + new string('0', 64));
        Assert.Equal(LicenseState.Tampered, TrialManager.Evaluate());
    }

    [Fact]
    public void ClockTurnedBackMarksTheRecord()
    {
        // Last seen a day from now: the clock has gone back.
        SaveTrial(installedDaysAgo: 2, lastSeenDaysAgo: -1);
        Assert.Equal(LicenseState.Tampered, TrialManager.Evaluate());
        // The mark stays on the record.
        Assert.Equal(LicenseState.Tampered, TrialManager.Evaluate());

        // A last-seen time about an hour ahead (0.05 of a day) is still accepted.
        SaveTrial(installedDaysAgo: 2, lastSeenDaysAgo: -0.05);
        Assert.Equal(LicenseState.Trial, TrialManager.Evaluate());
    }

    [Fact]
    public async Task ActivatedKeyIsKeptAndLetIn()
    {
        SaveTrial(installedDaysAgo: 40);
        Assert.Equal(LicenseState.Expired, TrialManager.Evaluate());

        // The key is stored trimmed of its surrounding spaces.
        TrialManager.MarkActivated("  KEY-1234 ");

        Assert.Equal("KEY-1234", TrialManager.Record.LicenseKey);
        Assert.Equal(new StartupLicenseResult(true, LicenseState.Activated, ""), await StartupLicense.CheckAsync());
        // The main window's licence button warns instead of activating again.
        Assert.True(TrialManager.Record.IsActivatedForCurrentEdition);
        Assert.False(TrialManager.NeedsRevalidation());
        Assert.Equal("KEY-1234", TrialStore.Load()!.LicenseKey);
    }

    [Fact]
    public void KeyOfAnotherEditionDoesNotActivate()
    {
        SaveTrial(installedDaysAgo: 40);
        TrialManager.Evaluate();
        TrialManager.MarkActivated("KEY-1234");
        // Picks whichever edition differs from the running build. The record is then saved again
        // so that Evaluate reads the change back.
        TrialManager.Record.LicenseEdition = Edition.Suffix == "Basic" ? "Cost" : "Basic";
        TrialStore.Save(TrialManager.Record);

        // Without a valid activation, the 40-day-old trial is expired.
        Assert.Equal(LicenseState.Expired, TrialManager.Evaluate());
        Assert.False(TrialManager.NeedsRevalidation());
    }
}
