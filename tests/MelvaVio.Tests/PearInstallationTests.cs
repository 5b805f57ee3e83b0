using System;
using System.IO;
using MelvaVio.YTMusic;
using Microsoft.Win32;
using Xunit;

namespace MelvaVio.Tests
{
    /// <summary>
    /// Each test starts with no saved folder and puts back whatever value was saved before it, so
    /// no registry value is left behind.
    /// </summary>
    public class PearInstallationTests : IDisposable
    {
        const string Preferences = @"Software\MimeRa\YTMusicDock";
        static readonly string Player = typeof(PearInstallationTests).Assembly.Location;
        readonly object previous;

        public PearInstallationTests()
        {
            // This is null when either the key or the value is absent, and then Dispose writes
            // nothing back.
            using (var key = Registry.CurrentUser.OpenSubKey(Preferences)) previous = key?.GetValue("PearFolder");
            Forget();
        }

        public void Dispose()
        {
            Forget();
            // Forget has already removed the test's value, so this restores the earlier one or
            // leaves none.
            if (previous != null) using (var key = Registry.CurrentUser.CreateSubKey(Preferences)) key.SetValue("PearFolder", previous);
        }

        static void Forget()
        {
            // The key is opened writable. An absent key or value is not an error.
            using (var key = Registry.CurrentUser.OpenSubKey(Preferences, true)) key?.DeleteValue("PearFolder", false);
        }

        static string Default => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "youtube-music");

        [Fact]
        public void ASelectedInstallationIsRememberedAndReturned()
        {
            // One byte is enough for app.asar, since Select is not shown to need a known build.
            using (var folder = new TestFolder(Player, new byte[1]))
            {
                // Select takes the executable path, but Folder returns the folder that contains
                // it.
                PearInstallation.Select(Path.Combine(folder.Install, "YouTube Music.exe"));
                Assert.Equal(folder.Install, PearInstallation.Folder());
            }
        }

        [Fact]
        public void WithNothingSavedTheFolderIsTheDefault()
        {
            Assert.Equal(Default, PearInstallation.Folder());
        }

        [Fact]
        public void AWronglyNamedExecutableOrAFolderWithoutAppAsarIsRefusedAndChangesNothing()
        {
            using (var misnamed = new TestFolder(Player, new byte[1], "Pear Desktop.exe"))
            using (var noApp = new TestFolder(Player))
            {
                Assert.Throws<InvalidDataException>(() => PearInstallation.Select(Path.Combine(misnamed.Install, "Pear Desktop.exe")));
                Assert.Throws<InvalidDataException>(() => PearInstallation.Select(Path.Combine(noApp.Install, "YouTube Music.exe")));
                // After both refusals nothing is saved, so Folder still falls back to the default.
                Assert.Equal(Default, PearInstallation.Folder());
            }
        }
    }
}
