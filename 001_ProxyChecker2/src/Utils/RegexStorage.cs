/*
 * Caches Regex objects by pattern text and runs match jobs one at a time on a single timer thread.
 * Parse only queues an unstarted task, and a one-shot timer drains the queue every 50 ms, running
 * each task synchronously. Callers must therefore await the returned task and must not start it
 * themselves. The cached patterns and the queued tasks are shared by every user of the singleton.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Global;

namespace ProxyChecker2.Utils
{
    [global::System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class RegexStorage
    {
        private Dictionary<string, Regex> _storage;
        private static Lazy<RegexStorage> _instance = new Lazy<RegexStorage>(() => new RegexStorage());
        public static RegexStorage Instance { get { return _instance.Value; } }
        private static Logger _log = LogManager.GetCurrentClassLogger();

        private ConcurrentQueue<Task<System.Text.RegularExpressions.Match[]>> _tasks;
        private Timer _timer;

        private RegexStorage()
        {
            _storage = new Dictionary<string, Regex>();
            _tasks = new ConcurrentQueue<Task<System.Text.RegularExpressions.Match[]>>();
            // A period of -1 makes the timer fire only once. Timer_Elapsed re-arms it in its
            // finally block, so drains never overlap and each one starts 50 ms after the previous
            // one ends.
            _timer = new Timer(Timer_Elapsed, null, 50, -1);
            RegexTimeout = GlobalSettings.Settings.ReadSetting<int>("ProxyChecker", "Parsing", "RegexTimeoutSec", 60, false);
        }

        private void Timer_Elapsed(object sender)
        {
            try
            {
                Task<System.Text.RegularExpressions.Match[]> task;
                while (_tasks.TryDequeue(out task))
                {
                    if (task.IsCanceled)
                        continue;

                    // An exception from the delegate, such as a match timeout, is stored in the
                    // task rather than thrown here.
                    task.RunSynchronously();
                }
            }
            catch (Exception e)
            {
                _log.Debug(e, "Parsing regex task queue");
            }
            finally
            {
                _timer.Change(50, -1);
            }
        }
        
        public int RegexTimeout { get; private set; }

        public Regex GetRegex(string regexText)
        {
            lock (_storage)
            {
                Regex regex;
                if (_storage.TryGetValue(regexText, out regex))
                    return regex;

                // The timeout is read once at construction, defaults to 60 seconds, and is built
                // into each cached Regex. Entries are never removed.
                regex = new Regex(regexText, RegexOptions.None, TimeSpan.FromSeconds(RegexTimeout));
                _storage.Add(regexText, regex);

                return regex;
            }
        }

        public Task<Match[]> Parse(string text, Regex regex, CancellationToken cancellationToken)
        {
            // ToArray forces every match to be found inside the task, so the regex work runs on
            // the timer thread and not when the caller reads the result.
            var matchTask = new Task<Match[]>(() => regex.Matches(text).Cast<Match>().ToArray(), cancellationToken);
            _tasks.Enqueue(matchTask);
            return matchTask;
        }

        public int QueueSize { get { return _tasks.Count; } }

    }
}
