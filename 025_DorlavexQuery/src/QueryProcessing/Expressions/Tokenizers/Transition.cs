/*
 * One immutable row of the tokenizer's state table: the state and event it matches, the state to
 * move to, and an optional builder action.
 */
namespace Dorlavex.Query.QueryProcessing.Expressions.Tokenizers
{
    using System;

    public class Transition
    {
        public TokenizerState CurrentState { get; }
        public TokenizerEvent Event { get; }
        public TokenizerState NextState { get; }
        /// <summary>
        /// Null means the transition only changes state.
        /// </summary>
        public Action<IBuilder> Action { get; }

        public Transition(TokenizerState currentState, TokenizerEvent @event, TokenizerState nextState, Action<IBuilder> action)
        {
            CurrentState = currentState;
            Event = @event;
            NextState = nextState;
            Action = action;
        }
    }
}
