/*
 * Holds a command number together with its FVersion and optional SupportedTo values.
 */
namespace Aura.Comm.Models.Commands
{
    public class DataType
    {
        public int Command { get; set; }

        public int FVersion { get; set; }

        public int? SupportedTo { get; set; }
    }
}
