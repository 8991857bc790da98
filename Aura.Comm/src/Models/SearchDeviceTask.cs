using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Aura.Comm.Models.ECU;
using Aura.Comm.Resources;
using Aura.Core.Common;
using Aura.Core.Models;
using Aura.Core.Services;
using CommonServiceLocator;

namespace Aura.Comm.Models
{
	/// <summary>
	/// The Connect job: tries the default_serialport setting first, then every other port, opens
	/// the link at the default_baudrate setting (9600) and hands the first unit that answers to
	/// EcuControlService, whose connected event makes the screens read it. The message callbacks
	/// are optional.
	/// </summary>
	public class SearchDeviceTask : ProgressTask
	{
		public Action<string> InvokeMessages { get; set; }

		public Action<string> SetMessageAndProgressBar { get; set; }

		public Action<string> SetMessage { get; set; }

		public Action CloseMessages { get; set; }

		/// <summary>
		/// The progress bar runs by itself instead of following the reads of the unit.
		/// </summary>
		public bool UseFakeProgress { get; set; }

		protected override void OnExecute()
		{
			var controlService = (EcuControlService) ServiceLocator.Current.GetInstance<IEcuControlService>();
			EcuControlService.AddProgressValue = AddProgress;
			InvokeMessages?.Invoke(Strings.DeviceSearch);

			var ports = GetPorts();
			if (ports.Count == 0)
			{
				SetMessage?.Invoke(Strings.NoPortsFound);
				return;
			}

			var baudRate = CustomSettings.GetValue("default_baudrate", 9600);
			foreach (var port in ports)
			{
				SetMessage?.Invoke(string.Format("{0} {1}", Strings.Connecting, port));
				var connection = new EcuConnection(port, baudRate);
				try
				{
					connection.Open();
				}
				catch (Exception ex)
				{
					// Not a unit, or the port is busy: the port is released and the next one tried.
					LogService?.WriteLine(string.Format("{0}: {1}", port, ex.Message));
					connection.Dispose();
					continue;
				}

				SetMessageAndProgressBar?.Invoke(connection.IsBootLoader ? Strings.BootloaderMode : Strings.GatheringDeviceInformation);
				ResetProgress();
				controlService.IsConnectionLost = false;
				controlService.Connection = connection;
				SetMessage?.Invoke(connection.IsBootLoader ? Strings.UpdateFirmwareNotification : Strings.Connected);
				return;
			}

			SetMessage?.Invoke(Strings.DeviceNotFound);
		}

		protected override void OnFinished()
		{
			// The last message stays readable for a moment.
			Thread.Sleep(1000);
			CloseMessages?.Invoke();
		}

		private static List<string> GetPorts()
		{
			var ports = System.IO.Ports.SerialPort.GetPortNames().ToList();
			var defaultPort = CustomSettings.GetValue<string>("default_serialport", null);
			if (!string.IsNullOrEmpty(defaultPort))
			{
				ports.Remove(defaultPort);
				ports.Insert(0, defaultPort);
			}

			return ports;
		}

		private void ResetProgress()
		{
			Application.Current?.Dispatcher.Invoke(new Action(() =>
			{
				var progressBar = CommunicationModule.MessagesView?.ProgressBar;
				if (progressBar != null)
				{
					progressBar.Value = 0;
					progressBar.IsIndeterminate = UseFakeProgress;
				}
			}));
		}

		/// <summary>
		/// EcuControlService reports each parameter group read; the message's bar grows by the
		/// share given (of 1).
		/// </summary>
		private void AddProgress(double value)
		{
			Application.Current?.Dispatcher.Invoke(new Action(() =>
			{
				var progressBar = CommunicationModule.MessagesView?.ProgressBar;
				if (progressBar != null && !progressBar.IsIndeterminate)
				{
					progressBar.Value += value;
				}
			}));
		}
	}
}
