using System.Linq;
using MelvaVio.YTMusic;
using Xunit;

namespace MelvaVio.Tests
{
    public class SettingsModelTests
    {
        /// <summary>
        /// The unknown code "xx" falls back to English.
        /// </summary>
        [Theory]
        [InlineData("xx", "en", "Playback resumed.")]
        [InlineData("ES", "es", "Reproducción reanudada.")]
        [InlineData("pt", "pt", "Reprodução retomada.")]
        [InlineData("PT", "en", "Playback resumed.")]
        public void DefaultsPickTheirLanguageFromTheCode(string code, string language, string resumed)
        {
            var defaults = YTMusicSettingsModel.Defaults(code);
            Assert.Equal(language, defaults.Language);
            Assert.Equal(resumed, defaults.Messages["Playing"]);
        }

        [Fact]
        public void EveryLanguageHasADefaultForEachResponse()
        {
            // Each response card looks up its key in all three languages' defaults when it is built.
            var english = YTMusicSettingsModel.Defaults("en").Messages.Keys;
            // Keys are sorted before comparing because dictionary order is not part of the check.
            foreach (var code in new[] { "es", "pt" })
                Assert.Equal(english.OrderBy(k => k), YTMusicSettingsModel.Defaults(code).Messages.Keys.OrderBy(k => k));
        }

        [Fact]
        public void ACloneEditsItsOwnDictionaries()
        {
            var source = YTMusicSettingsModel.Defaults("en");
            // The clone must not share Messages, SongNames or SongDetails with its source, or
            // these edits would show in the defaults.
            var clone = source.Clone();
            clone.Messages["Playing"] = "edited";
            clone.SongNames["id"] = "name";
            clone.SongDetails["id"] = new MusicSearchItem();
            Assert.Equal("Playback resumed.", source.Messages["Playing"]);
            // Defaults start with no song names or details.
            Assert.Empty(source.SongNames);
            Assert.Empty(source.SongDetails);
        }

        [Fact]
        public void TheResourcesTheWindowsOpenFromAreEmbedded()
        {
            var assembly = typeof(YTMusicSettingsModel).Assembly;
            foreach (var name in new[] { "SG.Grab.cur", "SG.Grabbing.cur", "YTMusic.Dock.Preview.png", "MelvaVio.Brand.RalnoTra.png",
                "YTMusic.Dock.index.html", "YTMusic.Dock.app.js", "YTMusic.Dock.styles.css" })
                using (var stream = assembly.GetManifestResourceStream(name))
                    Assert.True(stream != null && stream.Length > 0, name);
        }
    }
}
