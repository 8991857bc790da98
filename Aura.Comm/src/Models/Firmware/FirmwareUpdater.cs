/*
 * Flashes a firmware file to the connected device and reports progress through the Progress<int>
 * base. WriteFirmware first checks the device against the file header. It then enters the
 * bootloader, clears flash and writes each record. Finally it confirms against the header CRC and
 * compares the version read after resetting the baud rate. GetFiles gathers the .bin files that
 * parse as firmware.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Comm.Models.ECU;
using Aura.Comm.Resources;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Services;
using Microsoft;
using CommonServiceLocator;

namespace Aura.Comm.Models.Firmware
{
	public class FirmwareUpdater : Progress<int>
	{
		#region Constructors

		public FirmwareUpdater(FirmwareFile model)
		{
			if (model == null) throw new ArgumentNullException("model");

			this.File = model;
		}

		#endregion Constructors

		public FirmwareFile File { get; }

		public bool IsSingleBaudRate { get; set; }

		/// <summary>
		/// Any failing step throws out of the method. The finally block still raises the connected
		/// and state-changed notifications and re-enables the service timer paused before entering
		/// the bootloader.
		/// </summary>
		public void WriteFirmware()
		{
			var bootloaderControl = new BootloadControl();

			try
			{
				bootloaderControl.ValidateWorkingState();

				var deviceInfo = bootloaderControl.ControlService.GetDeviceInfo();
				if (deviceInfo == null) throw new Exception(Strings.DeviceNotFound);

				if (deviceInfo.ProductId != File.Header.Product)
					throw new Exception(Strings.InvalidProduct);

				if (deviceInfo.MicroController != File.Header.Microcontroller)
					throw new Exception(Strings.InvalidEprom);

				((EcuControlService) bootloaderControl.ControlService).IsDisabledTimer = true;

				bootloaderControl.EnterBootloader();

				if (!this.IsSingleBaudRate)
				{
					bootloaderControl.ChangeBaudRate();
				}

				bootloaderControl.ClearFlash();

				// Progress starts at 0 and then carries each WriteRecord result. The last value is
				// what ConfirmWrite checks against the header CRC, so a file with no records
				// confirms with 0.
				ushort report = 0;
				this.OnReport(report);

				foreach (var data in this.File)
				{
					report = bootloaderControl.WriteRecord(data);
					this.OnReport(report);
				}

				bootloaderControl.ConfirmWrite(report, this.File.Header.Crc);

				var version = bootloaderControl.ResetBaudRate();
				if (version != this.File.Header.FirmwareVersion)
				{
					// On a version mismatch the device is put back into the bootloader before the
					// exception is thrown.
					bootloaderControl.EnterBootloader();
					throw new Exception(Strings.FirmwareVersionMismatch);
				}

				((EcuConnection) bootloaderControl.ControlService.Connection).FirmwareVersion = version;

				bootloaderControl.ExitBootloader();
				// The identity, cleared when the port was reopened, is read again as on connect.
				bootloaderControl.ControlService.GetDeviceInfo();
			}
			finally
			{
				((EcuControlService) bootloaderControl.ControlService).OnConnected();
				((EcuControlService) bootloaderControl.ControlService).OnConnectionStateChanged();
				((EcuControlService) bootloaderControl.ControlService).IsDisabledTimer = false;
			}
		}

		/// <summary>
		/// Searches the application folder and all subfolders for .bin files, silently skipping any
		/// file whose FirmwareFile constructor throws.
		/// </summary>
		public static IEnumerable<FirmwareFile> GetFiles()
		{
			var files = Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, "*.bin",
				SearchOption.AllDirectories).ToList();

			var firmwareFiles = new List<FirmwareFile>();
			foreach (var file in files)
			{
				try
				{
					var firmware = new FirmwareFile(file);
					firmwareFiles.Add(firmware);
				}
				catch (Exception)
				{
				}
			}

			return firmwareFiles;
		}
	}
}
