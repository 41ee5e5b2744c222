/*
 * A plain data holder with no logic: one flag string, five Taxes rows, two TRANSTaxes rows and a
 * list of OtherTaxes rows.
 */
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 7 of GSTR-9: input tax credit reversed and ineligible.
    /// </summary>
    public class Table7
    {
        public string flag { get; set; }
        public Taxes rule37 { get; set; }
        public Taxes rule39 { get; set; }
        public Taxes rule42 { get; set; }
        public Taxes rule43 { get; set; }
        public Taxes sec17 { get; set; }
        public TRANSTaxes revsl_tran1 { get; set; }
        public TRANSTaxes revsl_tran2 { get; set; }
        /// <summary>
        /// Unlike the fixed rows above, this holds any number of entries and stays null until set.
        /// </summary>
        public List<OtherTaxes> other { get; set; }
    }
}
