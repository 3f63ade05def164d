using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonTypes.JobObjects
{
    /// <summary>
    /// The helper processes this program started end with it. On Windows they are put in a job
    /// object that kills them when this process's handle to it closes, however the process ends;
    /// elsewhere they are killed when this process exits.
    /// </summary>
    public class ChildProcessJob
    {
        private const int JobObjectExtendedLimitInformation = 9;
        private const uint JobObjectLimitKillOnJobClose = 0x2000;

        private static readonly Lazy<ChildProcessJob> _instance = new Lazy<ChildProcessJob>(() => new ChildProcessJob());

        private readonly IntPtr _job;
        private readonly List<Process> _children = new List<Process>();

        public static ChildProcessJob Instance => _instance.Value;

        private ChildProcessJob()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                _job = CreateJobObject(IntPtr.Zero, null);
                var info = new ExtendedLimitInformation {LimitFlags = JobObjectLimitKillOnJobClose};
                SetInformationJobObject(_job, JobObjectExtendedLimitInformation, ref info, Marshal.SizeOf(info));
            }
            else
            {
                AppDomain.CurrentDomain.ProcessExit += (sender, args) => KillChildren();
            }
        }

        public void Assign(int pid)
        {
            try
            {
                Assign(Process.GetProcessById(pid));
            }
            catch (ArgumentException)
            {
                // The process has already ended.
            }
        }

        public void Assign(Process process)
        {
            if (_job != IntPtr.Zero)
            {
                AssignProcessToJobObject(_job, process.Handle);
                return;
            }

            lock (_children)
                _children.Add(process);
        }

        private void KillChildren()
        {
            lock (_children)
            {
                foreach (var child in _children)
                {
                    try
                    {
                        if (!child.HasExited)
                            child.Kill();
                    }
                    catch (Exception)
                    {
                        // Ended meanwhile.
                    }
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ExtendedLimitInformation
        {
            public long PerProcessUserTimeLimit;
            public long PerJobUserTimeLimit;
            public uint LimitFlags;
            public UIntPtr MinimumWorkingSetSize;
            public UIntPtr MaximumWorkingSetSize;
            public uint ActiveProcessLimit;
            public UIntPtr Affinity;
            public uint PriorityClass;
            public uint SchedulingClass;
            public ulong ReadOperationCount;
            public ulong WriteOperationCount;
            public ulong OtherOperationCount;
            public ulong ReadTransferCount;
            public ulong WriteTransferCount;
            public ulong OtherTransferCount;
            public UIntPtr ProcessMemoryLimit;
            public UIntPtr JobMemoryLimit;
            public UIntPtr PeakProcessMemoryUsed;
            public UIntPtr PeakJobMemoryUsed;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateJobObject(IntPtr attributes, string name);

        [DllImport("kernel32.dll")]
        private static extern bool SetInformationJobObject(IntPtr job, int infoClass, ref ExtendedLimitInformation info, int length);

        [DllImport("kernel32.dll")]
        private static extern bool AssignProcessToJobObject(IntPtr job, IntPtr process);
    }
}
