/*
 * Names user-level settings by string constants and groups some of them into two HashSets,
 * HiddenSettings and UserConfigurableSettings, which are built once when the class is initialized.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Constants;

public static class UserSettings {
	/// <summary>
	/// Several values equal SystemSettings keys under different constant names;
	/// FEATURE_ENABLE_GENIE and SystemSettings.FEATURE_GENIE both hold "Feature_Genie".
	/// </summary>
	public const string LOG_QUERY = "LogQuery";
	public const string DEFAULT_VIEW = "UserDefaultView";
	public const string REACT_HOMEPAGE = "UserReactHomepage";
	public const string FEATURE_NEW_NAVIGATION = "Feature_NewNavigation";
	public const string FEATURE_ENABLE_GENIE = "Feature_Genie";
	public const string SIDE_NAV_MENU_EXPANDED = "SideNavMenuExpanded";
	public const string TRAN_COUNT = "TranCount";
	public const string DYNAMIC_LOGO_PATH = "DynamicLogoPath";
	public const string DYNAMIC_LOGO_COLLAPSED_PATH = "DynamicLogoCollapsedPath";
	public const string CHART_ROW_LIMIT = "ChartRowLimit";
	public const string LANGUAGE = "Language";
	/// <summary>
	/// Lower-case "debug", unlike SystemSettings.DEBUG's "Debug"; the two differ under ordinal
	/// comparison.
	/// </summary>
	public const string DEBUG = "debug";
	public const string FS_USER_STYLE_SETTINGS = "UserFSStylePreference";
	public const string EXCHANGE_RATES_SYNC_CONFIG = "ExchangeRatesSyncConfig";
	public const string CAN_ADMINISTER_CONNECTORS = "CanAdministerConnectors";

	/// <summary>
	/// FS_USER_STYLE_SETTINGS belongs to both this set and UserConfigurableSettings. Membership
	/// tests are case-sensitive.
	/// </summary>
	public static IReadOnlyCollection<string> HiddenSettings = new HashSet<string> {
		LANGUAGE,
		FS_USER_STYLE_SETTINGS,
		LOG_QUERY
	};

	public static IReadOnlyCollection<string> UserConfigurableSettings = new HashSet<string> {
		DEFAULT_VIEW,
		REACT_HOMEPAGE,
		FS_USER_STYLE_SETTINGS,
		EXCHANGE_RATES_SYNC_CONFIG,
		FEATURE_NEW_NAVIGATION,
		SIDE_NAV_MENU_EXPANDED
	};
}
