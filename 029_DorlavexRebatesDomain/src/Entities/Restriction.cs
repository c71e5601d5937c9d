/*
 * Plain data tying a rebate to the code, dimension and name its restriction is based on.
 */
namespace Dorlavex.Rebates.Domain.Entities {
	public class Restriction {
		public string BasedOnCode { get; set; }
		public string BasedOnDimension { get; set; }
		public string BasedOnName { get; set; }
		public int ID { get; set; }
		public int RebateID { get; set; }
	}
}
