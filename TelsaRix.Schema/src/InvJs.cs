using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An invoice of the B2B section as the GSTR-1 screen (015's grdMainGSTR1.SaveJson) builds it, the nested form: its items under itms.
    /// </summary>
    public class InvJs
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string etin { get; set; }
        public string inv_typ { get; set; }
        public List<ItmsJs> itms { get; set; }
    }
}
