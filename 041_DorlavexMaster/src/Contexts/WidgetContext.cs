/*
 * Stores widgets and answers two questions about them: which databases the widgets of a set of
 * lines read from, and whether incoming queries match a saved widget. Query and Nested widgets
 * carry database IDs, either on the row itself or, for Nested widgets, inside up to three queries
 * in the widget XML, and both ID-collecting methods read these. Query comparison is left to the
 * injected query XML helpers. Create and Update validate first, and each write commits with
 * SaveChanges.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using Widget = Dorlavex.Master.Models.Widget;

namespace Dorlavex.Master.Contexts
{
	internal class WidgetContext : EntityContext<Widget, Entities.Widget>, IInternalWidgetContext
	{
		public WidgetContext(IMasterEntities masterEntities, IQueryXmlHelpers queryXmlHelpers) : base(masterEntities)
		{
			MasterEntities = masterEntities;
			QueryXmlHelpers = queryXmlHelpers;
		}

		private IMasterEntities MasterEntities { get; }

		private IQueryXmlHelpers QueryXmlHelpers { get; }

		public void Create(Widget model)
		{
			Validate(model);
			var entity = new Entities.Widget();
			MapModelToEntity(model, entity);
			MasterEntities.Widgets.Add(entity);
			MasterEntities.SaveChanges();
			model.ID = entity.ID;
		}

		public void Delete(int id)
		{
			var entity = GetEntityByID(id);

			MasterEntities.Widgets.Remove(entity);
			MasterEntities.SaveChanges();
		}

		public IEnumerable<Widget> GetAll()
		{
			var entities = MasterEntities.Widgets.ToList();
			return CreateModelsFromEntities(entities);
		}

		public IEnumerable<Widget> GetAllForLine(int lineID)
		{
			var entities = MasterEntities.Widgets.Where(w => w.LineID == lineID);
			return CreateModelsFromEntities(entities);
		}

		public ISet<int> GetDatabaseIdsForLines(IEnumerable<int> lineIds)
		{
			// Only Nested and Query rows are fetched, and only three columns are projected.
			// lineIds is used inside the LINQ filter, so Entity Framework turns it into part of
			// the SQL query, and the XML is parsed in memory afterwards.
			var entityQuery = MasterEntities.Widgets.Where(w => lineIds.Contains(w.LineID) && (w.Type == "Nested" || w.Type == "Query"));
			var entities = entityQuery.Select(w => new { w.DatabaseID, w.Xml, w.Type }).ToList();
			// A row-level DatabaseID counts only when it is set. For example, two Query widgets on
			// database 4 and one without a database give {4}, because the set drops duplicates.
			var result = new HashSet<int>(entities.Where(w => w.DatabaseID.HasValue).Select(w => w.DatabaseID.Value));

			// Each Nested widget's stored XML is parsed, and Query1 to Query3 each offer their
			// DatabaseID. An absent query offers 0 to AddIfNotNull in its place.
			foreach (var nestedWidgetXml in entities.Where(w => w.Type == "Nested").Select(w => WidgetXml.FromXml(w.Xml)))
			{
				result.AddIfNotNull(nestedWidgetXml.Query1?.DatabaseID ?? 0);
				result.AddIfNotNull(nestedWidgetXml.Query2?.DatabaseID ?? 0);
				result.AddIfNotNull(nestedWidgetXml.Query3?.DatabaseID ?? 0);
			}

			return result;
		}

		public Widget GetByID(int id)
		{
			var entity = GetEntityByID(id);
			return CreateModelFromEntity(entity);
		}

		public bool IsNestedWidgetQueriesMatchWidget(QueryXml q1, QueryXml q2, QueryXml q3, Widget widget)
		{
			var wid = widget.WidgetXml;

			var widgetQuery1 = wid.Query1?.Query;
			var widgetQuery2 = wid.Query2?.Query;
			var widgetQuery3 = wid.Query3?.Query;

			// All three pairs use exact-match tolerance, and the widget matches only when every
			// pair matches.
			var isQ1Same = QueryXmlHelpers.DoQueriesMatch(q1, widgetQuery1, QueryXml.ComparisonTolerance.ExactMatch);
			var isQ2Same = QueryXmlHelpers.DoQueriesMatch(q2, widgetQuery2, QueryXml.ComparisonTolerance.ExactMatch);
			var isQ3Same = QueryXmlHelpers.DoQueriesMatch(q3, widgetQuery3, QueryXml.ComparisonTolerance.ExactMatch);

			return isQ1Same && isQ2Same && isQ3Same;
		}

		public bool IsWidgetQueryMatchPersistedWidget(QueryXml incomingQuery, Widget widget)
		{
			// The widget's stored QueryXml string is parsed first. The matching rules belong to
			// DoesIncomingQueryMatchOriginalQuery, not to the exact-match comparison used for
			// nested widgets.
			var persistedQueryXml= QueryXmlHelpers.ConvertFromXmlString(widget.QueryXml);

			return QueryXmlHelpers.DoesIncomingQueryMatchOriginalQuery(incomingQuery, persistedQueryXml);
		}

		public void Update(Widget model)
		{
			Validate(model);
			var entity = GetEntityByID(model.ID);
			MapModelToEntity(model, entity);
			MasterEntities.SaveChanges();
		}

		/// <summary>
		/// Given a nested widget tries to introspect the databaseIDs it is going to use inside wd.Query
		/// </summary>
		public ISet<int> GetNestedDatabaseIDs(Entities.Widget nestedWidgetEntity)
		{
			// Widgets that are not Nested give an empty set. Otherwise each present query adds its
			// DatabaseID, so Query1 and Query3 both on database 3 give {3}; the row's own
			// DatabaseID is not included.
			if (nestedWidgetEntity.Type != "Nested") return new HashSet<int>();

			var result = new HashSet<int>();

			var widget = CreateModelFromEntity(nestedWidgetEntity);

			var widgetXml = widget.WidgetXml;
			if (widgetXml.Query1 != null)
			{
				result.Add(widgetXml.Query1.DatabaseID);
			}

			if (widgetXml.Query2 != null)
			{
				result.Add(widgetXml.Query2.DatabaseID);
			}

			if (widgetXml.Query3 != null)
			{
				result.Add(widgetXml.Query3.DatabaseID);
			}

			return result;
		}

		/// <summary>
		/// Any validation message throws before the entity set changes, with a report labelled by
		/// the widget ID.
		/// </summary>
		private void Validate(Widget model)
		{
			var validationResult = ValidateModel(model);
			if (validationResult.Any())
			{
				throw new NotValidException(new Report("Widget", model.ID.ToString(), validationResult));
			}
		}
	}
}
