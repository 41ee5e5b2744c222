namespace DradeVel.DataStructs
{
    /// <summary>
    /// Keeps the portal identity, keys and timing for one session.
    /// </summary>
    public class SessionInfo
    {
        public string sGSTN { get; set; }
        public string sGSTNUserName { get; set; }

        public string Appkeyhex { get; set; }
        public string sAuthtoken { get; set; }
        public string sSecurekey { get; set; }

        /// <summary>
        /// The time fields are longs or ints with no unit set here, so every reader and writer must
        /// use the same encoding.
        /// </summary>
        public int iNumberofvisits { get; set; }
        public long iCreationDateTime { get; set; }
        public int iExpiryTimeMinutes { get; set; }
        public long iExpiryDateTime { get; set; }
        public long iDateTimeofLastAccess { get; set; }

        //1.GST Intializing
        //2.Get Details from Portal
        //3.Authentication
        //4.GSTR-1
        //5.GSTR-2A
        //6.GST-2
        //7.GSTR-3B
        //8.PAYMENT
        //9.ITC LEDGER
        //10.RET 1A (After Authentication - Save / Reset and Submit)
        //12.SETTELMENT REPORT OF COLLECTIONS
        public int iAPIType { get; set; }
    }
}
