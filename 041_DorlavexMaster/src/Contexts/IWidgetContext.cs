/*
 * Widget CRUD, listings overall or per line, the database IDs of a set of lines, and checks of
 * whether incoming QueryXml queries match a stored widget.
 */
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IWidgetContext
    {
        void Create(Widget model);

        void Delete(int id);

        IEnumerable<Widget> GetAll();

        IEnumerable<Widget> GetAllForLine(int lineID);

        /// <summary>
        /// Returns an ISet, so each database ID appears once even when several lines share it.
        /// </summary>
        ISet<int> GetDatabaseIdsForLines(IEnumerable<int> lineIds);

        Widget GetByID(int id);
        
        /// <summary>
        /// Takes three queries against one widget, unlike the single-query check below.
        /// </summary>
        bool IsNestedWidgetQueriesMatchWidget(
            QueryXml q1, QueryXml q2, QueryXml q3, Widget widget);

        bool IsWidgetQueryMatchPersistedWidget(QueryXml incomingQuery, Widget widget);

        void Update(Widget model);
    }
}
