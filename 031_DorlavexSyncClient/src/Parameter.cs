/*
 * Stores a named parameter whose serialized Value element is normally encrypted. Plain text is
 * read through Value and a masked form through DisplayValue. Setting Value always encrypts it and
 * sets IsEncrypted. Reading decrypts only when IsEncrypted is true, so text loaded from XML with
 * the flag false is returned unchanged. Null results become empty strings.
 */
using Shared.Security;

using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Dorlavex.Sync.Client
{
    public class Parameter : IParameter
    {
        public const string RESERVED_PASSWORD_CHARACTER = "*";

        private const string SALT = "SALT_PLACEHOLDER";

        [XmlElement("Value")]
        public string ValueForSerialization { get; set; }

        /// <summary>
        /// Shows the masked form when IsMasked is set, and otherwise the plain value. Assignments
        /// to it are discarded.
        /// </summary>
        [XmlIgnore]
        public string DisplayValue
        {
            get
            {
                if (IsMasked && Value != null)
                {
                    return CreateMask();
                }

                return Value;
            }
            set { } // Do nothing.
        }

        [XmlIgnore]
        public string EscapedName
        {
            // Wraps the name in double braces, so "Host" becomes "{{Host}}".
            get { return "{{" + Name + "}}"; }
        }

        [XmlAttribute("IsEncrypted")]
        public bool IsEncrypted { get; set; }

        [XmlAttribute("IsMasked")]
        public bool IsMasked { get; set; }

        public string Name { get; set; }

        [XmlIgnore]
        public string Value
        {
            get
            {
                return CoalesceToEmptyString(
                    IsEncrypted
                    ? RijndaelManagedEncryption.DecryptRijndael(ValueForSerialization, SALT)
                    : ValueForSerialization
                );
            }
            set
            {
                ValueForSerialization = CoalesceToEmptyString(RijndaelManagedEncryption.EncryptRijndael(value, SALT));
                IsEncrypted = true;
            }
        }

        private string CoalesceToEmptyString(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Copies through Value, so the copy re-encrypts the decrypted text. Because the Value
        /// setter runs after IsEncrypted is assigned, the copy is always flagged as encrypted.
        /// </summary>
        public IParameter Clone()
        {
            return new Parameter
            {
                IsEncrypted = IsEncrypted,
                IsMasked = IsMasked,
                Name = Name,
                Value = Value
            };
        }

        /// <summary>
        /// The regex "." matches any character except a newline, so "abc" becomes "***". Content is
        /// hidden but length is not.
        /// </summary>
        private string CreateMask()
        {
            var expression = new Regex(".");
            return expression.Replace(Value, RESERVED_PASSWORD_CHARACTER);
        }
    }
}
