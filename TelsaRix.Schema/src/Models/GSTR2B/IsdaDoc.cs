namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An amended ISD document: the document with the original's type, number and date.
    /// </summary>
    public class IsdaDoc : IsdDoc
    {
        public string odoctyp { get; set; }
        public string odocnum { get; set; }
        public string odocdt { get; set; }
    }
}
