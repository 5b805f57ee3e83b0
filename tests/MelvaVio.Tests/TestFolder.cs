using System;
using System.IO;

namespace MelvaVio.Tests
{
    /// <summary>
    /// A player installation laid out in a temporary folder: root/youtube-music, with the
    /// executable copied from a given assembly and resources/app.asar holding the given bytes.
    /// </summary>
    sealed class TestFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "MelvaVio.Tests." + Guid.NewGuid().ToString("N"));
        public string Install => Path.Combine(Root, "youtube-music");
        public string App => Path.Combine(Install, "resources", "app.asar");

        public TestFolder(string executableFrom = null, byte[] app = null, string executableName = "YouTube Music.exe")
        {
            Directory.CreateDirectory(Path.Combine(Install, "resources"));
            if (executableFrom != null) File.Copy(executableFrom, Path.Combine(Install, executableName));
            if (app != null) File.WriteAllBytes(App, app);
        }

        public void Dispose() { Directory.Delete(Root, true); }
    }
}
