/*
 * Sends error reports from the add-in to two places: a Bugsnag client created once in the static
 * constructor, and an NLog logger. InitNLog loads the logger's settings from NLog.config in the
 * add-in assembly's folder. InitNLog also stores the PowerPoint version, the assembly and a
 * one-line startup description, and later reports attach these. LogErrorAll reports an exception
 * to Bugsnag first and then to the local log.
 */
using Bugsnag;
using Bugsnag.Payload;
using NLog;
using NLog.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Reflection;
using Exception = System.Exception;

namespace Conferences
{
    static class Log
    {
        /// <summary>
        /// The logger is obtained in the static constructor, so it already exists before InitNLog
        /// assigns the configuration from NLog.config.
        /// </summary>
        public static NLog.Logger Instance { get; private set; }
        static Log()
        {
            bugsnag = new Bugsnag.Client("YOUR_BUGSNAG_API_KEY");

            LogManager.ReconfigExistingLoggers();
            Instance = NLog.LogManager.GetCurrentClassLogger();
        }

        private static Client bugsnag;
        /// <summary>
        /// The startup description built by InitNLog becomes the message of each exception logged
        /// locally. It stays null until InitNLog runs.
        /// </summary>
        private static string info;

        private static string powerpointVersion;
        private static System.Reflection.Assembly mainAssembly;

        public static void InitNLog(System.Reflection.Assembly assembly, string ppVersion)
        {
            LogManager.Configuration = new XmlLoggingConfiguration(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assembly.Location), "NLog.config"));

            string bitness;
            if (Environment.Is64BitOperatingSystem) bitness = "x64"; else bitness = "x86";

            // The arguments are not in placeholder order: {2} is the add-in version, {1} its
            // processor architecture, {3} the OS caption, {4} the bitness and {0} the PowerPoint
            // version. The bitness describes the operating system, not the process.
            info = String.Format("Addin {2} ({1}) started in {3} ({4}), PowerPoint {0}", ppVersion, assembly.GetName().ProcessorArchitecture, assembly.GetName().Version, GetOSFriendlyName(), bitness);

            powerpointVersion = ppVersion;
            mainAssembly = assembly;
        }
        public static void LogErrorAll(Exception ex)
        {
            LogErrorBugsnag(ex);
            LogErrorLocal(ex);
        }

        public static void LogErrorBugsnag(Exception ex)
        {
            // The callback reads powerpointVersion and mainAssembly, so InitNLog must run first;
            // otherwise the calls on those null fields throw inside the callback.
            bugsnag.Notify(ex, report =>
            {
                report.Event.Metadata.Add("PowerPoint", new Dictionary<string, String>() 
                    { 
                        {"PowerPoint version", powerpointVersion.ToString()},
                        {"Addin version", mainAssembly.GetName().Version.ToString()},
                        {"Addin architecture", mainAssembly.GetName().ProcessorArchitecture.ToString()},
                    });
            });
        }

        public static void LogErrorLocal(Exception ex)
        {
            Instance.Error(ex, info);
        }

        /// <summary>
        /// This overload writes the message at Info level, and the debug traces in the forms all go
        /// through it.
        /// </summary>
        public static void LogErrorLocal(String message)
        {
            Log.Instance.Info(message);
        }

        private static string GetOSFriendlyName()
        {
            string result = string.Empty;
            // This queries WMI for the operating system caption and returns the first row's
            // Caption. When the query yields no rows, the result is an empty string.
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
            using (searcher)
            using (ManagementObjectCollection rows = searcher.Get())
            foreach (ManagementObject os in rows)
            {
                using (os)
                    result = os["Caption"].ToString();
                // Only the first row is needed, so break leaves the loop and the using blocks
                // still dispose the collection and the searcher.
                break;
            }
            return result;
        }
    }
}
