/*
 * Gives the real working-days filter only to line chart views with new-gen charts enabled, a main
 * table, a mode other than Moving or Custom, and a non-blank Calendar option. Every other query
 * gets the no-op filter.
 */
using System;
using System.Data;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.WorkingDaysFiltering
{
    internal static class WorkingDaysFilterFactory
    {
        public static IWorkingDaysFilter Create(QueryXml queryXml, bool isNewGenChartsEnabled, DataTable main)
        {
            var calendar = queryXml.Chart.Options["Calendar"];
            if (isNewGenChartsEnabled 
                && main != null
                && queryXml.View.Kind == "Chart"
                && queryXml.Chart.Type == "LineChart"
                && queryXml.View.Mode != "Moving" 
                && queryXml.View.Mode != "Custom" 
                && !string.IsNullOrWhiteSpace(calendar))
            {
                return new WorkingDaysFilter();
            }
            
            return new NoOpWorkingDaysFilter();
        } 
    }
}
