/*
 * Sorts null resources first, then resources with EmptyCheck set before those without. Within each
 * group, higher Rating comes first, since the result is y.Rating minus x.Rating.
 */
using System.Collections.Generic;
namespace ProxyChecker2.ProxyResources
{
	internal class ResourceRatingComparer : IComparer<Resource>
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
					if (x.ProxySettings.EmptyCheck && !y.ProxySettings.EmptyCheck)
					{
						result = -1;
					}
					else if (!x.ProxySettings.EmptyCheck && y.ProxySettings.EmptyCheck)
					{
						result = 1;
					}
					else
					{
						result = y.Rating - x.Rating;
					}
				}
			}
			return result;
		}
	}
}
