/*
 * Entity for one bracket row under a bracket header, giving an amount range or percentage-growth
 * range and the percentage or fixed amount that applies to it.
 */
namespace Dorlavex.Rebates.Entities
{
    public class RBTBracketDetail
    {
        public int ID { get; set; }

        public int MasterDetailID { get; set; }

        public decimal? BracketFromAmount { get; set; }

        public decimal? BracketToAmount { get; set; }

        public decimal? BracketPercentage { get; set; }

        public decimal? BracketFixedAmount { get; set; }

        public decimal? PercentageGrowthFrom { get; set; }

        public decimal? PercentageGrowthTo { get; set; }

        /// <summary>
        /// The formatted-name extension reads CalculationTypeID through this, so it must be loaded
        /// before that call.
        /// </summary>
        public virtual RBTBracketHeader RBTBracketHeader { get; set; }
    }
}
