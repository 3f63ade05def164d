using System;
using System.Diagnostics;
using jM37hCqOX9m8Nh9Qnf;

namespace SupportLib
{
    /// <summary>Дескриптор аппаратуры или лицензии</summary>
    [DebuggerDisplay("Id = {Id}, Name = {Name}, IsActivated = {IsActivated}")]
    public class HardwareDescription : IEquatable<HardwareDescription>
    {
        /// <summary>Идентификатор</summary>
        public string Id { get; set; }

        /// <summary>Description name </summary>
        public string Name { get; set; }

        /// <summary>
        /// A DateTime defaults to DateTime.MinValue until it is set.
        /// </summary>
        public DateTime UsageDate { get; set; }

        /// <summary>Признак, указывающий, активирована эта лицензия на устройстве или нет.</summary>
        public bool IsActivated { get; set; }

        /// <summary>контент файла, в котором находятся данные лицензии</summary>
        public string Base64FileContent { get; set; }
        #region Члены IEquatable<HardwareDescription>

        /// <summary>
        /// Equality compares only Id, so records with the same Id but different names or dates
        /// count as equal. GetHashCode is not overridden, so hash-based collections will not group
        /// equal records. A null other throws.
        /// </summary>
        public bool Equals(HardwareDescription other)
        {
            return Id == other.Id;
        }

        #endregion
        /// <summary>
        /// A null Name is formatted as an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format(Yudhw4biXbegjf7rTW.ITA6ZVEH4W(19996), Name ?? "", IsActivated);
        }
        public HardwareDescription()
        {
        }
    }
}
