/*
 * Builds a QueryXml cube query for a rebate master header. CreateQueryXMLObject first puts one
 * inclusion criterion, holding the based-on entity, into Selections. It then calls
 * ConfigureQueryXmlView, which assigns View and passes it to SetQueryXmlProperties, which adds the
 * rebate type's scalar measures and stream. Because those later steps read View.Measures, they can
 * only run after View is assigned. AddRestrictions appends further include and exclude criteria,
 * resolving each entity's name through the cube. SortTransactionDetails orders a returned
 * DataTable by date.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Dorlavex.QueryModels;
using System;
using System.Data;
using System.Linq;

namespace Dorlavex.Rebates.Helpers
{
    public static class QueryXmlHelper
    {
        #region Query Xml Methods

        /// <summary>
        /// Appends without checking for duplicates, so the order of Selections is the order of the
        /// calls.
        /// </summary>
        public static void AddCriteriaToSelections(QueryXml queryXml, QueryXml.Criteria criteria)
        {
            queryXml.Selections.Add(criteria);
        }

        public static void AddEntityToCriteria(QueryXml.Criteria criteria, QueryXml.Entity entity)
        {
            criteria.Entities.Add(entity);
        }

        /// <summary>
        /// The join yields one dimension per matching restriction, and Distinct collapses the
        /// repeats. For example, restrictions on Customer, Customer and Region against metadata
        /// holding only Customer throws naming Region, before anything is added to queryXml. With
        /// both dimensions present, two criteria are added, and Customer gets two entities.
        /// </summary>
        public static void AddRestrictionExclusions(RebatesContext rebatesContext, QueryXml queryXml, RBTMasterHeader masterHeader, DatabaseMetadata metaData, int databaseId)
        {
            //join the two lists
            var dimensions = metaData.Dimensions
                      .Join(masterHeader.RBTMasterRestrictExcludes,
                            dimension => dimension.Name,
                            restriction => restriction.RestrictBasedOn.MappedToName,
                            (dimension, restriction) => dimension)
                       .Distinct();

            //get a list of restrictions that do not exist in the cube
            var dimensionsThatDoNotExist = masterHeader.RBTMasterRestrictExcludes.Where(restriction => !dimensions.Select(dimension => dimension.Name).Contains(restriction.RestrictBasedOn.MappedToName));

            // Any unmatched restriction aborts the whole call, but only the first missing name
            // appears in the message.
            if(dimensionsThatDoNotExist.Any())
            {
                throw new ApplicationException("Restriction exclusion dimension " + dimensionsThatDoNotExist.First().RestrictBasedOn.MappedToName + " does not exist");
            }

            //loop through all the dimensions that exist
            foreach (var dimension in dimensions)
            {
                //match up restrictions with current dimension
                var ruleExcludeRestrictions = masterHeader.RBTMasterRestrictExcludes.Where(r => r.RestrictBasedOn.MappedToName == dimension.Name);

                //if any restrictions are defined
                if (ruleExcludeRestrictions != null && ruleExcludeRestrictions.Any())
                {
                    //create criteria
                    var criteria = CreateExclusionCriteria(dimension.Name);

                    //add each restriction to the criteria (mapped to an entities in a criteria)
                    foreach (var restrictExclude in ruleExcludeRestrictions)
                    {
                        // Each restriction costs one cube lookup, which turns its link field into
                        // the entity name shown in the criterion.
                        var basedOnLinkField = restrictExclude.RestrictLinkField;
                        var basedOnName = rebatesContext.Cube.GetEntityValue(databaseId, dimension.Name, basedOnLinkField);
                        var entity = CreateEntity(basedOnLinkField, basedOnName);
                        AddEntityToCriteria(criteria, entity);
                    }

                    //add the current criteria to the queryXml Selections
                    AddCriteriaToSelections(queryXml, criteria);
                }
            }
        }

        /// <summary>
        /// Mirrors AddRestrictionExclusions over the include list. The criteria come from
        /// CreateInclusionCriteria and so carry no SearchType. A restriction whose dimension is
        /// missing from the metadata throws before any criterion is added.
        /// </summary>
        public static void AddRestrictionInclusions(RebatesContext rebatesContext, QueryXml queryXml, RBTMasterHeader masterHeader, DatabaseMetadata metaData, int databaseId)
        {
            //join the two lists
            var dimensions = metaData.Dimensions
                      .Join(masterHeader.RBTMasterRestrictIncludes,
                            dimension => dimension.Name,
                            restriction => restriction.RestrictBasedOn.MappedToName,
                            (dimension, restriction) => dimension)
                       .Distinct();

            //get a list of restrictions that do not exist in the cube
            var dimensionsThatDoNotExist = masterHeader.RBTMasterRestrictIncludes.Where(restriction => !dimensions.Select(dimension => dimension.Name).Contains(restriction.RestrictBasedOn.MappedToName));

            if (dimensionsThatDoNotExist.Any())
            {
                throw new ApplicationException("Restriction inclusion dimension " + dimensionsThatDoNotExist.First().RestrictBasedOn.MappedToName + " does not exist");
            }

            //loop through all the dimensions that exist
            foreach (var dimension in dimensions)
            {
                //match up restrictions with current dimension
                var ruleRestrictionIncludes = masterHeader.RBTMasterRestrictIncludes.Where(r => r.RestrictBasedOn.MappedToName == dimension.Name);

                //if any restrictions are defined
                if (ruleRestrictionIncludes != null && ruleRestrictionIncludes.Any())
                {
                    //create criteria
                    var criteria = CreateInclusionCriteria(dimension.Name);

                    //add each restriction to the criteria (mapped to an entities in a criteria)
                    foreach (var restrictionInclude in ruleRestrictionIncludes)
                    {
                        var basedOnLinkField = restrictionInclude.RestrictLinkField;
                        var basedOnName = rebatesContext.Cube.GetEntityValue(databaseId, dimension.Name, basedOnLinkField);
                        var entity = CreateEntity(basedOnLinkField, basedOnName);
                        AddEntityToCriteria(criteria, entity);
                    }

                    //add the current criteria to the queryXml Selections
                    AddCriteriaToSelections(queryXml, criteria);
                }
            }
        }

        /// <summary>
        /// Each list is processed only when it is non-empty and setup.DatabaseId has a value;
        /// without a DatabaseId both lists are skipped without error. Inclusions run first, so
        /// their criteria come before the exclusion criteria in Selections.
        /// </summary>
        public static void AddRestrictions(RebatesContext rebatesContext, DatabaseMetadata metaData, QueryXml queryXml, RBTMasterHeader masterHeader, RBTSetup setup)
        {
            //add any inclusions
            if (masterHeader.RBTMasterRestrictIncludes.Count > 0)
            {
                // The (int) cast runs only after the null check, so it cannot hit an empty
                // nullable.
                if (setup.DatabaseId != null)
                    AddRestrictionInclusions(rebatesContext, queryXml, masterHeader, metaData, (int)setup.DatabaseId);
            }

            //add any exclusions
            if (masterHeader.RBTMasterRestrictExcludes.Count > 0)
            {
                if(setup.DatabaseId != null)
                    AddRestrictionExclusions(rebatesContext, queryXml, masterHeader, metaData, (int)setup.DatabaseId);
            }
        }

        /// <summary>
        /// When parentMasterHeader is given, it replaces masterHeader for both the bracket basis
        /// measure and the rebate type, and masterHeader itself goes unread. Any existing View is
        /// replaced. The measures start with the bracket basis alone, and SetQueryXmlProperties may
        /// add up to two scalars.
        /// </summary>
        public static void ConfigureQueryXmlView(QueryXml queryXml, RBTMasterHeader masterHeader, RBTSetup setup, DateTime baseStart, DateTime baseEnd, string dimensionName, RBTMasterHeader parentMasterHeader = null)
        {
            var header = parentMasterHeader ?? masterHeader;
            // Whole-month ranges become month periods and other ranges become day periods; see
            // IsWholeMonths.
            var period = CreatePeriod(baseStart, baseEnd);
            var measures = new System.Collections.Generic.List<QueryXml.Measure>();
            var measure = GetBracketBasisName(header);

            measures.Add(CreateMeasure(measure));            
            queryXml.View = new QueryXml.ViewXml
            {
                BasePeriod = period,
                DefinedPeriod = null,
                DefinedPeriodID = 0,
                Dimension = dimensionName,
                LimitRows = false,
                Measures = measures,
                Mode = "Total",
                ShowNetZero = true,
                TransactionProperties = new System.Collections.Generic.List<QueryXml.Property>(),
                UseDefaultPeriod = false,
                UseSavedPeriod = true
            };

            // Must follow the View assignment above, because SetQueryXmlViewProperties reads and
            // extends View.Measures.
            SetQueryXmlProperties(header, queryXml, setup);
        }

        public static QueryXml.Entity CreateEntity(string basedOnLinkField, string basedOnName)
        {
            return new QueryXml.Entity
            {
                Link = basedOnLinkField,
                Name = basedOnName
            };
        }

        /// <summary>
        /// Unlike CreateInclusionCriteria, this also sets SearchType to Tagged.
        /// </summary>
        public static QueryXml.Criteria CreateExclusionCriteria(string dimensionName)
        {
            return new QueryXml.Criteria
            {
                Condition = QueryXml.Condition.Exclude,
                Dimension = dimensionName,
                SearchType = QueryXml.SearchType.Tagged,
                Type = QueryXml.CriteriaType.Dimension
            };
        }

        public static QueryXml.Criteria CreateInclusionCriteria(string dimensionName)
        {
            return new QueryXml.Criteria
            {
                //all criteria will be inclusions
                Condition = QueryXml.Condition.Include,
                Dimension = dimensionName,
                Type = QueryXml.CriteriaType.Dimension
            };
        }

        /// <summary>
        /// Builds a month-granularity period, using the same four-argument constructor that
        /// CreatePeriod uses for whole-month ranges.
        /// </summary>
        public static QueryXml.Period CreateMonthlyPeriod(int startYear, int startMonth, int endYear, int endMonth)
        {
            return new QueryXml.Period(startYear, startMonth, endYear, endMonth);
        }

        /// <summary>
        /// The dimension comes from masterHeader's CalculationBasedOn, even when parentMasterHeader
        /// supplies the measures and type. The result holds exactly one criterion with one entity,
        /// and the caller may then pass it to AddRestrictions.
        /// </summary>
        public static QueryXml CreateQueryXMLObject(DateTime baseStart, DateTime baseEnd, RBTMasterHeader masterHeader, RBTSetup setup, string basedOnName, RBTMasterHeader parentMasterHeader = null)
        {
            var basedOnLinkField = masterHeader.BasedOnLinkField;
            var dimensionName = masterHeader.CalculationBasedOn.MappedToName;
            var entity = CreateEntity(basedOnLinkField, basedOnName);
            var criteria = CreateInclusionCriteria(dimensionName);

            var queryXml = new QueryXml();
            AddEntityToCriteria(criteria, entity);
            AddCriteriaToSelections(queryXml, criteria);
            ConfigureQueryXmlView(queryXml, masterHeader, setup, baseStart, baseEnd, dimensionName, parentMasterHeader);

            return queryXml;
        }

        /// <summary>
        /// Follows three navigation properties; a null anywhere in the chain raises
        /// NullReferenceException.
        /// </summary>
        public static string GetBracketBasisName(RBTMasterHeader masterHeader)
        {
            return masterHeader.RBTMasterDetail.RBTBracketHeader.BracketBasis.MappedToName;
        }

        /// <summary>
        /// Types other than Receivable and Payable fall to default, leaving the view with only the
        /// bracket basis measure and no Stream assigned.
        /// </summary>
        public static void SetQueryXmlProperties(RBTMasterHeader masterHeader, QueryXml queryXml, RBTSetup setup)
        {
            var type = (RebateType)masterHeader.Type;

            switch (type)
            {
                case RebateType.Receivable:
                    SetQueryXmlViewProperties(queryXml, setup.ReceivableCalculationStream.MappedToName, setup.ReceivableCalculationQTYScalar.MappedToName, setup.ReceivableCalculationBaseScalar.MappedToName);
                    break;
                case RebateType.Payable:
                    SetQueryXmlViewProperties(queryXml, setup.PayableCalculationStream.MappedToName, setup.PayableCalculationQTYScalar.MappedToName, setup.PayableCalculationBaseScalar.MappedToName);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Setting Sort on DefaultView also changes the default view of the table passed in;
        /// ToTable then copies the rows, in sorted order, into a new table. TransactionID breaks
        /// ties between equal dates only when that column exists.
        /// </summary>
        public static DataTable SortTransactionDetails(DataTable transactionDetails)
        {
            var viewSorted = transactionDetails.DefaultView;
            viewSorted.Sort = transactionDetails.Columns.Contains("TransactionID") ? "Date, TransactionID" : "Date";
            return viewSorted.ToTable();
        }

        #endregion

        #region Private Methods

        private static QueryXml.Measure CreateMeasure(string name)
        {
            return new QueryXml.Measure { Name = name };
        }

        /// <summary>
        /// Compares full DateTime values, so an end date carrying a time of day never matches. For
        /// example, an end on the 15th gives false, since first-of-month plus one month minus one
        /// day is the month's last day. A start on the 1st and an end on the last day of any later
        /// month gives true.
        /// </summary>
        private static bool IsWholeMonths(DateTime start, DateTime end)
        {
            return (start == new DateTime(start.Year, start.Month, 1)) && //start is first day of the month
                   (end == new DateTime(end.Year, end.Month, 1).AddMonths(1).AddDays(-1)); //end is last day of the month
        }

        /// <summary>
        /// Day parts are kept only when the range does not cover whole months; this lets a partial
        /// month be queried exactly.
        /// </summary>
        private static QueryXml.Period CreatePeriod(DateTime start, DateTime end)
        {
            if (!IsWholeMonths(start, end))
            {
                return new QueryXml.Period(start.Year, start.Month, start.Day, end.Year, end.Month, end.Day);
            }
            else
            {
                return new QueryXml.Period(start.Year, start.Month, end.Year, end.Month);
            }   
        }

        /// <summary>
        /// Each scalar is added only if it is non-null and no measure already has its name. So a
        /// scalar equal to the bracket basis is not listed twice. Stream is always overwritten, and
        /// View must already be set, or the Measures access throws.
        /// </summary>
        private static void SetQueryXmlViewProperties(QueryXml queryXml, string streamName, string quantityScalarName = null, string baseScalarName = null)
        {
            if (quantityScalarName != null && !queryXml.View.Measures.Any(x => x.Name == quantityScalarName))
            {
                queryXml.View.Measures.Add(new QueryXml.Measure { Name = quantityScalarName });
            }

            if (baseScalarName != null && !queryXml.View.Measures.Any(x => x.Name == baseScalarName))
            {
                queryXml.View.Measures.Add(new QueryXml.Measure { Name = baseScalarName });
            }

            queryXml.View.Stream = streamName;
        }

        #endregion
    }
}
