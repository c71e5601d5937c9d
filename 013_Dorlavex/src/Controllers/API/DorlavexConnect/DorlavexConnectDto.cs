/*
 * Converts DorlavexConnect records to and from their API form, parsing the stored schedule and
 * listing the other records that this one triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Models;

namespace Dorlavex.Controllers.API.DorlavexConnect
{
  public class DorlavexConnectDto
  {
    public int ID { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public DateTimeOffset? NextRun { get; set; }
    public Schedule Schedule { get; set; }
    public int? SolutionID { get; set; }
    public List<DorlavexConnectMiniDto> TriggeredBy { get; set; }

    public static DorlavexConnectDto FromModel(Master.Models.DorlavexConnect model,
      IEnumerable<Master.Models.DorlavexConnect> allModels)
    {
      var output = new DorlavexConnectDto();
      // Schedule is kept out of the generic copy because the model holds it in serialized form,
      // and the next line parses it instead.
      output.CopyProperties(model, null, new List<string> { "Schedule" });
      output.Schedule = Schedule.FromJson(model.Schedule);
      // Takes every record in allModels whose parsed schedule has Trigger equal to this ID. For
      // example, ID 5 lists each record whose schedule has Trigger 5; a null parse result never
      // matches.
      output.TriggeredBy = allModels
        .Where(dorlavexConnect => Schedule.FromJson(dorlavexConnect.Schedule)?.Trigger == model.ID)
        .Select(dorlavexConnect => new DorlavexConnectMiniDto { ID = dorlavexConnect.ID, Name = dorlavexConnect.Name })
        .ToList();
      return output;
    }

    /// <summary>
    /// Sends back only ID, Name, Description and the re-serialized Schedule, so NextRun, SolutionID
    /// and TriggeredBy are dropped and a null Schedule stays null.
    /// </summary>
    public Master.Models.DorlavexConnect ToModel()
    {
      return new Master.Models.DorlavexConnect
        { ID = ID, Name = Name, Description = Description, Schedule = Schedule?.ToJson() };
    }
  }
}
