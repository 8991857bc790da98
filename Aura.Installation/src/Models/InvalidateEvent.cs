/*
 * Four invalidation kinds, Hard through Clear, with the implicit values 0 to 3.
 */
namespace Aura.Installation.Models
{
    public enum InvalidateEvent
    {
        Hard,
        Soft,
        Point,
        Clear,
    }
}
