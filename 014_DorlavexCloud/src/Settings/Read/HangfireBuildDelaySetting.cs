/*
 * Reads HangfireBuildDelaySeconds as a whole number of seconds, with a default text of "0".
 */
using Dorlavex.Master.Settings;
using System;

namespace Dorlavex.Cloud.Settings.Read
{
	public class HangfireBuildDelaySetting : DorlavexCloudSetting<TimeSpan>, IHangfireBuildDelaySetting
	{
		public static readonly TimeSpan NO_DELAY = TimeSpan.Zero;

		public HangfireBuildDelaySetting(ICloudGlobalSettingValueProvider cloudSettingsRepository) : base(cloudSettingsRepository, "HangfireBuildDelaySeconds") { }

		/// <summary>
		/// Text that doesn't parse as an integer gives NO_DELAY: "30" gives 30 seconds, while "1.5"
		/// or "abc" gives zero.
		/// </summary>
		public override TimeSpan TypedValue => int.TryParse(Value, out int delay) ? TimeSpan.FromSeconds(delay) : NO_DELAY;

		protected override string DefaultValue => "0";
	}
}
