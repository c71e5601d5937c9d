/*
 * Translates the domain MappingType into the CoreServices enum of the same name, with one case per
 * member.
 */
using System;
using CoreServicesMappingType = Dorlavex.Rebates.CoreServices.MappingType;

namespace Dorlavex.Rebates.Domain.Entities {
	public static class MappingTypeExtensions {
		public static CoreServicesMappingType ToCoreServicesType(this MappingType value) {
			// Any value without a case, such as an integer cast to the enum, throws
			// ArgumentOutOfRangeException instead of mapping silently.
			switch (value) {
				case MappingType.Branch:
					return CoreServicesMappingType.Branch;
				case MappingType.Scalar:
					return CoreServicesMappingType.Scalar;
				case MappingType.Stream:
					return CoreServicesMappingType.Stream;
				default:
					throw new ArgumentOutOfRangeException(nameof(value), $"Unknown mapping type value {value}");
			}
		}
	}
}
