/*
 * Serves as a value key that groups measure selections by measure type, restriction condition,
 * measure name and dimension. Two identifiers are equal when all four match, so identifiers can
 * key dictionaries and sets. Instances are built only through the two factories, which fix the
 * measure type.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    /// <summary>
    /// Identifies a selection for a measure and provides a unique identifier.
    /// </summary>
    internal class MeasureSelectionIdentifier
    {
        /// <summary>
        /// The fourth argument becomes MeasureName and the third becomes MeasureDimension. Both
        /// factories pass the dimension third and the name fourth, the reverse of their own
        /// parameter order.
        /// </summary>
        MeasureSelectionIdentifier(MeasureType measureType,
                                   RestrictionCondition condition,
                                   string measureDimension,
                                   string countMeasureDimension)
        {
            Condition = condition;
            MeasureDimension = measureDimension;
            MeasureName = countMeasureDimension;
            MeasureType = measureType;
        }

        public MeasureType MeasureType { get; }
        public RestrictionCondition Condition { get; }
        public string MeasureName { get; }
        public string MeasureDimension { get; }

        public static MeasureSelectionIdentifier ForMeasure(RestrictionCondition condition,
                                                            string measureName,
                                                            string measureDimension)
            => new MeasureSelectionIdentifier(MeasureType.Standard, condition, measureDimension, measureName);

        public static MeasureSelectionIdentifier ForCountMeasure(RestrictionCondition condition,
                                                                 string measureName,
                                                                 string measureDimension) =>
            new MeasureSelectionIdentifier(MeasureType.CountMeasure,
                                           condition,
                                           measureDimension,
                                           measureName);

        /// <summary>
        /// Null or any other type yields false; the strings are compared with ==, which is ordinal
        /// and case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as MeasureSelectionIdentifier;
            return other != null
                && MeasureType == other.MeasureType
                && Condition == other.Condition
                && MeasureName == other.MeasureName
                && MeasureDimension == other.MeasureDimension;
        }

        /// <summary>
        /// Mixes the same four members that Equals compares, so equal identifiers always hash
        /// alike. The default comparer hashes null strings without throwing, and overflow wraps in
        /// the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1738000258;
            hashCode = hashCode * -1521134295 + MeasureType.GetHashCode();
            hashCode = hashCode * -1521134295 + Condition.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MeasureName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MeasureDimension);
            return hashCode;
        }
    }
}
