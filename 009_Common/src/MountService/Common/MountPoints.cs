using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MountService.Common
{
    /// <summary>
    /// The mount records of one plug-in or of all of them, the XML the service hands its clients.
    /// </summary>
    [Serializable]
    public class MountPoints
    {
        [XmlElement("MountInfo")]
        public List<MountInfo> MountInfoList = new List<MountInfo>();

        public string ToXml()
        {
            StringWriter sw = new StringWriter();
            new XmlSerializer(typeof(MountPoints)).Serialize(sw, this);
            return sw.ToString();
        }

        public static MountPoints FromXml(string xml)
        {
            return (MountPoints)new XmlSerializer(typeof(MountPoints)).Deserialize(new StringReader(xml));
        }
    }
}
