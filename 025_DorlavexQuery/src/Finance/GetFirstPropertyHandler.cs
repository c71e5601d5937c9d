/*
 * Reads one descriptive column for a set of link-field values in a dimension and returns it keyed
 * by link field. Handle takes the dimension from the query's metadata and lets GenerateColumnName
 * choose the column. It then runs one IN query against that dimension's Entity_<ID> table, and the
 * connection lasts only for the call.
 */
using Dorlavex.Database.Metadata;
using Shared.CQS;
using Shared.Extensions;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SqlExtensions = Shared.Extensions.SqlExtensions;

namespace Dorlavex.Query.Finance;

public class GetFirstPropertyHandler : IQueryHandler<GetFirstPropertyQuery, IDictionary<string, string>>
{
    public GetFirstPropertyHandler(string connectionString)
    {
        ConnectionString = connectionString;
    }

    private string ConnectionString { get; }

    public IDictionary<string, string> Handle(GetFirstPropertyQuery query)
    {
        var first = new Dictionary<string, string>();
        using var sqlConnection = new SqlConnection(ConnectionString);

        var database = query.DatabaseMetadata.DatabaseName.QuoteIdentifier();
        var dimension = query.DatabaseMetadata.Dimensions.Find(d => d.Name == query.Dimension);
        var columnName = GenerateColumnName(dimension.Properties);
        var firstProperty = columnName.QuoteIdentifier();
        var dimensionId = dimension.ID;
        var dimensionTable = $"Entity_{dimensionId}".QuoteIdentifier();
        // Each link field gets its own numbered parameter (@LinkField0, @LinkField1 and so on), so
        // the values are bound rather than written into the SQL text.
        var linkFieldWithNames = query.LinkFields.Select((linkField, i) => ($"@LinkField{i}", linkField)).ToArray();
        var query1 =
            $"SELECT [LinkField] [Key], {firstProperty} FROM {database}..{dimensionTable} WHERE [LinkField] IN ({string.Join(", ", linkFieldWithNames.Select(t => t.Item1))})";
        sqlConnection.Open();
        using (var sqlCommand = new SqlCommand(query1, sqlConnection))
        {
            foreach (var (nameOfParameter, linkField) in linkFieldWithNames)
            {
                sqlCommand.Parameters.AddWithValue(nameOfParameter, linkField);
            }

            using var reader = sqlCommand.ExecuteReader();
            while (reader.Read())
            {
                // Key is the alias given to LinkField; if a key repeats, the later row's value
                // overwrites the earlier one.
                first[reader["Key"].ToString()!] = reader[columnName].ToString()!;
            }
        }

        sqlConnection.Close();
        return first;
    }

    private string GenerateColumnName(List<Property> dimensionProperties)
    {
        // A single property means the link field itself is returned as the value, so LinkField is
        // selected twice.
        if (dimensionProperties.Count == 1)
        {
            return "LinkField";
        }

        // Otherwise the first property not named Code is read: properties Code (ID 3) and Name (ID
        // 7) give Cat_7. First throws if every property is named Code.
        var idOfFirstNonCodeProperty = dimensionProperties.First(p => p.Name != "Code").ID;
        return $"Cat_{idOfFirstNonCodeProperty}";
    }
}
