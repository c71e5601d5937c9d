namespace Shared.Validation
{
    /// <summary>
    /// One validation finding: the property it is about (null for the whole object) and its value,
    /// usually a message key such as "NOT_UNIQUE". A warning is reported without failing.
    /// </summary>
    public class Message
    {
        public Message()
        {
        }

        public Message(string value)
            : this(null, value)
        {
        }

        public Message(string property, string value, bool isWarning = false)
        {
            Property = property;
            Value = value;
            IsWarning = isWarning;
        }

        public Message(string property, MessageType type)
            : this(property, type.ToString())
        {
        }

        public string Property { get; set; }
        public string Value { get; set; }
        public bool IsWarning { get; set; }

        /// <summary>
        /// "Property: Value", or only the value when no property is named.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Property) ? Value : $"{Property}: {Value}";
        }
    }
}
