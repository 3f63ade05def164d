using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// A state of the statistic analyzer's graph with the relations leading out of it.
    /// </summary>
    public class AnalizeNode
    {
        public string Name { get; set; }

        public CheckStateName StateName { get; set; }

        public bool Root { get; set; }

        /// <summary>
        /// Set once no way through this node is left to find.
        /// </summary>
        public bool Use { get; set; }

        public List<AnalizeRelation> Relations { get; } = new List<AnalizeRelation>();
    }

    /// <summary>
    /// A step from one state to another; Weight is its cost.
    /// </summary>
    public class AnalizeRelation
    {
        public AnalizeNode Source { get; set; }

        public AnalizeNode Dest { get; set; }

        public bool Use { get; set; }

        public int Weight { get; set; }

        /// <summary>
        /// "SOURCE-DEST", unique in a graph.
        /// </summary>
        public string Name => Source?.Name + "-" + Dest?.Name;
    }
}
