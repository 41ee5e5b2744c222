/*
 * Holds company identity and dispatch address settings as plain properties.
 */
namespace TelbeDex
{
    public class EInvoicePreferencesData
    {
        public int iCDId { get; set; }
        public int iCompanyId { get; set; }
        public string sCompanyCode { get; set; }
        public string sCompanyName { get; set; }

        public string sLegalName { get; set; }
        /// <summary>
        /// GSTIN and DispatchGstin are separate values; nothing here keeps them equal.
        /// </summary>
        public string GSTIN { get; set; }
        public string sPrefStateName { get; set; }
        public int iPrefStateMasterId { get; set; }
        public string sPrefCityName { get; set; }
        public string DispatchGstin { get; set; }
        public string DispatchNm { get; set; }
        public string DispatchLglNm { get; set; }
        public string DispatchTrdNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string DispatchDst { get; set; }
        /// <summary>
        /// DispatchPin is an int, while the other pins in these types are strings. Converting to it
        /// drops leading zeros, and text that is not numeric will not parse into it.
        /// </summary>
        public int DispatchPin { get; set; }
        /// <summary>
        /// The state code (DispatchStcd) and state name (DispatchState) are set independently.
        /// </summary>
        public string DispatchStcd { get; set; }
        public string DispatchState { get; set; }
        public string DispatchPh { get; set; }
        public string DispatchEm { get; set; }
        public string PrefMobileNo { get; set; }
    }
}
