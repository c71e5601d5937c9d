using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Models.Solutions
{
    /// <summary>
    /// Represents a Dorlavex Solution Connector, a managed item linking to one specific Dorlavex.Master.Entities.DorlavexConnect.
    /// 
    /// There is exactly one connector for one solution.
    /// This might change in the future.
    ///
    /// We have this managed item because in solution context
    /// we only need the connector name to be a foreign key,
    /// stable and fixed across different solution versions
    /// and deployment to other Dorlavex Instances without any extra mapping.
    /// </summary>
    public class SolutionConnector : ManagedItem
    {
        public DorlavexConnect Connector { get; set; }
        public DorlavexConnectVersion Version { get; set; }
        public ICollection<ConnectorParameter> Parameters { get; set; }

        public DorlavexConnect GenerateConnectorModel(MasterContext masterContext, EFSolution solutionEntity)
        {
            // The new connector gets a name unique across pending and saved connectors. It is tied
            // to the solution by the item's hashed signature.
            return new DorlavexConnect()
            {
                Name = this.GetNewName(masterContext),
                Description = this.Connector.Description,
                SolutionID = solutionEntity.ID,
                SolutionItemIdentifier = this.HashedSourceSignature
            };
        }

        /// <summary>
        /// Every generated version starts at 1 with empty parameters, whatever the template
        /// parameters are.
        /// </summary>
        public DorlavexConnectVersion GenerateVersionModel(int connectorId, EFUser user)
        {
            return new DorlavexConnectVersion()
            {
                Branch = this.Version.Branch,
                Bundle = this.Version.Bundle,
                Channel = this.Version.Channel,
                Configuration = this.Version.Configuration,
                ModifiedAt = DateTimeOffset.UtcNow,
                ModifiedBy = user.ID,
                ModifiedByName = user.Name,
                Parameters = "{}",
                Version = 1,
                DorlavexConnectID = connectorId
            };
        }

        private string GetNewName(MasterContext masterContext)
        {
            var count = 0;
            var newName = this.Connector.Name;

            // Pending entities are checked as well as the database, so two connectors added in one
            // batch do not get the same name.
            while (masterContext.MasterEntities.EFDorlavexConnects.Local.Any(i => i.Name == newName) || masterContext.MasterEntities.EFDorlavexConnects.Any(d => d.Name == newName))
            {
                count++;
                // Each try starts from the original name, giving "X (1)", "X (2)" rather than "X
                // (1) (2)". Names are capped at 50 characters.
                newName = IncrementName(this.Connector.Name, count, 50);
            }

            return newName;
        }
    }
}
