/*
 * Builds new Project designs on top of CreateBlankDesign, which supplies the standard period types
 * and four option synonyms. A new design gets one stream and the default rolling history. A
 * finance design gets locked Profit and Loss and Balance Sheet streams, plus an Account dimension
 * with Name and IsCash properties that has Category and Classification as children.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Models.Master;
using Dorlavex.Master.Models.Project;
using Project = Dorlavex.Master.Models.Project.Project;

namespace Dorlavex.Models
{
    public class DesignFactory
    {
        public Project CreateFinanceDesign(Master.Database database)
        {
            // Property and dimension IDs start at the current Unix time and count up: time T gives
            // Name T, IsCash T+1, Account T+2, Category T+3 and Classification T+4. Stream IDs are
            // fixed at 1 and 2.
            var id = Shared.Utilities.GetUnixTime();
            var profitAndLoss = new Stream() { Name = "Profit and Loss", Title = "Profit and Loss", ID = 1, Position = 0, IsLocked = true };
            var balanceSheet = new Stream() { Name = "Balance Sheet", Title = "Balance Sheet", ID = 2, Position = 1, IsBalance = true, IsLocked = true };
            var streams = new StreamsList { profitAndLoss, balanceSheet };

            var name = new Property() { ID = id++, BuildID = 1, Name = "Name", Title = "Name", PropType = Dorlavex.Database.Metadata.Property.DataType.String, Position = 0, IsLocked = true };
            var isCash = new Property() { ID = id++, BuildID = 2, Name = "IsCash", Title = "IsCash", PropType = Dorlavex.Database.Metadata.Property.DataType.Bool, Position = 1, IsLocked = true };

            var accountID = id++;
            var account = new Dimension() { Name = "Account", Title = "Account", IncludeAsPropertyType = Dimension.IncludeAsProperty.FirstProperty, BuildID = 1, ID = accountID, Position = 0, IsLocked = true, Properties = new List<Property> { name, isCash } };
            // ParentID points Category and Classification at the Account dimension, which is why
            // its ID is kept in accountID.
            var category = new Dimension() { Name = "Category", Title = "Category", IncludeAsPropertyType = Dimension.IncludeAsProperty.FirstProperty, BuildID = 2, ID = id++, Position = 1, ParentID = accountID, IsLocked = true };
            var classification = new Dimension() { Name = "Classification", Title = "Classification", IncludeAsPropertyType = Dimension.IncludeAsProperty.FirstProperty, BuildID = 3, ID = id++, Position = 2, ParentID = accountID, IsLocked = true };

            var dimensions = new List<Dimension>() { account, category, classification };

            var project = CreateBlankDesign();

            project.Streams = streams;
            project.Dimensions = dimensions;

            return project;
        }

        public Project CreateNewDesign(Master.Database database)
        {
            var project = CreateBlankDesign();
            project.Streams = new StreamsList { new Stream { Name = "New Stream 1", Title = "New Stream 1", ID = 1 } };
            SetDefaultRollingHistory(project);
            return project;
        }

        private static void SetDefaultRollingHistory(Project project)
        {
            project.RollingHistoryConfiguration.Duration = Dorlavex.Constants.RollingHistory.DEFAULT_DURATION;
            project.RollingHistoryConfiguration.Type = RollingHistoryTypes.Month;
        }

        private Project CreateBlankDesign()
        {
            // Options = { ... } is a collection initializer, so the four pairs are added to the
            // Options object the Project already holds rather than replacing it.
            var project = new Project() { Periods = Project.GetStandardPeriodTypes(), Options = { { "CodeSynonym", "Code" }, { "SalesSynonym", "Activity" }, { "NoSalesSynonym", "No Activity" }, { "OpportunitiesSynonym", "All" } } };
            return project;
        }
    }
}
