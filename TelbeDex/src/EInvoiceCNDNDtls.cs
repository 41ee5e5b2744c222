/*
 * Holds one detail row as plain properties: document identity, a reference to an adjusted document
 * with its value, tax amounts with their rates, and product fields.
 */
namespace TelbeDex
{
    public class EInvoiceCNDNDtls
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        /// <summary>
        /// InvDate (string) and iDate (int) are assigned separately; nothing here keeps them
        /// consistent.
        /// </summary>
        public string InvDate { get; set; }
        public int iDate { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string AdjInvVt { get; set; }
        public string AdjInvNo { get; set; }
        public decimal AdjInvValue { get; set; }
        public string AdjInvDate { get; set; }
        public decimal InvValue { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        /// <summary>
        /// Each tax amount has a matching rate property below; the class computes nothing, so any
        /// amount derived from TaxableValue and a rate must be worked out by the caller.
        /// </summary>
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal CGSTRate { get; set; }
        public decimal SGSTRate { get; set; }
        public decimal IGSTRate { get; set; }
        public decimal CessRate { get; set; }
        /// <summary>
        /// InclusiveTax is an int flag that reads 0 when unset.
        /// </summary>
        public int InclusiveTax { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string HSN { get; set; }
        public string Product { get; set; }
        public string ProductCode { get; set; }
        public int iProductCategory { get; set; }
        public string ProductCategory { get; set; }
        public string ProductType { get; set; }
        /// <summary>
        /// IsServc is a string rather than a bool, so its accepted values depend on the code that
        /// fills it.
        /// </summary>
        public string IsServc { get; set; }
        /// <summary>
        /// Several values come as an int code plus a string label (iReverseCharge and
        /// ReverseCharge, iNoteSupplyType and NoteSupplyType, iProductCategory and
        /// ProductCategory); each half is set on its own.
        /// </summary>
        public int iReverseCharge { get; set; }
        public string ReverseCharge { get; set; }
        public int iNoteSupplyType { get; set; }
        public string NoteSupplyType { get; set; }
        public int OtherCharges { get; set; }
    }
}
