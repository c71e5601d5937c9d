/*
 * Turns a stored dashboard into a JSON-ready model for the front end. The constructor copies the
 * dashboard's own fields and builds a LineViewModel per line in Position order, dropping some
 * lines. It then saves pending changes on master and records last-modified times per database,
 * plus the latest modified and verified dates from DatabaseDateAggregator. DashboardJson
 * serializes the result with the global identifier converters, so numeric user IDs leave as global
 * IDs. LineViewModel picks a display mode and turns each widget into a metadata dictionary,
 * skipping list widgets in external or embedded views.
 */
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dashboard = Dorlavex.Models.Master.Dashboard;
using Profile = Dorlavex.Models.Master.Profile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.ViewModels
{
	public class DashboardViewModel
	{
		public DashboardViewModel(AppContext appContext, DorlavexMaster master, Dashboard dashboard, bool isExternalView, bool isEmbedded)
			: this()
		{
			ID = dashboard.ID;
			Name = dashboard.Name;
			Description = dashboard.Description;
			OwnerID = dashboard.OwnerID;
			ExternalID = dashboard.ExternalID;
			OwnerName = dashboard.Owner?.DisplayName;
			SolutionName = dashboard.Solution?.Name;
			UserDisplayName = master.User?.DisplayName;

			// Falls back to the default culture when there is no user or the user has no language.
			UserLanguage = master.User?.Language ?? LanguageHelper.GetDefaultCulture();
			IsExternalView = isExternalView;
			IsEmbedded = isEmbedded;
			foreach (var line in dashboard.Lines.OrderBy(l => l.Position))
			{
				var lineVM = new LineViewModel(line, IsExternalView, IsEmbedded, appContext);
				// A line is dropped only when it ended up empty because widgets were omitted. A
				// line that never had widgets is kept, and so is any line with at least one
				// widget.
				if (lineVM.Widgets.Any() || !lineVM.HasOmittedWidgets) // omit lines that have no widgets and or whose widgets have been omitted due to embedded/ext view restrictions
				{
					Lines.Add(lineVM);
				}
			}
			master.SaveChanges();

			var databases = appContext.Master.DashboardRepository.GetDatabases(ID);

			foreach (var db in databases)
			{
				var lastBuilt = appContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(db.Name).LastBuilt;
				// Databases without a LastBuilt time get DateTime.MinValue. Add throws on a
				// repeated database ID, so GetDatabases must return each ID once.
				DatabasesLastModifiedDictionary.Add(db.ID, lastBuilt.GetValueOrDefault());
			}

			var aggregator = new DatabaseDateAggregator(databases, appContext.Cache.DatabaseMetadataCache);

			LatestDatabasesModifiedDate = aggregator.LatestModifiedDate;
			LatestDatabasesVerifiedDate = aggregator.LatestVerifiedDate;

			// Uses the query-as user's database links. The indexer adds or replaces, so this pass
			// can also add databases that are not on the dashboard. Each entry keeps the later of
			// the link's ModifiedOn and LastBuilt, so a database that was never built reports
			// ModifiedOn.
			foreach (var ud in master.Users.Find(appContext.Master.User.QueryAsUser.ID).UserDatabases)
			{
				var lastBuilt = appContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(ud.Database.Name).LastBuilt.GetValueOrDefault();

				DatabasesLastModifiedDictionary[ud.DatabaseID] = ud.ModifiedOn > lastBuilt
					? ud.ModifiedOn
					: lastBuilt;
			}

			if (!isExternalView)
			{
				// External views skip the recent-open lookup, leaving LastOpened at
				// DateTime.MinValue.
				var logRecentEntry = dashboard.GetLogRecentEntry(master.User);
				if (logRecentEntry != null)
				{
					LastOpened = logRecentEntry.LastOpened;
				}
			}
		}

		private DashboardViewModel()
		{
			DatabasesLastModifiedDictionary = new Dictionary<int, DateTime>();
			Filters = new Dictionary<string, object>();
			Lines = new List<LineViewModel>();
		}

		public Dictionary<int, DateTime> DatabasesLastModifiedDictionary { get; set; }
		public string Description { get; set; }
		public string ExternalID { get; set; }
		public Dictionary<string, object> Filters { get; set; }
		public int ID { get; set; }
		public bool IsEditable { get; set; }
		public bool IsEmbedded { get; set; }
		public bool IsExternalView { get; }
		public bool IsSharable { get; set; }
		public DateTime LastOpened { get; set; }
		public DateTime? LatestDatabasesModifiedDate { get; set; }
		public DateTimeOffset? LatestDatabasesVerifiedDate { get; set; }
		public List<LineViewModel> Lines { get; set; }
		public string Name { get; set; }

		[Newtonsoft.Json.JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
		public int? OwnerID { get; set; }
		public string OwnerName { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public Profile Profile { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public LoadedAssetContent FsAppAssets { get; set; }

		public string SolutionName { get; set; }

		public string UserDisplayName { get; set; }
		public string UserLanguage { get; set; }

		/// <summary>
		/// <code>DashboardViewModel</code> as <code>JSON</code>, using <code>Newtonsoft.Json</code>.
		/// </summary>
		public string DashboardJson(IGlobalIdentifierLookup globalIdentifierLookup)
		{
			using (var stringWriter = new StringWriter())
			using (var jsonWriter = new Newtonsoft.Json.JsonTextWriter(stringWriter))
			{
				// Converters are registered on each call because they need the caller's lookup.
				// Properties marked JsonIgnore, such as Profile and FsAppAssets, are left out of
				// the output.
				var jsonInfo = new Newtonsoft.Json.JsonSerializer();
				jsonInfo.Converters.AddGlobalIdentifierJsonConverters(globalIdentifierLookup);
				jsonInfo.Serialize(jsonWriter, this);
				return stringWriter.ToString();
			}
		}
	}

	public class LineViewModel
	{
		public LineViewModel(Models.Master.Line line, bool isExternalView, bool isEmbedded, AppContext appContext)
		{
			ID = line.ID;
			Description = line.Description;
			Name = line.Name;
			Position = line.Position;

			// Nested is decided by the first widget in stored order, not by Position. Otherwise
			// only the four known display names are copied, and any other value leaves Display
			// null.
			if (line.Widgets.FirstOrDefault()?.Type == "Nested")
			{
				Display = "Nested";
			}
			else
			{
				if (line.Display == "Stacked")
				{
					Display = "Stacked";
				}
				else if (line.Display == "EqualWidth")
				{
					Display = "EqualWidth";
				}
				else if (line.Display == "HorizontalScroll")
				{
					Display = "HorizontalScroll";
				}
				else if (line.Display == "Flex")
				{
					Display = "Flex";
				}
			}

			Widgets = new List<Dictionary<string, object>>();
			foreach (var w in line.Widgets.OrderBy(w => w.Position))
			{
				// List widgets are withheld from external and embedded views. HasOmittedWidgets
				// tells the dashboard constructor that a line lost widgets this way.
				if (w.Type == "List" && (isExternalView | isEmbedded))
				{
					HasOmittedWidgets = true;
				}
				else
				{
					Widgets.Add(w.Metadata(appContext));
				}
			}
		}

		public string Description { get; set; }
		public string Display { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public bool HasOmittedWidgets { get; }

		public int ID { get; set; }
		public string Name { get; set; }
		public int Position { get; set; }
		public List<Dictionary<string, object>> Widgets { get; set; }
	}
}
