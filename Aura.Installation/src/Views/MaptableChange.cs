/*
 * Three map table change modes, implicitly numbered from Linear 0 to Percentage 2.
 */
namespace Aura.Installation.Views
{
    public enum MaptableChange
    {
        Linear,

        Absolute,

        Percentage
    }
}
