namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// ITC not available, by the statement's sections.
    /// </summary>
    public class Itcunavl
    {
        public Nonrevsup nonrevsup { get; set; }
        public Isdsup isdsup { get; set; }
        public Revsup revsup { get; set; }
        public Imports imports { get; set; }
        public Othersup othersup { get; set; }
    }
}
