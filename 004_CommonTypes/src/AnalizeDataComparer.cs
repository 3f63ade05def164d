using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// Orders check-state sets with the most demanding (the most states) first, then by name.
    /// </summary>
    public class AnalizeDataComparer : IComparer<AnalizeData>
    {
        public int Compare(AnalizeData x, AnalizeData y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return 1;
            if (y == null)
                return -1;
            var byStates = y.States.Count.CompareTo(x.States.Count);
            return byStates != 0 ? byStates : string.CompareOrdinal(x.Name, y.Name);
        }
    }
}
