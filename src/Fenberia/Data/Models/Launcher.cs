/*
 * A catalogue entry for the launcher, adding nothing to GameInfo.
 */
namespace Fenberia.Data.Models
{
    public class Launcher : GameInfo
    {
    }
}
