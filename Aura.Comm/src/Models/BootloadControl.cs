/*
 * Drives a device's boot loader over the connection of the resolved IEcuControlService: entering
 * it, raising the baud rate, erasing and writing memory records, confirming each by index and CRC,
 * dropping back to 9600 baud and leaving. Apart from the device-information query (command 0x02),
 * each exchange is a command 0xB0 request whose first data byte selects the step. EnterBootloader
 * sets the connection's IsBootLoader flag and a 3000 input-packet timeout, which ExitBootloader
 * restores to false and 600 after a successful exit. A failed or missing reply ends a step with an
 * Exception, mostly carrying a localized message plus the reply's error.
 */
using System;
using System.Collections.Generic;
using Aura.Comm.Models.ECU;
using Aura.Comm.Resources;
using Aura.Core.Common.Interfaces;
using Aura.Core.Services;
using CommonServiceLocator;

namespace Aura.Comm.Models
{
    internal class BootloadControl
    {
        /// <summary>
        /// The control service is resolved through the service locator, so the locator must be
        /// configured before this object is built.
        /// </summary>
        public BootloadControl()
        {
            ControlService = ServiceLocator.Current.GetInstance<IEcuControlService>();
        }

        public enum BootDirection
        {
            Loader = 1,
            App = 2
        }

        public IEcuControlService ControlService { get; }

        public void ValidateWorkingState()
        {
            if (!ControlService.IsConnected) throw new Exception(Strings.DeviceNotFound);
        }

        /// <summary>
        /// Returns the mode from byte 1 of the reply to the 0xEB request, cast without a range
        /// check, so a byte other than 1 or 2 gives an unnamed BootDirection. The follow-up
        /// device-information request only has to succeed; its data is discarded.
        /// </summary>
        public BootDirection EnterBootloader()
        {
            SerialPort.ECU.TgStreamInputPacket.Timeout = 3000;

            // Set before the request goes out; an error reply clears it again before throwing,
            // with its own message for the low-battery error.
            ControlService.Connection.IsBootLoader = true;

            var request = (EcuRequest) ControlService.Connection.CreateRequest();
            request.Command = 0xB0;
            var data = new byte[] {0xEB};
            var response = request.SendRequestRetry(3, data);
            BootDirection direction;
            if (response != null)
            {
                if (response.Error != null)
                {
                    ControlService.Connection.IsBootLoader = false;
                    if (response.Error == RequestError.LessBattaryVoltage)
                        throw new Exception(Strings.GoToPetrolFirst);
                    throw new Exception(Strings.UnableRunBootloader + @" " + response.Error);
                }

                direction = (BootDirection) response.Data[1];
            }
            else
            {
                throw new Exception(Strings.UnableRunBootloader);
            }

            var deviceRequest = (EcuRequest) ControlService.Connection.CreateRequest();
            deviceRequest.Command = 0x02;
            response = deviceRequest.SendRequestRetry(3, new byte[0]);
            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableGetDeviceInformation + @" " + response.Error);
                }
            }
            else
            {
                throw new Exception();
            }
            return direction;
        }

        public void ChangeBaudRate()
        {
            // Already at 57600, so no switch request is sent.
            if (ControlService.Connection.BaudRate == 57600)
            {
                return;
            }

            var changeBaudratePacket = (EcuRequest) ControlService.Connection.CreateRequest();
            changeBaudratePacket.Command = 0xB0;
            var response = changeBaudratePacket.SendRequestRetry(3,
                new byte[] {0x20, 0x04});
            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableChangeBaudrate + @" " + response.Error);
                }
            }
            else
            {
                throw new Exception(Strings.UnableChangeBaudrate);
            }

            // The port is switched only after the device has acknowledged at the current rate, so
            // the request always goes out at the old speed.
            ControlService.Connection.Close();
            ControlService.Connection.SetBaudRate(57600);
            ControlService.Connection.Open();
        }

        public void ClearFlash()
        {
            var writeClearFlashPacket = (EcuRequest) ControlService.Connection.CreateRequest();
            writeClearFlashPacket.Command = 0xB0;
            // Five retries here, and success also needs byte 1 of the reply to equal 254.
            var response = writeClearFlashPacket.SendRequestRetry(5,
                new byte[] {0x04});
            if (response != null)
            {
                if (response.Error != null || response.Data[1] != 254)
                {
                    throw new Exception(Strings.UnableClearMemory + @" " + response.Error);
                }
            }
            else
            {
                throw new Exception(Strings.UnableClearMemory);
            }
        }

        /// <summary>
        /// Sends one record and returns its index, read high byte first from the record's first two
        /// bytes: on a little-endian host the swap before BitConverter gives packet[0]*256 +
        /// packet[1], so a record starting 0x01 0x2C returns 300. A record shorter than two bytes
        /// throws IndexOutOfRangeException.
        /// </summary>
        public ushort WriteRecord(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet");
            }

            var counter = 0;
            var index = BitConverter.ToUInt16(new[] {packet[1], packet[0]}, 0);

            var sendRequestPacket = (EcuRequest) ControlService.Connection.CreateRequest();
            sendRequestPacket.Command = 0xB0;
            var list = new List<byte>(packet);
            list.Insert(0, 0x03);
            IEcuResponse response;
            do
            {
                response = sendRequestPacket.SendRequestRetry(3, list.ToArray());
                if (response != null)
                {
                    // A reply counts as written only when byte 3 equals 254; any other reply
                    // throws at once without a resend.
                    if (response.Error != null || response.Data[3] != 254)
                    {
                        throw new Exception(Strings.UnableWriteMemory + @" " + response.Error);
                    }

                    return index;
                }

                // A second missing reply gives up, so the record is sent at most twice.
                if (counter > 0)
                {
                    throw new Exception(Strings.UnableWriteMemory);
                }

                counter++;
                sendRequestPacket = (EcuRequest) ControlService.Connection.CreateRequest();
                sendRequestPacket.Command = 0xB0;
                // After the first missing reply a 0x06 query decides: the loop resends the record
                // only when that reply has no error and byte 3 equals 1; any other answer falls
                // through to the throw below.
                response = sendRequestPacket.SendRequestRetry(3,
                    new byte[] {0x06});
                if (response == null)
                {
                    throw new Exception(Strings.UnableCheckMemory);
                }
            } while (response.Error == null && response.Data[3] == 1);

            throw new Exception(Strings.UnableCheckMemory + @" " + response.Error);
        }


        /// <summary>
        /// Payload is 0x05, then index and CRC, each high byte first: on a little-endian host
        /// GetBytes puts the low byte at [0], so index 300 (0x012C) goes out as 0x01, 0x2C. Success
        /// needs byte 1 of the reply to equal 254.
        /// </summary>
        public void ConfirmWrite(ushort index, ushort crc)
        {
            var confirmWritePacket = (EcuRequest) ControlService.Connection.CreateRequest();
            confirmWritePacket.Command = 0xB0;
            var data = new List<byte>();
            data.Add(0x05);
            var indexBytes = BitConverter.GetBytes(index);
            data.Add(indexBytes[1]);
            data.Add(indexBytes[0]);
            var crcBytes = BitConverter.GetBytes(crc);
            data.Add(crcBytes[1]);
            data.Add(crcBytes[0]);
            var response = confirmWritePacket.SendRequestRetry(5, data.ToArray());
            if (response != null)
            {
                if (response.Error != null || response.Data[1] != 254)
                {
                    throw new Exception(Strings.UnableConfirmMemory + @" " + response.Error);
                }
            }
            else
            {
                throw new Exception(Strings.UnableConfirmMemory);
            }
        }

        public Version ResetBaudRate()
        {
            if (ControlService.Connection.BaudRate != 9600)
            {
                ControlService.Connection.Close();
                ControlService.Connection.SetBaudRate(9600);
                ControlService.Connection.Open();
            }

            // Waits 200 ms before the query, whether or not the rate was changed.
            System.Threading.Thread.Sleep(200);
            var deviceInformationRequest = (EcuRequest) ControlService.Connection.CreateRequest();
            deviceInformationRequest.Command = 0x02;
            var response = deviceInformationRequest.SendRequestRetry(3, new byte[0]);
            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableGetDeviceInformation + @" " + response.Error);
                }
            }
            else
            {
                throw new Exception(Strings.UnableGetDeviceInformation);
            }

            // Major and minor version come from bytes 6 and 7 of the device-information reply.
            return new Version(response.Data[6], response.Data[7]);
        }

        public void ExitBootloader()
        {
            // With no connection this returns silently, leaving the timeout and boot-loader flag
            // unchanged.
            if (ControlService.Connection == null) return;

            var stopBootloaderPacket = (EcuRequest) ControlService.Connection.CreateRequest();
            stopBootloaderPacket.Command = 0xB0;
            // Passes 0 as the retry count, where every other step passes 3 or 5.
            var response = stopBootloaderPacket.SendRequestRetry(0,
                new byte[] {0xEB});
            if (response != null)
            {
                if (response.Error != null)
                {
                    throw new Exception(Strings.UnableExitBootloader + @" " + response.Error);
                }
            }
            else
            {
                throw new Exception(Strings.UnableExitBootloader);
            }

            // Reached only when the exit request succeeds; a throw above leaves the 3000 timeout
            // and the boot-loader flag set.
            SerialPort.ECU.TgStreamInputPacket.Timeout = 600;
            ControlService.Connection.IsBootLoader = false;
        }
    }
}
