/*
 * Turns lexer callbacks into a queue of tokens using a small state machine. Each callback loads a
 * type and value into the shared builder and then raises an event. HandleEvent finds the table row
 * for the current state and that event, moves to the row's next state and lets the row's action
 * append a token from the builder. A minus at the start or after an operator is held back and
 * folded into the next term, while after a term or a closing parenthesis it becomes an ordinary
 * operator.
 */
using Dorlavex.Query.QueryProcessing.Expressions.Lexers;

namespace Dorlavex.Query.QueryProcessing.Expressions.Tokenizers
{
    using System;
    using System.Collections.Generic;
    using Builders;

    public class Tokenizer : ITokenCollector
    {
        private IBuilder Builder { get; }

        /// <summary>
        /// State carries across callbacks and is reset by Start, so each new expression starts in
        /// the initial state.
        /// </summary>
        private TokenizerState State { get; set; }

        /// <summary>
        /// This is the builder's own queue, so the next Start resets it through Builder.Reset.
        /// </summary>
        public Queue<Token> Result => Builder.Result;

        public Tokenizer(IBuilder builder)
        {
            Builder = builder;
            State = TokenizerState.Initial;
        }

        /// <summary>
        /// Must be called before each expression, since the constructor sets the state but does not
        /// reset the builder.
        /// </summary>
        public void Start()
        {
            Builder.Reset();
            State = TokenizerState.Initial;
        }

        /// <summary>
        /// An opening parenthesis raises the generic Operator event, so it is accepted anywhere an
        /// operator is, including right after a term.
        /// </summary>
        public void OpenParen()
        {
            Builder.SetType(TokenType.OpenParen);
            Builder.SetValue("(");
            HandleEvent(TokenizerEvent.Operator);
        }

        /// <summary>
        /// Accepted only after a term or another closing parenthesis; at the start, after an
        /// operator or after a held minus, no row matches and HandleEvent throws.
        /// </summary>
        public void ClosedParen()
        {
            Builder.SetType(TokenType.ClosedParen);
            Builder.SetValue(")");
            HandleEvent(TokenizerEvent.ClosedParen);
        }

        public void Asterisk()
        {
            Builder.SetType(TokenType.AsteriskSlashPercentage);
            Builder.SetValue("*");
            HandleEvent(TokenizerEvent.Operator);
        }

        public void Slash()
        {
            Builder.SetType(TokenType.AsteriskSlashPercentage);
            Builder.SetValue("/");
            HandleEvent(TokenizerEvent.Operator);
        }

        public void Plus()
        {
            Builder.SetType(TokenType.PlusMinus);
            Builder.SetValue("+");
            HandleEvent(TokenizerEvent.Operator);
        }

        /// <summary>
        /// Raises its own Minus event so the table can tell unary from binary use. For "-3*2",
        /// Minus moves Initial to NegativeNumber with no token, Term "3" emits a negative term, "*"
        /// emits an operator, "2" emits a term and End emits the end token.
        /// </summary>
        public void Minus()
        {
            Builder.SetType(TokenType.PlusMinus);
            Builder.SetValue("-");
            HandleEvent(TokenizerEvent.Minus);
        }

        public void Circumflex()
        {
            Builder.SetType(TokenType.Circumflex);
            Builder.SetValue("^");
            HandleEvent(TokenizerEvent.Operator);
        }

        public void Percentage()
        {
            Builder.SetType(TokenType.AsteriskSlashPercentage);
            Builder.SetValue("%");
            HandleEvent(TokenizerEvent.Operator);
        }

        /// <summary>
        /// Sets only the value; the token kind comes from whichever Add method the matching row
        /// calls. Two terms in a row throw, because the Term state has no Term row.
        /// </summary>
        public void Term(string term)
        {
            Builder.SetValue(term);
            HandleEvent(TokenizerEvent.Term);
        }

        /// <summary>
        /// Uses the Operator event, so it is accepted in every state except NegativeNumber.
        /// </summary>
        public void End()
        {
            Builder.SetType(TokenType.End);
            HandleEvent(TokenizerEvent.Operator);
        }

        /// <summary>
        /// Linear scan in which the first match wins; each state and event pair appears at most
        /// once, so row order does not matter. The state is updated before the action runs.
        /// </summary>
        private void HandleEvent(TokenizerEvent type)
        {
            foreach (var transition in Transitions)
            {
                if (transition.CurrentState == State && transition.Event == type)
                {
                    State = transition.NextState;
                    transition.Action?.Invoke(Builder);
                    return;
                }
            }

            // Reached for any pair missing from the table, for example "--" or "-(", since
            // NegativeNumber accepts only a term.
            throw new InvalidOperationException($"Invalid event: {type} for current state: {State}");
        }

        /// <summary>
        /// Thirteen rows keyed by state and event. Rows with a null action change the state without
        /// emitting a token, which is how a pending minus waits for its term.
        /// </summary>
        private static readonly Transition[] Transitions =
        {
            new Transition(
                TokenizerState.Initial,
                TokenizerEvent.Operator,
                TokenizerState.Operator,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.Initial,
                TokenizerEvent.Term,
                TokenizerState.Term,
                builder => builder.AddTermToken()),

            new Transition(
                TokenizerState.Initial,
                TokenizerEvent.Minus,
                TokenizerState.NegativeNumber,
                null),

            new Transition(
                TokenizerState.Operator,
                TokenizerEvent.Term,
                TokenizerState.Term,
                builder => builder.AddTermToken()),

            new Transition(
                TokenizerState.Operator,
                TokenizerEvent.Operator,
                TokenizerState.Operator,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.Operator,
                TokenizerEvent.Minus,
                TokenizerState.NegativeNumber,
                null),

            new Transition(
                TokenizerState.Term,
                TokenizerEvent.Minus,
                TokenizerState.Operator,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.Term,
                TokenizerEvent.Operator,
                TokenizerState.Operator,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.Term,
                TokenizerEvent.ClosedParen,
                TokenizerState.ClosedParen,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.ClosedParen,
                TokenizerEvent.Operator,
                TokenizerState.Operator,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.ClosedParen,
                TokenizerEvent.Minus,
                TokenizerState.Operator,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.ClosedParen,
                TokenizerEvent.ClosedParen,
                TokenizerState.ClosedParen,
                builder => builder.AddOperatorToken()),

            new Transition(
                TokenizerState.NegativeNumber,
                TokenizerEvent.Term,
                TokenizerState.Term,
                builder => builder.AddNegativeTermToken())
        };
    }
}
