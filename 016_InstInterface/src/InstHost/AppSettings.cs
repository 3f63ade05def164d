/*
 * Keeps two installer settings, an uninstall flag and a language string, in one lazily created
 * shared instance, and stores them as an XML file whose root holds Uninstallation and Language
 * elements. The parameterless Load and Save use the path set by the static constructor. Load
 * changes only the properties whose elements it reads and ignores failures, while Save reports
 * failure by returning false.
 */
using System;
using System.Xml;

namespace InstHost
{
    public class AppSettings
    {
        bool _uninstall;
        string _selected;

        protected static string defaultPath;
        protected static AppSettings instance;

        public bool Uninstall
        {
            get { return _uninstall; }
            set { _uninstall = value; }
        }

        public string DefaultSelected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public static AppSettings Instance
        {
            get
            {
                // The instance is created on first access, and later calls return the same object,
                // so settings loaded once are seen by every caller.
                if (instance == null)
                    instance = new AppSettings();
                return instance;
            }
        }

        public void Load()
        {
            Load(defaultPath);
        }

        public void Load(string path)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(path);
                if (doc.DocumentElement != null)
                {
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        // Names are matched exactly and unknown elements are skipped; if an
                        // element repeats, its last value wins.
                        switch (node.Name)
                        {
                            case "Uninstallation":
                                // Text other than a case-insensitive True or False throws here,
                                // and the empty catch ends the loop, so any elements after it are
                                // not read and their properties keep their old values.
                                Uninstall = bool.Parse(node.InnerText);
                                break;
                            case "Language":
                                DefaultSelected = node.InnerText;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            catch
            {
            }
        }

        public bool Save()
        {
            return Save(defaultPath);
        }

        public bool Save(string path)
        {
            try
            {
                var doc = new XmlDocument();
                // Each save builds a new document, so the file is replaced rather than merged.
                doc.LoadXml("<Properties></Properties>");
                XmlNode node;

                node = doc.CreateElement("Uninstallation");
                // This writes True or False, which bool.Parse in Load reads back.
                node.InnerText = Uninstall.ToString();
                doc.DocumentElement.AppendChild(node);

                node = doc.CreateElement("Language");
                node.InnerText = DefaultSelected;
                doc.DocumentElement.AppendChild(node);

                doc.Save(path);

                return true;
            }
            catch (Exception)
            {
                // Any failure, such as an unwritable path, gives false instead of an exception.
                return false;
            }
        }

        /// <summary>
        /// Runs once before first use, so the parameterless Load and Save always target
        /// uninstSettings.xml in the application's base directory, the file CreateUninstallerAction
        /// writes beside the uninstaller.
        /// </summary>
        static AppSettings()
        {
            defaultPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "uninstSettings.xml");
        }
    }
}
