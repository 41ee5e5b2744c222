namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An amended credit/debit note: the note with the original's number, date and type.
    /// </summary>
    public class CdnraNote : CdnrNote
    {
        public string ontnum { get; set; }
        public string ontdt { get; set; }
        public string onttyp { get; set; }
    }
}
