using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using CLSCLientLibrary;
using Microsoft.Win32;
using Xunit;

namespace Logger.Tests
{
    // The logger is a singleton with static state: all its tests stay in this one class so that they never run at once.
    public class QBWCLoggerTests : IDisposable
    {
        private const string QBWC_REG_PATH = @"SOFTWARE\Intuit\QBWebConnector";

        /// <summary>
        /// Restored in Dispose; xUnit builds a new instance per test, so each test also starts with
        /// an empty mOutput.
        /// </summary>
        private readonly TextWriter mOriginalOut = Console.Out;
        private readonly StringWriter mOutput = new StringWriter();

        public QBWCLoggerTests()
        {
            Console.SetOut(TextWriter.Synchronized(mOutput));
        }

        public void Dispose()
        {
            Console.SetOut(mOriginalOut);
        }

        /// <summary>
        /// The compiler passes the calling line, so calling this on the same line as a log call
        /// yields that report's expected LineNum.
        /// </summary>
        private static int CurrentLine([CallerLineNumber] int line = 0)
        {
            return line;
        }

        // Waits for the one line that the CLS stand-in prints for the report with this message, and reads its pairs.
        private IDictionary<string, string> WaitForReport(string message)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls because a report made through LogAsync is printed on another thread after the
            // log call returns; gives up after 10 seconds.
            while (watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                // The trailing ';' ends the match at the value's end, so waiting for message X
                // does not also catch a report whose message is Xe.
                string[] lines = mOutput.ToString().Split('\n').Where(l => l.Contains("ErrorMessage=" + message + ";")).ToArray();
                if (lines.Length > 0)
                {
                    Assert.Single(lines);
                    Assert.StartsWith("qbdt/LED LED: ", lines[0]);
                    // Trim drops the '\r' a Windows line ending leaves; splitting each pair only
                    // at its first '=' keeps values containing '=' whole.
                    return lines[0].Trim().Substring("qbdt/LED LED: ".Length).Split(new[] { "; " }, StringSplitOptions.None)
                        .Select(pair => pair.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
                }
                Thread.Sleep(20);
            }
            throw new TimeoutException("no report with message " + message);
        }

        [Fact]
        public void EachSeveritySendsOneReportWithTheCallersPlace()
        {
            string message = Guid.NewGuid().ToString();
            QBWCLogger.Instance.LogError((int)ErrorCodes.QBWC1003_APPSUPPORT_COULD_NOT_BE_REACHED, message + "e"); int errorLine = CurrentLine();
            QBWCLogger.Instance.LogSevereError((int)ErrorCodes.QBWC1007_ERROR_CONNECTING_TO_QB, message + "s"); int severeLine = CurrentLine();
            QBWCLogger.Instance.LogFatalError((int)ErrorCodes.QBWC1033_QBWC_UNABLE_TO_LOAD, message + "f"); int fatalLine = CurrentLine();

            var expected = new[] { Tuple.Create("e", "error", "1003", errorLine), Tuple.Create("s", "severe", "1007", severeLine), Tuple.Create("f", "fatal", "1033", fatalLine) };
            foreach (var report in expected)
            {
                IDictionary<string, string> fields = WaitForReport(message + report.Item1);
                Assert.Equal(report.Item2, fields["ErrorSeverity"]);
                Assert.Equal(report.Item3, fields["ErrorID"]);
                Assert.Equal(report.Item4.ToString(), fields["LineNum"]);
                Assert.Equal(nameof(EachSeveritySendsOneReportWithTheCallersPlace), fields["MethodName"]);
                Assert.EndsWith("QBWCLoggerTests.cs", fields["FileName"]);
                Assert.Equal("QBWC", fields["ProjectName"]);
            }
        }

        [Fact]
        public void AppNameAndVersionSetOnTheLoggerGoInLaterReports()
        {
            string message = Guid.NewGuid().ToString();
            QBWCLogger.Instance.setAppName("Shop Sync");
            QBWCLogger.Instance.SetProductVersion("2.3.0.215");
            QBWCLogger.Instance.LogError((int)ErrorCodes.QBWC1012_AUTHENTICATE_CALL_FAILED, message);

            IDictionary<string, string> fields = WaitForReport(message);
            Assert.Equal("Shop Sync", fields["AppName"]);
            Assert.Equal("2.3.0.215", fields["QBWCVersion"]);
        }

        [Fact]
        public void GuidIsWrittenOnceWhenTheKeyHasNoneAndEmptyWithoutTheKey()
        {
            // Starts from a key with no GUID value; false makes the delete a no-op when the key is
            // absent.
            Registry.CurrentUser.DeleteSubKeyTree(QBWC_REG_PATH, false);
            Registry.CurrentUser.CreateSubKey(QBWC_REG_PATH).Close();
            string first = Guid.NewGuid().ToString();
            string second = Guid.NewGuid().ToString();
            QBWCLogger.Instance.LogError((int)ErrorCodes.QBWC0000_GENERIC_ERROR, first);
            string firstGuid = WaitForReport(first)["QBWC_GUID"];
            QBWCLogger.Instance.LogError((int)ErrorCodes.QBWC0000_GENERIC_ERROR, second);

            Assert.True(Guid.TryParse(firstGuid, out _));
            Assert.Equal(firstGuid, WaitForReport(second)["QBWC_GUID"]);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(QBWC_REG_PATH))
            {
                Assert.Equal(firstGuid, key.GetValue("QBWC_GUID"));
            }

            // With the key gone, the report must carry an empty QBWC_GUID and the key must not be
            // recreated.
            Registry.CurrentUser.DeleteSubKeyTree(QBWC_REG_PATH);
            string withoutKey = Guid.NewGuid().ToString();
            QBWCLogger.Instance.LogError((int)ErrorCodes.QBWC0000_GENERIC_ERROR, withoutKey);
            Assert.Equal("", WaitForReport(withoutKey)["QBWC_GUID"]);
            Assert.Null(Registry.CurrentUser.OpenSubKey(QBWC_REG_PATH));
        }

        [Fact]
        public void FacadeHandsOutAServiceForTheAppAndContextGiven()
        {
            CLSCLientLibrary.Interface.ICloudLoggingService service = new CloudLoggerFacade().GetLoggingService("token", "webapp", "sync", "CLSLibraryConfig.xml");
            service.LogSync("", MessageType.LED, new Dictionary<string, string> { { "ErrorID", "1087" } }, new Dictionary<string, string> { { "QBWCVersion", "2.3" } });

            Assert.Equal("webapp/sync LED: ErrorID=1087; QBWCVersion=2.3", mOutput.ToString().Trim());
        }
    }
}
