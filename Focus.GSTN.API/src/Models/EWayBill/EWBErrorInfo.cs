namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// One error of an answer: its code and text.
    /// </summary>
    public class EWBErrorInfo
    {
        public string code { get; set; }
        public string desc { get; set; }
    }
}
