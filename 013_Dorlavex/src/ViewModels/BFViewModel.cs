/*
 * Carries head and body markup plus a federated API URL.
 */
namespace Dorlavex.ViewModels
{
	public class BFViewModel
	{
		public string BFBody { get; set; }
		public string BFHead { get; set; }
		public string FederatedApiUrl { get; set; }
	}
}
