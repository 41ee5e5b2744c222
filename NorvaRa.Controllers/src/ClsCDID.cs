namespace NorvaRa.Controllers
{
    /// <summary>
    /// The program's CDID as the client posts it to the e-invoice delete (a JSON object whose
    /// CDIDValue is the number as text).
    /// </summary>
    public class ClsCDID
    {
        public string CDIDValue { get; set; }
    }
}
