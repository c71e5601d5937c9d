/*
 * Returns the code held in the custom action's own Code property, with no external lookup.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.CustomActions {

    internal class DBCustomActionCodeRepository : ICustomActionCodeRepository
    {
        public string GetCode(ICustomAction customAction) => customAction.Code;
    }
}
