using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master types that are looked up by kind.
    /// </summary>
    public enum MasterTypeId
    {
        AccountGroup,
        ProductGroup,
        /// <summary>The ingredient and allergen masters (their labels print by field); no source
        /// gives their master type ids: numbered on after MasterTypes.</summary>
        Ingredient = MasterTypes.BizPartner + 1,
        Allergen,
        /// <summary>006's inter-company mapping creates and maps products and units (their master types).</summary>
        Product = MasterTypes.Product,
        Units = MasterTypes.Unit
    }
}
