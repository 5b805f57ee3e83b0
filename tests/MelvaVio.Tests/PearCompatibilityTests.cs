using System.Diagnostics;
using System.IO;
using System.Linq;
using MelvaVio.YTMusic;
using Xunit;

namespace MelvaVio.Tests
{
    public class PearCompatibilityTests
    {
        // This test assembly carries product version 3.12.1.0, the library another one.
        static readonly string Player = typeof(PearCompatibilityTests).Assembly.Location;
        static readonly string OtherProduct = typeof(PearCompatibility).Assembly.Location;
        /// <summary>
        /// These bytes are written as app.asar and match no known build.
        /// </summary>
        static readonly byte[] UnknownBuild = { 1, 2, 3, 4 };

        [Fact]
        public void StatusOfAnUnknownBuildOfTheHandledVersionIsUnknown()
        {
            // Without this, "unknown" could come from the version check instead of the digest.
            Assert.Equal("3.12.1.0", FileVersionInfo.GetVersionInfo(Player).ProductVersion);
            using (var folder = new TestFolder(Player, UnknownBuild))
                Assert.Equal("unknown", PearCompatibility.Status(folder.Install));
        }

        [Fact]
        public void StatusIsMissingWithoutTheExecutableOrAppAsar()
        {
            // Each folder lacks one of the two files, and either one missing is enough for
            // "missing".
            using (var noExecutable = new TestFolder(null, UnknownBuild))
            using (var noApp = new TestFolder(Player))
            {
                Assert.Equal("missing", PearCompatibility.Status(noExecutable.Install));
                Assert.Equal("missing", PearCompatibility.Status(noApp.Install));
            }
        }

        [Fact]
        public void StatusOfAnotherProductVersionIsUnknown()
        {
            // The bytes are the same as in the first test, so here "unknown" comes from the
            // version check.
            using (var folder = new TestFolder(OtherProduct, UnknownBuild))
                Assert.Equal("unknown", PearCompatibility.Status(folder.Install));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChangeRefusesAnInstallationThatIsNotReadyAndLeavesItAsItWas(bool restore)
        {
            using (var folder = new TestFolder(Player, UnknownBuild))
            {
                // Both directions are refused with the same problem for a build that is not
                // recognised.
                var refused = Assert.Throws<CompatibilityException>(() => PearCompatibility.Change(folder.Install, restore));
                Assert.Equal(CompatibilityProblem.Changed, refused.Problem);
                // A refusal must leave app.asar byte for byte as it was.
                Assert.Equal(UnknownBuild, File.ReadAllBytes(folder.App));
                // No backup or other file may be left beside app.asar.
                Assert.Equal(new[] { "app.asar" }, Directory.GetFiles(Path.GetDirectoryName(folder.App)).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void ABackupThatIsNotTheOriginalBuildIsNoRestoreSource()
        {
            using (var folder = new TestFolder(Player, UnknownBuild))
            {
                // With no backup present, there is no restore source.
                Assert.Null(PearCompatibility.RestoreSource(folder.Install));
                var backup = PearCompatibility.Backup(folder.Install);
                // The test writes the backup itself, so its folder has to exist first.
                Directory.CreateDirectory(Path.GetDirectoryName(backup));
                File.WriteAllBytes(backup, UnknownBuild);
                // A file at the backup path only counts when it holds the original build.
                Assert.Null(PearCompatibility.RestoreSource(folder.Install));
            }
        }

        [Fact]
        public void AnUnknownBuildDoesNotSupportArtistNavigation()
        {
            using (var folder = new TestFolder(Player, UnknownBuild))
                Assert.False(PearCompatibility.SupportsArtistNavigation(folder.Install));
        }
    }
}
