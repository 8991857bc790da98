/*
 * Widget's move commands swap Order values, stepping past items whose IsVisible is false.
 */
namespace Aura.Core.Common.Interfaces
{
    public interface ISortable
    {
        int Order { get; set; }
        bool IsVisible { get; }
    }
}
