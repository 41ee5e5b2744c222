using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An item of a note (CDNNotesJs).
    /// </summary>
    public class CDNItemsJs
    {
        public int num { get; set; }
        public CDNItemDetJs itm_det { get; set; }
    }
}
