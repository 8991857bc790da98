/*
 * Manages one serial link to an ECU. Open configures the port, reads identity and versions through
 * UpdateDeviceInfo, then either validates the device as an ECU or accepts it as a bootloader
 * before setting State to Open. Every exchange, including those from requests made by
 * CreateRequest, goes through GetPacket. GetPacket serializes traffic with a lock and raises a
 * busy flag that Close waits on before shutting the port. Device data read on open is kept in the
 * properties until Close clears it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using Aura.Comm.Models.SerialPort;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Core.Common.Interfaces;
using Aura.Core.Properties;
using Aura.Core.Services;
using CommonServiceLocator;

namespace Aura.Comm.Models.ECU
{
	public class EcuConnection : IEcuConnection, IDevice
	{
		#region Fields

		private readonly System.IO.Ports.SerialPort _serialPort;
		private readonly byte[] _cipherKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		private readonly object _lockObject = new object();
		private object _lockObject2 = new object();
		/// <summary>
		/// True while a GetPacket call is inside the port exchange; Close spins until it drops.
		/// </summary>
		private bool _isBusy;

		#endregion Fields

		#region Constructors

		public EcuConnection()
		{
			this._serialPort = new System.IO.Ports.SerialPort();
		}

		public EcuConnection(string serialPort, int baudRate) : this()
		{
			if (serialPort == null) throw new ArgumentNullException("serialPort");

			this.SerialPort = serialPort;
			this.BaudRate = baudRate;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Each query is sent up to four times: retries runs 0 to 3, and only the fourth failed
		/// answer gives up. A reply counts when it is non-null and either its data type differs
		/// from the requested command or it carries payload. A missing device id is tolerated, but
		/// a missing or short version reply returns false, and Open then fails.
		/// </summary>
		internal bool UpdateDeviceInfo()
		{
			try
			{
				var retries = 0;
				TgStreamInputPacket deviceIdInput;

				while (true)
				{
					// get device id
					deviceIdInput = this.GetPacket<TgStreamInputPacket>(TgStreamOutputPacket.Create(0x00));

					if (deviceIdInput != null && (deviceIdInput.DataType != 0x00 || deviceIdInput.Payload.Count != 0))
						break;

					if (retries > 2)
					{
						// device number can be ignored
						deviceIdInput = null;
						break;
					}

					++retries;
				}

				// set device id
				if (deviceIdInput != null)
					this.UniqueNumber = string.Join("", deviceIdInput.Payload.Select(x => x.ToString("X2")));
			}
			catch (Exception)
			{
			}

			try
			{
				var retries = 0;
				TgStreamInputPacket versionInput;
				while (true)
				{
					// get versions
					versionInput = this.GetPacket<TgStreamInputPacket>(TgStreamOutputPacket.Create(0x02));
					if (versionInput != null && (versionInput.DataType != 0x02 || versionInput.Payload.Count != 0)) break;

					if (retries > 2)
					{
						// invalid device type, at least the device id should be available
						return false;
					}
					
					++retries;
				}
				
				// set versions
				this.ProductId = (Product) BitConverter.ToUInt16(new[] {versionInput.Payload[1], versionInput.Payload[0]}, 0);

				// Bytes 0-1 give the product and bytes 2-3 the microcontroller, each read high
				// byte first on a little-endian host (0x12, 0x34 gives 0x1234). Major/minor pairs
				// follow for hardware (4-5), firmware (6-7) and boot (8-9). Fewer than ten bytes
				// throws, and the catch returns false.
				var microcontroller =
					(Microcontroller) BitConverter.ToUInt16(new[] {versionInput.Payload[3], versionInput.Payload[2]}, 0);

				this.MicroController = microcontroller;

				this.HardwareVersion = new Version(versionInput.Payload[4], versionInput.Payload[5]);

				if (HardwareVersion.Major == 255 && HardwareVersion.Minor == 255)
				{
					InvalidFirmwareNotification.BadBootloader();
				}

				this.FirmwareVersion = new Version(versionInput.Payload[6], versionInput.Payload[7]);

				this.BootVersion = new Version(versionInput.Payload[8], versionInput.Payload[9]);
			}
			catch (Exception)
			{
				return false;
			}

			// get max functions
			try
			{
				// Firmware 0.0 marks bootloader mode, so the function version query is skipped.
				if (this.FirmwareVersion == new Version(0, 0))
				{
					return true;
				}

				var retries = 0;
				TgStreamInputPacket functionVersionInput;

				while (true)
				{
					// get function version
					functionVersionInput = this.GetPacket<TgStreamInputPacket>(TgStreamOutputPacket.Create(0x17, 0x01));
					// For this query a reply counts only with more than one payload byte.
					if (functionVersionInput != null &&
					    (functionVersionInput.DataType != 0x17 || functionVersionInput.Payload.Count > 1))
					{
						break;  
					}

					if (retries > 2)
					{
						// skip this
						return true;	
					}

					++retries;
				}

				// if this was an error response, we dont have support for this command
				if (functionVersionInput.DataType != 0xF0)
				{
					// Built high byte first from payload bytes 1 and 2, e.g. 0x01 and 0x05 give
					// 0x0105 = 261.
					this.FunctionVersion =
						(ushort) ((functionVersionInput.Payload[1] << 8) + functionVersionInput.Payload[2]);
				}
				else
				{
					this.FunctionVersion = 0;
				}
			}
			catch (Exception)
			{
				// do nothing
			}

			return true;
		}

		public void Dispose()
		{
			this._serialPort?.Dispose();
		}

		/// <summary>
		/// Takes effect at the next Open, which copies BaudRate into the port.
		/// </summary>
		public void SetBaudRate(int baudRate)
		{
			if (this.State == ConnectionState.Open)
				throw new ConnectionException("Close connection first");

			this.BaudRate = baudRate;
		}

		/// <summary>
		/// Only one exchange runs at a time, under _lockObject. An exception from the exchange is
		/// swallowed and replaced by a new TIPacketIn from its parameterless constructor, so
		/// callers receive an empty packet instead of an error. The busy flag is cleared in finally
		/// either way.
		/// </summary>
		internal TIPacketIn GetPacket<TIPacketIn>([NotNull] IPacketOut packet) where TIPacketIn : IPacketIn
		{
			if (packet == null) throw new ArgumentNullException("packet");

			lock (this._lockObject)
			{
				this._isBusy = true;

				try
				{
					return this._serialPort.SendAndReceivePacket<TIPacketIn>(packet);
				}
				catch
				{
					var response = Activator.CreateInstance<TIPacketIn>();
					this._isBusy = false;
					return response;
				}
				finally
				{
					this._isBusy = false;
				}
			}
		}

		public void Close()
		{
			var connectionService = ServiceLocator.Current.GetInstance<IEcuControlService>();

			// Busy-waits without sleeping while an exchange is running. It leaves early only if
			// the system no longer lists the port name of the service's current connection.
			// Exceptions in this check are swallowed and the wait continues.
			while (this._isBusy)
			{
				try
				{
					// if the current port does not exist anymore, release lock
					if (connectionService != null &&
					    !System.IO.Ports.SerialPort.GetPortNames().ToList().Any(x => x == connectionService.Connection.SerialPort))
					{
						break;
					}
				}
				catch
				{
					// dont care what happens here, release in any case
				}
			}

			lock (this._lockObject2)
			{
				this._serialPort?.Close();
			}

			// IsBootLoader, SerialPort and BaudRate are not reset, so a later Open with
			// IsBootLoader still true marks the link open without querying the device.
			this.FunctionVersion = 0;
			this.UniqueNumber = null;
			this.BootVersion = null;
			this.FirmwareVersion = null;
			this.HardwareVersion = null;
			this.MicroController = null;
			this.ProductId = null;
			this.State = ConnectionState.Closed;
		}

		public IEcuRequest CreateRequest()
		{
			return new EcuRequest(this);
		}

		public void Open()
		{
			if (string.IsNullOrEmpty(this.SerialPort))
				throw new ConnectionException("Invalid serial port");

			this._serialPort.BaudRate = this.BaudRate;
			this._serialPort.PortName = this.SerialPort;
			this._serialPort.DataBits = 8;
			this._serialPort.Parity = Parity.None;
			this._serialPort.StopBits = StopBits.One;
			this._serialPort.WriteTimeout = 100;
			this._serialPort.ReadTimeout = 1;
			this._serialPort.Open();
			this._serialPort.DiscardInBuffer();
			this._serialPort.DiscardOutBuffer();

			var retryValidation = false;
			while (true)
			{
				if (this.IsBootLoader)
				{
					this.State = ConnectionState.Open;
					return;
				}

				// Timeout is static, so 100 applies to every packet read while probing. The
				// validated-ECU and firmware 0.0 exits set it to 600, while the other two
				// bootloader exits leave it unchanged.
				TgStreamInputPacket.Timeout = 100;

				// if we cannot get device info, connection is invalid
				if (this.UpdateDeviceInfo() == false)
				{
					if (this._serialPort.IsOpen)
						this._serialPort.Close();

					throw new ConnectionException("Invalid device: " + this.SerialPort);
				}

				// in bootloader mode we cannot get firmware version or device unique id
				if (this.FirmwareVersion == new Version(0, 0))
				{
					this.IsBootLoader = true;
					TgStreamInputPacket.Timeout = 600;
					this.State = ConnectionState.Open;
					return;
				}

				// test if this is ecu or easy tuner
				if (this.ValidateEcu())
				{
					break;
				}
				
				// if this is the second attempt to read EEPROM or FLASH, and we get this response
				// it is probably easy tuner device
				if (retryValidation) 
				{
					// no more attempts, connection is invalid
					if (this._serialPort.IsOpen)
						this._serialPort.Close();

					throw new ConnectionException("Invalid device serial key");
				}

				// if this response is handled for REQ_AP_ATOMIC_CONFIGURATION_WRITE
				// we are (probably) connected to easy tuner device
				var handled = this.GetPacket<TgStreamInputPacket>(
					TgStreamOutputPacket.Create(0xB0, 0xEE));
				// A fault reply whose first payload byte is 0x0A is accepted as bootloader mode.
				// Anything else leads to one more validation round, and a second failure closes
				// the port and throws.
				if (handled != null && handled.IsFault && handled.Payload[0] == 0x0A)
				{
					this.IsBootLoader = true;
					this.State = ConnectionState.Open;
					return;
				}

				// try again
				retryValidation = true;
			}


			TgStreamInputPacket.Timeout = 600;
			this.State = ConnectionState.Open;
		}

		/// <summary>
		/// Returns a new array the same length as payload, each byte XORed with a key byte; the
		/// input array is not modified.
		/// </summary>
		private byte[] Chiper([NotNull] params byte[] payload)
		{
			if (payload == null) throw new ArgumentNullException("payload");

			var payload2 = new byte[payload.Length];
			for (var i = 0; i < _cipherKey.Length; i++)
			{
				for (var j = 0; j < payload.Length; j++)
				{
					payload2[j] = (byte) (payload[j] ^ _cipherKey[i]);
				}
			}
			return payload2;
		}

		/// <summary>
		/// Ten random bytes are sent with their CRC16 split around them: low byte inserted at index
		/// 3 and high byte appended, giving 12 bytes in BitConverter's host order. From a non-fault
		/// reply, index 1 and then index 10 of the shortened list are removed, and the rest goes
		/// through Chiper. Its CRC16 must equal the challenge's, so the reply needs at least 11
		/// payload bytes.
		/// </summary>
		private bool ValidateEcu()
		{
			// generate random bytes
			var bytes = new byte[10];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}

			var bytesSalted = bytes.ToList();

			// make bytes crc
			var checksum = ChecksumCalculation.Crc16(bytes);

			// add bytes crc to random bytes
			var checksumBytes = BitConverter.GetBytes(checksum);
			bytesSalted.Insert(3, checksumBytes[0]);
			bytesSalted.Add(checksumBytes[1]);

			// send validation request
			var packet = this.GetPacket<TgStreamInputPacket>(
				TgStreamOutputPacket.Create(0x01, bytesSalted.ToArray()));

			if (packet != null && !packet.IsFault)
			{
				// decode and read back values
				var bytesSalted2 = new List<byte>(packet.Payload);
				bytesSalted2.RemoveAt(1);
				bytesSalted2.RemoveAt(10);

				var checksum2 = ChecksumCalculation.Crc16(Chiper(bytesSalted2.ToArray()));
				if (checksum == checksum2)
				{
					return true;
				}
			}

			return false;
		}

		#endregion Methods

		public ushort FunctionVersion { get; private set; }

		public Version BootVersion { get; private set; }

		public Version FirmwareVersion { get; internal set; }

		public Version HardwareVersion { get; private set; }

		public Microcontroller? MicroController { get; private set; }

		public Product? ProductId { get; private set; }

		public bool IsBootLoader { get; set; }

		public string SerialPort { get; set; }

		public int BaudRate { get; set; }

		public string UniqueNumber { get; private set; }

		public ConnectionState State { get; private set; }
	}
}
