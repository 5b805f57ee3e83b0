using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;

namespace MelvaVio.YTMusic {
    sealed class CompatibilityException : IOException {
        internal readonly CompatibilityProblem Problem;
        internal CompatibilityException(CompatibilityProblem problem) { Problem = problem; }
    }

    static class PearCompatibility {
        /// <summary>
        /// Digest yields uppercase hex without dashes, so these constants are compared by plain
        /// string equality.
        /// </summary>
        const string Original = "8EA7DF7CE960B8AA0964C551FF26EE652F38276ED868B5C612114403061FA6C5";
        const string PreviousPatch = "2BE5467F6A7793FFA9EE6D2596CC23E03BE48EE794F9662E44AC1BC4761CB4A9";
        const string VolumePatch = "2852910FFCB3188397AD53CFA05490649F0E4C2426C76318C8F2D7485B6DC494";
        const string ArtistPatch = "322CC762D9CC1D2E2E9D59F4D64113C7A592B8676453565062FC6B9D3CCEF655";
        const string ClickMutePatch = "4B574A7B8AE066DC7DF05619E36A98C52419D7D1096DC4CB0DFE7309F1B5321F";
        const string Patched = "EE7D689C4B82384B4B66479A70AA941498B2223BBE6D898D23EB03415828BA33";

        /// <summary>
        /// BitConverter gives pairs such as "0A-FF", and removing the dashes leaves "0AFF", 64
        /// characters for a SHA-256 hash.
        /// </summary>
        static string Digest(string path) {
            using (var file = File.OpenRead(path))
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(file)).Replace("-", "");
        }

        /// <summary>
        /// Returns missing, unknown, or ready for the Original digest. For a recognized patched
        /// digest it returns compatible when no restorable backup exists, otherwise applied for
        /// Patched and previous for the others.
        /// </summary>
        internal static string Status(string folder) {
            var executable = Path.Combine(folder, "YouTube Music.exe");
            var app = Path.Combine(folder, "resources", "app.asar");
            if (!File.Exists(executable) || !File.Exists(app))
                return "missing";
            if (FileVersionInfo.GetVersionInfo(executable).ProductVersion != "3.12.1.0")
                return "unknown";
            var current = Digest(app);
            if (current == Original)
                return "ready";
            if (current != Patched && current != PreviousPatch && current != VolumePatch &&
                current != ArtistPatch && current != ClickMutePatch)
                return "unknown";
            return RestoreSource(folder) == null ? "compatible" :
                (current == Patched ? "applied" : "previous");
        }

        /// <summary>
        /// Reads only the digest, not the executable's version, and accepts three of the five
        /// patched digests.
        /// </summary>
        internal static bool SupportsArtistNavigation(string folder) {
            var app = Path.Combine(folder, "resources", "app.asar");
            if (!File.Exists(app))
                return false;
            var current = Digest(app);
            return current == Patched || current == ClickMutePatch || current == ArtistPatch;
        }

        /// <summary>
        /// Sibling of the install folder: C:\Apps\youtube-music maps to
        /// C:\Apps\Pear-Backup\3.12.1\app.asar.
        /// </summary>
        internal static string Backup(string folder) {
            return Path.Combine(
                Directory.GetParent(folder).FullName,
                "Pear-Backup", "3.12.1", "app.asar");
        }

        /// <summary>
        /// A backup counts only if it hashes to Original; null means nothing can be restored.
        /// </summary>
        internal static string RestoreSource(string folder) {
            var appBackup = Backup(folder);
            if (File.Exists(appBackup) && Digest(appBackup) == Original)
                return appBackup;
            var oldBackup = Path.Combine(
                Directory.GetParent(folder).FullName,
                "Pear-SG-Backup", "3.12.1", "app.asar");
            return File.Exists(oldBackup) && Digest(oldBackup) == Original ? oldBackup : null;
        }

        internal static void Change(string folder, bool restore) {
            var app = Path.Combine(folder, "resources", "app.asar");
            var backup = Backup(folder);
            var staged = app + "." + Guid.NewGuid().ToString("N") + ".tmp";
            var processes = Process.GetProcessesByName("YouTube Music");
            foreach (var process in processes)
                process.Dispose();
            if (processes.Length > 0)
                throw new CompatibilityException(CompatibilityProblem.Running);
            // WaitOne(0) fails at once with Busy if another holder has the mutex. An abandoned
            // mutex still grants ownership, so that exception is ignored.
            using (var mutex = new Mutex(false, "Local\\SGPearCompatibility3121")) {
                try { if (!mutex.WaitOne(0)) throw new CompatibilityException(CompatibilityProblem.Busy); }
                catch (AbandonedMutexException) { }
                try {
                // Status is re-read under the mutex, so a change since the caller checked becomes
                // Changed. Restore needs applied or previous, which also guarantees RestoreSource
                // is not null.
                var status = Status(folder);
                if (restore ? (status != "applied" && status != "previous") : status != "ready")
                    throw new CompatibilityException(CompatibilityProblem.Changed);
                if (restore)
                    File.Copy(RestoreSource(folder), staged);
                else {
                    // Delta records are two little-endian Int32s, offset and length. Offset -1
                    // copies the next length bytes of the delta itself; any other offset copies
                    // length bytes of app.asar starting there, e.g. (4096, 10) copies bytes 4096
                    // to 4105.
                    using (var original = File.OpenRead(app))
                    using (var patch = new BinaryReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Pear.3121.delta")))
                    using (var output = new FileStream(staged, FileMode.CreateNew, FileAccess.Write)) {
                        var buffer = new byte[65536];
                        while (patch.BaseStream.Position < patch.BaseStream.Length) {
                            int offset = patch.ReadInt32();
                            int length = patch.ReadInt32();
                            var input = offset == -1 ? patch.BaseStream : original;
                            if (offset != -1) original.Position = offset;
                            // A zero, negative or overlong length rejects the delta before
                            // anything is written for that record.
                            if (length < 1 || length > input.Length - input.Position) throw new InvalidDataException();
                            while (length > 0) {
                                int read = input.Read(buffer, 0, Math.Min(length, buffer.Length));
                                if (read == 0) throw new EndOfStreamException();
                                output.Write(buffer, 0, read);
                                length -= read;
                            }
                        }
                    }
                }
                // A wrong result digest aborts before app.asar is touched.
                if (Digest(staged) != (restore ? Original : Patched))
                    throw new InvalidDataException();
                if (restore)
                    File.Replace(staged, app, null);
                else {
                    Directory.CreateDirectory(Path.GetDirectoryName(backup));
                    // An existing backup must still hash to Original and is kept, never
                    // overwritten. Only when none exists does File.Replace move the current file
                    // there.
                    if (File.Exists(backup) && Digest(backup) != Original)
                        throw new CompatibilityException(CompatibilityProblem.Backup);
                    File.Replace(staged, app, File.Exists(backup) ? null : backup);
                }
                } finally {
                    // File.Replace consumes the staged file, so it remains here only after a
                    // failure.
                    mutex.ReleaseMutex();
                    if (File.Exists(staged))
                        File.Delete(staged);
                }
            }
        }
    }
}
