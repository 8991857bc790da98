using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Aura.Core.Common.Interfaces;

namespace Aura.Comm.Models.Firmware
{
	/// <summary>
	/// A firmware image (*.bin). The file starts with a 16-byte header, big-endian: product u16,
	/// microcontroller u16, firmware major and minor, release year u16, month, day, CRC16 of the
	/// image u16, record count u16, record size u16. The records follow, each its 1-based index
	/// u16 and then record-size bytes of the image; the bootloader is sent them as they are.
	/// </summary>
	public class FirmwareFile : IEnumerable<byte[]>
	{
		public const int HeaderSize = 16;

		private readonly List<byte[]> _records = new List<byte[]>();

		/// <summary>
		/// Throws for a file that is not a firmware image of a known product and microcontroller.
		/// </summary>
		public FirmwareFile(string filePath)
		{
			var bytes = File.ReadAllBytes(filePath);
			if (bytes.Length < HeaderSize)
				throw new InvalidDataException("Not a firmware file: " + filePath);

			Header = new FirmwareHeader
			{
				Product = (Product) ReadUInt16(bytes, 0),
				Microcontroller = (Microcontroller) ReadUInt16(bytes, 2),
				FirmwareVersion = new Version(bytes[4], bytes[5]),
				ReleaseDate = new DateTime(ReadUInt16(bytes, 6), bytes[8], bytes[9]),
				Crc = ReadUInt16(bytes, 10)
			};
			var recordCount = ReadUInt16(bytes, 12);
			var recordSize = ReadUInt16(bytes, 14) + 2;

			if (!Enum.IsDefined(typeof(Product), Header.Product)
			    || !Enum.IsDefined(typeof(Microcontroller), Header.Microcontroller)
			    || recordSize == 2
			    || bytes.Length != HeaderSize + recordCount * recordSize)
				throw new InvalidDataException("Not a firmware file: " + filePath);

			for (var i = 0; i < recordCount; i++)
			{
				var record = new byte[recordSize];
				Array.Copy(bytes, HeaderSize + i * recordSize, record, 0, recordSize);
				if (ReadUInt16(record, 0) != i + 1)
					throw new InvalidDataException("Record out of order: " + filePath);
				_records.Add(record);
			}

			FilePath = filePath;
			FileSize = bytes.Length;
		}

		public string FilePath { get; }

		public long FileSize { get; }

		public FirmwareHeader Header { get; }

		public IEnumerator<byte[]> GetEnumerator()
		{
			return _records.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private static ushort ReadUInt16(byte[] bytes, int index)
		{
			return (ushort) ((bytes[index] << 8) | bytes[index + 1]);
		}
	}

	public class FirmwareHeader
	{
		public Product Product { get; set; }

		public Microcontroller Microcontroller { get; set; }

		public Version FirmwareVersion { get; set; }

		public DateTime ReleaseDate { get; set; }

		public ushort Crc { get; set; }
	}
}
