/*
 * Reads and writes string settings stored as add elements with key and value attributes under
 * /configuration/appSettings. EnsureConfig must run first, copying the shipped file beside the
 * executable into the per-user folder when no user copy exists; WriteConfig changes only the user
 * copy and fails if it is missing. ReadConfig looks in the user copy, then in the shipped one, so
 * a key absent from the user copy still gets its shipped value.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace TelmeRa
{
    /// <summary>
    /// The settings: Config.xml beside the exe holds the defaults; the user's copy is
    /// %LOCALAPPDATA%\InfraRead\Config.xml (made by App at start).
    /// File: &lt;configuration&gt;&lt;appSettings&gt;&lt;add key="..." value="..."/&gt;...
    /// </summary>
    public class xmlConfig
    {
        public const string FileName = "Config.xml";

        public static string DefaultConfigPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName); }
        }

        public static string ConfigPath
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The folder is named after the entry assembly and sits under the local
                // application data directory.
                return Path.Combine(folder, Assembly.GetEntryAssembly().GetName().Name, FileName);
            }
        }

        /// <summary>
        /// Makes the user's config file from the shipped one when it does not exist.
        /// </summary>
        public static void EnsureConfig()
        {
            if (!File.Exists(ConfigPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                // Only runs when no user copy exists, so user settings are never overwritten here.
                File.Copy(DefaultConfigPath, ConfigPath);
            }
        }

        /// <summary>
        /// The value of key; from the shipped defaults when the user's file lacks it.
        /// </summary>
        public string ReadConfig(string key)
        {
            string value = Read(ConfigPath, key);
            if (value == null)
            {
                value = Read(DefaultConfigPath, key);
            }
            // A key found in neither file gives "", so callers cannot tell a missing key from an
            // empty value.
            return value ?? "";
        }

        public void WriteConfig(string key, string value)
        {
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(ConfigPath);
            XmlElement settings = (XmlElement)doc.SelectSingleNode("/configuration/appSettings");
            XmlElement node = FindKey(settings, key);
            // An existing add element is updated in place; an unknown key gets a new element at
            // the end of appSettings.
            if (node == null)
            {
                node = doc.CreateElement("add");
                node.SetAttribute("key", key);
                settings.AppendChild(node);
            }
            node.SetAttribute("value", value ?? "");
            doc.Save(ConfigPath);
        }

        private static string Read(string path, string key)
        {
            // A missing file reads as no value, which lets ReadConfig fall back to the shipped
            // defaults.
            if (!File.Exists(path))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            XmlElement node = FindKey(doc.SelectSingleNode("/configuration/appSettings"), key);
            return node == null ? null : node.GetAttribute("value");
        }

        private static XmlElement FindKey(XmlNode settings, string key)
        {
            foreach (XmlNode node in settings.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // The first matching add element wins when a key appears twice; element names and
                // keys compare case-sensitively.
                if (element != null && element.Name == "add" && element.GetAttribute("key") == key)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
