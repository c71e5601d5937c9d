/*
 * Describes one node of a data-provenance dependency graph as an immutable value: an ID, a display
 * name, a node type and a per-type extra-data object, serialized to JSON with the type written as
 * its enum name. Factory methods build each kind of node from an item or view, a database, a SQL
 * object or an error message, and attach the matching extra-data class defined below. Equals and
 * the == and != operators rest only on the hash code, which combines the node type and ID.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Master.Models;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Master.DataProvenance
{
	public readonly struct Dependency
	{
		public Dependency(int id, string name, DependencyNodeType nodeType, object extraData)
		{
			this.ID = id;
			this.Name = name;
			this.NodeType = nodeType;
			this.ExtraData = extraData;
		}
		
		/// <summary>
		/// The enum itself is left out of JSON; SerialisedType carries it as text instead.
		/// </summary>
		[JsonIgnore]
		public DependencyNodeType NodeType { get; }
		[JsonProperty("id")]
		public int ID { get; }
		[JsonProperty("name")]
		public string Name { get; }
		[JsonProperty("type")]
		public string SerialisedType { get => NodeType.ToString(); }
		[JsonProperty("extraData")]
		public object ExtraData { get; }

		/// <summary>
		/// Hash code as a 32 bit integer
		/// </summary>
		public override int GetHashCode()
		{
			// Shifts the ID four bits left and ORs in the type's numeric value; for example, ID 5
			// with a type value of 2 gives 80 | 2 = 82.
			return Math.Abs(((int)NodeType) | (this.ID << 4));
		}

		public override bool Equals(object obj)
		{
			if (obj is Dependency objDependency)
			{
				// Matching hash codes count as equal nodes, so Name and ExtraData are never
				// compared.
				return objDependency.GetHashCode() == GetHashCode();
			}

			return false;
		}

		public override string ToString()
		{
			return $"{this.SerialisedType} #{this.ID} \"{this.Name}\"";
		}

		public static bool operator ==(Dependency a, Dependency b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Dependency a, Dependency b)
		{
			return !a.Equals(b);
		}


		public static Dependency FromItemOrView(ItemDto item)
		{
			// Anything flagged as neither a view nor a split view becomes a sync item; split views
			// become SyncView nodes.
			if (!item.IsView && !item.IsSplitView)
			{
				return FromItem(item);
			}

			return FromView(item);
		}

		private static Dependency FromItem(ItemDto item)
		{
			return new Dependency(
				id: item.ID,
				name: item.Name,
				nodeType: DependencyNodeType.SyncItem,
				extraData: new ExtraSourceMemberData()
				{
					SourceID = item.SourceID,
				});
		}

		private static Dependency FromView(ItemDto view)
		{
			return new Dependency(
				id: view.ID,
				name: view.Name,
				nodeType: DependencyNodeType.SyncView,
				extraData: new ExtraSourceMemberData()
				{
					SourceID = view.SourceID,
				});
		}

		public static Dependency ForMissingItemOrView(int itemId, string name)
		{
			// Extra data here is a bare object, with no source ID.
			return new Dependency(itemId, name, DependencyNodeType.MissingDependency, new object());
		}

		public static Dependency FromUnknownSqlObject(SqlObjectInfo sqlObject)
		{
			// The ID is the hash of the SQL object's string form, so objects that print the same
			// share an ID.
			return new Dependency(
				sqlObject.ToString().GetHashCode(),
				sqlObject.Name,
				DependencyNodeType.UnknownSql,
				new ExtraUnknownSqlObjectData()
				{
					Database = sqlObject.Database,
					Schema = sqlObject.Schema,
				});
		}

		public static Dependency FromPostSyncActionView(SqlObjectInfo sqlObject, int sourceId)
		{
			return new Dependency(
				sqlObject.ToString().GetHashCode(),
				sqlObject.Name,
				DependencyNodeType.PostSyncActionView,
				new ExtraSourceMemberData()
				{
					SourceID = sourceId,
				});
		}
	
		public static Dependency FromDatabase(Dorlavex.Master.Models.Database database)
		{
			return new Dependency(
				database.ID,
				database.Title,
				DependencyNodeType.Database,
				new ExtraDatabaseData()
				{
					DatabaseName = database.Name,
				});
		}

		public static Dependency FromError(string errorMessage, int? errorCode = null)
		{
			return new Dependency(
				id: errorMessage.GetHashCode(),
				name: errorMessage,
				nodeType: DependencyNodeType.Error,
				extraData: new ExtraErrorData()
				{
					Code = errorCode,
				});
		}
	}

	public class ExtraErrorData
	{
		public int? Code { get; set; }

		public override string ToString()
		{
			var codeStr = Code.HasValue ? Code.Value.ToString() : "NULL";
			return $"{nameof(ExtraErrorData)} Code: {codeStr}";
		}
	}

	public class ExtraSourceMemberData
	{
		public int SourceID { get; set; }

		public override string ToString()
		{
			return $"{nameof(ExtraSourceMemberData)} SourceID: {this.SourceID}";
		}
	}

	public class ExtraUnknownSqlObjectData
	{
		public string Schema { get; set; }
		public string Database { get; set; }

		public override string ToString()
		{
			return $"{nameof(ExtraUnknownSqlObjectData)} Schema: " + this.Schema + " Database: " + this.Database;
		}
	}

	public class ExtraDatabaseData
	{
		public string DatabaseName { get; set; }

		public override string ToString()
		{
			return $"{nameof(ExtraDatabaseData)} DatabaseName: " + this.DatabaseName;
		}
	}
}
