/*
 * Defines the manifest's XML shape and converts it to and from files and strings with
 * XmlSerializer. Manifest fields map to child elements under an AutoUpdater root, while the
 * package and each File inside Files map their fields to attributes. Save writes UTF-8 without a
 * byte-order mark, and ToXml's string declares UTF-8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CyriBex.AutoUpdate
{
    /// <summary>
    /// UpdateList.xml 清单模型（基于 .NET Framework 自带的 System.Xml.Serialization）。
    /// </summary>
    [XmlRoot("AutoUpdater")]
    public class UpdateManifest
    {
        public string ApplicationId { get; set; }

        public string AppName { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// A local version below this one forces a full update that includes every listed file.
        /// </summary>
        public string MinVersion { get; set; }

        public string Url { get; set; }

        public string EntryPoint { get; set; }

        public string PublishTime { get; set; }

        public PackageInfo Package { get; set; }

        /// <summary>
        /// Serialized as a Files element containing File elements. The list starts empty, so a
        /// manifest without Files still yields an empty list.
        /// </summary>
        [XmlArray("Files")]
        [XmlArrayItem("File")]
        public List<ManifestFile> Files { get; set; } = new List<ManifestFile>();
    }

    public class ManifestFile
    {
        [XmlAttribute("Name")] public string Name { get; set; }
        [XmlAttribute("Version")] public string Version { get; set; }
        /// <summary>
        /// Compared against the local file length; a value of 0 disables the early size check.
        /// </summary>
        [XmlAttribute("Size")] public long Size { get; set; }
        [XmlAttribute("Hash")] public string Hash { get; set; }
        /// <summary>
        /// When empty, the file sits directly under the application directory and is located by
        /// Name.
        /// </summary>
        [XmlAttribute("RelativePath")] public string RelativePath { get; set; }
    }

    public class PackageInfo
    {
        [XmlAttribute("Name")] public string Name { get; set; }
        [XmlAttribute("Size")] public long Size { get; set; }
        [XmlAttribute("Hash")] public string Hash { get; set; }
    }

    public static class ManifestSerializer
    {
        public static UpdateManifest Load(string path)
        {
            var ser = new XmlSerializer(typeof(UpdateManifest));
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (UpdateManifest)ser.Deserialize(fs);
            }
        }

        public static UpdateManifest FromXml(string xml)
        {
            var ser = new XmlSerializer(typeof(UpdateManifest));
            using (var sr = new StringReader(xml))
            {
                return (UpdateManifest)ser.Deserialize(sr);
            }
        }

        public static void Save(UpdateManifest manifest, string path)
        {
            var ser = new XmlSerializer(typeof(UpdateManifest));
            // Indented output without a byte-order mark; the XML declaration states UTF-8.
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(path, settings))
            {
                ser.Serialize(writer, manifest);
            }
        }

        public static string ToXml(UpdateManifest manifest)
        {
            var ser = new XmlSerializer(typeof(UpdateManifest));
            using (var sw = new Utf8StringWriter())
            {
                ser.Serialize(sw, manifest);
                return sw.ToString();
            }
        }
    }

    /// <summary>
    /// StringWriter reports UTF-16 by default, and XmlSerializer writes that into the XML
    /// declaration. Overriding Encoding makes ToXml declare UTF-8 instead.
    /// </summary>
    internal class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => new UTF8Encoding(false);
    }
}
