using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// To identify the Mandatory item type
    /// </summary>
    [Serializable]
    public enum SchemeMandatoryItemType
    {
        /// <summary>
        /// AllItems is 0 and therefore the default.
        /// </summary>
        [Description("All Items")]
        AllItems,
        [Description("Any One")]
        AnyOne
    }
}
