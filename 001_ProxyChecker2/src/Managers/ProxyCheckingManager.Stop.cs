/*
 * Records, for each given proxy that has a next check time, its real IP, port and that time in
 * FreezePlaces, under a lock on FreezePlaces so concurrent callers add their entries one at a
 * time.
 */
using CommonTypes;
using Global;
using Global.Helpers;
using Global.StorageUtils.Data;
using Global.WcfHelpers;
using NLog;
using ProxyChecker2.Proxies;
using ProxyChecker2.Roles;
using System;
using System.Collections.Generic;
using System.Net;
using ProxyData = CommonTypes.ProxyData;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager
    {
        /// <summary>
        /// Запоминает ip:port прокси и время их следующей проверки
        /// </summary>
        public void PutToFreezeList(IEnumerable<Proxy> proxies)
        {
            lock (FreezePlaces)
            {
                foreach (var proxy in proxies)
                {
                    DateTime? nextCheckTime = GlobalManager.NewDataManager.GetNextCheckTime(
                        proxy.UsingData);

                    // A proxy whose using data yields no next check time is left out of the freeze
                    // list.
                    if (!nextCheckTime.HasValue) continue;

                    FreezePlaces.Add(new System.Tuple<IPAddress, int, DateTime>(
                        proxy.RealIp, proxy.Port, nextCheckTime.Value));
                }
            }
        }
    }
}
