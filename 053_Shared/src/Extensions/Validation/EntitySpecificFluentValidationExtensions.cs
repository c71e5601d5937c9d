using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using FluentValidation;
using Shared.Models;

namespace Shared.Extensions.Validation
{
    public static class EntitySpecificFluentValidationExtensions
    {
        public static IRuleBuilderOptions<T, string> IsUnique<T, E>(this IRuleBuilderInitial<T, string> builder, DbSet<E> currentList, Expression<Func<E, string>> valueGetter)
            where T : IIdentifiable where E : class, IIdentifiable
        {
            return builder.Must((o, value, context) =>
                {
                    // Stored records equal to the validated object are skipped. The rule passes
                    // only when no remaining record's value equals the given one. On failure the
                    // message key is "NOT_UNIQUE".
                    var query = currentList.Where(i => !Equals(i, o));
                    var valueFunc = valueGetter.Compile();
                    return query.All(i => !Equals(valueFunc(i), value));
                })
                .WithMessage("NOT_UNIQUE");
        }
    }
}
