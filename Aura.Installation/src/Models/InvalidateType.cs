/*
 * Same four names and implicit values 0–3 as InvalidateEvent.
 */
namespace Aura.Installation.Models
{
    public enum InvalidateType
    {
        Hard,

        Soft,

        Point,

        Clear,
    }
}
