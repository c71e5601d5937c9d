/*
 * Turns a DorlavexConnectPrivateResource into an API object holding a name and an allowed flag,
 * which CopyProperties fills from the model.
 */
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectActionDto
  {
    public string Name { get; set; }
    public bool IsAllowed { get; set; }

    public static DorlavexConnectActionDto FromModel(DorlavexConnectPrivateResource model)
    {
      var output = new DorlavexConnectActionDto();
      output.CopyProperties(model);
      return output;
    }
  }
}
