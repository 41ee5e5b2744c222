namespace TelsaRix.Schema
{
    /// <summary>
    /// Code return type of GST.
    /// </summary>
    public enum GSTReturnType
    {
        /// <summary>
        /// The gstr1
        /// </summary>
        GSTR1 = 1,

        /// <summary>
        /// The gstr3b
        /// </summary>
        GSTR3B = 2,


        /// <summary>
        /// The gstr4
        /// </summary>
        GSTR4 = 3,

        /// <summary>
        /// Values from here down are explicit and carry no doc comments. Keep the numbers fixed,
        /// because stored or sent codes depend on them.
        /// </summary>
        EWaybill=4,

        GSTR9=5,

        GSTR9A =6,

        eInvoice = 7,

        eWayBillByIRN = 8
    }
}
