/*
 * Checks that WriterLogs.WriteLogToTxt appends tab-separated lines to a log file named by today's
 * date, and that it writes under application data when the given folder doesn't exist. Both tests
 * rebuild the expected file path with DayFile.
 */
using System;
using System.IO;
using WiLogWriter;
using Xunit;

namespace WiLogWriter.Tests
{
    public class WriterLogsTests
    {
        private static string DayFile(string folder)
        {
            return Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
        }

        [Fact]
        public void WriteLogToTxt_AppendsOneTabSeparatedLinePerCall()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wlog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            WriterLogs.WriteLogToTxt("Start", "LanvaTo", "1.0", 1, "first", folder);
            WriterLogs.WriteLogToTxt("Stop", "LanvaTo", "1.0", 9, "second", folder);

            // RemoveEmptyEntries drops the empty piece after the final line break, so each call
            // counts as exactly one line.
            string[] lines = File.ReadAllText(DayFile(folder)).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            string[] first = lines[0].Split('\t');
            // Field 0 is left unchecked, and level 1 is written as the text shown here.
            Assert.Equal(new[] { "Start", "LanvaTo", "1.0", "发生异常", "first" }, new[] { first[1], first[2], first[3], first[4], first[5] });
            // Level 9 is written as "UnKnow".
            Assert.Equal("UnKnow", lines[1].Split('\t')[4]);
        }

        [Fact]
        public void WriteLogToTxt_FallsBackToDefaultFolderWhenFolderIsMissing()
        {
            string missing = Path.Combine(Path.GetTempPath(), "wlog-missing-" + Guid.NewGuid().ToString("N"));
            string marker = Guid.NewGuid().ToString("N");

            WriterLogs.WriteLogToTxt("Fallback", "LanvaTo", "1.0", 2, marker, missing);

            // The writer does not create the missing folder.
            Assert.False(Directory.Exists(missing));
            string defaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WiLogWriter";
            // The marker is a fresh GUID, so it matches only this call's line even if the shared
            // default file already has entries.
            Assert.Contains(marker, File.ReadAllText(DayFile(defaultFolder)));
        }
    }
}
