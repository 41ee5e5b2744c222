using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The document ranges of a nature of document in the nested form the GSTR-1 screen builds.
    /// </summary>
    public partial class DOCsJs
    {
        public List<DocsJs> docs { get; set; }
    }
}
