/*
 * Prepares PDC entries for conversion into vouchers and stores which voucher type each PDC type
 * converts into. GetPDCDetails turns the mapping array into grid columns and fetches raw rows
 * through GetPDCDetailsData. It then assigns the voucher number each converted voucher will take
 * and swaps in the contra account when reverse posting is on. Finally it folds rows that share a
 * cheque number into one row whose ids, amounts and accounts are comma-joined lists.
 * SaveMappingDetails rewrites the current year's mapping table inside one transaction, and
 * GetDataTypeOfVoucherField looks up a field's data type across the yearly voucher field tables,
 * all sharing the m_objDB field and the audit fields bAuditLog, objUtilities, objSecurityLog and
 * iLogId with the rest of the class.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Printing;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.CoreMasters.BL;
using Focus.Transactions.BL;
using Focus.TranSettings.BL;
using Focus.RD.BL;
using System.Linq;
using System.ServiceModel;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        /// <summary>
        /// Returns the iDataTypeId of the core field behind a voucher field, or 0 when no yearly
        /// table holds the field or a step throws. iFieldId may carry a flag bit above the low 16
        /// bits, which is stripped before the lookup.
        /// </summary>
        public byte GetDataTypeOfVoucherField(int iLoginYearId, Database m_objDB, int iFieldId)
        {
            byte iDataType = 0;
            long lFieldId = 0;

            try
            {
                // Only the first flag found is removed, checked in the order 1024, 256, 512, 2048,
                // each shifted left by 16. Example: 1024 << 16 is 67108864, so an iFieldId of
                // 67108869 is looked up as 5.
                if ((iFieldId & ((Int32)1024 << 16)) > 0)
                {
                    lFieldId = iFieldId - (iFieldId & ((Int32)1024 << 16));
                }
                else if ((iFieldId & ((Int32)256 << 16)) > 0)
                {
                    lFieldId = iFieldId - (iFieldId & ((Int32)256 << 16));
                }
                else if ((iFieldId & ((Int32)512 << 16)) > 0)
                {
                    lFieldId = iFieldId - (iFieldId & ((Int32)512 << 16));
                }
                else if ((iFieldId & ((Int32)2048 << 16)) > 0)
                {
                    lFieldId = iFieldId - (iFieldId & ((Int32)2048 << 16));
                }

                // Based on the finanacial year

                for (int i = 0; i <= iLoginYearId; i++)
                {
                    // Yearly tables are searched from year id 0 up to and including iLoginYearId,
                    // and the lowest year id whose table returns a value decides the result.
                    string query = string.Format(
                                            @"
                                            select iDataTypeId from cCore_Fields F
                                            inner join cCore_VoucherFields_{0} VF on VF.iUniqueId = F.iFieldId where VF.iFieldId  ={1} ", i, lFieldId);
                    object val = m_objDB.ExecuteScalar(CommandType.Text, query);
                    // ExecuteScalar gives null when no row matches, which moves the search on to
                    // the next year; a NULL column comes back as DBNull, which Convert.ToByte
                    // rejects, so that case lands in the catch and yields 0.
                    if (val != null)
                    {
                        iDataType = System.Convert.ToByte(val);
                        break;
                    }
                }
                return iDataType;
            }
            catch (Exception fex)
            {
                // The search stops at the first exception, such as a year table that cannot be
                // queried, and 0 is returned because no match has been converted yet.
                return iDataType;
            }
        }
        /// <summary>
        /// Returns one merged row per cheque for the conversion grid, or null with strErrorMsg set
        /// when a step fails. strErrorMsg must come in as string.Empty, because each check after a
        /// call treats any other value, null included, as an error. arrPDCConversionDet must hold
        /// at least one mapping, since its first element supplies the grid customization.
        /// </summary>
        public PDCDetails[] GetPDCDetails(int iCompanyId, int iAsOnDate, Boolean bIsPostOnDateChecked, int iPostOnDate,
            PDCConversionDetails[] arrPDCConversionDet, string strFilterQuery, int iPageNo, ref int iNoOfPages,
            int iTotalRowsPerPage, ref string strErrorMsg, PDCParameterDetails objPDCParameterDetails)
        {
            PDCDetails[] arrPDCDetails = null;

            PDCGridCustomization[] arrGridCust = arrPDCConversionDet[0].PDCGridCustomization;
            List<PDCDetails> objPDCReturnDetails = null;
            bool bRecon = objPDCParameterDetails.ReversePosting;
            int iDefaultContra;
            int iUserId = objPDCParameterDetails.UserId;
            int iLanguageId = objPDCParameterDetails.LanguageId;
            Boolean bCheck = objPDCParameterDetails.bChkVNo;
            try
            {
                #region "Audit Logging"
                int iDuration = 0;
                // The objUtilities created here is reused by the closing audit entry near the end,
                // which is written under the same bAuditLog flag.
                if (bAuditLog == true)
                {
                    objUtilities = new Utilities();
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ActionId = LogActions.PDCToVoucherConversion;
                    objSecurityLog.ActionType = AuditActionType.View;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.ModuleId = MenuTypes.PDCToVoucherConversion;
                    objSecurityLog.RecordId = 0;
                    objSecurityLog.ScreenId = 0;
                    iDuration = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iDuration, m_objCalType);
                }
                #endregion

                List<GridFields> objGridFields = new List<GridFields>();

                string[] sVoucherNo = null;
                VoucherWiz objVoucherFlds = new VoucherWiz();

                if (arrGridCust != null && arrGridCust.Length > 0)
                {
                    for (int i = 0; i < arrPDCConversionDet.Length; i++)
                    {
                        // Every mapping keeps only the columns marked Exist, so from here on
                        // arrPDCConversionDet[0].PDCGridCustomization holds no hidden columns.
                        arrPDCConversionDet[i].PDCGridCustomization = arrGridCust.Where(col => col.Exist == true).ToArray();
                    }
                    List<VWVoucherFields> arrVoucherFields = new List<VWVoucherFields>();
                    bool bChecked = false;
                    int yearId = FConvert.GetYearId(iCompanyId);
                    List<int> arrVouchers = GetPDCVoucherTypes(iCompanyId, yearId);
                    // Fields are gathered from every PDC voucher type of the current year, leaving
                    // out fields allowed in narration. A field id already collected from an
                    // earlier type is not added again, so the first type's definition of a shared
                    // field is kept.
                    for (int iDoc = 0; iDoc < arrVouchers.Count(); iDoc++)
                    {
                        VWVoucherFields[] arrPDCfields = objVoucherFlds.GetDocFields(arrVouchers[iDoc], iCompanyId, 0, iLanguageId).Where(Field => Field.bAllowInNarration == false).ToArray();
                        for (int iFlds = 0; iFlds < arrPDCfields.Length; iFlds++)
                        {
                            VWVoucherFields tempfield = arrPDCfields[iFlds];
                            if (arrVoucherFields.Where(Voucherfield => Voucherfield.iFieldId == tempfield.iFieldId).Count() <= 0)
                            {
                                arrVoucherFields.Add(tempfield);
                            }
                        }
                    }
                    // Each kept column is matched against the collected fields by field name or by
                    // header text, and only the first matching field produces a GridFields entry;
                    // columns with no match add nothing. Because of the Exist filter above,
                    // bChecked is always true here, so every entry is marked selected and takes
                    // the column's width.
                    foreach (PDCGridCustomization prpGridCust in arrPDCConversionDet[0].PDCGridCustomization)
                    {
                        foreach (VWVoucherFields prpVoucherFlds in arrVoucherFields)
                        {
                            if (prpVoucherFlds.sFieldName == prpGridCust.sFieldName || prpVoucherFlds.sFieldName == prpGridCust.sHeaderText)
                            {
                                if (prpGridCust.Exist == true)
                                {
                                    bChecked = true;
                                }
                                else
                                {
                                    bChecked = false;
                                }
                                GridFields objFields = new GridFields();
                                objFields.FieldId = prpVoucherFlds.iFieldId;
                                objFields.FieldName = prpVoucherFlds.sFieldName;
                                objFields.Caption = prpVoucherFlds.sCaption;
                                objFields.IsSelected = bChecked;
                                objFields.IsBody = prpVoucherFlds.bBody;
                                objFields.Width = prpGridCust.iWidth;
                                objGridFields.Add(objFields);
                                break;
                            }
                        }
                    }
                }
                // ReversePosting and the negation of IsPostAll are passed through, and iNoOfPages
                // is filled in by reference.
                arrPDCDetails = GetPDCDetailsData(iCompanyId, iAsOnDate, bIsPostOnDateChecked, iPostOnDate, arrPDCConversionDet, strFilterQuery, iPageNo, ref iNoOfPages,
                    iTotalRowsPerPage, ref strErrorMsg, objGridFields, iUserId, iLanguageId,
                    objPDCParameterDetails.ReversePosting, !objPDCParameterDetails.IsPostAll, objPDCParameterDetails.SortBy);
                if (strErrorMsg != string.Empty)
                    return null;
                if (arrPDCDetails != null && arrPDCDetails.Length > 0)
                {
                    objPDCReturnDetails = new List<PDCDetails>();
                    PDCDetails[] sPDCDet = null;
                    iPageNo = iNoOfPages;
                    PDCDetails prpGivenDetails;
                    string strNextNo = "";
                    for (int i = 0; i < arrPDCDetails.Length; i++)
                    {
                        // A row's mapping is the one whose PDCDocNo equals the row's VoucherType;
                        // its BankId, when positive, becomes the default contra account for this
                        // row.
                        PDCConversionDetails[] arrPDCdet = arrPDCConversionDet.Where(data => data.PDCDocNo == arrPDCDetails[i].VoucherType).ToArray();
                        iDefaultContra = (arrPDCdet[0].BankId <= 0) ? 0 : arrPDCdet[0].BankId;
                        if (arrPDCdet != null && arrPDCdet.Length > 0)
                        {
                            // GetNextVoucherNo works from the mapping's prefix and converted
                            // voucher type; any error it reports ends the whole call with null.
                            strNextNo = GetNextVoucherNo(iCompanyId, arrPDCdet[0].Prefix, ref strErrorMsg, arrPDCdet[0].ConvertedDocNo, bCheck, arrPDCDetails[i].VoucherNo);
                            if (strErrorMsg != string.Empty)
                                return null;
                            VoucherWiz objVoucher = new VoucherWiz();
                            VWVoucherSettings objVoucherSettings = objVoucher.LoadVoucherSettings(arrPDCDetails[i].ConvertedVoucherType, iCompanyId, ref strErrorMsg);
                            if (strNextNo != "")
                            {
                                // With bChkVNo set, the row takes the next number, which is then
                                // compared with the VoucherNo of each row converting into the same
                                // voucher type, skipping the first of them. On a clash the row's
                                // own VoucherNo plus a dash and the position is used instead.
                                // Example: next number 12 and the second such row's VoucherNo also
                                // 12 turn a row with VoucherNo 7 into 7-1.
                                if (bCheck)
                                {
                                    arrPDCDetails[i].ReassignedVNo = strNextNo; ;
                                    sVoucherNo = arrPDCDetails.Where(data => data.ConvertedVoucherType == arrPDCdet[0].ConvertedDocNo).Select(data => data.VoucherNo).ToArray();
                                    for (int svoucher = 0; svoucher <= sVoucherNo.Length - 1; svoucher++)
                                    {
                                        if ((svoucher > 0) && (arrPDCDetails[i].ReassignedVNo == sVoucherNo[svoucher]))
                                        {
                                            string VchNo = "";

                                            VchNo = arrPDCDetails[i].VoucherNo + "-" + (svoucher).ToString();

                                            if (sVoucherNo[svoucher] == VchNo)
                                                VchNo = arrPDCDetails[i].VoucherNo + "-" + (svoucher + 1).ToString();

                                            arrPDCDetails[i].ReassignedVNo = VchNo;

                                        }
                                    }
                                    // Each row keeps its own number, including any suffix
                                    // computed just above.
                                }
                                else
                                {
                                    if ((objVoucherSettings.VoucherSeries == null || objVoucherSettings.VoucherSeries.Count() < 0))
                                    {
                                        string sNextVoucherNo;
                                        // When VoucherSeries is null, one number is derived from
                                        // strNextNo, or the bare prefix when strNextNo is just the
                                        // prefix, and written to every row converting into this
                                        // voucher type, overwriting numbers set for them on
                                        // earlier passes.
                                        if (strNextNo != arrPDCdet[0].Prefix)
                                            sNextVoucherNo = FConvert.GetNextNo(strNextNo);
                                        else
                                            sNextVoucherNo = arrPDCdet[0].Prefix;


                                        for (int x = 0; x < arrPDCDetails.Length; x++)
                                        {
                                            if (arrPDCDetails[x].ConvertedVoucherType == arrPDCdet[0].ConvertedDocNo)
                                                arrPDCDetails[x].ReassignedVNo = sNextVoucherNo == null ? "1" : sNextVoucherNo; //Calculating auto number logic when voucher no field does not exists
                                        }
                                    }
                                }
                            }
                            // Reverse posting keeps the cheque's account on one side of the row
                            // and puts iDefaultContra on the other.
                            if (bRecon)
                            {
                                int iContraPref = GetPrefVal(Convert.ToInt32(PreferenceCategories.VoucherPrinting), Convert.ToInt32(PDC.ContraAccount), ref m_objDB, iCompanyId);
                                // PDCDisc holds comma-separated flags; if any is the text True the
                                // cheque counts as discounted, and the contra comes from the
                                // transaction recorded in cCore_ChequeDiscounting for this PDC
                                // transaction instead of from the mapping's BankId.
                                if ((arrPDCDetails[i].PDCDisc.Split(',').ToArray()).Any(lt => lt == "True"))
                                {
                                    string sQuery = "";
                                    // The ContraAccount preference picks the column: when its
                                    // value masked with 0xFF00 equals 0x1200 the book number of
                                    // the change-discount transaction is read, otherwise the iCode
                                    // of the transaction with the next id. Example: 0x1203 &
                                    // 0xFF00 is 0x1200.
                                    if ((iContraPref & 0xFF00) == 0x1200)
                                    {
                                        sQuery = string.Format("select iBookNo from tCore_Data_{0}  where iTransactionId=(select iChangeDiscTransId from cCore_ChequeDiscounting where iPDRTransId={1})", FConvert.GetYearId(iCompanyId), arrPDCDetails[i].TransactionId);
                                    }
                                    else
                                    {
                                        sQuery = string.Format("select iCode from tCore_Data_{0}  where iTransactionId=(select (iChangeDiscTransId+1) from cCore_ChequeDiscounting where iPDRTransId={1})", FConvert.GetYearId(iCompanyId), arrPDCDetails[i].TransactionId);
                                    }
                                    // Convert.ToInt32 turns a null scalar, returned when no row
                                    // matches, into 0, which leaves ChangedAccount unset below.
                                    iDefaultContra = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery)); ;
                                }

                                // For converted types whose high byte is 0x12 the contra always
                                // becomes the debit account, and a positive SumAmt first moves the
                                // old debit account to the credit side. Example: debit 10, credit
                                // 20, SumAmt 500 and contra 7 give credit 10 and debit 7.
                                if ((arrPDCDetails[i].ConvertedVoucherType & 0xFF00) == 0x1200)
                                {
                                    if (arrPDCDetails[i].SumAmt > 0)
                                    {
                                        arrPDCDetails[i].CreditAccount = arrPDCDetails[i].DebitAccount;
                                        arrPDCDetails[i].DebitAccount = iDefaultContra;
                                    }
                                    else
                                    {
                                        arrPDCDetails[i].CreditAccount = arrPDCDetails[i].CreditAccount;
                                        arrPDCDetails[i].DebitAccount = iDefaultContra;
                                    }
                                }
                                else if (arrPDCDetails[i].SumAmt < 0)
                                {
                                    // For other types the contra becomes the credit account, and a
                                    // negative SumAmt first moves the old credit account to the
                                    // debit side.
                                    arrPDCDetails[i].DebitAccount = arrPDCDetails[i].CreditAccount;
                                    arrPDCDetails[i].CreditAccount = iDefaultContra;
                                }
                                else
                                {
                                    arrPDCDetails[i].DebitAccount = arrPDCDetails[i].DebitAccount;
                                    arrPDCDetails[i].CreditAccount = iDefaultContra;
                                }
                            }
                            if (iDefaultContra > 0)
                                arrPDCDetails[i].ChangedAccount = iDefaultContra;
                        }
                        // Every row must carry an sChequeNo extra field, since cheque numbers
                        // drive the grouping below; the first row without one stops the call with
                        // an error and null.
                        if (arrPDCDetails[i].Properties.Where(data => data.PropCaption.FieldName == "sChequeNo").Count() <= 0)
                        {
                            strErrorMsg = "sChequeNo ExtraField is missing. Create this extra field in PDR and PDP Vouchers.";
                            return null;
                        }
                        string strChequeNo = Convert.ToString((arrPDCDetails[i].Properties.Where(data => data.PropCaption.FieldName == "sChequeNo").First().Value));
                        // Rows whose sCheqNo equals this row's sChequeNo value form one group;
                        // sorting by PDCDisc as text puts False ahead of True.
                        sPDCDet = arrPDCDetails.Where(data => data.sCheqNo == strChequeNo).ToArray();
                        sPDCDet = sPDCDet.OrderBy(data => data.PDCDisc).ToArray();
                        string strtranidlist = "";
                        string strBodyIdList = "";
                        string strFaTagList = "";
                        string sCustAccList = "";
                        string sCreditAccList = "";
                        string sPDCDiscList = "";
                        string sAmtList = "";
                        decimal decDebitAmt = new decimal();
                        decimal decCreditAmt = new decimal();
                        double decSumAmt = 0;
                        // The merged row takes its header values from row i and shares row i's
                        // property objects, so the notes written below also change the properties
                        // row i holds.
                        prpGivenDetails = new PDCDetails();
                        prpGivenDetails.UpdatFA = arrPDCDetails[i].UpdatFA;
                        prpGivenDetails.VoucherNo = arrPDCDetails[i].VoucherNo;
                        prpGivenDetails.VoucherType = arrPDCDetails[i].VoucherType;
                        prpGivenDetails.YearId = arrPDCDetails[i].YearId;
                        prpGivenDetails.Select = arrPDCDetails[i].Select;
                        prpGivenDetails.ReassignedVNo = arrPDCDetails[i].ReassignedVNo;
                        prpGivenDetails.MDate = arrPDCDetails[i].MDate;
                        prpGivenDetails.MaturityDate = arrPDCDetails[i].MaturityDate;
                        prpGivenDetails.HeaderId = arrPDCDetails[i].HeaderId;
                        prpGivenDetails.DebitAccount = arrPDCDetails[i].DebitAccount;
                        prpGivenDetails.ConvertedVoucherType = arrPDCDetails[i].ConvertedVoucherType;
                        prpGivenDetails.CrAccount = arrPDCDetails[i].CrAccount;
                        prpGivenDetails.CreditAccount = arrPDCDetails[i].CreditAccount;
                        prpGivenDetails.CustAcc = arrPDCDetails[i].CustAcc;
                        prpGivenDetails.Properties = arrPDCDetails[i].Properties;
                        prpGivenDetails.iNoOfDecimals = arrPDCDetails[i].iNoOfDecimals;
                        prpGivenDetails.bIsNumericSeparator = arrPDCDetails[i].bIsNumericSeparator;
                        prpGivenDetails.ChangedAccount = arrPDCDetails[i].ChangedAccount;
                        prpGivenDetails.SumAmt = arrPDCDetails[i].SumAmt;
                        string strCustAccounts = string.Empty;
                        // Each row of the group adds its customer account, discount flags,
                        // transaction id, body id, FA tag and amount to comma-terminated lists.
                        // The trailing comma is cut off after the loop, so the lists line up by
                        // position.
                        for (int k = 0; k < sPDCDet.Length; k++)
                        {
                            strCustAccounts += sPDCDet[k].CustAcc + ",";
                            // For high byte 0x12 a positive SumAmt lists the credit account and
                            // anything else the debit account, whatever bRecon holds. For 0x13 a
                            // negative SumAmt lists the debit account unless reverse posting is
                            // on, otherwise the credit account. Rows of other types add nothing to
                            // this list.
                            if ((sPDCDet[k].ConvertedVoucherType & 0xFF00) == 0x1200)
                            {
                                if (Convert.ToDecimal(sPDCDet[k].SumAmt) > 0 && !bRecon)
                                    sCustAccList += sPDCDet[k].CreditAccount + ",";
                                else if (bRecon && Convert.ToDecimal(sPDCDet[k].SumAmt) > 0)
                                    sCustAccList += sPDCDet[k].CreditAccount + ",";
                                else
                                    sCustAccList += sPDCDet[k].DebitAccount + ",";
                            }
                            else if ((sPDCDet[k].ConvertedVoucherType & 0xFF00) == 0x1300)
                            {
                                if (Convert.ToDecimal(sPDCDet[k].SumAmt) < 0 && !bRecon)
                                    sCustAccList += sPDCDet[k].DebitAccount + ",";
                                else
                                    sCustAccList += sPDCDet[k].CreditAccount + ",";
                            }
                            sPDCDiscList += sPDCDet[k].PDCDisc + ",";
                            strtranidlist += sPDCDet[k].TransactionId + ",";
                            strBodyIdList += sPDCDet[k].BodyId + ",";
                            strFaTagList += sPDCDet[k].FATag + ",";
                            sAmtList += sPDCDet[k].Amount + ",";
                            decDebitAmt += Convert.ToDecimal(sPDCDet[k].DebitAmt);
                            decCreditAmt += Convert.ToDecimal(sPDCDet[k].CreditAmt);
                            decSumAmt += Convert.ToDouble(sPDCDet[k].SumAmt);
                            // sNotes1 is preferred over sNotes2. Each row's chosen note is
                            // appended, and the merged row's matching property is rewritten with
                            // the list so far, so after the loop it holds the notes of the whole
                            // group.
                            if (sPDCDet[k].Properties.Where(data => data.PropCaption.FieldName == "sNotes1").ToArray().Length > 0)
                            {
                                sCreditAccList += sPDCDet[k].Properties.Where(data => data.PropCaption.FieldName == "sNotes1").First().Value + ",";
                                prpGivenDetails.Properties.Where(data => data.PropCaption.FieldName == "sNotes1").First().Value = sCreditAccList.Substring(0, sCreditAccList.Length - 1);
                            }
                            else if (sPDCDet[k].Properties.Where(data => data.PropCaption.FieldName == "sNotes2").ToArray().Length > 0)
                            {
                                sCreditAccList += sPDCDet[k].Properties.Where(data => data.PropCaption.FieldName == "sNotes2").First().Value + ",";
                                prpGivenDetails.Properties.Where(data => data.PropCaption.FieldName == "sNotes2").First().Value = sCreditAccList.Substring(0, sCreditAccList.Length - 1);
                            }
                            // Rows after the first in the group advance i so the outer loop skips
                            // them, which lines up only when the group's rows follow row i
                            // directly in arrPDCDetails. Example: a group of three moves i on by
                            // two, and the loop's own increment makes the next pass start three
                            // rows later.
                            if (k != 0)
                                i++;
                        }
                        Object decSumTotal;
                        // The summed SumAmt is shown as an absolute value formatted by InsertComma
                        // with row i's decimals and separator setting. TotalCreditAmt keeps the
                        // same absolute total as a number, and DebitAmt the plain summed debit.
                        decSumTotal = Math.Abs(decSumAmt);
                        decSumTotal = RDCommon.InsertComma(Convert.ToDouble(decSumTotal), prpGivenDetails.iNoOfDecimals, prpGivenDetails.bIsNumericSeparator);
                        prpGivenDetails.CreditAmt = decSumTotal.ToString();
                        prpGivenDetails.DebitAmt = decDebitAmt;
                        prpGivenDetails.TotalCreditAmt = Math.Abs(Convert.ToDecimal(decSumAmt));
                        prpGivenDetails.FATag = strFaTagList.Substring(0, strFaTagList.Length - 1);
                        prpGivenDetails.TransactionId = strtranidlist.Substring(0, strtranidlist.Length - 1);
                        prpGivenDetails.PDCDisc = sPDCDiscList.Substring(0, sPDCDiscList.Length - 1);
                        // Without reverse posting, a group holding any discounted cheque gets no
                        // changed account; otherwise the mapping's contra replaces the debit
                        // account.
                        if (!bRecon && iDefaultContra > 0)
                        {
                            prpGivenDetails.ChangedAccount = (prpGivenDetails.PDCDisc.Split(',').ToArray()).Contains("True") ? 0 : iDefaultContra;
                            if (prpGivenDetails.ChangedAccount > 0)
                            {
                                prpGivenDetails.DebitAccount = iDefaultContra;
                            }
                        }
                        prpGivenDetails.sCustAcc = sCustAccList.Substring(0, sCustAccList.Length - 1);
                        prpGivenDetails.BodyId = strBodyIdList.Substring(0, strBodyIdList.Length - 1);
                        prpGivenDetails.Amount = sAmtList.Substring(0, sAmtList.Length - 1);
                        prpGivenDetails.CustAcc = strCustAccounts.Substring(0, strCustAccounts.Length - 1);
                        objPDCReturnDetails.Add(prpGivenDetails);
                    }
                }
                else
                {
                    // Finding no rows is not a failure: the error text is set, but an empty array
                    // is returned instead of null.
                    strErrorMsg = "msgNoPdc_PDC";
                    objPDCReturnDetails = new List<PDCDetails>();
                }
                // The closing audit entry records the final strErrorMsg, so the empty-result text
                // is logged as well.
                if (bAuditLog == true)
                {
                    #region "Unlocking the Form"
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ActionId = LogActions.PDCToVoucherConversion;
                    objSecurityLog.ActionType = AuditActionType.View;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.ModuleId = MenuTypes.PDCToVoucherConversion;
                    objSecurityLog.RecordId = 0;
                    objSecurityLog.ScreenId = 0;
                    objSecurityLog.Message = strErrorMsg;
                    iDuration = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iDuration, m_objCalType);
                    #endregion
                }
            }
            catch (Exception Ex)
            {
                // An exception on any row discards every merged row built so far and returns null
                // with the exception's message.
                strErrorMsg = Ex.Message;
                return null;
            }
            return objPDCReturnDetails.ToArray();
        }

        /// <summary>
        /// Replaces the current year's PDC mapping table with one row per entry of
        /// arrPDCConversionDet in one transaction, and reports failure through iErrorNo and
        /// strErrorMsg instead of throwing.
        /// </summary>
        public void SaveMappingDetails(int iCompanyId, PDCConversionDetails[] arrPDCConversionDet, ref int iErrorNo, ref string strErrorMsg)
        {
            DbTransaction objTrans = null;
            try
            {
                // The shared m_objDB and m_Connection fields are reassigned here, and
                // GetPDCDetails reads the same m_objDB for its contra lookups.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                m_Connection = m_objDB.CreateConnection();
                int yearId = FConvert.GetYearId(iCompanyId);
                m_Connection.Open();
                // One ReadCommitted transaction covers the delete and every insert, so a failure
                // on any row also rolls back the delete and the old mappings stay.
                objTrans = m_Connection.BeginTransaction(IsolationLevel.ReadCommitted);

                string sQuery = string.Empty;
                // Deleting every row first makes the array the complete new set: an empty array
                // commits an empty table, and duplicate entries are each sent as their own insert.
                sQuery = string.Format("DELETE FROM cCore_PDCMappingDetails_{0}", yearId);
                m_objDB.ExecuteNonQuery(objTrans, CommandType.Text, sQuery);
                foreach (PDCConversionDetails prpMapping in arrPDCConversionDet)
                {
                    int iDuration = 0;
                    if (bAuditLog == true)
                    {
                        objUtilities = new Utilities();
                        objSecurityLog = new SecurityLog();
                        objSecurityLog.ActionId = LogActions.Create;
                        objSecurityLog.ActionType = AuditActionType.View;
                        objSecurityLog.LogId = iLogId;
                        objSecurityLog.ModuleId = MenuTypes.PDCToVoucherConversion;
                        objSecurityLog.RecordId = 0;
                        objSecurityLog.ScreenId = 0;
                        iDuration = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iDuration, m_objCalType);
                    }

                    // The voucher type ids go into the statement text, while the prefix is passed
                    // as a parameter and a null prefix is stored as an empty string.
                    sQuery = string.Format(@"INSERT INTO cCore_PDCMappingDetails_{2}(iPDCVoucherType, iVoucherType, sPrefix)
                                                VALUES({0}, {1}, @sPrefix);", prpMapping.PDCDocNo, prpMapping.ConvertedDocNo, yearId);
                    DbCommand objCmd = m_objDB.GetSqlStringCommand(sQuery);
                    m_objDB.AddInParameter(objCmd, "@sPrefix", DbType.String, prpMapping.Prefix ?? string.Empty);
                    m_objDB.ExecuteNonQuery(objCmd, objTrans);

                    if (bAuditLog == true)
                    {
                        // Audit Logging 
                        objSecurityLog = new SecurityLog();
                        objSecurityLog.ActionId = LogActions.Create;
                        objSecurityLog.ActionType = AuditActionType.Save;
                        objSecurityLog.LogId = iLogId;
                        objSecurityLog.ModuleId = MenuTypes.PDCToVoucherConversion;
                        objSecurityLog.RecordId = prpMapping.PDCDocNo;
                        objSecurityLog.ScreenId = 0;
                        objSecurityLog.IntVal = prpMapping.ConvertedDocNo;
                        iDuration = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iDuration, m_objCalType);
                    }
                }
                // The commit comes only after every insert and its audit entries have finished
                // without an exception.
                objTrans.Commit();
            }
            catch (SqlException Sqlex)
            {
                // A SqlException reports the server's error number, while any other failure
                // reports -1; in both cases the transaction is rolled back if it had been started.
                if (objTrans != null)
                    objTrans.Rollback();
                strErrorMsg = Sqlex.Message;
                iErrorNo = Sqlex.Number;
            }
            catch (Exception ex)
            {
                if (objTrans != null)
                    objTrans.Rollback();
                strErrorMsg = ex.Message;
                iErrorNo = -1;
            }
            finally
            {
                // Closing here covers commit and rollback alike, so the connection opened above
                // does not stay open.
                if (m_Connection.State == ConnectionState.Open)
                    m_Connection.Close();
            }
        }

    }

}
