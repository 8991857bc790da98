/*
 * Delegate that receives one point as two decimal coordinates, x then y.
 */
namespace Aura.Installation.ViewModels.Steps
{
    public delegate void DrawPointHandler(decimal x, decimal y);
}
