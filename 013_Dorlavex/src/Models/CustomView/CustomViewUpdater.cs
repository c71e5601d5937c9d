/*
 * Refreshes a stored custom view against its database's history. The view's XML is deserialized,
 * each column is updated from history, and the XML is rewritten only when its string form changed.
 * A dimension name that is no longer current is then replaced by the current one before saving.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Dorlavex.Master.Entities;
using Dorlavex.Models.Master;
using MasterContext = Dorlavex.Master.MasterContext;

namespace Dorlavex.Models.CustomView
{
    public class CustomViewUpdater
    {
        private readonly MasterContext masterContext;
        private Master.DorlavexMaster master;
        public CustomViewUpdater(MasterContext masterContext, DorlavexMaster master)
        {
            this.master = master;
            this.masterContext = masterContext;
        }
        public void UpdateWithLatestHistory(int customViewID)
        {
            var customView = master.CustomViews.FirstOrDefault(x => x.ID == customViewID);
            // An unknown view ID is ignored silently, with nothing saved.
            if (customView == null) return;
            int databaseID = customView.DatabaseID;
            // Ordered newest StartDate first, so First() below picks the most recent matching
            // record.
            var history = master.DatabaseHistories
                                .Where(x => x.DatabaseID == databaseID)
                                .OrderByDescending(x => x.StartDate);
            Master.CustomView.XmlModel xml = null;
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(customView.Xml)))
            {
                var xmlSerializer = new XmlSerializer(typeof(Master.CustomView.XmlModel));
                xml = (Master.CustomView.XmlModel)xmlSerializer.Deserialize(memoryStream);
            }

            foreach (var column in xml.Columns)
            {
                masterContext.Query.UpdateFromDatabaseHistory(column, databaseID);
            }

            if (customView.Xml != xml.ToString())
            {
                customView.Xml = xml.ToString();
                customView.ModifiedOn = DateTime.UtcNow;
            }

            // These are history records whose value equals the view's dimension name. If none of
            // them is current, the name is treated as outdated and is resolved through the TypeID
            // of the newest one.
            var dimensionHistory = history.Where(x => (x.Type == "Dimension") && x.Value == customView.Dimension);

            if (dimensionHistory.Any())
            {
                if (!dimensionHistory.Any(x => x.IsCurrent == true))
                {
                    var dimensionID = dimensionHistory.First().TypeID;
                    var currentHistory = history.Where(x => (x.Type == "Dimension") && x.TypeID == dimensionID && x.IsCurrent == true);
                    // When there is no current record for that TypeID, the method returns without
                    // calling SaveChanges.
                    if (!currentHistory.Any())
                    {
                        return;
                    }
                    var value = currentHistory.First().Value;
                    customView.Dimension = value;
                }
            }

            master.SaveChanges();
        }
    }
}
