namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GST module's fixed kinds that the GSTIN validation sends (no source holds them).
    /// </summary>
    public static class FEnums
    {
        /// <summary>
        /// The service a taxpayer check asks about (CheckTaxpayer.iCheckEnable): the e-way bill 2 and
        /// the e-invoice 3, as the desktop's same GSTIN checks (015's ClsDradeVel.GSTINValidation) send them.
        /// </summary>
        public enum EWayCheckTaxpayer
        {
            GSTIN = 2,
            EInvoiceGSTIN = 3
        }
    }
}
