/*
 * Checks DiagnosticLog's file round trip. Save writes the comment and the points, and Load reads
 * them back in order. A line without an index makes Load throw, and the log still holds one point
 * afterwards.
 */
using System;
using System.IO;
using Aura.Core.Models;
using Xunit;

namespace Aura.Tests
{
    public class DiagnosticLogTests
    {
        [Fact]
        public void ALogSavedToAFileLoadsBackWithItsCommentAndPoints()
        {
            var file = Path.GetTempFileName();
            var log = new DiagnosticLog { Comment = "idle check" };
            log.AddPoint(new[] { 1.5m, 20m });
            log.AddPoint(new[] { 3m }, 7.25);
            log.Save(file);

            var loaded = new DiagnosticLog();
            loaded.Load(file);

            Assert.Equal("idle check", loaded.Comment);
            // Each point prints as its index followed by its values, separated by semicolons. The
            // point added without an index shows 0, and the one added with 7.25 shows that number
            // first.
            Assert.Equal(new[] { "0;1.5;20", "7.25;3" }, loaded.Data.ConvertAll(x => x.ToString()));
        }

        [Fact]
        public void ALineWithoutIndexFailsTheLoadAndKeepsThePoints()
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "comment", "1;2", "broken" });
            var log = new DiagnosticLog();
            log.AddPoint(new[] { 9m });

            // Load wraps the parse failure in a plain Exception whose InnerException is the
            // FormatException.
            var error = Assert.Throws<Exception>(() => log.Load(file));

            Assert.IsType<FormatException>(error.InnerException);
            Assert.Single(log.Data);
        }
    }
}
