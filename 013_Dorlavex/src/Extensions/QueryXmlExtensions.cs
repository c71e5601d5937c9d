/*
 * Resolves which defined period a saved query refers to and derives dates and display text from
 * it. The two GetDefinedPeriod overloads use the same priority: first a period rebuilt from the
 * query's own spans, then an explicit period ID, then a period name, then the user's default for
 * the database. The overload on Master models also honors UseDefaultPeriod ahead of the others and
 * loads through IDefinedPeriodContext and MasterContext. Start and End use the first overload and
 * read the current bounds relative to offsetFromDate, while PeriodText uses the second and picks
 * its text by view mode.
 */
using System;
using System.Linq;
using Shared.Helpers;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.Query.Extensions;
using Dorlavex.QueryModels;
using IDefinedPeriod = Dorlavex.Query.IDefinedPeriod;
using IDefinedPeriodExtensions = Dorlavex.Query.Extensions.IDefinedPeriodExtensions;

namespace Dorlavex.Extensions
{
    public static class QueryXmlExtensions
    {
        /// <summary>
        /// View modes that show both a base and a variance period. PeriodText uses the full text
        /// for these modes and current-period text for any other mode.
        /// </summary>
        private static readonly string[] MODES_WITH_VARIANCE = { "CompanyPeriod", "CompanyStream", "FinanceBalanceSheet", "FinanceCashFlow", "FinancePAndL", "Stream", "Variance" };

        public static DateTime End(this QueryXml queryXml, User user, Models.Master.Database database, DatabaseMetadata databaseMetadata, DateTime offsetFromDate)
        {
            return queryXml
                .GetDefinedPeriod(user, database, databaseMetadata)
                .GetCurrentEndAsMetadataMoment(databaseMetadata, offsetFromDate)
                .End;
        }
        public static DefinedPeriod GetDefinedPeriod(this QueryXml queryXml, User user, Models.Master.Database database, DatabaseMetadata databaseMetadata)
        {
            DefinedPeriod definedPeriod = null;
            // A saved period is rebuilt from the query's base and variance spans rather than
            // loaded, and is tied only to the database ID.
            if (queryXml.View.UseSavedPeriod)
            {
                definedPeriod = new DefinedPeriod { DatabaseID = database.ID };
                definedPeriod.SetFromQueryXmlSpans(queryXml.View.BasePeriod, queryXml.View.VariancePeriod, databaseMetadata);
            }
            else if (queryXml.View.DefinedPeriodID != 0)
            {
                // Single throws when no period, or more than one, has this ID.
                definedPeriod = database.DefinedPeriods.Single(p => p.ID == queryXml.View.DefinedPeriodID);
            }
            else if (!String.IsNullOrEmpty(queryXml.View.DefinedPeriod))
            {
                // First throws when no period has this name; if several share the name, the first
                // one is taken.
                definedPeriod = database.DefinedPeriods.First(p => p.Name == queryXml.View.DefinedPeriod);
            }
            else
            {
                // Single throws unless the user has exactly one link to this database.
                definedPeriod = user.UserDatabases.Single(udb => udb.DatabaseID == database.ID).DefaultPeriod;
            }
            return definedPeriod;
        }

        public static IDefinedPeriod GetDefinedPeriod(this QueryXml queryXml, MasterContext masterContext, Master.Models.User user, Master.Models.Database database, DatabaseMetadata databaseMetadata, IDefinedPeriodContext definedPeriodContext)
        {
            Master.Models.DefinedPeriod definedPeriod = null;
            // UseDefaultPeriod is checked before UseSavedPeriod, so when both are set the default
            // period wins.
            if (queryXml.View.UseDefaultPeriod)
            {
                // The null-conditional means a missing user–database link gives a null ID, and the
                // method then returns null instead of throwing.
                var periodId = masterContext.UserDatabase.FindByDatabaseIDAndUserID(DatabaseId.From(database.ID), UserId.From(user.ID))?.DefaultPeriodID;
                if (periodId.HasValue)
                {
                    definedPeriod = definedPeriodContext.GetByID(periodId.Value);
                }
            }
            else if (queryXml.View.UseSavedPeriod)
            {
                definedPeriod = new Master.Models.DefinedPeriod { DatabaseID = database.ID };
                definedPeriod.SetFromQueryXmlSpans(queryXml.View.BasePeriod, queryXml.View.VariancePeriod, databaseMetadata);
            }
            else if (queryXml.View.DefinedPeriodID != 0)
            {
                definedPeriod = definedPeriodContext.GetByID(queryXml.View.DefinedPeriodID);
            }
            else if (!String.IsNullOrEmpty(queryXml.View.DefinedPeriod))
            {
                definedPeriod = definedPeriodContext.FindByDatabaseIDAndName(database.ID, queryXml.View.DefinedPeriod);
            }
            else
            {
                // Same fallback as the UseDefaultPeriod branch.
                var periodId = masterContext.UserDatabase.FindByDatabaseIDAndUserID(DatabaseId.From(database.ID), UserId.From(user.ID))?.DefaultPeriodID;
                if (periodId.HasValue)
                {
                    definedPeriod = definedPeriodContext.GetByID(periodId.Value);
                }
            }
            return definedPeriod;
        }

        public static string PeriodText(this QueryXml queryXml, MasterContext masterContext, Master.Models.User user, Master.Models.Database database, DatabaseMetadata databaseMetadata, DateTime offsetFromDate, IDefinedPeriodContext definedPeriodContext)
        {
            var definedPeriod = queryXml.GetDefinedPeriod(masterContext, user, database, databaseMetadata, definedPeriodContext);
            // Contains compares exact, case-sensitive mode names, so "Variance" matches while
            // "variance" or a null mode falls through to CurrentPeriodText.
            return MODES_WITH_VARIANCE.Contains(queryXml.View.Mode)
                ? IDefinedPeriodExtensions.PeriodText(definedPeriod, databaseMetadata, offsetFromDate)
                : IDefinedPeriodExtensions.CurrentPeriodText(definedPeriod, databaseMetadata, offsetFromDate, false);
        }

        public static DateTime Start(this QueryXml queryXml, User user, Models.Master.Database database, DatabaseMetadata databaseMetadata, DateTime offsetFromDate)
        {
            return queryXml
                .GetDefinedPeriod(user, database, databaseMetadata)
                .GetCurrentStartAsMetadataMoment(databaseMetadata, offsetFromDate)
                .Start;
        }
    }
}
