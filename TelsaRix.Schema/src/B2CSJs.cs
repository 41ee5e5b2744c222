namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The GSTR-1 screen's name for the B2CS line's type ("OE" or "E").
    /// </summary>
    public partial class B2CSJs
    {
        public string OType { get => typ; set => typ = value; }
    }
}
