/*
 * Holds a dashboard as carried in a solution and writes it onto a master dashboard entity. The
 * entity-less Apply creates a fresh entity, runs the main Apply on it, and only then adds it to
 * the Dashboards set. The main Apply replaces all lines and widgets, picks a name that does not
 * clash, copies the text fields, stamps the current user and timestamp, and reconciles folder
 * membership. Widgets are mapped per line by a WidgetMapper fed with the mapping, a LookupDatabase
 * callback and the defined-period ID table, and the written entity is kept in
 * ResultantDashboardEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions.Entities;
using Dorlavex.Master.Models.Solutions.Installation;
using Dorlavex.QueryModels;
using Shared.Extensions;

namespace Dorlavex.Master.Models.Solutions
{
    /// <summary>
    /// Represents a Dorlavex Dashboard, a managed item linking to one specific Dorlavex.Master.Entities.Dashboard
    /// </summary>
    public class Dashboard : ManagedItem
    {
        public Dashboard()
        {
            this.Folders = new List<string>();
            this.Lines = new List<Line>();
        }

        public string Description { get; set; }
        public List<string> Folders { get; set; }
        public int ID { get; set; }
        public List<Line> Lines { get; set; }
        public string Name { get; set; }
        public string Xml { get; set; }
        /// <summary>
        /// Set at the end of Apply to the entity just written, so it stays null until Apply has
        /// run, and it is kept out of JSON.
        /// </summary>
        [JsonIgnore]
        internal Entities.Dashboard ResultantDashboardEntity { get; private set; }

        /// <summary>
        /// Existing lines and widgets are removed outright rather than merged, so the entity ends
        /// up with exactly the lines of this model, positioned 0, 1, 2 in list order. Folders work
        /// the other way: memberships not named in Folders are dropped, folders left empty are
        /// deleted, and each named folder is found or created and added once, so a duplicate name
        /// in Folders does not add a folder twice.
        /// </summary>
        internal void Apply(Entities.Dashboard dashboardEntity, MasterContext masterContext, DateTime asOfTimestamp, Mapping mapping, Dictionary<int, int> originalToActualDefinedPeriodIDs)
        {
            // Wipe all lines and widgets
            foreach (var line in dashboardEntity.Lines.ToList())
            {
                // Each old line's widgets are queued for removal together with the lines
                // themselves.
                masterContext.MasterEntities.Widgets.RemoveRange(line.Widgets);
            }

            masterContext.MasterEntities.Lines.RemoveRange(dashboardEntity.Lines);

            // Copy basic properties
            dashboardEntity.Name = GetNewName(masterContext, dashboardEntity.Name);
            dashboardEntity.Description = this.Description;
            dashboardEntity.Xml = this.Xml;

            foreach (var line in this.Lines)
            {
                // Copy Line
                var entityLine = new Entities.Line();
                // The model line itself is changed from Grid to Flex, so the caller's model also
                // carries Flex afterwards.
                if (line.Display == "Grid")
                {
                    // Before 18.2, grid was defined as a Display rule (in line) vs Flex was a Format (on widgets)
                    line.Display = "Flex";
                }

                entityLine.CopyProperties(line);

                // IndexOf gives the line's zero-based place in this.Lines, so the third line gets
                // Position 2.
                entityLine.Position = this.Lines.IndexOf(line);

                // Create a mapper for this particular line,
                // because we need per-line to know the original period ids
                // This includes the legacy period IDs that were ID before we added the typeCode part
                var widgetMapper = new WidgetMapper(mapping, (databaseMapping, databaseName) => LookupDatabase(masterContext, databaseMapping, databaseName), line, originalToActualDefinedPeriodIDs);

                // Map Widgets
                foreach (var widget in line.Widgets)
                {
                    // Widgets keep the order of line.Widgets.
                    entityLine.Widgets.Add(widgetMapper.Map(widget));
                }

                dashboardEntity.Lines.Add(entityLine);
            }

            // ModifiedBy and Owner both become the current user, so applying a dashboard also
            // makes whoever runs it the owner.
            dashboardEntity.ModifiedBy = masterContext.UserEntity;
            dashboardEntity.ModifiedOn = asOfTimestamp;
            dashboardEntity.Owner = masterContext.UserEntity;

            // The ToList snapshot is needed because the loop removes from dashboardEntity.Folders
            // while iterating.
            foreach (var folder in dashboardEntity.Folders.ToList())
            {
                if (!this.Folders.Contains(folder.Name))
                {
                    // Remove this dashboard from folder
                    dashboardEntity.Folders.Remove(folder);
                    // Both sides of the relationship are updated so that IsEmpty judges the folder
                    // without this dashboard.
                    folder.Dashboards.Remove(dashboardEntity);

                    // Remove folder if it becomes empty
                    if (folder.IsEmpty())
                    {
                        masterContext.MasterEntities.Folders.Remove(folder);
                    }
                }
            }

            foreach (var folderName in this.Folders)
            {
                // LookupOrCreateFolder searches tracked folders first, then the database, and
                // otherwise adds a new folder plus a UserFolder for the current user.
                var folder = LookupOrCreateFolder(masterContext, folderName);

                if (!dashboardEntity.Folders.Contains(folder))
                {
                    dashboardEntity.Folders.Add(folder);
                }
            }

            this.ResultantDashboardEntity = dashboardEntity;
        }

        /// <summary>
        /// Apply runs before the entity is added, so the name search in GetNewName cannot find the
        /// new entity; its current name is null, so no existing dashboard is left out of that
        /// search.
        /// </summary>
        internal void Apply(MasterContext masterContext, DateTime asOfTimestamp, Mapping mapping, Dictionary<int, int> originalToActualDefinedPeriodIDs)
        {
            var dashboardEntity = new Entities.Dashboard();
            this.Apply(dashboardEntity, masterContext, asOfTimestamp, mapping, originalToActualDefinedPeriodIDs);

            // Prepare new Dashboard to be saved
            masterContext.MasterEntities.Dashboards.Add(dashboardEntity);
        }

        /// <summary>
        /// Keeps the entity's name when it already equals Name; otherwise it tries Name, then Name
        /// (1), Name (2) and so on until no dashboard, tracked or stored and owned by nobody or the
        /// current user, has it. Dashboards still named currentName are ignored, so the entity
        /// being renamed does not block itself. Example: Name Sales with Sales and Sales (1) taken
        /// gives Sales (2); IncrementName trims Name so each candidate is at most 50 characters,
        /// such as 46 characters plus ' (1)'.
        /// </summary>
        private string GetNewName(MasterContext masterContext, string currentName = null)
        {
            if (this.Name == currentName)
            {
                return currentName;
            }

            var count = 0;
            var newName = this.Name;

            while (masterContext.MasterEntities.Dashboards.Local.Any(d => (currentName != null && currentName != d.Name || (currentName == null)) && d.Name == newName && (d.Owner == null || d.Owner.ID == masterContext.User.ID)) || masterContext.MasterEntities.Dashboards.Any(d => (currentName != null && currentName != d.Name || currentName == null) && d.Name == newName && (d.Owner == null || d.Owner.ID == masterContext.User.ID)))
            {
                count++;
                newName = IncrementName(this.Name, count, 50);
            }

            return newName;
        }

        #region Nested

        public class Line
        {
            public Line()
            {
                this.Widgets = new List<Widget>();
            }

            public string Description { get; set; }
            public string Display { get; set; }
            public string Name { get; set; }
            public List<Widget> Widgets { get; set; }
        }

        public class Widget
        {
            public virtual string Database { get; set; }
            public string Description { get; set; }
            public string FilterOrder { get; set; }
            public int? GridHeight { get; set; }
            public int? GridWidth { get; set; }
            public int? GridXPosition { get; set; }
            public int? GridYPosition { get; set; }
            public int Height { get; set; }
            public bool IsFilterable { get; set; }
            public bool IsMinimised { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// JSON carries this string form while QueryXmlObject is ignored. Setting null or empty
            /// clears the parsed object, any other text is parsed by QueryXml.FromXml, and reading
            /// returns the parsed object's ToString or null.
            /// </summary>
            public string QueryXml
            {
                get
                {
                    return this.QueryXmlObject?.ToString();
                }

                set
                {
                    this.QueryXmlObject = String.IsNullOrEmpty(value) ? null : Dorlavex.QueryModels.QueryXml.FromXml(value);
                }
            }

            [JsonIgnore]
            public virtual QueryXml QueryXmlObject { get; set; }

            public string Type { get; set; }
            public int Width { get; set; }
            public string Xml { get; set; }
        }

        #endregion
    }
}
