/*
 * Wraps one ECU connection in typed operations. Each public method builds a request with a
 * one-byte command code, sends a payload and validates the reply. It then either returns a decoded
 * value or writes values into caller-supplied parameter objects by index and size. Parameter reads
 * first pass a version gate that compares the device's function version with a per-command table
 * loaded from a local SQLite file at construction. A signal-quality counter rises on good replies
 * and falls on empty ones in the retrying read helper, and closes the connection at zero;
 * connection changes are published as event-aggregator events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Aura.Comm.Models.Commands;
using Aura.Comm.Models.ECU;
using Aura.Comm.Models.SerialPort;
using Aura.Comm.Models.SerialPort.ECU;
using Aura.Comm.ViewModels;
using Aura.Comm.Views;
using Aura.Core;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Events;
using Aura.Core.Exceptions;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.Services;
using MahApps.Metro.Controls;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using SQLite;

namespace Aura.Comm.Models
{
	public class EcuControlService : IEcuControlService
	{
		private readonly IEventAggregator _eventAggregator;

		private IEcuConnection _connection;
		private IDevice _deviceInfo;

		/// <summary>
		/// Function version stored in settings under "function_version" (0 when absent). It is the
		/// fallback when the device cannot be queried and the split point in EqualFunctionVersion.
		/// </summary>
		private int _dbVersion = AppSettings.GetValue("function_version", (ushort) 0);

		/// <summary>
		/// Rows of the DataType table, loaded once in the constructor. EqualFunctionVersion finds
		/// the first row whose Command matches and reads its FVersion and SupportedTo bounds.
		/// </summary>
		private List<DataType>  _dataType_table;

		/// <summary>
		/// Serializes GetCommandParameters, GetParameters and GetDiagnosticErrorCodes, so the
		/// request and response of one of these reads are not interleaved with another's on the
		/// shared connection.
		/// </summary>
		private object _readLock = new object();

		/// <summary>
		/// Advanced by 0.01 after each command read in GetCommandParameters. It is invoked there
		/// without a null check, so it must be assigned before that method runs.
		/// </summary>
		public static Action<double> AddProgressValue;

		public EcuControlService(IEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;
			// Instance always points to the most recently constructed service. Static helpers such
			// as IsFunctionVersionLower reach the connection through it.
			Instance = this;
			SignalQuality = 0;

			// The database file is looked up next to the executable, not in the working directory.
			// The table is copied into a list, so the SQLite connection is closed straight away.
			using (var db = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db")))
            {
                _dataType_table = db.Table<DataType>().ToList();
            }

		}

		/// <summary>
		/// Runs from 0 to 5. It is set to 5 when a connection is assigned or a read succeeds, and
		/// lowered by one per failed read in SenRequestRetry; reaching 0 on an open connection
		/// closes it.
		/// </summary>
		internal int SignalQuality { get; set; }

		/// <summary>
		/// Only forwarded in connection state events; nothing in this class assigns it.
		/// </summary>
		internal bool? EngineState { get; set; }

		/// <summary>
		/// Set true by Disconnect and false after Connect; nothing in this class reads it.
		/// </summary>
		private bool ManualDisconnect { get; set; }

		public static EcuControlService Instance { get; private set; }

		public IEcuConnection Connection
		{
			get { return _connection; }
			internal set
			{
				_connection = value;

				if (_connection != null)
				{
					// A new connection starts at full quality, so five failed reads in a row are
					// needed before SenRequestRetry closes it.
					SignalQuality = 5;
				}

				// Connected is published even when the connection is cleared to null; the state
				// event that follows carries the new value.
				OnConnected();

				OnConnectionStateChanged();
			}
		}

		public bool CanQuery
		{
			// Bootloader mode counts as not queryable even while the port is open.
			get { return IsConnected && !Connection.IsBootLoader; }
		}

		public bool CanConnect
		{
			// Any state other than Open allows connecting, not only Closed.
			get { return Connection != null && Connection.State != System.Data.ConnectionState.Open; }
		}

		public bool IsConnected
		{
			get { return Connection != null && Connection.State == System.Data.ConnectionState.Open; }
		}

		/// <summary>
		/// Within this class it is set true only when SenRequestRetry closes the connection at zero
		/// signal quality; Connect and Disconnect reset it to false.
		/// </summary>
		public bool IsConnectionLost { get; internal set; }

		public bool CanDisconnect
		{
			get { return Connection != null && Connection.State == System.Data.ConnectionState.Open; }
		}

		/// <summary>
		/// Raised while HardReset runs and cleared in its finally block.
		/// </summary>
		public bool IsDisabledTimer { get; set; }

		public int GetFunctionVersion()
		{
			// The device value is used only when it can be queried; otherwise the stored setting
			// is returned.
			if (Connection != null && CanQuery)
				return Connection.FunctionVersion;
			else
				return _dbVersion;

		}

		public bool EqualFunctionVersion(byte command)
		{
			// With no connection, and whenever no table row matches the command, the command
			// counts as supported.
			if (Connection != null)
			{
				var device_ver = Connection.FunctionVersion;

				var table_ver = _dataType_table
				 .Find(x => x.Command == command);

				// At or above the stored version, a matching row only caps the device version
				// (device <= SupportedTo). Below it, the device must also reach FVersion and stay
				// under SupportedTo. With stored version 3: device 4 with SupportedTo 4 gives
				// true; device 2 with FVersion 1 and SupportedTo 2 gives false.
				if (Connection.FunctionVersion >= _dbVersion)
				{
					if (table_ver != null)
					{
						if (table_ver.SupportedTo == null)
							return true;
						else
						{
							if (Connection.FunctionVersion <= table_ver.SupportedTo)
								return true;
							else
								return false;

						}
					}

				}
				else
				{
					var table_ver_db = _dataType_table
						.Find(x => x.Command == command);

					if (table_ver_db != null)
					{
						if (Connection.FunctionVersion >= table_ver_db.FVersion)
						{
							if (table_ver_db.SupportedTo == null)
								return true;
							else
							{
								if (table_ver_db.SupportedTo <= Connection.FunctionVersion)
									return false;
								else
									return true;
							}
						}
						else
							return false;

					}
				}




			}



			return true;
		}

		public CorrectionControl? GetCorrectionControl()
		{
			var request = Connection.CreateRequest();
			request.Command = 0x1c;

			// Up to three attempts. A missing reply and an error reply both give null, and the
			// first data byte is cast straight to the enum.
			var response = request.SendRequestRetry(3);
			if (response == null)
			{
				return null;
			}

			if (response.Error != null)
			{
				return null;
			}

			return (CorrectionControl?) response.Data[0];
		}

		public void SetCorrectionControl(CorrectionControl correctionControl)
		{
			var request = Connection.CreateRequest();
			request.Command = 0x1c;

			// The enum value goes out as one byte. A missing reply throws, and Validate may throw
			// on a bad one.
			var response = request.SendRequest((byte) correctionControl);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to set correction control");
			}
		}

		public WorkingModeInfo GetWorkingMode()
		{
			var request = Connection.CreateRequest();
			request.Command = 0x04;

			// Sends 0x00 on the same command that SetWorkingMode uses, then decodes the whole
			// response into WorkingModeInfo.
			var response = request.SendRequest(0x00);
			if (response == null)
			{
				return null;
			}

			if (response.Error != null)
			{
				return null;
			}

			return new WorkingModeInfo(response);
		}


		/// <summary>
		/// Returns one of three kinds of object: the response Error, a TestValvesFunctions value,
		/// or null when there is no reply or validation fails; callers must test the type.
		/// </summary>
		public object DoValvesTest(params byte[] payload)
		{
			try
			{
				var request = Connection.CreateRequest();
				request.Command = 0x1d;

				var response = request.SendRequest(payload);
				if (response != null)
				{
					response.Validate();

					if (response.Error != null)
					{
						return response.Error;
					}

					// Data[2] is the high byte and Data[3] the low byte. On little-endian hardware
					// BitConverter reads {Data[3], Data[2]} as Data[2]*256+Data[3], so 0x01 and
					// 0x04 give 0x0104.
					return (TestValvesFunctions)BitConverter.ToUInt16(new byte[] { response.Data[3], response.Data[2] }, 0);
				}
				else
				{

					return null;
				}
			}
			catch (EcuResponseValidationException ex)
			{
				// Validation failures are shown to the user as a message instead of propagating,
				// and null is returned.
				var notificationService = ServiceLocator.Current.GetInstance<INotificationService>();
				notificationService.ShowMessage(ex.Message);

			}

			return null;

		}

		public void SetWorkingMode(WorkingMode mode)
		{
			var request = Connection.CreateRequest();
			request.Command = 0x04;

			var response = request.SendRequest((byte) mode);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to set working mode");
			}
		}

		public SolidColorBrush GetCheckEngineColor(IList<IEcuParameter> errorStatusParameters)
		{

			// Red outranks yellow. One parameter with value 4, 5, 6, 7 or 9 gives red even if
			// others would give yellow; 3, 8 or 0xFE give yellow. Anything else, including an
			// empty list, gives white.
			if (errorStatusParameters.Any(x => x.Value == 0x04 || x.Value == 0x05 || x.Value == 0x06 || x.Value == 0x07 || x.Value == 0x09))
			{
				return (SolidColorBrush)Application.Current.Resources["StrongRedColorBrush"];
			}

			if (errorStatusParameters.Any(x => x.Value == 0x03 || x.Value == 0x08 || x.Value == 0xFE))
			{
				return (SolidColorBrush) Application.Current.Resources["StrongYellowColorBrush"];
			}

			return Brushes.White;
		}

		public void SwitchInjectors(bool state, int? injector = null)
		{
			IEcuRequest request = Connection.CreateRequest();
			request.Command = 0x06;

			// With no injector the byte is 0xAA for on and 0x00 for off. Otherwise the number and
			// a 1 or 0 are joined and parsed as hex, so injector 3 on is "31" = 0x31. Numbers 10
			// and up make three digits and byte.Parse throws OverflowException.
			var commandPayload = injector == null
				? new byte[] { state ? (byte)0xAA : (byte)0x00 }
				: new byte[] { state ? byte.Parse($"{injector}1", NumberStyles.HexNumber) : byte.Parse($"{injector}0", NumberStyles.HexNumber) };

			// Three attempts. Any reply is validated and ends the method; a third missing reply
			// throws.
			for (var i = 1; i <= 3; i++)
			{
				var response = request.SendRequest(commandPayload);
				if (response != null)
				{
					response.Validate();
					return;
				}

				if (i > 2) throw new Exception("Unable to set injector state");
			}
		}

		public void RestartDevice()
		{
			var request = Connection.CreateRequest();
			request.Command = 0x11;

			// Payload DD DD on command 0x11. After a reply the method waits one second, validates
			// and publishes Connected again; with no reply nothing happens.
			var response = request.SendRequest(0xDD, 0xDD);
			if (response != null)
			{
				Thread.Sleep(1000);
				response.Validate();
				OnConnected();
			}
		}

		public void ResetDefaults()
		{
			// The timeout is static on TgStreamInputPacket, so it is raised to 3000 for this one
			// request and set back to 600 afterwards.
			TgStreamInputPacket.Timeout = 3000;

			var request = Connection.CreateRequest();
			// Same command code as RestartDevice, but with an empty payload.
			request.Command = 0x11;

			var response = request.SendRequest();
			TgStreamInputPacket.Timeout = 600;
			if (response != null)
			{
				response.Validate();
				// Success needs exactly one data byte equal to 0xFE; anything else throws even
				// though validation passed.
				if (response.Data.Count != 1 || response.Data[0] != 0xFE)
					throw new Exception("Unable to reset defaults");
				OnConnected();
			}
			else
			{
				throw new Exception("Unable to reset defaults");
			}
		}

		public void ClearElementErrors()
		{
			var request = Connection.CreateRequest();
			request.Command = 0xF1;

			var response = request.SendRequest(0x01);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to clear elements errors");
			}
		}

		public void ResetActions()
		{
            var request = Connection.CreateRequest();
            request.Command = 0xF5;

            var response = request.SendRequest(0x01);
            if (response != null)
            {
                response.Validate();
            }
            else
            {
                throw new Exception("Unable to reset actions");
            }
        }

		public void ResetByCommand(byte command, params byte[] payload)
		{
			// General form of the clear and reset methods in this class: any command and payload,
			// with a missing reply thrown as an exception.
			var request = Connection.CreateRequest();
			request.Command = command;

			var response = request.SendRequest(payload);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to reset");
			}
		}

		public void StopAdaptation()
		{
			// When the device cannot be queried, the adaptation icon is still reset without
			// sending anything.
			if (CanQuery)
			{
				var request = Connection.CreateRequest();
				request.Command = 0x23;

				// Payload 07 01 on command 0x23. The reply is not validated, and any reply resets
				// the icon; no reply leaves it unchanged.
				var response = request.SendRequest(0x07, 0x01);
				if (response != null)
				{
					CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(true);

				}
			}
			else
			{
				CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(true);

			}
		}

		public void SetAdaptationProgress(byte command, IList<IEcuParameter> parameters, params byte[] payload)
		{
			var request = Connection.CreateRequest();
			request.Command = command;

			var response = request.SendRequest(payload);
			if (response != null)
			{
				response.Validate();

				// Only this command's parameters are updated, and only where the response holds
				// their byte range; the rest keep their old values.
				foreach (var parameter in parameters.Where(x => x.Command == command))
				{
					try
					{
						if (parameter.Command != command)
							continue;

						if (response.CanGetValue(parameter.Index, parameter.Size))
						{
							parameter.Value = response.GetValue(parameter.Index, parameter.Size);
						}

					}
					catch (Exception ex)
					{
						throw new Exception("Unable to parse parameter value: " + parameter, ex);
					}
				}


				var adaptationProgress = parameters.FirstOrDefault(x => x.Key == "adaptation_progress_status");



				if (adaptationProgress != null)
				{
					// A status above 1 passes false to the icon callback; 0, 1 or a missing status
					// parameter pass true.
					if (adaptationProgress.Value > 1)
					{
						CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(false);
					}
					else
					{
						CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(true);
					}

				}
				else
				{
					
					CommunicationStatusViewModel.ColorAdaptationIcon?.Invoke(true);

				}
			}
			else
			{
				throw new Exception("Cant set adaptation progress");
			}
		}

		public void ClearErrorStatus(IList<IEcuParameter> parameters, MtObservableCollection<DiagnosticErrorParamter> errors)
		{
			var request = Connection.CreateRequest();
			request.Command = 0xF3;

			// Sends 0x01 on command 0xF3; the parameter and error lists passed in are not touched.
			var response = request.SendRequest(0x01);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to clear elements errors");
			}

		}

		public void ClearFuelPoints()
		{
			var request = Connection.CreateRequest();
			request.Command = 0x0D;

			var response = request.SendRequest(0x01);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to clear fuel points");
			}
		}

		public void SetVehicleInfo(string vehicleNumber, uint mileage, DateTime installDate)
		{
			if (vehicleNumber == null)
				throw new ArgumentNullException("vehicleNumber");

			// Four to ten ASCII letters or digits. Anything else, including spaces, throws before
			// the device is contacted.
			if (Regex.IsMatch(vehicleNumber, @"^[A-Za-z0-9]{4,10}$") == false)
			{
				throw new Exception("Invalid format");
			}
			var request = Connection.CreateRequest();
			request.Command = 0x15;

			// Reads the current record first. The reply must exist and validate; its trimmed data
			// is not used afterwards.
			var response = request.SendRequest();
			if (response == null)
			{
				throw new Exception("Unable to get vehicle number");
			}

			response.Validate();
			response.Data.RemoveRange(0, 8);

			var vehicleNumberBytes = Encoding.ASCII.GetBytes(vehicleNumber).ToList();
			var freeBytes = 0;

			// Devices with function version below 1 use an 8-byte number slot; newer ones use 10
			// bytes, with the last two placed after the date.
			if (IsFunctionVersionLower())
			{
				freeBytes = 8 - vehicleNumberBytes.Count;
			}
			else
			{
				freeBytes = 10 - vehicleNumberBytes.Count;
			}

			// Shorter numbers are padded with zero bytes. A 9- or 10-character number on an older
			// device gets no padding and is cut to 8 by the Take below.
			if (freeBytes > 0)
			{
				for (var i = 0; i < freeBytes; i++)
				{
					vehicleNumberBytes.Add(0x00);
				}
			}

			// Record layout: bytes 0–7 number, 8–11 mileage, 12–13 year, 14 month, 15 day, then on
			// newer devices bytes 16–17 for characters 9 and 10. For example, "AB1234" with
			// mileage 1000 on a newer device starts 41 42 31 32 33 34 00 00 00 00 03 E8 and ends
			// 00 00.
			List<byte> payload = vehicleNumberBytes.Take(8).ToList();

			// Reverse turns BitConverter's little-endian bytes into most-significant-first order.
			payload.AddRange(BitConverter.GetBytes(mileage).Reverse());
			payload.AddRange(BitConverter.GetBytes((short)installDate.Year).Reverse());
			payload.Add((byte)(installDate.Month));
			payload.Add((byte)(installDate.Day));

			if (IsFunctionVersionLower() == false)
			{
				payload.Add(vehicleNumberBytes[8]);
				payload.Add(vehicleNumberBytes[9]);
			}

			// Three attempts. Unlike most setters the reply is not validated; only its Error is
			// checked.
			response = request.SendRequestRetry(3, payload.ToArray());

			if (response != null)
			{
				if (response.Error != null)
				{
					throw new Exception($"Unable to set vehicle number: {response.Error}");
				}

			}
			else
			{
				throw new Exception("Unable to set vehicle number");
			}
				
		}

		/// <summary>
		/// True only when the device is queryable, its info refreshes and its FunctionVersion is
		/// below 1. Any exception, including a null Instance, gives false. Each call refreshes
		/// device info over the link, so SetVehicleInfo does this twice.
		/// </summary>
		public static bool IsFunctionVersionLower()
		{
			try
			{
				if (Instance.CanQuery)
				{
					var deviceInfo = Instance.GetDeviceInfo();
					if (deviceInfo != null)
					{
						var deviceVersion = deviceInfo.FunctionVersion;
						var minVersion = AppSettings.GetValue<ushort>("function_version");

						if (deviceInfo.FunctionVersion < 1)
						{
							return true;
						}

						return false;
					}
				}
			}
			catch
			{
			}

			return false;
		}


		/// <summary>
		/// Never throws. Any failure returns the VehicleInfo as filled so far, which may still hold
		/// its defaults.
		/// </summary>
		public VehicleInfo GetVehicleInfo()
		{
			var vehicleInfo = new VehicleInfo();

			try
			{
				var request = Connection.CreateRequest();
				request.Command = 0x15;

				// Up to eight attempts for this read.
				var response = request.SendRequestRetry(8);

				if (response == null)
				{
					throw new Exception("Unable to get vehicle number");
				}

				response.Validate();

				var minVersion = AppSettings.GetValue<ushort>("function_version");

				

				if (IsFunctionVersionLower())
				{
					// Zero bytes are dropped anywhere in the slot, not only as trailing padding,
					// and the rest is decoded as UTF-8.
					var vehicleNumberBytes = response.Data
						.Take(8) 
						.Where(x => x != 0)
						.ToArray();

					vehicleInfo.VehicleNumber = System.Text.Encoding.UTF8.GetString(
						vehicleNumberBytes,
						0,
						vehicleNumberBytes.Length);
				}
				else
				{
					var vehicleNumberBytes = response.Data
						.Take(8)
						.Where(x => x != 0).ToList();

					// Newer devices keep characters 9 and 10 in bytes 16 and 17, after the date,
					// the same layout SetVehicleInfo writes.
					var vehicleNumberBytes2 = response.Data
						.Skip(16)
						.Take(2)
						.Where(x => x != 0).ToList();

					vehicleNumberBytes.AddRange(vehicleNumberBytes2);

					byte[] temp = vehicleNumberBytes.ToArray();

					vehicleInfo.VehicleNumber = System.Text.Encoding.UTF8.GetString(
						temp,
						0,
						temp.Length);
				}
	


				try
				{
					// Fields are big-endian, so each slice is reversed before BitConverter. A
					// short response throws here and is swallowed, leaving mileage and date unset.
					vehicleInfo.Mileage = BitConverter.ToUInt32(response.Data.Skip(8).Take(4).Reverse().ToArray(), 0);

					var installDateYear = BitConverter.ToInt16(response.Data.Skip(12).Take(2).Reverse().ToArray(), 0);
					var installDateMonth = response.Data[14];
					var installDateDay = response.Data[15];
					// A zero year, month or day means no stored date, and today is used instead.
					// An out-of-range month or day throws and is swallowed.
					if (installDateYear > 0 && installDateMonth > 0 && installDateDay > 0)
					{
						vehicleInfo.InstallDate = new DateTime(installDateYear, installDateMonth, installDateDay);
					}
					else
					{
						vehicleInfo.InstallDate = DateTime.Today;
					}
				}
				catch (Exception)
				{
				
				}

			}
			catch
			{
				// do nothing
			}

			return vehicleInfo;
		}

		/// <summary>
		/// Makes up to three single attempts and tracks SignalQuality. A reply with command 0 and
		/// no data counts as empty and is retried, and send exceptions are swallowed as no reply. A
		/// good reply restores quality to 5, and an empty or missing final reply lowers it by one.
		/// Starting from 5, five failed reads in a row close the connection and mark it lost; one
		/// good reply in between resets to 5.
		/// </summary>
		private IEcuResponse SenRequestRetry(IEcuRequest request, params byte[] payload)
		{
			IEcuResponse response = null;

			try
			{
				for (var i = 0; i < 3; i++)
				{
					
					response = request.SendRequestRetry(1, payload);

					if (response != null)
					{
						if (response.Command == 0 && response.Data.Count == 0)
						{
							continue;
						}
						else
						{
							if (SignalQuality != 5)
							{
								SignalQuality = 5;
								OnConnectionStateChanged();
							}

							break;
						}

					}
				}

			}
			catch
			{
				// do nothing		
			}

			if (response == null
				|| (response.Command == 0
				&& response.Data.Count == 0))
			{
				SignalQuality--;

				// At zero, the state event comes from the closing branch below, and only while the
				// connection is open.
				if (SignalQuality > 0)
				{
					OnConnectionStateChanged();
				}
			}

			if (SignalQuality == 0
				&& Connection.State == System.Data.ConnectionState.Open)
			{
				Connection.Close();
				IsConnectionLost = true;

				OnDisconnected();
				OnConnectionStateChanged();
			}

			return response;
		}

		public void ClearGasPoints()
		{
			var request = Connection.CreateRequest();
			request.Command = 0x0E;

			var response = request.SendRequest(0x01);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to clear gas points");
			}
		}

		public void SetParameters(byte command, IEnumerable<IEcuParameter> parameters, params byte[] data)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			var request = Connection.CreateRequest();
			request.Command = command;


			// The payload is the optional prefix bytes, then every known parameter of this command
			// in Index order, big-endian in 1, 2 or 4 bytes. Prefix 01, a size-1 value 5 and a
			// size-2 value 300 give 01 05 01 2C; size 0 adds nothing.
			var bytes = new List<byte>();
			if (data != null)
			{
				bytes.AddRange(data);
			}

			foreach (var parameter in parameters.OrderBy(x => x.Index))
			{
				if (parameter.Command != command || parameter.IsUnknown)
					continue;

				if (parameter.Size == 1)
				{
					bytes.Add((byte)parameter.Value);
				}

				if (parameter.Size == 2)
				{
					var valueBytes = BitConverter.GetBytes((short) parameter.Value);
					bytes.AddRange(valueBytes.Reverse());
				}

				if (parameter.Size > 2)
				{
					// Any size above 2 is written as 4 bytes.
					var valueBytes = BitConverter.GetBytes((int) parameter.Value);
					bytes.AddRange(valueBytes.Reverse());
				}
			}

			var response = request.SendRequest(bytes.ToArray());
			if (response != null)
			{
				response.Validate();
				// A first reply byte of 0xFE means the write was accepted.
				if (response.Data[0] == 0xFE)
					return;

				// These commands are accepted when the reply data matches the sent payload byte
				// for byte.
				if (request.Command == 0x1b || request.Command == 0x19 || request.Command == 0x1a
						|| request.Command == 0x1f || request.Command == 0x20 || request.Command == 0x21)
				{
					if (response.Data.SequenceEqual(bytes))
						return;
				}

				// For these commands any validated reply is accepted; all other results throw with
				// the first reply byte.
				if (request.Command == 0xF5 || request.Command == 0x1e || request.Command == 0x22 || request.Command == 0x23 || request.Command == 0xF9)
				{
					return;
				}

				throw new Exception("Unable to set parameters: Unknown result"+response.Data[0]);
			}
			else
			{
				throw new Exception("Unable to set parameters");
			}
		}

		public void GetCommandParameters(byte command, IList<IEcuParameter> parameters, params byte[] payload)
		{

			lock (_readLock)
			{
				// When the command is unsupported at this function version, every passed
				// parameter, not only this command's, is disabled and marked unknown, and nothing
				// is sent.
				if (!EqualFunctionVersion(command))
				{
					parameters.ForEach((x) => { x.IsEnabled = false; });
					parameters.ForEach((x) => { x.IsUnknown = true; });
					return;
				}

				if (parameters == null)
					throw new ArgumentNullException("parameters");

				var request = Connection.CreateRequest();
				request.Command = command;

				var response = request.SendRequestRetry(3, payload);
				AddProgressValue(0.01);

				if (response == null)
				{
					throw new Exception("Unable to get command response");
				}

				response.Validate();

				// Except for 0x1b, 0x13, 0x14 and 0x21, a reply longer than the sum of declared
				// sizes carries bytes the parameter table does not describe.
				if (command != 0x1b
					&& command != 0x13
					&& command != 0x14
					&& command != 0x21)
				{
					var commandParametersSize = parameters
						.Where(x => x.Command == command)
						.Sum(x => x.Size);

					if (response.Data.Count > commandParametersSize)
					{
						var freeByteIndexes = response.GetFreeBytes(parameters.Where(x => x.Command == command));
						for (var i = 0; i < freeByteIndexes.Length; i++)
						{
							var freeByteIndex = freeByteIndexes[i];
							if (freeByteIndex != null)
							{
								// Each spare byte gets a disabled one-byte placeholder keyed
								// UNKNOWN1, UNKNOWN2… by its position in the free-byte array. Its
								// Id is one above the current maximum.
								parameters.Add(new EcuParameter
								{
									Command = command,
									Divider = 0m,
									Index = i,
									Size = 1,
									IsActive = false,
									IsEnabled = false,
									Id = parameters.Max(x => x.Id) + 1,
									Key = $"UNKNOWN{i + 1}",
									Value = 0,
								});
							}
						}

						// Raised once per read when spare bytes exist, after the placeholders are
						// added.
						InvalidFirmwareNotification.UpgradeAura();
					}
				}

				// The Where is lazy, so the loop below also visits placeholders added just above.
				var parametersList =
					parameters
						.Where(x => x.Command == command);


				foreach (var parameter in parametersList)
				{
					
					try
					{
						if (parameter.Command != command)
							continue;

						// A readable parameter becomes enabled and known. One whose bytes are
						// missing from the reply is disabled, marked unknown and raises the other
						// firmware notice.
						if (response.CanGetValue(parameter.Index, parameter.Size))
						{
							parameter.IsEnabled = true;
							parameter.IsUnknown = false;
							parameter.Value = response.GetValue(parameter.Index, parameter.Size);
						}
						else
						{
							parameter.IsEnabled = false;
							parameter.IsUnknown = true;
							InvalidFirmwareNotification.UpgradeStyx();
							continue;
						}

						// Command 27 (0x1b) keeps every readable parameter enabled whatever its
						// value.
						if (command == 27)
						{
							parameter.IsEnabled = true;
							continue;
						}

						if (parameter.Key != "engine_type"
						&& parameter.Key != "gas_type"
						&& parameter.Key != "gas_level_sensor_param")
						{
							// Zero and the minimum 16- and 32-bit values (-32768, -2147483648)
							// disable a parameter; the three keys listed are exempt and keep their
							// enabled state.
							if (parameter.Value == 0 && parameter.Size == 1)
							{
								parameter.IsEnabled = false;
							}
							else
							{
								if (parameter.Value == 0
									|| parameter.Value == -32768
									|| parameter.Value == -2147483648)
								{
									parameter.IsEnabled = false;
								}
							}
						}

					}
					catch (Exception ex)
					{
						throw new Exception("Unable to parse parameter value: " + parameter, ex);
					}
				}

				if (command == 0x08)
				{
					try
					{
						if (response.Data.Count > 27)
						{
							// Mask 0x55 keeps bits 0, 2, 4 and 6; a byte 0xFF gives 0x55 = 85.
							// This is compared with the Maximum of the injcheckboxes parameter:
							// above raises one notice, below the other, equal neither.
							var injectorBits = response.Data[27] & 0x55;
							var injectorCheckboxes = parameters.FirstOrDefault(x => x.Key == "injcheckboxes");

							if (injectorBits > injectorCheckboxes.Maximum)
							{
								InvalidFirmwareNotification.UpgradeAura();
							}
							else if (injectorBits < injectorCheckboxes.Maximum)
							{
								InvalidFirmwareNotification.UpgradeStyx();
							}
						}
					}
					catch
					{
						// A missing injcheckboxes parameter throws inside this block and is only
						// logged.
						ExceptionExtensions.WriteExceptionToLine(MethodBase.GetCurrentMethod());
					}
				}
			}
		}

		public void GetParameters(byte command, IList<IEcuParameter> parameters, params byte[] payload)
		{
			lock (_readLock)
			{
				if (!EqualFunctionVersion(command))
				{
					parameters.ForEach((x) => { x.IsEnabled = false; });
					parameters.ForEach((x) => { x.IsUnknown = true; });
					return;
				}

				if (parameters == null)
					throw new ArgumentNullException("parameters");

				var request = Connection.CreateRequest();
				request.Command = command;

				// Goes through SenRequestRetry, so repeated failures here lower SignalQuality and
				// can close the connection.
				var response = SenRequestRetry(request, payload);

				if (response == null)
				{
					throw new Exception("Unable to get parameters");
				}

				response.Validate();

				// Lighter than GetCommandParameters: no placeholders and no enable flags. Values
				// whose bytes are missing keep their previous value.
				foreach (var parameter in parameters
					.Where(x => x.Command == command))
				{
					try
					{
						if (parameter.Command != command)
							continue;

						if (response.CanGetValue(parameter.Index, parameter.Size))
							parameter.Value = response.GetValue(parameter.Index, parameter.Size);
					}
					catch (Exception ex)
					{
						throw new Exception("Unable to parse parameter value: " + parameter, ex);
					}
				}
			}
		}

		public void GetFrameParameters(byte command, IList<IEcuParameter> parameters, ref bool showFreezeFrameGrid, params byte[] payload)
		{
			// Not locked. An unsupported command returns quietly and leaves showFreezeFrameGrid as
			// passed.
			if (!EqualFunctionVersion(command))
			{
				return;
			}

			if (parameters == null)
				throw new ArgumentNullException("parameters");

			var request = Connection.CreateRequest();
			request.Command = command;

			var response = request.SendRequestRetry(3, payload);
			if (response == null)
			{
				throw new Exception("Unable to get parameters");
			}

			response.Validate();

			// A two-byte reply carries no frame values, and the flag stays as passed.
			if (response.Data.Count == 2)
			{
				return;
			}

			foreach (var parameter in parameters
				.Where(x => x.Command == command))
			{
				try
				{
					if (parameter.Command != command)
						continue;

					if (response.CanGetValue(parameter.Index, parameter.Size))
					{
						parameter.Value = response.GetValue(parameter.Index, parameter.Size);
					}
					else
					{
						// Unlike GetParameters, missing bytes reset the value to 0 instead of
						// keeping the old one.
						parameter.Value = 0;
					}

				}
				catch (Exception ex)
				{
					throw new Exception("Unable to parse parameter value: " + parameter, ex);
				}
			}

			showFreezeFrameGrid = true;
		}

		public MtObservableCollection<DiagnosticErrorParamter> GetDiagnosticErrorCodes(
			byte command,
			IList<IEcuParameter> parameters,
			MtObservableCollection<DiagnosticErrorParamter> errors,
			params byte[] payload)
		{
			lock (_readLock)
			{
				if (!EqualFunctionVersion(command))
				{
					return errors;
				}

				if (errors == null)
					throw new ArgumentNullException("errors");

				var request = Connection.CreateRequest();
				request.Command = command;

				var response = request.SendRequestRetry(3, payload);

				if (response == null)
				{
					throw new Exception("Unable to get parameters");
				}

				response.Validate();

				// Each non-zero data byte becomes one error entry, so repeated bytes give repeated
				// entries. A byte not defined in DiagnosticError is recorded as UnknownError with
				// its raw code and the UnknownError parameter; per-byte failures are swallowed.
				foreach (var data in response.Data)
				{
					try
					{
						if (data != 0x00)
						{
							if (Enum.IsDefined(typeof(DiagnosticError), Convert.ToInt32(data)))
							{
								var errorCode = (DiagnosticError)Convert.ToInt32(data);

								var parameter = parameters.FirstOrDefault(x => x.Key == errorCode.ToString());


								// The collection is changed on the UI dispatcher thread, and
								// Invoke waits until the add is done.
								Application.Current.Dispatcher.Invoke(new Action(() =>
								{
									errors.Add(new DiagnosticErrorParamter(
									command,
									errorCode.ToString(),
									Convert.ToInt32(data),
									errorCode, parameter)); ;
								}));

							}
							else
							{
								var parameter = parameters.FirstOrDefault(x => x.Key == DiagnosticError.UnknownError.ToString());
								Application.Current.Dispatcher.Invoke(new Action(() =>
								{
									errors.Add(new DiagnosticErrorParamter(
									command,
									DiagnosticError.UnknownError.ToString(),
									Convert.ToInt32(data),
									DiagnosticError.UnknownError, parameter)); ;
								}));


							}

						}

					}
					catch
					{

					}

				}
			}
			return errors;

		}

		public MtObservableCollection<DiagnosticErrorParamter> GetDiagnosticCodes(byte command, IList<IEcuParameter> parameters,
			MtObservableCollection<DiagnosticErrorParamter> errors, params byte[] payload)
		{
			if (!EqualFunctionVersion(command))
			{
				return errors;
			}

			if (errors == null)
				throw new ArgumentNullException("errors");

			var request = Connection.CreateRequest();
			request.Command = command;

			// Not locked, unlike GetDiagnosticErrorCodes, and reads through SenRequestRetry, so
			// failures count against SignalQuality.
			var response = SenRequestRetry(request, payload);

			if (response == null)
			{
				throw new Exception("Unable to get parameters");
			}

			response.Validate();

			var commandParametersSize = parameters
				.Where(x => x.Command == command)
				.Sum(x => x.Size);

			// Spare bytes become enabled placeholder parameters keyed unknownerror1,
			// unknownerror2…. When the error list has no entry at that position yet, an
			// UnknownError entry is added whose code argument is the byte position.
			if (response.Data.Count > commandParametersSize)
			{
				var freeByteIndexes = response.GetFreeBytes(parameters.Where(x => x.Command == command));
				for (var i = 0; i < freeByteIndexes.Length; i++)
				{
					var freeByteIndex = freeByteIndexes[i];
					if (freeByteIndex != null)
					{
						parameters.Add(new EcuParameter
						{
							Command = command,
							Divider = 0m,
							Index = i,
							Size = 1,
							IsActive = true,
							IsEnabled = true,
							Id = parameters.Max(x => x.Id) + 1,
							Key = $"unknownerror{i + 1}",
							Value = 0,
							Title = "title.unknownerror"
						});

						if (errors.ElementAtOrDefault(i) == null)
						{
							// Invoke is synchronous, so the closure reads the current value of i.
							Application.Current.Dispatcher.Invoke(new Action(() =>
							{
								errors.Add(new DiagnosticErrorParamter(
									command,
									$"unknownerror{i + 1}",
									i, DiagnosticError.UnknownError, 1000));
							}));
						}
					}
				}

				InvalidFirmwareNotification.UpgradeAura();
			}

			foreach (var parameter in parameters
				.Where(x => x.Command == command))
			{
				try
				{
					if (parameter.Command != command)
						continue;

					if (response.CanGetValue(parameter.Index, parameter.Size))
					{
						parameter.IsEnabled = true;
						parameter.IsUnknown = false;
						parameter.Value = response.GetValue(parameter.Index, parameter.Size);
					}
					else
					{
						parameter.IsEnabled = false;
						parameter.IsUnknown = true;
						InvalidFirmwareNotification.UpgradeStyx();
					}
				}
				catch (Exception ex)
				{
					throw new Exception("Unable to parse parameter value: " + parameter, ex);
				}
			}

			// Links each error to the parameter with the same key, as its action, counter status
			// or error status model depending on the command.
			SetDiagnose(command, parameters, errors, response);

			return errors;

		}

		/// <summary>
		/// Command 0xF5 fills ActionModel, 0xF4 CounterStatusModel and 0xF3 ErrorStatusModel. Other
		/// commands, and errors with no matching key, are left unchanged; the response argument is
		/// not read.
		/// </summary>
		private static void SetDiagnose(byte command, IList<IEcuParameter> parameters,
			MtObservableCollection<DiagnosticErrorParamter> errors, IEcuResponse response)
		{


			foreach (var error in errors)
			{
				var parameter = parameters.FirstOrDefault(x => x.Command == command && error.Key == x.Key);

				if (parameter != null)
				{
					if (command == 0xF5)
					{
						error.ActionModel = parameter;
					}

					if (command == 0xF4)
					{
						error.CounterStatusModel = parameter;
					}
				
					if (command == 0xF3)
					{
						error.ErrorStatusModel = parameter;
					}
				}
			}
		}

		public void ResetCurrentTime()
		{
			var request = Connection.CreateRequest();
			request.Command = 0x12;

			// Sub-command 0x06 on command 0x12, followed by four zero bytes.
			var response = request.SendRequest(0x06, 0x00, 0x00, 0x00, 0x00);
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to reset current time");
			}
		}

		public void ResetEtalonTime(int seconds = 0)
		{
			// Sub-command 0x05, then the seconds as four big-endian bytes: 3600 becomes 05 00 00
			// 0E 10. Negative input wraps through the uint cast.
			var payload = BitConverter.GetBytes((uint)seconds).Reverse().ToList();

			payload.Insert(0, 0x05);

			var request = Connection.CreateRequest();
			request.Command = 0x12;

			var response = request.SendRequest(payload.ToArray());
			if (response != null)
			{
				response.Validate();
			}
			else
			{
				throw new Exception("Unable to reset etalon time");
			}
		}

		public void SetServiceTime(long serviceLeft, bool gasSupply)
		{
			var request = Connection.CreateRequest();
			request.Command = 0x12;

			var payload = new List<byte>();
			payload.Add(0x04);
			// Hours are multiplied by 3600 into seconds and written most-significant byte first
			// after sub-command 0x04. One flag byte follows, 0x01 when gasSupply is set.
			payload.AddRange(BitConverter.GetBytes((uint) serviceLeft*3600).Reverse());
			payload.Add((byte) (gasSupply ? 0x01 : 0x00));

			var response = request.SendRequest(payload.ToArray());
			if (response != null)
			{
				response.Validate();

			}
			else
			{
				throw new Exception("Unable to set service time");
			}
		}

		public IDevice GetDeviceInfo()
		{
		
			// Throws with no connection and returns null when the refresh fails. Otherwise it
			// returns the connection itself, which carries the device data; a connection that is
			// not an EcuConnection makes the cast throw.
			if (Connection == null)
			{
				throw new Exception("Invalid connection");
			}

			if (!((EcuConnection) Connection).UpdateDeviceInfo())
			{
				return null;
			}

			return (EcuConnection) Connection;
		}

		public IDeviceVersion GetMapInfo()
		{
			var request = Connection.CreateRequest();
			request.Command = 0xFC;

			var response = request.SendRequest();
			if (response == null)
			{
				return null;
			}

			if (response.Error != null)
			{
				return null;
			}

			try
			{
				// Six data bytes form three major.minor pairs in the order hardware, firmware,
				// boot. Fewer bytes throw and end in null.
				var firmwareVersion = new Version(response.Data[2], response.Data[3]);
				var bootVersion = new Version(response.Data[4], response.Data[5]);
				return new DeviceVersion(
					new Version(response.Data[0], response.Data[1]),
					new Version(response.Data[2], response.Data[3]),
					new Version(response.Data[4], response.Data[5])
					);
			}
			catch (Exception)
			{

			}

			return null;
		}

		public IDeviceVersion GetPultInfo()
		{
			var request = Connection.CreateRequest();
			request.Command = 0xFA;

			var response = request.SendRequest();
			if (response == null)
			{
				return null;
			}

			if (response.Error != null)
			{
				return null;
			}

			// Same six-byte layout as GetMapInfo, requested with command 0xFA.
			try
			{
				var firmwareVersion = new Version(response.Data[2], response.Data[3]);
				var bootVersion = new Version(response.Data[4], response.Data[5]);
				return new DeviceVersion(
					new Version(response.Data[0], response.Data[1]),
					new Version(response.Data[2], response.Data[3]),
					new Version(response.Data[4], response.Data[5])
					);
			}
			catch (Exception)
			{

			}

			return null;
		}

		public GasInjector GetInjectorModel()
		{
			var parameters = ServiceLocator.Current.GetInstance<IEcuParameterService>()
				.GetCommandParameters(EcuCommand.StageOneParameters).ToList();

			// Reads the parameter set with command 0x08 under the read lock, then matches an
			// injector Id against the valve_type value. A missing parameter or no match gives the
			// default.
			GetParameters(0x08, parameters);

			var injectorId = parameters.FirstOrDefault(x => x.Key == "valve_type")?.Value;

			return ParameterTypeService.Injectors.FirstOrDefault(x => x.Id == injectorId);

		}

		#region Hard Reset

		public bool HardReset(string serialPort1)
		{
			try
			{
				// The flag is raised first and cleared in finally, where Connect is also attempted
				// whatever the outcome.
				IsDisabledTimer = true;

				var timeout = AppSettings.GetValue("reset_t2", 30);
				var packet = AppSettings.GetValue("reset_packet", "U");

				// The ECU connection is closed before the named port is opened directly at 9600
				// baud, 8 data bits, no parity, one stop bit.
				Disconnect();

				using (var serialPort = new System.IO.Ports.SerialPort())
				{
					serialPort.PortName = serialPort1;
					serialPort.BaudRate = 9600;
					serialPort.StopBits = StopBits.One;
					serialPort.Parity = Parity.None;
					serialPort.DataBits = 8;

					serialPort.Open();

					var timeoutStart = DateTime.Now;
					// For up to reset_t2 seconds (default 30), the reset packet is sent every 100
					// ms for 4 seconds, then one read is tried. A non-fault packet ends the loop
					// early; if time runs out, the version query below still runs.
					while (DateTime.Now - timeoutStart < TimeSpan.FromSeconds(timeout))
					{
						var start = DateTime.Now;

						while (DateTime.Now - start < TimeSpan.FromSeconds(4))
						{
							serialPort.SendPacket(HardResetPacket.Create(packet));
							Thread.Sleep(100);
						}

						var inputPacket = serialPort.ReceivePacket<TgStreamInputPacket>();
						if (inputPacket != null && !inputPacket.IsFault)
						{
							break;
						}
					}




					// Output packet 2 is tried three times, and the first reply decides: payload
					// bytes 6 and 7 equal to 0.0 return true, any other version false. Three
					// missing replies end in TimeoutException.
					for (var i = 0; i < 3; i++)
					{
						serialPort.SendPacket(TgStreamOutputPacket.Create(2));

						var inputPacket = serialPort.ReceivePacket<TgStreamInputPacket>();
						if (inputPacket != null)
						{
							var versionBytes = new Version(inputPacket.Payload[6], inputPacket.Payload[7]);
							if (versionBytes.Major == 0 && versionBytes.Minor == 0)
							{
								return true;
							}
							else
							{
								return false;
							}
						}

						Thread.Sleep(500);
					}
				}


				throw new TimeoutException();
			}
			finally
			{
				IsDisabledTimer = false;
				Connect();
			}


		}

		#endregion

		public void Connect()
		{
			if (CanConnect)
			{
				// Does nothing unless CanConnect. It opens the connection, clears the lost flag,
				// then publishes the state event before Connected.
				Connection.Open();
				IsConnectionLost = false;

				OnConnectionStateChanged();
				OnConnected();
				ManualDisconnect = false;
			}
		}


		public void Disconnect()
		{
			if (CanDisconnect)
			{
				// ManualDisconnect is set before closing and IsConnectionLost is cleared, unlike
				// the close done in SenRequestRetry.
				ManualDisconnect = true;
				Connection.Close();
				IsConnectionLost = false;

				OnConnectionStateChanged();
				OnDisconnected();
			}
		}

		public IEnumerable<IEcuParameter> GetCurrentSettings()
		{
			if (!CanQuery)
				return Enumerable.Empty<IEcuParameter>();


			// Refreshes device info into _deviceInfo before reading.
			_deviceInfo = Instance.GetDeviceInfo();

			// Lambda, session and extra sensors 1–4 are left out entirely. Temperature and
			// pressure sensor groups are skipped below but still returned with their current
			// values.
			var parameters = ServiceLocator.Current.GetInstance<IEcuParameterService>()
				.Where(x => x.Command != (byte)EcuCommand.Lambda
							&& x.Command != (byte)EcuCommand.Session
							&& x.Command != (byte)EcuCommand.Live_Data_ExtraSensor_1_4).ToList();

			foreach (var commandGroup in parameters.GroupBy(x => x.Command))
			{
				if (commandGroup.Key == (byte) EcuCommand.TemperatureSensor
					|| commandGroup.Key == (byte)EcuCommand.PressureSensor)
					continue;

				// Payload by command: 0 for 0x0D, 0x0E, Activate, ErrorStatus and CounterStatus; 1
				// for 0x12; none otherwise.
				byte[] data = null;

				if (commandGroup.Key == 0x0D
					|| commandGroup.Key == 0x0E)
					data = new byte[] {0};

				if (commandGroup.Key == 0x12)
					data = new byte[] { 1 };

				if (commandGroup.Key == (byte) EcuCommand.Activate
					|| commandGroup.Key == (byte) EcuCommand.ErrorStatus
					|| commandGroup.Key == (byte) EcuCommand.CounterStatus)
					data = new byte[] {0};


				if (commandGroup.Key == (byte)EcuCommand.Andronic_Params)
				{
					for (var i = 0; i < 16; i++)
					{
						// Parameters sorted by Id are split into 16 pages of 16, each requested
						// with its page number 1 to 16, and a failed page is skipped. Places 16–31
						// go out with payload 02.
						var parametersPart = commandGroup.OrderBy(x => x.Id).Skip(i * 16).Take(16);

						try
						{
							GetParameters(commandGroup.Key, parametersPart.ToList(), (byte)(i + 1));
						}
						catch (Exception)
						{
							// do nothing
						}
					}
				}
				else if (commandGroup.Key == (byte) EcuCommand.Live_Data_ExtraSensor_5_20)
				{
					for (var i = 0; i < 16; i++)
					{
						var parametersPart = commandGroup.OrderBy(x => x.Id).Skip(i*16).Take(16);

						try
						{
							GetParameters(commandGroup.Key, parametersPart.ToList(), new byte[] {(byte) (i + 1)});
						}
						catch (Exception)
						{
							// do nothing
						}
					}


				}
				else
				{
					// Up to five attempts; the first call that does not throw ends the loop.
					// Placeholders added for spare bytes land in the temporary list from ToList,
					// not in the returned collection.
					for (var i = 0; i < 5; i++)
					{
						try
						{
							if (commandGroup.Key == (byte) EcuCommand.StageOneParameters
								|| commandGroup.Key == (byte) EcuCommand.StageTwoParameters
								|| commandGroup.Key == (byte) EcuCommand.UserLevel_1_Parameters
								|| commandGroup.Key == 0xF5)
							{
								GetCommandParameters(commandGroup.Key, commandGroup.ToList(), data);
							}
							else
							{
								GetParameters(commandGroup.Key, commandGroup.ToList(), data);
							}

							break;
						}
						catch (Exception)
						{
							// do nothing
						}
					}

					// With exactly 32 entries, entries 16–31 are titled from entries 0–15 in group
					// order. Entry 16 takes entry 0's ValueDivided, for example "85 °C".
					if (commandGroup.Key == (byte) EcuCommand.TemperatureSensorList && commandGroup.Count() == 32)
					{
						for (var i = 16; i < 32; i++)
						{
							var parameter = commandGroup.ElementAt(i - 16);
							commandGroup.ElementAt(i).Title = $"{parameter.ValueDivided} °C";

						}
					}

					if (commandGroup.Key == (byte) EcuCommand.PressureSensorList && commandGroup.Count() == 32)
					{
						for (var i = 16; i < 32; i++)
						{
							var parameter = commandGroup.ElementAt(i - 16);
							commandGroup.ElementAt(i).Title = $"{parameter.ValueDivided} BAR";

						}
					}
				}
			}

			return parameters;
		}

		/// <summary>
		/// Raises <see cref="EcuConnectionStateEvent" /> event.
		/// </summary>
		internal void OnConnectionStateChanged()
		{
			// Snapshot of the connection, engine state and signal quality at the moment of
			// publishing.
			var args = new EcuConnectionStateArgs
			{
				Connection = Connection,
				EngineState = EngineState,
				SignalQuality = SignalQuality
			};

			_eventAggregator.GetEvent<EcuConnectionStateEvent>().Publish(args);
		}

		internal void OnConnected()
		{
			// Published with no payload; subscribers read state from the service.
			_eventAggregator.GetEvent<EcuConnectedEvent>().Publish(null);
		}
		private void OnDisconnected()
		{
			_eventAggregator.GetEvent<EcuDisconnecedEvent>().Publish(null);
		}

		/// <summary>
		/// Immutable holder for the three versions decoded by GetMapInfo and GetPultInfo.
		/// </summary>
		private class DeviceVersion : IDeviceVersion
		{
			public DeviceVersion(Version hardwareVersion, Version firmwareVersion, Version bootVersion)
			{
				HardwareVersion = hardwareVersion;
				FirmwareVersion = firmwareVersion;
				BootVersion = bootVersion;
			}

			public Version HardwareVersion { get; }

			public Version FirmwareVersion { get; }

			public Version BootVersion { get; }
		}
	}
}
