/*
 * Converts a string input into a RestrictionXml value.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Converters;

public interface IRestrictionXmlJsonConverter
{
    RestrictionXml Convert(string input);
}
