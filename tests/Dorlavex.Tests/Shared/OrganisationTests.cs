/*
 * Tests that cloud and on-premises organisations read their database names and host from the same
 * ConnectionStrings, and that only the cloud organisation has a subdomain.
 */
using System;
using Dorlavex.Identity;
using Shared.App;
using Shared.Models;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class OrganisationTests
    {
        /// <summary>
        /// Each Initial Catalog is expected to become a database name and each Data Source the
        /// host. The empty fourth string gives null for the CRM database rather than an empty name.
        /// </summary>
        private static readonly ConnectionStrings Strings = new ConnectionStrings(
            "Data Source=127.0.0.1;Initial Catalog=acme_master;Integrated Security=True",
            "Data Source=127.0.0.1;Initial Catalog=acme_sync;Integrated Security=True",
            "Data Source=127.0.0.1;Initial Catalog=acme_rebates;Integrated Security=True",
            "");

        [Fact]
        public void Organisations_read_their_databases_from_the_connection_strings_and_only_cloud_ones_have_a_subdomain()
        {
            var id = OrganisationID.Create(Guid.NewGuid());
            var cloud = new CloudOrganisation(id, Subdomain.Create("acme"), Strings);
            var onPrem = new OnPremOrganisation(id, Strings);

            Assert.True(cloud.IsCloud);
            // Subdomain is an optional holding a Subdomain whose own Value is the text, so the
            // text takes two Value reads.
            Assert.Equal("acme", cloud.Subdomain.Value.Value);
            Assert.False(onPrem.IsCloud);
            Assert.True(onPrem.Subdomain.HasNoValue);
            Assert.Equal(new[] { "acme_master", "acme_sync", "acme_rebates", null }, new[] { onPrem.MasterDatabase, onPrem.SyncDatabase, onPrem.RebatesDatabase, onPrem.CRMDatabase });
            Assert.Equal("127.0.0.1", cloud.DatabaseHost);
        }
    }
}
