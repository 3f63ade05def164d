using System;
using System.Drawing;

namespace CommonTypes
{
    /// <summary>
    /// A user's check rule: the page at Url (where "{proxy}" stands for the proxy's address) is
    /// requested through the proxy and Value is looked for in it.
    /// </summary>
    [Serializable]
    public class CheckRuleData : ICloneable
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Label { get; set; }

        public string Url { get; set; }

        public CheckRuleType Type { get; set; }

        public string Value { get; set; }

        /// <summary>Blank: no icon is kept for a rule.</summary>
        public Bitmap GridFavicon
        {
            get { return new Bitmap(16, 16); }
        }

        public string GridLabel
        {
            get { return Label; }
        }

        public string GridUrl
        {
            get { return Url; }
        }

        public string GridType
        {
            get { return Type.ToString(); }
        }

        public string GridValue
        {
            get { return Value; }
        }

        public void Copy(CheckRuleData data)
        {
            Id = data.Id;
            Label = data.Label;
            Url = data.Url;
            Type = data.Type;
            Value = data.Value;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Two rules are equal when a worker checks them alike (same Id, Url, Type and Value), so
        /// a clone sent to the workers is found again in the settings' list, and an edited rule is
        /// not.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CheckRuleData;
            return other != null && other.Id == Id && other.Url == Url && other.Type == Type && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
