namespace GameInfoService.ServiceProviders
{
    using System.Threading.Tasks;
    using System.Xml;
    using Fenberia.Data;
    using Fenberia.Data.Models;

    public class US4GameInfoProvider : IGameInfoServiceProvider
    {
        /// <summary>
        /// The catalogue's Launcher element as a Launcher of the region passed in; null when the
        /// document is null or has no Launcher.
        /// </summary>
        public Task<GameInfo> GetLauncherAsync(XmlDocument xml, ServiceRegion serviceRegion)
        {
            var element = xml?.SelectSingleNode("/Games/Launcher") as XmlElement;
            if (element == null)
            {
                return Task.FromResult<GameInfo>(null);
            }

            return Task.FromResult<GameInfo>(new Launcher
            {
                GameId = element.GetAttribute("GameId"),
                UpdateServerAddress = element.GetAttribute("UpdateServerAddress"),
                HelpUri = element.GetAttribute("HelpUri"),
                ServiceRegion = serviceRegion,
            });
        }
    }
}
