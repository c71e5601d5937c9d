/*
 * Picks the type to store when a column's type changes between loads. A type string is read as a
 * one-letter kind followed by an optional length. The larger length is kept only when both types
 * share a kind listed in CharacterDataIdentifiers other than X. Every other case returns the new
 * type, except that a sized new type loses to an old type with no length.
 */
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.DataLoad
{
    internal static class DataTypeTrackingUtilities
    {
        public static string GetLargerOrNewDataType(string newDataType, string oldDatatype)
        {
            if (string.IsNullOrWhiteSpace(newDataType) || string.IsNullOrWhiteSpace(oldDatatype))
            {
                return newDataType;
            }

            // These equality checks are ordinal and case-sensitive.
            if (newDataType.Equals("UI") || oldDatatype.Equals("UI"))
            {
                return newDataType;
            }

            var newDataTypeCharacter = newDataType.Substring(0, 1);
            var oldDatatypeCharacter = oldDatatype.Substring(0, 1);
            if (!newDataTypeCharacter.Equals(oldDatatypeCharacter)
                || !Dorlavex.Constants.Sync.Constants.CharacterDataIdentifiers.Contains(newDataTypeCharacter)
                || newDataTypeCharacter.Equals("X"))
            {
                return newDataType;
            }

            var newDataTypeLength = newDataType.Substring(1);
            var oldDatatypeLength = oldDatatype.Substring(1);
            if (string.IsNullOrWhiteSpace(newDataTypeLength))
            {
                return newDataType;
            }

            if (string.IsNullOrWhiteSpace(oldDatatypeLength))
            {
                return oldDatatype;
            }

            // Equal lengths keep the old type. For a shared listed kind L, new L20 with old L100
            // gives L100, and new L200 gives L200. A non-numeric suffix makes int.Parse throw.
            var oldOneIsBigger = int.Parse(newDataTypeLength) <= int.Parse(oldDatatypeLength);
            return oldOneIsBigger ? oldDatatype : newDataType;
        }
    }
}
