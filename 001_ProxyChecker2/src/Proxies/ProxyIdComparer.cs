/*
 * Orders proxies by ascending Id, reducing the 64-bit difference to -1, 0 or 1 so it is never
 * truncated to int.
 */
using System.Collections.Generic;
using System.Reflection;
namespace ProxyChecker2.Proxies
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class ProxyIdComparer : IComparer<Proxy>
	{
		public int Compare(Proxy x, Proxy y)
		{
			long difference = x.Id - y.Id;
			int result;
			if (difference > 0L)
			{
				result = 1;
			}
			else
			{
				if (difference < 0L)
				{
					result = -1;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}
	}
}
