using System;
using System.Collections.Generic;

namespace SupportLib
{
    /// <summary>
    /// A purchase of the product as the server lists it, with the computers bound to it.
    /// </summary>
    public class SaleDescription
    {
        private readonly List<HardwareDescription> hardwareList = new List<HardwareDescription>();

        public string Id { get; set; }
        public string ProductPackName { get; set; }
        public DateTime SaleDate { get; set; }

        /// <summary>
        /// How many computers the sale may hold.
        /// </summary>
        public int HardwareLimit { get; set; }

        /// <summary>
        /// How many of them may be activated at once.
        /// </summary>
        public int ActivatedLimit { get; set; }

        /// <summary>
        /// How many computers may still be removed from the sale.
        /// </summary>
        public int CountOfAvailableRemovals { get; set; }

        public List<HardwareDescription> HardwareList
        {
            get { return hardwareList; }
        }
    }
}
