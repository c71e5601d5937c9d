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
                    // The stored record with the validated object's ID is skipped. The rule passes
                    // only when no remaining record's value equals the given one. On failure the
                    // message key is "NOT_UNIQUE".
                    var query = currentList.AsEnumerable().Where(i => i.ID != o.ID);
                    var valueFunc = valueGetter.Compile();
                    return query.All(i => !Equals(valueFunc(i), value));
                })
                .WithMessage("NOT_UNIQUE");
        }
    }
}
