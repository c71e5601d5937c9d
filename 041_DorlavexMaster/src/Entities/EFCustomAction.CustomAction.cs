using Dorlavex.Master.Models;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A stored custom action is read by the code repositories (ICustomActionCodeRepository.GetCode) by its ID and Code.
	/// </summary>
	public partial class EFCustomAction : ICustomAction
	{
	}
}
