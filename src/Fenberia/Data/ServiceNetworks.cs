/*
 * The service networks a CommonData can name: Prod or GRD.
 */
namespace Fenberia.Data
{
    public enum ServiceNetworks
    {
        Prod,
        GRD,
    }
}
