/*
 * Turns a numeric self-update stage into the progress-bar caption, reading localized strings from
 * the DynamicResource singleton on each conversion. Recover gets its own file-checking text, while
 * Prepare and any unrecognised number share the check text, and the conversion works in one
 * direction only.
 */
namespace SelfUpdater.Converters
{
    using System;
    using System.Windows.Data;
    using Fenberia.Controls;
    using SelfUpdater.Models;

    public class SelfUpdaterStatusToTextConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Accepts a boxed SelfUpdateStatus or any integer; a null value converts to 0 and so
            // shows the Prepare text.
            int status = System.Convert.ToInt32(value);
            string text;
            switch (status)
            {
                case (int)SelfUpdateStatus.Prepare:
                    text = DynamicResource.Instance.SelfupdateProgressbarCheck;
                    break;
                case (int)SelfUpdateStatus.Update:
                    text = DynamicResource.Instance.SelfupdateProgressbarProgress;
                    break;
                // Recover is shown as file checking.
                case (int)SelfUpdateStatus.Recover:
                    text = DynamicResource.Instance.SelfupdateProgressbarFileChecking;
                    break;
                // Any unknown stage falls back to the same text as Prepare, so the bar is never
                // left blank.
                default:
                    text = DynamicResource.Instance.SelfupdateProgressbarCheck;
                    break;
            }

            return text;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Writing back is unsupported, so bindings that use this converter must stay one-way.
            throw new NotSupportedException();
        }
    }
}
