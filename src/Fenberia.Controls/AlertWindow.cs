/*
 * A window that shows a wrapping message above a right-aligned OK button; clicking OK, or pressing
 * Enter because the button is the default, closes it.
 */
namespace Fenberia.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A message with an OK button that closes the window.
    /// </summary>
    public class AlertWindow : PopupNonTopmost
    {
        private readonly TextBlock _Message = new TextBlock { Margin = new Thickness(16), TextWrapping = TextWrapping.Wrap, MaxWidth = 360 };

        public AlertWindow()
        {
            // The caption is read from the current locale's strings only once, when the window is
            // built, so a later locale change does not relabel it.
            var ok = new Button { Content = DynamicResource.Instance["DialogOk"], IsDefault = true, MinWidth = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (sender, e) => this.Close();
            this.Content = new StackPanel { Children = { _Message, ok } };
        }

        public string Message
        {
            get { return _Message.Text; }
            set { _Message.Text = value; }
        }
    }
}
