/*
 * Predicates that sort B2BB2CEXPInvoices rows into groups by document kind, buyer GSTIN, product
 * category and place of supply, and each returns true only when the row's iPlaceofSupply differs
 * from the window's iPrefPlaceofSupply. Rows with a non-blank GSTIN are taken as registered and
 * blank ones as unregistered, and every string test is an exact, case-sensitive match.
 */
using FControls;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR1ExcelCSVJSON.xaml
    /// </summary>
    public partial class wndGSTR1ExcelCSVJSON : FControls.FPopupWindow
    {
        //Non GST registered DN Sales
        private bool IsNonGSTRegisteredDebitNote(B2BB2CEXPInvoices x)
        {
            // A null GSTIN passes the != "" test, so such a row counts here as registered; for
            // example, Document "DN-Sales", another place of supply, any set GSTIN and category
            // "Non-GST" matches.
            return x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";
        }

        //Non GST registered CN Sales
        private bool IsNonGSTRegisteredCreditNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";
        }

        //Nil rated Unregistered Sales
        private bool IsNilUnregistered(B2BB2CEXPInvoices x)
        {
            // There is no Document test here, so DN-Sales and CN-Sales rows that match
            // IsNilUnregisteredDebitNote or IsNilUnregisteredCreditNote also match this predicate.
            return x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";
        }

        //Nil rated DN Unregistered Sales
        private bool IsNilUnregisteredDebitNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";
        }

        //Nil rated CN Unregistered Sales
        private bool IsNilUnregisteredCreditNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";
        }

        //Exempted Unregistered Sales
        private bool IsExemptedUnregistered(B2BB2CEXPInvoices x)
        {
            // As with IsNilUnregistered, any document kind matches, debit and credit notes
            // included.
            return x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Exempted";
        }

        //Exempted DN Unregistered Sales
        private bool IsExemptedUnregisteredDebitNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Exempted";
        }

        //Exempted CN Unregistered Sales
        private bool IsExemptedUnregisteredCreditNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Exempted";
        }

        //Non GST Unregistered Sales
        private bool IsNonGSTUnregistered(B2BB2CEXPInvoices x)
        {
            // Differs from IsNonGSTUnregisteredDebitNote only by having no Document check, so it
            // also takes in that predicate's rows.
            return x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Non-GST";
        }

        //Non GST DN Unregistered Sales
        private bool IsNonGSTUnregisteredDebitNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Non-GST";
        }

        //Non GST CN Unregistered Sales
        private bool IsNonGSTUnregisteredCreditNote(B2BB2CEXPInvoices x)
        {
            return x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Non-GST";
        }
    }
}
