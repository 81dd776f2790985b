using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// Loads the logo images for the active edition: the UI logo from the
/// edition's pack URI and the report logo from an embedded assembly
/// resource.
/// </summary>
public static class EditionAssets
{
    /// <summary>
    /// Must equal the embedded resource's logical name exactly, or LoadReportLogo throws.
    /// </summary>
    public const string ReportLogoResource = "DaltaRen.Edition.ReportLogo.jpg";

    /// <summary>
    /// Lazy keeps the factory's exception, so a missing or invalid resource fails on every later
    /// call too.
    /// </summary>
    private static readonly Lazy<LogoImage> ReportLogo = new(LoadReportLogo);

    public static BitmapImage LogoForUi()
    {
        var image = new BitmapImage();
        image.BeginInit();
        // OnLoad decodes fully during EndInit, and Freeze lets the image be used from other
        // threads.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = new Uri(Edition.IconPath, UriKind.Absolute);
        image.EndInit();
        image.Freeze();
        return image;
    }

    /// <summary>
    /// Returns the active edition's report logo as raw JPEG bytes. The
    /// resource is read once and reused for later calls.
    /// </summary>
    public static LogoImage LogoJpeg() => ReportLogo.Value;

    private static LogoImage LoadReportLogo()
    {
        using var stream = typeof(EditionAssets).Assembly.GetManifestResourceStream(ReportLogoResource)
            ?? throw new InvalidOperationException("The edition report logo is missing. Reinstall this DaltaRen edition.");
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        var bytes = buffer.ToArray();
        // Only checks the JPEG start marker FF D8 and a minimum of 4 bytes.
        if (bytes.Length < 4 || bytes[0] != 0xFF || bytes[1] != 0xD8)
            throw new InvalidOperationException("The edition report logo is invalid.");
        // The size is fixed at 512 by 512, not read from the image.
        return new LogoImage { Bytes = bytes, PixelWidth = 512, PixelHeight = 512 };
    }
}

/// <summary>
/// The logo's JPEG bytes together with its pixel dimensions.
/// </summary>
public sealed class LogoImage
{
    public byte[] Bytes { get; init; } = [];
    public int PixelWidth { get; init; }
    public int PixelHeight { get; init; }
}
