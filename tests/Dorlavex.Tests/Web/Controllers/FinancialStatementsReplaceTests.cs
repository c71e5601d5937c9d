using System;
using Dorlavex.Controllers.API.Databases.FSCustomStatements;
using Dorlavex.FS.Models;
using Dorlavex.Master.Authorisers.Databases;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// Replacing a database's financial year bands or budget mappings deletes and recreates them
    /// all, so it needs the right to manage its custom statements; read rights are not enough.
    /// </summary>
    public class FinancialStatementsReplaceTests
    {
        // The refusal is an UnauthorizedAccessException here: Mono's remoting proxy cannot carry
        // the unserialisable NotAuthorisedException out of a Fake.
        private static IDatabaseAuthoriser ReadOnly() => new Fake<IDatabaseAuthoriser>()
            .On("AuthoriseReadByID", _ => null)
            .On("AuthoriseManageFinanceCustomStatementsByID", _ => throw new UnauthorizedAccessException())
            .Object;

        [Fact]
        public void A_reader_cannot_replace_the_financial_year_bands()
        {
            Assert.Throws<UnauthorizedAccessException>(() => new FinancialYearBandsController(ReadOnly()).Replace(3, new FinancialYearBand[0]));
        }

        [Fact]
        public void A_reader_cannot_replace_the_budget_mappings()
        {
            Assert.Throws<UnauthorizedAccessException>(() => new BudgetMappingsController(ReadOnly()).Replace(3, new BudgetMapping[0]));
        }
    }
}
