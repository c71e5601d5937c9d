/*
 * XML shape of a database's restricted account codes: a TransactionModeAccountRestrictions root
 * holding a RestrictedAccounts list of AccountCode elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Shared.Xml;

namespace Dorlavex.Controllers.API.Databases
{
    [XmlRoot(ElementName = "TransactionModeAccountRestrictions")]
    public class TransactionModeAccountRestrictions
    {
        [XmlArray("RestrictedAccounts")]
        [XmlArrayItem("AccountCode")]
        public List<string> AccountCodes { get; set; }

        /// <summary>
        /// The parameterless form asks the serializer for indented output.
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        public string ToString(bool isIndented)
        {
            return SerializeXmlToString.ToString(this, isIndented);
        }
    }
}
