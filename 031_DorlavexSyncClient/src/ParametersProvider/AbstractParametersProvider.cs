/*
 * Base class for parameter providers that expand {{name}} placeholders in text, using the
 * parameters a subclass returns from GetParameters. Two compiled regexes, one for unmasked names
 * and one for masked names, and a case-insensitive map from name to value are built on first use.
 * They stay cached until Invalidate clears them. ApplyParameters repeats whole passes so that
 * values which contain placeholders are also expanded, and throws once the pass limit is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    public abstract class AbstractParametersProvider : IParametersProvider
    {
        /// <summary>
        /// Used when a kind of parameter has no entries. Built from zero names, the pattern would
        /// be {{()}}, which matches a literal {{}} and then looks up an empty name in the map.
        /// </summary>
        private static Regex NeverMatchingRegex { get; } = new Regex("^(?!x)x", RegexOptions.Compiled);

        private const int PARAMETER_RECURSION_LIMIT = 10;
        
        private Regex _unmaskedParameterRegex;
        private Regex _maskedParameterRegex;
        private Dictionary<string, string> _parametersByName;

        /// <summary>
        /// Unmasked names are replaced before masked ones in each pass. When includeMaskedParams is
        /// false, masked placeholders stay as literal {{name}} text.
        /// </summary>
        public string ApplyParameters(string input, bool includeMaskedParams = true)
        {
            var inputWithParametersApplied = input;
            var retryCount = 0;
            bool replacedParametersInCurrentPass;
            do
            {
                replacedParametersInCurrentPass = false;

                inputWithParametersApplied = UnmaskedParameterRegex.Replace(inputWithParametersApplied, match =>
                {
                    replacedParametersInCurrentPass = true;
                    return ParametersByName[match.Groups[1].Value];
                });

                if (includeMaskedParams)
                {
                    inputWithParametersApplied = MaskedParameterRegex.Replace(inputWithParametersApplied, match =>
                    {
                        replacedParametersInCurrentPass = true;
                        return ParametersByName[match.Groups[1].Value];
                    });
                }

                // The pass that finds nothing to replace also counts toward the limit. A value
                // nested eight levels deep needs nine passes and succeeds. Nine levels would reach
                // a tenth pass and throw, and so does any cycle, such as a whose value contains
                // {{b}} while b's value contains {{a}}.
                retryCount++;
                if (retryCount == PARAMETER_RECURSION_LIMIT)
                {
                    throw new ParameterRecursionDepthExceededException(input, inputWithParametersApplied, PARAMETER_RECURSION_LIMIT);
                }

            } while (replacedParametersInCurrentPass);

            return inputWithParametersApplied;
        }

        /// <summary>
        /// Must be called after the parameter set changes; otherwise later expansions keep using
        /// the stale names and values.
        /// </summary>
        public void Invalidate()
        {
            _unmaskedParameterRegex = null;
            _maskedParameterRegex = null;
            _parametersByName = null;
        }

        /// <summary>
        /// True for any {{ followed later by }}, even across lines and whether or not the name is
        /// known; for example "{{x" gives false.
        /// </summary>
        public static bool HasParameters(string input)
        {
            return Regex.IsMatch(input, @"{{(?s).*}}");
        }

        private Regex UnmaskedParameterRegex
        {
            get
            {
                return _unmaskedParameterRegex ?? (
                    _unmaskedParameterRegex = ConstructRegexFromParametersWhere(param => !param.IsMasked)
                );
            }
        }

        private Regex MaskedParameterRegex
        {
            get
            {
                return _maskedParameterRegex ?? (
                    _maskedParameterRegex = ConstructRegexFromParametersWhere(param => param.IsMasked)
                );
            }
        }

        private Dictionary<string, string> ParametersByName
        {
            get
            {
                // Names are compared without case, like the regexes. Two parameters whose names
                // differ only in case make ToDictionary throw on first use.
                return _parametersByName ?? (
                    _parametersByName = GetParameters().ToDictionary(param => param.Name, param => param.Value, StringComparer.InvariantCultureIgnoreCase)
                );
            }
        }

        private Regex ConstructRegexFromParametersWhere(Func<IParameter, bool> whereFilter)
        {
            if (!GetParameters().Where(whereFilter).Any())
            {
                return NeverMatchingRegex;
            }

            // Escaping makes regex metacharacters in names match literally, so a parameter named
            // a.b matches only {{a.b}}.
            var escapedParamNames = GetParameters().Where(whereFilter).Select(param => Regex.Escape(param.Name));
            var pattern = "{{(" + string.Join("|", escapedParamNames) + ")}}";
            return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public abstract IReadOnlyList<IParameter> GetParameters();
    }
}
