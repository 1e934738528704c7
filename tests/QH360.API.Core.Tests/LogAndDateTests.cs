/*
 * Checks two helpers. A logger from LogHelper.SetConfig at WARN must write WARN and ERROR lines
 * but drop INFO. CustomDateFormatter must render L as date and time and s as the date alone, and
 * it must leave a value that is not a date as its own text.
 */
using System;
using System.IO;
using System.Linq;
using Elrotix.API.QH360.SDK.Common;
using Xunit;

namespace Elrotix.API.QH360.Tests
{
    public class LogAndDateTests
    {
        [Fact]
        public void LogWritesWhatItsLevelLetsThrough()
        {
            // A fresh GUID in the name makes the log file found below unique, so Single neither
            // matches a file from an earlier run nor throws on several matches.
            string name = "Test" + Guid.NewGuid().ToString("N");
            var log = LogHelper.SetConfig(LogLevel.WARN, "", name);
            log.Info("below the level");
            log.Warn("at the level");
            log.Error("above the level");

            string file = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*", SearchOption.AllDirectories).Single(f => f.Contains(name));
            string text = File.ReadAllText(file);
            Assert.Contains("WARN   - at the level", text);
            Assert.Contains("ERROR  - above the level", text);
            Assert.DoesNotContain("below the level", text);
        }

        [Fact]
        public void DatesFormatLongAndShort()
        {
            CustomDateFormatter formatter = new CustomDateFormatter();
            DateTime date = new DateTime(2026, 12, 10, 8, 5, 3);
            Assert.Equal("2026-12-10 08:05:03 2026-12-10 not a date", string.Format(formatter, "{0:L} {0:s} {1:L}", date, "not a date"));
        }
    }
}
