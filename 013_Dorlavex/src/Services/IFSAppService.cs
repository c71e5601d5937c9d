/*
 * Builds FS app data: an async view model from a master database and a synchronous payload from a
 * user database, both using the master and app context.
 */
using Dorlavex.Models.FS;
using Dorlavex.Models.Master;
using Dorlavex.ViewModels;

namespace Dorlavex.Services
{
    public interface IFSAppService
    {
        System.Threading.Tasks.Task<FSAppViewModel> GetFSAppViewModel(Dorlavex.Models.Master.Database database, DorlavexMaster dorlavexMaster, AppContext appContext);
        FSAppPayload GetFSAppPayload(UserDatabase userDatabase, DorlavexMaster dorlavexMaster, AppContext appContext);
    }
}
