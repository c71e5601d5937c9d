/*
 * Decides whether the requestor may administer connectors. A requestor ID of 0 is refused,
 * privileged users are allowed without a settings lookup, and anyone else needs the
 * CanAdministerConnectors boolean user setting.
 */
using Dorlavex.SharedModels;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;

namespace Dorlavex.Master.Connectors.Permissions
{
    public class AdministerPermission : IAdministerPermission
	{
		private readonly IAuthorisationRequestor _authorisationRequestor;
		private readonly IUserSettingRepository _userSettingRepository;

		public AdministerPermission(IAuthorisationRequestor authorisationRequestor, IUserSettingRepository userSettingRepository)
		{
			_authorisationRequestor = authorisationRequestor;
			_userSettingRepository = userSettingRepository;
		}

		public bool IsEnabled()
		{
			var userId = _authorisationRequestor.ID;

			if (userId == 0)
			{
				return false;
			}

			if (_authorisationRequestor.IsPrivilegedUser())
			{
				return true;
			}

			return _userSettingRepository.GetBooleanSettingValue(AdministrableUserId.From(userId), "CanAdministerConnectors");
		}
	}
}
