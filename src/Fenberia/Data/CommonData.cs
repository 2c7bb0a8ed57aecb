namespace Fenberia.Data
{
    using System;

    /// <summary>
    /// What an error dialog shows: the localized message, the detail, the code and the help link.
    /// </summary>
    public class CommonData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string StringValue { get; set; }

        public bool IsChecked { get; set; }

        public string Locale { get; set; }

        public ServiceNetworks ServiceNetwork { get; set; }

        public string ServiceRegion { get; set; }

        public Uri Uri { get; set; }
    }
}
