// Stand-in for Windows Management Instrumentation (System.Management); not Microsoft's library,
// whose Mono build throws NotImplementedException from every query. It holds only the members
// SystemMan's web-server watchdog uses. This machine has no service control manager, so a query
// of Win32_Service finds no instance: Get answers an empty collection, and the watchdog's
// restart of the Windows service goes on as it does where that service is not installed.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementPath
    {
        public string Path;

        public ManagementPath(string path)
        {
            Path = path;
        }
    }

    public class ManagementObject
    {
        private Dictionary<string, object> m_lstProperty = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return m_lstProperty[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> m_lstObject = new List<ManagementObject>();

        public IEnumerator GetEnumerator()
        {
            return m_lstObject.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        public string QueryString;

        public ManagementObjectSearcher(string queryString)
        {
            QueryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection();
        }
    }
}
