// Stands in for PowerShell's PSObject: an object seen through its named properties.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management.Automation
{
    public class PSObject
    {
        readonly object m_base;
        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; }

        public PSObject(object baseObject, IDictionary<string, object> properties = null)
        {
            m_base = baseObject;
            Properties = new PSMemberInfoCollection<PSPropertyInfo>((properties ?? new Dictionary<string, object>())
                .Select(kv => new PSPropertyInfo(kv.Key, kv.Value)).ToList());
        }

        public object BaseObject { get { return m_base; } }

        public override string ToString()
        {
            return Convert.ToString(m_base);
        }
    }

    public class PSPropertyInfo
    {
        public PSPropertyInfo(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; set; }
    }

    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSPropertyInfo
    {
        readonly List<T> m_items;
        internal PSMemberInfoCollection(List<T> items) { m_items = items; }

        public T this[string name]
        {
            get { return m_items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
