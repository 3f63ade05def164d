/*
 * Contract for a source of Proxy objects picked by rule name, singly or in batches, optionally
 * removed or random, with output tasks that load, save and execute.
 */
using System.Collections.Generic;
using ProxyChecker2.OutputTasks;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Interfaces
{
	public interface IProxyProvider
	{
		string SavePath { get; set; }

		List<Proxy> ShownInGridProxies { get; }

		bool IsNeedPauseForChecker { get; }

		List<OutputTask> Tasks { get; }

		Proxy GetProxy(string ruleName);

		Proxy GetRandomProxyWithoutDel(string ruleName);

		List<Proxy> GetProxy(string ruleName, int maxCount, bool isRemove, bool isRandom);

		void RefreshStatus();

		void ExecuteTasks();

		void LoadTasks();

		void SaveTasks();
	}
}
