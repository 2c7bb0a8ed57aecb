namespace Fenberia.Controls
{
    using System;
    using System.Windows;

    /// <summary>
    /// The localized strings of one locale, read from the Localization assembly's
    /// Resources/{locale}/Strings.xaml.
    /// </summary>
    public class DynamicResource
    {
        private static readonly string[] Locales = { "en-US", "ko-KR" };

        private ResourceDictionary _Strings;

        public static DynamicResource Instance { get; } = new DynamicResource();

        public string SelfupdateProgressbarCheck => this[nameof(SelfupdateProgressbarCheck)];

        public string SelfupdateProgressbarProgress => this[nameof(SelfupdateProgressbarProgress)];

        public string SelfupdateProgressbarFileChecking => this[nameof(SelfupdateProgressbarFileChecking)];

        public string NCUpdater10 => this[nameof(NCUpdater10)];

        public string this[string key] => _Strings?[key] as string;

        /// <summary>
        /// Loads the strings of the locale; en-US for an empty or unknown locale.
        /// </summary>
        public void ChangeResource(string locale)
        {
            if (Array.IndexOf(Locales, locale) < 0)
            {
                locale = Locales[0];
            }

            _Strings = new ResourceDictionary
            {
                Source = new Uri($"pack://application:,,,/Localization;component/Resources/{locale}/Strings.xaml"),
            };
        }
    }
}
