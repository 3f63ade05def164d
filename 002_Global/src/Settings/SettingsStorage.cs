using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NLog;

namespace Global
{
    /// <summary>
    /// Settings addressed by section, group and key, stored as text in an XML file.
    /// </summary>
    public class SettingsStorage
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly string _path;
        private readonly bool _readOnly;

        public SettingsStorage(string path, bool readOnly)
        {
            _path = path;
            _readOnly = readOnly;
            try
            {
                if (File.Exists(path))
                {
                    foreach (var e in XDocument.Load(path).Root.Elements("Setting"))
                    {
                        _values[Name((string) e.Attribute("Section"), (string) e.Attribute("Group"),
                            (string) e.Attribute("Key"))] = e.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Settings file {0} could not be read", path);
            }
        }

        /// <summary>
        /// Returns the stored value, or the default when the key is absent or its text does not
        /// convert. An absent key gets the default written to the file when addIfMissing is set.
        /// </summary>
        public T ReadSetting<T>(string section, string group, string key, T defaultValue, bool addIfMissing = true)
        {
            string text;
            lock (_values)
            {
                if (!_values.TryGetValue(Name(section, group, key), out text))
                {
                    if (addIfMissing)
                    {
                        WriteSetting(section, group, key, defaultValue, true);
                    }

                    return defaultValue;
                }
            }

            try
            {
                return (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Stores the value; the file is written now when save is set, else with the next save.
        /// </summary>
        public void WriteSetting<T>(string section, string group, string key, T value, bool save)
        {
            lock (_values)
            {
                _values[Name(section, group, key)] =
                    TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value) ?? "";
                if (save)
                {
                    Save();
                }
            }
        }

        public void Save()
        {
            if (_readOnly)
            {
                return;
            }

            lock (_values)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    new XDocument(new XElement("Settings", _values.OrderBy(v => v.Key).Select(v =>
                    {
                        var parts = v.Key.Split('\n');
                        return new XElement("Setting", new XAttribute("Section", parts[0]),
                            new XAttribute("Group", parts[1]), new XAttribute("Key", parts[2]), v.Value);
                    }))).Save(_path);
                }
                catch (Exception ex)
                {
                    Log.Debug(ex, "Settings file {0} could not be written", _path);
                }
            }
        }

        private static string Name(string section, string group, string key)
        {
            return section + "\n" + group + "\n" + key;
        }
    }
}
