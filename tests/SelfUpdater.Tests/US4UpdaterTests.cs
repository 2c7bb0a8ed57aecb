/*
 * Runs US4Updater between two temporary folders, a server folder reached through a file URI and an
 * install folder, both deleted after each test. Serve writes the server files and their manifest.
 * Run wires every event into a list of strings and waits up to 30 seconds for UpdateComplete or
 * UpdateStop. The tests then compare the files and the exact event order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using GameUpdateService.Updaters.US4Updater;
using Xunit;

namespace SelfUpdater.Tests
{
    public class US4UpdaterTests : IDisposable
    {
        private readonly string _Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _Server;
        private readonly string _Install;
        private readonly List<string> _Events = new List<string>();

        public US4UpdaterTests()
        {
            _Server = Directory.CreateDirectory(Path.Combine(_Root, "server")).FullName;
            _Install = Directory.CreateDirectory(Path.Combine(_Root, "install")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(_Root, true);
        }

        [Fact]
        public void OutOfDateInstallIsBroughtUpToDate()
        {
            // a.txt has an old hash in the local manifest and b.txt is missing locally, so both
            // are downloaded: 5 + 1 = 6 bytes, and after a.txt the percent is 5 * 100 / 6 = 83.
            var manifest = this.Serve(("a.txt", "new a", 0), ("b.txt", "b", 1));
            File.WriteAllText(Path.Combine(_Install, "a.txt"), "old a");
            File.WriteAllText(Path.Combine(_Install, "FileInfoMap_Launcher.dat"), $"a.txt\t5\t{Md5("old a")}\t0\n");

            this.Run();

            Assert.Equal("new a", File.ReadAllText(Path.Combine(_Install, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(_Install, "b.txt")));
            Assert.Equal(manifest, File.ReadAllText(Path.Combine(_Install, "FileInfoMap_Launcher.dat")));
            // b.txt is flagged for checking but is valid after its download, so no Recover events
            // follow RecoverCheck.
            Assert.Equal(new[] { "UpdateStart", "UpdatePrepare 6", "UpdateProgress 83 5", "Progress 83", "UpdateProgress 100 6", "Progress 100", "RecoverCheck", "UpdateComplete" }, _Events);
        }

        [Fact]
        public void CorruptedFileIsRepaired()
        {
            var manifest = this.Serve(("a.txt", "a", 1), ("b.txt", "b", 0));
            // With the local manifest equal to the server's and both files present, nothing is
            // downloaded (UpdatePrepare 0). a.txt is flagged and corrupt, so the repair fetches
            // its 1 byte.
            File.WriteAllText(Path.Combine(_Install, "FileInfoMap_Launcher.dat"), manifest);
            File.WriteAllText(Path.Combine(_Install, "a.txt"), "broken");
            File.WriteAllText(Path.Combine(_Install, "b.txt"), "b");

            this.Run();

            Assert.Equal("a", File.ReadAllText(Path.Combine(_Install, "a.txt")));
            Assert.Equal(new[] { "UpdateStart", "UpdatePrepare 0", "RecoverCheck", "RecoverStart 1", "RecoverProgress 100 1", "RecoverEnd", "UpdateComplete" }, _Events);
        }

        [Theory]
        [InlineData(NCUpdaterError.DownloadFailed, "b.txt")]
        [InlineData(NCUpdaterError.InvalidFileInfoMap, "FileInfoMap_Launcher.dat")]
        [InlineData(NCUpdaterError.InvalidFileHash, "a.txt")]
        public void FailureStopsWithItsError(NCUpdaterError error, string fileName)
        {
            this.Serve(("a.txt", "a", 1), ("b.txt", "b", 0));
            var path = Path.Combine(_Server, fileName);
            // DownloadFailed removes a served file. The other cases overwrite a file with one
            // tab-free line, which is too short as a manifest line and does not match a.txt's
            // listed hash, so even the repaired copy fails.
            if (error == NCUpdaterError.DownloadFailed)
                File.Delete(path);
            else
                File.WriteAllText(path, "not what the manifest says\n");

            this.Run();

            // The detail message starts with the failing file name, and UpdateError is the
            // next-to-last event, just before UpdateStop.
            Assert.StartsWith($"UpdateError {(int)error} {fileName}", _Events[_Events.Count - 2]);
            Assert.Equal("UpdateStop", _Events.Last());
            Assert.DoesNotContain("UpdateComplete", _Events);
        }

        private string Serve(params (string Name, string Text, int Check)[] files)
        {
            var manifest = new StringBuilder();
            foreach (var file in files)
            {
                File.WriteAllText(Path.Combine(_Server, file.Name), file.Text);
                // The size is the string length, which equals the UTF-8 byte count only for ASCII
                // text like these names and contents.
                manifest.Append($"{file.Name}\t{file.Text.Length}\t{Md5(file.Text)}\t{file.Check}\n");
            }

            File.WriteAllText(Path.Combine(_Server, "FileInfoMap_Launcher.dat"), manifest.ToString());
            return manifest.ToString();
        }

        private void Run()
        {
            // Set by UpdateComplete or UpdateStop, since Start returns before the pass ends.
            var done = new ManualResetEventSlim();
            var updater = new US4Updater();
            // The trailing slash keeps the server folder as the base when the updater resolves
            // file names against it.
            updater.Init(new Launcher { GameId = "Launcher", UpdateServerAddress = new Uri(_Server + "/").AbsoluteUri }, _Install);
            updater.UpdateStart += () => _Events.Add("UpdateStart");
            updater.UpdatePrepare += size => _Events.Add($"UpdatePrepare {size}");
            updater.UpdateProgress += (percent, size) => _Events.Add($"UpdateProgress {percent} {size}");
            updater.UpdateCommonEvent += common => _Events.Add($"{common.What} {(float)((object[])common.Params)[0]}");
            updater.RecoverCheck += () => _Events.Add("RecoverCheck");
            updater.RecoverStart += size => _Events.Add($"RecoverStart {size}");
            updater.RecoverProgress += (percent, size) => _Events.Add($"RecoverProgress {percent} {size}");
            updater.RecoverEnd += () => _Events.Add("RecoverEnd");
            updater.UpdateError += data => _Events.Add($"UpdateError {data.ErrorCode} {data.DetailErrorMsg}");
            updater.UpdateComplete += () => { _Events.Add("UpdateComplete"); done.Set(); };
            updater.UpdateStop += () => { _Events.Add("UpdateStop"); done.Set(); };
            updater.Start();
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
        }

        private static string Md5(string text)
        {
            // Lowercase hex; the updater compares it ignoring case against the uppercase hex it
            // computes.
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }
    }
}
