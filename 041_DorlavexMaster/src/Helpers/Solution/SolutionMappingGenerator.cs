/*
 * Builds a database mapping for a solution template from the databases that its dashboard widgets
 * and favourites point to, but only when the solution lists no databases itself. Widget queries
 * are processed first and favourites second, and both feed the same list through
 * GetOrCreateMapping, keyed by the referenced database.
 */
using Dorlavex.Master.Models.Solutions;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Linq;
using Favourite = Dorlavex.Master.Models.Solutions.Favourite;
using Dashboard = Dorlavex.Master.Models.Solutions.Dashboard;

namespace Dorlavex.Master.Helpers.Solution
{
    public class SolutionMappingGenerator
    {
        private Models.Solutions.Solution solution;

        public SolutionMappingGenerator(Models.Solutions.Solution solution)
        {
            this.solution = solution;
        }

        /// <summary>
        /// A mapping is generated only when something references a database and the solution's own
        /// Databases list is empty; otherwise GetMapping returns null.
        /// </summary>
        public bool HasMappingToGenerate => (WidgetsUsingDatabase.Count > 0 || FavouritesUsingDatabase.Count > 0) && solution.Databases.Count == 0;

        /// <summary>
        /// These two lists are rebuilt on each access, and they are read both here and in the
        /// populate methods.
        /// </summary>
        private List<Favourite> FavouritesUsingDatabase => solution.Favourites.FindAll(f => f.Database != null).ToList();
        private List<Dashboard.Widget> WidgetsUsingDatabase => solution.Dashboards.SelectMany(d => d.Lines.SelectMany(l => l.Widgets)).Where(w => w.Database != null).ToList();

        public Mapping GetMapping()
        {
            if (!HasMappingToGenerate)
            {
                return null;
            }

            var mapping = new Mapping();

            // Widgets are handled before favourites, and both fill the same Databases list.
            PopulateFromWidgetQueries(mapping.Databases);
            PopulateFromFavourites(mapping.Databases);

            return mapping;
        }

        private void PopulateFromFavourites(Mapping.DatabaseMappingsList databaseMappings)
        {
            foreach (var favourite in FavouritesUsingDatabase)
            {
                // Favourites keep their query as XML text, which is parsed on each pass; widgets
                // already hold a parsed query object.
                databaseMappings.GetOrCreateMapping(favourite.Database)
                    .PopulateFrom(QueryXml.FromXml(favourite.Xml));
            }
        }

        private void PopulateFromWidgetQueries(Mapping.DatabaseMappingsList databaseMappings)
        {
            foreach (var widget in WidgetsUsingDatabase)
            {
                databaseMappings.GetOrCreateMapping(widget.Database)
                    .PopulateFrom(widget.QueryXmlObject);
            }
        }
    }
}
