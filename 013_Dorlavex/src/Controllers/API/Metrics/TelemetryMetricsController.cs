/*
 * Sends a telemetry command to the DorlavexLogger call for its metric, which is picked by the
 * command's metric name.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Loggers;
using Dorlavex.Master.Contexts;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Metrics
{
  public class TelemetryMetricsHandler : ICommandHandler<TelemetryMetricsHandlerCommand>
  {
    public void Handle(TelemetryMetricsHandlerCommand command)
    {
      // Names must match exactly, including case. Only a financial statement export passes Details
      // on.
      switch (command.MetricName)
      {
        case "VISUALISE_DIALOG_OPENED":
          DorlavexLogger.VisualiseDialogOpen(command.AppContext, command.UserAgent, command.UserGuid);
          break;

        case "FINANCIAL_STATEMENT_EXPORTED":
          DorlavexLogger.FinancialStatementExportedLog(command.AppContext, command.UserAgent, command.UserGuid,
            command.Details);
          break;

        case "COLUMN_BUILDER_DIALOG_OPENED":
          DorlavexLogger.ColumnBuilderDialogAccessed(command.AppContext, command.UserAgent, command.UserGuid);
          break;

        // Any other name, null included, throws, so callers must send one of the three names
        // above.
        default:
          throw new Exception("Unknown Metric");
      }
    }
  }

  public class TelemetryMetricsHandlerCommand
  {
    public AppContext AppContext { get; set; }
    public IDictionary<string, object> Details { get; set; }
    public string UserAgent { get; set; }
    public string MetricName { get; set; }
    public string UserGuid { get; set; }
  }
}
