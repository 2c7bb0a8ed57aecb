namespace Fenberia.Controls
{
    using System.Windows;

    /// <summary>
    /// A dialog window that stays behind other programs' windows.
    /// </summary>
    public class PopupNonTopmost : Window
    {
        public PopupNonTopmost()
        {
            this.Topmost = false;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.ResizeMode = ResizeMode.NoResize;
        }
    }
}
