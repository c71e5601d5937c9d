/*
 * Holds the optional part expressions shared by the FROMPARTS functions and exposes the ones that
 * are set as children. Every slot starts empty, and each subclass constructor fills only the slots
 * its SQL function takes, so Children reflects exactly that subset.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public abstract class DateAndTimePartsFunction : DateAndTimeFunction
    {
        /// <summary>
        /// Slots are protected and mutable so subclass constructors can assign them; an
        /// SQLExpression converts implicitly into a filled Maybe on assignment.
        /// </summary>
        protected Maybe<SQLExpression> _yearExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _monthExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _dayExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _hourExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _minuteExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _secondsExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _millisecondsExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _fractionsExpression = Maybe<SQLExpression>.None;
        protected Maybe<SQLExpression> _precisionExpression = Maybe<SQLExpression>.None;

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // Children follow a fixed order, year through precision, whatever the
                // constructor's parameter order; empty slots are skipped, so DateFromPartsFunction
                // yields three children.
                if (_yearExpression.HasValue)
                    yield return _yearExpression.Value;

                if (_monthExpression.HasValue)
                    yield return _monthExpression.Value;

                if (_dayExpression.HasValue)
                    yield return _dayExpression.Value;

                if (_hourExpression.HasValue)
                    yield return _hourExpression.Value;

                if (_minuteExpression.HasValue)
                    yield return _minuteExpression.Value;

                if (_secondsExpression.HasValue)
                    yield return _secondsExpression.Value;

                if (_millisecondsExpression.HasValue)
                    yield return _millisecondsExpression.Value;

                if (_fractionsExpression.HasValue)
                    yield return _fractionsExpression.Value;

                if (_precisionExpression.HasValue)
                    yield return _precisionExpression.Value;
            }
        }
    }
}
