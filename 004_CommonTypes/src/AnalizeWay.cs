using System.Collections.Generic;
using System.Linq;

namespace CommonTypes
{
    /// <summary>
    /// A way through the statistic analyzer's graph: its steps, the states they reach (Data,
    /// named after them) and their total cost. Two ways with the same steps are equal.
    /// </summary>
    public class AnalizeWay
    {
        public List<AnalizeRelation> States { get; } = new List<AnalizeRelation>();

        public AnalizeData Data { get; } = new AnalizeData { Name = string.Empty };

        public int Weight => States.Sum(r => r.Weight);

        /// <summary>
        /// Appends a step.
        /// </summary>
        public void Correct(AnalizeRelation relation)
        {
            States.Add(relation);
            Data.Correct(relation.Dest.StateName);
            Data.Name = string.Join("-", States.Select(r => r.Dest.Name));
        }

        /// <summary>
        /// Whether the way reaches every state the data asks for.
        /// </summary>
        public bool Satisfy(AnalizeData data)
        {
            return data.States.All(Data.States.Contains);
        }

        public override bool Equals(object obj)
        {
            return obj is AnalizeWay way && way.States.SequenceEqual(States);
        }

        public override int GetHashCode()
        {
            return States.Aggregate(17, (hash, r) => hash * 31 + r.GetHashCode());
        }
    }
}
