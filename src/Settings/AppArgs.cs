namespace SelfUpdater.Settings
{
    using System;
    using System.Windows;
    using Fenberia.Data;

    /// <summary>
    /// CommandLine arguments.
    /// </summary>
    public class AppArgs
    {
        /********** default arguments ***********/

        /// <summary>
        /// Default language.
        /// </summary>
        private static readonly string DefaultLocale = string.Empty;

        /// <summary>
        /// The default service region.
        /// </summary>
        private static readonly string DefaultServiceRegion = string.Empty;

        /// <summary>
        /// The default service network.
        /// </summary>
        private static readonly ServiceNetworks DefaultServiceNetwork
            = ServiceNetworks.Prod;

        /// <summary>
        /// The default launcher id.
        /// </summary>
        private static readonly string DefaultLauncherId = string.Empty;

        /// <summary>
        /// The default path to update.
        /// </summary>
        private static readonly string DefaultUpdatePath = string.Empty;

        /// <summary>
        /// The default locale update addr.
        /// </summary>
        private static readonly string DefaultLUpdateAddr = string.Empty;

        /// <summary>
        /// Private so that the single shared Instance is the only object holding parsed arguments.
        /// </summary>
        private AppArgs()
        {
        }

        /********** arguments ***********/

        /// <summary>
        /// Gets instance.
        /// </summary>
        public static AppArgs Instance { get; } = new AppArgs();

        /// <summary>
        /// Gets or sets language.
        /// </summary>
        public string Locale { get; set; }

        /// <summary>
        /// Gets or sets the service region name.
        /// </summary>
        public string ServiceRegion { get; set; }

        /// <summary>
        /// Gets or sets the service network.
        /// </summary>
        public ServiceNetworks ServiceNetwork { get; set; }

        /// <summary>
        /// Gets or sets launcher id.
        /// </summary>
        public string LauncherId { get; set; }

        /// <summary>
        /// Gets or sets path to update.
        /// </summary>
        public string UpdatePath { get; set; }

        /// <summary>
        /// Gets or sets locale updae address.
        /// </summary>
        public string LUpdateAddr { get; set; }

        /// <summary>
        /// Gets or sets command args.
        /// </summary>
        public string CommandArgs { get; set; }

        /// <summary>
        /// Parse arguements.
        /// </summary>
        /// <param name="e">Startup event args.</param>
        public void Parse(StartupEventArgs e)
        {
            // A null event leaves every property at its previous value; defaults are applied only
            // when parsing actually runs.
            if (e == null)
            {
                return;
            }

            // Somehow commandLine arguments are added with double quotes.
            // Manually remove redundant args and double qoutes.
            string[] argumentsArray = Environment.GetCommandLineArgs();
            // CommandArgs is the raw command line with the executable path removed and every pair
            // of adjacent double quotes deleted, e.g. app.exe "" -x becomes  -x with the
            // surrounding spaces kept.
            string allArgs = Environment.CommandLine;
            // Replace removes every occurrence of the executable path, not just the leading one,
            // so an argument containing that same text is also stripped.
            this.CommandArgs =
                allArgs.Replace(argumentsArray[0], string.Empty).Replace("\"\"", string.Empty);

            // Keys are looked up exactly as written below, so whether "locale" matches "Locale"
            // depends on the dictionary built by ToDictionary.
            var args = e.ToDictionary();

            // Each option falls back to its default when absent, so a second Parse call never
            // keeps a value from the first.
            if (args.TryGetValue("LauncherID", out string launcherId))
            {
                this.LauncherId = launcherId;
            }
            else
            {
                this.LauncherId = DefaultLauncherId;
            }

            // update path
            if (args.TryGetValue("UpdateLocation", out string updatePath))
            {
                this.UpdatePath = updatePath;
            }
            else
            {
                this.UpdatePath = DefaultUpdatePath;
            }

            // locale update path
            if (args.TryGetValue("LUpdateAddr", out string lUpdateAddr))
            {
                this.LUpdateAddr = lUpdateAddr;
            }
            else
            {
                this.LUpdateAddr = DefaultLUpdateAddr;
            }

            // locale
            if (args.TryGetValue("Locale", out string locale))
            {
                this.Locale = locale;
            }
            else
            {
                this.Locale = DefaultLocale;
            }

            // service region name
            if (args.TryGetValue("ServiceRegion", out string serviceRegionName))
            {
                this.ServiceRegion = serviceRegionName;
            }
            else
            {
                this.ServiceRegion = DefaultServiceRegion;
            }

            // Start from the default so that an absent ServiceNetwork option yields Prod.
            ServiceNetworks network = DefaultServiceNetwork;
            if (args.TryGetValue("ServiceNetwork", out string serviceNetworkName))
            {
                // Case-insensitive, so "prod" and "PROD" both parse. A failed parse leaves network
                // at the enum's zero value, which is why it is reset on the next lines.
                if (!Enum.TryParse(serviceNetworkName, true, out network))
                {
                    NCLog.Logger.Instance.Debug("ServiceNetworkhas wrong value:" + serviceNetworkName);
                    network = DefaultServiceNetwork;
                }
            }

            // Assigned once after validation, so ServiceNetwork always holds a parsed or default
            // value.
            this.ServiceNetwork = network;
        }
    }
}
