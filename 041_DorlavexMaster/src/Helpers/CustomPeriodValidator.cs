/*
 * Checks a custom period against existing ones for a unique name, an end after its start and no
 * overlap. Validate runs each private check, which returns a message or the default value for no
 * problem, and throws NotValidException if any message remains; GetValidationException runs the
 * same checks but returns that exception, or null when valid.
 */
namespace Dorlavex.Master.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Master.Entities;
    using Shared;
    using Shared.Exceptions;
    using Shared.Validation;

    public static class CustomPeriodValidator
    {
        /// <summary>
        /// Lets callers test validity without try/catch.
        /// </summary>
        public static NotValidException GetValidationException(CustomPeriod customPeriod, IEnumerable<CustomPeriod> existingCustomPeriods)
        {
            try
            {
                Validate(customPeriod, existingCustomPeriods);
                return null;
            }
            catch (NotValidException nve)
            {
                return nve;
            }
        }

        public static void Validate(CustomPeriod customPeriod, IEnumerable<CustomPeriod> existingCustomPeriods)
        {
            // Passing checks all yield the same default value, so they collapse into one set entry
            // that the next step removes.
            var messages = new HashSet<Message>()
            {
                ValidateUniqueNameAgainstExisting(customPeriod, existingCustomPeriods),
                ValidateEndDateIsAfterStartDate(customPeriod),
                ValidateNoOverlapWithExisting(customPeriod, existingCustomPeriods),
            };

            messages.Remove(default(Message));

            if (messages.Any())
            {
                throw new NotValidException(new Report("CustomPeriod", customPeriod.Name, messages.ToList()));
            }
        }

        private static Message ValidateEndDateIsAfterStartDate(CustomPeriod customPeriod)
        {
            // A date left at DateTime's default counts as unset, so the order check is skipped
            // rather than failed.
            if (customPeriod.EndAt == default(DateTime) || customPeriod.StartAt == default(DateTime))
            {
                return default(Message);
            }

            // Equal dates fail too: a start and end at the same moment gives a message.
            if (customPeriod.EndAt <= customPeriod.StartAt)
            {
                return new Message("EndAt", $"Moment '{customPeriod.Name}'s start date is after its end date.");
            }

            return default(Message);
        }

        private static Message ValidateNoOverlapWithExisting(CustomPeriod customPeriod, IEnumerable<CustomPeriod> existingCustomPeriods)
        {
            // Comparing ranges needs both dates set and at least one existing period.
            if (existingCustomPeriods == null || !existingCustomPeriods.Any() || customPeriod.EndAt == default(DateTime) || customPeriod.StartAt == default(DateTime))
            {
                return default(Message);
            }

            // An ID of 0 compares against every existing period; any other ID skips the entry with
            // that ID, so an edited period is not matched with itself. Exact matches are sought
            // first, then an existing period inside this one, then this one inside an existing
            // one; only these three results count as overlap, and the first hit names the reported
            // period.
            var periodOverlapping = existingCustomPeriods.FirstOrDefault(cp => (customPeriod.ID == 0 || cp.ID != customPeriod.ID) && DateRangeChecker.Check(customPeriod.StartAt, customPeriod.EndAt, cp.StartAt, cp.EndAt) == DateRangeResult.AEqualsB);

            if (periodOverlapping != null)
            {
                return new Message($"Moment '{customPeriod.Name}' overlaps with another moment '{periodOverlapping.Name}'");
            }

            periodOverlapping = existingCustomPeriods.FirstOrDefault(cp => (customPeriod.ID == 0 || cp.ID != customPeriod.ID) && DateRangeChecker.Check(customPeriod.StartAt, customPeriod.EndAt, cp.StartAt, cp.EndAt) == DateRangeResult.BInA);

            if (periodOverlapping != null)
            {
                return new Message($"Moment '{customPeriod.Name}' overlaps with another moment '{periodOverlapping.Name}'");
            }

            periodOverlapping = existingCustomPeriods.FirstOrDefault(cp => (customPeriod.ID == 0 || cp.ID != customPeriod.ID) && DateRangeChecker.Check(customPeriod.StartAt, customPeriod.EndAt, cp.StartAt, cp.EndAt) == DateRangeResult.AInB);

            if (periodOverlapping != null)
            {
                return new Message($"Moment '{customPeriod.Name}' overlaps with another moment '{periodOverlapping.Name}'");
            }

            return default(Message);
        }

        private static Message ValidateUniqueNameAgainstExisting(CustomPeriod customPeriod, IEnumerable<CustomPeriod> existingCustomPeriods)
        {
            if (existingCustomPeriods == null || !existingCustomPeriods.Any())
            {
                return default(Message);
            }

            // String equality is case-sensitive, so names differing only in case pass.
            if (existingCustomPeriods.Any(cp => cp.Name == customPeriod.Name && (customPeriod.ID == 0 || cp.ID != customPeriod.ID)))
            {
                return new Message(nameof(CustomPeriod.Name), $"Name '{customPeriod.Name}' is not unique.");
            }

            return default(Message);
        }
    }
}
