/*
 * Runs one update pass on a thread-pool worker. It first fetches the server's manifest beside the
 * local one and downloads each listed file that is new, changed in hash or missing. It then
 * replaces the local manifest, re-hashes the entries flagged for checking and downloads again any
 * that fail. Every stage is reported through events raised on the context captured by Start.
 * Failures wrapped in UpdaterException become UpdateError followed by UpdateStop. Init must run
 * before Start, since Run reads the game and install path it stores.
 */
namespace GameUpdateService.Updaters.US4Updater
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Fenberia.Data.Enums;
    using Fenberia.Data.Models;
    using Fenberia.Data.Models.Update;
    using Fenberia.Helpers;
    using GameUpdateService.Models;

    /// <summary>
    /// One pass: downloads what the server's manifest has new or changed, repairs the files marked
    /// for hash checking, then completes; or stops at the first failure with UpdateError.
    /// </summary>
    public class US4Updater : IUS4Updater
    {
        private GameInfo _GameInfo;
        private string _InstallPath;
        /// <summary>
        /// Captured by Start and read by Raise on the worker; null means handlers run on the worker
        /// itself.
        /// </summary>
        private SynchronizationContext _Context;

        public event Action UpdateStart;

        public event Action<long> UpdatePrepare;

        public event Action<int, long> UpdateProgress;

        public event Action RecoverCheck;

        public event Action<long> RecoverStart;

        public event Action<int, long> RecoverProgress;

        public event Action RecoverEnd;

        public event Action<UpdateErrorData> UpdateError;

        public event Action<CommonEventArgs> UpdateCommonEvent;

        public event Action UpdateComplete;

        public event Action UpdateStop;

        public void Init(GameInfo gameInfo, string installPath)
        {
            _GameInfo = gameInfo;
            _InstallPath = installPath;
        }

        /// <summary>
        /// Events are raised on the context current here (the UI thread in the program), or on
        /// the worker when there is none.
        /// </summary>
        public void Start()
        {
            // Captured before Task.Run, because the pool thread that runs the pass has no context
            // of its own.
            _Context = SynchronizationContext.Current;
            Task.Run(() => this.Run());
        }

        private void Run()
        {
            try
            {
                this.Raise(() => UpdateStart?.Invoke());

                var mapName = $"FileInfoMap_{_GameInfo.GameId}.dat";
                var mapPath = Path.Combine(_InstallPath, mapName);
                // The fresh manifest goes to a .new file so the old one stays readable for the
                // comparison and is overwritten only after every file download has succeeded.
                var newMapPath = mapPath + ".new";
                // The manifest's own download reports no progress.
                this.Download(mapName, newMapPath, read => { });

                var newMap = new FileInfoMap();
                // Old hashes by file name; it stays empty when there is no local manifest, so
                // every entry then counts as changed.
                var oldHashes = new Dictionary<string, string>();
                // Any read or parse error in either manifest, such as a line with fewer than four
                // fields or a size that is not a number, becomes InvalidFileInfoMap.
                try
                {
                    newMap.ParseInfoMap(newMapPath);
                    if (File.Exists(mapPath))
                    {
                        var oldMap = new FileInfoMap();
                        oldMap.ParseInfoMap(mapPath);
                        foreach (var old in oldMap.GetList())
                        {
                            oldHashes[old.Key] = old.Value.FileHash;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new UpdaterException(NCUpdaterError.InvalidFileInfoMap, $"{mapName}: {ex.Message}");
                }

                var entries = newMap.GetList().Select(x => x.Value).ToList();
                // An entry is downloaded when the old manifest lacks it, its hash differs ignoring
                // case, or the file is absent locally; a file damaged locally under an unchanged
                // hash is left to the repair pass.
                var updates = entries.FindAll(x =>
                    !oldHashes.TryGetValue(x.FileName, out string oldHash)
                    || !string.Equals(oldHash, x.FileHash, StringComparison.OrdinalIgnoreCase)
                    || !File.Exists(this.LocalPath(x)));
                // The sum of the manifest sizes of the chosen files, e.g. 5 + 1 = 6 bytes for two
                // files, is reported before any download starts.
                var updateSize = updates.Sum(x => x.FileSize);
                this.Raise(() => UpdatePrepare?.Invoke(updateSize));
                // Each chunk raises UpdateProgress and then a Progress CommonEventArgs that
                // carries the same percent as a float.
                this.DownloadFiles(updates, (percent, size) => this.Raise(() =>
                {
                    UpdateProgress?.Invoke(percent, size);
                    UpdateCommonEvent?.Invoke(new CommonEventArgs
                    {
                        What = CommonParameterType.Progress,
                        Params = new object[] { (float)percent },
                    });
                }));

                try
                {
                    // Once the copy succeeds the .new file is removed; a failure of either step is
                    // reported as FileWriteFailed.
                    File.Copy(newMapPath, mapPath, true);
                    File.Delete(newMapPath);
                }
                catch (Exception ex)
                {
                    throw new UpdaterException(NCUpdaterError.FileWriteFailed, $"{mapName}: {ex.Message}");
                }

                this.Raise(() => RecoverCheck?.Invoke());
                // Only entries with FileHashCheck 1 are hashed, including files just downloaded;
                // any other value skips the check.
                var broken = entries.FindAll(x => x.FileHashCheck == 1 && !this.IsValid(x));
                if (broken.Count > 0)
                {
                    var brokenSize = broken.Sum(x => x.FileSize);
                    this.Raise(() => RecoverStart?.Invoke(brokenSize));
                    this.DownloadFiles(broken, (percent, size) => this.Raise(() => RecoverProgress?.Invoke(percent, size)));
                    this.Raise(() => RecoverEnd?.Invoke());

                    // After the repair downloads, each repaired file is hashed again, and the
                    // first that still mismatches fails the pass with InvalidFileHash.
                    var stillBroken = broken.Find(x => !this.IsValid(x));
                    if (stillBroken != null)
                    {
                        throw new UpdaterException(NCUpdaterError.InvalidFileHash, $"{stillBroken.FileName}: the hash is not {stillBroken.FileHash} after repair");
                    }
                }

                this.Raise(() => UpdateComplete?.Invoke());
            }
            catch (UpdaterException ex)
            {
                // The enum value becomes the int ErrorCode; the message starts with the file name
                // or path that failed.
                var error = new UpdateErrorData { ErrorCode = (int)ex.Error, DetailErrorMsg = ex.Message };
                this.Raise(() => UpdateError?.Invoke(error));
                // UpdateStop always follows UpdateError, so a listener that waits for either
                // UpdateComplete or UpdateStop is released on failure too.
                this.Raise(() => UpdateStop?.Invoke());
            }
        }

        private string LocalPath(FileInfoMapEntry entry)
        {
            return Path.Combine(_InstallPath, entry.FileName);
        }

        private bool IsValid(FileInfoMapEntry entry)
        {
            return FileHashValidator.ValidateFileHashes(new KeyValuePair<string, string>(this.LocalPath(entry), entry.FileHash));
        }

        /// <summary>
        /// Downloads the entries into the install folder, reporting the percent of their total
        /// size and the bytes so far as they arrive.
        /// </summary>
        private void DownloadFiles(List<FileInfoMapEntry> entries, Action<int, long> progress)
        {
            // The total covers all entries and done is shared across files, so the percent keeps
            // rising over the whole list instead of restarting per file.
            long total = entries.Sum(x => x.FileSize);
            long done = 0;
            foreach (var entry in entries)
            {
                this.Download(entry.FileName, this.LocalPath(entry), read =>
                {
                    done += read;
                    // For example, 5 of 6 bytes gives 5 * 100 / 6 = 83; an empty total reports
                    // 100, and the percent is capped at 100 when more bytes arrive than the
                    // manifest lists.
                    progress(total == 0 ? 100 : (int)Math.Min(100, done * 100 / total), done);
                });
            }
        }

        private void Download(string fileName, string targetPath, Action<int> onRead)
        {
            Stream source;
            try
            {
                // The file name is resolved against UpdateServerAddress, so that address needs a
                // trailing slash to keep its last path segment; any request or response error
                // becomes DownloadFailed.
                source = WebRequest.Create(new Uri(new Uri(_GameInfo.UpdateServerAddress), fileName)).GetResponse().GetResponseStream();
            }
            catch (Exception ex)
            {
                throw new UpdaterException(NCUpdaterError.DownloadFailed, $"{fileName}: {ex.Message}");
            }

            using (source)
            {
                Stream target;
                try
                {
                    // Creates the folders a nested file name needs; File.Create truncates any
                    // existing file at the path.
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    target = File.Create(targetPath);
                }
                catch (Exception ex)
                {
                    throw new UpdaterException(NCUpdaterError.FileWriteFailed, $"{targetPath}: {ex.Message}");
                }

                using (target)
                {
                    try
                    {
                        var buffer = new byte[81920];
                        int read;
                        // Copies in 81920-byte chunks, and onRead gets each chunk's byte count
                        // only after that chunk is written.
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            target.Write(buffer, 0, read);
                            onRead(read);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A read or write failure partway through becomes DownloadFailed, and the
                        // partly written target file is left in place.
                        throw new UpdaterException(NCUpdaterError.DownloadFailed, $"{fileName}: {ex.Message}");
                    }
                }
            }
        }

        private void Raise(Action raise)
        {
            if (_Context == null)
            {
                raise();
            }
            else
            {
                // Send blocks the worker until the handler has run on the context, so handlers see
                // events in order and the pass does not run ahead of them.
                _Context.Send(x => raise(), null);
            }
        }

        /// <summary>
        /// Carries the NCUpdaterError for Run's catch; only this exception type is turned into
        /// UpdateError.
        /// </summary>
        private class UpdaterException : Exception
        {
            public UpdaterException(NCUpdaterError error, string message)
                : base(message)
            {
                this.Error = error;
            }

            public NCUpdaterError Error { get; }
        }
    }
}
