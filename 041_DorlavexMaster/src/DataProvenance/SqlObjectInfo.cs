/*
 * Immutable identity of a SQL object by database, schema and name; the constructor takes them in
 * that order, and ToString prints all three.
 */
namespace Dorlavex.Master.DataProvenance
{
	public readonly struct SqlObjectInfo
	{
		public string Schema { get; }
		public string Name { get; }
		public string Database { get; }

		public SqlObjectInfo(string database, string schema, string name)
		{
			Schema = schema;
			Name = name;
			Database = database;
		}

		public override string ToString() => $"Database: {Database} Schema: {Schema} Name: {Name}";
	}
}
