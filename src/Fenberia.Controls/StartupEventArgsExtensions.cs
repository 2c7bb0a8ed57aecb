namespace Fenberia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public static class StartupEventArgsExtensions
    {
        /// <summary>
        /// Each /Name:Value argument by its name, ignoring case; the value is everything after the
        /// first colon, and an argument without a colon is skipped.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this StartupEventArgs e)
        {
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in e.Args)
            {
                var colon = arg.IndexOf(':');
                if (colon >= 0)
                {
                    args[arg.Substring(0, colon).TrimStart('/')] = arg.Substring(colon + 1);
                }
            }

            return args;
        }
    }
}
