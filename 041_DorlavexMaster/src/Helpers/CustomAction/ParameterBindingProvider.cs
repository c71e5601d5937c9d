/*
 * Turns a custom action's parameter definitions into a name-to-value dictionary for execution.
 * Defaults come from each definition's Value. A user-supplied dictionary replaces that whole set
 * rather than merging with it. Bind then converts each entry according to its Type, filling
 * row-based parameters from a DataRow when one is given. Hidden placeholders are filled from the
 * user, the timestamp or the data provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using Dorlavex.Master.Models;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.CustomAction
{
	internal class ParameterBindingProvider
	{
		private readonly IQueryDataProvider dataProvider;
		private readonly IEnumerable<Parameter> integrationParameters;
		private readonly Dictionary<string, string> parametersDefaultValues;
		private readonly DateTime timestamp;
		private readonly string uploadFilesDirectory;
		private readonly Dictionary<string, string> userParameterValues;
		private readonly int userId;
		private readonly string userName;


		public ParameterBindingProvider(
			int userId,
			string userName,
			IEnumerable<Parameter> integrationParameters,
			DateTime timestamp,
			Dictionary<string, string> userParameterValues = null,
			string uploadFilesDirectory = null,
			IQueryDataProvider dataProvider = null)
		{
			this.userId = userId;
			this.userName = userName;
			this.integrationParameters = integrationParameters;
			this.timestamp = timestamp;
			this.uploadFilesDirectory = uploadFilesDirectory;
			this.dataProvider = dataProvider;

			if (userParameterValues != null)
			{
				// The copy means later changes to the caller's dictionary do not affect binding.
				this.userParameterValues = new Dictionary<string, string>(userParameterValues);
			}

			// Duplicate parameter names throw here, in the constructor, because ToDictionary
			// rejects repeated keys.
			parametersDefaultValues = this.integrationParameters.ToDictionary(p => p.Name, p => p.Value);
		}

		/// <summary>
		/// With user values present, a parameter missing from them throws KeyNotFoundException when
		/// Bind indexes it.
		/// </summary>
		public IDictionary<string, string> EffectiveValues =>
			userParameterValues == null
				? new ReadOnlyDictionary<string, string>(parametersDefaultValues)
				: new ReadOnlyDictionary<string, string>(userParameterValues);

		public IDictionary<string, string> EffectiveValuesWithSecrets
		{
			get
			{
				if (userParameterValues == null)
				{
					return new ReadOnlyDictionary<string, string>(parametersDefaultValues);
				}

				// Secret parameters always keep their stored values. For example, stored ApiKey=x
				// with a user-supplied ApiKey=y yields x; user values are kept only for names that
				// are not secret.
				var secretIntegrationParams = integrationParameters
					.Where(parameter => parameter.IsSecret)
					.ToDictionary(p => p.Name, p => p.Value);
				return new ReadOnlyDictionary<string, string>(secretIntegrationParams
					.Concat(userParameterValues.Where(param => !secretIntegrationParams.ContainsKey(param.Key)))
					.ToDictionary(p => p.Key, p => p.Value));
			}
		}

		public IDictionary<string, object> Bind(DataRow bindToDataRow = null, bool includeSecrets = false)
		{
			var dictionary = new Dictionary<string, object>();
			var effectiveValues = includeSecrets ? EffectiveValuesWithSecrets : EffectiveValues;

			foreach (var parameter in integrationParameters)
			{
				try
				{
					object value = null;
					switch (parameter.Type)
					{
						case "Date Time":
							// Parsing uses the current culture, and bad text throws into the catch
							// below.
							value = DateTime.Parse(effectiveValues[parameter.Name]);
							break;
						case "Property":
							// With no row, continue skips the parameter entirely, so it gets no
							// dictionary entry at all, not even a null.
							if (bindToDataRow == null)
							{
								continue;
							}

							// The column name comes from the definition's Value. Property Lookup
							// below instead takes it from the effective value.
							value = bindToDataRow[parameter.Value];
							break;
						case "Property Lookup":
							if (bindToDataRow == null)
							{
								continue;
							}

							// An empty lookup column name records the parameter with a null value.
							if (effectiveValues[parameter.Name].Length == 0)
							{
								break;
							}

							value = bindToDataRow[effectiveValues[parameter.Name]];
							break;
						case "Hidden":
							switch (parameter.Value)
							{
								case "@UserID":
									value = userId;
									break;
								case "@Username":
									value = userName;
									break;
								case "@Start":
									// Start and End use the data provider's moments when a
									// provider exists, otherwise the construction timestamp.
									value = dataProvider == null ? timestamp : dataProvider.DataStartMoment;
									break;
								case "@End":
									value = dataProvider == null ? timestamp : dataProvider.DataEndMoment;
									break;
								case "@QueryJSON":
									// These placeholders read EffectiveValues even when
									// includeSecrets is set.
									value = EffectiveValues.ValueOrDefault(parameter.Name);
									break;
								case "@DatabaseID":
									// Text that does not parse as an int, or a missing value,
									// binds as a null int?.
									value = int.TryParse(EffectiveValues.ValueOrDefault(parameter.Name), out int databaseId) ? databaseId : default(int?);
									break;
								case "@ProjectID":
									value = int.TryParse(EffectiveValues.ValueOrDefault(parameter.Name), out int projectId) ? projectId : default(int?);
									break;
								default:
									// Any other hidden value is passed through literally from the
									// definition.
									value = parameter.Value;
									break;
							}

							break;
						case "File":
							// An empty file name or no upload directory binds null.
							if (string.IsNullOrEmpty(effectiveValues[parameter.Name]) ||
								string.IsNullOrEmpty(uploadFilesDirectory))
							{
								break;
							}

							value = CombineWithinDirectory(uploadFilesDirectory, effectiveValues[parameter.Name]);
							break;
						default:
							// An empty or null effective value binds as null rather than an empty
							// string.
							if (!string.IsNullOrEmpty(effectiveValues[parameter.Name]))
							{
								value = effectiveValues[parameter.Name];
							}

							break;
					}

					dictionary.Add(parameter.Name, value);
				}
				catch (Exception)
				{
					// With only defaults, a failing parameter, such as a Date Time default of abc,
					// is dropped from the result. With user values, the same failure propagates to
					// the caller.
					if (userParameterValues != null)
					{
						throw;
					}
				}
			}

			return dictionary;
		}

		private static string CombineWithinDirectory(string baseDirectory, string relativePath)
		{
			var combined = Path.Combine(baseDirectory, relativePath);
			var basePath = Path.GetFullPath(baseDirectory)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(combined);

			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException($"The file '{relativePath}' is not within the upload directory.");
			}

			return combined;
		}
	}
}
