using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace AudioEngine.Audio;

/// <summary>
/// Finds the logo that a packaged (MSIX) app declares in the AppxManifest.xml of its installation
/// directory.
/// </summary>
public class MsixIconService
{
    /// <summary>
    /// Null when the directory has no readable manifest or the declared logo has no file.
    /// </summary>
    public MsixIcon? TryExtractIcon(string installationDir)
    {
        try
        {
            var manifestPath = Path.Combine(installationDir, "AppxManifest.xml");
            if (!File.Exists(manifestPath)) return null;

            // Element names are matched without their namespace, which differs between manifest
            // versions. The app's small tile logo comes first, then the package logo.
            var manifest = XDocument.Load(manifestPath);
            var logo = manifest.Descendants()
                .Where(e => e.Name.LocalName == "VisualElements")
                .Select(e => (string?)e.Attribute("Square44x44Logo"))
                .FirstOrDefault(l => !string.IsNullOrEmpty(l))
                ?? manifest.Descendants().FirstOrDefault(e => e.Name.LocalName == "Logo")?.Value;
            if (string.IsNullOrEmpty(logo)) return null;

            var logoPath = FindLogoFile(Path.Combine(installationDir, logo.Replace('\\', Path.DirectorySeparatorChar)));
            return logoPath is null ? null : new MsixIcon(logoPath);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The manifest names the logo without a qualifier (Assets\Logo.png), while packages often ship
    /// only qualified files (Assets\Logo.scale-100.png, Assets\Logo.targetsize-24.png). The exact
    /// file wins, then the first qualified one by name.
    /// </summary>
    private static string? FindLogoFile(string logoPath)
    {
        if (File.Exists(logoPath)) return logoPath;

        var directory = Path.GetDirectoryName(logoPath);
        if (directory is null || !Directory.Exists(directory)) return null;

        var pattern = Path.GetFileNameWithoutExtension(logoPath) + ".*" + Path.GetExtension(logoPath);
        return Directory.GetFiles(directory, pattern)
            .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
            .FirstOrDefault();
    }
}

/// <summary>
/// A logo file found by MsixIconService.
/// </summary>
public class MsixIcon
{
    public MsixIcon(string path)
    {
        Path = path;
    }

    public string Path { get; }

    /// <summary>
    /// Decoded at 20 pixels wide, the size of the other session icons, and frozen so that it can
    /// be shown on the UI thread after loading on a pool thread.
    /// </summary>
    public BitmapSource LoadBitmap()
    {
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.UriSource = new Uri(Path);
        bitmap.DecodePixelWidth = 20;
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }
}
