namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 8 of GSTR-9: other input tax credit details.
    /// </summary>
    public class Table8
    {
        public Taxes itc_inwd_supp { get; set; }
        public Taxes itc_nt_availd { get; set; }
        public Taxes itc_nt_eleg { get; set; }
        public Taxes iog_taxpaid { get; set; }
    }
}
