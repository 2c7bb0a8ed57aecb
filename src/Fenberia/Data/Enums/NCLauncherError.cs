/*
 * Launcher error codes, with InvalidHash as the single member.
 */
namespace Fenberia.Data.Enums
{
    public enum NCLauncherError
    {
        InvalidHash,
    }
}
