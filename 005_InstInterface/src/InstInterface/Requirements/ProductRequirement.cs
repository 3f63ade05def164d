/*
 * Base for install prerequisites. A subclass's Define inspects the system and sets the protected
 * flags, and callers then read them through the properties. Two requirements are equal when their
 * Name strings match.
 */
using System;

namespace InstInterface.Requirements
{
    public abstract class ProductRequirement : IEquatable<ProductRequirement>
    {
        public abstract String Name { get; }

        /// <summary>
        /// These are unset until Define runs, so the getters return false or null before that.
        /// </summary>
        protected bool isAvailable;
        protected bool isWarning;
        private string warningText;
        private string externalLink;
        private bool needReboot;
        private bool breakProccess;
        private bool noAddSoftware;

        public abstract void Define();

        public bool IsAvailable
        { get { return isAvailable; } }

        public bool IsWarning
        { get { return isWarning; } }

        public string WarningText
        { get { return warningText; }
            protected set { warningText = value; } }

        public string ExternalLink
        {
            get { return externalLink; }
            protected set { externalLink = value; }
        }

        public bool NeedReboot
        {
            get { return needReboot; }
            protected set { needReboot = value; }
        }

        public bool BreakProccess
        {
            get { return breakProccess; }
            protected set { breakProccess = value; }
        }

        /// <summary>
        /// Publicly settable so a caller can set it before Define; DotNetFrameworkRequirement then
        /// reports success without installing.
        /// </summary>
        public bool NoAddSoftware
        {
            get { return noAddSoftware; }
            set { noAddSoftware = value; }
        }

        /// <summary>
        /// Compares Name only, so a subclass's settings affect equality only through what its Name
        /// includes.
        /// </summary>
        public bool Equals(ProductRequirement other) => Name == other.Name;
    }
}
