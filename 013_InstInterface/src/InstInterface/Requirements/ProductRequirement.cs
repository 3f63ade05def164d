using System;

namespace InstInterface.Requirements
{
    /// <summary>
    /// Проверяемое требование к устанавливаемому продукту 
    /// </summary>
    public abstract class ProductRequirement : IEquatable<ProductRequirement>
    {
        public abstract string Name { get; }

        protected bool isAvailable;

        /// <summary>
        /// Доступен ли данный продукт для установки
        /// </summary>
        public bool IsAvailable
        {
            get { return isAvailable; }
        }

        protected bool isWarning;

        /// <summary>
        /// Это требование является не обязательным, но рекомендуемым
        /// </summary>
        public bool IsWarning
        {
            get { return isWarning; }
        }

        private string warningText;

        /// <summary>
        /// Текст, который отображается пользователю
        /// </summary>
        public string WarningText
        {
            get { return warningText; }

            protected set { warningText = value; }
        }

        private string externalLink;

        /// <summary>
        /// Ссылка на документ (страницу), с которого можно взять необходимый продукт
        /// </summary>
        public string ExternalLink
        {
            get { return externalLink; }

            protected set { externalLink = value; }
        }
        private bool needReboot = false;
        
        public bool NeedReboot
        {
            get { return needReboot; }

            protected set { needReboot = value; }
        }
        private bool breakProccess = false;

        public bool BreakProccess
        {
            get { return breakProccess; }

            protected set { breakProccess = value; }
        }
        /// <summary>
        /// Set by the caller so that a check can be skipped; only subclasses that read it honour
        /// it.
        /// </summary>
        private bool noAddSoftware = false;

        public bool NoAddSoftware
        {
            get { return noAddSoftware; }

            set { noAddSoftware = value; }
        }

        /// <summary>
        /// Проверяет удовлетворяет ли требованию
        /// </summary>
        public abstract void Define();


        /// <summary>
        /// Two requirements are equal when their Name texts match, which for .NET depends only on
        /// VersionDotNet; a null argument throws.
        /// </summary>
        public bool Equals(ProductRequirement other)
        {
            return Name == other.Name;
        }
    }
}
