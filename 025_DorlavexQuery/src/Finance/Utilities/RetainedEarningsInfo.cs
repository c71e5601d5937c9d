using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.Finance.Utilities
{
    /// <summary>
    /// Holds information required to locate the retained earnings in the dataset.
    /// </summary>
    /// <param name="Dimension">
    /// The retained earnings dimension, or null if it isn't set.
    /// </param>
    /// <param name="EntityToAccountCode">
    /// Maps an entity to its associated account code. Entities are cost centres, divisions etc.
    /// </param>
    /// <param name="DefaultAccountCode">
    /// A default account code for cases where entities don't have one assigned to it, such as when the
    /// Account dimension isn't assigned.
    /// </param>
    /// <param name="AccountCodeToDimensionNameToDimensionEntity">
    /// The first nested dictionary is used to map an account code to the remaining dimensions. These inner
    /// dictionaries map dimension names to DimensionEntities which wrap entities. For example, if there is
    /// an account code 6760, and the remaining dimensions are Division, Department, and Cost Centres, then
    /// then the outer dictionary maps 6760 -> a dictionary containing the mappings Division -> DimensionEntity,
    /// Department -> DimensionEntity, and Cost Centres -> DimensionEntity.
    ///
    /// If the Retained Earnings Dimension is set, there are multiple possible accounts that could represent
    /// a user's retained earnings account. For example, a profit-and-loss dataset might be grouped by Account,
    /// department, and division. Although the Account dimension is flat, multiple dimensions could be mapped
    /// to an account; for example account code 6000 might be mapped to Division 1 and Department X, while
    /// account 6050 might be mapped to Division 2 and Department Y. This would be represented as 
    /// `[6000 => [Division, Department], 6050 => [Division, Department]]`. I.e. there'd be two dimension names
    /// mapped to two dimension entities.
    ///
    /// If the dimension isn't set, there is only flat dimension which would result in 
    /// `[6000 => [Account, X], 6050 => [Account, Y]]`.
    /// </param>
    public record RetainedEarningsInfo(string Dimension, IDictionary<string, string> EntityToAccountCode,
        string DefaultAccountCode,
        IDictionary<string, IDictionary<string, DimensionEntity>> AccountCodeToDimensionNameToDimensionEntity)
    {
        public ICollection<string> AccountDimensions =>
            AccountCodeToDimensionNameToDimensionEntity.First().Value.Keys;

        /// <summary>
        /// A null Dimension means the flat layout, one account code per entity.
        /// </summary>
        public bool IsSingleAccountCode() => Dimension == null;
    }
}
