/*
 * A serializable choice of how an output value is computed: none yet, a fixed amount, or a
 * percentage on gross, nett or line nett, each labelled by [Description].
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum OutputCalculation
    {
        /// <summary>
        /// PleaseSelect is 0 and therefore the default.
        /// </summary>
        [Description("Please Select...")]
        PleaseSelect = 0,
        [Description("Amount")]
        Amount,
        [Description("Percentage on Gross")]
        PercentageonGross,
        [Description("Percentage on Nett")]
        PercentageonNett,
        [Description("Percentage on Line Nett")]
        PercentageonLineNett
    }
}
