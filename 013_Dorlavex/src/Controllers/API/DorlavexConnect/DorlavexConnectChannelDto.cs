/*
 * Shapes a DorlavexConnectChannel for the API as its name, support link and default branch, which
 * CopyProperties copies over from the model.
 */
using System;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectChannelDto
  {
    public string Name { get; set; }
    public Uri SupportUri { get; set; }
    public string DefaultBranch { get; set; }

    public static DorlavexConnectChannelDto FromModel(DorlavexConnectChannel model)
    {
      var output = new DorlavexConnectChannelDto();
      output.CopyProperties(model);
      return output;
    }
  }
}
