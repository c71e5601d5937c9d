/*
 * Copies a restriction by writing it to its XML string and parsing that string back with FromXml.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Extensions;

public static class RestrictionXmlExtensions
{
    public static RestrictionXml Clone(this RestrictionXml xml)
    {
        return RestrictionXml.FromXml(xml.ToString());
    }
}
