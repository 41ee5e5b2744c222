namespace FControls
{
    /// <summary>
    /// One option of an option message: its caption and the message shown under it.
    /// </summary>
    public class CHeaderMessage
    {
        public string strHeader;
        public string strMessage;

        public CHeaderMessage(string strHeader, string strMessage)
        {
            this.strHeader = strHeader;
            this.strMessage = strMessage;
        }
    }
}
