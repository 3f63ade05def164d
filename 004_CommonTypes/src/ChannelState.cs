using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CommonTypes
{
    public enum ChannelWorkingState
    {
        NotWork,
        Work,
        Finish
    }

    /// <summary>
    /// The connection test: the address tested, the machine's outgoing connections (all, and free
    /// for the checker) and how they split over groups of processes.
    /// </summary>
    [Serializable]
    public class ChannelState
    {
        public string Address { get; set; }

        public int AllChannels { get; set; }

        public int FreeChannels { get; set; }

        public ChannelWorkingState WorkingState { get; set; }

        public List<ProcessConnections> Values { get; set; } = new List<ProcessConnections>();

        public ChannelOverflow Overflow { get; set; } = new ChannelOverflow();

        /// <summary>
        /// Ids of the running processes of each group in Values, group after group.
        /// </summary>
        public List<int> Hash
        {
            get { return IndexProcesses(true); }
        }

        /// <summary>
        /// For each group in Values, the index in Hash of its last process (that of the group
        /// before it when it has none).
        /// </summary>
        public List<int> Offset
        {
            get { return IndexProcesses(false); }
        }

        private List<int> IndexProcesses(bool hash)
        {
            var ids = new List<int>();
            var offsets = new List<int>();
            foreach (var group in Values)
            {
                foreach (var name in group.ProcessNames)
                foreach (var process in Process.GetProcessesByName(name))
                    ids.Add(process.Id);
                offsets.Add(ids.Count - 1);
            }

            return hash ? ids : offsets;
        }
    }

    /// <summary>
    /// When the connection count was found within the checker's maximum, and when above it.
    /// </summary>
    [Serializable]
    public class ChannelOverflow
    {
        public List<DateTime> NormalTime { get; set; } = new List<DateTime>();

        public List<DateTime> OverflowTime { get; set; } = new List<DateTime>();
    }

    /// <summary>
    /// A named group of processes and the outgoing connections they hold.
    /// </summary>
    [Serializable]
    public class ProcessConnections
    {
        public string Name { get; set; }

        public int CountConnections { get; set; }

        public List<string> ProcessNames { get; set; } = new List<string>();
    }

    [Serializable]
    public class SimpleProcessConnections
    {
        public int ProcessId { get; set; }

        public int CountConnections { get; set; }
    }
}
