/*
 * Runs Logger against real files in the ProgramData log folder, which the field creates as the
 * installer would. Each test gives its logger a log name of its own and reads the file back to see
 * when writes reach disk. Exception or high-priority messages are written at once, and other
 * messages only on Flush. SetLogName also checks the name and trims an oversized log.
 */
using System;
using System.IO;
using System.Linq;

using Xunit;

namespace BasicVirusCheckAPI.Tests
{
    /// <summary>
    /// Tests of <see cref="Logger" />, each with a log file of its own.
    /// </summary>
    public class LoggerTests
    {
        /// <summary>
        /// The marker that a new logger writes first.
        /// </summary>
        private const string MARKER = "APPLICATION STARTED";

        /// <summary>
        /// The log folder, made as the installer would make it.
        /// </summary>
        private readonly string _logFolder = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), @"Sony Corporation\PELVOVAN Care\")).FullName;

        [Fact]
        public void ExceptionAndHighMessagesAreWrittenAtOnceAfterTheMarker()
        {
            var logger = new Logger();
            logger.SetLogName("immediate");
            string logPath = Path.Combine(_logFolder, "immediate.log");

            logger.Log("disk failed", Category.Exception, Priority.Low);
            string log = File.ReadAllText(logPath);
            // The marker must be found and must come before the message, so the first write to a
            // new log begins with the marker.
            Assert.True(log.IndexOf(MARKER) >= 0 && log.IndexOf(MARKER) < log.IndexOf("disk failed"));

            logger.Log("scan stopped", Category.Information, Priority.High);
            Assert.Contains("scan stopped", File.ReadAllText(logPath));
        }

        [Fact]
        public void OtherMessagesWaitForFlush()
        {
            var logger = new Logger();
            logger.SetLogName("buffered");
            string logPath = Path.Combine(_logFolder, "buffered.log");

            logger.Log("scan started", Category.Information, Priority.Low);
            // A low-priority information message must not create the file before Flush.
            Assert.False(File.Exists(logPath));

            logger.Flush();
            Assert.Contains("scan started", File.ReadAllText(logPath));
        }

        [Fact]
        public void SetLogNameRefusesAFullPathAndGivesTheLogExtension()
        {
            var logger = new Logger();

            // A rooted path is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => logger.SetLogName(Path.Combine(_logFolder, "rooted.log")));

            // The given extension is replaced, so renamed.txt becomes renamed.log.
            logger.SetLogName("renamed.txt");
            Assert.Equal("renamed.log", logger.LogFile);
        }

        [Fact]
        public void ALogOverFiveMegabytesIsTrimmedWhenTakenUp()
        {
            string logPath = Path.Combine(_logFolder, "large.log");
            // 120000 lines of 45 to 51 characters plus CRLF come to about 6.2 million bytes, over
            // 5242880.
            File.WriteAllLines(logPath, Enumerable.Range(0, 120000).Select(line => "line " + line + new string('.', 40)));
            Assert.True(new FileInfo(logPath).Length > 5242880);

            // Only taking up the name, with nothing logged, trims the file.
            new Logger().SetLogName("large");

            Assert.True(new FileInfo(logPath).Length < 5242880);
            // The newest line survives, so trimming drops lines from the start.
            Assert.EndsWith("line 119999" + new string('.', 40), File.ReadAllLines(logPath).Last());
        }
    }
}
