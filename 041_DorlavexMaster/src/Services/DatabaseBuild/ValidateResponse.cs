/*
 * Collects the validation findings for a design in five lists and turns them into a verdict and a
 * message. IsValidDesign is true only when all five lists are empty. InvalidDesignErrorMessage
 * builds a sequence of optional lines: a general header, then for each non-empty list a heading
 * followed by one line per entry. Choose drops the empty ones, and the rest are joined with CRLF.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Services.DatabaseBuild
{
	public class ValidateResponse
	{
		public List<DataItems> MissingDataItems { get; set; } = new List<DataItems>();
		public List<string> MissingMappings { get; set; } = new List<string>();
		/// <summary>
		/// Has no setter, unlike the other lists, so callers can only add to the existing list.
		/// </summary>
		public List<string> StructuralErrors { get; } = new List<string>();
		public List<string> UnmappedDimensions { get; set; } = new List<string>();
		public List<string> DimensionNamesMissingTitles { get; set; } = new List<string>();
		public bool IsValidDesign =>
			!MissingDataItems.Any()
			&& !MissingMappings.Any()
			&& !StructuralErrors.Any() 
			&& !UnmappedDimensions.Any()
			&& !DimensionNamesMissingTitles.Any();

		public string InvalidDesignErrorMessage
		{
			get
			{
				// Example: a single missing mapping "X" yields "Database cannot be built.",
				// "Mappings missing:" and "X" on three lines. A valid design yields an empty
				// string.
				var messageParts = new List<Maybe<string>>{IsValidDesign ? Maybe<string>.None : Maybe<string>.From("Database cannot be built.")}
					.Concat(MissingDataItemsMessageParts)
					.Concat(MissingMappingsMessageParts)
					.Concat(StructuralErrorMessageParts)
					.Concat(UnmappedDimensionMessageParts)
					.Concat(DimensionsMissingTitlesMessageParts)
					.Choose();

				return string.Join("\r\n", messageParts);
			}
		}

		/// <summary>
		/// Each item is shown as its name followed by its sourceName in single quotes inside
		/// parentheses.
		/// </summary>
		private IEnumerable<Maybe<string>> MissingDataItemsMessageParts =>
			new List<Maybe<string>> {MissingDataItems.Any() ? Maybe<string>.From("Data items missing:"): Maybe<string>.None}.Concat(
				MissingDataItems.Select(di => Maybe.From(di.name + " (source: '" + di.sourceName + "')")));

		private IEnumerable<Maybe<string>> MissingMappingsMessageParts =>
			new List<Maybe<string>> {MissingMappings.Any() ? Maybe<string>.From("Mappings missing:"): Maybe<string>.None}.Concat(
				MissingMappings.Select(m => Maybe.From(m)));

		private IEnumerable<Maybe<string>> StructuralErrorMessageParts =>
			new List<Maybe<string>> {StructuralErrors.Any() ? Maybe<string>.From("Design structure errors:") : Maybe<string>.None}.Concat(
				StructuralErrors.Select(m => Maybe.From(m)));
		private IEnumerable<Maybe<string>> UnmappedDimensionMessageParts =>
			new List<Maybe<string>> { UnmappedDimensions.Any() ? Maybe<string>.From("Dimensions Unmapped:") : Maybe<string>.None }.Concat(
				UnmappedDimensions.Select(m => Maybe.From(m)));
		private IEnumerable<Maybe<string>> DimensionsMissingTitlesMessageParts =>
			new List<Maybe<string>> { DimensionNamesMissingTitles.Any() ? Maybe<string>.From("Dimensions Missing Titles:") : Maybe<string>.None }.Concat(
				DimensionNamesMissingTitles.Select(m => Maybe.From(m)));
	}
}
