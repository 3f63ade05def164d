/*
 * Orders proxies by UsingData.Rating in ascending order, using integer subtraction.
 */
using System.Collections.Generic;

namespace ProxyChecker2.Proxies
{
    public class ProxyRatingComparer:IComparer<Proxy>
    {
        public int Compare(Proxy x, Proxy y)
        {
            return x.UsingData.Rating - y.UsingData.Rating;
        }
    }
}
