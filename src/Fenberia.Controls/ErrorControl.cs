/*
 * Builds an error panel from a CommonData. Name is the message, StringValue is the detail, and Id
 * follows the localized error-code label. When Uri is set, a localized help link is added that
 * opens the page outside the application.
 */
namespace Fenberia.Controls
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Fenberia.Data;

    /// <summary>
    /// Shows an error: the localized message, the detail, the code, and a link to the help page.
    /// </summary>
    public class ErrorControl : UserControl
    {
        /// <summary>
        /// Each call replaces the whole content, so a second call discards the panel of the first.
        /// </summary>
        public void Show(CommonData data)
        {
            var panel = new StackPanel { Margin = new Thickness(16), MaxWidth = 400 };
            panel.Children.Add(new TextBlock { Text = data.Name, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = data.StringValue, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(new TextBlock { Text = $"{DynamicResource.Instance["DialogErrorCode"]} {data.Id}", Margin = new Thickness(0, 8, 0, 0) });
            if (data.Uri != null)
            {
                var link = new Hyperlink(new Run(DynamicResource.Instance["DialogHelp"])) { NavigateUri = data.Uri };
                // A Hyperlink in a plain window does not navigate by itself, so this handler
                // passes the absolute address to the system's default handler.
                link.RequestNavigate += (sender, e) => Process.Start(e.Uri.AbsoluteUri);
                panel.Children.Add(new TextBlock(link) { Margin = new Thickness(0, 8, 0, 0) });
            }

            this.Content = panel;
        }
    }
}
