// Stand-in for WMI's System.Management, which Mono leaves unimplemented: the members that the
// add-in calls. Win32_OperatingSystem answers its Caption from /etc/os-release; any other class
// answers no rows.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject : Component
    {
        readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// This stub throws KeyNotFoundException for an unknown property, where System.Management
        /// throws ManagementException.
        /// </summary>
        public object this[string propertyName] => properties[propertyName];
    }

    public class ManagementObjectSearcher : Component
    {
        readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObjectCollection Get()
        {
            if (!className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                return new ManagementObjectCollection();
            string caption = "Linux";
            // A missing /etc/os-release throws FileNotFoundException here.
            foreach (string line in File.ReadAllLines("/etc/os-release"))
                if (line.StartsWith("PRETTY_NAME="))
                    caption = line.Substring("PRETTY_NAME=".Length).Trim('"');
            return new ManagementObjectCollection(new ManagementObject(new Dictionary<string, object> { { "Caption", caption } }));
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly ManagementObject[] rows;

        internal ManagementObjectCollection(params ManagementObject[] rows)
        {
            this.rows = rows;
        }

        public IEnumerator GetEnumerator() => rows.GetEnumerator();

        // The rows live in memory; there is nothing to release.
        public void Dispose() { }
    }
}
