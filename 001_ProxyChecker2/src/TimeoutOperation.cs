/*
 * Runs an action on a lowest-priority thread and polls it every 100 ms. It aborts the thread and
 * returns false once the polled time exceeds timeout milliseconds.
 */
namespace ProxyChecker2
{
	using System;
	using System.Threading;

	public class TimeoutOperation
	{
		public static bool Do(Action action, int timeout)
		{
			var thread = new Thread(action.Invoke) { Priority = ThreadPriority.Lowest };
			var start_time = 0;
			thread.Start();
			while (thread.ThreadState == ThreadState.Running || thread.ThreadState == ThreadState.WaitSleepJoin)
			{
				if (start_time > timeout)
				{
					thread.Abort();
					return false;
				}
				start_time += 100;
				Thread.Sleep(100);
			}
			return true;
		}
	}
}
