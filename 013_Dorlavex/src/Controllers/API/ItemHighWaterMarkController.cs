/*
 * Exposes high-water-mark and row-count statistics for items, forwarding every call unchanged to
 * the injected finder. Each route has a GET form and a POST form; the POST form adds a list of
 * HwmFilterDto read from the body, and the C# overloads share a name, so the HTTP verb tells them
 * apart.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/items")]
	public class ItemHighWaterMarkController : BaseApiController
	{
		public ItemHighWaterMarkController(IItemHighWaterMarkFinder itemHighWaterMarkFinder)
		{
			ItemHighWaterMarkFinder = itemHighWaterMarkFinder;
		}

		IItemHighWaterMarkFinder ItemHighWaterMarkFinder { get; }

		[HttpGet]
		[Route("statistics/high-water-mark/preview")]
		public string GetHighWaterMarkForPreview(string sourceName, string itemName, string colName)
		{
			return ItemHighWaterMarkFinder.GetHighWaterMark(sourceName, itemName, colName);
		}

		[HttpPost]
		[Route("statistics/high-water-mark/preview")]
		public string GetHighWaterMarkForPreview(string sourceName, string itemName, string colName, [FromBody] List<HwmFilterDto> hwmFilters)
		{
			return ItemHighWaterMarkFinder.GetHighWaterMark(sourceName, itemName, colName, hwmFilters);
		}

		[HttpGet]
		[Route("{itemID}/statistics/high-water-mark")]
		public string GetHighWaterMark(int itemID)
		{
			return ItemHighWaterMarkFinder.GetHighWaterMark(itemID);
		}

		[HttpPost]
		[Route("{itemID}/statistics/high-water-mark")]
		public string GetHighWaterMark(int itemID, [FromBody] List<HwmFilterDto> hwmFilters)
		{
			return ItemHighWaterMarkFinder.GetHighWaterMark(itemID, hwmFilters);
		}

		[HttpGet]
		[Route("{itemID}/statistics/row-count-at-max-hwm")]
		public int GetRowCountAtMaxHighWaterMark(int itemID)
		{
			return ItemHighWaterMarkFinder.GetRowCountAtMaxHighWaterMark(itemID);
		}

		[HttpPost]
		[Route("{itemID}/statistics/row-count-at-max-hwm")]
		public int GetRowCountAtMaxHighWaterMark(int itemID, [FromBody] List<HwmFilterDto> hwmFilters)
		{
			return ItemHighWaterMarkFinder.GetRowCountAtMaxHighWaterMark(itemID, hwmFilters);
		}
	}
}
