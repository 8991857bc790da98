namespace Aura.Comm.Models
{
	/// <summary>
	/// The state word of a valve test (command 0x1D, reply bytes 2-3), one bit per function.
	/// </summary>
	[System.Flags]
	public enum TestValvesFunctions : ushort
	{
		None = 0
	}
}
