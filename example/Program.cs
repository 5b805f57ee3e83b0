using System;
using System.Collections.Generic;
using System.Net;
using MelvaVio.YTMusic;

namespace MelvaVio.Example
{
    /// <summary>
    /// Does the host's part and no more: keeps the settings, answers the window's handlers and
    /// opens it. WPF runs only on Windows.
    /// </summary>
    internal static class Program
    {
        static YTMusicSettingsModel saved;
        static string connectedAddress;

        [STAThread]
        static void Main()
        {
            saved = YTMusicSettingsModel.Defaults();
            saved.ChangeBlock = ChangeBlock;
            YTMusicSettingsWindow.Show(saved, Save, Connect, ResetConnection);
        }

        static SettingsOperationResult Save(YTMusicSettingsModel settings)
        {
            saved = settings;
            return SettingsOperationResult.Ok("Saved", settings);
        }

        /// <summary>
        /// Any HTTP answer, an error status included, shows that Pear Desktop's API server listens
        /// at the address; the address is kept until the connection is reset.
        /// </summary>
        static SettingsOperationResult Connect(YTMusicSettingsModel settings)
        {
            try
            {
                var request = WebRequest.Create(settings.PearApiAddress);
                request.Timeout = 3000;
                request.GetResponse().Dispose();
            }
            catch (WebException error) when (error.Response != null) { error.Response.Dispose(); }
            catch (Exception error) { return SettingsOperationResult.Fail("Pear Desktop is unavailable: " + error.Message); }
            connectedAddress = settings.PearApiAddress;
            settings.IsConnected = true;
            settings.ConnectionStatus = "Connected to Pear Desktop";
            return SettingsOperationResult.Ok(settings.ConnectionStatus, settings);
        }

        static SettingsOperationResult ResetConnection()
        {
            if (connectedAddress == null) return SettingsOperationResult.Fail("Pear Desktop authorization is not configured");
            connectedAddress = null;
            return SettingsOperationResult.Ok("Pear Desktop authorization removed", null);
        }

        /// <summary>
        /// Adds or removes one id in the kept settings' newline-separated lists; a song's label is
        /// kept beside it while it is blocked.
        /// </summary>
        static void ChangeBlock(bool artists, bool block, string key, string label)
        {
            var list = new List<string>(((artists ? saved.BlockedArtists : saved.BlockedVideos) ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            list.Remove(key);
            if (block) list.Add(key);
            var text = string.Join(Environment.NewLine, list);
            if (artists) { saved.BlockedArtists = text; return; }
            saved.BlockedVideos = text;
            if (block) saved.SongNames[key] = label; else saved.SongNames.Remove(key);
        }
    }
}
