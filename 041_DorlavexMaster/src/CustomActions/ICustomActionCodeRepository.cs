/*
 * Returns the code string for a custom action. A companion factory creates repository instances.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.CustomActions;

public interface ICustomActionCodeRepository
{
	string GetCode(ICustomAction customAction);
}

public interface ICustomActionCodeRepositoryFactory
{
	ICustomActionCodeRepository Create();
}
