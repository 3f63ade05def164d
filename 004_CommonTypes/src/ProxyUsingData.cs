/*
 * Two serializable records with sequential, byte-packed layout that hold a proxy's usage state:
 * parent id, rating, processing flag and check and use times. ProxyUsingData stores the times as
 * ulong and adds LastUsingTimeUsed. ProxyUsingDataOld stores them as DateTime.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CommonTypes
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class ProxyUsingData
	{
		public long ParentProxyId { get; set; }

		public int Rating { get; set; }

		public bool IsProcessing { get; set; }

		public ulong LastCheckTime { get; set; }

		public ulong LastUsingTime { get; set; }

		public ulong LastUsingTimeUsed { get; set; }
	}

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ProxyUsingDataOld
	{
		public long ParentProxyId { get; set; }

		public int Rating { get; set; }

		public bool IsProcessing { get; set; }

		public DateTime LastCheckTime { get; set; }

		public DateTime LastUsingTime { get; set; }
	}
}
