using System;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Picks the normalizer by the data type code: "UI" Guid, "X" excluded, B Boolean, D date,
    /// N, M and F numbers, and text for T, U, C, P and anything else.
    /// </summary>
    public class DataNormalizerFactory : IDataNormalizerFactory
    {
        /// <summary>
        /// With truncateText, text is cut to the length its type allows (the server, where a
        /// user-defined type may be narrower than the data); without it text is kept whole (the
        /// sync client, whose column widths are set after the data is read).
        /// </summary>
        public DataNormalizerFactory(bool truncateText)
        {
            TextNormalizer = new TextDataNormalizer(truncateText);
        }

        private TextDataNormalizer TextNormalizer { get; }

        private static readonly IDataNormalizer GuidNormalizer = new GuidDataNormalizer();
        private static readonly IDataNormalizer ExcludedNormalizer = new ExcludedDataNormalizer();
        private static readonly IDataNormalizer BooleanNormalizer = new BooleanDataNormalizer();
        private static readonly IDataNormalizer DateNormalizer = new DateDataNormalizer();
        private static readonly IDataNormalizer NumberNormalizer = new NumberDataNormalizer();

        public IDataNormalizer GetNormalizerForDataType(string dataType)
        {
            if (string.IsNullOrEmpty(dataType))
            {
                throw new ArgumentException("A data type is required.", nameof(dataType));
            }

            if (dataType.Equals("UI", StringComparison.OrdinalIgnoreCase))
            {
                return GuidNormalizer;
            }

            switch (char.ToUpperInvariant(dataType[0]))
            {
                case 'X':
                    return ExcludedNormalizer;
                case 'B':
                    return BooleanNormalizer;
                case 'D':
                    return DateNormalizer;
                case 'N':
                case 'M':
                case 'F':
                    return NumberNormalizer;
                default:
                    return TextNormalizer;
            }
        }
    }
}
