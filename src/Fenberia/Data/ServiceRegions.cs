namespace Fenberia.Data
{
    using System;
    using System.Linq;

    /// <summary>
    /// The regions that have a catalogue.
    /// </summary>
    public static class ServiceRegions
    {
        private static readonly ServiceRegion[] Regions =
        {
            new ServiceRegion { Name = "NCW" },
            new ServiceRegion { Name = "eu" },
        };

        /// <summary>
        /// Matches the name ignoring case; null for any other name.
        /// </summary>
        public static ServiceRegion FindByName(string name)
        {
            return Regions.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
