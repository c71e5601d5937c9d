using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Master.QueryUpdating
{
    /// <summary>
    /// Repairs a saved query in place against the current database metadata, dropping dimensions,
    /// fields and defined periods that no longer exist and restoring default finance levels.
    /// </summary>
    public class QueryRepairerUpdater : IQueryUpdater
    {
        public QueryRepairerUpdater(DatabaseMetadata databaseMetadata,
        ICustomViewContext customViews,
        IDefinedPeriodContext definedPeriods)
        {
            DatabaseMetadata = databaseMetadata;
            CustomViewContext = customViews;
            DefinedPeriods = definedPeriods;
        }

        private ICustomViewContext CustomViewContext { get; }

        private DatabaseMetadata DatabaseMetadata { get; }
        private IDefinedPeriodContext DefinedPeriods { get; }

        /// <summary>
        /// The changed flag from Repair is discarded; callers detect changes by comparing the
        /// serialised query before and after.
        /// </summary>
        public void UpdateQuery(QueryXml query, int databaseID)
        {
            Repair(query, databaseID);
        }

        /// <summary>
        /// Ensures the dimension has a property list containing a Code property, creating the list
        /// if absent. Assumes PropertyLists is not null.
        /// </summary>
        private static void CheckQueryContainsProperties(QueryXml query, string dimension)
        {
            var propertyListX = query.View.PropertyLists.FirstOrDefault(x => x.Dimension == dimension);

            var Codeproperty = new QueryXml.Property() { Code = true };
            if (propertyListX == null)
            {
                query.View.PropertyLists.Add(new QueryXml.PropertyList
                {
                    Dimension = dimension,
                    Properties = new List<QueryXml.Property> { Codeproperty }
                });
            }
            else
            {
                if (!propertyListX.Properties.Any(x => x.Code))
                {
                    propertyListX.Properties.Add(Codeproperty);
                }
            }
        }

        private bool Repair(QueryXml query, int databaseID)
        {
            var queryChanged = false;
            //If the database isn't available we can't examine it so don't start altering things.
            if (!DatabaseMetadata.IsAvailable)
            {
                return queryChanged;
            }
            //List to hold dimension marked for deletion.
            var dimensionsToRemove = new List<string>();

            // check all dimensions in the query
            if (query.View.PropertyLists != null)
                foreach (var propertyList in query.View.PropertyLists)
                {
                    // is dimension still exist in the latest version of Dorlavex database?
                    if (!DatabaseMetadata.Dimensions.Any(d => d.Name == propertyList.Dimension))
                    {
                        dimensionsToRemove.Add(propertyList.Dimension);
                        continue;
                    }

                    // check all properties in the dimension
                    var dimensionProps = DatabaseMetadata.Dimensions.Single(d => d.Name == propertyList.Dimension).Properties;
                    var dimensionCalculations = CustomViewContext.GetAllByDatabaseAndDimension(databaseID, propertyList.Dimension);

                    var propertiesToRemove = new List<string>();
                    foreach (var propertyItem in propertyList.Properties)
                    {
                        // Code properties are never removed, since they are not looked up by name.
                        if (!propertyItem.Code)
                        {
                            // if this property is not from dimension properties, try finding it in dimension calculations
                            if (!dimensionProps.Any(p => p.Name.Replace("->", " ") == propertyItem.Name) && !dimensionCalculations.Any(p => p.Name == propertyItem.Name))
                            {
                                // if it is neither, add it to propertiesToRemove list
                                propertiesToRemove.Add(propertyItem.Name);
                            }
                        }
                    }

                    foreach (var property in propertiesToRemove)
                    {
                        // Single throws if two properties share a removed name.
                        propertyList.Properties.Remove(propertyList.Properties.Single(p => p.Name == property));
                        queryChanged = true;
                    }
                }

            //Delete the marked dimensions.
            foreach (var dimension in dimensionsToRemove)
            {
                query.View.PropertyLists.Remove(query.View.PropertyLists.Single(l => l.Dimension == dimension));
                queryChanged = true;
            }


            //Delete things from Transaction fields that are no longer available.
            var transProps = new List<QueryXml.Property>();
            if (query.View.TransactionProperties != null)
                foreach (var propertyItem in query.View.TransactionProperties)
                {
                    //If the property is a transaction property it has no dimension and is not Date then just check vs. the transaction properties.
                    if (propertyItem.Dimension == null && propertyItem.Name != "Date" && !DatabaseMetadata.TransactionProperties.Any(p => p.Name == propertyItem.Name) ||
                        //If the property is a dimension property then it must only be in the transaction properties if the dimension exists..
                        (propertyItem.Dimension != null && (!DatabaseMetadata.Dimensions.Any(d => d.Name == propertyItem.Dimension) ||
                        //.. and if it coresponds with a real dimension property.
                        !DatabaseMetadata.Dimensions.Single(d => d.Name == propertyItem.Dimension).Properties.Any(d => d.Name.Replace("->", " ") == propertyItem.Name))))
                    {
                        transProps.Add(propertyItem);
                    }
                }

            foreach (var property in transProps)
            {
                query.View.TransactionProperties.Remove(property);
                queryChanged = true;
            }

            // Mode is assumed non-null; a null Mode throws.
            if (query.View.Mode.Contains("Matrix"))
            {
                //Remove any "3D" criteria from the Matrix criteria.
                if (query.Matrix.CriteriaList.Any(c => c.Entities.Count == 2))
                {
                    var matrixCriteria = new SelectionsList();
                    foreach (var criteria in query.Matrix.CriteriaList)
                    {
                        matrixCriteria.Add(criteria.Entities.Count == 2 ? new QueryXml.Criteria(criteria.Dimension, criteria.Entities.First().Link) : criteria);
                    }
                    query.Matrix.CriteriaList = matrixCriteria;
                    queryChanged = true;
                }
            }

            // A missing defined period falls back to the default period, and the ID is cleared so
            // later checks skip it.
            if (query.View.DefinedPeriodID > 0 && !DefinedPeriods.DoesDefinedPeriodExist(query.View.DefinedPeriodID))
            {
                query.View.UseDefaultPeriod = true;
                queryChanged = true;
                query.View.DefinedPeriodID = 0;
            }

            // Trial balance reports are excluded and keep an empty level list.
            if (query.IsFinance() && !query.View.Levels.Any() && !query.IsTrialBalance())
            {
                //If there aren't any levels set on a finance report they should be reset to the default levels
                // add the level
                if (query.IsBalanceSheet() || query.IsProfitAndLoss())
                {
                    query.View.Levels.Add(new QueryXml.Level { Name = "Category" });
                    //Check that the query contains the field for the level.
                    CheckQueryContainsProperties(query, "Category");
                }
                else
                {
                    query.View.Levels.Add(new QueryXml.Level { Name = "Classification" });
                    //Check that the query contains the field for the level.
                    CheckQueryContainsProperties(query, "Classification");
                }
            }
            return queryChanged;
        }
    }
}
