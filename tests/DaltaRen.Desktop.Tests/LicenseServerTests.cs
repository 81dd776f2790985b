using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using DaltaRen.Desktop.Core;
using DaltaRen.Desktop.Services;

namespace DaltaRen.Desktop.Tests;

/// <summary>
/// Starts the licence server stand-in (stubs/LicenseServer, built with the tests) on a free
/// loopback port, and keeps the lines it prints.
/// </summary>
public sealed class LicenseServerStandIn : IDisposable
{
    private readonly Process _process;
    private readonly List<string> _lines = [];
    private readonly TaskCompletionSource _listening = new();

    public LicenseServerStandIn()
    {
        // Port 0 lets the OS choose a free loopback port; the probe is stopped so the server
        // process can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        _process = new Process
        {
            StartInfo = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "LicenseServer.dll"), $"{port}"])
            {
                RedirectStandardOutput = true,
            },
        };
        // The first printed line is taken as the sign that the server is listening.
        _process.OutputDataReceived += (_, e) =>
        {
            // Null data marks the end of the output stream.
            if (e.Data is null) return;
            lock (_lines) _lines.Add(e.Data);
            _listening.TrySetResult();
        };
        _process.Start();
        _process.BeginOutputReadLine();
        // Waits up to 30 s for that first line.
        if (!_listening.Task.Wait(TimeSpan.FromSeconds(30)))
            throw new InvalidOperationException("The licence server stand-in did not start.");
    }

    public string Url { get; }

    /// <summary>
    /// Waits a little for the line the stand-in prints for a request.
    /// </summary>
    public bool Printed(string line)
    {
        // 50 tries of 100 ms gives the line up to 5 s to appear.
        for (var tries = 0; tries < 50; tries++)
        {
            lock (_lines) if (_lines.Contains(line)) return true;
            Thread.Sleep(100);
        }
        return false;
    }

    public void Dispose()
    {
        // True also ends any child processes started under dotnet.
        _process.Kill(true);
        _process.WaitForExit();
        _process.Dispose();
    }
}

/// <summary>
/// The collection keeps these tests from running alongside others that touch the saved trial record
/// and the environment.
/// </summary>
[Collection(SavedState.Name)]
public sealed class LicenseServerTests : IClassFixture<LicenseServerStandIn>, IDisposable
{
    private readonly LicenseServerStandIn _server;

    public LicenseServerTests(LicenseServerStandIn server)
    {
        _server = server;
        // Each test starts with no trial record.
        SavedState.ForgetTrial();
    }

    /// <summary>
    /// Points the client back at SavedState.Nowhere, so tests that never call UseStandIn see the
    /// server as offline.
    /// </summary>
    public void Dispose() => Environment.SetEnvironmentVariable(SavedState.LicenseUrl, SavedState.Nowhere);

    private void UseStandIn() => Environment.SetEnvironmentVariable(SavedState.LicenseUrl, _server.Url);

    private static void SaveActivatedKey(double validatedDaysAgo)
    {
        TrialManager.Evaluate();
        TrialManager.MarkActivated("KEY-1234");
        // Backdating LastValidatedUtc makes the next start revalidate; 31 days is still inside the
        // offline grace, 60 is past it.
        TrialManager.Record.LastValidatedUtc = DateTime.UtcNow.AddDays(-validatedDaysAgo);
        TrialStore.Save(TrialManager.Record);
    }

    private static void SaveUnreadableRecord()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SavedState.TrialPath)!);
        File.WriteAllText(SavedState.TrialPath, "2|20260101000000|20260101000000||0|0|Ultimate|" + new string('0', 64));
    }

    [Fact]
    public async Task ActivationWithAKeyIsRefused()
    {
        UseStandIn();
        TrialManager.Evaluate();

        // The line the server prints carries the edition and device, not the key.
        var response = await LicenseClient.ActivateAsync(" KEY-1234 ");

        Assert.False(response.Ok);
        Assert.Equal("invalid_key", response.FailureCode);
        Assert.True(_server.Printed($"activate edition={Edition.Suffix} device={MachineId.Current}"));
        Assert.False(TrialManager.Record.HasLicenseKey);
    }

    [Fact]
    public async Task StoredKeyThatFailsRevalidationIsCleared()
    {
        UseStandIn();
        SaveActivatedKey(validatedDaysAgo: 31);

        Assert.Equal(new StartupLicenseResult(false, LicenseState.Activated, "licenseRevoked"), await StartupLicense.CheckAsync());
        Assert.True(_server.Printed($"validate edition={Edition.Suffix} device={MachineId.Current}"));
        Assert.False(TrialStore.Load()!.HasLicenseKey);
    }

    [Fact]
    public async Task TamperedRecordIsNotRestored()
    {
        UseStandIn();
        SaveUnreadableRecord();

        Assert.Equal(new StartupLicenseResult(false, LicenseState.Tampered, "licenseTampered"), await StartupLicense.CheckAsync());
        Assert.True(_server.Printed($"restore edition={Edition.Suffix} device={MachineId.Current}"));
    }

    [Fact]
    public async Task ClientAnswersOfflineWhenNothingListens()
    {
        var response = await LicenseClient.ActivateAsync("KEY-1234");

        Assert.False(response.Ok);
        Assert.Equal("offline", response.FailureCode);
    }

    [Fact]
    public async Task StoredKeyWorksOfflineOnlyInsideTheGrace()
    {
        // UseStandIn is not called, so every server call answers offline.
        SaveActivatedKey(validatedDaysAgo: 31);
        Assert.Equal(new StartupLicenseResult(true, LicenseState.Activated, ""), await StartupLicense.CheckAsync());
        Assert.True(TrialManager.Record.HasLicenseKey);

        SaveActivatedKey(validatedDaysAgo: 60);
        Assert.Equal(new StartupLicenseResult(false, LicenseState.Activated, "licenseOfflineGraceExpired"), await StartupLicense.CheckAsync());
        // The key stays for when the server can be reached again.
        Assert.True(TrialManager.Record.HasLicenseKey);
    }

    [Fact]
    public async Task RestoreOfflineIsDenied()
    {
        SaveUnreadableRecord();

        Assert.Equal(new StartupLicenseResult(false, LicenseState.Tampered, "licenseRestoreOffline"), await StartupLicense.CheckAsync());
    }
}
