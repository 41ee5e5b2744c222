/*
 * Holds one summary row of rate-wise tax totals as plain serializable properties, with no methods
 * or shared state.
 */
using System;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    [Serializable]
    public partial class B2CSJs
    {
        /// <summary>
        /// Flattened summary row with no validation attributes.
        /// </summary>
        public string flag { get; set; }
        public string chksum { get; set; }

        public string sply_ty { get; set; }
        public string typ { get; set; }
        public string etin { get; set; }
        public string pos { get; set; }

        /// <summary>
        /// Unlike B2CLJs, this row carries CGST and SGST amounts beside IGST and cess; each decimal
        /// defaults to 0, so an unset amount looks like zero.
        /// </summary>
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
    }
}
