namespace Fenberia.Data
{
    /// <summary>
    /// A service region; its name picks the catalogue folder in Localization.
    /// </summary>
    public class ServiceRegion
    {
        public string Name { get; set; }
    }
}
