/*
 * Maps a column contract type code to the SQL Server column type. Fixed codes are matched first,
 * and codes carrying a size or scale are parsed in the default branch.
 */
using System;

namespace Dorlavex.Sync.DataLoad.Item;

public static class ColumnContractUtilities
{
    public const string SQL_TYPE_FOR_INVALID_CONTRACT_TYPE = "CHAR(1)";
        
    public static string TransformDataTypeToSQL(this string dataType)
    {
        // This test is case-sensitive and checks for an upper-case D, so any code starting with D
        // becomes DATETIME. An empty string makes Substring throw.
        if (dataType.Substring(0, 1) == "D")
        {
            return "DATETIME";
        }

        switch (dataType)
        {
            case "B":
                return "BIT";
            case "T":
            case "P":
            case "C":
                return $"VARCHAR({Dorlavex.Constants.Sync.Constants.MAX_TEXT_LENGTH})";
            case "X":
                return SQL_TYPE_FOR_INVALID_CONTRACT_TYPE;
            case "F":
                return "FLOAT";
            case "M0":
            case "N0":
            case "M":
            case "N":
                return "INT";
            case "NB":
                return "BIGINT";
            case "U":
                return $"NVARCHAR({Dorlavex.Constants.Sync.Constants.MAX_UNICODE_TEXT_LENGTH})";
            case "UI":
                return "UNIQUEIDENTIFIER";
            default:
                // N or M, in either case, followed by any suffix copies the suffix in as the
                // scale, so N2 becomes NUMERIC(18,2). M0, N0 and NB never reach this branch.
                if (dataType.StartsWith("N", StringComparison.InvariantCultureIgnoreCase) || dataType.StartsWith("M", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (dataType.Length > 1)
                    {
                        return "NUMERIC(18," + dataType.Substring(1) + ")";
                    }
                }

                if (dataType.StartsWith("T", StringComparison.InvariantCultureIgnoreCase) && dataType.Length > 1)
                {
                    // T50 becomes VARCHAR(50), and a suffix that is not an integer makes int.Parse
                    // throw.
                    return $"VARCHAR({int.Parse(dataType.Substring(1, dataType.Length - 1))})";
                }

                if (dataType.StartsWith("U", StringComparison.InvariantCultureIgnoreCase) && dataType.Length > 1)
                {
                    return $"NVARCHAR({int.Parse(dataType.Substring(1, dataType.Length - 1))})";
                }

                // Any other code yields an empty type string.
                return "";
        }
    }
}
