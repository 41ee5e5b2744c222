/*
 * Builds the empty template for a GSTR-1 reconciliation summary: a fixed list of 25 rows, one per
 * return table section, numbered 1 to 25 in form order. Each row carries two parallel sets of
 * columns, an accounts-side set (Accts*) and a JSON-side set (JSON*), holding a count plus taxable
 * value, IGST, CGST, SGST and cess. Every figure starts at zero and every count starts empty. The
 * method reads no state and has no side effects, so it can be called at any point in the class.
 */
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Transactions;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// Returns a newly allocated list on each call, so a caller can change rows in place
        /// without affecting the lists handed to other callers. The row order matches the return
        /// form: sections 4A and 4B, then 5A, 6A to 6C and 7, then 8, then the 9A amendment rows,
        /// then 9B and 9C credit and debit notes, then 10, then the 11A and 11B advance rows. Row
        /// 24 is a total-liability heading for outward supplies other than reverse charge. It sits
        /// after the advance rows and before the HSN summary, which is row 25.
        /// </summary>
        public List<GSTR1RecoSummary> GetGSTR1RecoSummaryDefaultValues()
        {
            // In every row SlNo is the string form of iId, so row 7 has SlNo "7" and iId 7. If
            // rows are added, removed or reordered, both fields must be changed together so they
            // stay matched. Count columns are strings and start as "" rather than "0". Amount
            // columns are decimals written as 0.00M. A decimal literal keeps the scale it is
            // written with, so 0.00M formats as "0.00" while 0M would format as "0". That lets an
            // untouched row show two decimal places without any extra format string.
            List<GSTR1RecoSummary> GSTR1RecoSummaryList = new List<GSTR1RecoSummary>
            {
                new GSTR1RecoSummary { SlNo = "1",iId=1,Heading="4A - Taxable outward supplies made to registered persons (other than reverse charge supplies) - B2B Regular",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "2",iId=2,Heading="4B - Taxable outward supplies made to registered persons attracting tax on reverse charge - B2B Reverse charge",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "3",iId=3,Heading="5A - Taxable outward inter-state supplies made to unregistered persons (where invoice value is more than Rs.2.5 lakh) - B2CL (Large)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "4",iId=4,Heading="6A – Exports (with/without payment)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "5",iId=5,Heading="6B - Supplies made to SEZ unit or SEZ developer - SEZWP/SEZWOP",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "6",iId=6,Heading="6C - Deemed Exports – DE",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "7",iId=7,Heading="7 - Taxable supplies (Net of debit and credit notes) to unregistered persons (other than the supplies covered in Table 5) - B2CS (Others)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "8",iId=8,Heading="8 - Nil rated, exempted and non GST outward supplies",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "9",iId=9,Heading="9A - Amendment to taxable outward supplies made to registered person in returns of earlier tax periods in table 4A - B2B Regular",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "10",iId=10,Heading="9A - Amendment to taxable outward supplies made to registered person in returns of earlier tax periods in table 4B - B2B Reverse charge",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "11",iId=11,Heading="9A - Amendment to Inter-State supplies made to unregistered person (where invoice value is more than Rs.2.5 lakh) in returns of earlier tax periods in table 5A - B2CL (Large)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "12",iId=12,Heading="9A - Amendment to Export supplies in returns of earlier tax periods in table 6A (EXPWP/EXPWOP)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "13",iId=13,Heading="9A - Amendment to supplies made to SEZ units or SEZ developers in returns of earlier tax periods in table 6B (SEZWP/SEZWOP)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "14",iId=14,Heading="9A - Amendment to Deemed Exports in returns of earlier tax periods in table 6C (DE)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "15",iId=15,Heading="9B - Credit/Debit Notes (Registered) – CDNR",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "16",iId=16,Heading="9B - Credit/Debit Notes (Unregistered) – CDNUR",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "17",iId=17,Heading="9C - Amended Credit/Debit Notes (Registered) - CDNRA",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "18",iId=18,Heading="9C - Amended Credit/Debit Notes (Unregistered) - CDNURA",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "19",iId=19,Heading="10 - Amendment to taxable outward supplies made to unregistered person in returns for earlier tax periods in table 7 - B2C (Others)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "20",iId=20,Heading="11A(1), 11A(2) - Advances received for which invoice has not been issued (tax amount to be added to the output tax liability) (Net of refund vouchers)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "21",iId=21,Heading="11B(1), 11B(2) - Advance amount received in earlier tax period and adjusted against the supplies being shown in this tax period in Table Nos. 4, 5, 6 and 7",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "22",iId=22,Heading="11A - Amendment to advances received in returns for earlier tax periods in table 11A(1), 11A(2)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "23",iId=23,Heading="11B - Amendment to advances adjusted in returns for earlier tax periods in table 11B(1), 11B(2)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "24",iId=24,Heading="Total Liability (Outward supplies other than Reverse charge)",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
                new GSTR1RecoSummary { SlNo = "25",iId=25,Heading="12 - HSN-wise summary of outward supplies",AcctsTotalCount="",AcctsTaxableValue= 0.00M,AcctsIGST= 0.00M,AcctsCGST=0.00M,AcctsSGST=0.00M,AcctsCess=0.00M,JSONTotalCount="",JSONTaxableValue= 0.00M,JSONIGST=0.00M,JSONCGST=0.00M,JSONSGST=0.00M,JSONCess=0.00M },
            };

            // The caller receives all 25 rows even when there is no data for a section. The list
            // is never null or empty, and each row's zeros and empty counts stay in place until
            // some other code assigns values. Code that looks rows up by position can rely on
            // index 0 holding iId 1, and in general index n holding iId n + 1, for as long as this
            // initializer keeps its present order.
            return GSTR1RecoSummaryList;
        }
    }
}
