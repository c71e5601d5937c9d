/*
 * Turns a calculation expression into tokens and then into keyword and function-call statements,
 * recording error messages instead of throwing. The constructor runs both passes: Tokenise splits
 * the text by character class into _tokens, then BuildSyntaxTree walks them, hands each run from
 * '[' to the next ']' to ParseToKeywordEnd, and records as an error any other token that is not
 * whitespace, a number, a round bracket, an operator or a reserved name. Only bracketed statements
 * reach the public properties.
 */
using Dorlavex.FS.Calculation.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlavex.FS.Calculation.Expressions
{
    /// <summary>
    /// Each pattern is one character class and is only tested against one-character strings; '.'
    /// counts as numeric, so "1.2.3" stays a single Numeric token.
    /// </summary>
    internal class RegexPatterns
    {
        internal static readonly Regex WhitespacePattern = new Regex(@"\s");
        internal static readonly Regex NumericPattern = new Regex(@"[\d\.]");
        internal static readonly Regex StartingKeywordPattern = new Regex(@"[\[]");
        internal static readonly Regex NamePattern = new Regex(@"[a-zA-Z]");
        internal static readonly Regex OpeningBracketPattern = new Regex(@"[\(]");
        internal static readonly Regex ClosingBracketPattern = new Regex(@"[\)]");
        internal static readonly Regex EndingKeywordPattern = new Regex(@"[\]]");
        internal static readonly Regex OperatorsPattern = new Regex(@"[\+\-\*\/]");
        internal static readonly Regex ParameterSeparator = new Regex(@"[,]");
    }

    public class ExpressionParser
    {
        #region Constructor
        /// <summary>
        /// All parsing happens here, so the properties can be read as soon as construction returns;
        /// a null expression fails in Tokenise when its Length is read.
        /// </summary>
        public ExpressionParser(string expression)
        {
            _expression = expression;

            Tokenise();
            BuildSyntaxTree();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns null, not an empty sequence, when no error was recorded, so callers must check
        /// for null before enumerating.
        /// </summary>
        public IEnumerable<string> Errors { get { return _errors; } }
        /// <summary>
        /// Bare reserved names such as CashAtStart and plain numbers never appear here, because
        /// BuildSyntaxTree does not turn them into statements.
        /// </summary>
        public IEnumerable<string> Parameters => _statements?.Where(statement => statement is KeywordStatement || statement is FunctionCallStatement).Select(statement => statement.Content).Distinct() ?? Array.Empty<string>();
        public IEnumerable<FunctionCallStatement> FunctionCalls => _statements?.Where(statement => statement is FunctionCallStatement).Select(statement => statement as FunctionCallStatement) ?? Array.Empty<FunctionCallStatement>();
        public IEnumerable<KeywordStatement> Keywords => _statements?.Where(statement => statement is KeywordStatement).Select(statement => statement as KeywordStatement) ?? Array.Empty<KeywordStatement>();
        #endregion

        #region Private Static Methods

        /// <summary>
        /// Returns the TokenType of the current character in query
        /// </summary>
        private static (TokenType type, bool isNew) MatchCharacterToTokenType(TokenType state, char character)
        {
            // isNew tells Tokenise to close the current token; it is true whenever the type
            // differs from the previous character's.
            TokenType tokenType;

            string characterString = character.ToString();

            // Order of priority really shouldn't matter here as all the patterns are mutually exclusive (double checking a few times won't hurt anyway)

            if (RegexPatterns.WhitespacePattern.IsMatch(characterString))
            {
                tokenType = TokenType.Whitespace;
                return (tokenType, state != tokenType);
            }

            if (RegexPatterns.NumericPattern.IsMatch(characterString))
            {
                tokenType = TokenType.Numeric;
                return (tokenType, state != tokenType);
            }

            if (RegexPatterns.StartingKeywordPattern.IsMatch(characterString))
            {
                tokenType = TokenType.StartingKeyword;
                return (tokenType, state != tokenType);
            }

            if (RegexPatterns.NamePattern.IsMatch(characterString))
            {
                tokenType = TokenType.Name;
                return (tokenType, state != tokenType);
            }

            if (RegexPatterns.OpeningBracketPattern.IsMatch(characterString))
            {
                tokenType = TokenType.OpeningBracket;
                // Round brackets always start a new token, so "((" gives two OpeningBracket
                // tokens, while "++" or "]]" merge into one token.
                return (tokenType, true);
            }

            if (RegexPatterns.ClosingBracketPattern.IsMatch(characterString))
            {
                tokenType = TokenType.ClosingBracket;
                return (tokenType, true);
            }

            if (RegexPatterns.EndingKeywordPattern.IsMatch(characterString))
            {
                tokenType = TokenType.EndingKeyword;
                return (tokenType, state != tokenType);
            }

            if (RegexPatterns.OperatorsPattern.IsMatch(characterString))
            {
                tokenType = TokenType.Operator;
                return (tokenType, state != tokenType);
            }

            if (RegexPatterns.ParameterSeparator.IsMatch(characterString))
            {
                tokenType = TokenType.ParamSeparator;
                return (tokenType, state != tokenType);
            }

            // Exception for unknown symbols/words
            // Any unknown symbols that aren't FS keywords are going to be varnames eventually so we use TokenType.Name here
            tokenType = TokenType.Name;
            // Characters outside every pattern, such as '_', become Name, so "a_b" is one Name
            // token, whereas "a1" splits into Name "a" and Numeric "1".
            return (tokenType, state != tokenType);
        }

        /// <summary>
        /// The list is created on first use, so _errors stays null until something fails;
        /// BuildSyntaxTree and Errors both depend on that null.
        /// </summary>
        private void AddError(string error)
        {
            if (_errors == null)
            {
                _errors = new List<string>();
            }

            _errors.Add(error);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Tokenise the expression
        /// </summary>
        private void Tokenise()
        {
            // Example: "[a]+12" gives "[" StartingKeyword, "a" Name, "]" EndingKeyword, "+"
            // Operator, "12" Numeric; an empty expression gives no tokens.
            _tokens = new List<ExpressionToken>();

            var contentBuilder = new System.Text.StringBuilder();
            TokenType state = TokenType.Unknown;

            for (int i = 0; i < _expression.Length; i++)
            {
                char currentCharacter = _expression[i];
                var (type, isNew) = MatchCharacterToTokenType(state, currentCharacter);

                // True only for the first character, when the builder is still empty, so nothing
                // is emitted yet.
                if (state == TokenType.Unknown)
                {
                    state = type;
                }

                // If the new character has a different token type, we know our previous gathered value
                // contained our complete token, add to our token stack and reset content of our content builder
                // If it's the same, we know we've got a complete word and we shouldn't add it to our token stack yet
                if (contentBuilder.Length > 0 && isNew)
                {
                    // state still holds the previous character's type here, so the finished token
                    // keeps its own type rather than the new character's.
                    _tokens.Add(new ExpressionToken(contentBuilder.ToString(), state));

                    contentBuilder = new System.Text.StringBuilder();
                    contentBuilder.Append(currentCharacter);
                }
                else
                {
                    contentBuilder.Append(currentCharacter);
                }

                state = type;
            }

            // Since there is no terminating character we add the remaining contentBuilder into the token stack
            if (state != TokenType.Unknown)
            {
                // Skipped only for an empty expression, since state leaves Unknown at the first
                // character.
                _tokens.Add(new ExpressionToken(contentBuilder.ToString(), state));
            }
        }

        private void BuildSyntaxTree()
        {
            // When this is skipped, _statements stays null and the public properties fall back to
            // empty sequences.
            if (_errors == null)
            {
                _statements = new List<ExpressionStatement>();

                for (int i = 0; i < _tokens.Count; ++i)
                {
                    ExpressionToken token = _tokens[i];

                    if (token.Type == TokenType.StartingKeyword)
                    {
                        // ParseToKeywordEnd returns the index of the closing ']', so the loop's
                        // ++i resumes just after it instead of rechecking the inner tokens as bare
                        // names.
                        i = ParseToKeywordEnd(i);
                    }
                    else if (token.Type != TokenType.Whitespace &&
                              token.Type != TokenType.Numeric &&
                              token.Type != TokenType.OpeningBracket &&
                              token.Type != TokenType.ClosingBracket &&
                              token.Type != TokenType.Operator &&
                              !ReservedKeywordsForCalculations.Contains(token.Content)
                              )
                    {
                        // Bare names pass only when they equal CashAtStart or CashAtEnd exactly,
                        // case included; a ']' or ',' outside brackets also lands here. Scanning
                        // continues, so one expression can report several errors.
                        AddError("Unexpected token: " + token.Content);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers tokens from a '[' up to the first EndingKeyword token, then tries keyword before
        /// function call on the whole run, brackets included.
        /// </summary>
        private int ParseToKeywordEnd(int startingPosition)
        {
            var partialStatementTokens = new List<ExpressionToken>();

            int i = startingPosition;
            for (; i < _tokens.Count; ++i)
            {
                partialStatementTokens.Add(_tokens[i]);

                if (_tokens[i].Type == TokenType.EndingKeyword)
                {

                    if (KeywordStatement.ExpressionTokensAreAKeyword(partialStatementTokens))
                    {
                        _statements.Add(new KeywordStatement(partialStatementTokens));
                    }
                    else if (FunctionCallStatement.ExpressionTokensAreAFunction(partialStatementTokens))
                    {
                        _statements.Add(new FunctionCallStatement(partialStatementTokens));
                    }
                    else
                    {
                        AddError("Invalid keyword or function call'"
                            + string.Join("",
                            partialStatementTokens
                                .Select(tkn => tkn.Content))
                            + "'");
                    }

                    // Returning the ']' index lets BuildSyntaxTree skip past the run.
                    return i;
                }
            }

            // Reached when no ']' follows; i now equals _tokens.Count, which also ends the
            // caller's loop.
            AddError("Expected closing bracket for: '" + string.Join("", partialStatementTokens.Select(tkn => tkn.Content)) + "'");
            return i;
        }
        #endregion

        #region Private Static Members
        /// <summary>
        /// A new list is built on every access, and List.Contains compares ordinally and
        /// case-sensitively.
        /// </summary>
        private static List<string> ReservedKeywordsForCalculations
        {
            get
            {
                return new List<string>() { "CashAtStart", "CashAtEnd" };
            }
        }
        #endregion

        #region Private Members
        private string _expression;
        private List<ExpressionToken> _tokens;
        private List<ExpressionStatement> _statements;
        private IList<string> _errors;
        #endregion
    }
}
