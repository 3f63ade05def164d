/*
 * Serves proxies over HTTP through the global web server. Bind registers RootDir as the handler
 * for a path built from the escaped rule name, and Rebind moves that registration when the rule
 * changes. Each request to the path fetches proxies for RuleName, formats them the same way as the
 * other output tasks and returns them as the response body. The saved settings hold no port or
 * path, since both come from the global port setting and RuleName.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ProxyChecker2.Design.Controls.OutputTaskControls;
using ProxyChecker2.Managers;
using CyneRex.HttpServer;
using System.Globalization;

namespace ProxyChecker2.OutputTasks
{
    public class OutputTaskLocalhost : OutputTask
    {
        public string Address => $@"http://127.0.0.1:{_port}/{Escape(RuleName)}";
        /// <summary>
        /// The port is read once from the global settings when the task is constructed, so a later
        /// change to that setting does not reach this instance.
        /// </summary>
        private readonly int _port = GlobalManager.PCSettings.OutputTaskLocalhostPort;

        public OutputTaskLocalhost()
        {
            Name = "";
            RuleName = "";
            IsRemoveAfterGet = false;
            CountOfProxies = 0;
            ProxyFormat = "[auth][ip]:[port]";
            LastWorkedTime = new DateTime();
            IsLastExecuteSuccess = false;
            IsRandom = false;
        }

        public override IOutputTaskSettingsControl GetSettingsControl()
        {
            return new OutputTaskSettingsLocalhostControl() { Task = this };
        }

        public override void Execute()
        {
            
        }

        /// <summary>
        /// Writes only the shared settings plus the Type value CreateTask needs. ReadTask does not
        /// call Bind, so loading a task does not register its URL handler.
        /// </summary>
        public override void WriteTask(XmlDocument doc)
        {
            XmlNode task = doc.CreateElement("Task");
            XmlAttribute attribute = doc.CreateAttribute("Type");
            attribute.Value = "OutputTaskLocalhost";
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

            attribute = doc.CreateAttribute("IsRandom");
            attribute.Value = IsRandom.ToString(CultureInfo.InvariantCulture);
            task.Attributes.Append(attribute);

            doc.DocumentElement?.AppendChild(task);
        }

        public override void ReadTask(XmlNode node)
        {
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
            IsRandom = bool.Parse(node.Attributes["IsRandom"].Value);
        }

        /// <summary>
        /// An unchanged name returns true without touching the server. Otherwise the old path is
        /// removed before the new one is added, so if Bind fails the task is bound at neither path
        /// and RuleName keeps its old value.
        /// </summary>
        public bool Rebind(string newRuleName)
        {
            if (RuleName == newRuleName)
            {
                return true;
            }
            Unbind(RuleName);
            return Bind(newRuleName);
        }

        /// <summary>
        /// RuleName changes only after the handler is registered, so if AddUrlHandler throws, the
        /// rule stays as it was and the method returns false.
        /// </summary>
        public bool Bind(string ruleName)
        {
            try
            {
                GlobalManager.WServer.AddUrlHandler("/" + Escape(ruleName), RootDir);
                RuleName = ruleName;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The name to unbind is passed in, which lets Rebind remove the old path while RuleName
        /// still holds the old value.
        /// </summary>
        public void Unbind(string ruleName)
        {
            GlobalManager.WServer.RemoveUrlHandler("/" + Escape(ruleName));
        }

        /// <summary>
        /// Only spaces become underscores, so names such as "a b" and "a_b" map to the same URL
        /// path.
        /// </summary>
        private string Escape(string name)
        {
            return name.Replace(" ", "_");
        }

        /// <summary>
        /// The server calls this for each request to the bound path. It reads the task's current
        /// settings on every call, so edits take effect on the next request.
        /// </summary>
        public void RootDir(HttpRequest request, HttpResponse response)
        {
            try
            {
                List<Proxies.Proxy> proxies = GlobalManager.ProxiesProvider.GetProxy(RuleName, CountOfProxies,
                    IsRemoveAfterGet, IsRandom);
                // With no proxies the response body is empty and the run counts as failed, with
                // the time recorded before returning.
                if (proxies.Count == 0)
                {
                    response.WriteText("", false);
                    IsLastExecuteSuccess = false;
                    LastWorkedTime = DateTime.Now;
                    return;
                }

                string answer = "";
                // Formatting matches the file tasks: exact fast paths for the two common formats,
                // otherwise token replacement, with each line ending in \r\n.
                if (ProxyFormat == "[ip]:[port]")
                {
                    foreach (var proxy in proxies)
                    {
                        answer += string.Format("{0}:{1}\r\n", proxy.IpString, proxy.Port);
                    }
                }
                else if (ProxyFormat == "[auth][ip]:[port]")
                {
                    foreach (var proxy in proxies)
                    {
                        answer += string.Format("{0}{1}:{2}\r\n", string.IsNullOrEmpty(proxy.Login) ? string.Empty : $"{proxy.Login}:{proxy.Password}@", proxy.IpString, proxy.Port);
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

                        answer += t + "\r\n";
                    }
                }
                response.WriteText(answer, false);
                LastWorkedTime = DateTime.Now;
                IsLastExecuteSuccess = true;
            }
            catch (Exception)
            {
                // On an exception no response text is written, and unlike the other exits,
                // LastWorkedTime is left unchanged.
                IsLastExecuteSuccess = false;
            }
        }
    }
}
