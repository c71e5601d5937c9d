/*
 * Carries the information points and the target worksheet that PopulateQueryInformationSheet
 * writes as title and value rows.
 */
using Dorlavex.Exports.Information;
using Syncfusion.XlsIO;
using System.Collections.Generic;

namespace Dorlavex.Exports.Workbooks.InformationPopulation
{
	internal class PopulateQueryInformationSheetCommand
	{
		public IEnumerable<QueryInformationPoint> QueryInformation { get; set; }

		public IWorksheet Worksheet { get; set; }
	}
}
