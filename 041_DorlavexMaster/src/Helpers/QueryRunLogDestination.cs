/*
 * Records each finished query run as a LogQuery row. It loads the database by the request's
 * database ID, works out a readable period label, and copies the view mode, dimension, kind,
 * selection text, chart type and elapsed milliseconds from the request's query XML.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Models;
using Dorlavex.Query.Logging;
using Shared.Logging.Destination;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers
{
    internal class QueryRunLogDestination : ILogDestination<InfoEntry>
    {
        public QueryRunLogDestination(MasterContext masterContext, ILogQueryContext logQuery)
        {
            MasterContext = masterContext;
            LogQuery = logQuery;
        }

        private MasterContext MasterContext { get; }

        private ILogQueryContext LogQuery { get; }

        public void Save(InfoEntry logEntry)
        {
            var database = MasterContext.DatabaseRepository.GetEntityByID(logEntry.QueryRequest.DatabaseID);

            // The label is chosen in order: the user's default period name when UseDefaultPeriod
            // is set, "Custom" when no period name is given, and otherwise the name as written. A
            // period chosen only by ID, with an empty name, is therefore logged as "Custom".
            var period = string.Empty;
            if (logEntry.QueryRequest.InputQueryXml.View.UseDefaultPeriod)
            {
                // Single throws unless the user has exactly one row for this database, and that
                // row must have a DefaultPeriod loaded for .Name to be read.
                period = database.UserDatabases.Single(d => d.UserID == logEntry.QueryRequest.User.ID).DefaultPeriod.Name;
            }
            else if (string.IsNullOrEmpty(logEntry.QueryRequest.InputQueryXml.View.DefinedPeriod))
            {
                period = "Custom";
            }
            else
            {
                period = logEntry.QueryRequest.InputQueryXml.View.DefinedPeriod;
            }

            LogQuery.Create(new LogQuery
            {
                Moment = DateTime.UtcNow,
                Type = "Query",
                Username = logEntry.QueryRequest.User.Username,
                Database = database.DisplayName,
                DatabaseName = database.Name,
                Mode = logEntry.QueryRequest.InputQueryXml.View.Mode,
                Dimension = logEntry.QueryRequest.InputQueryXml.View.Dimension,
                Selections = logEntry.QueryRequest.InputQueryXml.Selections.SelectionText(),
                Period = period,
                Kind = logEntry.QueryRequest.InputQueryXml.View.Kind,
                Chart = logEntry.QueryRequest.InputQueryXml.View.Kind == "Chart" ? logEntry.QueryRequest.InputQueryXml.Chart.Type : null,
                Time = logEntry.ElapsedTimeMilli
            });
        }

        public void SaveAll(ICollection<InfoEntry> logEntries)
        {
            throw new NotImplementedException();
        }
    }
}
