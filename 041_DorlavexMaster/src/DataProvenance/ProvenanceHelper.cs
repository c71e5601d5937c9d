/*
 * Builds dependency graphs for sync sources, sync items, sync views and databases in two
 * directions: what uses a node ("where used") and what a node uses. Each public entry point
 * creates a root context and dispatches on the request type to a per-type walker. Walkers make
 * child contexts that share one Graph but sit one step further out, and they recurse through
 * UsesWhat/WhereUsed, SQL lineage lookups and post-sync action views while PermitsRecursion allows
 * it. A node already in the shared graph is not expanded again, so repeated references end the
 * walk. Missing nodes and most lookup failures become error nodes in the graph instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using JetBrains.Annotations;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.Sync.Server.Services;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.Exceptions;
using Shared.Extensions;

namespace Dorlavex.Master.DataProvenance
{
	public class ProvenanceHelper : IProvenanceHelper
	{
		public ProvenanceHelper(
			IDatabaseRepository databaseRepository,
			IVersionContext versionContext,
			IInterimItemRepository interimItemRepository,
			IInterimSourceRepository interimSourceRepository,
			ISyncScriptContext syncScriptContext,
			ISqlLineageHelper sqlLineageHelper)
		{
			DatabaseRepository = databaseRepository;
			VersionContext = versionContext;
			InterimItemRepository = interimItemRepository;
			InterimSourceRepository = interimSourceRepository;
			SqlLineageHelper = sqlLineageHelper;
			SyncScriptContext = syncScriptContext;
		}

		private IInterimItemRepository InterimItemRepository { get; }
		private IInterimSourceRepository InterimSourceRepository { get; }
		private IDatabaseRepository DatabaseRepository { get; }
		private IVersionContext VersionContext { get; }
		private ISqlLineageHelper SqlLineageHelper { get; }
		private ISyncScriptContext SyncScriptContext { get; }

		/// <summary>
		/// Gets the 'where used' (parent) graph of a given node, ie the node depends on the nodes in the graph
		/// </summary>
		/// <param name="nodeType"></param>
		/// <param name="id"></param>
		/// <param name="options"></param>
		/// <returns></returns>
		public Graph<Dependency> WhereUsed(DependencyRequestType nodeType, int id, DependencyGraphOptions options) =>
			WhereUsed(nodeType, id, new DependencyGraphContext(options));

		/// <summary>
		/// Unhandled request types get a new, empty graph, so a caller that appends the result
		/// gains nothing.
		/// </summary>
		private Graph<Dependency> WhereUsed(DependencyRequestType nodeType, int id, DependencyGraphContext context)
		{
			switch (nodeType)
			{
				case DependencyRequestType.SyncSource:
					return WhereIsSyncSourceUsed(id, context);
				case DependencyRequestType.SyncView:
				case DependencyRequestType.SyncItem:
					return WhereIsSyncItemOrViewUsed(id, nodeType, context);
				case DependencyRequestType.Database:
					return WhereIsDatabaseUsed(id, context);
				default:
					return Graph<Dependency>.Empty;
			}
		}

		/// <summary>
		/// Gets the 'uses' (child) graph of a given node, ie the node uses the nodes in the graph
		/// </summary>
		/// <param name="nodeType"></param>
		/// <param name="id"></param>
		/// <param name="options"></param>
		/// <returns></returns>
		public Graph<Dependency> UsesWhat(DependencyRequestType nodeType, int id, DependencyGraphOptions options) =>
			UsesWhat(nodeType, id, new DependencyGraphContext(options));

		/// <summary>
		/// Mirrors the where-used dispatch; SyncView and SyncItem go to separate walkers here
		/// because a view's dependencies come from SQL lineage.
		/// </summary>
		private Graph<Dependency> UsesWhat(DependencyRequestType nodeType, int id, DependencyGraphContext context)
		{
			switch (nodeType)
			{
				case DependencyRequestType.Database:
					return WhatDoesDatabaseUse(id, context);
				case DependencyRequestType.SyncView:
					return WhatDoesSyncViewUse(id, context);
				case DependencyRequestType.SyncSource:
					return WhatDoesSyncSourceUse(id, context);
				case DependencyRequestType.SyncItem:
					return WhatDoesSyncItemUse(id, context);
				default:
				{
					return Graph<Dependency>.Empty;
				}
			}
		}

		/// <summary>
		/// The existence check depends on the requested type: a SyncItem id must be a standard
		/// item, a SyncView id must be a view or split view. Databases that use the item are linked
		/// as database-to-item edges, and SQL objects that reference the item's sync-schema name
		/// are linked above it.
		/// </summary>
		private Graph<Dependency> WhereIsSyncItemOrViewUsed(int id, DependencyRequestType requestType,
			DependencyGraphContext parentContext)
		{
			// Child contexts share the parent's Graph, so the graph returned here is the caller's
			// own instance with Distance one higher.
			var context = new DependencyGraphContext(parentContext);

			if (requestType == DependencyRequestType.SyncItem)
			{
				if (!SyncItemExists(id))
				{
					context.Graph.AddNode(Dependency.FromError($"Sync Item {id} does not exist"));
					return context.Graph;
				}
			}
			else if (!SyncViewExists(id))
			{
				context.Graph.AddNode(Dependency.FromError($"Sync View {id} does not exist"));
				return context.Graph;
			}

			var item = InterimItemRepository.GetByID(id);
			Dependency child = Dependency.FromItemOrView(item);

			//	Look at any databases this sync item could be part of, and provide them as the Projects that depend on the item
			context.Graph.Append(WhatDatabasesUseThisGeneralItem(id, parentContext));

			//	Find any SQL objects that use this sync item and output their usages.
			AppendSqlObjectsWhereUsed(context, child, GetSyncItemAsSqlObjectInfo(item));

			return context.Graph;
		}

		/// <summary>
		/// Only items whose source type is "Staging" use anything: the post-sync action view for
		/// that staged item, whose own referenced SQL objects are then walked. An item from any
		/// other source yields a graph holding just the item.
		/// </summary>
		private Graph<Dependency> WhatDoesSyncItemUse(int id, DependencyGraphContext parentContext)
		{
			var context = new DependencyGraphContext(parentContext);

			if (!SyncItemExists(id))
			{
				context.Graph.AddNode(Dependency.FromError($"Sync Item {id} does not exist"));
				return context.Graph;
			}

			var syncItem = InterimItemRepository.GetByID(id);
			var child = Dependency.FromItemOrView(syncItem);

			context.Graph.AddNode(child);

			//	Look for post sync actions if in staging
			var sourceInfo = InterimSourceRepository.GetByID(syncItem.SourceID);
			if (sourceInfo.Type == "Staging" && context.PermitsRecursion())
			{
				try
				{
					var postSyncActionViewInfo = SyncScriptContext
						.GetPostSyncActionViewInfoForStagedItem(sourceInfo.Name, syncItem.Name);

					var postActionViewSqlObject =
						new SqlObjectInfo(string.Empty, "sync", postSyncActionViewInfo.ViewName);
					var parent =
						Dependency.FromPostSyncActionView(postActionViewSqlObject, postSyncActionViewInfo.SourceId);

					context.Graph.AddNode(parent);
					context.Graph.AddEdge(child, parent);

					//	PostSyncAction is a view based on the sync source - there is only one custom post sync action.
					AppendUsedSqlObjects(context, parent, postActionViewSqlObject);
				}
				catch (Exception ex)
				{
					//	Most likely the view doesn't exist
					AddErrorNodeToGraph(context, ex.Message, child, Relationship.Child);
				}
			}

			return context.Graph;
		}

		/// <summary>
		/// Scans every designed database, takes its latest repaired project, and keeps it when that
		/// project's sync item IDs include this id. A database with no such project is skipped.
		/// </summary>
		private Graph<Dependency> WhatDatabasesUseThisGeneralItem(int id, DependencyGraphContext parentContext)
		{
			var syncItem = Dependency.FromItemOrView(InterimItemRepository.GetByID(id));

			//create a new context. 
			var context = new DependencyGraphContext(parentContext);
			context.Graph.AddNode(syncItem);

			var designedDatabases = DatabaseRepository
				.GetAll(false)
				.Where(database => database.IsDesigned)
				.Select(database => database.ID);

			foreach (var databaseId in designedDatabases)
			{
				var versionContext = VersionContext.GetLatestRepairedProjectByDatabaseID(databaseId);
				if (versionContext == null || !versionContext.SyncItemIDsInUse().Contains(id))
				{
					continue;
				}

				//	Yep, this we care about
				var database = Dependency.FromDatabase(DatabaseRepository.GetByID(databaseId));
				context.Graph.AddNode(database);
				context.Graph.AddEdge(database, syncItem);
			}

			return context.Graph;
		}

		/// <summary>
		/// Uses the given context directly instead of a child one, so the source's items are
		/// expanded at the caller's distance.
		/// </summary>
		private Graph<Dependency> WhatDoesSyncSourceUse(int id, DependencyGraphContext context)
		{
			if (!SyncSourceExists(id))
			{
				context.Graph.AddNode(Dependency.FromError($"Sync Source {id} does not exist"));
				return context.Graph;
			}

			var items = InterimItemRepository.GetAllForSource(id);
			foreach (var item in items)
			{
				var child = Dependency.FromItemOrView(item);

				// An item already in the graph was expanded earlier, so it is skipped to avoid
				// repeating that work.
				if (context.Graph.HasNode(child))
					continue;

				context.Graph.AddNode(child);

				// Items whose node type has no request type mapping are added but not expanded.
				child
					.NodeType
					.ToDependencyRequestType()
					.Execute(requestType => context.Graph.Append(UsesWhat(requestType, child.ID, context)));
			}

			return context.Graph;
		}

		/// <summary>
		/// Adds every item of the source, then, if recursion is allowed, expands sync items,
		/// undefined nodes, views and split views upward.
		/// </summary>
		private Graph<Dependency> WhereIsSyncSourceUsed(int id, DependencyGraphContext parentContext)
		{
			var context = new DependencyGraphContext(parentContext);

			if (!SyncSourceExists(id))
			{
				context.Graph.AddNode(Dependency.FromError($"Sync Source {id} does not exist"));
				return context.Graph;
			}

			var items = InterimItemRepository.GetAllForSource(id);
			foreach (var item in items)
			{
				var child = Dependency.FromItemOrView(item);
				if (context.Graph.HasNode(child))
					continue;

				context.Graph.AddNode(child);

				if (!context.PermitsRecursion())
					continue;

				if (child.NodeType == DependencyNodeType.SyncItem || child.NodeType == DependencyNodeType.Undefined
					|| item.IsView || item.IsSplitView)
				{
					// Only a SyncItem node type is checked as a standard item; undefined nodes,
					// views and split views are checked as views.
					context.Graph.Append(WhereIsSyncItemOrViewUsed(child.ID,
						child.NodeType == DependencyNodeType.SyncItem
							? DependencyRequestType.SyncItem
							: DependencyRequestType.SyncView, context));
				}
			}

			return context.Graph;
		}

		/// <summary>
		/// Only checks that the database exists; on success the parent's graph is returned
		/// unchanged.
		/// </summary>
		private Graph<Dependency> WhereIsDatabaseUsed(int id, DependencyGraphContext parentContext)
		{
			if (!DatabaseExists(id))
			{
				var databaseNotFoundcontext = new DependencyGraphContext(parentContext);
				databaseNotFoundcontext.Graph.AddNode(Dependency.FromError($"Database {id} does not exist"));
				return databaseNotFoundcontext.Graph;
			}

			// No databases currently depend on other databases.
			return parentContext.Graph;
		}

		/// <summary>
		/// A database that is not designed, or has no latest repaired project, yields a graph with
		/// just the database node. Otherwise each source table the project uses becomes a parent
		/// node linked from the database.
		/// </summary>
		private Graph<Dependency> WhatDoesDatabaseUse(int id, DependencyGraphContext parentContext)
		{
			var context = new DependencyGraphContext(parentContext);

			if (!DatabaseExists(id))
			{
				context.Graph.AddNode(Dependency.FromError($"Database {id} does not exist"));
				return context.Graph;
			}

			var database = DatabaseRepository.GetByID(id);
			var child = Dependency.FromDatabase(database);
			context.Graph.AddNode(child);

			if (!database.IsDesigned)
				return context.Graph;

			var project = VersionContext.GetLatestRepairedProjectByDatabaseID(database.ID);
			if (project == null)
			{
				return context.Graph;
			}
			var dependsOnItemsIDAndNames = project.FetchSourceItemTableNamesInUse();
			foreach (var tableIdAndName in dependsOnItemsIDAndNames)
			{
				var itemId = tableIdAndName.Key;
				var itemName = tableIdAndName.Value;
				// The check does not change inside the loop, so when recursion is refused no
				// tables are linked at all.
				if (!context.PermitsRecursion())
					continue;

				Dependency parent;

				try
				{
					parent = Dependency.FromItemOrView(InterimItemRepository.GetByID(itemId));
				}
				catch (NotFoundException)
				{
					// A table id that no longer resolves still appears, as a placeholder built
					// from the project's id and name.
					parent = Dependency.ForMissingItemOrView(itemId, itemName);
				}

				// The edge is added before the HasNode check so a table already reached through
				// another path is still linked to this database.
				context.Graph.AddEdge(child, parent);

				if (context.Graph.HasNode(parent)) continue;

				context.Graph.AddNode(parent);

				parent
					.NodeType
					.ToDependencyRequestType()
					.Execute(requestType => context.Graph.Append(UsesWhat(requestType, parent.ID, new DependencyGraphContext(parentContext))));
			}

			return context.Graph;
		}

		/// <summary>
		/// Resolves the view, then walks the SQL objects its sync-schema name references.
		/// </summary>
		private Graph<Dependency> WhatDoesSyncViewUse(int id, DependencyGraphContext parentContext)
		{
			var context = new DependencyGraphContext(parentContext);

			if (!SyncViewExists(id))
			{
				context.Graph.AddNode(Dependency.FromError($"Sync View {id} does not exist"));
				return context.Graph;
			}

			var syncView= InterimItemRepository.GetByID(id);
			var child = Dependency.FromItemOrView(syncView);
			context.Graph.AddNode(child);

			if (context.PermitsRecursion())
			{
				AppendUsedSqlObjects(context, child, GetSyncItemAsSqlObjectInfo(syncView));
			}

			return context.Graph;
		}

		/// <summary>
		/// On success each referencing object is walked; on failure the lineage error's message and
		/// code become an error node above the child.
		/// </summary>
		private void AppendSqlObjectsWhereUsed(DependencyGraphContext context, Dependency child, SqlObjectInfo sqlObjectInfo) =>
			SqlLineageHelper.GetReferencingObjects(sqlObjectInfo)
				.Tap(sqlObjects => IterateThroughSqlObjectsWhereUsed(context, child, sqlObjects))
				.TapError(error => AddErrorNodeToGraph(context, error.Message, child, Relationship.Parent, error.Code));

		/// <summary>
		/// Each referencing SQL object becomes a parent: a post-sync action view when the name
		/// matches a staging view, otherwise whatever GetDependencyFromSqlObject resolves. An
		/// exception for one object adds an error node and moves on to the next.
		/// </summary>
		private void IterateThroughSqlObjectsWhereUsed(
			DependencyGraphContext context,
			Dependency child,
			IEnumerable<SqlObjectInfo> sqlObjects)
		{
			foreach (var sqlObject in sqlObjects)
			{
				try
				{
					var postSyncActionViewInfo = SyncScriptContext.GetPostSyncActionViewInfoIfStagingView(sqlObject.Name);
					var parent = postSyncActionViewInfo
						.Map(info => Dependency.FromPostSyncActionView(sqlObject, info.SourceId))
						.Or(() => GetDependencyFromSqlObject(sqlObject))
						.GetValueOrThrow();

					// The edge comes before the HasNode check so an already-known parent still
					// gets linked to this child.
					context.Graph.AddEdge(parent, child);

					if (context.Graph.HasNode(parent))
						continue;

					context.Graph.AddNode(parent);

					if (!context.PermitsRecursion()) continue;

					var whereUsedSqlObject = parent.NodeType.ToDependencyRequestType();

					postSyncActionViewInfo
						.Execute(info =>
						{
							//	Ensure the parent item is added to the graph and is discoverable via lookup
							try
							{
								// The staged item that owns the post-sync view is linked below the
								// view and then walked upward as a sync item.
								var stagedItem =
									Dependency.FromItemOrView(
										InterimItemRepository.GetBySourceNameAndItemName(info.SourceName,
											info.ItemName));
								context.Graph.AddNode(stagedItem);
								context.Graph.AddEdge(stagedItem, parent);

								context.Graph.Append(WhereUsed(DependencyRequestType.SyncItem, stagedItem.ID, context));
							}
							catch (NotFoundException)
							{
								AddErrorNodeToGraph(context,
									$"Missing Staging Item - {info.SourceName}:{info.ItemName}", child,
									Relationship.Parent);
							}
						});

					// Exactly one of these two runs: recognised node types continue through
					// WhereUsed, other objects continue upward through SQL lineage.
					whereUsedSqlObject
						.Execute(type => context.Graph.Append(WhereUsed(type, parent.ID, context)));
					whereUsedSqlObject
						.ExecuteNoValue(() => AppendSqlObjectsWhereUsed(context, parent, sqlObject));
				}
				catch (Exception e)
				{
					AddErrorNodeToGraph(context, e.Message, child, Relationship.Parent);
				}
			}
		}

		/// <summary>
		/// Downward counterpart of the where-used walk: referenced objects are linked below the
		/// parent. New recognised objects are expanded with UsesWhat, and other objects are walked
		/// further through lineage in the same context. A lineage failure becomes an error node
		/// below the parent.
		/// </summary>
		private void AppendUsedSqlObjects(DependencyGraphContext context, Dependency parent, SqlObjectInfo sqlObjectInfo) =>
			SqlLineageHelper.GetReferencedObjects(sqlObjectInfo)
				.Tap(sqlObjects =>
				{
					foreach (var sqlObject in sqlObjects)
					{
						var child = GetDependencyFromSqlObject(sqlObject);

						context.Graph.AddEdge(parent, child);

						if (!context.Graph.HasNode(child))
						{
							context.Graph.AddNode(child);
							var childRequestType = child
								.NodeType
								.ToDependencyRequestType();
							childRequestType
								.Execute(type => context.Graph.Append(UsesWhat(type, child.ID, context)));
							childRequestType
								.ExecuteNoValue(() => AppendUsedSqlObjects(context, child, sqlObject));
						}
					}
				})
				.TapError((error) => AddErrorNodeToGraph(context, error.Message, parent, Relationship.Child, error.Code));

		/// <summary>
		/// For a "sync" schema object, each split of the name at an underscore is tried as a source
		/// name and item name, and the first match found is returned. For example, "A_B_C" could be
		/// ("A","B_C") or ("A_B","C"). Objects in other schemas, or with no matching split, become
		/// unknown SQL object nodes.
		/// </summary>
		private Dependency GetDependencyFromSqlObject(SqlObjectInfo sqlObject)
		{
			//	We found a sql object and have to determine if this is a sync item object, since we don't have any way
			//	of linking SQL objects to Sync stuff using schemas.  The only way right now it to parse the name of the object assuming at least 1 underscore.
			if (sqlObject.Schema == "sync")
			{
				foreach (var (sourceName, itemName) in sqlObject.Name.PermuteSplits('_'))
				{
					var id = InterimItemRepository.FindItemIDBySourceNameAndItemName(sourceName, itemName);
					if (id != null)
					{
						return Dependency.FromItemOrView(InterimItemRepository.GetByID(id.Value));
					}
				}
			}

			//	It's an object we otherwise don't understand
			return Dependency.FromUnknownSqlObject(sqlObject);
		}

		/// <summary>
		/// For example, source "Sales" and item "Orders" give "Sales_Orders", the form that
		/// GetDependencyFromSqlObject splits back apart.
		/// </summary>
		private string GetSyncItemNameWithoutSchema(ItemDto item) =>
			$"{InterimSourceRepository.GetByID(item.SourceID).Name}_{item.Name}";

		private SqlObjectInfo GetSyncItemAsSqlObjectInfo(ItemDto item) =>
			new SqlObjectInfo(string.Empty, "sync", GetSyncItemNameWithoutSchema(item));

		/* HELPER FUNCTIONS */

		private static void AddErrorNodeToGraph(
			[NotNull] DependencyGraphContext context,
			[NotNull] string errorMessage,
			[NotNull] Dependency relatedNode,
			Relationship relationship,
			int? errorCode = default)
		{
			var errorNode = Dependency.FromError(errorMessage, errorCode);

			context.Graph.AddNode(errorNode);

			// Child puts the error below the related node (edge related to error); Parent puts it
			// above (edge error to related).
			if (relationship == Relationship.Child)
			{
				context.Graph.AddEdge(relatedNode, errorNode);
			}
			else
			{
				context.Graph.AddEdge(errorNode, relatedNode);
			}
		}

		/// <summary>
		/// Split views count as views; an id that is missing or refers to a standard item does not.
		/// </summary>
		private bool SyncViewExists(int id)
		{
			try
			{
				var item = InterimItemRepository.GetByID(id);
				return item.IsView || item.IsSplitView;
			}
			catch (NotFoundException)
			{
				return false;
			}
		}

		private bool SyncItemExists(int id)
		{
			try
			{
				return InterimItemRepository.GetByID(id).IsStandard;
			}
			catch (NotFoundException)
			{
				return false;
			}
		}

		/// <summary>
		/// A null result from the repository is treated as a missing database.
		/// </summary>
		private bool DatabaseExists(int id) => DatabaseRepository.GetByID(id) != null;

		/// <summary>
		/// Only NotFoundException means the source is absent; any other exception propagates.
		/// </summary>
		private bool SyncSourceExists(int id)
		{
			try
			{
				InterimSourceRepository.GetByID(id);
				return true;
			}
			catch (NotFoundException)
			{
				return false;
			}
		}

		private enum Relationship
		{
			Parent,
			Child
		}

		/// <summary>
		/// One instance is made per public call; every context derived from it shares its Graph and
		/// Options and adds one to Distance.
		/// </summary>
		private class DependencyGraphContext
		{
			public int Distance { get; }
			public Graph<Dependency> Graph { get; }
			public DependencyGraphOptions Options { get; }

			public DependencyGraphContext(DependencyGraphOptions options)
			{
				Distance = 0;
				Graph = new Graph<Dependency>();
				Options = options;
			}

			public DependencyGraphContext(DependencyGraphContext parent)
			{
				Distance = parent.Distance + 1;
				Graph = parent.Graph;
				Options = parent.Options;
			}

			/// <summary>
			/// A negative MaxDistance means no limit. For example, with MaxDistance 1 the root (0)
			/// and its child (1) may recurse, but a grandchild (2) may not.
			/// </summary>
			public bool PermitsRecursion() => Options.MaxDistance < 0 || Distance <= Options.MaxDistance;
		}
	}
}
