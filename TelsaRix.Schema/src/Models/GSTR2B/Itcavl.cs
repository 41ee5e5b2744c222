namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// ITC available, by the statement's sections.
    /// </summary>
    public class Itcavl
    {
        public Nonrevsup nonrevsup { get; set; }
        public Isdsup isdsup { get; set; }
        public Revsup revsup { get; set; }
        public Imports imports { get; set; }
        public Othersup othersup { get; set; }
    }
}
