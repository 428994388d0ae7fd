// Stand-in for WMI's System.Management, which Mono leaves unimplemented: the members that the
// add-in calls. Win32_OperatingSystem answers its Caption from /etc/os-release; any other class
// answers no rows.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName] => properties[propertyName];
    }

    public class ManagementObjectSearcher
    {
        readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObject[] Get()
        {
            if (!className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                return new ManagementObject[0];
            string caption = "Linux";
            foreach (string line in File.ReadAllLines("/etc/os-release"))
                if (line.StartsWith("PRETTY_NAME="))
                    caption = line.Substring("PRETTY_NAME=".Length).Trim('"');
            return new[] { new ManagementObject(new Dictionary<string, object> { { "Caption", caption } }) };
        }
    }
}
