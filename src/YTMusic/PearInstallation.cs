/*
 * Remembers a chosen installation folder in the current user's registry and reads it back. It
 * falls back to %LOCALAPPDATA%\Programs\youtube-music when the stored value is missing, blank or
 * not rooted.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace MelvaVio.YTMusic {
    public static class PearInstallation {
        const string Preferences = @"Software\MimeRa\YTMusicDock";

        public static string Folder() {
            using (RegistryKey current = Registry.CurrentUser.OpenSubKey(Preferences)) {
                string selected = current == null ? null : current.GetValue("PearFolder") as string;
                if (!string.IsNullOrWhiteSpace(selected) && Path.IsPathRooted(selected))
                    return selected;
            }
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs", "youtube-music");
        }

        internal static void Select(string executable) {
            var folder = Path.GetDirectoryName(Path.GetFullPath(executable));
            // Accepts only an existing YouTube Music.exe (any case) next to resources\app.asar, in
            // a folder with a parent; the folder, not the executable, is stored.
            if (!string.Equals(Path.GetFileName(executable), "YouTube Music.exe", StringComparison.OrdinalIgnoreCase) ||
                !File.Exists(executable) ||
                !File.Exists(Path.Combine(folder, "resources", "app.asar")) ||
                Directory.GetParent(folder) == null)
                throw new InvalidDataException();

            using (var key = Registry.CurrentUser.CreateSubKey(Preferences))
                key.SetValue("PearFolder", folder);
        }
    }
}
