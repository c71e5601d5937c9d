/*
 * Returns a collection of settings of a type implementing ISetting.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Settings
{
    public interface IReadableSettings<T> where T : ISetting
	{
		ICollection<T> GetSettings();
	}
}
