/*
 * Checks that, once logging is initialised, LogErrorAll writes both a startup line with the add-in
 * and PowerPoint versions and the exception to the log file.
 */
using System;
using System.IO;
using NLog;
using Xunit;

namespace Conferences.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogErrorAll_writes_the_startup_info_and_the_exception_to_the_log_file()
        {
            string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Conferences", "log.txt");
            File.Delete(logFile);

            Log.InitNLog(typeof(PPutils).Assembly, "16.0");
            Log.LogErrorAll(new InvalidOperationException("slide code lookup failed"));
            // Flushing forces buffered log output to disk before the file is read back.
            LogManager.Flush();

            string log = File.ReadAllText(logFile);
            Assert.Matches(@"Addin 1\.0\.0\.0 \(MSIL\) started in .+ \(x(64|86)\), PowerPoint 16\.0", log);
            Assert.Contains("System.InvalidOperationException: slide code lookup failed", log);
        }
    }
}
