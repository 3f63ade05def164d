using System;
using System.IO;

namespace InstHost
{    
        public class AppSettings
        {
            /// <summary>
            /// Settings live beside the executable, so saving needs write access to the program
            /// folder.
            /// </summary>
            static AppSettings()
            {
                // Set the default file path.
                defaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.xml");
            }

            public bool Uninstall { get; set; }

            #region Singleton Pattern

            protected static string defaultPath;           
            
            public string DefaultSelected { get; set; }

            protected static AppSettings instance;
            public static AppSettings Instance
            {
                get
                {
                    // Lazy creation is not locked, so two threads reaching this at once could each
                    // build an instance.
                    if (instance == null)
                    {
                        instance = new AppSettings();
                    }

                    return instance;
                }
            }

            /// <summary>
            /// The constructor is public, so other instances can exist beside Instance; each loads
            /// and saves independently.
            /// </summary>
            public AppSettings()
            {
                Uninstall = false;

                DefaultSelected = "";
            }
            #endregion

            /// <summary>
            /// Attempts to load settings from the default location.
            /// </summary>
            public void Load()
            {
                Load(defaultPath);
            }

            /// <summary>
            /// Attempts to load settings from the specified path.
            /// </summary>
            /// <param name="path">The path of an XML settings file.</param>
            public void Load(string path)
            {
                try
                {
                    //Loads the document
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // Any failure (missing file, malformed XML, a non-boolean Uninstall value) is
                    // swallowed by the empty catch, so properties keep their current values.
                    // Fields read before the failing node stay applied.
                    doc.Load(path);

                    //Loops through child nodes
                    if (doc.DocumentElement != null)
                        foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
                        {
                            // bool.Parse accepts "True"/"False" in any case, matching what Save
                            // writes via Uninstall.ToString().
                            if (node.Name == "Uninstall") Uninstall = bool.Parse(node.InnerText);                            

                            if (node.Name == "DefaultSelected") DefaultSelected = node.InnerText;

                        }
                }
                catch
                {
                }

            }


            /// <summary>
            /// Saves settings to the default location.
            /// </summary>
            public bool Save()
            {
                return Save(defaultPath);
            }


            /// <summary>
            /// Saves settings to the specified path.
            /// </summary>
            /// <param name="path">The path to an XML file.</param>
            public bool Save(string path)
            {
                System.Xml.XmlDocument doc;
                System.Xml.XmlNode node;
                try
                {
                    //Creates and populates the document
                    doc = new System.Xml.XmlDocument();
                    // The root element name is never checked by Load, which reads child nodes of
                    // whatever root is present.
                    doc.LoadXml("<ProxyChecker></ProxyChecker>");

                    if (doc.DocumentElement != null)
                    {
                        node = doc.CreateElement("Uninstall");
                        node.InnerText = Uninstall.ToString();
                        doc.DocumentElement.AppendChild(node);

                        node = doc.CreateElement("DefaultSelected");
                        // A null DefaultSelected is written as an empty element and reads back as
                        // "".
                        node.InnerText = DefaultSelected;
                        doc.DocumentElement.AppendChild(node);

                    }
                    //Saves the document
                    doc.Save(path);
                    return true;
                }
                catch (Exception)
                {
                    // Callers learn of a failed write only through this return value.
                    return false;
                }

                
            }
        }
}
