/*
 * Holds a company's registration and contact details, keyed by iId and iCDId. Everything else is a
 * plain string.
 */
namespace TelbeDex
{
    public class GSTIntegration
    {
        public int iId { get; set; }
        public int iCDId { get; set; }
        public string sUserName { get; set; }
        public string sContactPerson { get; set; }
        public string sMobileNo { get; set; }
        public string sPhoneNo { get; set; }
        /// <summary>
        /// sAddress and sAddress1 are separate properties with no link between them.
        /// </summary>
        public string sAddress { get; set; }
        /// <summary>
        /// sPIN is a string, so leading zeros are kept.
        /// </summary>
        public string sPIN { get; set; }
        public string sEmail { get; set; }
        public string sCompanyName { get; set; }
        public string sGSTIN { get; set; }
        public string sStateCode { get; set; }
        public string sCompDtlsPAN { get; set; }
        public string sAddress1 { get; set; }
        public string sCity { get; set; }
        public string sDistrict { get; set; }
    }
}
