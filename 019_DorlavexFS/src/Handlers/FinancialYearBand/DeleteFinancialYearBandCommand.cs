/*
 * Holds the ID of the financial year band to remove.
 */
namespace Dorlavex.FS.Handlers.FinancialYearBand
{
	public class DeleteFinancialYearBandCommand
	{
		public int FinancialYearBandID { get; set; }
	}
}
