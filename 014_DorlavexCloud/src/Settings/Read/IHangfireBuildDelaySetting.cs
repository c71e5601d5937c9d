using System;
using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Cloud.Settings.Read
{
	/// <summary>
	/// How long a queued database build waits before it starts.
	/// </summary>
	public interface IHangfireBuildDelaySetting : IDorlavexSetting<TimeSpan>
	{
	}
}
