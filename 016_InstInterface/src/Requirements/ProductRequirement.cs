using System;

namespace InstInterface.Requirements
{
    /// <summary>
    /// Base for a single installation prerequisite; Define fills the state that the read-only
    /// properties expose.
    /// </summary>
    public abstract class ProductRequirement : IEquatable<ProductRequirement>
    {
        /// <summary>
        /// Название требования
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Метод для определения того доступно ли требование или нужно установить
        /// </summary>
        public abstract void Define();

        /// <summary>
        /// true - новое ПО можно устанавливать на этой системе, false - нет
        /// </summary>
        public bool IsAvailable { get { return isAvailable; } }

        /// <summary>
        ///  true - новое ПО можно устанавливать на этой системе, но надо показать предупреждение, false - нет
        /// </summary>
        public bool IsWarning { get { return isWarning; } }

        /// <summary>
        ///  Текст для предупреждения (действует если IsAvailable=false и IsWarning=true)
        /// </summary>
        public string WarningText { get; protected set; }

        /// <summary>
        ///  Ссылка на внешний источник для предупреждения (действует если IsAvailable=false и IsWarning=true)
        /// </summary>
        public string ExternalLink { get; protected set; }
        /// <summary>
        /// Set when the prerequisite's installer reported that a reboot is required.
        /// </summary>
        public bool NeedReboot { get; protected set; }
        /// <summary>
        /// true means the installation must not continue after this check.
        /// </summary>
        public bool BreakProccess { get; protected set; }

        /// <summary>
        /// true means the prerequisite is not to be installed, and the check is treated as passed.
        /// </summary>
        public bool NoAddSoftware { get; set; }
        /// <summary>
        /// true - новое ПО можно устанавливать на этой системе, false - нет
        /// </summary>
        protected bool isAvailable;

        protected bool isWarning;

        /// <summary>
        /// Two requirements are equal when their Name texts match, whatever their type or settings;
        /// other must not be null.
        /// </summary>
        public bool Equals(ProductRequirement other)
        {
            return this.Name == other.Name;
        }
    }
}
