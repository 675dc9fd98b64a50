// Stands in for Microsoft.Win32.RegistryKey on .NET 10 under Linux, on Mono's on-disk layout:
// a key is a folder (names lower-cased, as Mono writes them), its values are values.xml in it,
// <values><value name="..." type="string|expand|int|qword|bytearray|string-array">...</value></values>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Win32
{
    public sealed class RegistryKey : IDisposable
    {
        private readonly string folder;

        internal RegistryKey(string folder)
        {
            this.folder = folder;
        }

        private string ValuesFile
        {
            get { return Path.Combine(folder, "values.xml"); }
        }

        private string SubFolder(string name)
        {
            return Path.Combine(new[] { folder }.Concat(name.ToLowerInvariant().Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        public RegistryKey OpenSubKey(string name, bool writable = false)
        {
            string path = SubFolder(name);
            return Directory.Exists(path) ? new RegistryKey(path) : null;
        }

        public RegistryKey CreateSubKey(string name)
        {
            return new RegistryKey(Directory.CreateDirectory(SubFolder(name)).FullName);
        }

        public string[] GetSubKeyNames()
        {
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).ToArray() : new string[0];
        }

        private List<XElement> Load()
        {
            return File.Exists(ValuesFile) ? XElement.Load(ValuesFile).Elements("value").ToList() : new List<XElement>();
        }

        private XElement Find(string name)
        {
            return Load().FirstOrDefault(v => string.Equals((string)v.Attribute("name"), name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public object GetValue(string name, object defaultValue = null)
        {
            XElement value = Find(name);
            if (value == null)
                return defaultValue;
            switch ((string)value.Attribute("type"))
            {
                case "int": return int.Parse(value.Value);
                case "qword": return long.Parse(value.Value);
                case "bytearray": return Convert.FromBase64String(value.Value);
                case "string-array": return value.Elements("string").Select(s => s.Value).ToArray();
                default: return value.Value;
            }
        }

        public RegistryValueKind GetValueKind(string name)
        {
            XElement value = Find(name);
            if (value == null)
                throw new IOException("The specified registry value does not exist: " + name);
            switch ((string)value.Attribute("type"))
            {
                case "int": return RegistryValueKind.DWord;
                case "qword": return RegistryValueKind.QWord;
                case "bytearray": return RegistryValueKind.Binary;
                case "string-array": return RegistryValueKind.MultiString;
                case "expand": return RegistryValueKind.ExpandString;
                default: return RegistryValueKind.String;
            }
        }

        public void SetValue(string name, object value, RegistryValueKind kind = RegistryValueKind.Unknown)
        {
            List<XElement> values = Load();
            values.RemoveAll(v => string.Equals((string)v.Attribute("name"), name ?? "", StringComparison.OrdinalIgnoreCase));
            XElement element = new XElement("value", new XAttribute("name", name ?? ""));
            if (value is int || kind == RegistryValueKind.DWord)
                element.Add(new XAttribute("type", "int"), Convert.ToInt32(value).ToString());
            else if (value is long || kind == RegistryValueKind.QWord)
                element.Add(new XAttribute("type", "qword"), Convert.ToInt64(value).ToString());
            else if (value is byte[])
                element.Add(new XAttribute("type", "bytearray"), Convert.ToBase64String((byte[])value));
            else if (value is string[])
                element.Add(new XAttribute("type", "string-array"), ((string[])value).Select(s => new XElement("string", s)));
            else
                element.Add(new XAttribute("type", kind == RegistryValueKind.ExpandString ? "expand" : "string"), value.ToString());
            values.Add(element);
            Directory.CreateDirectory(folder);
            File.WriteAllText(ValuesFile, new XElement("values", values).ToString(SaveOptions.DisableFormatting));
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
