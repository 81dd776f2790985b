/*
 * Immutable record bundling an access flag, a license state and a message key.
 */
namespace DaltaRen.Desktop.Services
{
    public sealed record StartupLicenseResult(bool AccessGranted, LicenseState State, string MessageKey);
}
