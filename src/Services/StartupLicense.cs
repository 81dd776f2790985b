namespace DaltaRen.Desktop.Services;

/// <summary>
/// The licence gate of the start: the trial record first, then the licence server where the
/// record asks for it.
/// </summary>
public static class StartupLicense
{
    public static async Task<StartupLicenseResult> CheckAsync()
    {
        var state = TrialManager.Evaluate();
        switch (state)
        {
            case LicenseState.Trial:
                return new StartupLicenseResult(true, state, "");
            case LicenseState.Activated:
                // Within the revalidation window the stored key is accepted without a network
                // call.
                if (!TrialManager.NeedsRevalidation()) return new StartupLicenseResult(true, state, "");
                var validation = await LicenseClient.ValidateAsync(TrialManager.Record.LicenseKey);
                if (validation.Ok)
                {
                    TrialManager.MarkValidated();
                    return new StartupLicenseResult(true, state, "");
                }
                // Offline keeps the stored key working until the offline grace runs out.
                if (validation.FailureCode == "offline")
                    return TrialManager.OfflineGraceExpired()
                        ? new StartupLicenseResult(false, state, "licenseOfflineGraceExpired")
                        : new StartupLicenseResult(true, state, "");
                // Any failure other than offline clears the stored key, so later starts no longer
                // read as Activated.
                TrialManager.ClearLicense();
                return new StartupLicenseResult(false, state, "licenseRevoked");
            case LicenseState.Tampered:
                var restore = await LicenseClient.RestoreAsync();
                // A success that carries no key counts as a failed restore.
                if (restore.Ok && !string.IsNullOrWhiteSpace(restore.LicenseKey))
                {
                    // The restored key replaces the unreadable record, and the result reports
                    // Activated rather than Tampered.
                    TrialManager.MarkActivated(restore.LicenseKey);
                    return new StartupLicenseResult(true, LicenseState.Activated, "");
                }
                return new StartupLicenseResult(false, state,
                    restore.FailureCode == "offline" ? "licenseRestoreOffline" : "licenseTampered");
            // Expired and any other state are refused.
            default:
                return new StartupLicenseResult(false, state, "licenseExpired");
        }
    }
}
