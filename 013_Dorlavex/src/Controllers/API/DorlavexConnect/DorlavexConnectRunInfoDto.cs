/*
 * A lighter run view that keeps the raw DorlavexConnectVersionID instead of resolving a version
 * number, so FromModel needs no version context.
 */
using System;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectRunInfoDto
  {
    public int ID { get; set; }
    public int DorlavexConnectVersionID { get; set; }
    public string ActualBranch { get; set; }
    public string ActualChannel { get; set; }
    public DateTimeOffset JobSubmitted { get; set; }
    public DateTimeOffset? JobStarted { get; set; }
    public DateTimeOffset? JobFinished { get; set; }
    public int JobStatus { get; set; }

    public static DorlavexConnectRunInfoDto FromModel(DorlavexConnectRunInfo model)
    {
      var output = new DorlavexConnectRunInfoDto();
      output.CopyProperties(model, null, new[] { "JobStatus" });
      // JobStatus is excluded from CopyProperties and written here as its integer value.
      output.JobStatus = (int)model.JobStatus;
      return output;
    }
  }
}
