using System.Collections.Generic;
using Shared.Validation;

namespace Dorlavex.FS.Validation
{
    /// <summary>
    /// Collection-wide rules for a collection that replaces the stored one.
    /// </summary>
    public interface IUpdateOrReplaceModelCollectionValidator<TModel>
        where TModel : class
    {
        List<Message> ValidateAndReturnMessages(IEnumerable<TModel> models);
    }
}
