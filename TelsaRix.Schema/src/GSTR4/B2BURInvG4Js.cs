/*
 * Holds the GSTR4 unregistered-supplier invoice list and a flat, attribute-free row form of it.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class B2BUR
    {
        [Required]
        [Display(Name = "Invoice Details")]
        public System.Collections.Generic.List<B2BURInv> inv { get; set; }
    }

    /// <summary>
    /// Puts invoice fields and one item's rate and amounts side by side in a single row. pos is an
    /// int, so a code like "07" is held as 7, and amounts are double rather than decimal.
    /// </summary>
    public class B2BURG4Js
    {
        public int VType { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public int pos { get; set; }
        public string rchrg { get; set; }
        public string sply_ty { get; set; }
        public int num { get; set; }
        public double rt { get; set; }
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
