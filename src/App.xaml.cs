/*
 * Starts the updater process. On startup it parses the command-line arguments and picks a
 * telemetry key from the parsed region and network. It then sets up telemetry, image and locale
 * resources and registers the dialog and control types in a SimpleIoc container. Finally it
 * resolves the main dialog, starts its view model on the update path and shows it. Unhandled
 * dispatcher exceptions and normal exit are both logged and flushed to telemetry. AppArgs.Instance
 * must be parsed before any of its region, network, locale or path values are read.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Helpers;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using NCLog;
using SelfUpdater.Settings;
using SelfUpdater.ViewModel;

namespace SelfUpdater
{
    public partial class App
    {
        public const string DefaultVesion = "2.0.0";
        public static bool ErrorPopupOpened = false;
        
        public App()
        {
            // Subscribed in the constructor, so the handler is in place before OnStartup runs.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            AppInsights.TrackPageView("Crash");
            Logger.Instance.Error(e.Exception);
            AppInsights.TrackException(e.Exception, null);
            // Flushing pushes the queued crash telemetry out before the process may end.
            AppInsights.Flush();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Logger.Instance.Info("Start SelfUpdater App");

            AppArgs.Instance.Parse(e);
            
            // Chooses one of four keys: region NCW (matched case-insensitively through ToUpper) or
            // any other region, each split by whether the network is GRD.
            var instrumentationKey = AppArgs.Instance.ServiceRegion.ToUpper() == "NCW" ? AppArgs.Instance.ServiceNetwork == ServiceNetworks.GRD ? "<INSTRUMENTATION_KEY_NCW_GRD>" : "<INSTRUMENTATION_KEY_NCW>" :
                                                                                         AppArgs.Instance.ServiceNetwork == ServiceNetworks.GRD ? "<INSTRUMENTATION_KEY_GRD>" : "<INSTRUMENTATION_KEY>";

            AppInsights.Init(instrumentationKey, GetVersionString(), null);
            AppInsights.TrackPageView(nameof(SelfUpdater) + " Startup");

            (Resources["DImgRes"] as DynamicImageResource)?.Init(AppArgs.Instance.ServiceRegion, null);

            DynamicResource.Instance?.ChangeResource(AppArgs.Instance.Locale);

            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Passing false defers creating each type until it is first resolved.
            SimpleIoc.Default.Register<SelfUpdaterDialog>(false);
            SimpleIoc.Default.Register<AlertWindow>(false);
            SimpleIoc.Default.Register<ErrorControl>(false);
            SimpleIoc.Default.Register<PopupNonTopmost>(false);

            // A fresh Guid key makes SimpleIoc build a new dialog instead of returning a cached
            // default instance.
            var mainWindow = ServiceLocator.Current.GetInstance<SelfUpdaterDialog>(Guid.NewGuid().ToString());
            (mainWindow.DataContext as SelfUpdaterViewModel).Start(AppArgs.Instance.UpdatePath);
            mainWindow.Show();

            Current.MainWindow = mainWindow;
        }

        public static string GetVersionString()
        {
            string version = "";

            // Builds major.minor.build.private from the file version, for example 2.1.0.5. Any
            // failure is logged and DefaultVesion is returned instead.
            try
            {
                FileVersionInfo currentSelfUpdaterVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                version = $"{currentSelfUpdaterVersionInfo.FileMajorPart}.{currentSelfUpdaterVersionInfo.FileMinorPart}.{currentSelfUpdaterVersionInfo.FileBuildPart}.{currentSelfUpdaterVersionInfo.FilePrivatePart}";
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(ex);
                return DefaultVesion;
            }
            
            return version;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Instance.Info("Exit normally");
            AppInsights.TrackPageView("Exit normally");
            AppInsights.Flush();
        }
    }
}
