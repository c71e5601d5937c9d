/*
 * Moves DorlavexConnectVersion data between the model and the API by copying properties with
 * matching names in both directions, except that ToModel leaves out the version number and the
 * modification details.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectVersionDto
  {
    public int ID { get; set; }
    public int? PreviousVersionID { get; set; }
    public int DorlavexConnectID { get; set; }
    public int Version { get; set; }
    public string Comment { get; set; }
    public DateTimeOffset ModifiedAt { get; set; }

    /// <summary>
    /// ModifiedBy may be null and is read from and written to JSON through the UserId global
    /// identifier converter.
    /// </summary>
    [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
    public int? ModifiedBy { get; set; }

    public string ModifiedByName { get; set; }
    public string Channel { get; set; }
    public string Branch { get; set; }
    public string Bundle { get; set; }
    public string Configuration { get; set; }
    public string Parameters { get; set; }

    public static DorlavexConnectVersionDto FromModel(DorlavexConnectVersion model)
    {
      var output = new DorlavexConnectVersionDto();
      output.CopyProperties(model);
      return output;
    }

    public DorlavexConnectVersion ToModel()
    {
      var model = new DorlavexConnectVersion();
      // Version, ModifiedAt, ModifiedBy and ModifiedByName are listed so that they are not copied
      // from the DTO, which leaves those fields on the new model at their defaults.
      model.CopyProperties(this, null, new[] { "Version", "ModifiedAt", "ModifiedBy", "ModifiedByName" });
      return model;
    }
  }
}
