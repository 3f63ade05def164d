/*
 * Supplies the parameterless constructor of the proxy checking manager, a BaseStream subclass
 * whose other parts keep the alive proxy list, the checking processor queues and the timed cleanup
 * of alive proxies.
 */
using System;
using Global;
using Global.BaseLib;
using Global.BaseLib.Global;
using Global.Helpers;
using ProxyChecker2.Proxies;
using Global.WcfHelpers;
using System.ServiceModel;
using CommonTypes;
using Global.Network;
using Global.Download;
using NLog;
using CyneRex.Analytics;
using Global.StorageUtils.Data;
using CheckerResult = CommonTypes.ProxyData.CheckerResult;
using ProxyData = CommonTypes.ProxyData;
using System.Collections.Concurrent;
using AliveListStats = Global.Helpers.Tuple<System.Collections.Concurrent.ConcurrentDictionary<Global.Network.HttpProtocols, Global.Network.ProxyScheme>, int?, int?, int?, bool?, int?, int?>;
using ProxyChecker2.Roles;
using CyneRex.BlackListManager;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
	/// <summary>
	/// Управляет процессами проверки
	/// </summary>
	public partial class ProxyCheckingManager : BaseStream
	{
		/// <summary>
		/// The body is empty, so starting state comes only from field initializers and the
		/// BaseStream constructor.
		/// </summary>
		public ProxyCheckingManager()
		{
		}
	}
}
