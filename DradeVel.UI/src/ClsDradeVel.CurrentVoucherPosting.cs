/*
 * Writes a list of per-row voucher values into a Transaction and returns it, along with two small
 * helpers. PostCurrentVocher takes one of two paths, chosen by the first entry's iPurPmtType. The
 * NotApplicable path maps entries onto the Normal body rows in order and rebuilds each row's Sales
 * screen data with Discount and GST fields. It adds up the tax and row amounts and, after the last
 * entry, may write that total into the first body row's billwise amounts. The other path writes
 * remarks, product, unit and computed tax amounts into body extra fields by row index.
 * ClearFiledsValues resets header and first-row body fields whose IDs are passed by position, and
 * InsertRCMTriggers calls IsTriggerRCM once per voucher type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;


using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Changes objTr in place and returns that same object, or null after showing and logging
        /// any exception. lstCurVoucherData must hold at least one entry, because element 0 is read
        /// before any count check; an empty list throws here and the catch returns null.
        /// </summary>
        public Transaction PostCurrentVocher(int iCompId, Transaction objTr,List<ClsRMCVoucherData> lstCurVoucherData, List<IDNameTag> lstHeaderFlds,List<IDNameTag> lstBodyFlds, List<ValidateProduct> lstProducts, bool bClear)
        {
            try
            {
                decimal dCGST = 0;
                decimal dSGST = 0;
                decimal dIGST = 0;
                string sColName = string.Empty;
                string sLedgerCol = string.Empty;
                string sDebit = string.Empty;
                decimal dNet = 0;
                // The first entry's voucher type is used for every row's screen field lookup
                // below.
                int iVoucherType = lstCurVoucherData[0].iVoucherType;
               
                 // Only the first entry's payment mode picks the branch, so every entry is handled
                 // by the same path.
                 if (lstCurVoucherData[0].iPurPmtType == (int)PurPmtMode.NotApplicable)
                 {
                     

                     int iOutNarr = 0;
                     if (lstHeaderFlds.Where(y => y.Tag == "sNarration").Count() > 0)
                     {
                         // The flag bit is ORed into the field Id so the result can be compared
                         // with HeaderExtra IDs below; if no sNarration field exists, iOutNarr
                         // stays 0.
                         iOutNarr = lstHeaderFlds.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864;
                     }
                     // Entry i goes to the i-th Normal row, so rows of other types are skipped. If
                     // there are fewer Normal rows than entries, lstNonEditedRow[i] throws and the
                     // method returns null.
                     List<int> lstNonEditedRow = new List<int>();

                     for (int i = 0; i < objTr.BodyData.Length; i++)
                     {
                         if (objTr.BodyData[i].RowType == _RowType.Normal)
                         {
                             lstNonEditedRow.Add(i);
                         }

                     }
                     
                    if (lstCurVoucherData.Count() > 0)
                    {
                        List<TransBody> TransBodyData = objTr.BodyData.ToList<TransBody>();
                        // Running total across all entries. It adds each entry's CGST, SGST and
                        // IGST amounts and, only when row 0 has billwise data, the entry's Amount.
                        // Example: two entries with Amount 100 and 200, CGST amounts 9 and 18 and
                        // SGST amounts 9 and 18 give 354.
                        decimal Amount=0;
                        for (int i = 0; i < lstCurVoucherData.Count; i++)
                        {
                            int iRow = lstNonEditedRow[i];
                            decimal iTotVAlue=lstCurVoucherData[i].Amount;
                          
                            objTr.BodyData[iRow].FATag = lstCurVoucherData[i].iTagValue;
                            // The header narration is overwritten on every iteration, so the last
                            // entry's narration is the one that stays.
                            for (int j = 0; j < objTr.HeaderExtra.Count(); j++)
                            {
                                if (objTr.HeaderExtra[j].ID == iOutNarr)
                                {
                                    objTr.HeaderExtra[j].Tag = lstCurVoucherData[i].snarration;
                                }
                            }
                            // The discount is read from the row's current screen data before that
                            // array is replaced further down. If several fields are named
                            // Discount, the last one wins.
                            decimal discount = 0;
                            if (objTr.BodyData[iRow].Sales != null && objTr.BodyData[iRow].Sales.ScreenData.Count() > 0)
                            {
                                for (int iScrIndex = 0; iScrIndex < objTr.BodyData[iRow].Sales.ScreenData.Count(); iScrIndex++)
                                {
                                    string ColumnName = objTr.BodyData[iRow].Sales.ScreenData[iScrIndex].FieldName;
                                    switch (ColumnName)
                                    {
                                        case "Discount":
                                            discount=Convert.ToDecimal(objTr.BodyData[iRow].Sales.ScreenData[iScrIndex].Input);
                                            break;
                                    }
                                }
                                dCGST = lstCurVoucherData[i].CGST;
                                dSGST = lstCurVoucherData[i].SGST;
                                dIGST = lstCurVoucherData[i].IGST;

                                List<ClsScreenFields> lstGSTScrField = new List<ClsScreenFields>();
                                 
                                // Screen fields are fetched again for each row with the same
                                // company and voucher type; sError is filled by reference when the
                                // call fails.
                                lstGSTScrField = objBLGSTR2.GetScreenFieldsFieldId(iCompId, iVoucherType, ref sError);
                                if (lstGSTScrField != null)
                                {
                                    if (lstGSTScrField.Count > 0)
                                    {
                                        // Only fields captioned CGST, SGST, IGST or Discount are
                                        // kept, in the order the fetch returned them.
                                        lstGSTScrField = lstGSTScrField.Where(x => x.sCaption == "CGST" || x.sCaption == "SGST" || x.sCaption == "IGST" || x.sCaption == "Discount").ToList();
                                        if (lstGSTScrField.Count > 0)
                                        {
                                            // The row's whole ScreenData array is replaced, so any
                                            // other field it held is dropped. When the filtered
                                            // list is empty, the old array is left as is.
                                            objTr.BodyData[iRow].Sales.ScreenData = new ScreenData[lstGSTScrField.Count];
                                            for (int p = 0; p < lstGSTScrField.Count; p++)
                                            {
                                                decimal dValue = 0;
                                                decimal dOutputVal = 0;
                                                
                                                // Discount keeps the earlier input and gets Value 0.
                                                // Each tax field gets the entry's rate as Input and
                                                // its amount as Value, and that amount is added to
                                                // Amount.
                                                if (lstGSTScrField[p].sCaption == "Discount")
                                                {
                                                    dValue = discount;
                                                }
                                                else if (lstGSTScrField[p].sCaption == "CGST")
                                                {
                                                    dValue = dCGST;
                                                    dOutputVal = lstCurVoucherData[i].CGSTAmount;
                                                    Amount += dOutputVal;
                                                }
                                                else if (lstGSTScrField[p].sCaption == "SGST")
                                                {
                                                    dValue = dSGST;
                                                    dOutputVal = lstCurVoucherData[i].SGSTAmount;
                                                    Amount += dOutputVal;
                                                }
                                                else if (lstGSTScrField[p].sCaption == "IGST")
                                                {
                                                    dValue = dIGST;
                                                    dOutputVal = lstCurVoucherData[i].IGSTAmount;
                                                    Amount += dOutputVal;
                                                }

                                                var objName = new ScreenData();
                                                objTr.BodyData[iRow].Sales.ScreenData[p] = objName;
                                                // Convert.ToInt16 throws OverflowException for a
                                                // column map outside the short range, which ends in
                                                // the catch.
                                                objTr.BodyData[iRow].Sales.ScreenData[p].ColMap = Convert.ToInt16(lstGSTScrField[p].iColMap);
                                                objTr.BodyData[iRow].Sales.ScreenData[p].FieldId = lstGSTScrField[p].iFieldId;
                                                objTr.BodyData[iRow].Sales.ScreenData[p].Input = dValue;
                                                objTr.BodyData[iRow].Sales.ScreenData[p].Value = dOutputVal;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no field list, the row keeps its existing screen data
                                    // and only a log line is written.
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostDataNotAvailableInAccounts : " + "GetScreenFieldsFieldId - " + sError);
                                }
                            }
                            // Billwise presence is checked on body row 0 for every entry, not on
                            // the row being filled.
                            if (TransBodyData[0].BillwiseData != null)
                            {
                                Amount = Amount + iTotVAlue;
                                // Billwise values are handled only after the last entry, so Amount
                                // then holds the full total.
                                if (i == lstCurVoucherData.Count - 1)
                                {
                                    // Two slots for the first reference types 0 and 1, plus one
                                    // slot per type 2 adjustment, or one spare slot when there are
                                    // none. Example: three type 2 adjustments give 5 slots.
                                    int iTotRow = 2;
                                    int itotBillwise = TransBodyData[0].BillwiseData.Where(x => x.iRefType == 2).Count();
                                    if (itotBillwise > 0)
                                    {
                                        iTotRow = iTotRow + itotBillwise;
                                    }
                                    else
                                    {
                                        iTotRow = iTotRow + 1;
                                    }
                                    BillAdjustment[] BodyBillvals = new BillAdjustment[iTotRow];

                                    // Only the first adjustment of type 0 is kept in slot 0; with
                                    // none, the slot is null.
                                    if (TransBodyData[0].BillwiseData.Where(x => x.iRefType == 0).Count() > 0)
                                    {
                                        BodyBillvals[0] = TransBodyData[0].BillwiseData.Where(x => x.iRefType == 0).ToList()[0];
                                    }
                                    else
                                    {
                                        BodyBillvals[0] = null; ;
                                    }
                                    // Same rule for type 1 in slot 1.
                                    if (TransBodyData[0].BillwiseData.Where(x => x.iRefType == 1).Count() > 0)
                                    {
                                        BodyBillvals[1] = TransBodyData[0].BillwiseData.Where(x => x.iRefType == 1).ToList()[0];
                                    }
                                    else
                                    {
                                        BodyBillvals[1] = null; ;
                                    }
                                    // Every type 2 adjustment is placed from slot 2 onward, in
                                    // list order.
                                    if (itotBillwise > 0)
                                    {
                                        int iPos = 2;
                                        List<BillAdjustment> deposit = TransBodyData[0].BillwiseData.Where(x => x.iRefType == 2).ToList<BillAdjustment>();
                                        for (int iDeposit = 0; iDeposit < deposit.Count; iDeposit++)
                                        {
                                            BodyBillvals[iPos] = deposit[iDeposit];
                                            iPos = iPos + 1;
                                        }
                                    }
                                    else
                                    {
                                        BodyBillvals[2] = null; 
                                    }
                                    // BodyBillvals is used only for this test. When there is no
                                    // type 1 adjustment and no type 2 adjustment, the first
                                    // billwise entry of body row 0 gets the total in all three
                                    // currency fields. In the example above, all three become 354.
                                    if (BodyBillvals[1] == null && BodyBillvals[2] == null)
                                    {
                                        objTr.BodyData[0].BillwiseData[0].mBATDBaseCurrency = Amount;
                                        objTr.BodyData[0].BillwiseData[0].mBATDBillCurrency = Amount;
                                        objTr.BodyData[0].BillwiseData[0].mNativeCurrency = Amount;
                                    }
                                }
                            }
                        }
                    }
                }
                 else
                {
                    // Field IDs stay 0 when the matching tag is absent from the header or body
                    // field lists.
                    int iOutNarr = 0;
                    int iRemarks = 0;
                    int iProductCode = 0;
                    int iUnit = 0;
                    int iCGST = 0;
                    int iSGST = 0;
                    int iIGST = 0;

                    if (lstHeaderFlds.Where(y => y.Tag == "sNarration").Count() > 0)
                    {
                        // Header field IDs take one flag bit and the body field IDs below take
                        // another, to match the ID forms of HeaderExtra and BodyExtra.
                        iOutNarr = lstHeaderFlds.Where(y => y.Tag == "sNarration").ToList()[0].Id | 67108864;
                    }
                    if (lstBodyFlds.Where(y => y.Tag == "sRemarks").Count() > 0)
                    {
                        iRemarks = lstBodyFlds.Where(y => y.Tag == "sRemarks").ToList()[0].Id | 16777216;
                    }
                    if (lstBodyFlds.Where(y => y.Tag == "Item").Count() > 0)
                    {
                        iProductCode = lstBodyFlds.Where(y => y.Tag == "Item").ToList()[0].Id | 16777216;
                    }
                    if (lstBodyFlds.Where(y => y.Tag == "Units").Count() > 0)
                    {
                        iUnit = lstBodyFlds.Where(y => y.Tag == "Units").ToList()[0].Id | 16777216;
                    }
                    if (lstBodyFlds.Where(y => y.Tag == "crt").Count() > 0)
                    {
                        iCGST = lstBodyFlds.Where(y => y.Tag == "crt").ToList()[0].Id | 16777216;
                    }
                    if (lstBodyFlds.Where(y => y.Tag == "srt").Count() > 0)
                    {
                        iSGST = lstBodyFlds.Where(y => y.Tag == "srt").ToList()[0].Id | 16777216;
                    }
                    if (lstBodyFlds.Where(y => y.Tag == "irt").Count() > 0)
                    {
                        iIGST = lstBodyFlds.Where(y => y.Tag == "irt").ToList()[0].Id | 16777216;
                    }

                    if (lstCurVoucherData.Count() > 0)
                    {
                        for (int i = 0; i < lstCurVoucherData.Count(); i++)
                        {
                            // Here entry i maps straight to body row i, regardless of row type, so
                            // objTr.BodyData needs at least as many rows as there are entries.
                            objTr.BodyData[i].FATag = lstCurVoucherData[i].iTagValue;
                            for (int j = 0; j < objTr.HeaderExtra.Count(); j++)
                            {
                                if (objTr.HeaderExtra[j].ID == iOutNarr)
                                {
                                    objTr.HeaderExtra[j].Tag = lstCurVoucherData[i].snarration;
                                }
                            }

                            // The stored GST values are treated as percentages of the row amount
                            // and turned into amounts rounded to 2 places. Math.Round uses
                            // banker's rounding by default. Example: net 1000 at CGST 9 gives
                            // 90.00, and 12.345 rounds to 12.34.
                            dNet = lstCurVoucherData[i].Amount;
                            dCGST = lstCurVoucherData[i].CGST;
                            dCGST = Math.Round(dNet * (dCGST / 100), 2); ;
                            dSGST = lstCurVoucherData[i].SGST;
                            dSGST = Math.Round(dNet * (dSGST / 100), 2);
                            dIGST = lstCurVoucherData[i].IGST;
                            dIGST = Math.Round(dNet * (dIGST / 100), 2); ;

                            // Every extra field is checked against each ID with separate ifs
                            // rather than else-ifs, so if two IDs are equal the later assignment
                            // wins.
                            for (int j = 0; j < objTr.BodyData[i].BodyExtra.Count(); j++)
                            {
                                if (iRemarks == objTr.BodyData[i].BodyExtra[j].ID)
                                {
                                    objTr.BodyData[i].BodyExtra[j].Tag = lstCurVoucherData[i].sRemarks;
                                }
                                if (iProductCode == objTr.BodyData[i].BodyExtra[j].ID)
                                {
                                    objTr.BodyData[i].BodyExtra[j].Tag = lstCurVoucherData[i].iProductCode;
                                }
                                if (iUnit == objTr.BodyData[i].BodyExtra[j].ID)
                                {
                                    // A unit id of 0 clears the field; otherwise the unit name is
                                    // looked up through objBLGen.
                                    if (lstCurVoucherData[i].iUnits != 0)
                                    {
                                        string sUnitName = objBLGen.GetUnitNameByID(lstCurVoucherData[i].iUnits);
                                        objTr.BodyData[i].BodyExtra[j].Tag = sUnitName;
                                    }
                                    else
                                    {
                                        objTr.BodyData[i].BodyExtra[j].Tag = "";
                                    }
                                }
                                if (iCGST == objTr.BodyData[i].BodyExtra[j].ID)
                                {
                                    // These fields receive the computed tax amounts, not the
                                    // rates.
                                    objTr.BodyData[i].BodyExtra[j].Tag = dCGST;
                                }
                                if (iSGST == objTr.BodyData[i].BodyExtra[j].ID)
                                {
                                    objTr.BodyData[i].BodyExtra[j].Tag = dSGST;
                                }
                                if (iIGST == objTr.BodyData[i].BodyExtra[j].ID)
                                {
                                    objTr.BodyData[i].BodyExtra[j].Tag = dIGST;
                                }
                            }
                        }
                    }
                    
                }
                // Returns the same instance that was passed in, now changed.
                return objTr;
            }
            catch (Exception ex)
            {
                // The error is shown and logged, and null is returned, so callers must check for
                // null before using the result.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCurrentVocher : " + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// lstFieldIds is read by position. Indexes 0 to 4 are header extra IDs and 5 to 9 are body
        /// extra IDs, checked on the first body row only. Index 2 is cleared to an empty string and
        /// every other matched field to 0. A list shorter than ten, or a transaction with no body
        /// rows, throws and gives null.
        /// </summary>
        public Transaction ClearFiledsValues(Transaction objTrans,List<int> lstFieldIds)
        {
            try
            {
                for (int iHeadExtra = 0; iHeadExtra < objTrans.HeaderExtra.Count(); iHeadExtra++)
                {
                    if (objTrans.HeaderExtra[iHeadExtra].ID == lstFieldIds[2])
                    {
                        objTrans.HeaderExtra[iHeadExtra].Tag = "";
                    }
                    if (objTrans.HeaderExtra[iHeadExtra].ID == lstFieldIds[3])
                    {
                        objTrans.HeaderExtra[iHeadExtra].Tag = 0;
                    }
                    if (objTrans.HeaderExtra[iHeadExtra].ID == lstFieldIds[4])
                    {
                        objTrans.HeaderExtra[iHeadExtra].Tag = 0;
                    }
                    if (objTrans.HeaderExtra[iHeadExtra].ID == lstFieldIds[0])
                    {
                        objTrans.HeaderExtra[iHeadExtra].Tag = 0;
                    }
                    if (objTrans.HeaderExtra[iHeadExtra].ID == lstFieldIds[1])
                    {
                        objTrans.HeaderExtra[iHeadExtra].Tag = 0;
                    }
                }

                // Only body row 0 is cleared; any later rows keep their values.
                for (int iBodyExtra = 0; iBodyExtra < objTrans.BodyData[0].BodyExtra.Count(); iBodyExtra++)
                {
                    if (lstFieldIds[5] == objTrans.BodyData[0].BodyExtra[iBodyExtra].ID)
                    {
                        objTrans.BodyData[0].BodyExtra[iBodyExtra].Tag = 0;
                    }
                    if (lstFieldIds[6] == objTrans.BodyData[0].BodyExtra[iBodyExtra].ID)
                    {
                        objTrans.BodyData[0].BodyExtra[iBodyExtra].Tag = 0;
                    }
                    if (lstFieldIds[7] == objTrans.BodyData[0].BodyExtra[iBodyExtra].ID)
                    {
                        objTrans.BodyData[0].BodyExtra[iBodyExtra].Tag = 0;
                    }
                    if (lstFieldIds[8] == objTrans.BodyData[0].BodyExtra[iBodyExtra].ID)
                    {
                        objTrans.BodyData[0].BodyExtra[iBodyExtra].Tag = 0;
                    }
                    if (lstFieldIds[9] == objTrans.BodyData[0].BodyExtra[iBodyExtra].ID)
                    {
                        objTrans.BodyData[0].BodyExtra[iBodyExtra].Tag = 0;
                    }
                }
                return objTrans;
            }
            catch (Exception ex)
            {
                // Failure is shown and logged the same way as in PostCurrentVocher, and null is
                // returned.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ClearFiledsValues : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// iResult is set to 0 and never changed, so both the normal and the error path return 0.
        /// </summary>
        int InsertRCMTriggers(List<IdNameTag> lstRCMVTypes)
        {
            int iResult = 0;
            try
            {
                // The company id comes from application-wide properties; Convert.ToInt32 turns a
                // missing (null) entry into 0.
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                if (lstRCMVTypes.Count > 0)
                {
                    for (int iCount = 0; iCount < lstRCMVTypes.Count; iCount++)
                    {
                        // Called once per voucher type with the ReverseChargeExceed name. A result
                        // of 0 shows the sError text and the loop carries on with the next type.
                        int iInserttirggers = objBLPref.IsTriggerRCM(iCompId, lstRCMVTypes[iCount].ID, "ReverseChargeExceed", ref sError, "");
                        if (iInserttirggers == 0)
                        {
                            FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                return iResult;
            }
            catch (Exception ex)
            {
                // Any exception stops the loop, so later voucher types are not processed.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] InsertRCMTriggers : " + ex.Message);
                return iResult = 0;
            }
        }
    }
}
