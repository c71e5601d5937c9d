/*
 * Serves custom action history: one entry, a paged list for one custom action, and comment
 * updates. The list maps each record to ApiCustomActionHistory and then flags the newest entry,
 * but only while its code still matches the custom action's current code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts.Histories;
using Dorlavex.Master.Models.History;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.Histories
{
  [RoutePrefix("api/custom-action-histories")]
  public class CustomActionHistoriesController : BaseApiController
  {
    public class CommentPatch
    {
      public string Comment { get; set; }
    }

    /// <summary>
    /// Listing shape. UserID goes through the UserId identifier converter, and IsLatest stays false
    /// unless ApplyLatestFlag sets it.
    /// </summary>
    public class ApiCustomActionHistory
    {
      public int ID { get; set; }
      public int CustomActionID { get; set; }
      public string Username { get; set; }
      [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))] public int UserID { get; set; }
      public string Comment { get; set; }
      public DateTime ModifiedOn { get; set; }
      public bool IsLatest { get; set; }
    }

    public CustomActionHistoriesController(ICustomActionHistoryContext customActionHistoryContext)
    {
      CustomActionHistoryContext = customActionHistoryContext;
    }

    private ICustomActionHistoryContext CustomActionHistoryContext { get; }

    /// <summary>
    /// Returns the stored record as it is, without the listing's IsLatest flag or identifier
    /// converter.
    /// </summary>
    [HttpGet]
    [Route("{id}")]
    public CustomActionHistory GetByID(int id)
    {
      return CustomActionHistoryContext.GetByID(id);
    }

    [HttpGet]
    [Route("~/api/custom-actions/{customActionID}/custom-action-histories")]
    public IEnumerable<ApiCustomActionHistory> GetAllForCustomAction(
      int customActionID,
      [FromUri] PageRequest request)
    {
      // With no sort column, the newest changes come first; a sort column chosen by the client
      // keeps the client's own SortDescending.
      if (request.SortColumn == null)
      {
        request.SortColumn = "ModifiedOn";
        request.SortDescending = true;
      }

      var customAction = AppContext.Master.CustomActions.GetByID(customActionID, false);
      var response = CustomActionHistoryContext.GetAllForCustomAction(request, customActionID);
      // TotalCount covers all matching histories, not just this page.
      AddEnumerableHeaders(response.TotalCount);

      var currentCode = customAction.Code;
      var apiHistories = response.Results.Select(ContextToApi);

      return ApplyLatestFlag(customActionID, apiHistories, currentCode);
    }

    [HttpPut]
    [Route("{historyID}")]
    public CustomActionHistory PatchComment(int historyID, [FromBody] CommentPatch patch)
    {
      // The comment is written first and the record is then read again, so the reply shows the
      // stored state after the change.
      CustomActionHistoryContext.PatchCustomActionHistoryComment(historyID, patch.Comment);
      return CustomActionHistoryContext.GetByID(historyID);
    }

    private IEnumerable<ApiCustomActionHistory> ApplyLatestFlag(int customActionID,
      IEnumerable<ApiCustomActionHistory> apiHistories, string currentCode)
    {
      var latestHistory = CustomActionHistoryContext.GetLatestForCustomActionID(customActionID);

      // An entry is flagged only when the newest history's code equals the current code. If the
      // action has changed since, or the newest entry is on another page, no entry is flagged.
      // Select is lazy, so the flag is set when the result is enumerated.
      return latestHistory != null && latestHistory.Code.Equals(currentCode)
        ? apiHistories.Select(hist =>
        {
          if (hist.ID == latestHistory.ID)
            hist.IsLatest = true;
          return hist;
        })
        : apiHistories;
    }

    private ApiCustomActionHistory ContextToApi(CustomActionHistory customAction)
    {
      var output = new ApiCustomActionHistory();
      output.CopyProperties(customAction);
      return output;
    }
  }
}
