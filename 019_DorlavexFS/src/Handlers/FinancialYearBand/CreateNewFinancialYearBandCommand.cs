/*
 * Carries a year band to create plus the database ID to assign it, which the handler writes over
 * any DatabaseID the band already has.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.FinancialYearBand
{
	public class CreateNewFinancialYearBandCommand : IFinancialYearBandMutationCommand
	{
		public int DatabaseID { get; set; }
		public Dorlavex.FS.Models.FinancialYearBand FinancialYearBand { get; set; }
	}
}
