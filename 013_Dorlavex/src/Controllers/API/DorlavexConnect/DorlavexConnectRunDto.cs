/*
 * Builds the API view of a DorlavexConnectRun, which adds a version number from a separate lookup
 * and shows the job status as an integer.
 */
using System;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectRunDto
  {
    public int ID { get; set; }
    public int Version { get; set; }
    public string ActualBranch { get; set; }
    public string ActualChannel { get; set; }
    public DateTimeOffset JobSubmitted { get; set; }
    public DateTimeOffset? JobStarted { get; set; }
    public DateTimeOffset? JobFinished { get; set; }
    public int JobStatus { get; set; }
    public string JobMessage { get; set; }

    public static DorlavexConnectRunDto FromModel(DorlavexConnectRun model, IDorlavexConnectVersionContext versionContext)
    {
      var output = new DorlavexConnectRunDto();
      output.CopyProperties(model, null, new[] { "JobStatus" });
      // Version is not stored on the run; it comes from the version record found by
      // DorlavexConnectVersionID, one lookup per converted run.
      output.Version = versionContext.GetByIDOrThrow(model.DorlavexConnectVersionID).Version;
      // JobStatus was kept out of the copy above and is set here by a cast, so the API sees its
      // numeric value.
      output.JobStatus = (int)model.JobStatus;
      return output;
    }
  }
}
