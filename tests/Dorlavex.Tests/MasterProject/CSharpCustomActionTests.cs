/*
 * Compiles and runs C# script text through the execution engine, which is reached by reflection.
 * The engine gets a stub API whose only live members are the cancellation token, the parameters
 * and the output calls. Run joins all output fragments into one string. Parameters and
 * ParameterContext record what a script sets, so tests can check it after the run. The tests cover
 * results, stored parameter writes, compile errors, thrown exceptions and a token cancelled before
 * the run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.CustomActionsParameters;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.CodeExecution;
using Dorlavex.Master.Models;
using Dorlavex.Tests.SyncServer;
using Shared.CQS;
using Dorlavex.SharedModels.CustomActions;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.MasterProject
{
    /// <summary>
    /// A C# custom action is compiled at run time and run against the custom actions API: its output
    /// reaches the handlers, its parameters come from the package, and compile errors, exceptions and
    /// cancellation surface to the caller.
    /// </summary>
    public class CSharpCustomActionTests
    {
        /// <summary>
        /// Only Parameter, CancellationToken and the two output methods work; every other member
        /// returns null, so a script that uses them gets null.
        /// </summary>
        private class Api : ICustomActionsAPI
        {
            public Api(ICSharpCodePackage package, CancellationToken token, OutputDelegate output)
            {
                // The parameters API comes from the package being run, so each package decides
                // where the script's Parameter.Get and Set calls go.
                Parameter = package.CreateParametersApi();
                CancellationToken = token;
                OutputHandlers = output;
            }

            private OutputDelegate OutputHandlers { get; }
            public CancellationToken CancellationToken { get; }
            public SqlConnection CrmConnection => null;
            public IDatabaseAPI Database => null;
            public SqlConnection MasterConnection => null;
            public IParametersAPI Parameter { get; }
            public object Parameters => null;
            public IQueryAPI Query => null;
            public SqlConnection RebatesConnection => null;
            public ISftpAPI SFTP => null;
            public ISmtpAPI SMTP => null;
            public ISyncAPI Sync => null;
            public SqlConnection SyncConnection => null;
            public string TempFilesLocation => null;
            public IUtilities Utilities => null;
            /// <summary>
            /// Output passes a null value on as null, while OutputLine turns null into an empty
            /// string before adding the newline; Run's string.Concat skips null fragments.
            /// </summary>
            public void Output(object value) => OutputHandlers(value?.ToString());
            public void OutputLine(object value) => OutputHandlers(value + Environment.NewLine);
        }

        private class ApiFactory : ICustomActionApiFactory
        {
            /// <summary>
            /// Builds a new stub API from the package, token and output handlers it is given.
            /// </summary>
            public ICustomActionsAPI CreateFor(ICSharpCodePackage runnable, CancellationToken cancellationToken, OutputDelegate outputHandlers)
                => new Api(runnable, cancellationToken, outputHandlers);
        }

        private class Parameters : IParametersAPI
        {
            /// <summary>
            /// Preloaded with Region so a script can read a value it never set.
            /// </summary>
            public Dictionary<string, string> Values { get; } = new Dictionary<string, string> { ["Region"] = "North" };
            public string Get(string parameterName) => Values.TryGetValue(parameterName, out var value) ? value : null;
            public TypedParameterDTO GetTypedParameter(string parameterName) => null;
            /// <summary>
            /// Values are stored as their ToString text, so setting true reads back as "True"; a
            /// null value is stored as null.
            /// </summary>
            public void Set(string parameterName, object parameterValue) => Values[parameterName] = parameterValue?.ToString();
        }

        /// <summary>
        /// Acts as both the parameter store and its update handler: UpdateParameter returns this
        /// object, so creates and updates both land in lists the test can inspect.
        /// </summary>
        private class ParameterContext : IParameterContext, ICommandHandler<IParameterUpdateCommand>
        {
            public List<Parameter> Created { get; } = new List<Parameter>();
            public List<IParameterUpdateCommand> Updated { get; } = new List<IParameterUpdateCommand>();
            public ICommandHandler<IParameterUpdateCommand> UpdateParameter => this;
            public void Create(Parameter model, bool bypassSolutionLock = false) => Created.Add(model);
            public void Handle(IParameterUpdateCommand command) => Updated.Add(command);
        }

        private static string Run(string code, Parameters parameters = null, CancellationToken cancellationToken = default)
            => Run(new DorlavexConnectCustomAction(parameters ?? new Parameters(), code), cancellationToken);

        private static string Run(ICSharpCodePackage package, CancellationToken cancellationToken = default)
        {
            // The engine type is fetched by name from the assembly that defines ICSharpCodePackage
            // and closed over that interface; the true argument makes a missing type throw instead
            // of returning null.
            var engineType = typeof(ICSharpCodePackage).Assembly
                .GetType("Dorlavex.Master.Helpers.CodeExecution.CSharpExecutionEngine`1", true)
                .MakeGenericType(typeof(ICSharpCodePackage));
            // Nonpublic binding lets a constructor of any access be used; the test's ApiFactory is
            // passed so scripts get the stub API.
            var engine = Activator.CreateInstance(engineType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { null, null, new ApiFactory(), false }, null);
            var output = new List<string>();
            try
            {
                engineType.GetMethod("Run").Invoke(engine, new object[] { package, cancellationToken, (OutputDelegate)(o => output.Add(o)) });
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps whatever Run throws in TargetInvocationException; rethrowing
                // the inner exception with ExceptionDispatchInfo keeps its type and stack trace,
                // so Assert.Throws sees the original exception.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return string.Concat(output);
        }

        [Fact]
        public void Code_is_compiled_and_run_with_the_api()
        {
            var parameters = new Parameters();
            // The script uses Enumerable with only System.Text imported, so the test relies on
            // System.Linq being open to scripts; Range(1, 3) appends "123".
            var output = Run(
                "using System.Text;\n" +
                "var sb = new StringBuilder();\n" +
                "foreach (var i in Enumerable.Range(1, 3)) sb.Append(i);\n" +
                "Output(sb.ToString() + \" \" + Parameter.Get(\"Region\"));\n" +
                "Parameter.Set(\"Done\", true);",
                parameters);

            Assert.Equal("123 North", output);
            Assert.Equal("True", parameters.Values["Done"]);
        }

        [Fact]
        public void A_custom_action_reads_and_writes_its_stored_parameters()
        {
            var context = new ParameterContext();
            // Action 8 also has a Region, with West, so reading North shows that only action 7's
            // rows are used.
            var stored = new InMemoryDbSet<EFParameter>(
                new EFParameter { ID = 1, CustomActionID = 7, Name = "Region", Type = "Text", Value = "North" },
                new EFParameter { ID = 2, CustomActionID = 7, Name = "When", Type = "Date Time", Value = null },
                new EFParameter { ID = 3, CustomActionID = 8, Name = "Region", Type = "Text", Value = "West" });
            var when = new DateTime(2024, 3, 1, 13, 30, 0);
            // The script reads Region, updates Region and When, which are both stored for action
            // 7, and sets Count, which action 7 does not have.
            var action = GeneralCSharpCustomAction.FromCustomAction(7, stored, context, new Dictionary<string, object>(),
                "Output(Parameter.Get(\"Region\"));\n" +
                "Parameter.Set(\"Region\", \"South\");\n" +
                "Parameter.Set(\"When\", new DateTime(2024, 3, 1, 13, 30, 0));\n" +
                "Parameter.Set(\"Count\", 5);");

            Assert.Equal("North", Run(action));

            // Updates arrive as Region then When, the order in which the script set them.
            Assert.Equal(new[] { "Region", "When" }, context.Updated.Select(c => c.InboundModel.Name));
            Assert.Equal("South", context.Updated[0].InboundModel.Value);
            // The stored text parses back to the DateTime the script set, so dates are written in
            // a form DateTime.Parse can read.
            Assert.Equal(when, DateTime.Parse(context.Updated[1].InboundModel.Value));
            Assert.All(context.Updated, c => Assert.Equal(7, c.InboundModel.CustomActionID));
            var created = Assert.Single(context.Created);
            // A parameter the action lacks is created as Text, with the integer stored as "5" and
            // tied to action 7.
            Assert.Equal(("Count", "Text", "5", 7), (created.Name, created.Type, created.Value, created.CustomActionID));
        }

        [Fact]
        public void A_compile_error_names_the_line_of_the_code()
        {
            var ex = Assert.Throws<InvalidOperationException>(() => Run("Output(1);\nint x = \"text\";"));
            // The error must cite the second line of the script, where a string is assigned to an
            // int, so positions are counted in the user's own text.
            Assert.Contains("(2,", ex.Message);
        }

        [Fact]
        public void An_exception_in_the_code_reaches_the_caller()
        {
            var ex = Assert.Throws<ArgumentException>(() => Run("throw new ArgumentException(\"bad input\");"));
            Assert.Equal("bad input", ex.Message);
        }

        [Fact]
        public void A_cancelled_run_stops()
        {
            using (var source = new CancellationTokenSource())
            {
                // The token is cancelled before Run starts, so even a one-line script must end
                // with OperationCanceledException.
                source.Cancel();
                Assert.Throws<OperationCanceledException>(() => Run("Output(1);", cancellationToken: source.Token));
            }
        }
    }
}
