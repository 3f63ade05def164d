/*
 * Hands out alive proxies, filters and orders them by named post-filter rules, keeps a pause flag
 * for the checker based on how many proxies are alive, and runs output tasks that are stored as
 * XML. Every proxy request goes through the list overload of GetProxy under one static lock.
 * SavePath must be set before LoadTasks or SaveTasks do anything. The Tasks list is locked by
 * ExecuteTasks, while LoadTasks and SaveTasks change or read it without that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProxyChecker2.Interfaces;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Properties;
using NLog;
using System.Collections.Concurrent;
using ProxyChecker2.Managers;

namespace ProxyChecker2.Proxies
{
    public class ProxyProvider : IProxyProvider
    {
        private readonly List<Proxy> _shownInGridProxies = new List<Proxy>();

        private readonly List<OutputTask> _tasks = new List<OutputTask>();

        /// <summary>
        /// Seeded from the shared global random source; used only to shuffle proxies in GetProxy.
        /// </summary>
        private readonly Random _random = new Random(Global.Variables.MainRandom.GetNext());
        
        public string SavePath { get; set; }

        public List<Proxy> ShownInGridProxies
        {
            get { return _shownInGridProxies; }
        }

        public bool IsNeedPauseForChecker { get; private set; }

        public List<OutputTask> Tasks
        {
            get { return _tasks; }
        }

        /// <summary>
        /// The first alive proxy of the rule, taken out of the alive list; null when there is none.
        /// </summary>
        public Proxy GetProxy(string ruleName)
        {
            return GetProxy(ruleName, 1, true).FirstOrDefault();
        }

        /// <summary>
        /// Returns one alive proxy chosen at random and leaves it in the alive list.
        /// </summary>
        public Proxy GetRandomProxyWithoutDel(string ruleName)
        {
            return GetProxy(ruleName, 1, false, true).FirstOrDefault();
        }

        /// <summary>
        /// The alive proxies that pass the rule, in the rule's sort order (or shuffled), at most
        /// maxCount of them (0 takes all). An empty rule name takes every alive proxy; a name no
        /// rule has gives none.
        /// </summary>
        public List<Proxy> GetProxy(string ruleName, int maxCount, bool isRemove, bool isRandom = false)
        {
            // The lock is static, so selection and removal happen as one step across all instances
            // and all GetProxy calls.
            lock (_syncGetProxyObj)
            {
                List<Proxy> proxies = GlobalManager.PCManager.CopyOfAliveList;
                if (!string.IsNullOrEmpty(ruleName))
                {
                    var rule = GlobalManager.PostFilterManager.GetFilterByName(ruleName);
                    // An unknown rule name gives an empty list instead of falling back to all
                    // proxies.
                    proxies = rule == null ? new List<Proxy>() : rule.ApplyTo(proxies);
                }
                if (isRandom)
                    proxies = proxies.OrderBy(p => _random.Next()).ToList();
                // With 10 proxies and maxCount 3, RemoveRange(3, 7) keeps the first 3.
                if (maxCount > 0 && proxies.Count > maxCount)
                    proxies.RemoveRange(maxCount, proxies.Count - maxCount);
                if (isRemove)
                    proxies.ForEach(GlobalManager.PCManager.RemoveFromAliveList);
                return proxies;
            }
        }

        public void RefreshStatus()
        {
            // Hysteresis: with a limit of 100, the flag is set once more than 100 proxies are
            // alive. It is cleared only when 75 or fewer remain.
            var max = GlobalManager.PCSettings.ProxiesLimitForPause;
            // A limit of zero or less turns pausing off.
            if (max <= 0)
                IsNeedPauseForChecker = false;
            else
            {
                if(IsNeedPauseForChecker)
                {
                    // While paused, counts between 76 and 100 keep the flag set and return early.
                    if (GlobalManager.PCManager.AliveListCount <= (int)(0.75 * max))
                        IsNeedPauseForChecker = false;
                    else return;
                }

                if (GlobalManager.PCManager.AliveListCount > max)
                    IsNeedPauseForChecker = true;
            }
        }

        public void ExecuteTasks()
        {
            // Due tasks are collected under the lock and run after it is released, so a slow task
            // does not block the list.
            var executeTasks = new List<OutputTask>();
            lock (Tasks)
            {
                foreach (var task in Tasks)
                {
                    var hddTask = task as OutputTaskHDD;
                    // Only HDD and FTP tasks have an interval, so tasks of other types are never
                    // run here.
                    if (hddTask != null && DateTime.Now >= task.LastWorkedTime + hddTask.Interval)
                        executeTasks.Add(task);

                    var ftpTask = task as OutputTaskFtp;
                    if (ftpTask != null && DateTime.Now >= task.LastWorkedTime + ftpTask.Interval )
                        executeTasks.Add(task);
                }
            }

            foreach (var outputTask in executeTasks)
            {
                outputTask.Execute();
            }
        }

        public void LoadTasks()
        {
            // A missing file leaves the current tasks unchanged.
            if (string.IsNullOrEmpty(SavePath) || !System.IO.File.Exists(SavePath))
                return;

            try
            {
                var doc = new System.Xml.XmlDocument();
                doc.Load(SavePath);
                if (doc.DocumentElement != null)
                {
                    // The list is cleared only once the XML has loaded.
                    Tasks.Clear();

                    foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        var task = OutputTask.CreateTask(node);

                        var loopback = task as OutputTaskLocalhost;
                        if (loopback != null)
                        {
                            // Localhost tasks need the output web server running before they are
                            // bound to their rule.
                            GlobalManager.StartOutputWebServerIfRequired();
                            loopback.Bind(task.RuleName);
                        }

                        Tasks.Add(task);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_proxyproviderloadtasks_с, ex.Message, ex.StackTrace);
                // On any failure the list is emptied, so no partial set of tasks is kept.
                Tasks.Clear();
            }
        }

        public void SaveTasks()
        {
            if (string.IsNullOrEmpty(SavePath))
                return;

            try
            {
                var doc = new System.Xml.XmlDocument();
                // Each task appends its own element under the Tasks root.
                doc.LoadXml(@"<Tasks></Tasks>");

                foreach (var task in Tasks)
                {
                    task.WriteTask(doc);
                }

                doc.Save(SavePath);
            }
            catch (Exception ex)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_proxyprovidersavetasks_с, ex.Message, ex.StackTrace);
            }
        }

        private static readonly Logger _log = LogManager.GetCurrentClassLogger();
        private static readonly object _syncGetProxyObj = new object();
    }
}
