/*
 * Rewrites names stored in a saved query so they match the current names in database history,
 * covering dimensions, measures, streams, levels, the market dimension, the matrix, selections and
 * properties. The entry point loads the history once, ordered newest first, and passes that one
 * snapshot to each updater. The updaters change the query in place. Some delegate to Implement or
 * to DatabaseHistoryImplementer.GetHistoryForType. Others find history entries matching the stored
 * value and, if none is current, take the Value of the current entry with the same TypeID. Call
 * order matters, because some updaters look things up by names that later updaters rename.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Shared.Extensions;

namespace Dorlavex.Master.Extensions;

internal static class QueryXmlUpdateExtensions
{
    internal static QueryXml UpdateWithLatestHistory(this QueryXml query, IQueryable<DatabaseHistory> allRelatedHistoriesQuery)
    {
        // ToList runs the database query once, so the updaters' many filters work over memory.
        // Sorting by StartDate descending makes First on a Where over this list pick the most
        // recent matching entry.
        var snapShot = allRelatedHistoriesQuery.OrderByDescending(x => x.StartDate).ToList();
        // Dimension properties are matched against each list's dimension name before
        // UpdateDimensionPropertyLists renames that dimension. Top-level selection dimensions are
        // renamed by UpdateDimensions before UpdateSelections runs.
        query.UpdateCustomColumnsXML(snapShot);
        query.UpdateStreams(snapShot);
        query.UpdateMeasures(snapShot);
        query.UpdateDimensionProperties(snapShot);
        query.UpdateDimensions(snapShot);
        query.UpdateDimensionPropertyLists(snapShot);
        query.UpdateSelections(snapShot);
        query.UpdateTransactionProperties(snapShot);
        query.UpdateMatrix(snapShot);
        query.UpdateMarket(snapShot);
        query.UpdateLevels(snapShot);
        
        return query;
    }
    
    private static void UpdateCustomColumnsXML(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        
        foreach (var column in query.Columns)
        {
            // Each column is passed to the column-level update in QueryXmlColumnExtensions.
            QueryXmlColumnExtensions.UpdateWithLatestHistory(column, historySnapshot);
        }
    }
    
    private static void UpdateDimensionProperties(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        foreach (var propertyList in query.View.PropertyLists)
        {
            var currentDimension = DatabaseHistoryImplementer.GetHistoryForType(historySnapshot, "Dimension", propertyList.Dimension);
            // Property lists whose dimension has no history are left unchanged.
            if (!currentDimension.Any())
                continue;

            foreach (var property in propertyList.Properties)
            {
                // Matches property entries by the stored name, under the TypeID of the first
                // history entry found for the list's dimension.
                var dimensionPropertyHistoryItems = historySnapshot.Where(x =>
                    x.Type == "DimensionProperty" && x.ParentTypeID == currentDimension.First().TypeID &&
                    x.Value == property.Name);
                if(!dimensionPropertyHistoryItems.Any())
                    continue;
                
                //user renamed the property, update queryXml
                if (!dimensionPropertyHistoryItems.Any(x => x.IsCurrent == true))
                {
                    // If no matching entry is current, the stored name is an old one. The TypeID
                    // of the newest match identifies the property, and the current entry with that
                    // TypeID gives its present name. For example, id 7 with an old entry "Colour"
                    // and a current entry "Color" sets the name to "Color".
                    var dimensionPropertyID = dimensionPropertyHistoryItems.First().TypeID;
                    var latestEntry = historySnapshot.Where(x =>
                        x.Type == "DimensionProperty" && x.ParentTypeID == currentDimension.First().TypeID && x.TypeID == dimensionPropertyID &&
                        x.IsCurrent == true);
                    
                    // With no current entry for that id, the property keeps its stored name.
                    if (latestEntry.Any())
                    {
                        property.Name = latestEntry.First().Value;
                    }
                }
            }
        }
    }
    
    private static void UpdateDimensionPropertyLists(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        foreach (var propertyList in query.View.PropertyLists)
        {
            // Renames each property list's Dimension from Dimension history.
            propertyList.Implement("Dimension", "Dimension", historySnapshot);
        }
    }
    
    private static void UpdateDimensions(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        var dimension = DatabaseHistoryImplementer.GetHistoryForType(historySnapshot, "Dimension", query.View.Dimension);
        if (!dimension.Any())
            return;

        // A current match means the stored dimension name is still valid, so nothing changes.
        if (!dimension.Any(x => x.IsCurrent == true))
        {
            var dimensionID = dimension.First().TypeID;
            var latestEntry = historySnapshot.Where(x =>
                x.Type == "Dimension" && x.TypeID == dimensionID &&
                x.IsCurrent == true);
            
            if (!latestEntry.Any())
                return;
            
            var latestValue = latestEntry.First().Value;
            
            // Top-level selections whose dimension equals the matched history value are renamed
            // with the view, so they keep the same dimension name.
            foreach (var selection in query.Selections)
            {
                if (selection.Dimension == dimension.First().Value)
                {
                    selection.Dimension = latestValue;
                }
            }

            // The view is renamed after the loop; the loop compares against the history value, not
            // this field.
            query.View.Dimension = latestValue;
        }
    }
    
    private static void UpdateLevels(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        // Null-safe: when Levels is null, Levels?.Count == 0 is false, and the second check
        // returns.
        if(query.View.Levels?.Count == 0 || query.View.Levels == null)
            return;
        foreach (var level in query.View.Levels)
        {
            level.Implement("Name", "Dimension", historySnapshot);
        }
    }
    
    private static void UpdateMarket(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        if (query.View.MarketDimension == null)
            return;
        // Renames the view's MarketDimension from Dimension history; the null check above skips
        // views without one.
        query.View.Implement("MarketDimension", "Dimension", historySnapshot);
    }
    
    private static void UpdateMatrix(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        if (query.Matrix == null)
            return;

        // Uses the same outdated-name test as UpdateDimensions, applied to the matrix dimension.
        var dimension = DatabaseHistoryImplementer.GetHistoryForType(historySnapshot, "Dimension", query.Matrix.Dimension);

        if (!dimension.Any())
            return;
        
        if (!dimension.Any(x => x.IsCurrent == true))
        {
            var dimensionID = dimension.First().TypeID;
            var latestEntry = historySnapshot.Where(x =>
                x.Type == "Dimension" && x.TypeID == dimensionID &&
                x.IsCurrent == true);
            
            if (!latestEntry.Any())
                return;

            var latestValue = latestEntry.First().Value;
            // The matrix and every criteria in it take the new name, which keeps MatrixText's
            // heading consistent with the criteria.
            query.Matrix.Dimension = latestValue;

            foreach (var criteria in query.Matrix.CriteriaList)
            {
                criteria.Dimension = latestValue;
            }
        }
    }
    
    private static void UpdateMeasures(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        foreach (var measure in query.View.Measures)
        {
            measure.Implement("Name", "Measure", historySnapshot);
        }
    }
    
    private static void UpdateSelections(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        var criterion = query.Selections.GetFlatOrderedCriterion();
        foreach (var criteria in criterion)
        {
            // Each criteria's own dimension is renamed first, then the data points it refers to.
            criteria.Implement("Dimension", "Dimension", historySnapshot);

            //update datapoint matrix
            var allDataPoints = new List<DataPoint>();
            // Collects the criteria's data point list plus its base and variance data points when
            // they are present.
            allDataPoints.AddRange(criteria.DataPoints);
            allDataPoints.AddIfNotNull(criteria.DataPointBase);
            allDataPoints.AddIfNotNull(criteria.DataPointVariance);

            // Only data points whose matrix criteria has a dimension are renamed.
            foreach (var matrixDataPoints in allDataPoints.Where(x => x.MatrixCriteria?.Dimension != null))
            {
                matrixDataPoints.MatrixCriteria.Implement("Dimension", "Dimension", historySnapshot);
            }
            
            // Function data points also rename their stream and measure; both are used without a
            // null check.
            foreach (var function in allDataPoints.Where(p => p.Kind == "Function"))
            {
                function.Stream.Implement("Name", "Stream", historySnapshot);
                function.Measure.Implement("Name", "Measure", historySnapshot);
            }
        }
    }
    
    private static void UpdateStreams(this QueryXml categories, IEnumerable<DatabaseHistory> historySnapshot)
    {
        // The parameter is the query itself; its view's Stream is renamed from Stream history.
        categories.View.Implement("Stream", "Stream", historySnapshot);
    }
    
    private static void UpdateTransactionProperties(this QueryXml query, IEnumerable<DatabaseHistory> historySnapshot)
    {
        foreach (var transactionProperty in query.View.TransactionProperties)
        {
            var currentDimension = DatabaseHistoryImplementer.GetHistoryForType(historySnapshot, "Dimension", transactionProperty.Dimension);
            if (!currentDimension.Any())
                continue;

            // Uses the same rename-by-property-history rule as UpdateDimensionProperties, applied
            // to transaction properties.
            var dimensionPropertyHistoryItems = historySnapshot.Where(x =>
                x.Type == "DimensionProperty" && x.ParentTypeID == currentDimension.First().TypeID &&
                x.Value == transactionProperty.Name);
            if(!dimensionPropertyHistoryItems.Any())
                continue;

            //user renamed the property, update queryXml
            if (!dimensionPropertyHistoryItems.Any(x => x.IsCurrent == true))
            {
                var dimensionPropertyID = dimensionPropertyHistoryItems.First().TypeID;
                var latestEntry = historySnapshot.Where(x =>
                    x.Type == "DimensionProperty" && x.ParentTypeID == currentDimension.First().TypeID && x.TypeID == dimensionPropertyID &&
                    x.IsCurrent == true);
                    
                if (latestEntry.Any())
                {
                    transactionProperty.Name = latestEntry.First().Value;
                }
            }
        }
        
        // Names are fixed first under the dimension name as stored. Then each dimension is
        // renamed, and after that each name is checked against Property history.
        foreach (var transactionProperty in query.View.TransactionProperties)
        {
            transactionProperty.Implement("Dimension", "Dimension", historySnapshot);
        }
        
        foreach (var transactionProperties in query.View.TransactionProperties)
        {
            transactionProperties.Implement("Name", "Property", historySnapshot);
        }
    }

}
