/*
 * Runs a self-update of the launcher. Start loads the launcher's game info from a catalog stream
 * for the configured region and network, waits briefly, and calls UpdateGame. UpdateGame maps the
 * updater's events onto the Progress and SelfUpdateStatus properties that the view binds to, then
 * starts the update. On completion, FinishUpdateAsync checks the hashes of the files flagged in
 * the install's file map, starts the launcher again and shuts the application down. An updater
 * error or a hash mismatch shows an error dialog and shuts down instead. Start sets _Launcher and
 * _UpdateLocation, which every later step reads, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Controls;
using Fenberia.Controls.Helpers;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Update;
using Fenberia.Helpers;
using GameInfoService;
using GameInfoService.ServiceProviders;
using GameUpdateService.Models;
using GameUpdateService.Updaters;
using GameUpdateService.Updaters.US4Updater;
using NCLog;
using SelfUpdater.Helpers;
using SelfUpdater.Models;
using SelfUpdater.Settings;

namespace SelfUpdater.ViewModel
{
    public class SelfUpdaterViewModel : ViewModelBase
    {
        /// <summary>
        /// Pause of 2.5 seconds that Start awaits after loading the launcher info and before
        /// handing over to UpdateGame.
        /// </summary>
        private static readonly TimeSpan WaitLauncherQuit = TimeSpan.FromSeconds(2.5);

        private long _CurrentDownloadSize = 0;
        /// <summary>
        /// Filled from the updater's UpdatePrepare event with the total size to download.
        /// </summary>
        private long _DownloadTotalSize = 0;
        private Launcher _Launcher;
        /// <summary>
        /// Process object created by ExecuteLauncher and disposed when it reports error data.
        /// </summary>
        private Process _LauncherProcess;
        /// <summary>
        /// Full path of the launcher executable. Its parent directory is the folder that gets
        /// updated, and ExecuteLauncher starts this path.
        /// </summary>
        private string _UpdateLocation;
        private IUS4Updater _Updater;
        private int _Progress;
        private SelfUpdateStatus _SelfUpdateStatus;

        /// <summary>
        /// updateLocation is the executable path, not a folder: D:\App\Launcher.exe makes D:\App
        /// the update and install path.
        /// </summary>
        public async void Start(string updateLocation)
        {
            _UpdateLocation = updateLocation;
            var serviceProvider = new GameInfoServiceClient(new US4GameInfoProvider());
            var serviceRegion = ServiceRegions.FindByName(AppArgs.Instance.ServiceRegion);
            var serviceNetwork = AppArgs.Instance.ServiceNetwork;
            // The catalog is picked by the region's name and the lowercased network name.
            var xmlData = LauncherCatalogLoader.GetStream(serviceRegion.Name, serviceNetwork.ToString().ToLower());
            var gameInfo = await serviceProvider.ServiceProvider.GetLauncherAsync(XmlHelper.GetXmlFromStream(xmlData), serviceRegion);
            // A result that is not a Launcher becomes null here, so the run ends with an alert and
            // a shutdown.
            _Launcher = gameInfo as Launcher;

            if (_Launcher == null)
            {
                await DialogHelper.OpenAlertDialogAsync(DynamicResource.Instance.NCUpdater10);
                Application.Current.Shutdown();
                return;
            }

            Logger.Instance.Debug($@"Start SelfUpdate gameId : {_Launcher.GameId}, serviceRegion : {_Launcher.ServiceRegion.Name}, updateServer : {_Launcher.UpdateServerAddress}, updateLocation : {updateLocation}");
            await Task.Delay(WaitLauncherQuit);
            UpdateGame(_Launcher, Path.GetDirectoryName(_UpdateLocation));
        }

        public void UpdateGame(GameInfo launcher, string updatePath)
        {
            // ValidateFileHashes reads this InstallPath after the update to find the file map.
            _Launcher.InstallPath = updatePath;
            // Captures the current dispatcher for MVVM Light before the updater starts raising
            // events.
            DispatcherHelper.Initialize();

            _Updater = new US4Updater();
            _Updater.Init(launcher, updatePath);

            // Every handler is attached after Init and before Start, so no event raised once the
            // update runs is missed.
            _Updater.UpdateStart += delegate
            {
                SelfUpdateStatus = SelfUpdateStatus.Prepare;
            };

            _Updater.UpdatePrepare += delegate (long totalDownloadSize)
            {
                _DownloadTotalSize = totalDownloadSize;
            };


            _Updater.UpdateProgress += delegate (int progress, long downloadSize)
            {
                // After a recovery has begun, update progress leaves the Recover status in place
                // instead of switching back to Update.
                if (SelfUpdateStatus != SelfUpdateStatus.Recover)
                    SelfUpdateStatus = SelfUpdateStatus.Update;
                Progress = progress;
            };

            _Updater.RecoverCheck += () =>
            {
                SelfUpdateStatus = SelfUpdateStatus.Recover;
            };

            _Updater.RecoverStart += (totalDownloadSize) =>
            {
                SelfUpdateStatus = SelfUpdateStatus.Recover;
            };

            _Updater.RecoverProgress += (progress, size) =>
            {
                Progress = progress;
            };

            _Updater.RecoverEnd += () =>
            {

            };

            // The numeric error code selects a resource string and an NCUpdaterError value. For
            // example, code 5 looks up "NCUpdater5".
            _Updater.UpdateError += delegate (UpdateErrorData updateErrorData)
            {
                var id = updateErrorData.ErrorCode;
                var errMsg = updateErrorData.DetailErrorMsg;
                string errorCode = $@"NCUpdater{id}";
                string message = DynamicResource.Instance[errorCode];
                AppInsights.TrackEvent($@"Error: {errorCode}");

                var para = new CommonData()
                {
                    Id = ((NCUpdaterError)id).ToString(),
                    Name = message,
                    StringValue = errMsg,
                    IsChecked = false,
                    Locale = AppArgs.Instance.Locale,
                    ServiceNetwork = AppArgs.Instance.ServiceNetwork,
                    ServiceRegion = AppArgs.Instance.ServiceRegion,
                    Uri = !string.IsNullOrEmpty(_Launcher.HelpUri) ? new Uri(_Launcher.HelpUri) : null,
                };

                // ErrorPopupOpened lets only the first error open a dialog; later errors return
                // without showing anything. Invoke returns once the lambda reaches its first
                // await, before the dialog closes.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    if (App.ErrorPopupOpened)
                        return;

                    App.ErrorPopupOpened = true;

                    NCLog.Logger.Instance.Debug("DialogHelper.ShowUpdaterErrorAsync");
                    await DialogHelper.ShowUpdaterErrorAsync((NCUpdaterError)id, errMsg, parameter: para);
                    Application.Current.Shutdown();
                });
            };

            _Updater.UpdateCommonEvent += delegate (CommonEventArgs common)
            {
                switch (common.What)
                {
                    case CommonParameterType.Progress:
                        // Params must be an object array whose first item is a boxed float. The
                        // cast truncates it, so 42.7f becomes 42.
                        Progress = (int)((float)((object[])common.Params)[0]);
                        break;
                }
            };
            _Updater.UpdateComplete += () =>
            {
                SelfUpdateStatus = SelfUpdateStatus.Update;
                // Restarts the launcher and shuts down; a launcher that fails to start is reported
                // in an alert first.
                FinishUpdateAsync();
            };

            _Updater.UpdateStop += () =>
            {
            };

            _Updater.Start();
        }

        /// <summary>
        /// Shutdown is reached on every path once the awaited checks and the alert finish.
        /// </summary>
        private async void FinishUpdateAsync()
        {
            Logger.Instance.Debug("Finish SelfUpdater");
            AppInsights.TrackPageView("Update Finish");

            // A file that fails its hash check has already shown its error; the launcher is not
            // started then.
            if (await ValidateFileHashes() && !ExecuteLauncher())
                await DialogHelper.OpenAlertDialogAsync(DynamicResource.Instance["ExecuteLauncherFailed"]);
            Application.Current.Shutdown();
        }


        /// <summary>
        /// Starts the launcher again with the arguments this updater received. Returns false when
        /// the start throws; the exception is logged.
        /// </summary>
        private bool ExecuteLauncher()
        {
            try
            {
                var commandArgs = AppArgs.Instance.CommandArgs;
                ProcessStartInfo startInfo = new ProcessStartInfo(_UpdateLocation, commandArgs);

                _LauncherProcess = new Process()
                {
                    StartInfo = startInfo,
                };
                _LauncherProcess.ErrorDataReceived += LauncherProcess_ErrorDataReceived;

                Logger.Instance.Debug($@"ExecuteLauncher : {_UpdateLocation}, Arguments : {commandArgs}");
                _LauncherProcess.Start();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when every flagged file matches its recorded hash. It returns false
        /// without a dialog when the install path is empty or the map file is absent.
        /// </summary>
        private async Task<bool> ValidateFileHashes()
        {
            if (string.IsNullOrEmpty(_Launcher.InstallPath))
                return false;

            Dictionary<string, string> dicFileHashes = new Dictionary<string, string>();
            // The map file name carries the game id; GameId 12 gives FileInfoMap_12.dat.
            var filePath = Path.Combine(_Launcher.InstallPath, $@"FileInfoMap_{_Launcher.GameId}.dat");
            if (!File.Exists(filePath))
                return false;

            var manifest = new FileInfoMap();
            manifest.ParseInfoMap(filePath);
            // Only entries whose FileHashCheck equals 1 are verified.
            var fileInfoList = manifest.GetList().FindAll(x => x.Value.FileHashCheck == 1);
            foreach (var fileInfoPair in fileInfoList)
            {
                var fileFullPath = _Launcher.InstallPath + @"\" + fileInfoPair.Value.FileName;
                // Keys are full paths, so a file listed twice is checked once, against its first
                // recorded hash.
                if (!dicFileHashes.ContainsKey(fileFullPath))
                {
                    dicFileHashes.Add(fileFullPath, fileInfoPair.Value.FileHash);

                }
            }

            foreach (var kv in dicFileHashes)
            {
                // Checking stops at the first mismatch; the remaining files are not examined.
                if (!FileHashValidator.ValidateFileHashes(kv))
                {
                    var error = NCLauncherError.InvalidHash;
                    // The launcher error's number builds the resource key, and the same number,
                    // cast to NCUpdaterError, is used for the dialog and the Id.
                    string errorCode = $@"NCLauncher{(int)error}";
                    string message = DynamicResource.Instance[errorCode];
                    AppInsights.TrackEvent($@"Error: {errorCode} Invaild file hash value : {kv.Key}");

                    var para = new CommonData()
                    {
                        Id = ((NCUpdaterError)error).ToString(),
                        Name = message,
                        StringValue = "",
                        IsChecked = false,
                        Locale = AppArgs.Instance.Locale,
                        ServiceNetwork = AppArgs.Instance.ServiceNetwork,
                        ServiceRegion = AppArgs.Instance.ServiceRegion,
                    };
                    await DialogHelper.ShowUpdaterErrorAsync((NCUpdaterError)error, "", parameter : para);
                    Application.Current.Shutdown();
                    return false;
                }
            }
            return true;
        }

        private void LauncherProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // The null-conditional covers the case where no launcher process was ever created.
            _LauncherProcess?.Dispose();
        }

        public int Progress
        {
            get
            {
                return _Progress;
            }

            set
            {
                _Progress = value;
                // Raises a change notification on every assignment, even when the value is
                // unchanged.
                RaisePropertyChanged(() => Progress);
            }
        }

        public SelfUpdateStatus SelfUpdateStatus
        {
            get
            {
                return _SelfUpdateStatus;
            }

            set
            {
                // Set raises PropertyChanged only when the new status differs from the current
                // one.
                Set(() => SelfUpdateStatus, ref _SelfUpdateStatus, value);
            }
        }
    }
}
