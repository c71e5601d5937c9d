using NLog;

using GraphQL.Execution;

using System.Diagnostics;
using System.Threading.Tasks;

using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.API
{
  /// <summary>
  /// Wraps each executed GraphQL operation in an Activity from the shared tracing source.
  /// </summary>
  public class TracingActivityListener : DocumentExecutionListenerBase
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private static Activity _activity;

    /// <inheritdoc/>
    public override Task BeforeExecutionAsync(IExecutionContext context)
    {
      // The field is static, so a second start while one is open only logs and keeps the first.
      if (_activity != null)
      {
        Logger.Error("Unexpected additional call to BeforeExecutionAsync");
        return Task.CompletedTask;
      }

      var operationType = context.Operation.Operation.ToString().ToLowerInvariant();
      var operationName = context.Operation.Name?.StringValue;
      // "query GetProject" for a named operation, just "query" for an unnamed one.
      var activityName = operationName == null ? operationType : operationType + " " + operationName;

      // StartActivity returns null when nothing listens to the source, hence the null-conditional
      // below.
      _activity = Tracing.ActivitySource.StartActivity(activityName);

      _activity?
        .SetTag("graphql.operation.type", operationType)
        .SetTag("graphql.operation.name", operationName)
        .SetTag("graphql.document", context.Document.Source.ToString());

      return Task.CompletedTask;
    }


    /// <inheritdoc/>
    public override Task AfterExecutionAsync(IExecutionContext context)
    {
      // Disposing ends the activity and records its duration; clearing lets the next operation
      // start one.
      _activity?.Dispose();
      _activity = null;
      return Task.CompletedTask;
    }
  }
}
