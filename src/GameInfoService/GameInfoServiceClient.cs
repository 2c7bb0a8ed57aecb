/*
 * Holds one catalogue provider, which callers reach through ServiceProvider to read game entries.
 */
namespace GameInfoService
{
    public class GameInfoServiceClient
    {
        public GameInfoServiceClient(IGameInfoServiceProvider serviceProvider)
        {
            this.ServiceProvider = serviceProvider;
        }

        public IGameInfoServiceProvider ServiceProvider { get; }
    }
}
