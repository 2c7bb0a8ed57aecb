namespace SelfUpdater.Helpers
{
    using System;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Resolves a region's game catalogue from the Localization assembly's embedded resources.
    /// </summary>
    public static class LauncherCatalogLoader
    {
        /// <summary>
        /// Get steam of localized version launcher catalog.
        /// </summary>
        /// <param name="serviceRegionName">The service region name.</param>
        /// <param name="serviceNetwork">The service network.</param>
        public static Stream GetStream(string serviceRegionName, string serviceNetwork)
        {
            // For example, region "eu" and network "Prod" give Resources/eu/games_Prod.xml. The ?.
            // makes a null result from GetResourceStream come back as null rather than throwing.
            return Application.GetResourceStream(
                    new Uri(
                        "/Localization;component/" +
                        $"Resources/{serviceRegionName}/games_{serviceNetwork}.xml",
                        UriKind.Relative))
                ?.Stream;
        }
    }
}
