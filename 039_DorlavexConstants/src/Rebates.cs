/*
 * Mapping type codes for rebates: branch, scalar or stream.
 */
namespace Dorlavex.Constants
{
	public class Rebates
	{
		public const string MAPPING_TYPE_BRANCH = "BRANCH";
		public const string MAPPING_TYPE_SCALAR = "SCALAR";
		public const string MAPPING_TYPE_STREAM = "STREAM";
	}
}
