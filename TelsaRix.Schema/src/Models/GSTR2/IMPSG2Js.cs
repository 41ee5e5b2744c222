namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 import of services line (imp_s): the invoice, its place of supply, one row per invoice
    /// and rate.
    /// </summary>
    public class IMPSG2Js
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal ival { get; set; }
        public string pos { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
        public string elg { get; set; }
    }
}
