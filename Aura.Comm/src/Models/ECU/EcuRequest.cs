/*
 * Sends one command with its payload over an EcuConnection and wraps the reply in an EcuResponse,
 * optionally repeating until a reply arrives.
 */
using System;
using System.Data;
using System.Threading;
using Aura.Comm.Models.SerialPort;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Core.Common.Interfaces;

namespace Aura.Comm.Models.ECU
{
	public sealed class EcuRequest : IEcuRequest
	{
		#region Constructors

		internal EcuRequest(EcuConnection connection)
		{
			if (connection == null) throw new ArgumentNullException("connection");

			this.Connection = connection;
			this.RetrySleep = 100;
		}

		#endregion Constructors

		public IEcuConnection Connection { get; }

		public int RetrySleep { get; set; }

		/// <summary>
		/// retryCount is the total number of sends: 3 allows up to three sends with two RetrySleep
		/// pauses, and 1 or less sends once. Only a null response triggers another attempt.
		/// </summary>
		public IEcuResponse SendRequestRetry(int retryCount = 1, params byte[] payload)
		{
			var attempts = 1;
			IEcuResponse response;

			while (true)
			{
				response = this.SendRequest(payload);
				if (response != null || attempts >= retryCount) break;

				Thread.Sleep(this.RetrySleep);

				++attempts;
			}

			return response;
		}

		/// <summary>
		/// Command is a byte, so the first check rejects only 0. In bootloader mode only 0x02 and
		/// 0xb0 pass. The casts hold because the constructor accepts only EcuConnection.
		/// </summary>
		public IEcuResponse SendRequest(params byte[] payload)
		{
			if (this.Command <= 0) throw new Exception("Invalid command");

			if (this.Connection.IsBootLoader && this.Command != 0x02 && this.Command != 0xb0)
				throw new Exception("Invalid command in bootloader mode");

			if (((EcuConnection) this.Connection).State != ConnectionState.Open) throw new Exception("Not connected");

			this.Payload = payload;

			var outputPacket = TgStreamOutputPacket.Create(this.Command, payload);
			var inputPacket = ((EcuConnection) this.Connection).GetPacket<TgStreamInputPacket>(outputPacket);

			if (inputPacket == null) return null;

			return new EcuResponse(inputPacket);
		}

		internal byte[] Payload { get; private set; }

		public byte Command { get; set; }
	}
}
