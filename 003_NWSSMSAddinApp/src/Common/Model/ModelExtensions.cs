using System;
using System.Xml;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.Model;

namespace NWSSMSAddinApp.Common.Model
{
    /// <summary>
    /// Reads and writes the servers kept in the persisted settings file, one element each, their
    /// fields as attributes (an unset field is written empty so the XPath queries still match it).
    /// </summary>
    internal static class ModelExtensions
    {
        public static DDRInfo CreateDDRInfo(this XmlNode node)
        {
            return new DDRInfo
            {
                IP = Read(node, "IP"),
                STORAGE_UNIT = Read(node, "STORAGE_UNIT"),
                FC_SERVICE_NAME = Read(node, "FC_SERVICE_NAME"),
                USER_NAME = Read(node, "USER_NAME"),
                VDISK_ENABLED = "true".Equals(Read(node, "VDISK_ENABLED")),
                VDISK_USER_NAME = Read(node, "VDISK_USER_NAME")
            };
        }

        public static RecoverPointServer CreateRecoverPointServer(this XmlNode node)
        {
            return new RecoverPointServer(Read(node, "IP"), Read(node, "USER_NAME"));
        }

        public static ECDMAppliance CreateECDMAppliance(this XmlNode node)
        {
            long port;
            long.TryParse(Read(node, "PORT"), out port);
            return new ECDMAppliance { IP = Read(node, "IP"), PORT = port, USER_NAME = Read(node, "USER_NAME"), TENANT = Read(node, "TENANT") };
        }

        public static XmlNode ToXmlNode(this DDRInfo value, XmlDocument doc, string name)
        {
            return Create(doc, name, "IP", value.IP, "STORAGE_UNIT", value.STORAGE_UNIT, "FC_SERVICE_NAME", value.FC_SERVICE_NAME,
                "USER_NAME", value.USER_NAME, "VDISK_ENABLED", value.VDISK_ENABLED ? "true" : "false", "VDISK_USER_NAME", value.VDISK_USER_NAME);
        }

        public static XmlNode ToXmlNode(this RecoverPointServer value, XmlDocument doc, string name)
        {
            return Create(doc, name, "IP", value.IP, "USER_NAME", value.USER_NAME);
        }

        public static XmlNode ToXmlNode(this ECDMAppliance value, XmlDocument doc, string name)
        {
            return Create(doc, name, "IP", value.IP, "PORT", Convert.ToString(value.PORT), "USER_NAME", value.USER_NAME, "TENANT", value.TENANT);
        }

        private static string Read(XmlNode node, string attribute)
        {
            XmlAttribute attr = node.Attributes[attribute];
            return attr == null ? null : attr.Value;
        }

        private static XmlNode Create(XmlDocument doc, string name, params string[] attributes)
        {
            XmlElement element = doc.CreateElement(name);
            for (int i = 0; i < attributes.Length; i += 2)
            {
                element.SetAttribute(attributes[i], attributes[i + 1] ?? string.Empty);
            }
            return element;
        }
    }
}
