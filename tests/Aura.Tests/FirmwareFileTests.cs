/*
 * Checks FirmwareFile against files built by Write. Each file has a 16-byte header holding the
 * big-endian product, the version, the CRC, the record count and the record size, followed by
 * records that each carry a 2-byte big-endian index, counted from 1, before their slice of the
 * image. The tests read back the header and the indexed records and expect InvalidDataException
 * for another product or a truncated file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Comm.Models.Firmware;
using Aura.Comm.Models.SerialPort;
using Aura.Core.Common.Interfaces;
using Xunit;

namespace Aura.Tests
{
    public class FirmwareFileTests
    {
        /// <summary>
        /// Writes a firmware file in the layout FirmwareFile reads: the image starts with its
        /// version, and the header carries the image's CRC.
        /// </summary>
        internal static string Write(ushort product, Version version, int recordCount, int recordSize)
        {
            var image = Enumerable.Range(0, recordCount * recordSize).Select(x => (byte)(x * 7)).ToArray();
            // The version goes into the image before the CRC is taken, so the header's CRC matches
            // the image the reader sees.
            image[0] = (byte)version.Major;
            image[1] = (byte)version.Minor;
            var crc = ChecksumCalculation.Crc16(image);
            var file = new List<byte> { (byte)(product >> 8), (byte)product, 0, 2, (byte)version.Major, (byte)version.Minor, 0x07, 0xE9, 3, 14, (byte)(crc >> 8), (byte)crc, 0, (byte)recordCount, 0, (byte)recordSize };
            for (var i = 0; i < recordCount; i++)
            {
                file.AddRange(new[] { (byte)((i + 1) >> 8), (byte)(i + 1) });
                file.AddRange(image.Skip(i * recordSize).Take(recordSize));
            }

            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        [Fact]
        public void AFirmwareFileIsReadIntoItsHeaderAndIndexedRecords()
        {
            var firmware = new FirmwareFile(Write(1, new Version(1, 6), 3, 64));

            Assert.Equal(Product.Styx, firmware.Header.Product);
            Assert.Equal(Microcontroller.STM32F072RBT6, firmware.Header.Microcontroller);
            Assert.Equal(new Version(1, 6), firmware.Header.FirmwareVersion);
            Assert.Equal(new DateTime(2025, 3, 14), firmware.Header.ReleaseDate);
            Assert.Equal(new[] { 1, 2, 3 }, firmware.Select(x => x[0] << 8 | x[1]));
            // Each record keeps its 2-byte index, so a record is 2 + 64 = 66 bytes.
            Assert.All(firmware, x => Assert.Equal(66, x.Length));
        }

        [Fact]
        public void AFileOfAnotherProductOrCutShortIsRefused()
        {
            Assert.Throws<InvalidDataException>(() => new FirmwareFile(Write(7, new Version(1, 6), 3, 64)));

            var cut = Write(1, new Version(1, 6), 3, 64);
            // The first 100 of 214 bytes keep the 16-byte header and the first 66-byte record, and
            // end 18 bytes into the second record.
            File.WriteAllBytes(cut, File.ReadAllBytes(cut).Take(100).ToArray());
            Assert.Throws<InvalidDataException>(() => new FirmwareFile(cut));
        }
    }
}
