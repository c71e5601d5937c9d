/*
 * Validate is given a default Solution with no name and an empty list of installed solutions. It
 * must throw NotValidException, and the exception's report must carry at least one message.
 */
using System.Collections.Generic;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Models.Solutions;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.MasterContexts
{
    public class SolutionTemplateInstallValidatorTests
    {
        [Fact]
        public void A_template_without_a_name_is_reported_as_not_valid()
        {
            var exception = Assert.Throws<NotValidException>(() =>
                SolutionTemplateInstallValidator.Validate(new Solution(), new List<Dorlavex.Master.Models.Solution>()));

            Assert.NotEmpty(exception.Report.Messages);
        }
    }
}
