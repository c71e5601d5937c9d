/*
 * Builds the API view of a DorlavexConnectBundle: author, help and logo links, description,
 * timestamps, and default channel and branch names. FromModel creates an empty DTO and lets
 * CopyProperties fill it from the model, with no field set by hand.
 */
using System;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectBundleDto
  {
    public string Name { get; set; }
    public string Author { get; set; }
    public Uri HelpUrl { get; set; }
    public string Description { get; set; }
    public Uri LogoUrl { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public string DefaultChannelName { get; set; }
    public string DefaultBranchName { get; set; }

    public static DorlavexConnectBundleDto FromModel(DorlavexConnectBundle model)
    {
      var output = new DorlavexConnectBundleDto();
      output.CopyProperties(model);
      return output;
    }
  }
}
