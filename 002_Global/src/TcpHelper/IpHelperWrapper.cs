using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Global.TcpHelper
{
    /// <summary>
    /// The IPv4 TCP connection table of the machine with the owning process of each connection,
    /// read through the Windows IP Helper API (iphlpapi.dll, Windows only).
    /// </summary>
    public static class IpHelperWrapper
    {
        private const int AF_INET = 2;
        private const int TCP_TABLE_OWNER_PID_ALL = 5;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(IntPtr pTcpTable, ref int dwOutBufLen, bool sort, int ipVersion, int tblClass, int reserved);

        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_TCPROW_OWNER_PID
        {
            public uint state;
            public uint localAddr;
            public uint localPort;
            public uint remoteAddr;
            public uint remotePort;
            public int owningPid;
        }

        public static TcpTable GetExtendedTcpTable(bool sorted)
        {
            var rows = new List<TcpRow>();
            var size = 0;
            GetExtendedTcpTable(IntPtr.Zero, ref size, sorted, AF_INET, TCP_TABLE_OWNER_PID_ALL, 0);
            while (true)
            {
                var buffer = Marshal.AllocHGlobal(size);
                try
                {
                    var result = GetExtendedTcpTable(buffer, ref size, sorted, AF_INET, TCP_TABLE_OWNER_PID_ALL, 0);
                    if (result == ERROR_INSUFFICIENT_BUFFER)
                        continue;
                    if (result != 0)
                        throw new Win32Exception((int) result);

                    var count = Marshal.ReadInt32(buffer);
                    var rowPtr = IntPtr.Add(buffer, 4);
                    var rowSize = Marshal.SizeOf(typeof(MIB_TCPROW_OWNER_PID));
                    for (var i = 0; i < count; i++)
                    {
                        var row = (MIB_TCPROW_OWNER_PID) Marshal.PtrToStructure(rowPtr, typeof(MIB_TCPROW_OWNER_PID));
                        rows.Add(new TcpRow(row.state, row.remoteAddr, row.remotePort, row.owningPid));
                        rowPtr = IntPtr.Add(rowPtr, rowSize);
                    }

                    return new TcpTable(rows);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }
    }

    public class TcpTable
    {
        public TcpTable(IEnumerable<TcpRow> rows)
        {
            Rows = rows;
        }

        public IEnumerable<TcpRow> Rows { get; }
    }

    public class TcpRow
    {
        internal TcpRow(uint state, uint remoteAddr, uint remotePort, int processId)
        {
            // MIB_TCP_STATE runs 1 (closed) to 12 (delete TCB) in the order of TcpState from Closed.
            State = state >= 1 && state <= 12 ? (TcpState) state : TcpState.Unknown;
            RemoteEndPoint = new IPEndPoint(remoteAddr, Port(remotePort));
            ProcessId = processId;
        }

        public IPEndPoint RemoteEndPoint { get; }

        public TcpState State { get; }

        public int ProcessId { get; }

        // The port is kept in network byte order in the low 16 bits.
        private static int Port(uint value)
        {
            return (int) (((value & 0xFF) << 8) | ((value >> 8) & 0xFF));
        }
    }
}
