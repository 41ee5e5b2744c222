/*
 * Per-year switches, keyed by YearId, for billwise, batch, SMS, email, tag, multi-tag, POS and
 * negative-stock features, with an email send type id and a tag name.
 */
namespace DradeVel.DataStructs
{
    public class EnableLytepreferences
    {
        public int YearId { get; set; }
        public bool bBillwise { get; set; }
        public bool bBatch { get; set; }
        public bool bSMS { get; set; }
        public bool bEmail { get; set; }
        public bool bTAG { get; set; }
        public bool bMultiTAG { get; set; }
        public bool bEnablePOS { get; set; }
        public int iEmailSendType { get; set; }
        public string sTagname { get; set; }
        public bool bNegativestock { get; set; }

    }
}
