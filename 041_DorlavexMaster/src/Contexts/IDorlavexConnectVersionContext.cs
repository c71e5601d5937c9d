/*
 * Manages numbered versions of a DorlavexConnect. It creates a version or copies an existing one,
 * deletes and reverts by connector and number, and looks versions up by version ID, by connector
 * and number, or by run ID. It also offers latest-version and paged queries.
 */
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using Shared.Helpers;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IDorlavexConnectVersionContext
    {
        /// <summary>
        /// installDefaultParametersAndConfiguration defaults to true, so a call that omits it
        /// passes true.
        /// </summary>
        void Create(DorlavexConnectVersion model, bool installDefaultParametersAndConfiguration = true);

        void CreateBasedOnVersion(DorlavexConnectVersion existingModel);

        void Delete(int dorlavexConnectID, int version);

        DorlavexConnectVersion GetByIDOrThrow(int versionID);

        DorlavexConnectVersion GetByVersionOrThrow(int dorlavexConnectID, int version);

        DorlavexConnectVersion GetByRunIDOrThrow(int runID);

        void Revert(int dorlavexConnectID, int version);

        DorlavexConnectVersion GetLatestForDorlavexConnectOrDefault(int dorlavexConnectID);
        
        DorlavexConnectVersion GetLatestForDorlavexConnectOrThrow(int dorlavexConnectID);

        IEnumerable<DorlavexConnectVersion> GetAllForDorlavexConnect(int dorlavexConnectID, PageRequest request = null);

    }
}
