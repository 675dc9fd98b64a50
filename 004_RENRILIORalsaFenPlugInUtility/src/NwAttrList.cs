using System.Collections.Generic;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// A list of attributes, such as search criteria or configuration settings.
    /// </summary>
    public class NwAttrList : List<NwAttr>
    {
        /// <summary>
        /// The first value of the first attribute with this name, or null.
        /// </summary>
        public NwValue findSingleValueForAttr(string name)
        {
            NwAttr attr = Find(a => a.getName() == name);
            if (attr == null || attr.getLength() == 0) {
                return null;
            }
            return attr.getValueList().getFirstValue();
        }
    }
}
