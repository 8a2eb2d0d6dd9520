/*
 * Reads and writes the host application's updater settings as an XML file in a given directory,
 * defaulting to the application base directory. Load returns null when the file does not exist, so
 * callers must handle a missing configuration. Save rewrites any existing file in full.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CyriBex.AutoUpdate
{
    /// <summary>
    /// 宿主应用的配置文件（UpdaterConfig.xml）。
    /// </summary>
    [XmlRoot("UpdaterConfig")]
    public class UpdateConfig
    {
        private static readonly string FileName = "UpdaterConfig.xml";

        public string ServerUrl { get; set; }
        public string ApplicationId { get; set; }
        public string CurrentVersion { get; set; }
        public string EntryPoint { get; set; }
        public bool AutoUpdate { get; set; }
        public bool Silent { get; set; }
        public bool CheckOnStartup { get; set; }

        public static UpdateConfig Load(string directory = null)
        {
            directory = directory ?? AppDomain.CurrentDomain.BaseDirectory;
            var path = Path.Combine(directory, FileName);
            // A missing file yields null, not a default instance.
            if (!File.Exists(path)) return null;

            var ser = new XmlSerializer(typeof(UpdateConfig));
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (UpdateConfig)ser.Deserialize(fs);
            }
        }

        public void Save(string directory = null)
        {
            directory = directory ?? AppDomain.CurrentDomain.BaseDirectory;
            var path = Path.Combine(directory, FileName);
            var ser = new XmlSerializer(typeof(UpdateConfig));
            // FileMode.Create truncates an existing file, so no stale XML remains after the new
            // content.
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                ser.Serialize(fs, this);
            }
        }
    }
}
