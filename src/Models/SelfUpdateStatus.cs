/*
 * Update stages 0 to 2, each mapped to progress-bar text.
 */
namespace SelfUpdater.Models
{
    public enum SelfUpdateStatus
    {
        Prepare = 0,
        Update,
        Recover,
    }
}
