/*
 * Immutable record of one access grant: a permission type and DML mode on a database, schema and
 * table, validated at construction.
 */
using System;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.Installation;

public record Permission
{
    public Permission(PermissionType type, DmlMode dmlMode, string databaseName, Identifier schema, Identifier table)
    {
        Type = type;
        // Empty or whitespace-only database names throw ArgumentException.
        if (string.IsNullOrWhiteSpace(databaseName))
            throw new ArgumentException("databaseName must be provided.");

        DmlMode = dmlMode;
        Database = databaseName;
        // A null schema or table throws ArgumentNullException naming that argument.
        Schema = schema ?? throw new ArgumentNullException(nameof(schema));
        Table = table ?? throw new ArgumentNullException(nameof(table));
    }

    public DmlMode DmlMode { get; init; }
    public string Database { get; init; }
    public Identifier Schema { get; init; }
    public Identifier Table { get; init; }
    public PermissionType Type { get; init; }
}
