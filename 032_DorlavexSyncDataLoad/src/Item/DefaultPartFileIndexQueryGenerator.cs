/*
 * Builds one SQL batch that makes a given part index the temp table's default for the part file
 * column, so later inserts that omit the column take that index. For item 7 and part 3 it adds
 * [df_Part_7] with DEFAULT 3, first dropping that constraint when the check finds one, so batches
 * for successive parts can run in turn.
 */
using Dorlavex.Sync.DataLoad.Tables;
using static Dorlavex.Constants.Sync.Constants;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.DataLoad.Item;

public class DefaultPartFileIndexQueryGenerator : IBeforePartLoadQueryGenerator
{
    public DefaultPartFileIndexQueryGenerator(
        ITempTable tempTable,
        int itemID)
    {
        TempTable = tempTable;
        ItemID = itemID;
    }

    private ITempTable TempTable { get; }
    private int ItemID { get; }

    public string Generate(int partIndex)
    {
        var alterTableSql = "ALTER TABLE " + TempTable.QuotedSchemaAndTableName + " " + Environment.NewLine +
                            $"ADD CONSTRAINT [df_Part_{ItemID}] " + Environment.NewLine +
                            $"DEFAULT {partIndex} FOR [{PART_FILE_COLUMN_NAME}]";

        // The check counts every default constraint on the temp table in tempdb, not only the
        // named one, and drops only on a count of exactly one. Quotes in the table name are
        // doubled for the string literal.
        var constraintCheckSql = "SELECT COUNT(*) as [ConstraintExists] " + Environment.NewLine +
                                 "FROM tempdb.sys.objects " + Environment.NewLine +
                                 "WHERE parent_object_id = OBJECT_ID('tempdb.." +
                                 TempTable.TableName.DoubleSingleQuotes() + "', 'U') AND type = 'D' ";

        return
            "IF (" + constraintCheckSql + ") = 1" + Environment.NewLine +
            "BEGIN " + Environment.NewLine +
            "ALTER TABLE " + TempTable.QuotedSchemaAndTableName + " " + Environment.NewLine +
            $"DROP CONSTRAINT [df_Part_{ItemID}]" + Environment.NewLine +
            "END; " + Environment.NewLine + alterTableSql;
    }
}
