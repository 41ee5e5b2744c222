namespace DradeVel.DataStructs
{
    /// <summary>
    /// The codes the bulk e-invoice screen compares and stores (it imports them with
    /// <c>using static</c>), valued as the stored data and the other screens number them.
    /// </summary>
    public static class Enumeration
    {
        /// <summary>The item's GST category (ProductCategory): 4 reverse charge, as the e-invoice queries name it; RegRev "Y".</summary>
        public enum enmProduct
        {
            ProductService = 4
        }

        /// <summary>Where an e-invoice mapping's value is read (iHBSFM): 5 a master's column (the country code's Alpha-2/3 choice in sColumn).</summary>
        public enum enmHBSFM
        {
            Column = 5
        }

        /// <summary>The e-invoice transaction's address layout (TranDtls.iTyp), as the screen's comment numbers it.</summary>
        public enum RegType
        {
            BillFrom = 1,
            BillFromBillTo = 2,
            BillFromDispatchFrom = 3,
            BillFromDispatchFromBillTo = 4
        }

        /// <summary>An IRN's (and its e-way bill's) state in cGST_EInvoiceData_: 1 active, 2 cancelled, as the dashboard counts them.</summary>
        public enum IRNStatus
        {
            ACT = 1,
            CNL = 2
        }

        /// <summary>How an e-invoice record was generated (iGenType): 2 the IRN alone, 3 the IRN with its e-way bill, as the voucher's e-invoice save stores them.</summary>
        public enum ChkGenType
        {
            AsIRN = 2,
            AsIRNEwb = 3
        }

        /// <summary>The outcome of a bulk generation (no source stores it: numbered from 1).</summary>
        public enum LogErrorStatus
        {
            Success = 1,
            Warning = 2,
            GenericError = 3
        }

        /// <summary>The e-invoice generation asked for: 1 with the e-way bill (the screen's e-way bill tick).</summary>
        public enum CompanyLicense
        {
            Ewaybillwitheinvoice = 1
        }
    }
}
