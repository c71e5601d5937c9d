/*
 * Keeps one database's DatabaseHistory rows in step with a project's streams, dimensions, measures
 * and properties as effective-dated rows, where each row holds a title with StartDate, EndDate and
 * an IsCurrent flag. Item lists come from HistoryItemGenerator and are matched against the current
 * rows. An unchanged title leaves its row alone, while a changed title expires the old row and
 * inserts a new current one. Rows for items that have gone are expired. Each public method stages
 * every change and then calls SaveChanges once at its end.
 */
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Stream = Dorlavex.Master.Models.Project.Stream;
using DatabaseHistory = Dorlavex.Master.Entities.DatabaseHistory;

namespace Dorlavex.Master.Helpers;

internal class DatabaseHistoryPopulator : IDatabaseHistoryPopulator
{
    public DatabaseHistoryPopulator(IMasterEntities master)
    {
        MasterEntities = master;
    }

    private IMasterEntities MasterEntities { get; }

    public void AddStream(Stream stream, int databaseID)
    {
        var historyItemModel = HistoryItemGenerator.FromStream(stream);
        // Passing false for firstRun gives the new row the current UTC time as its StartDate.
        InsertRow(historyItemModel, databaseID, false);
        MasterEntities.SaveChanges();
    }

    public void ExpireStream(int streamID, int databaseID)
    {
        // Every current row for this stream and database is expired, so duplicate current rows are
        // all closed.
        var historyRows = MasterEntities.DatabaseHistories.Where(x =>
            x.DatabaseID == databaseID && x.Type == "Stream" && x.TypeID == streamID && x.IsCurrent == true);
        foreach (var existingHistory in historyRows) ExpireRow(existingHistory);

        MasterEntities.SaveChanges();
    }

    public void Populate(Project project, int databaseID, bool firstRun = false)
    {
        var currentDatabaseHistories =
            MasterEntities.DatabaseHistories.Where(x => x.DatabaseID == databaseID && x.IsCurrent == true);
        // On a first run, nothing is done if the database already has any current history, so the
        // fixed first-run start date is only applied to an empty history.
        if (firstRun && currentDatabaseHistories.Any()) return;

        var designerItems = HistoryItemGenerator.Generate(project);

        foreach (var designerItem in designerItems)
        {
            // Rows are matched on TypeID, Type and ParentTypeID, so a DimensionProperty with the
            // same ID under two dimensions counts as two items.
            var currenthistory = currentDatabaseHistories.Where(x =>
                x.TypeID == designerItem.ID && x.Type == designerItem.Type &&
                x.ParentTypeID == designerItem.ParentID);
            if (currenthistory.Any())
            {
                var history = currenthistory.First();
                // Only a change of Value (the title) creates a new history version. For example,
                // renaming measure 7 from "Sales" to "Revenue" ends the "Sales" row and starts a
                // "Revenue" row.
                if (!history.Value.Equals(designerItem.Value))
                {
                    ExpireRow(history);
                    InsertRow(designerItem, databaseID, firstRun);
                }
            }
            else
            {
                InsertRow(designerItem, databaseID, firstRun);
            }
        }

        // This check uses only TypeID and Type, not ParentTypeID, so it asks whether an item of
        // that type and ID exists anywhere in the project.
        foreach (var currentHistory in currentDatabaseHistories)
        {
            if (!designerItems.Where(x => x.ID == currentHistory.TypeID && x.Type == currentHistory.Type).Any()) ExpireRow(currentHistory);
        }

        MasterEntities.SaveChanges();
    }

    private static void ExpireRow(DatabaseHistory databaseHistory)
    {
        databaseHistory.EndDate = System.DateTime.UtcNow;
        databaseHistory.IsCurrent = false;
    }

    /// <summary>
    /// Rows are staged only; the calling method persists them with its single SaveChanges.
    /// </summary>
    private void InsertRow(HistoryItemModel item, int databaseID, bool firstRun)
    {
        MasterEntities.DatabaseHistories.Add(new DatabaseHistory
        {
            IsCurrent = true,
            StartDate = firstRun ? new System.DateTime(2001, 1, 1) : System.DateTime.UtcNow,
            TypeID = item.ID,
            Value = item.Value,
            Type = item.Type,
            ParentTypeID = item.ParentID,
            DatabaseID = databaseID
        });
    }
}
