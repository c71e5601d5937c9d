/*
 * Maps rows of the CategoryType table that have no TextStyle into DimensionProperty records, each
 * pairing the owning BranchID with a Property. DimensionMetadataLoader attaches each of these to
 * the dimension whose ID equals that BranchID.
 */
using System.Collections.Generic;
using System.Data;
using CSharpFunctionalExtensions;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader
{
    internal class DimensionPropertyMetadataLoader : MetadataLoader<DimensionProperty>
    {
        protected override string TableName => "CategoryType";
        protected override string ColumnNames
        {
            get
            {
                // GlobalID is dropped from the list when the table has no such column, and
                // ParseGlobalID then returns null.
                IEnumerable<string> columns = new List<Maybe<string>>
                {
                    "BranchID",
                    "ID",
                    GlobalIDColumnName,
                    "Name",
                    "Format",
                    "FormatStr",
                    "ExternalLink",
                    "HideCode"
                }.Choose();

                return string.Join(", ", columns);
            }
        }
        protected override string WhereClause => "WHERE TextStyle IS NULL";

        public DimensionPropertyMetadataLoader(IWrappedSqlConnection databaseConnection) : base(databaseConnection) { }
        
        protected override DimensionProperty MapRowToModel(DataRow dataRow)
        {
            // Title replaces each "->" with a space, so "Region->Country" becomes "Region
            // Country". A null FormatStr becomes an empty string because DBNull prints as empty,
            // while the other columns are cast directly.
            return new DimensionProperty
            {
                DimensionID = (int)dataRow["BranchID"],
                Property = new Property
                {
                    ID = (int)dataRow["ID"],
                    GlobalID = ParseGlobalID(dataRow),
                    Name = (string)dataRow["Name"],
                    Type = Property.TypeFromFormat((int)dataRow["Format"]),
                    Links = Links.FromXml((string)dataRow["ExternalLink"]),
                    IsHidden = (bool)dataRow["HideCode"],
                    Title = dataRow["Name"].ToString().Replace("->", " "),
                    Format = dataRow["FormatStr"].ToString()
                }
            };
        }
    }
}
