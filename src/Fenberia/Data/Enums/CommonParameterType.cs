/*
 * The kinds of CommonEventArgs; the updater raises Progress with a percent.
 */
namespace Fenberia.Data.Enums
{
    public enum CommonParameterType
    {
        Progress,
    }
}
