// Stand-in for the ECU: the device's parameter memory, laid out by the rows of table EcuParameter in
// pdsvarst.db (the same table the program reads). Each command has a byte image built from the rows'
// default Values (big-endian, Size bytes at Index). Paged commands have one image per page of 16 rows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;

namespace EcuStandIn
{
    [Table("EcuParameter")]
    internal sealed class ParameterRow
    {
        public ParameterRow()
        {
            Size = 2;
        }

        public int Id { get; set; }

        public int Command { get; set; }

        public int Index { get; set; }

        public int Size { get; set; }

        public string Key { get; set; }

        public long Value { get; set; }

        public double Divider { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        /// <summary>
        /// Bytes of this value in a write request: sizes above 2 are sent as 4 bytes.
        /// </summary>
        public int WireSize => Size > 2 ? 4 : Size;
    }

    /// <summary>
    /// One block of a command (the whole command, or one page of a paged command): its rows with
    /// their offsets in the block, and the current bytes.
    /// </summary>
    internal sealed class ParameterBlock
    {
        private readonly Dictionary<ParameterRow, int> _offsets = new Dictionary<ParameterRow, int>();

        public ParameterBlock(byte command, int page, IList<ParameterRow> rows)
        {
            Command = command;
            Page = page;
            var baseIndex = page > 0 ? rows.Min(x => x.Index) : 0;
            foreach (var row in rows)
            {
                _offsets[row] = row.Index - baseIndex;
            }

            Rows = rows.OrderBy(x => _offsets[x]).ThenBy(x => x.Id).ToList();
            Image = new byte[Rows.Max(x => _offsets[x] + x.Size)];
            Reset();
        }

        public byte Command { get; }

        /// <summary>
        /// 1..16 for a page of a paged command, 0 otherwise.
        /// </summary>
        public int Page { get; }

        /// <summary>
        /// The rows in the order of their offsets (the order of the values in a write).
        /// </summary>
        public IList<ParameterRow> Rows { get; }

        public byte[] Image { get; }

        public int WriteLength => Rows.Sum(x => x.WireSize);

        public void Reset()
        {
            Array.Clear(Image, 0, Image.Length);
            foreach (var row in Rows.OrderBy(x => x.Id))
            {
                Set(row, row.Value);
            }
        }

        public ParameterRow Find(string key)
        {
            return Rows.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public long Get(ParameterRow row)
        {
            long value = 0;
            for (var i = 0; i < row.Size; i++)
            {
                value = (value << 8) | Image[_offsets[row] + i];
            }

            return value;
        }

        public void Set(ParameterRow row, long value)
        {
            Set(row, value, Image);
        }

        /// <summary>
        /// Puts a value at the row's place in another image of this block (e.g. a copy).
        /// </summary>
        public void Set(ParameterRow row, long value, byte[] image)
        {
            for (var i = 0; i < row.Size; i++)
            {
                image[_offsets[row] + i] = (byte)(value >> (8 * (row.Size - 1 - i)));
            }
        }

        /// <summary>
        /// Stores the values of a write request: one value per row in offset order, big-endian,
        /// WireSize bytes each, starting at <paramref name="start"/> of the payload.
        /// </summary>
        public void Write(byte[] payload, int start)
        {
            var position = start;
            foreach (var row in Rows)
            {
                long value = 0;
                for (var i = 0; i < row.WireSize; i++)
                {
                    value = (value << 8) | payload[position + i];
                }

                Set(row, value);
                position += row.WireSize;
            }
        }
    }

    /// <summary>
    /// All blocks, by command. A command is paged when the program reads it 16 rows per page with a
    /// page byte: 0x13, 0x14, 0x1B, 0x21, and any command of more than 16 rows whose Index repeats.
    /// </summary>
    internal sealed class ParameterTable
    {
        private static readonly byte[] PagedCommands = { 0x13, 0x14, 0x1B, 0x21 };

        private readonly Dictionary<byte, List<ParameterBlock>> _blocks = new Dictionary<byte, List<ParameterBlock>>();

        public ParameterTable(string databasePath)
        {
            if (!File.Exists(databasePath))
            {
                throw new FileNotFoundException("Parameter database not found", databasePath);
            }

            List<ParameterRow> rows;
            using (var connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.ReadOnly))
            {
                rows = connection.Table<ParameterRow>().ToList();
                CalibrationSteps = connection.Query<CalibrationStepRow>("select id, calibrationmethodid from CalibrationStep order by id");
                CalibrationTextIds = connection.QueryScalars<int>("select id from CalibrationTempText");
            }

            var usable = rows.Where(x => x.Command >= 0 && x.Command <= 255 && x.Index >= 0 && x.Size > 0);
            foreach (var group in usable.GroupBy(x => (byte)x.Command))
            {
                var commandRows = group.OrderBy(x => x.Id).ToList();
                var isPaged = PagedCommands.Contains(group.Key)
                    || (commandRows.Count > 16 && commandRows.Select(x => x.Index).Distinct().Count() < commandRows.Count);
                var blocks = new List<ParameterBlock>();
                if (isPaged)
                {
                    for (var page = 1; page <= 16 && (page - 1) * 16 < commandRows.Count; page++)
                    {
                        blocks.Add(new ParameterBlock(group.Key, page, commandRows.Skip((page - 1) * 16).Take(16).ToList()));
                    }
                }
                else
                {
                    blocks.Add(new ParameterBlock(group.Key, 0, commandRows));
                }

                _blocks[group.Key] = blocks;
            }
        }

        /// <summary>
        /// Rows of table CalibrationStep.
        /// </summary>
        public IList<CalibrationStepRow> CalibrationSteps { get; }

        /// <summary>
        /// Ids of table CalibrationTempText: a step's text has the step's id.
        /// </summary>
        public IList<int> CalibrationTextIds { get; }

        public IEnumerable<byte> Commands => _blocks.Keys.OrderBy(x => x);

        public bool Has(byte command)
        {
            return _blocks.ContainsKey(command);
        }

        public bool IsPaged(byte command)
        {
            return _blocks.TryGetValue(command, out var blocks) && blocks[0].Page > 0;
        }

        public IList<ParameterBlock> Blocks(byte command)
        {
            return _blocks.TryGetValue(command, out var blocks) ? blocks : new List<ParameterBlock>();
        }

        /// <summary>
        /// The block of a command (page 0) or of one page (1..16); null when there is none.
        /// </summary>
        public ParameterBlock Block(byte command, int page = 0)
        {
            return Blocks(command).FirstOrDefault(x => x.Page == page);
        }

        public void ResetAll()
        {
            foreach (var block in _blocks.Values.SelectMany(x => x))
            {
                block.Reset();
            }
        }
    }

    /// <summary>
    /// One step of a calibration method: its id is the process id of a 0xC2 status reply.
    /// </summary>
    internal sealed class CalibrationStepRow
    {
        public int id { get; set; }

        public int calibrationmethodid { get; set; }
    }
}
