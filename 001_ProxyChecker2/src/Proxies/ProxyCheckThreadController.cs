/*
 * Holds the proxy-check thread count and writes each accepted value through to the global
 * processor settings. CurrentThreads mirrors that count.
 */
using ProxyChecker2.Managers;
using ProxyChecker2.Statistics;

namespace ProxyChecker2.Proxies
{
    public class ProxyCheckThreadController : IThreadController
    {
        public string Name
        {
            get
            {
                return "";
            }
        }

        private bool isSelected;

        public int CurrentThreads
        {
            get
            {
                return CountOfThreads;
            }
        }

        private int countOfThreads;

        public int CountOfThreads
        {
            get
            {
                return countOfThreads;
            }
            set
            {
                // A negative value is ignored and the old count stays. Values above 100000 are
                // capped, so setting 250000 stores 100000.
                if (value < 0)
                {
                    return;
                }
                if (value > 100000)
                {
                    value = 100000;
                }
                countOfThreads = value;
                // Every accepted set reaches GlobalManager.PCManager.ProcessorSettings, so that
                // object must exist before this setter runs.
                GlobalManager.PCManager.ProcessorSettings.ThreadCount = countOfThreads;
            }
        }

        public void Select()
        {
            this.isSelected = true;
        }

        public ProxyCheckThreadController()
        {
        }
    }
}
