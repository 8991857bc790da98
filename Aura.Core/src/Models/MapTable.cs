/*
 * SQLite tables of one 16 x 16 correction map. A MapTable row holds all 256 cells as flat integer
 * columns, and a MapTableColumns row and a MapTableRows row each hold 16 header values, tied to
 * their map by MapTableId. Because every cell is its own column, a whole map is written or read as
 * a single row. Cell number N sits at row (N - 1) / 16 + 1 and column (N - 1) % 16 + 1, and back
 * again by N = (row - 1) * 16 + column. The header of a cell's column is therefore ColC, and the
 * header of its row is RowR.
 */
using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// The 16 x 16 petrol-time map of an injector type (GasInjector.MapTableId): CellN is the cell
    /// of parameter "map{41 + N}" (row by row, 16 cells each), a correction in %.
    /// </summary>
    public class MapTable
    {
        /// <summary>
        /// Assigned by SQLite when a map is inserted (AutoIncrement). Other code refers to a map by
        /// this value, as GasInjector.MapTableId does.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Row 1, column 1 of the map, and parameter map42 (41 + 1). The cells continue along the
        /// row, so Cell2 is row 1, column 2 (map43).
        /// </summary>
        public int Cell1 { get; set; }
        public int Cell2 { get; set; }
        public int Cell3 { get; set; }
        public int Cell4 { get; set; }
        public int Cell5 { get; set; }
        public int Cell6 { get; set; }
        public int Cell7 { get; set; }
        public int Cell8 { get; set; }
        public int Cell9 { get; set; }
        public int Cell10 { get; set; }
        public int Cell11 { get; set; }
        public int Cell12 { get; set; }
        public int Cell13 { get; set; }
        public int Cell14 { get; set; }
        public int Cell15 { get; set; }
        /// <summary>
        /// Cell16 ends row 1 at column 16 (map57): (16 - 1) / 16 = 0 gives row 1, and (16 - 1) % 16
        /// = 15 gives column 16.
        /// </summary>
        public int Cell16 { get; set; }
        /// <summary>
        /// Cell17 wraps to row 2, column 1 (map58), since (17 - 1) / 16 = 1 and (17 - 1) % 16 = 0.
        /// Each new row starts 16 cells after the one before it.
        /// </summary>
        public int Cell17 { get; set; }
        public int Cell18 { get; set; }
        public int Cell19 { get; set; }
        public int Cell20 { get; set; }
        public int Cell21 { get; set; }
        public int Cell22 { get; set; }
        public int Cell23 { get; set; }
        public int Cell24 { get; set; }
        public int Cell25 { get; set; }
        public int Cell26 { get; set; }
        public int Cell27 { get; set; }
        public int Cell28 { get; set; }
        public int Cell29 { get; set; }
        public int Cell30 { get; set; }
        public int Cell31 { get; set; }
        public int Cell32 { get; set; }
        /// <summary>
        /// Cell33 opens row 3 at column 1 (map74): (33 - 1) / 16 = 2 and (33 - 1) % 16 = 0.
        /// </summary>
        public int Cell33 { get; set; }
        public int Cell34 { get; set; }
        public int Cell35 { get; set; }
        public int Cell36 { get; set; }
        public int Cell37 { get; set; }
        public int Cell38 { get; set; }
        public int Cell39 { get; set; }
        public int Cell40 { get; set; }
        public int Cell41 { get; set; }
        public int Cell42 { get; set; }
        public int Cell43 { get; set; }
        public int Cell44 { get; set; }
        public int Cell45 { get; set; }
        public int Cell46 { get; set; }
        public int Cell47 { get; set; }
        public int Cell48 { get; set; }
        public int Cell49 { get; set; }
        /// <summary>
        /// Worked case: Cell50 gives (50 - 1) / 16 = 3, so row 4, and (50 - 1) % 16 = 1, so column
        /// 2. Its parameter is map91, and its headers are Row4 and Col2.
        /// </summary>
        public int Cell50 { get; set; }
        public int Cell51 { get; set; }
        public int Cell52 { get; set; }
        public int Cell53 { get; set; }
        public int Cell54 { get; set; }
        public int Cell55 { get; set; }
        public int Cell56 { get; set; }
        public int Cell57 { get; set; }
        public int Cell58 { get; set; }
        public int Cell59 { get; set; }
        public int Cell60 { get; set; }
        public int Cell61 { get; set; }
        public int Cell62 { get; set; }
        public int Cell63 { get; set; }
        /// <summary>
        /// Cell64 closes row 4 at column 16 (map105), because 64 = (4 - 1) * 16 + 16.
        /// </summary>
        public int Cell64 { get; set; }
        public int Cell65 { get; set; }
        public int Cell66 { get; set; }
        public int Cell67 { get; set; }
        public int Cell68 { get; set; }
        public int Cell69 { get; set; }
        public int Cell70 { get; set; }
        public int Cell71 { get; set; }
        public int Cell72 { get; set; }
        public int Cell73 { get; set; }
        public int Cell74 { get; set; }
        public int Cell75 { get; set; }
        public int Cell76 { get; set; }
        public int Cell77 { get; set; }
        public int Cell78 { get; set; }
        public int Cell79 { get; set; }
        public int Cell80 { get; set; }
        public int Cell81 { get; set; }
        public int Cell82 { get; set; }
        public int Cell83 { get; set; }
        public int Cell84 { get; set; }
        public int Cell85 { get; set; }
        public int Cell86 { get; set; }
        public int Cell87 { get; set; }
        public int Cell88 { get; set; }
        public int Cell89 { get; set; }
        public int Cell90 { get; set; }
        public int Cell91 { get; set; }
        public int Cell92 { get; set; }
        public int Cell93 { get; set; }
        public int Cell94 { get; set; }
        public int Cell95 { get; set; }
        public int Cell96 { get; set; }
        public int Cell97 { get; set; }
        public int Cell98 { get; set; }
        public int Cell99 { get; set; }
        public int Cell100 { get; set; }
        public int Cell101 { get; set; }
        public int Cell102 { get; set; }
        public int Cell103 { get; set; }
        public int Cell104 { get; set; }
        public int Cell105 { get; set; }
        public int Cell106 { get; set; }
        public int Cell107 { get; set; }
        public int Cell108 { get; set; }
        public int Cell109 { get; set; }
        public int Cell110 { get; set; }
        public int Cell111 { get; set; }
        public int Cell112 { get; set; }
        public int Cell113 { get; set; }
        public int Cell114 { get; set; }
        public int Cell115 { get; set; }
        public int Cell116 { get; set; }
        public int Cell117 { get; set; }
        public int Cell118 { get; set; }
        public int Cell119 { get; set; }
        public int Cell120 { get; set; }
        public int Cell121 { get; set; }
        public int Cell122 { get; set; }
        public int Cell123 { get; set; }
        public int Cell124 { get; set; }
        public int Cell125 { get; set; }
        public int Cell126 { get; set; }
        public int Cell127 { get; set; }
        /// <summary>
        /// Cell128 is row 8, column 16 (map169), the last cell of the upper eight rows: 128 = (8 -
        /// 1) * 16 + 16.
        /// </summary>
        public int Cell128 { get; set; }
        /// <summary>
        /// Cell129 opens row 9 at column 1 (map170), the first cell of the lower eight rows.
        /// </summary>
        public int Cell129 { get; set; }
        public int Cell130 { get; set; }
        public int Cell131 { get; set; }
        public int Cell132 { get; set; }
        public int Cell133 { get; set; }
        public int Cell134 { get; set; }
        public int Cell135 { get; set; }
        public int Cell136 { get; set; }
        public int Cell137 { get; set; }
        public int Cell138 { get; set; }
        public int Cell139 { get; set; }
        public int Cell140 { get; set; }
        public int Cell141 { get; set; }
        public int Cell142 { get; set; }
        public int Cell143 { get; set; }
        public int Cell144 { get; set; }
        public int Cell145 { get; set; }
        public int Cell146 { get; set; }
        public int Cell147 { get; set; }
        public int Cell148 { get; set; }
        public int Cell149 { get; set; }
        public int Cell150 { get; set; }
        public int Cell151 { get; set; }
        public int Cell152 { get; set; }
        public int Cell153 { get; set; }
        public int Cell154 { get; set; }
        public int Cell155 { get; set; }
        public int Cell156 { get; set; }
        public int Cell157 { get; set; }
        public int Cell158 { get; set; }
        public int Cell159 { get; set; }
        public int Cell160 { get; set; }
        public int Cell161 { get; set; }
        public int Cell162 { get; set; }
        public int Cell163 { get; set; }
        public int Cell164 { get; set; }
        public int Cell165 { get; set; }
        public int Cell166 { get; set; }
        public int Cell167 { get; set; }
        public int Cell168 { get; set; }
        public int Cell169 { get; set; }
        public int Cell170 { get; set; }
        public int Cell171 { get; set; }
        public int Cell172 { get; set; }
        public int Cell173 { get; set; }
        public int Cell174 { get; set; }
        public int Cell175 { get; set; }
        public int Cell176 { get; set; }
        public int Cell177 { get; set; }
        public int Cell178 { get; set; }
        public int Cell179 { get; set; }
        public int Cell180 { get; set; }
        public int Cell181 { get; set; }
        public int Cell182 { get; set; }
        public int Cell183 { get; set; }
        public int Cell184 { get; set; }
        public int Cell185 { get; set; }
        public int Cell186 { get; set; }
        public int Cell187 { get; set; }
        public int Cell188 { get; set; }
        public int Cell189 { get; set; }
        public int Cell190 { get; set; }
        public int Cell191 { get; set; }
        public int Cell192 { get; set; }
        public int Cell193 { get; set; }
        public int Cell194 { get; set; }
        public int Cell195 { get; set; }
        public int Cell196 { get; set; }
        public int Cell197 { get; set; }
        public int Cell198 { get; set; }
        public int Cell199 { get; set; }
        /// <summary>
        /// Worked case: Cell200 gives (200 - 1) / 16 = 12, so row 13, and (200 - 1) % 16 = 7, so
        /// column 8. Its parameter is map241, under headers Row13 and Col8.
        /// </summary>
        public int Cell200 { get; set; }
        public int Cell201 { get; set; }
        public int Cell202 { get; set; }
        public int Cell203 { get; set; }
        public int Cell204 { get; set; }
        public int Cell205 { get; set; }
        public int Cell206 { get; set; }
        public int Cell207 { get; set; }
        public int Cell208 { get; set; }
        public int Cell209 { get; set; }
        public int Cell210 { get; set; }
        public int Cell211 { get; set; }
        public int Cell212 { get; set; }
        public int Cell213 { get; set; }
        public int Cell214 { get; set; }
        public int Cell215 { get; set; }
        public int Cell216 { get; set; }
        public int Cell217 { get; set; }
        public int Cell218 { get; set; }
        public int Cell219 { get; set; }
        public int Cell220 { get; set; }
        public int Cell221 { get; set; }
        public int Cell222 { get; set; }
        public int Cell223 { get; set; }
        public int Cell224 { get; set; }
        public int Cell225 { get; set; }
        public int Cell226 { get; set; }
        public int Cell227 { get; set; }
        public int Cell228 { get; set; }
        public int Cell229 { get; set; }
        public int Cell230 { get; set; }
        public int Cell231 { get; set; }
        public int Cell232 { get; set; }
        public int Cell233 { get; set; }
        public int Cell234 { get; set; }
        public int Cell235 { get; set; }
        public int Cell236 { get; set; }
        public int Cell237 { get; set; }
        public int Cell238 { get; set; }
        public int Cell239 { get; set; }
        public int Cell240 { get; set; }
        /// <summary>
        /// Cell241 opens the last row: (241 - 1) / 16 = 15 gives row 16, and the remainder 0 gives
        /// column 1. Its parameter is map282.
        /// </summary>
        public int Cell241 { get; set; }
        public int Cell242 { get; set; }
        public int Cell243 { get; set; }
        public int Cell244 { get; set; }
        public int Cell245 { get; set; }
        public int Cell246 { get; set; }
        public int Cell247 { get; set; }
        public int Cell248 { get; set; }
        public int Cell249 { get; set; }
        public int Cell250 { get; set; }
        public int Cell251 { get; set; }
        public int Cell252 { get; set; }
        public int Cell253 { get; set; }
        public int Cell254 { get; set; }
        public int Cell255 { get; set; }
        /// <summary>
        /// Cell256 is row 16, column 16 and the last cell, parameter map297 (41 + 256). Every cell
        /// is a plain int, so a cell never set before insert is stored as 0.
        /// </summary>
        public int Cell256 { get; set; }
    }

    /// <summary>
    /// The column headers (RPM, parameters map1..map16, raw values) of a map table.
    /// </summary>
    public class MapTableColumns
    {
        /// <summary>
        /// Own key of the header row, assigned by SQLite on insert. It is separate from the map it
        /// belongs to, which is carried in MapTableId.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Ties these column headers to their map. It is indexed, so looking up one map's headers
        /// by this value does not scan the whole table.
        /// </summary>
        [Indexed]
        public int MapTableId { get; set; }

        /// <summary>
        /// Header of column 1, shared by every cell whose (N - 1) % 16 is 0: Cell1, Cell17, Cell33
        /// and so on up to Cell241.
        /// </summary>
        public int Col1 { get; set; }
        public int Col2 { get; set; }
        public int Col3 { get; set; }
        public int Col4 { get; set; }
        public int Col5 { get; set; }
        public int Col6 { get; set; }
        public int Col7 { get; set; }
        /// <summary>
        /// Col8 heads Cell8, Cell24 and so on to Cell248. In general, cell N falls under header
        /// Col((N - 1) % 16 + 1).
        /// </summary>
        public int Col8 { get; set; }
        public int Col9 { get; set; }
        public int Col10 { get; set; }
        public int Col11 { get; set; }
        public int Col12 { get; set; }
        public int Col13 { get; set; }
        public int Col14 { get; set; }
        public int Col15 { get; set; }
        /// <summary>
        /// Header of column 16, over Cell16, Cell32 and so on to Cell256.
        /// </summary>
        public int Col16 { get; set; }
    }

    /// <summary>
    /// The row headers (injection time, parameters map17..map32, raw values) of a map table.
    /// </summary>
    public class MapTableRows
    {
        /// <summary>
        /// Own key of the header row, assigned by SQLite on insert; separate from MapTableId.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Ties these row headers to their map the same way MapTableColumns.MapTableId does, and is
        /// indexed for the same lookup.
        /// </summary>
        [Indexed]
        public int MapTableId { get; set; }

        /// <summary>
        /// Header of row 1, over the 16 consecutive cells Cell1 to Cell16.
        /// </summary>
        public int Row1 { get; set; }
        public int Row2 { get; set; }
        public int Row3 { get; set; }
        public int Row4 { get; set; }
        public int Row5 { get; set; }
        public int Row6 { get; set; }
        public int Row7 { get; set; }
        /// <summary>
        /// Row8 heads Cell113 to Cell128, since row R covers Cell((R - 1) * 16 + 1) to Cell(R *
        /// 16).
        /// </summary>
        public int Row8 { get; set; }
        public int Row9 { get; set; }
        public int Row10 { get; set; }
        public int Row11 { get; set; }
        public int Row12 { get; set; }
        public int Row13 { get; set; }
        public int Row14 { get; set; }
        public int Row15 { get; set; }
        /// <summary>
        /// Header of the last row, over Cell241 to Cell256.
        /// </summary>
        public int Row16 { get; set; }
    }
}
