/*
 * Sorts null resources first and the rest by latest NextDownloadTime first.
 */
using System.Collections.Generic;
namespace ProxyChecker2.ProxyResources
{
	public class ResourceDownloadTimeComparer : IComparer<Resource>
	{
		public int Compare(Resource x, Resource y)
		{
			int result;
			if (x == null)
			{
				if (y == null)
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
			}
			else
			{
				if (y == null)
				{
					result = 1;
				}
				else
				{
					// The difference is cut to whole seconds, so times less than a second apart
					// compare equal.
					result = (int)(y.NextDownloadTime - x.NextDownloadTime).TotalSeconds;
				}
			}
			return result;
		}
	}
}
