/*
 * Loads properties from the QuantaCategoryHeader table. Its ExternalLink column is optional, like
 * GlobalID: it is probed once, cached, and left out of the select list when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CSharpFunctionalExtensions;
using Shared.Logging;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader
{
    internal class PropertyMetadataLoader : MetadataLoader<Property>
    {
        private bool? _externalLinksExist;

        public PropertyMetadataLoader(IWrappedSqlConnection databaseConnection) : base(databaseConnection) { }

        protected override string TableName => "QuantaCategoryHeader";
        protected override string ColumnNames
        {
            get
            {
                IEnumerable<string> columns = new List<Maybe<string>>
                {
                    "ID",
                    GlobalIDColumnName,
                    "Name",
                    "Format",
                    "FormatStr",
                    ExternalLinkColumnName
                }.Choose();

                return string.Join(", ", columns);
            }
        }

        protected bool ExternalLinksExist
        {
            get
            {
                // A failed column probe counts as absent and is cached as false, so it is not
                // retried.
                if (!_externalLinksExist.HasValue)
                {
                    try
                    {
                        _externalLinksExist = DatabaseConnection.ColumnExists(TableName, "ExternalLink");
                    }
                    catch (SqlExecutionException)
                    {
                        _externalLinksExist = false;
                    }
                }

                return _externalLinksExist.Value;
            }
        }

        /// <summary>
        /// None here makes Choose drop the column from ColumnNames.
        /// </summary>
        protected Maybe<string> ExternalLinkColumnName => ExternalLinksExist ? (Maybe<string>)"ExternalLink" : Maybe<string>.None;

        /// <summary>
        /// Links stay null when the column is absent or the value is DBNull, so no row is read for
        /// a column the query did not select. A null FormatStr becomes an empty string, and Title
        /// starts as a copy of Name.
        /// </summary>
        protected override Property MapRowToModel(DataRow dataRow)
        {
            return new Property
            {
                ID = (int)dataRow["ID"],
                GlobalID = ParseGlobalID(dataRow),
                Name = (string)dataRow["Name"],
                Title = (string)dataRow["Name"],
                Type = Property.TypeFromFormat((int)dataRow["Format"]),
                Links = ExternalLinksExist && dataRow["ExternalLink"] != DBNull.Value ? Links.FromXml((string)dataRow["ExternalLink"]) : null,
                Format = dataRow["FormatStr"] == DBNull.Value ? string.Empty : (string)dataRow["FormatStr"]
            };
        }
    }
}
