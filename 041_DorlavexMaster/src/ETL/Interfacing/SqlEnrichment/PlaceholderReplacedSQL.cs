/*
 * Replaces bracketed database placeholders in a SQL string with the configured database names,
 * putting each name in brackets, and remembers the result after the first call to Value. ToString
 * returns the same text as Value.
 */
namespace Dorlavex.Master.ETL.Interfacing.SqlEnrichment
{
	public class PlaceholderReplacedSQL
	{
		private const string MASTER_PLACEHOLDER = "[MASTER]";
		private const string CRM_PLACEHOLDER = "[CRM]";
		private const string REBATES_PLACEHOLDER = "[REBATES]";
		private const string SYNC_PLACEHOLDER = "[SYNC]";

		private readonly ICoreDatabaseNames _databaseNames;
		private readonly string _stringWithPlaceHolder;
		/// <summary>
		/// Null until Value first runs. A null input also produces null here, so that case is
		/// worked out again on every call.
		/// </summary>
		private string _cachedValue;

		public PlaceholderReplacedSQL(string stringWithPlaceHolder, ICoreDatabaseNames databaseNames)
		{
			_stringWithPlaceHolder = stringWithPlaceHolder;
			_databaseNames = databaseNames;
		}

		public string Value()
		{
			if (_cachedValue != null)
			{
				return _cachedValue;
			}

			var replaced = _stringWithPlaceHolder;
			// Null or whitespace input comes back unchanged.
			if (!string.IsNullOrWhiteSpace(_stringWithPlaceHolder))
			{
				// The MASTER placeholder is always replaced. The other three are replaced only
				// when their name is non-blank, so "[CRM]" stays literal in the output when no CRM
				// database name is set.
				replaced = _stringWithPlaceHolder.Replace(MASTER_PLACEHOLDER, EscapeName(_databaseNames.MasterDatabaseName));

				if (!string.IsNullOrWhiteSpace(_databaseNames.SyncDatabaseName))
				{
					replaced = replaced.Replace(SYNC_PLACEHOLDER, EscapeName(_databaseNames.SyncDatabaseName));
				}

				if (!string.IsNullOrWhiteSpace(_databaseNames.CrmDatabaseName))
				{
					replaced = replaced.Replace(CRM_PLACEHOLDER, EscapeName(_databaseNames.CrmDatabaseName));
				}

				if (!string.IsNullOrWhiteSpace(_databaseNames.RebatesDatabaseName))
				{
					replaced = replaced.Replace(REBATES_PLACEHOLDER, EscapeName(_databaseNames.RebatesDatabaseName));
				}
			}

			return _cachedValue = replaced;
		}

		public override string ToString()
		{
			return Value();
		}

		private string EscapeName(string name)
		{
			// A name already wrapped in brackets is kept as is, while "Sales" becomes "[Sales]".
			if (name.StartsWith("[") && name.EndsWith("]"))
			{
				return name;
			}

			return $"[{name}]";
		}
	}
}
