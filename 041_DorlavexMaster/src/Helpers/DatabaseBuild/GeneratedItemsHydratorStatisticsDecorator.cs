/*
 * Wraps another generated-items hydrator and logs how long the whole hydration took. It logs the
 * elapsed time on both success and failure.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NLog;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

class GeneratedItemsHydratorStatisticsDecorator : IGeneratedItemsHydrator
{
	private static readonly ILogger __logger = LogManager.GetCurrentClassLogger();
	private readonly IGeneratedItemsHydrator _decoratee;

	public GeneratedItemsHydratorStatisticsDecorator(IGeneratedItemsHydrator decoratee)
	{
		_decoratee = decoratee;
	}

	public void HydrateProjectItems(IEnumerable<int> projectItemIds)
	{
		var timer = Stopwatch.StartNew();

		try
		{
			_decoratee.HydrateProjectItems(projectItemIds);
			__logger.Info("Hydrated generated items in {Elapsed}.", timer.Elapsed);
		}
		catch (System.Exception ex)
		{
			__logger.Error(ex, "Failed to hydrate generated items in {Elapsed}.", timer.Elapsed);
			// The failure is logged with its elapsed time and then rethrown unchanged, so callers
			// still see the original exception.
			throw;
		}
	}
}
