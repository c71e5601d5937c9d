using NLog;

using GraphQL.Execution;

using System.Diagnostics;
using System.Runtime.CompilerServices;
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

    private static readonly ConditionalWeakTable<IExecutionContext, Activity> _activities =
      new ConditionalWeakTable<IExecutionContext, Activity>();

    /// <inheritdoc/>
    public override Task BeforeExecutionAsync(IExecutionContext context)
    {
      // Activities are kept per execution context; a second start for the same context only logs
      // and keeps the first.
      if (_activities.TryGetValue(context, out _))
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
      var activity = Tracing.ActivitySource.StartActivity(activityName);
      _activities.Add(context, activity);

      activity?
        .SetTag("graphql.operation.type", operationType)
        .SetTag("graphql.operation.name", operationName)
        .SetTag("graphql.document", context.Document.Source.ToString());

      return Task.CompletedTask;
    }


    /// <inheritdoc/>
    public override Task AfterExecutionAsync(IExecutionContext context)
    {
      // Disposing ends the activity and records its duration; removing it releases the entry for
      // this context.
      if (_activities.TryGetValue(context, out var activity))
      {
        activity?.Dispose();
        _activities.Remove(context);
      }
      return Task.CompletedTask;
    }
  }
}
