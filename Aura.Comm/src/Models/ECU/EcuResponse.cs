/*
 * Wraps a received stream packet as an ECU reply, exposing the packet's data type as the command
 * byte and its payload as Data. Error is derived from the first payload byte when the data type is
 * 0xF0. GetValue decodes big-endian fields whose signedness depends on the command, offset and
 * size, and CanGetValue is its range check. Validate turns errors and the 0xF6 warning bitmask
 * into notifications or exceptions, and GetFreeBytes masks the bytes that parameters claim.
 */
namespace Aura.Comm.Models.ECU
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Aura.Comm.Models.SerialPort.ECU;
    using Aura.Comm.Resources;
    using Aura.Core.Common;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Models;
    using Aura.Core.Properties;
    using Aura.Core.Services;

    using CommonServiceLocator;

    public sealed class EcuResponse : IEcuResponse
    {
        /// <summary>
        /// Internal, so only this assembly builds replies from packets; a null packet is rejected,
        /// so Packet is always set.
        /// </summary>
        internal EcuResponse([NotNull] TgStreamInputPacket packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet");
            }
            this.Packet = packet;
        }

        private TgStreamInputPacket Packet { get; }

        #region Implementation of IEcuResponse
        public List<byte> Data
        {
            get
            {
                return this.Packet.Payload;
            }
        }


        /// <summary>
        /// A 0xF0 data type marks an error reply whose first byte is the RequestError code; an
        /// empty payload makes the index throw, which yields Undefined. Any other data type means
        /// no error.
        /// </summary>
        public RequestError? Error
        {
            get
            {
                int? dataType = Packet?.DataType;
                if (dataType == 0xF0)
                {
                    try
                    {
                        return (RequestError)Packet.Payload[0];
                    }
                    catch (Exception)
                    {
                        return RequestError.Undefined;
                    }
                }

                return null;
            }
        }


        public byte? Command
        {
            get
            {
                return this.Packet?.DataType;
            }
        }

        /// <summary>
        /// Takes paramSize bytes from index and reverses them so that BitConverter on a
        /// little-endian machine reads the first byte as most significant: {0x01, 0x2C} gives 300.
        /// The command and offset decide signedness. Check CanGetValue first, since too few bytes
        /// make the indexing or BitConverter throw.
        /// </summary>
        public long GetValue(int index, int paramSize = 2)
        {
            byte[] bytes = this.Data.Skip(index).Take(paramSize).Reverse().ToArray();
            if (paramSize == 1)
            {
                if (Command != null && Command == 0x19
                    || Command != null && Command == 0x1A
                    || Command != null && Command == 0x20
                    || Command != null && Command == 0x21
                    || Command != null && Command == 0x22
                    || Command != null && Command == 0x23)
                {
                    return bytes[0];
                }

                if (Command != null && Command == 0x08 && index == 9)
                {
                    return bytes[0];
                }

                if (Command != null && Command == 0xF4)
                {
                    return bytes[0];
                }

                if (Command != null && Command == 0x1E
                    || Command != null && Command == 0xF7)
                {
                    return bytes[0];
                }

                // All other one-byte fields are signed, so 0xFF reads as -1.
                return (sbyte)bytes[0];
            }

            if (paramSize == 2)
            {
                if (Command != null && Command == 0x0D
                    || Command != null && Command == 0x0E)
                {
                    // For commands 0x0D and 0x0E, an all-ones value reads as 0; other values fall
                    // through to the checks below.
                    if (System.BitConverter.ToUInt16(bytes, 0) == 0xffff)
                    {
                        return 0;
                    }
                }

                if (Command != null && Command == 0x03 && index >= 0x10 && index <= 0x2E)
                {
                    return System.BitConverter.ToUInt16(bytes, 0);
                }

                if (Command != null && Command == 0xF7)
                {
                    if (index == 0x0B || index == 0x0D || index == 0x0F)
                    {
                        // Under 0xF7, only offsets 0x0B, 0x0D and 0x0F are signed; the rest are
                        // unsigned.
                        return System.BitConverter.ToInt16(bytes, 0);
                    }

                    return System.BitConverter.ToUInt16(bytes, 0);
                }

                if (Command != null && Command == 0x13)
                {
                    return System.BitConverter.ToUInt16(bytes, 0);
                }

                // Two-byte fields are signed by default, so 0x8000 reads as -32768.
                return System.BitConverter.ToInt16(bytes, 0);
            }

            if (paramSize == 4)
            {
                return System.BitConverter.ToUInt32(bytes, 0);
            }

            // Any size other than 1, 2 or 4 is read as a signed 32-bit value, which needs at least
            // four bytes, so size 3 throws.
            return System.BitConverter.ToInt32(bytes, 0);
        }
        #endregion

        /// <summary>
        /// Firmware-related errors prompt an upgrade and still throw; StopFunctionIsNotWorking only
        /// shows a message and returns; any other error throws. A 0xF6 reply is then checked as a
        /// bitmask of warnings.
        /// </summary>
        public void Validate()
        {
            var notificationService = ServiceLocator.Current.GetInstance<INotificationService>();

            var error = Error;
            if (error != null)
            {
                if (error == RequestError.BlockCrcError || error == RequestError.VersionNotSupported)
                {
                    InvalidFirmwareNotification.UpgradeAura();
                }

                if (error == RequestError.StopFunctionIsNotWorking)
                {
                    notificationService.ShowMessage(Strings.GoToPetrolFirst, Strings.Information);
                    return;
                }
                throw new EcuResponseValidationException(Error);
            }

            if (Command == 0xF6)
            {
                int payloadCount = Packet.Payload.Count;
                ulong id = 0;
                for (var i = 0; i < payloadCount; i++)
                {
                    // Payload bytes are packed big-endian into one 64-bit mask, so {0x00, 0x05}
                    // gives 5.
                    id |= ((ulong)Packet.Payload[i]) << (8 * (payloadCount - i - 1));
                }

                List<Petrol2GasErrors> warnings = new List<Petrol2GasErrors>();
                // Each set bit j is matched against the Petrol2GasErrors value 2^j, and bits with
                // no defined value are added as long.MaxValue; with mask 5, the values 1 and 4 are
                // checked.
                for (uint j = 0; j < payloadCount * 8; j++)
                {
                    ulong warningId = (ulong)Math.Pow(2, Convert.ToDouble(j));
                    if ((id & warningId) != 0)
                    {
                        if (Enum.IsDefined(typeof(Petrol2GasErrors), Convert.ToInt64(warningId)))
                        {
                            warnings.Add((Petrol2GasErrors)(long)warningId);
                        }
                        else
                        {
                            warnings.Add((Petrol2GasErrors)long.MaxValue);
                        }
                    }
                }

                if (warnings.Count > 0)
                {
                    var warningText = string.Empty;
                    foreach (Petrol2GasErrors warning in warnings)
                    {
                        // Each warning's enum name serves as the translation key, and every line
                        // is preceded by a newline.
                        warningText += Environment.NewLine + TranslationResource.GetValue(warning.ToString());
                    }

                    throw new EcuResponseValidationException(warningText);
                }
            }
        }

        /// <summary>
        /// True when index + paramSize fits the payload: with 5 bytes, index 3 with size 2 passes
        /// and index 4 fails.
        /// </summary>
        public bool CanGetValue(int index, int paramSize = 2)
        {
            return this.Data.Count >= (index + paramSize);
        }

        /// <summary>
        /// Copies the payload as nullable bytes and nulls every byte that any parameter covers, so
        /// the non-null entries are unclaimed. Overlapping parameters are harmless, but a parameter
        /// reaching past the payload makes the list indexer throw.
        /// </summary>
        public byte?[] GetFreeBytes(IEnumerable<IEcuParameter> parameters)
        {
            List<byte?> @free = new List<byte?>(this.Data.Cast<byte?>());
            foreach (IEcuParameter parameter in parameters)
            {
                for (int i = parameter.Index; i < parameter.Index + parameter.Size; i++)
                {
                    free[i] = null;
                }
            }

            return @free.ToArray();
        }
    }
}
