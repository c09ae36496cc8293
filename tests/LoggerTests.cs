/*
 * These tests check that the application logger writes a CSV header and then one comma-separated
 * row per event. They also check that the communication logger writes each command as a header
 * line followed by a line of decimal bytes, and that it keeps earlier content when a later session
 * opens the same file.
 */
using System.IO;
using Ixdalin.GLM100C.Logger;
using Xunit;

namespace Ixdalin.GLM100C.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void BothLogsWriteTheirLinesToTheirFiles()
        {
            // A fresh temporary folder keeps old log files from shifting the line indexes that the
            // assertions use.
            string folder = Directory.CreateTempSubdirectory().FullName;
            string appLog = Path.Combine(folder, "app.csv"), commLog = Path.Combine(folder, "comm.log");

            ApplicationLogger app = ApplicationLogger.GetInstance(appLog);
            app.LogAppData("Main", "Load", AppEventType.Exception, "Start", "none");
            app.Dispose();
            CommunicationLogger comm = CommunicationLogger.GetInstance(commLog);
            comm.LogCommand(CommunicationOperations.Request, new byte[] { 1, 255 });
            comm.LogMessage("Port opened");
            comm.Dispose();
            // The instance is fetched again after Dispose, so this checks that a new session
            // writes to the same file; the first session's lines stay at indexes 0 to 4.
            CommunicationLogger.GetInstance(commLog).LogMessage("Second session");
            CommunicationLogger.GetInstance(commLog).Dispose();

            string[] appLines = File.ReadAllLines(appLog);
            Assert.Equal("Date Time,Module Name,Function Name,Event Type,Message,Details", appLines[0]);
            Assert.EndsWith(",Main,Load,Exception,Start,none", appLines[1]);
            string[] commLines = File.ReadAllLines(commLog);
            Assert.StartsWith("Request, Length: 2 Date/Time: ", commLines[0]);
            // The bytes {1, 255} are written in decimal, and each is followed by a space, which
            // gives "1 255 " with a trailing space.
            Assert.Equal("1 255 ", commLines[1]);
            Assert.StartsWith("Port opened, ", commLines[3]);
            Assert.StartsWith("Second session, ", commLines[5]);
        }
    }
}
