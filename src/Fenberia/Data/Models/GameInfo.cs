namespace Fenberia.Data.Models
{
    /// <summary>
    /// A catalogue entry: where a game's files come from and where they are installed.
    /// </summary>
    public class GameInfo
    {
        public string GameId { get; set; }

        public ServiceRegion ServiceRegion { get; set; }

        public string UpdateServerAddress { get; set; }

        public string HelpUri { get; set; }

        public string InstallPath { get; set; }
    }
}
