/*
 * Uploads a batch of formatted proxies to a remote server and saves or restores the task's
 * settings as XML. Execute takes proxies for RuleName from the global provider and renders one
 * line per proxy from ProxyFormat. It writes the text to a trash-folder file named after the last
 * segment of Path, then uploads that file to the directory part of Path. The outcome goes to
 * IsLastExecuteSuccess and the run time to LastWorkedTime.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ProxyChecker2.Design.Controls.OutputTaskControls;
using ProxyChecker2.Managers;
using System.IO;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using Global;
using Global.Ftp;
using ProxyChecker2.Properties;
using CyneRex.FTP;
using CyneRex.InterfacesLibrary.Enums.Ftp;

namespace ProxyChecker2.OutputTasks
{
    public class OutputTaskFtp : OutputTask
    {
        public string Login { get; set; }
        public string Pass { get; set; }
        public string Server { get; set; }
        public Int32 Port { get; set; }
        /// <summary>
        /// Interval defaults to ten minutes; in this class it is only stored and loaded, and
        /// Execute never reads it.
        /// </summary>
        public TimeSpan Interval { get; set; }
        /// <summary>
        /// Path holds the remote directory and the file name together, and Execute splits it:
        /// "/pub/list.txt" gives the file "list.txt" and the directory "/pub/".
        /// </summary>
        public string Path { get; set; } 
        /// <summary>
        /// Execute stops unless this parses as a FileTransferProtocolTypeV4 value, and the empty
        /// default does not parse.
        /// </summary>
        public string Protocol { get; set; }


        /// <summary>
        /// These defaults give an unconfigured task: LastWorkedTime starts at DateTime's minimum
        /// value and IsLastExecuteSuccess at false.
        /// </summary>
        public OutputTaskFtp()
        {
            Name = "";
            RuleName = "";
            IsRemoveAfterGet = false;
            CountOfProxies = 0;
            ProxyFormat = "[auth][ip]:[port]";
            LastWorkedTime =new DateTime();
            IsLastExecuteSuccess = false;
            IsRandom = false;

            Interval = new TimeSpan(0, 0, 10, 0);

            Login = "";
            Pass = "";
            Server = "";
            Port = 0;
            Path = "";
            Protocol = "";
        }

        public override IOutputTaskSettingsControl GetSettingsControl()
        {
            return new OutputTaskSettingsFtpControl() { Task = this };
        }

        public override void Execute()
        {
            try
            {
                // An empty result ends the run early as a failure. The return still passes through
                // finally, which stamps LastWorkedTime.
                List<Proxies.Proxy> proxies = GlobalManager.ProxiesProvider.GetProxy(RuleName, CountOfProxies,
                    IsRemoveAfterGet, IsRandom);
                if (proxies.Count == 0)
                {
                    IsLastExecuteSuccess = false;
                    return;
                }

                string lines = "";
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
                        // Tokens are replaced in sequence, so later replacements also scan text
                        // inserted by earlier tokens. [country] cannot match inside [country_code]
                        // because the character after "country" differs. [time_now] is the local
                        // time when that line is built.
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

                //Получение локального пути и формирование файла
                var info =  new FileInfo(Path);
                // The local copy sits in the trash folder under the bare file name. serverPath
                // strips that name off the end of Path, which leaves the directory with its
                // trailing separator.
                string localPath = $"{GlobalSettings.TrashFolder}\\{info.Name}";
                string serverPath = Path.Remove(Path.Length - info.Name.Length);

                // The file is deleted first because the writer below opens in append mode; without
                // the delete, text from an earlier run with the same file name would be uploaded
                // again.
                if (File.Exists(localPath))
                {
                    File.Delete(localPath);
                }
                using (var file = new StreamWriter(localPath, true))
                {
                    file.Write(lines);
                }

                // The local file is already written by the time the protocol is checked. An
                // unparsable value throws, and the catch turns that into a failed run.
                if (!Enum.TryParse(Protocol,out FileTransferProtocolTypeV4 type))
                {
                    throw new Exception(ProxyChecker2StringResources.протокол_сервера_не_распознан);
                }

                //Отправка файла на сервер
                FtpBrowser br;
                FtpExecutor.UploadFile(out br, Server, Port, type, new FtpAuthorization(Login, Pass),
                    new FtpProxies(), serverPath, localPath, true, false, FtpPathType.resource);
                // UploadFile reports a failed login or transfer through ErrorDetected, not by throwing.
                IsLastExecuteSuccess = !FtpExecutor.ErrorDetected;
            }
            catch (Exception)
            {
                // Any exception from fetching, formatting, file writing or the upload marks the
                // run as failed, and nothing is rethrown to the caller.
                IsLastExecuteSuccess = false;
            }
            finally
            {
                LastWorkedTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Appends one Task element under the document root, with the Type value that CreateTask
        /// dispatches on; if the document has no root, the element is built but never attached.
        /// Numbers and booleans use invariant culture, and Interval uses TimeSpan's default format
        /// (e.g. "00:10:00"), so ReadTask can parse them back.
        /// </summary>
        public override void WriteTask(XmlDocument doc)
        {
            
            XmlNode task = doc.CreateElement("Task");
            
            XmlAttribute attribute = doc.CreateAttribute("Type");
            attribute.Value = "OutputTaskFtp";
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Name");
            attribute.Value = Name;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("RuleName");
            attribute.Value = RuleName;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Login");
            attribute.Value = Login;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Pass");
            attribute.Value = Pass;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Server");
            attribute.Value = Server;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Port");
            attribute.Value = Port.ToString(CultureInfo.InvariantCulture);
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Path");
            attribute.Value = Path;
            task.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("Protocol");
            attribute.Value = Protocol;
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

            attribute = doc.CreateAttribute("Interval");
            attribute.Value = Interval.ToString();
            task.Attributes.Append(attribute);

            doc.DocumentElement?.AppendChild(task);
            
        }

        /// <summary>
        /// Name is optional, but every other attribute is required. A missing attribute throws
        /// NullReferenceException, and a malformed number, boolean or interval throws from its
        /// Parse call, leaving the task partly filled.
        /// </summary>
        public override void ReadTask(XmlNode node)
        {
            if (node.Attributes["Name"] != null)
            {
                Name = node.Attributes["Name"].Value;
            }
            RuleName = node.Attributes["RuleName"].Value;
            Login = node.Attributes["Login"].Value;
            Pass = node.Attributes["Pass"].Value;
            Server = node.Attributes["Server"].Value;
            // Negative port and count values are clamped to 0 rather than rejected.
            int port = Int32.Parse(node.Attributes["Port"].Value);
            if (port < 0)
            {
                port = 0;
            }
            Port = port;

            Path = node.Attributes["Path"].Value;
            Protocol = node.Attributes["Protocol"].Value;

            IsRemoveAfterGet = bool.Parse(node.Attributes["IsRemoveAfterGet"].Value);
            int count = Int32.Parse(node.Attributes["CountOfProxies"].Value);
            if (count < 0)
            {
                count = 0;
            }
            CountOfProxies = count;
            ProxyFormat = node.Attributes["ProxyFormat"].Value;
            IsRandom = bool.Parse(node.Attributes["IsRandom"].Value);
            Interval = TimeSpan.Parse(node.Attributes["Interval"].Value);
        }
    }
}
