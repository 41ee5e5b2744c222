/*
 * Converts one posted transaction into a flat list of voucher rows, one per qualifying body line,
 * by reading header and body extra fields and the configured rate columns. The preference lookup
 * for the voucher type picks the route. An empty lookup yields an empty list. "Purchase" reads
 * quantities and rate inputs from each line's screen data. Any other value works from the line's
 * billwise references and body extra fields. Both routes stop and return null on a configuration
 * or account check that fails, and only add rows whose product category is 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Threading;
using Focus.GSTN.API;
using System.Data.SqlClient;
using System.Windows.Controls.DataVisualization.Charting;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns null when the voucher cannot be converted: a required field is missing, an
        /// account check fails, the voucher is suspended, or an exception is caught. All but the
        /// suspended and exception cases also set sErrMsg. Returns an empty list when the lookup is
        /// empty or no line qualifies. bMultipleEntity makes every body line carry a non-zero
        /// FATag, which is copied into iTagValue.
        /// </summary>
        public List<ClsRMCVoucherData> GetCurrentVoucherData(Focus.Transactions.DataStructs.Transaction objTransact, bool bMultipleEntity, ref string sErrMsg)
        {
            List<ClsRMCVoucherData> lstTransactionData = new List<ClsRMCVoucherData>();
            // This first instance is never added; each qualifying line gets its own new instance
            // before being stored.
            ClsRMCVoucherData objVoucherData = new ClsRMCVoucherData();
            try
            {
                // The company id comes from the WPF application's property bag and feeds every
                // lookup below.
                int nCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                decimal fCGSTValue = 0;
                decimal fSGSTValue = 0;
                int nEntityTag = 0;
                string sRemarks = string.Empty;
                string sBillno = string.Empty;
                int nBillDate = 0;
                string snarration = string.Empty;


                Focus.Transactions.DataStructs.TransBody[] transBody = objTransact.BodyData;
                int nDoctype = objTransact.Header.VoucherType;
                string sInvoicetype = objBLPref.GetVoucherTypeName(nCompId, nDoctype);
                int nBookNo = 0;
                string sCutsvendor = string.Empty;

                string sVno = objTransact.Header.DocNo;
                decimal mAmount = 0;
                int nProductCode = 0;
                int nProductCategory = -1;
                int nUnits = 0;
                decimal dQty = 0;

                decimal mDiscount = 0;
                string sUnits = string.Empty;
                // The returned string chooses the branch: an empty string skips both routes, the
                // exact text "Purchase" takes the first, and any other non-empty text takes the
                // second.
                string slookup = objBLPref.PurchasePaymentVoucher(nCompId, nDoctype);
                if (slookup != "")
                {
                    if (slookup == "Purchase")
                    {
                        string sCgstvalue = string.Empty;
                        string sSGSTValue = string.Empty;
                        // Needs at least two entries: the CGST name is read from the first and the
                        // SGST name from the second, so a single entry throws and ends in the
                        // catch block.
                        List<CLSRatesColumns> ratesdata = objBLGen.GetRatesColumns(nDoctype, slookup);
                        if (ratesdata.Count() > 0)
                        {
                            // The last three characters of each column name are dropped before
                            // matching against screen field names, so a name shorter than three
                            // characters throws and is caught.
                            sCgstvalue = ratesdata[0].CGST.Substring(0, ratesdata[0].CGST.Length - 3);
                            sSGSTValue = ratesdata[1].SGST.Substring(0, ratesdata[1].SGST.Length - 3);
                        }
                        int nNarrationTag = objBLGen.getFieldId(nCompId, nDoctype, "sNarration", 1);
                        // The raw id is kept so the "not defined" test below sees zero; after the
                        // OR with the header flag it could no longer be zero.
                        int nNarrationTagHeader = nNarrationTag;
                        // Header extra entries are matched by id with the header flag set, so each
                        // looked-up field id is combined with ExtraCols.Header before comparison.
                        nNarrationTag |= (int)ExtraCols.Header;
                        int nbillnotag = objBLGen.getFieldId(nCompId, nDoctype, "BillNo", 1);

                        nbillnotag |= (int)ExtraCols.Header;
                        int nbilldatetag = objBLGen.getFieldId(nCompId, nDoctype, "BillDate", 1);
                        nbilldatetag |= (int)ExtraCols.Header;

                        if (nNarrationTagHeader == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : Narration field is not defined.");
                            sErrMsg = "Narration field is not defined";
                            return null;
                        }
                        // Every header extra entry is scanned; if an id occurs more than once the
                        // last match wins, and absent fields keep their empty or zero defaults.
                        for (int nSNO = 0; nSNO < objTransact.HeaderExtra.Count(); nSNO++)
                        {
                            if (objTransact.HeaderExtra[nSNO].ID == nNarrationTag)
                            {
                                snarration = Convert.ToString(objTransact.HeaderExtra[nSNO].Tag);
                            }
                            if (objTransact.HeaderExtra[nSNO].ID == nbillnotag)
                            {
                                sBillno = Convert.ToString(objTransact.HeaderExtra[nSNO].Tag);
                            }
                            if (objTransact.HeaderExtra[nSNO].ID == nbilldatetag)
                            {
                                nBillDate = Convert.ToInt32(objTransact.HeaderExtra[nSNO].Tag);
                            }
                        }
                        // Discount, unit, quantity and the two rate inputs are declared outside
                        // this loop, so a line whose screen data lacks one of those fields keeps
                        // the value read for an earlier line.
                        for (int row = 0; row < transBody.Count(); row++)
                        {
                            // With bMultipleEntity set, the first line with FATag 0 aborts the
                            // whole conversion and discards rows already built.
                            if (bMultipleEntity)
                            {
                                nEntityTag = objTransact.BodyData[row].FATag;
                                if (nEntityTag == 0)
                                {

                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : FATag is not defined");
                                    sErrMsg = "FATag is not defined";
                                    return null;
                                }
                            }
                            nBookNo = objTransact.BodyData[row].Book;
                            // Book 0 skips the account check; a non-zero book whose check returns
                            // 0 aborts the whole call with null.
                            if (nBookNo != 0)
                            {
                                int nGSTINDefined = objBLGen.IsGSTINDefinedorNot(nBookNo);
                                if (nGSTINDefined == 0)
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : Selected customer GSTIN is defined  while calculate GST");
                                    sErrMsg = "Selected customer GSTIN is defined  while calculate GST";
                                    return null;
                                }
                            }
                            // The master name is fetched even when the book is 0; the error text
                            // from this call goes into sError and is not checked here.
                            sCutsvendor = objBLGen.GetMasterName(nCompId, "vmCore_Account", nBookNo, ref sError);
                            // The gross amount is the starting value; a Discount screen value is
                            // subtracted from it below, for example gross 1000 and discount 50
                            // give Amount 950.
                            mAmount = objTransact.BodyData[row].Sales.Gross;
                            nProductCode = objTransact.BodyData[row].Sales.Product;
                            nProductCategory = objBLPref.GetProductCategory(nCompId, nProductCode);
                            // Only lines whose product category is 1 produce a row; other lines
                            // are passed over without error.
                            if (nProductCategory == 1)
                            {
                                nUnits = objTransact.BodyData[row].Sales.Unit;
                                dQty = objTransact.BodyData[row].Sales.Quantity;

                                // Screen fields are matched by name: "Discount" supplies the
                                // Value, while the trimmed CGST and SGST names supply the Input.
                                for (int k = 0; k < transBody[row].Sales.ScreenData.Count(); k++)
                                {
                                    if (transBody[row].Sales.ScreenData[k].FieldName == "Discount")
                                    {
                                        mDiscount = transBody[row].Sales.ScreenData[k].Value;
                                    }
                                    if (transBody[row].Sales.ScreenData[k].FieldName == sCgstvalue)
                                    {
                                        fCGSTValue = transBody[row].Sales.ScreenData[k].Input;
                                    }
                                    if (transBody[row].Sales.ScreenData[k].FieldName == sSGSTValue)
                                    {
                                        fSGSTValue = transBody[row].Sales.ScreenData[k].Input;
                                    }
                                }
                                if (mDiscount != 0)
                                {
                                    mAmount -= mDiscount;
                                }

                                objVoucherData = new ClsRMCVoucherData();
                                objVoucherData.iVoucherType = nDoctype;
                                objVoucherData.sVoucherName = sInvoicetype;
                                objVoucherData.sVNO = sVno;
                                objVoucherData.sBillNo = sBillno;
                                objVoucherData.iBillDate = nBillDate;
                                objVoucherData.iBookNo = nBookNo;
                                objVoucherData.sCutsVendor = sCutsvendor;
                                objVoucherData.Amount = mAmount;
                                objVoucherData.iProductCode = nProductCode;
                                objVoucherData.iUnits = nUnits;
                                objVoucherData.dQty = dQty;
                                objVoucherData.iProductCategory = nProductCategory;
                                objVoucherData.CGST = fCGSTValue;
                                objVoucherData.SGST = fSGSTValue;
                                objVoucherData.snarration = snarration;
                                // This route has no remarks source, so every row gets an empty
                                // remarks string.
                                objVoucherData.sRemarks = "";
                                objVoucherData.iTagValue = nEntityTag;
                                lstTransactionData.Add(objVoucherData);
                            }
                        }
                    }
                    else
                    {
                        // A suspended voucher returns null at once and leaves sErrMsg unchanged.
                        if (objTransact.Header.Flags.Suspended)
                        {
                            return null;
                        }

                        string sCgstvalue = string.Empty;
                        string sSGSTValue = string.Empty;
                        List<CLSRatesColumns> ratesdata = objBLGen.GetRatesColumns(nDoctype, slookup);
                        if (ratesdata.Count() > 0)
                        {
                            // Unlike the first route, the column names are used whole, because
                            // here they are looked up as body field names.
                            sCgstvalue = ratesdata[0].CGST;
                            sSGSTValue = ratesdata[1].SGST;
                        }
                        int nNarrationTag = objBLGen.getFieldId(nCompId, nDoctype, "sNarration", 1);
                        int nNarrationTagHeader = nNarrationTag;
                        nNarrationTag |= (int)ExtraCols.Header;
                        int nbillnotag = objBLGen.getFieldId(nCompId, nDoctype, "BillNo", 1);

                        nbillnotag |= (int)ExtraCols.Header;
                        int nbilldatetag = objBLGen.getFieldId(nCompId, nDoctype, "BillDate", 1);
                        nbilldatetag |= (int)ExtraCols.Header;

                        // Body fields are looked up with 0 as the last argument and combined with
                        // BRowExtraCols.Body, matching how BodyExtra entries are identified.
                        int nremarkstag = objBLGen.getFieldId(nCompId, nDoctype, "sRemarks", 0);
                        int nremarkstagheader = nremarkstag;
                        nremarkstag |= (int)BRowExtraCols.Body;

                        int nProductCodetag = objBLGen.getFieldId(nCompId, nDoctype, "Item", 0);
                        int nProductCodetagheader = nProductCodetag;

                        nProductCodetag |= (int)BRowExtraCols.Body;
                        int nUnitstag = objBLGen.getFieldId(nCompId, nDoctype, "Units", 0);
                        int nUnitstagheader = nUnitstag;

                        nUnitstag |= (int)BRowExtraCols.Body;
                        int nCGSTtag = objBLGen.getFieldId(nCompId, nDoctype, sCgstvalue, 0);
                        int nCGSTtagheader = nCGSTtag;
                        nCGSTtag |= (int)BRowExtraCols.Body;
                        int nSGSTtag = objBLGen.getFieldId(nCompId, nDoctype, sSGSTValue, 0);
                        int nSGSTtagheader = nSGSTtag;
                        nSGSTtag |= (int)BRowExtraCols.Body;

                        // Narration and remarks are both required here; each test uses the id
                        // saved before the flag was ORed in.
                        if (nNarrationTagHeader == 0 || nremarkstagheader == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : Narration or Remarks fields is not defined.");
                            sErrMsg = "Narration or Remarks fields is not defined";
                            return null;
                        }
                        // Units must be defined too; the item, CGST and SGST field ids are not
                        // tested, so a missing one just never matches a body entry.
                        if (nUnitstagheader == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : Units field is not defined.");
                            sErrMsg = "Units field is not defined";
                            return null;
                        }

                        // Same header scan as the first route: last match wins and missing fields
                        // keep their defaults.
                        for (int nSNO = 0; nSNO < objTransact.HeaderExtra.Count(); nSNO++)
                        {
                            if (objTransact.HeaderExtra[nSNO].ID == nNarrationTag)
                            {
                                snarration = Convert.ToString(objTransact.HeaderExtra[nSNO].Tag);
                            }
                            if (objTransact.HeaderExtra[nSNO].ID == nbillnotag)
                            {
                                sBillno = Convert.ToString(objTransact.HeaderExtra[nSNO].Tag);
                            }
                            if (objTransact.HeaderExtra[nSNO].ID == nbilldatetag)
                            {
                                nBillDate = Convert.ToInt32(objTransact.HeaderExtra[nSNO].Tag);
                            }
                        }
                        // n_CGSTValue holds the latest account check result and is not reset per
                        // line, so a line with Code 0 reuses the result of the previous checked
                        // line, or 0 if none.
                        int n_CGSTValue = 0, n_CustomerCount = 0;
                        for (int row = 0; row < transBody.Count(); row++)
                        {
                            // n_TransactionDataCount counts the qualifying bill references of the
                            // current line.
                            int n_TransactionDataCount = 0;
                            // mAmount restarts at zero for each line, so billwise sums never spill
                            // over from the previous line.
                            mAmount = 0;
                            if (bMultipleEntity)
                            {
                                nEntityTag = objTransact.BodyData[row].FATag;
                                if (nEntityTag == 0)
                                {

                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : FATag is not defined");
                                    sErrMsg = "FATag is not defined";
                                    return null;
                                }
                            }
                            // A line with null BillwiseData counts no bills and is skipped.
                            if (objTransact.BodyData[row].BillwiseData != null)
                            {
                                int nbilllogcount = objTransact.BodyData[row].BillwiseData.Count();
                                // An empty billwise list counts as one bill, so the line goes on
                                // and later takes its OrigAmount.
                                if (nbilllogcount != 0)
                                {


                                    // Example: entries of type 2 with 300, type 2 pointing at a
                                    // voucher type the URD check flags, and type 1 give a count of
                                    // 2 and mAmount 300. The flagged entry is neither counted nor
                                    // added, and the type 1 entry is counted without its amount.
                                    for (int i = 0; i < objTransact.BodyData[row].BillwiseData.Count(); i++)
                                    {
                                        int nReferType = objTransact.BodyData[row].BillwiseData[i].iRefType;
                                        if (nReferType == 2)
                                        {


                                            string refernceBillNo = objTransact.BodyData[row].BillwiseData[i].sReference;

                                            // The reference is split at its first colon: the part
                                            // before it is the voucher abbreviation. With no
                                            // colon, IndexOf gives -1 and the whole reference is
                                            // used as the abbreviation.
                                            int existingBills = refernceBillNo.IndexOf(':');
                                            string[] split = refernceBillNo.Split(new Char[] { ':' });
                                            string sVoucherAbbr = split[0];
                                            string sVoucherBillNo = refernceBillNo.Substring(existingBills + 1);
                                            int nVoucher_Type_Id = objBLGen.GetVoucherTypebyAbbr(nCompId, sVoucherAbbr);
                                            int isUrdt = objBLPref.IsPurchseURDorNot(nCompId, nVoucher_Type_Id);
                                            // A positive result from the URD check skips this
                                            // reference entirely: no count and no amount.
                                            if (isUrdt > 0)
                                            {
                                                continue;
                                            }
                                            // The adjusted amounts are added to mAmount, which
                                            // is cleared at the start of each line.
                                            mAmount += objTransact.BodyData[row].BillwiseData[i].mBATDBaseCurrency;
                                            n_TransactionDataCount += 1;
                                        }
                                        else
                                        {
                                            n_TransactionDataCount += 1;

                                        }
                                    }
                                }
                                else { n_TransactionDataCount = 1; }
                            }
                            // Lines with null billwise data, or whose references were all skipped,
                            // produce no row and no account check.
                            if (n_TransactionDataCount > 0)
                            {
                                nBookNo = objTransact.BodyData[row].Code;
                                if (nBookNo != 0)
                                {
                                    // This result decides the row: 1 builds it, 0 records an error
                                    // message but goes on to the next line, and any other value
                                    // silently produces no row.
                                    n_CGSTValue = objBLGen.IsGSTINDefinedorNot(nBookNo);

                                }
                                if (n_CGSTValue == 1)
                                {
                                    n_CustomerCount = 1;
                                    sCutsvendor = objBLGen.GetMasterName(nCompId, "vmCore_Account", nBookNo, ref sError);
                                    // With exactly one qualifying reference, the sum just built is
                                    // replaced by the line's OrigAmount. For example, one type 2
                                    // reference of 300 on a line of 500 yields Amount 500.
                                    if (n_TransactionDataCount == 1)
                                    {
                                        mAmount = objTransact.BodyData[row].OrigAmount;
                                    }

                                    // Body extras are matched by the flagged body ids; remarks,
                                    // item and units keep their value from earlier lines when
                                    // absent on this line.
                                    for (int k = 0; k < transBody[row].BodyExtra.Count(); k++)
                                    {
                                        if (transBody[row].BodyExtra[k].ID == nremarkstag)
                                        {
                                            sRemarks = Convert.ToString(transBody[row].BodyExtra[k].Tag);
                                        }
                                        if (transBody[row].BodyExtra[k].ID == nProductCodetag)
                                        {
                                            nProductCode = Convert.ToInt32(transBody[row].BodyExtra[k].Tag);
                                        }
                                        if (transBody[row].BodyExtra[k].ID == nUnitstag)
                                        {
                                            sUnits = Convert.ToString(transBody[row].BodyExtra[k].Tag);
                                        }
                                        if (transBody[row].BodyExtra[k].ID == nCGSTtag)
                                        {
                                            fCGSTValue = Convert.ToDecimal(transBody[row].BodyExtra[k].Tag);
                                            // The stored amount is turned into a percentage of the
                                            // line amount and rounded to two places, for example
                                            // 90 on 1000 gives 9.00. A zero line amount throws
                                            // DivideByZeroException, which ends in the catch
                                            // block.
                                            fCGSTValue = (Math.Round(((fCGSTValue * 100) / mAmount), 2));
                                        }
                                        if (transBody[row].BodyExtra[k].ID == nSGSTtag)
                                        {
                                            fSGSTValue = Convert.ToDecimal(transBody[row].BodyExtra[k].Tag);
                                            fSGSTValue = (Math.Round(((fSGSTValue * 100) / mAmount), 2));
                                        }
                                    }
                                    // The product comes from the Item body field rather than the
                                    // line's sales data, and again only category 1 yields a row.
                                    nProductCategory = objBLPref.GetProductCategory(nCompId, nProductCode);
                                    if (nProductCategory == 1)
                                    {
                                        objVoucherData = new ClsRMCVoucherData();
                                        objVoucherData.iVoucherType = nDoctype;
                                        objVoucherData.sVoucherName = sInvoicetype;
                                        objVoucherData.sVNO = sVno;
                                        objVoucherData.sBillNo = sBillno;
                                        objVoucherData.iBillDate = nBillDate;
                                        objVoucherData.iBookNo = nBookNo;
                                        objVoucherData.sCutsVendor = sCutsvendor;
                                        objVoucherData.Amount = mAmount;
                                        objVoucherData.iProductCode = nProductCode;
                                        // Quantity is fixed at 1 on this route; units go into the
                                        // text field sUnits instead of the numeric iUnits.
                                        objVoucherData.dQty = 1;
                                        objVoucherData.sUnits = sUnits;
                                        objVoucherData.iProductCategory = nProductCategory;
                                        objVoucherData.CGST = fCGSTValue;
                                        objVoucherData.SGST = fSGSTValue;
                                        objVoucherData.snarration = snarration;
                                        objVoucherData.sRemarks = sRemarks;
                                        objVoucherData.iTagValue = nEntityTag;
                                        lstTransactionData.Add(objVoucherData);
                                    }
                                }
                                else if (n_CGSTValue == 0)
                                {
                                    // The message is set but the loop keeps going, so rows built
                                    // for other lines are still returned unless a later check
                                    // returns null.
                                    n_CustomerCount = 0;
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : Selected customer GSTIN is defined  while calculate GST");
                                    sErrMsg = "Selected customer GSTIN is defined  while calculate GST";
                                }
                            }
                            // This runs at the end of every line, so n_CustomerCount is still 0
                            // below only when the body has no lines at all.
                            n_CustomerCount = 1;
                        }
                        // Reached with 0 only for a voucher with an empty body, which then returns
                        // null with this message.
                        if (n_CustomerCount == 0)
                        {
							 FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : Selected customer GSTIN is defined  while calculate GST");
                            sErrMsg = "Selected customer(s) GSTIN is defined  while calculate GST";
                            return null;
                        }
                    }
                }
                // Also reached when the lookup is empty, giving an empty list rather than null.
                return lstTransactionData;

            }
            catch (Exception e)
            {
                // Any exception is shown to the user in a message box and logged; sErrMsg is left
                // as it was, so callers see only the null result.
                FControls.FMessageBox.Show(e.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetCurrentVoucherData : " + e.Message);
                return null;
            }
        }

    }
}
