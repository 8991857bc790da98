/*
 * Product identifiers used as IDevice.ProductId, with fixed numeric codes.
 */
namespace Aura.Core.Common.Interfaces
{
    public enum Product
    {
        Styx = 1,
        Snaige = 33
    }
}
