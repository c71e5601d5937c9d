/*
 * Builds the ordered list of labelled points that describe a query export. It adds the export
 * time, last verification time, user, database, mode, measures, dimension, filter, format, stream
 * and period, then matrix, locked selection, selection and variance stream entries when those are
 * present. One constructor works out the timezone, database, period text and last verified string
 * from a MasterContext; the other takes the values as given. Generate reads the clock in the
 * user's timezone on each call. Selection texts go through ProcessSelectionText, which subclasses
 * may override.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Exports.Information;
using Dorlavex.Extensions;
using Dorlavex.Master;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Models.Utilities;
using Dorlavex.QueryModels;
using Shared.Extensions;
using static Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.QueryExporters
{
    public class QueryInformationGenerator : IQueryInformationGenerator
    {
        /// <summary>
        /// Protected so that derived generators can read the query.
        /// </summary>
        protected readonly QueryXml queryXml;
        private readonly Dorlavex.Master.Models.Database database;
        private readonly DatabaseMetadata databaseMetadata;
        private readonly string periodText;
        /// <summary>
        /// Only the MasterContext constructor sets this; after the other constructor it stays null
        /// and DATA_LAST_VERIFIED carries a null value.
        /// </summary>
        private readonly string lastVerifiedLocalString;
        private readonly Dorlavex.Master.Models.User user;
        
        public QueryInformationGenerator(QueryXml queryXml, DatabaseMetadata databaseMetadata, int databaseId, MasterContext masterContext)
        {
            // The user's IANA zone, or the default when none is set, is used both for the period
            // text and for the last verified string.
            var tz = TimeZoneInfoFromIanaZoneID(masterContext.User.TimezoneOrDefault);
            var now = tz.DateTimeNowWithTimezone();
            var database = masterContext.DatabaseRepository.GetByID(databaseId);
            // The database's own LastVerified time, taken as UTC, wins; otherwise the metadata
            // build time is used, and .Value throws InvalidOperationException when that is missing
            // too.
            var lastVerified = (database.LastVerified?.UtcDateTime) ?? databaseMetadata.LastBuilt.Value;
            this.queryXml = queryXml;
            this.databaseMetadata = databaseMetadata;
            this.database = database;
            this.periodText = queryXml.PeriodText(masterContext, masterContext.User, database, databaseMetadata, now, masterContext.DefinedPeriods);
            this.user = masterContext.User;
            // The stored instant is shown in the user's zone.
            this.lastVerifiedLocalString = lastVerified.ToDorlavexDateTimeString(tz);
        }
        public QueryInformationGenerator(QueryXml queryXml, DatabaseMetadata databaseMetadata, Dorlavex.Master.Models.Database database, Dorlavex.Master.Models.User user, string periodText)
        {
            this.queryXml = queryXml;
            this.databaseMetadata = databaseMetadata;
            this.database = database;
            this.periodText = periodText;
            this.user = user;
        }

        public List<QueryInformationPoint> Generate()
        {
            var queryInformation = new List<QueryInformationPoint>();
            // Taken on every call, so two calls on one instance report different export times.
            var now = TimeZoneInfoFromIanaZoneID(this.user.TimezoneOrDefault).DateTimeNowWithTimezone();
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "DATE_EXPORTED",
                Title = Language.DateExported,
                Values = new List<string>
                {
                    now.ToDorlavexDateTimeString()
                },
                NumberFormat = "yyyy-MM-dd hh:mm"
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "DATA_LAST_VERIFIED",
                Title = Language.LastVerified,
                Values = new List<string>
                {
                    lastVerifiedLocalString
                },
                NumberFormat = "yyyy-MM-dd hh:mm"
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "USER",
                Title = Language.User,
                Values = new List<string>
                {
                    user.Username
                }
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "DATABASE",
                Title = Language.Database,
                Values = new List<string>
                {
                    database.Title
                }
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "MODE",
                Title = Language.Mode,
                Values = new List<string>
                {
                    Language.GetValueOrDefault(this.queryXml.View.Mode.Replace("Company", "").Replace("Finance", ""))
                }
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "MEASURE",
                Title = queryXml.View.Measures.Count > 1 ? Language.Measures : Language.Measure,
                Values = queryXml.View.Measures.Select(m => m.Name)
            });
            
            // Company and finance queries get no DIMENSION point.
            if (!queryXml.IsCompany() && !queryXml.IsFinance())
            {
                queryInformation.Add(new QueryInformationPoint
                {
                    ID = "DIMENSION",
                    Title = Language.Dimension,
                    Values = new List<string>
                    {
                        queryXml.View.Dimension
                    }
                });
            }
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "FILTER",
                Title = Language.Filter,
                Values = new List<string>
                {
                    databaseMetadata.Synonyms.ValueOrDefault(queryXml.View.Filter) ?? Language.GetValueOrDefault(queryXml.View.Filter)
                }
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "FORMAT",
                Title = Language.Format,
                Values = new List<string>
                {
                    Language.GetValueOrDefault(this.queryXml.View.Format)
                }
            });
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "STREAM",
                Title = Language.Stream,
                Values = new List<string>
                {
                    this.queryXml.View.Stream
                }
            });
            // The period text is evaluated and translated before being shown.
            var translatedPeriodText = ValueTranslator.EvaluateAndTranslate(this.periodText);
            queryInformation.Add(new QueryInformationPoint
            {
                ID = "PERIOD",
                Title = Language.Period,
                Values = new List<string>
                {
                    translatedPeriodText
                }
            });
            if (this.queryXml.Matrix != null)
            {
                queryInformation.Add(new QueryInformationPoint
                {
                    ID = "MATRIX_SELECTIONS",
                    Title = Language.Matrix,
                    Values = this.ProcessSelectionText(queryXml.Matrix.MatrixText())
                });
            }

            // The null check comes first, so a missing collection and an empty one both leave out
            // the point.
            if (this.queryXml.LockSelections != null && this.queryXml.LockSelections.Count != 0)
            {
                queryInformation.Add(new QueryInformationPoint
                {
                    ID = "LOCKED_SELECTIONS",
                    Title = Language.LockedSelections,
                    Values = this.ProcessSelectionText(this.queryXml.LockSelections.SelectionText())
                });
            }
            if (this.queryXml.Selections != null && this.queryXml.Selections.Count != 0)
            {
                queryInformation.Add(new QueryInformationPoint
                {
                    ID = "SELECTIONS",
                    Title = Language.Selections,
                    Values = this.ProcessSelectionText(this.queryXml.Selections.SelectionText())
                });
            }
            var varianceStreams = this.queryXml.View.VarianceStreams;
            // VarianceStreams has to be non-null, since Any is called on it directly.
            if (varianceStreams.Any())
            {
                var streamNames = varianceStreams.Select(stream => stream.Name);

                queryInformation.Add(new QueryInformationPoint
                {
                    ID = "VARIANCE_STREAM",
                    Title = Language.VarianceStream,
                    Values = streamNames
                });
            }

            return queryInformation;
        }

        protected virtual IEnumerable<string> ProcessSelectionText(string selectionText)
        {
            // Tabs become four spaces and the text is split on "\n" with empty lines dropped, so
            // "Region\n\tNorth\n\n" gives "Region" and "    North"; with "\r\n" endings the "\r"
            // stays on each line.
            return selectionText.Replace("\t", "    ").Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
