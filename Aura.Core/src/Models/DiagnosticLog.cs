/*
 * Collects diagnostic samples in memory as LogEntry objects and writes them to, or reads them
 * from, a UTF-8 text file. The SQLite row keeps Id, Timestamp, Comment and Title, while [Ignore]
 * keeps the sample list in Data out of the table, so it lives only in memory or in the file.
 * AddPoint appends one entry per call. Save writes Comment as the first line, then one
 * "Index;Data" line per entry, and Load reads that layout back. The file format depends on
 * LogEntry.ToString, whose output Load splits at the first semicolon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Aura.Core.Properties;
using SQLite;
using NotNullAttribute = Aura.Core.Properties.NotNullAttribute;

namespace Aura.Core.Models
{
    public class DiagnosticLog
    {
        public DiagnosticLog()
        {
            // Starts with an empty list, so AddPoint and Save work on a new instance without a
            // null check.
            Data = new List<LogEntry>();
            Timestamp = DateTime.Now;
        }

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public DateTime Timestamp { get; set; }

        public string Comment { get; set; }

        public string Title { get; set; }

        [Ignore]
        public List<LogEntry> Data { get; set; }

        /// <summary>
        /// Добавляет точку во внутреннюю таблицу
        /// </summary>
        public void AddPoint(IEnumerable<decimal> values, double stamp = 0)
        {
            // A stamp of 0 means the entry's position is used instead: with three entries already
            // held, the new point gets Index 3. An explicit 0 from a caller is treated the same
            // way.
            if (stamp == 0)
                stamp = Data.Count;

            // Joined with ';' in invariant culture, so the decimal separator is always '.': 1.5
            // and 20 become "1.5;20", and an empty sequence gives an empty string.
            LogEntry le = new LogEntry
                              {
                                  Index = stamp,
                                  Data =
                                      string.Join(";",
                                                  values.Select(
                                                      x => x.ToString(CultureInfo.InvariantCulture))),
                              };
            Data.Add(le);
        }

        /// <summary>
        /// Сохраняет подготовленную таблицу в файл
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        public void Save([NotNull]string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            try
            {

                // Passing false for append truncates any existing file.
                using (var sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    // save comment
                    sw.WriteLine(Comment ?? string.Empty);
                    // save data
                    foreach (var logEntry in Data)
                    {
                        sw.WriteLine(logEntry.ToString());
                    }

                    sw.Flush();

                }
            }
            catch (Exception ex)
            {
                // Every failure, including I/O errors, is rethrown as a plain Exception with the
                // cause in InnerException, so callers have to catch Exception.
                throw new Exception("Unable to save data", ex);
            }

        }

        /// <summary>
        /// Загружает таблицу из файла
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        public void Load([NotNull]string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            try
            {
                // The first line of the file is always taken as the comment, so an empty file
                // fails on lines[0] and surfaces as "Unable to load data".
                var lines = File.ReadAllLines(fileName);
                var data = new List<LogEntry>();

                // Comment is assigned before the entries are parsed, so a later format error
                // leaves the new Comment in place while Data keeps its old list.
                Comment = lines[0];
                for (int i1 = 1; i1 < lines.Length; i1++)
                {
                    string s = lines[i1];
                    if (string.IsNullOrEmpty(s) == false)
                    {
                        var le = new LogEntry();
                        // Splits only at the first ';', so Data keeps its own semicolons:
                        // "2;1.5;20" gives Index 2 and Data "1.5;20".
                        int i = s.IndexOf(";");
                        if (i == -1)
                        {
                            throw new FormatException(string.Format("Invalid line format: \"{0}\"", s));
                        }
                        string index = s.Substring(0, i);
                        le.Index = Double.Parse(index, CultureInfo.InvariantCulture);
                        le.Data = s.Substring(i + 1, s.Length - i - 1);

                        data.Add(le);
                    }
                }

                // Data is replaced only after every line has parsed.
                Data = data;

            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load data", ex);
            }
        }
    }
}
