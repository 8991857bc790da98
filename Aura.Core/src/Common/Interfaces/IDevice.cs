/*
 * Describes an ECU device by product, microcontroller, unique number and function version, plus
 * the hardware, firmware and boot versions that IDeviceVersion carries alone, as GetMapInfo and
 * GetPultInfo return it.
 */
namespace Aura.Core.Common.Interfaces
{
    public interface IDevice : IDeviceVersion
    {
        Product? ProductId { get; }
        Microcontroller? MicroController { get; }
        string UniqueNumber { get; }
        ushort FunctionVersion { get; }
    }

    public interface IDeviceVersion
    {
        System.Version HardwareVersion { get; }
        System.Version FirmwareVersion { get; }
        System.Version BootVersion { get; }
    }

    public enum Microcontroller
    {
        STM32F072R8T6 = 1,
        STM32F072RBT6 = 2
    }
}
