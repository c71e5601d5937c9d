/*
 * Maps a DorlavexConnectBranch to an API object with its name, update time and two schema strings.
 * FromModel leaves all the filling to CopyProperties.
 */
using System;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectBranchDto
  {
    public string Name { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public string ConfigurationSchema { get; set; }
    public string ParameterSchema { get; set; }

    public static DorlavexConnectBranchDto FromModel(DorlavexConnectBranch model)
    {
      var output = new DorlavexConnectBranchDto();
      output.CopyProperties(model);
      return output;
    }
  }
}
