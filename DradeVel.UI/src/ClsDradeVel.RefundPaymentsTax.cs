/*
 * Fills the GST fields, place of supply and item of one row of a refund voucher from the
 * single-row voucher that its advance bill-wise adjustment points to. PostRefundPaymentsTax first
 * checks that the voucher type is mapped in the payment/refund preferences and that the four tax
 * columns and the place-of-supply field exist. It then walks the bill-wise data of every body row
 * to collect advance references and resolves them to source vouchers, allowing at most one
 * distinct source. That source's tax amounts are turned into percentages of its base value and
 * re-applied to the refund amount. objTrans is edited in place; true means done or skipped, false
 * means a configuration or validation failure or an exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FControls;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System.Windows;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.BL;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using Focus.GSTN.API;
using System.Windows.Controls;
using DradeVel.Help;
using Focus.Conn;
using System.IO.Compression;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns true after writing the fields and on each early skip: several PC rows, an
        /// unmapped or unmatched voucher type, an incomplete mapping, no resolvable source, or a
        /// source without exactly one body row. Returns false when a required field id is zero, the
        /// field map cannot be read, no advance entry exists, more than one source is found, or
        /// anything throws. iRowindex selects the body row whose extras are written.
        /// </summary>
        public bool PostRefundPaymentsTax(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                // dOSAmt, dRefAmt1 and sBRef are shared across all body rows and bill-wise entries
                // below and are not cleared between rows.
                long iRefType = 0;
                decimal dOSAmt = 0;
                bool bFind = false;
                bool bAdvanceFound = false;
                decimal dRefAmt1 = 0; string sBRef = string.Empty;
                int iBRCount = 0;
                bool bIsGroupByAdj = true;
                List<ClsAdvanceTax> lstAdvanceTax = new List<ClsAdvanceTax>();
                Decimal dTotalPayment = 0;
                int iPaymentBillcount = 0;

                TransBody[] objTransBody = objTrans.BodyData;
                int iVType = objTrans.Header.VoucherType;
                bool isEdit = objTrans.Header.Flags.Editing;

                int cntBodyCount = objTrans.BodyData.Count();

                //Set common Values fields
                int iEnLevel = CurrentData.@get().GetPreferenceValue(PreferenceCategories.Payementsrefundsregistration, 10);


                // These read BodyData[0], so an empty body throws here and ends in the catch with
                // a false result.
                int iCode = objTrans.BodyData[0].Code; int iBook = objTrans.BodyData[0].Book; int iDt = objTrans.Header.Date;
                decimal iTotalPBaseAmount = Math.Abs(objTrans.BodyData[0].OrigAmount);

                // The company id is kept in the WPF application properties. A missing entry
                // becomes 0, because Convert.ToInt32 maps null to zero.
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                //When multiple rows exists-Check Conditions
                if (cntBodyCount > 1)
                {
                    int iPCCount = 0;
                    // Counts rows of type PC. A voucher with more than one such row is left
                    // untouched and reported as true.
                    for (int strow = 0; strow < cntBodyCount; strow++)
                    {
                        if (objTrans.BodyData[strow].RowType == _RowType.PC)
                        {
                            iPCCount++;
                        }
                    }
                    if (iPCCount > 1)
                    {
                        bIsGroupByAdj = false;
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : Body records more than one not allowed in new voucher.");
                        return true;
                    }
                }

                //check preference levels
                List<int> lstPPSVType = new List<int>();
                // Fetches the voucher types mapped for payment/refund handling for this company.
                // Null signals a lookup error described in sError, and an empty list means nothing
                // is configured; both skip the calculation with true.
                lstPPSVType = objBLPref.GetVTypesByPaymentRefundVouchersmapping(iCompId, iVType, ref sError);
                if (lstPPSVType == null)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : " + sError);
                    return true;
                }

                if (lstPPSVType.Count() <= 0)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : Voucher does not mapped in preferences level.");
                    return true;
                }
                // The body runs only for the entry equal to the current voucher type. If none
                // matches, the loop ends and the method falls through to the final true.
                for (int chk = 0; chk < lstPPSVType.Count(); chk++)
                {
                    if (lstPPSVType[chk] == iVType)
                    {
                        //Get field values for Inter settings
                        int iPOSId = objBLGen.getFieldId(iCompId, iVType, "PlaceofSupply", 1);
                        int iPOSFieldId = iPOSId;
                        if (iPOSFieldId == 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Place of Supply field is not defined.");
                            return false;
                        }
                        // The OR gives the id form that is compared against the HeaderExtra IDs
                        // further down. The raw id is tested first because a zero id would no
                        // longer be zero after the OR.
                        iPOSFieldId = iPOSFieldId | 67108864;

                        // Getting setting fields for GST Calculation
                        List<GSTFieldsMapping> lstGSTFieldMap = new BL.BLPreferences().GetVoucherMappingDatabyVtBt(iCompId, iVType, "Refund Voucher", ref sError);
                        if (lstGSTFieldMap == null)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : " + sError);
                            return false;
                        }
                        string sCRateFieldName = string.Empty; string sSRateFieldName = string.Empty; string sIRateFieldName = string.Empty; string sCSRateFieldName = string.Empty;
                        // Mappings with the same Focus field, column and table collapse to their
                        // first entry, so repeated rows do not inflate the count checked next.
                        lstGSTFieldMap = lstGSTFieldMap.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                                         .Select(y => y.First()).ToList();

                        lstGSTFieldMap = lstGSTFieldMap.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();
                        // More than three rows must survive the filter; each of the four
                        // parameters then supplies the column of its first match. If one parameter
                        // is absent while another is duplicated, the [0] access throws and the
                        // catch returns false.
                        if (lstGSTFieldMap.Count() > 3)
                        {
                            sCRateFieldName = lstGSTFieldMap.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                            sSRateFieldName = lstGSTFieldMap.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                            sIRateFieldName = lstGSTFieldMap.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                            sCSRateFieldName = lstGSTFieldMap.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : 1.Voucher fields are not mapped correctly.");
                            return true;
                        }
                        // Only the CGST column name is tested for blank; the other three are used
                        // as found.
                        if (string.IsNullOrWhiteSpace(sCRateFieldName))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : 2.Voucher fields are not mapped correctly.");
                            return true;
                        }
                        //Get body extra field values for Inter settings
                        int iCGSTCodeId = objBLGen.getFieldId(iCompId, iVType, sCRateFieldName, 0); int iTmpCGSTFieldId = iCGSTCodeId;
                        // Each body field id is combined with the body flag to match BodyExtra
                        // IDs. The iTmp copies keep the raw ids so the zero checks below can still
                        // detect an undefined field.
                        iCGSTCodeId = iCGSTCodeId | 16777216;
                        int iSGSTCodeId = objBLGen.getFieldId(iCompId, iVType, sSRateFieldName, 0); int iTmpSGSTFieldId = iSGSTCodeId;
                        iSGSTCodeId = iSGSTCodeId | 16777216;
                        int iIGSTCode = objBLGen.getFieldId(iCompId, iVType, sIRateFieldName, 0); int iTmpIGSTFieldId = iIGSTCode;
                        iIGSTCode = iIGSTCode | 16777216;
                        int iCSTCodeId = objBLGen.getFieldId(iCompId, iVType, sCSRateFieldName, 0); int iTmpCSTFieldId = iCSTCodeId;
                        iCSTCodeId = iCSTCodeId | 16777216;
                        // The Item field has no zero check. If it is undefined, its flagged id
                        // equals the flag alone.
                        int itmpItemFieldId = objBLGen.getFieldId(iCompId, iVType, "Item", 0);
                        itmpItemFieldId = itmpItemFieldId | 16777216;
                        if (iTmpCGSTFieldId == 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : CGST field is not defined in body.");
                            return false;
                        }
                        if (iTmpSGSTFieldId == 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : SGST field is not defined in body.");
                            return false;
                        }
                        if (iTmpIGSTFieldId == 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : IGST field is not defined in body.");
                            return false;
                        }
                        if (iTmpCSTFieldId == 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : Cess field is not defined in body.");
                            return false;
                        }

                        // To Build multiple receipts adjustmentnos and its related details of payment
                        List<ClsAdjustVoucherDetails> lstAdjvouchar = new List<ClsAdjustVoucherDetails>();
                        ClsAdjustVoucherDetails objVDetails = new ClsAdjustVoucherDetails();
                        // Gets one entry per body row: Id is the row index, Name is dOSAmt as
                        // text, and Tag says as text whether a type 0 or 1 entry was seen in that
                        // row.
                        List<IDNameTag> lstsecondAdvAmounts = new List<IDNameTag>();
                        // Scans every bill-wise entry of every row. Type 0 and 1 entries feed
                        // dOSAmt. Each type 2 entry is an advance adjustment and adds one
                        // ClsAdjustVoucherDetails built from its reference text.
                        for (int cnt = 0; cnt < cntBodyCount; cnt++)
                        {
                            bFind = false;

                            for (int i = 0; i < objTrans.BodyData[cnt].BillwiseData.Count(); i++)
                            {
                                iRefType = objTrans.BodyData[cnt].BillwiseData[i].iRefType;
                                if (iRefType == 0)
                                {
                                    // Type 0 replaces the running amount and type 1 adds to it, so
                                    // the value after a row depends on entry order and on earlier
                                    // rows.
                                    dOSAmt = objTrans.BodyData[cnt].BillwiseData[i].mBATDBaseCurrency;// payment amt
                                    bFind = true;
                                }
                                else if (iRefType == 1)
                                {
                                    dOSAmt = dOSAmt + objTrans.BodyData[cnt].BillwiseData[i].mBATDBaseCurrency;// payment amt
                                    bFind = true;
                                }
                                else if (iRefType == 2)// advan amt
                                {
                                    // The advance amount is taken in base currency from the
                                    // mAAIDBaseCurrency column, not from mBATDBaseCurrency as for
                                    // types 0 and 1.
                                    dTotalPayment += objTrans.BodyData[cnt].BillwiseData[i].mAAIDBaseCurrency;
                                    dRefAmt1 = objTrans.BodyData[cnt].BillwiseData[i].mAAIDBaseCurrency;
                                    sBRef = objTrans.BodyData[cnt].BillwiseData[i].sReference;
                                    bAdvanceFound = true;
                                    iPaymentBillcount++;
                                }

                                if (iRefType == 2)
                                {
                                    // The reference is split at ':' into a voucher abbreviation
                                    // and a voucher number; for example "PV:105" gives "PV" and
                                    // "105". A reference without a colon makes sValues[1] throw,
                                    // and the catch returns false.
                                    int iindex = sBRef.IndexOf(':');
                                    string[] sValues = sBRef.Split(':');
                                    string staccAbbr = sValues[0]; string strefno = sValues[1];
                                    // The abbreviation is turned into a voucher type id, which is
                                    // later passed to GetAdvReciepts and used to load the source
                                    // voucher.
                                    int iAccVTypeId = objBLGen.GetVoucherTypebyAbbr(iCompId, staccAbbr);
                                    objVDetails = new ClsAdjustVoucherDetails();
                                    // The amount is stored as its absolute value, so an adjustment
                                    // of -500 is kept as 500. sRefId is always 0 here.
                                    objVDetails.sVNO = strefno; objVDetails.sRefId = 0; objVDetails.dRefAmt = Math.Abs(dRefAmt1);
                                    objVDetails.sVType = iAccVTypeId;
                                    lstAdjvouchar.Add(objVDetails);
                                }
                            }

                            //To Save Body Level PVType and PVAmounts for checking for multiple Payment Vouchers for single row
                            lstsecondAdvAmounts.Add(new IDNameTag()
                            {
                                Id = cnt,
                                Name = dOSAmt.ToString(),
                                Tag = bFind.ToString()
                            });
                        }
                        // Without any type 2 entry there is nothing to take tax from, so the user
                        // is told and false is returned.
                        if (!bAdvanceFound)
                        {
                            FMessageBox.Show("Voucher is not billwise adjustment.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : Voucher is not billwise adjustment ");
                            return false;
                        }

                        //Check Multiple Stock Vouchers for adjusted Payment Voucher-Having Same Bill No and Same Voucher Date
                        int itemppCounts = 0;
                        int iVRType = 0;
                        string sVRNo = string.Empty;
                        if (lstAdjvouchar.Count() > 0)
                        {
                            //Receipt no+dt combination checks here
                            string sRowRef = ""; int iRRId = 0; int iVRCount = 0; string sDate = string.Empty;
                            // Each adjustment is resolved through GetAdvReciepts, which returns a
                            // transaction id and fills iVRCount and sDate. A resolved entry counts
                            // as a new source only when its (iVRCount, sDate) pair differs from
                            // the last counted pair. For example, two adjustments both giving (7,
                            // same date) count once, while two differing pairs count twice and are
                            // rejected below.
                            for (int adv = 0; adv < lstAdjvouchar.Count(); adv++)
                            {
                                int itranid = objBLGen.GetAdvReciepts(lstAdjvouchar[adv].sVType, lstAdjvouchar[adv].sVNO, ref iVRCount, ref sDate, ref sError);
                                // The error is shown, but the loop continues and still evaluates
                                // the values that came back for this entry.
                                if (sError != String.Empty)
                                {
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                if (iVRCount != iRRId || sDate != sRowRef)
                                {
                                    if (itranid != 0)
                                    {
                                        iVRType = iVRCount;
                                        sVRNo = sDate;
                                        iRRId = iVRCount;
                                        sRowRef = sDate;
                                        itemppCounts++;
                                    }
                                }
                            }
                        }

                        // Adjustments that resolve to more than one distinct source cannot be
                        // merged, so the user is told and false is returned.
                        if (itemppCounts > 1)
                        {
                            FMessageBox.Show("Multiple billwise adjustment receipts does not allowed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        // No adjustment resolved to a transaction, so there is no source to copy
                        // from and the voucher is left unchanged.
                        if (itemppCounts == 0)
                        {
                            return true;
                        }
                        string strfoundstockno = "";

                        // Keeps the adjustments whose voucher type equals iVRType, the iVRCount
                        // value saved for the counted source. The first survivor's type and number
                        // choose the voucher loaded below.
                        lstAdjvouchar = lstAdjvouchar.Where(x => x.sVType == iVRType).ToList();
                        if (lstAdjvouchar.Count() > 0)
                        {
                            //Single Stock Voucher will Get Here to Proceed Calculation
                            Decimal dtotalvalFound = 0;
                            string sTotCGSTAmt = string.Empty; string sTotCGSTAmtCurr = string.Empty;
                            string sTotSGSTAmtCurr = string.Empty; string sTotSGSTAmt = string.Empty;
                            string sTotIGSTAmt = string.Empty; string sTotIGSTAmtCurr = string.Empty;

                            Transaction objTransPayRequ = new Transaction();
                            // Only a loaded voucher with exactly one body row is used. Any other
                            // row count skips the copy, and the method ends up returning true.
                            objTransPayRequ = objBLGen.LoadVoucherByVoucherNo(lstAdjvouchar[0].sVType, lstAdjvouchar[0].sVNO, null);
                            int bodycnt = objTransPayRequ.BodyData.Count();
                            if (bodycnt == 1)
                            {
                                int isactype = 0;
                                int itempbillcount = 0;
                                decimal dcmrt = 0;
                                decimal dstrt = 0; decimal dirt = 0; decimal dkftrt = 0; int itemid = 0;

                                TransHeader objheaderdat = objTransPayRequ.Header;
                                Focus.Common.DataStructs.IdNamePair[] objheaderextra = objTransPayRequ.HeaderExtra;
                                TransBody[] objbodydata = objTransPayRequ.BodyData;


                                // The absolute first amount of the source row is the base value
                                // that serves as the denominator for every rate below.
                                decimal dbasevalue = Math.Abs(objTransPayRequ.BodyData[0].Amounts[0]);
                                int itemPOSId = objBLGen.getFieldId(iCompId, lstAdjvouchar[0].sVType, "PlaceofSupply", 1);
                                itemPOSId = itemPOSId | 67108864;
                                int itemPricingId = objBLGen.getFieldId(iCompId, lstAdjvouchar[0].sVType, "InclusiveTax", 1);
                                itemPricingId = itemPricingId | 67108864;
                                // Copies the source's place-of-supply tag. If no matching header
                                // field exists, isactype stays 0 and that 0 is written to the
                                // refund header.
                                for (int h = 0; h < objTransPayRequ.HeaderExtra.Count(); h++)
                                {
                                    if (objTransPayRequ.HeaderExtra[h].ID == itemPOSId)
                                    {
                                        isactype = Convert.ToInt32(objTransPayRequ.HeaderExtra[h].Tag);
                                        break;
                                    }
                                }
                                for (int db = 0; db < objTransPayRequ.BodyData[0].BodyExtra.Count(); db++)
                                {
                                    if (objTransPayRequ.BodyData[0].BodyExtra[db].Name == "crt")
                                    {
                                        // The source holds tax amounts in these extras, so they
                                        // become percentages of the base: 90 on a base of 1000
                                        // gives 90*100/1000 = 9.00000. With a zero tag or a zero
                                        // base the raw value is kept.
                                        Decimal dTempcmrate = Convert.ToDecimal(objTransPayRequ.BodyData[0].BodyExtra[db].Tag);
                                        if (dTempcmrate != 0 && dbasevalue != 0)
                                        {
                                            dTempcmrate = Math.Round((dTempcmrate * 100 / dbasevalue), 5);
                                        }
                                        dcmrt = dTempcmrate;
                                    }
                                    if (objTransPayRequ.BodyData[0].BodyExtra[db].Name == "srt")
                                    {
                                        // The same amount-to-percentage step for SGST, rounded to
                                        // five decimals.
                                        Decimal dTempsrate = Convert.ToDecimal(objTransPayRequ.BodyData[0].BodyExtra[db].Tag);
                                        if (dTempsrate != 0 && dbasevalue != 0)
                                        {
                                            dTempsrate = Math.Round((dTempsrate * 100 / dbasevalue), 5);
                                        }
                                        dstrt = dTempsrate;
                                    }
                                    if (objTransPayRequ.BodyData[0].BodyExtra[db].Name == "irt")
                                    {
                                        // The same amount-to-percentage step for IGST.
                                        Decimal dTempirate = Convert.ToDecimal(objTransPayRequ.BodyData[0].BodyExtra[db].Tag);
                                        if (dTempirate != 0 && dbasevalue != 0)
                                        {
                                            dTempirate = Math.Round((dTempirate * 100 / dbasevalue), 5);
                                        }
                                        dirt = dTempirate;
                                    }
                                    if (objTransPayRequ.BodyData[0].BodyExtra[db].Name == "csrt")
                                    {
                                        // The same amount-to-percentage step for cess.
                                        Decimal dTempcsrate = Convert.ToDecimal(objTransPayRequ.BodyData[0].BodyExtra[db].Tag);
                                        if (dTempcsrate != 0 && dbasevalue != 0)
                                        {
                                            dTempcsrate = Math.Round((dTempcsrate * 100 / dbasevalue), 5);
                                        }
                                        dkftrt = dTempcsrate;
                                    }
                                    if (objTransPayRequ.BodyData[0].BodyExtra[db].Name == "Item")
                                    {
                                        // The item id is copied unchanged. Convert.ToInt32 throws
                                        // on a non-numeric tag, which ends in the catch.
                                        itemid = Convert.ToInt32(objTransPayRequ.BodyData[0].BodyExtra[db].Tag);
                                    }
                                }
                                // Dividing by 100 turns the percentages back into amounts of the
                                // refund, undoing the *100 above.
                                dtotalvalFound = 100;
                                //set voucher setup group
                                for (int set = 0; set < objTrans.HeaderExtra.Count(); set++)
                                {
                                    // The refund header takes the source's place of supply,
                                    // matched by the flagged id built earlier.
                                    if (objTrans.HeaderExtra[set].ID == iPOSFieldId)
                                        objTrans.HeaderExtra[set].Tag = isactype;
                                }
                                // Writes into the row chosen by iRowindex. An index outside
                                // BodyData throws and yields false.
                                for (int set = 0; set < objTrans.BodyData[iRowindex].BodyExtra.Count(); set++)
                                {
                                    if (iCGSTCodeId == objTrans.BodyData[iRowindex].BodyExtra[set].ID)
                                    {
                                        if (dcmrt != 0)
                                        {
                                            // Applies the rate to the stored absolute refund
                                            // amount: 9% on 500 gives 500*9/100 = 45.00000. A zero
                                            // rate is written as 0.
                                            dcmrt = Math.Round((lstAdjvouchar[0].dRefAmt * dcmrt / dtotalvalFound), 5);
                                        }
                                        // dcmrt now holds the amount rather than the rate, and
                                        // that amount is what goes into the field.
                                        objTrans.BodyData[iRowindex].BodyExtra[set].Tag = dcmrt;
                                    }
                                    if (iSGSTCodeId == objTrans.BodyData[iRowindex].BodyExtra[set].ID)
                                    {
                                        if (dstrt != 0)
                                        {
                                            // The same scaling for SGST, rounded to five decimals.
                                            dstrt = Math.Round((lstAdjvouchar[0].dRefAmt * dstrt / dtotalvalFound), 5);
                                        }
                                        objTrans.BodyData[iRowindex].BodyExtra[set].Tag = dstrt;
                                    }
                                    if (iIGSTCode == objTrans.BodyData[iRowindex].BodyExtra[set].ID)
                                    {
                                        if (dirt != 0)
                                        {
                                            // The same scaling for IGST.
                                            dirt = Math.Round((lstAdjvouchar[0].dRefAmt * dirt / dtotalvalFound), 5);
                                        }
                                        objTrans.BodyData[iRowindex].BodyExtra[set].Tag = dirt;
                                    }
                                    if (iCSTCodeId == objTrans.BodyData[iRowindex].BodyExtra[set].ID)
                                    {
                                        if (dkftrt != 0)
                                        {
                                            // The same scaling for cess.
                                            dkftrt = Math.Round((lstAdjvouchar[0].dRefAmt * dkftrt / dtotalvalFound), 5);
                                        }
                                        objTrans.BodyData[iRowindex].BodyExtra[set].Tag = dkftrt;
                                    }
                                    if (itmpItemFieldId == objTrans.BodyData[iRowindex].BodyExtra[set].ID)
                                    {
                                        // The row's item is set to the item of the source
                                        // voucher's single row.
                                        objTrans.BodyData[iRowindex].BodyExtra[set].Tag = itemid;
                                    }
                                }
                                // The refund row now carries the source's place of supply, item
                                // and amounts scaled to the refund.
                                return true;
                            }//end of bodycnt=1
                        }//end of stock advance count>0
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the index and conversion failures noted above, is shown
                // to the user, logged, and reported as false.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostRefundPaymentsTax : " + ex.Message);
                return false;
            }
            // Reached when no mapped voucher type matches the current one or the source voucher
            // does not have exactly one body row.
            return true;
        }
    }
}
