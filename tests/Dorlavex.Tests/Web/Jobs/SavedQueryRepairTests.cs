using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master.QueryUpdating;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// How a saved query is repaired against the current metadata before a job (such as a
    /// subscription) runs it.
    /// </summary>
    public class SavedQueryRepairTests
    {
        [Fact]
        public void A_3D_matrix_criterion_becomes_its_first_entity_and_the_others_stay()
        {
            QueryXml query = new QueryXmlBuilder().WithMode("Matrix").WithMatrix("Product", "P1");
            var threeD = new QueryXml.Criteria("Product", "P2");
            threeD.Entities.Add(new QueryXml.Entity("X"));
            query.Matrix.CriteriaList.Add(threeD);

            new QueryRepairerUpdater(new DatabaseMetadata(), AutoFake.Of<ICustomViewContext>().As<ICustomViewContext>(), AutoFake.Of<IDefinedPeriodContext>().As<IDefinedPeriodContext>())
                .UpdateQuery(query, 1);

            Assert.Equal(new[] { "P1", "P2" }, query.Matrix.CriteriaList.Select(c => c.Entities.Single().Link));
        }
    }
}
