/*
 * Resources are equal when their RID matches and hash to that RID; null arguments throw.
 */
using System.Collections.Generic;
namespace ProxyChecker2.ProxyResources
{
	public class ResourceEqualityComparer : IEqualityComparer<Resource>
	{
		public bool Equals(Resource r1, Resource r2)
		{
			return r1.RID == r2.RID;
		}

		public int GetHashCode(Resource r)
		{
			return r.RID;
		}
	}
}
