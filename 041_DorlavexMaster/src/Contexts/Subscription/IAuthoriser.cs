/*
 * Declares a single authorisation check over an EFSubscribe passed in as userInput.
 */
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts.Subscription
{
	public interface IAuthoriser
	{
		void Authorise(EFSubscribe userInput);
	}
}
