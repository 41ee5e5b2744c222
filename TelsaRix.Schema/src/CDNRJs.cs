using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The registered notes in the nested form the GSTR-1 screen builds.
    /// </summary>
    public partial class CDNRJs
    {
        public List<CDNNotesJs> nt { get; set; }
    }
}
