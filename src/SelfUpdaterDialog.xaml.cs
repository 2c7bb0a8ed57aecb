/*
 * Sets the window icon before InitializeComponent and logs rather than fails if the icon cannot be
 * loaded. Once loaded, the window is centred on the primary screen. The user can drag it with the
 * left mouse button, and Alt+F4 is swallowed so it cannot close the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Fenberia.Helpers;
using NCLog;

namespace SelfUpdater
{
    public partial class SelfUpdaterDialog
    {
        public SelfUpdaterDialog()
        {
            try
            {
                string iconUriString = "pack://application:,,,/Assets/NCLauncher2.ico";
                Uri iconUri = new Uri(iconUriString, UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(iconUri);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppInsights.TrackPageView(nameof(SelfUpdaterDialog));
            // ActualWidth and ActualHeight are only known after layout, hence this runs in Loaded.
            // For example, a 1920-wide screen and a 600-wide window give Left 660.
            this.Left = (SystemParameters.PrimaryScreenWidth - ActualWidth) / 2;
            this.Top = (SystemParameters.PrimaryScreenHeight - ActualHeight) / 2;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsAltF4Pressed())
            {
                e.Handled = true;
            }
        }
    }
}
