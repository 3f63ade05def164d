using System.Collections.Generic;

namespace CommonTypes
{
    /// <summary>
    /// A check state of the statistic analyzer's graph. Live is the root state every proxy
    /// starts from.
    /// </summary>
    public enum CheckStateName
    {
        Live,
        Http,
        Socks4,
        Socks5,
        Post,
        Https,
        Speed,
        Ban
    }

    /// <summary>
    /// A named set of check states: what a filter asks of a proxy, or what a way through the
    /// graph has passed.
    /// </summary>
    public class AnalizeData
    {
        public string Name { get; set; }

        public List<CheckStateName> States { get; } = new List<CheckStateName>();

        /// <summary>
        /// Adds the state unless it is already in the set.
        /// </summary>
        public void Correct(CheckStateName state)
        {
            if (!States.Contains(state))
                States.Add(state);
        }
    }
}
