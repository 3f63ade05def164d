/*
 * Base for sorting items: IsPass always accepts, so subclasses only reorder proxies through Sort.
 */
using System.Collections.Generic;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Filters
{
    public abstract class SortItem : FilterItem
    {
        public abstract void Sort(List<Proxy> proxies);

        public override bool IsPass(Proxy proxy)
        {
            return true;
        }
    }
}
