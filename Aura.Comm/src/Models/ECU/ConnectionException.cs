using System;

namespace Aura.Comm.Models.ECU
{
	/// <summary>
	/// The port could not be opened as a connection to a unit.
	/// </summary>
	public class ConnectionException : Exception
	{
		public ConnectionException(string message) : base(message)
		{
		}
	}
}
