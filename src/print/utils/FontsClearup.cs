using System;
using System.IO;
using Microsoft.Win32;

namespace ValriRa.print.utils
{
    /// <summary>
    /// Removes the current user's font registrations whose font file no longer exists. WPF reads
    /// the registered fonts when it lays out a FlowDocument, and an entry left behind by a deleted
    /// font can make that throw. Does nothing off Windows.
    /// </summary>
    public static class FontsClearup
    {
        private const string FontsKey = @"Software\Microsoft\Windows NT\CurrentVersion\Fonts";

        public static void FixRegistryFonts()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(FontsKey, true))
                {
                    if (key == null) return;
                    var fontsDir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                    foreach (var name in key.GetValueNames())
                    {
                        var file = key.GetValue(name) as string;
                        if (string.IsNullOrWhiteSpace(file)) continue;
                        // Per-user entries hold a full path; bare file names live in the Windows font folder.
                        var path = Path.IsPathRooted(file) ? file : Path.Combine(fontsDir, file);
                        if (!File.Exists(path)) key.DeleteValue(name, false);
                    }
                }
            }
            catch (Exception)
            {
                // A key that cannot be read or written is left as it is; printing goes on.
            }
        }
    }
}
