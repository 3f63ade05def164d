/*
 * Holds the id, name, usage date, activation flag and base64 file content of one piece of
 * hardware. Equality compares Id alone.
 */
using System;

namespace SupportLib
{
    [System.Diagnostics.DebuggerDisplay(@"Id = {Id}, Name = {Name}, IsActivated = {IsActivated}")]
    public // Structurt for Description hardware
    class HardwareDescription : IEquatable<HardwareDescription>
    // Структура описывающая Оборудование
    {
        public // Identifier
                string Id { get; set; }

        public // Name
                string Name { get; set; }

        public DateTime UsageDate { get; set; }

        public bool IsActivated { get; set; }

        public string Base64FileContent { get; set; }

        public bool Equals(HardwareDescription other)
        {
            // Two descriptions with the same Id but different names or flags count as equal.
            return Id == other.Id;
        }

        public override String ToString()
        {
            // A null Name prints as empty text, and String.Format prints a null Id as empty too.
            return String.Format("ID = {0}, Name = {1}, IsActivated = {2}", Id, Name ?? "", IsActivated);
        }
    }
}
