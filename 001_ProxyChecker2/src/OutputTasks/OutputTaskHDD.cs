/*
 * Writes a batch of formatted proxies to a local file and saves or restores the task's settings as
 * XML. Execute takes proxies for RuleName from the global provider, renders one line per proxy
 * from ProxyFormat and writes them to Path. IsAppend decides whether the file is replaced or
 * extended. The outcome goes to IsLastExecuteSuccess and the run time to LastWorkedTime, and
 * WriteTask and ReadTask round-trip every setting by attribute name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ProxyChecker2.Design.Controls.OutputTaskControls;
using ProxyChecker2.Managers;
using System.IO;
using System.Globalization;
using Global;

namespace ProxyChecker2.OutputTasks
{
    public class OutputTaskHDD : OutputTask
    {
        /// <summary>
        /// Interval defaults to ten minutes and is saved and loaded, but Execute never reads it.
        /// </summary>
        public TimeSpan Interval { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// When false, each run replaces the file's contents; when true, the new lines go after the
        /// existing ones. In both cases the file is created if it does not exist.
        /// </summary>
        public bool IsAppend { get; set; }

        public OutputTaskHDD()
        {
            Interval = new TimeSpan(0, 0, 10, 0);
            Name = "";
            RuleName = "";
            IsRemoveAfterGet = false;
            CountOfProxies = 0;
            ProxyFormat = "[auth][ip]:[port]";
            LastWorkedTime = new DateTime();
            IsLastExecuteSuccess = false;
            IsAppend = false;
            IsRandom = false;
        }

        public override IOutputTaskSettingsControl GetSettingsControl()
        {
            return new OutputTaskSettingsHDDControl() { Task = this };
        }

        public override void Execute()
        {
            try
            {
                // An empty result ends the run as a failure without touching the file. The return
                // still passes through finally, which stamps LastWorkedTime.
                List<Proxies.Proxy> proxies = GlobalManager.ProxiesProvider.GetProxy(RuleName, CountOfProxies,
                    IsRemoveAfterGet, IsRandom);
                if (proxies.Count == 0)
                {
                    IsLastExecuteSuccess = false;
                    return;
                }

                string lines = "";
                // The two common formats are matched exactly and built directly, and any other
                // string is treated as a template of bracketed tokens. Every line, the last
                // included, ends in \r\n, so appended runs keep one proxy per line.
                if (ProxyFormat == "[ip]:[port]")
                {
                    foreach (var proxy in proxies)
                    {
                        lines += string.Format("{0}:{1}\r\n", proxy.IpString, proxy.Port);
                    }
                }
                else if (ProxyFormat == "[auth][ip]:[port]")
                {
                    foreach (var proxy in proxies)
                    {
                        lines += string.Format("{0}{1}:{2}\r\n", string.IsNullOrEmpty(proxy.Login) ? string.Empty : $"{proxy.Login}:{proxy.Password}@", proxy.IpString, proxy.Port);
                    }
                }
                else
                {
                    foreach (var proxy in proxies)
                    {
                        string t = ProxyFormat;
                        t = t.Replace("[ip]", proxy.IpString);
                        t = t.Replace("[port]", proxy.Port.ToString(CultureInfo.InvariantCulture));
                        t = t.Replace("[real_ip]", proxy.RealIpString);
                        t = t.Replace("[type]", proxy.ProxyTypeString);
                        t = t.Replace("[white_list]", proxy.WhiteListString);
                        t = t.Replace("[time_check]", proxy.LastCheckTimeString);
                        t = t.Replace("[latency]", proxy.LatencyString);
                        t = t.Replace("[time_now]", DateTime.Now.ToLongTimeString());
                        t = t.Replace("[country]", proxy.CountryName);
                        t = t.Replace("[country_code]", proxy.CountryCode);
                        t = t.Replace("[login]", proxy.Login);
                        t = t.Replace("[password]", proxy.Password);
                        t = t.Replace("[auth]", string.IsNullOrEmpty(proxy.Login) ? string.Empty : $"{proxy.Login}:{proxy.Password}@");

                        lines += t + "\r\n";
                    }
                }
                // A missing directory, a locked file or a denied path throws here, and the catch
                // records the run as failed.
                using (StreamWriter file = new StreamWriter(Path, IsAppend))
                {
                    file.Write(lines);
                }
                IsLastExecuteSuccess = true;
            }
            catch (Exception)
            {
                // All exceptions are swallowed, so callers learn of a failure only through
                // IsLastExecuteSuccess.
                IsLastExecuteSuccess = false;
            }
            finally
            {
                LastWorkedTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Appends one Task element under the document root, typed for CreateTask's dispatch; with
        /// no root element it is dropped. Last-run state is not written, so a reloaded task starts
        /// from the constructor defaults.
        /// </summary>
        public override void WriteTask(XmlDocument doc)
        { 
            XmlNode task = doc.CreateElement("Task");
            XmlAttribute attribute = doc.CreateAttribute("Type");
            attribute.Value = "OutputTaskHDD";
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Interval");
            attribute.Value = Interval.ToString();
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Name");
            attribute.Value = Name;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("RuleName");
            attribute.Value = RuleName;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("IsRemoveAfterGet");
            attribute.Value = IsRemoveAfterGet.ToString(CultureInfo.InvariantCulture);
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("CountOfProxies");
            attribute.Value = CountOfProxies.ToString(CultureInfo.InvariantCulture);
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("ProxyFormat");
            attribute.Value = ProxyFormat;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Path");
            attribute.Value = Path;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("IsAppend");
            attribute.Value = IsAppend.ToString(CultureInfo.InvariantCulture);
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("IsRandom");
            attribute.Value = IsRandom.ToString(CultureInfo.InvariantCulture);
            task.Attributes.Append(attribute);
            
            doc.DocumentElement?.AppendChild(task);
        }

        /// <summary>
        /// Name is optional. A missing required attribute throws NullReferenceException, and bad
        /// text throws from its Parse call, possibly after earlier properties are already set. A
        /// negative CountOfProxies is clamped to 0.
        /// </summary>
        public override void ReadTask(XmlNode node)
        {
            Interval = TimeSpan.Parse(node.Attributes["Interval"].Value);
            if (node.Attributes["Name"] != null)
            {
                Name = node.Attributes["Name"].Value;
            }
            RuleName = node.Attributes["RuleName"].Value;
            IsRemoveAfterGet = bool.Parse(node.Attributes["IsRemoveAfterGet"].Value);
            int count = Int32.Parse(node.Attributes["CountOfProxies"].Value);
            if (count < 0)
            {
                count = 0;
            }
            CountOfProxies = count;
            ProxyFormat = node.Attributes["ProxyFormat"].Value;
            Path = node.Attributes["Path"].Value;
            IsAppend = bool.Parse(node.Attributes["IsAppend"].Value);
            IsRandom = bool.Parse(node.Attributes["IsRandom"].Value);
        }
    }
}
