namespace GameInfoService
{
    using System.Threading.Tasks;
    using System.Xml;
    using Fenberia.Data;
    using Fenberia.Data.Models;

    /// <summary>
    /// Reads game entries out of a region's catalogue.
    /// </summary>
    public interface IGameInfoServiceProvider
    {
        Task<GameInfo> GetLauncherAsync(XmlDocument xml, ServiceRegion serviceRegion);
    }
}
