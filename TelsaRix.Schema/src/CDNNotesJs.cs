using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// A credit/debit note of the CDNR/CDNUR sections as the GSTR-1 screen builds it, with the invoice it adjusts and its items.
    /// </summary>
    public class CDNNotesJs
    {
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string ntty { get; set; }
        public string typ { get; set; }
        public string p_gst { get; set; }
        public string rsn { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        public List<CDNItemsJs> itms { get; set; }
    }
}
