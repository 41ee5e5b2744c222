/*
 * Imports sales invoices as vouchers, one voucher per run of consecutive rows sharing an invoice
 * number. SetSalDate drives the whole flow: it picks the voucher number, place-of-supply code and
 * HSN value from the source columns named in HeaderFieldClass, and deletes any existing voucher
 * with that number. It then finds or creates the party ledger, the "GST Sales" account and each
 * item's product, builds one body line per item with tax screen data, and posts the voucher.
 * setTransHeader and setTransBody map a single field id and string value onto a header or body.
 * setTransBody applies fields one at a time, so the order of calls decides what some fields can
 * read. GetMasterIdByCode and EscapeSqlValue supply the lookups and quoting for the SQL text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using System.Web;
using Focus.Transactions.BL;
using DradeVel.DataStructs;
using DradeVel.BL;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Single-bit masks. A field id is tested with a bitwise AND against them: header-flagged
        /// ids become header extras, and body-flagged ids become body screen data.
        /// </summary>
        private const int HeaderLinkFlag = 67108864;
        private const int BodyLinkFlag = 33554432;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// ab'c becomes ab''c. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        #region Get Master Id

        /// <summary>
        /// Returns the iMasterId of the first active row whose sCode matches and whose iAccountType
        /// is 5 or 6. It returns 0 when there is no match, when the query gives no DataSet, or when
        /// an exception is thrown, so callers cannot tell a missing code from a failed query by the
        /// return value alone.
        /// </summary>
        public int GetMasterIdByCode(string sTableName, string sCode, ref string sError)
        {

            // Get Link Master Id
            BL_Registry objBlreg = new BL_Registry();
            string strError = String.Empty;
            int iMasterId = 0;
            try
            {
                // The code is quoted through EscapeSqlValue. The table name is placed into the
                // FROM clause as given.
                string strQuery = String.Format("SELECT iMasterId,sCode FROM {0} WHERE sCode = '{1}' And iStatus = 0 and iMasterId != 0 and(iAccountType = 5 or  iAccountType = 6) ", sTableName, EscapeSqlValue(sCode));
                DataSet dset = objBlreg.GetData(strQuery, ref sError, 0);
                // A null DataSet is the failure signal from GetData. In that case sError keeps
                // whatever GetData wrote into it, and the method still returns 0.
                if (dset != null)
                {
                    if (dset.Tables[0].Rows.Count > 0)
                    {
                        iMasterId = Convert.ToInt32(dset.Tables[0].Rows[0]["iMasterId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetMasterIdByCode : GetData " + strError);
                    strError = sError;
                }
            }
            catch (Exception ex)
            {
                // On an exception, sError is overwritten with the exception message and the method
                // falls through to return 0.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetMasterIdByCode : " + strError);
                sError = ex.Message;
            }
            return iMasterId;
        }

        #endregion

        #region VoucherFieldIds

        /// <summary>
        /// Looks up a voucher field by exact, case-sensitive name among the fields of voucher type
        /// Vtype and returns its id and a kind code through the ref parameters. The first matching
        /// field wins. If no field matches, id and FieldType keep the values the caller passed in,
        /// so a caller that reuses the same variables can read a stale result.
        /// </summary>
        public void VoucherFieldIds(int CompID, string FieldName, int Vtype, ref int id, ref int FieldType)
        {
            VoucherWiz vc = new VoucherWiz();
            // If no field list comes back (null), the loop is skipped and both ref values stay
            // unchanged.
            VWVoucherFields[] oVm = vc.GetDocFields(Vtype, CompID, 1, 0);
            if (oVm != null)
            {
                for (int j = 0; j < oVm.Length; j++)
                {
                    string sDocFieldName = oVm[j].sFieldName;

                    // A header field normally gets kind 1. Currency and exchange rate are the
                    // exceptions and get kind 2, the same kind as body fields, even though they
                    // sit in the header.
                    if (!oVm[j].bBody)
                    {
                        if (sDocFieldName == FieldName)
                        {
                            id = oVm[j].iFieldId;

                            if (id == (int)VTFIELDID.VTF_CURRENCY || id == (int)VTFIELDID.VTF_EXCHANGERATE)
                            {
                                FieldType = 2;
                                break;
                            }
                            else
                            {
                                FieldType = 1;
                                break;
                            }
                        }
                    }
                    else if (oVm[j].bBody)
                    {
                        // Every matching body field reports kind 2, whatever its id.
                        if (sDocFieldName == FieldName)
                        {
                            id = oVm[j].iFieldId;
                            FieldType = 2;
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region setTransHeader

        /// <summary>
        /// Copies one string value onto the header for document number, date or payment terms. Any
        /// other field id leaves the header unchanged. It returns the same object, or null when
        /// given null.
        /// </summary>
        TransHeader setTransHeader(TransHeader objHeader, int iFieldId, String sValue)
        {
            if (objHeader != null)
            {
                switch (iFieldId)
                {
                    case (int)VTFIELDID.VTF_NUMBER:
                        {
                            objHeader.DocNo = sValue;
                            break;
                        }
                    case (int)VTFIELDID.VTF_DATE:
                        {
                            objHeader.Date = getStrDateToInt(sValue);
                            break;
                        }

                    case (int)VTFIELDID.VTF_PAYMENTTERMS:
                        {
                            // int.Parse throws on an empty or non-numeric value. The exception is
                            // not caught here, so it reaches the caller.
                            objHeader.PmtTerm = int.Parse(sValue);
                            break;
                        }
                }
            }
            return objHeader;
        }
        #endregion

        #region  CVT Date to Int

        /// <summary>
        /// Converts a date string to the integer date form through the shared objBLDate helper.
        /// </summary>
        public int getStrDateToInt(String dDate)
        {
            return objBLDate.StringToIntDate(dDate);
        }

        #endregion

        #region setTransBody

        /// <summary>
        /// Applies one field value to a body line. The first switch needs only the body. The second
        /// switch also needs Sales, and every field in it writes into or reads from Sales, except
        /// account, which sets Code in both switches. Some fields read values that earlier calls
        /// set, so the call order matters: set account and currency before bill-wise allocation,
        /// quantity before batch number, and batch number before batch dates.
        /// </summary>
        void setTransBody(ref TransBody objTransBody, int iFieldId, String sValue, int F8VoucherType)
        {
            if (objTransBody != null)
            {
                switch (iFieldId)
                {
                    case (int)VTFIELDID.VTF_ACCOUNT:
                        {
                            objTransBody.Code = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_BOOK:
                        {
                            objTransBody.Book = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_EXCHANGERATE:
                        {
                            objTransBody.ExchangeRate = decimal.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_CURRENCY:
                        {
                            objTransBody.CurrencyId = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_UNIT:
                        {
                            // Unit is written into Sales, so it is skipped when Sales is null. The
                            // second switch sets the same property for the sales-unit field.
                            if (objTransBody.Sales != null)
                                objTransBody.Sales.Unit = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_FATAG:
                        {
                            objTransBody.FATag = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_INVENTORYTAG:
                        {
                            objTransBody.InvTag = int.Parse(sValue);
                            break;
                        }
                }
            }
            if (objTransBody != null && objTransBody.Sales != null)
            {
                switch (iFieldId)
                {
                    // Account was already set by the first switch. This repeats the same
                    // assignment when Sales exists.
                    case (int)VTFIELDID.VTF_ACCOUNT:
                        {
                            objTransBody.Code = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_PRODUCT:
                        {
                            objTransBody.Sales.Product = int.Parse(sValue);
                            break;
                        }
                    case (int)VTFIELDID.VTF_SALESUNIT:
                        {
                            objTransBody.Sales.Unit = int.Parse(sValue);
                            break;
                        }

                    case (int)VTFIELDID.VTF_QUANTITY:
                        {
                            objTransBody.Sales.Quantity = decimal.Parse(sValue);
                            break;
                        }

                    case (int)VTFIELDID.VTF_AMOUNT:
                        {
                            // Every '-' becomes a space and the result is trimmed, so "-125.50" is
                            // stored as 125.50. The parsed value then fills OrigRate, Rate and
                            // OrigAmount.
                            sValue = sValue.Replace('-', ' ').Trim();
                            objTransBody.Sales.OrigRate = decimal.Parse(sValue);
                            objTransBody.Sales.Rate = objTransBody.Sales.OrigRate;
                            objTransBody.OrigAmount = objTransBody.Sales.OrigRate;
                            break;
                        }
                    case (int)VTFIELDID.VTF_BASEAMOUNT:
                        {
                            sValue = sValue.Replace('-', ' ').Trim();
                            objTransBody.Sales.Gross = decimal.Parse(sValue);

                            break;
                        }

                    case (int)VTFIELDID.VTF_DEBIT:
                        {
                            // The debit value is taken without its minus sign and stored unsigned
                            // in OrigRate, OrigGross and OrigAmount.
                            sValue = sValue.Replace('-', ' ').Trim();
                            objTransBody.Sales.OrigRate = decimal.Parse(sValue);
                            objTransBody.Sales.OrigGross = decimal.Parse(sValue);
                            objTransBody.OrigAmount = decimal.Parse(sValue);

                            // Only the two OriginalAmounts entries carry a sign. For "-200" on a
                            // voucher type that IsItNegative reports as negative, [0] is -200 and
                            // [1] is 200. Otherwise [0] is 200 and [1] is -200. OriginalAmounts
                            // must already hold at least two entries.
                            bool IsNegative = FConvert.IsItNegative(F8VoucherType);
                            objTransBody.OriginalAmounts[0] = IsNegative ? decimal.Parse(sValue) * -1 : decimal.Parse(sValue);

                            objTransBody.OriginalAmounts[1] = -objTransBody.OriginalAmounts[0];
                            break;
                        }

                    // Builds a single bill-wise adjustment from the account and currency the body
                    // holds right now. If those fields are applied later, the adjustment keeps 0
                    // or whatever values were there before.
                    case (int)VTFIELDID.VTF_BILLWISEALLOC1:
                        {
                            BillAdjustment oAdj = null;
                            List<BillAdjustment> lstBillAdj = new List<BillAdjustment>();

                            oAdj = new BillAdjustment();
                            oAdj.sReference = "";
                            oAdj.iBodyId = 0;
                            oAdj.iRefType = (Byte)0;
                            oAdj.iRef = 0;
                            oAdj.iCode = objTransBody.Code;
                            oAdj.iCurrencyId = objTransBody.CurrencyId;

                            // The first character is dropped whatever it is, so "x150" parses as
                            // 150. An empty value throws here.
                            sValue = sValue.Substring(1);
                            oAdj.mBATDBaseCurrency = decimal.Parse(sValue);
                            oAdj.mBATDBillCurrency = decimal.Parse(sValue);

                            oAdj.iMasterTypeId = 0;
                            lstBillAdj.Add(oAdj);

                            // Replaces any earlier bill-wise data with a one-entry array, so only
                            // the last allocation applied is kept.
                            objTransBody.BillwiseData = lstBillAdj.ToArray();
                            break;
                        }
                    #region Batch

                    case (int)VTFIELDID.VTF_BATCHNO:
                        {
                            // A batch is created only once. A second batch number for the same
                            // line is ignored. The quantity is copied from Sales at this moment,
                            // so a quantity applied afterwards is not reflected in the batch.
                            if (objTransBody.Sales.BatchNo == null)
                            {
                                objTransBody.Sales.BatchNo = new BatchData();
                                objTransBody.Sales.BatchNo.BatchNo = sValue.ToString();
                                objTransBody.Sales.BatchNo.Qty = objTransBody.Sales.Quantity;
                                objTransBody.Sales.BatchNo.MfgDate = objBLDate.GetTodayDate();
                                objTransBody.Sales.BatchNo.ExpDate = objBLDate.GetTodayDate();
                            }
                            break;
                        }
                    case (int)VTFIELDID.VTF_BATCH_MFD_DATE:
                        {
                            // Dates are applied only if a batch already exists. An empty value or
                            // the literal "00/00/1950" sets today's date, and any other value is
                            // parsed by StringToDate.
                            if (objTransBody.Sales.BatchNo != null && sValue != "")
                            {
                                if (sValue != "00/00/1950")
                                    objTransBody.Sales.BatchNo.MfgDate = objBLDate.StringToDate(sValue);
                                else
                                    objTransBody.Sales.BatchNo.MfgDate = objBLDate.GetTodayDate();
                            }
                            else if (objTransBody.Sales.BatchNo != null)
                            {
                                objTransBody.Sales.BatchNo.MfgDate = objBLDate.GetTodayDate();
                            }
                            break;
                        }
                    case (int)VTFIELDID.VTF_BATCH_EXP_DATE:
                        {
                            // Expiry date follows the same rules as manufacture date.
                            if (objTransBody.Sales.BatchNo != null && sValue != "")
                            {
                                if (sValue != "00/00/1950")
                                    objTransBody.Sales.BatchNo.ExpDate = objBLDate.StringToDate(sValue);
                                else
                                    objTransBody.Sales.BatchNo.ExpDate = objBLDate.GetTodayDate();
                            }
                            else if (objTransBody.Sales.BatchNo != null)
                            {
                                objTransBody.Sales.BatchNo.ExpDate = objBLDate.GetTodayDate();
                            }
                            break;
                        }
                    #endregion

                    case (int)VTFIELDID.VTF_RMANOS:
                        {
                            // Replaces the RMA list with a single number each time, so only the
                            // last value is kept.
                            String[] sRMANos = { sValue };
                            objTransBody.Sales.RMANos = sRMANos;
                            break;
                        }
                }
            }
        }


        #endregion


        /// <summary>
        /// Posts one sales voucher per invoice in LstSalPur and returns true when every voucher was
        /// handled. On the first master-save error, posting error or exception, it sets error, logs
        /// the message and returns false. Vouchers already posted for earlier invoices are not
        /// undone. The master saves read the company from HttpContext.Current.Session, so the
        /// method needs a live web request with a session.
        /// </summary>
        public bool SetSalDate(int iCompId, Int32 LoginId, List<MainSalesData> LstSalPur, HeaderFieldClass objHeader, ref string error)
        {

            try
            {
                string strDate = string.Empty;
                // strDate holds the invoice number handled last, so rows are grouped only while
                // equal numbers are adjacent. A number that reappears later creates its voucher
                // again, which deletes and replaces the earlier one. A first row with an empty
                // invoice number is also skipped.
                for (int iSalCount = 0; iSalCount < LstSalPur.Count; iSalCount++)
                {
                    if (strDate == LstSalPur[iSalCount].InvNo)
                        continue;

                    #region Declaration part

                    string Err = string.Empty;
                    string masterError = string.Empty;
                    int iFieldId = 0;
                    int iFieldType = 0;
                    // Fixed voucher type used for loading, deleting and posting. The date lookup
                    // below passes the same literal separately.
                    Int32 F8VoucherType = 3328;
                    string POSStr = string.Empty;
                    string HSNSStr = string.Empty;
                    string VchNoStr = string.Empty;
                    BL_Registry objBl = new BL_Registry();
                    MasterGeneration oMM = new MasterGeneration(iCompId);
                    Transaction oVch1 = new Transaction();
                    Transactions oVch = new Transactions();
                    Transaction oVm = new Transaction();
                    FooterData oFooter = new FooterData();
                    List<FooterData> lstFooter = new List<FooterData>();
                    List<ScreenData> lstHeaderScreen = new List<ScreenData>();
                    ScreenData oHeaderScData = new ScreenData();
                    strDate = LstSalPur[iSalCount].InvNo;

                    BL_DateTime objBlDate = new BL_DateTime();

                    VoucherPostStatus svch = null;
                    List<BillAdjustment> objBill = new List<BillAdjustment>();
                    List<TransBody> TransBds = new List<TransBody>();

                    List<IdNamePair> headerExtra = new List<IdNamePair>();
                    List<IdNamePair> bodyExtra = new List<IdNamePair>();
                    #endregion

                    #region Header Value

                    oVch1.Header = new TransHeader();

                    // objHeader.InvNo names the source column that becomes the voucher number. Any
                    // name not listed falls back to GSTIN. "HSN Code" reads the first item only,
                    // so an invoice with no items throws here.
                    if (objHeader.InvNo == "Invoice number")
                    {
                        VchNoStr = LstSalPur[iSalCount].InvNo;
                    }
                    else if (objHeader.InvNo == "Invoice Date")
                    {
                        VchNoStr = LstSalPur[iSalCount].InvDate;
                    }
                    else if (objHeader.InvNo == "Invoice Value")
                    {
                        VchNoStr = Convert.ToString(LstSalPur[iSalCount].InvValue);
                    }
                    else if (objHeader.InvNo == "Place of Supply")
                    {
                        VchNoStr = Convert.ToString(LstSalPur[iSalCount].PlaceofSupply);
                    }
                    else if (objHeader.InvNo == "HSN Code")
                    {
                        VchNoStr = Convert.ToString(LstSalPur[iSalCount].Items[0].HSN);
                    }
                    else
                    {
                        VchNoStr = Convert.ToString(LstSalPur[iSalCount].GSTIN);
                    }

                    // Place of supply keeps only the first two characters of the chosen column,
                    // for example "29XYZ" gives "29". A shorter value throws. So does a
                    // non-numeric prefix later, at Convert.ToInt32. Both failures end in the outer
                    // catch.
                    if (objHeader.PlaceofSupply == "Invoice number")
                    {
                        POSStr = LstSalPur[iSalCount].InvNo.Remove(2);
                    }
                    else if (objHeader.PlaceofSupply == "Invoice Date")
                    {
                        POSStr = LstSalPur[iSalCount].InvDate.Remove(2);
                    }
                    else if (objHeader.PlaceofSupply == "Invoice Value")
                    {
                        POSStr = Convert.ToString(LstSalPur[iSalCount].InvValue).Remove(2);
                    }
                    else if (objHeader.PlaceofSupply == "Place of Supply")
                    {
                        POSStr = LstSalPur[iSalCount].PlaceofSupply.Remove(2);
                    }
                    else if (objHeader.PlaceofSupply == "HSN Code")
                    {
                        POSStr = LstSalPur[iSalCount].Items[0].HSN.Remove(2);
                    }
                    else
                    {
                        POSStr = LstSalPur[iSalCount].GSTIN.Remove(2);
                    }

                    // HSNSStr is chosen the same way. It is used only as the HSN/SAC of products
                    // created below.
                    if (objHeader.HSN == "Invoice number")
                    {
                        HSNSStr = LstSalPur[iSalCount].InvNo;
                    }
                    else if (objHeader.HSN == "Invoice Date")
                    {
                        HSNSStr = LstSalPur[iSalCount].InvDate;
                    }
                    else if (objHeader.HSN == "Invoice Value")
                    {
                        HSNSStr = Convert.ToString(LstSalPur[iSalCount].InvValue);
                    }
                    else if (objHeader.HSN == "Place of Supply")
                    {
                        HSNSStr = Convert.ToString(LstSalPur[iSalCount].PlaceofSupply);
                    }
                    else if (objHeader.HSN == "HSN Code")
                    {
                        HSNSStr = LstSalPur[iSalCount].Items[0].HSN;
                    }
                    else
                    {
                        HSNSStr = LstSalPur[iSalCount].GSTIN;
                    }

                    // An existing voucher with the same type and number is deleted before posting,
                    // so importing again replaces it instead of duplicating it.
                    oVm = oVch.LoadVoucher(F8VoucherType, VchNoStr, iCompId, 1, false);
                    if (oVm != null)
                    {
                        if (oVm.Header.HeaderId != 0)
                        {
                            if (oVm.Header.DocNo == VchNoStr)
                            {
                                oVch.DeleteVoucher(F8VoucherType, VchNoStr, 1, iCompId, 1);
                            }
                        }
                    }


                    // A fresh Transactions instance is used for posting after the load and delete
                    // calls above.
                    oVch = new Transactions();
                    oVch1.Header.VoucherType = F8VoucherType;
                    oVch1.Header.DocNo = VchNoStr;

                    // The invoice date is applied only when the field lookup reports kind 1, which
                    // is a plain header field. Account and book ids are skipped. If the lookup
                    // finds nothing, iFieldType stays 0 and no date is set.
                    VoucherFieldIds("Date", 3328, ref iFieldId, ref iFieldType);
                    string strValue = LstSalPur[iSalCount].InvDate;
                    if (iFieldType == 1)
                    {
                        if (iFieldId == (int)VTFIELDID.VTF_BOOK || iFieldId == (int)VTFIELDID.VTF_ACCOUNT)
                        { }
                        else
                            oVch1.Header = setTransHeader(oVch1.Header, iFieldId, strValue);
                    }
                    int iPOSId = 0;
                    VoucherFieldIds("PlaceofSupply", F8VoucherType, ref iPOSId, ref iFieldType);
                    // Place of supply is sent as a header extra holding the state master id, but
                    // only if the field id has the header bit set.
                    if ((iPOSId & HeaderLinkFlag) > 0)
                        headerExtra.Add(new IdNamePair(iPOSId, string.Empty, objBLGen.GetPOSStateiMasterId(Convert.ToInt32(POSStr))));

                    int IsIGST = 0;
                    int iFlag = 0;
                    // Only the exact text "Yes" sets the flag to 1. Any other value, including
                    // "yes", gives 0.
                    if (LstSalPur[iSalCount].IsIGST == "Yes")
                    {
                        iFlag = 1;
                    }
                    else
                    {
                        iFlag = 0;
                    }
                    VoucherFieldIds("IsIGST", F8VoucherType, ref IsIGST, ref iFieldType);
                    if ((IsIGST & HeaderLinkFlag) > 0)
                        headerExtra.Add(new IdNamePair(IsIGST, string.Empty, iFlag));

                    #endregion

                    #region Ledger AccountName

                    int iAccName = -1;
                    string strAccName = string.Empty;
                    string Gstin = string.Empty;
                    string sAccCode = string.Empty;
                    string sAccCode1 = string.Empty;
                    string sDataError = string.Empty;
                    // The party ledger is looked up by GSTIN. When no matching account exists, a
                    // normal ledger is created with the GSTIN as both name and code.
                    string sBookCode = string.Format("select iMasterId,sName,sCode,GSTIN from vmCore_Account where GSTIN='{0}' and iStatus = 0 and iMasterId != 0 and(iAccountType = 5 or  iAccountType = 6)", EscapeSqlValue(LstSalPur[iSalCount].GSTIN));
                    DataSet dsetLedger = objBl.GetData(sBookCode, ref sDataError, 0);
                    if (dsetLedger != null)
                    {
                        if (dsetLedger.Tables[0].Rows.Count > 0)
                        {
                            iAccName = Convert.ToInt32(dsetLedger.Tables[0].Rows[0]["iMasterId"]);
                        }
                        else
                        {
                            Gstin = LstSalPur[iSalCount].GSTIN;
                            sAccCode = Gstin;

                            strAccName = "Purchaser";
                            MasterAPI mAPI = new MasterAPI();
                            mAPI.MasterTypeId = (int)MASTERS.ID_LEDGER;
                            mAPI.LanguageId = 0;
                            mAPI.UserId = 1;
                            mAPI.Name = Gstin;
                            mAPI.Code = sAccCode;
                            mAPI.AccountType = AccountType.Normal;
                            mAPI.HeaderData.MAPIDataRow.AddField("GSTIN", Convert.ToString(Gstin));
                            // SaveMaster reports failure only through masterError. A non-empty
                            // message stops the whole import.
                            int status = oMM.SaveMaster(mAPI, ref masterError, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), LoginId);
                            if (!string.IsNullOrEmpty(masterError))
                            {
                                error = masterError;
                                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] setSalDate : SaveMaster - " + masterError);
                                return false;
                            }
                        }
                    }
                    // A newly created ledger has no id yet, so it is found again by code, which
                    // was set to the GSTIN above.
                    if (iAccName <= -1)
                    {
                        iAccName = objBLGen.GetMasterIdByCode(iCompId, "vmCore_Account", sAccCode, ref strError);

                    }

                    int iBook = 0;
                    // The sales account is found by the exact name "GST Sales". If it is missing,
                    // a group account with code "G1" is created and queried again.
                    string sBookCode1 = "select iMasterId from vmCore_Account where sName ='GST Sales' ";
                    DataSet dsetBook = objBl.GetData(sBookCode1, ref sDataError, 0);
                    if (dsetBook != null)
                    {
                        if (dsetBook.Tables[0].Rows.Count > 0)
                        {
                            iBook = Convert.ToInt32(dsetBook.Tables[0].Rows[0]["iMasterId"]);
                        }
                        else
                        {
                            // sAccCode is reused here. This is safe only because the party ledger
                            // lookup above has already finished.
                            sAccCode = "G1";
                            MasterAPI mAPI = new MasterAPI();
                            mAPI.MasterTypeId = (int)MASTERS.ID_LEDGER;
                            mAPI.LanguageId = 0;
                            mAPI.UserId = 1;
                            mAPI.Name = "GST Sales";
                            mAPI.Code = sAccCode;
                            mAPI.AccountType = AccountType.GroupOrHeading;
                            mAPI.HeaderData.MAPIDataRow.AddField("GSTIN", Convert.ToString(LstSalPur[iSalCount].GSTIN));
                            int status = oMM.SaveMaster(mAPI, ref masterError, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), LoginId);
                            if (!string.IsNullOrEmpty(masterError))
                            {
                                error = masterError;
                                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] setSalDate : SaveMaster - " + masterError);
                                return false;
                            }
                            // If the second query still returns no row, iBook stays 0 and lines
                            // are posted with Code 0.
                            DataSet dsetAcc = objBl.GetData(sBookCode1, ref sDataError, 0);
                            if (dsetAcc != null)
                            {
                                if (dsetAcc.Tables[0].Rows.Count > 0)
                                {
                                    iBook = Convert.ToInt32(dsetAcc.Tables[0].Rows[0]["iMasterId"]);
                                }
                            }
                        }
                    }

                    #endregion

                    // Running total of all item lines in this invoice. It becomes the amount of
                    // the single bill-wise entry on the last line.
                    decimal headerItemsAmtSum = 0;
                    #region Assign Multiple Items Value
                    for (int j = 0; j < LstSalPur[iSalCount].Items.Count; j++)
                    {

                        #region Transaction body

                        TransBody TransBd1 = new TransBody();
                        TransBd1.Sales = new TransSales();

                        // Screen data is rebuilt for each item, so one line's tax fields do not
                        // carry into the next line.
                        lstHeaderScreen = new List<ScreenData>();

                        #endregion

                        int iprodName = -1;
                        string strProdName = string.Empty;
                        string productName = string.Empty;
                        string sProdCode = string.Empty;
                        string Unit = string.Empty;


                        #region Prod Name
                        // Products are matched by the item's HSN among active, non-group rows with
                        // tree id 0. The first match is used.
                        string sBookName = string.Format("select iMasterId,sName,sCode,HSNSAC from vmCore_Product WHERE HSNSAC='{0}' and  (iStatus <> 1 and iStatus <> 5) AND bGroup=0 and iTreeId = 0",
                        EscapeSqlValue(LstSalPur[iSalCount].Items[j].HSN));
                        DataSet dsetPName = objBl.GetData(sBookName, ref sDataError, 0);
                        if (dsetPName != null)
                        {
                            if (dsetPName.Tables[0].Rows.Count > 0)
                            {
                                iprodName = Convert.ToInt32(dsetPName.Tables[0].Rows[0]["iMasterId"]);
                            }
                            else
                            {
                                productName = LstSalPur[iSalCount].Items[j].ItemDescription;
                                Unit = LstSalPur[iSalCount].Items[j].UnitQuantityCode;


                                MasterAPI mAPI = new MasterAPI();
                                mAPI.MasterTypeId = (int)MASTERS.ID_PRODUCT;
                                mAPI.LanguageId = 0;
                                mAPI.UserId = 1;
                                mAPI.Name = LstSalPur[iSalCount].Items[j].ItemDescription;
                                mAPI.Code = LstSalPur[iSalCount].Items[j].ItemDescription;
                                mAPI.ProductType = ProductType.Services;
                                // The new product stores HSNSStr, the value chosen through
                                // objHeader.HSN, as its HSN/SAC. It does not store this item's own
                                // HSN, which the query above used.
                                mAPI.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(HSNSStr));
                                mAPI.HeaderData.MAPIDataRow.AddField("iDefaultBaseUnit", "NOS");
                                int status = oMM.SaveMaster(mAPI, ref masterError, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), LoginId);
                                if (!string.IsNullOrEmpty(masterError))
                                {
                                    error = masterError;
                                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] setSalDate : - " + masterError);
                                    return false;
                                }
                            }
                        }
                        // A product created above is found by code, which was set to the item
                        // description. When a product was found by HSN, productName stays empty
                        // and this lookup is skipped.
                        if (iprodName <= -1)
                        {
                            iprodName = objBLGen.GetMasterIdByCode(iCompId, "vmCore_Product", productName, ref strError);

                        }
                        #endregion

                        // The sales account goes into Code and the party ledger into Book. The
                        // bill-wise entry below uses Book, so it refers to the party.
                        TransBd1.Code = iBook;
                        TransBd1.Book = iAccName;

                        TransBd1.FATag = 0;
                        TransBd1.InvTag = 0;

                        TransBd1.Sales.Product = iprodName;
                        TransBd1.Sales.Quantity = LstSalPur[iSalCount].Items[j].Quantity;
                        TransBd1.Sales.OrigRate = LstSalPur[iSalCount].Items[j].Rate;
                        TransBd1.Sales.Rate = TransBd1.Sales.OrigRate;
                        // OrigAmount is the line total, quantity times rate, as is Sales.Gross.
                        TransBd1.OrigAmount = LstSalPur[iSalCount].Items[j].Quantity * LstSalPur[iSalCount].Items[j].Rate;
                        TransBd1.Sales.Gross = LstSalPur[iSalCount].Items[j].Quantity * LstSalPur[iSalCount].Items[j].Rate;

                        int iCGST = 0;
                        int iSGST = 0;
                        int iIGST = 0;
                        int iCess = 0;
                        int iTVal = 0;

                        decimal cgst = LstSalPur[iSalCount].Items[j].CGST;
                        decimal sgst = LstSalPur[iSalCount].Items[j].SGST;
                        decimal igst = LstSalPur[iSalCount].Items[j].IGST;

                        decimal gsstcess = LstSalPur[iSalCount].Items[j].Cess;


                        // Taxable value is quantity times rate, for example 3 × 100 = 300.
                        decimal tcal = LstSalPur[iSalCount].Items[j].Quantity * LstSalPur[iSalCount].Items[j].Rate;

                        decimal CGSTAmt = 0;
                        decimal SGSTAmt = 0;
                        decimal IGSTAmt = 0;
                        // Each tax amount is the taxable value times its percentage. With 300 and
                        // CGST 9, the amount is 27, and a rate of 0 gives 0. Cess is not computed
                        // like this. Its value is added to the total as an amount.
                        if (cgst != 0)
                            CGSTAmt = (LstSalPur[iSalCount].Items[j].Quantity * LstSalPur[iSalCount].Items[j].Rate) * cgst / 100;

                        if (sgst != 0)
                            SGSTAmt = (LstSalPur[iSalCount].Items[j].Quantity * LstSalPur[iSalCount].Items[j].Rate) * sgst / 100;

                        if (igst != 0)
                            IGSTAmt = (LstSalPur[iSalCount].Items[j].Quantity * LstSalPur[iSalCount].Items[j].Rate) * igst / 100;


                        // Each tax field becomes screen data only if its id has the body bit set.
                        // Taxes are sent as percentages, cess as given, and the taxable value as
                        // quantity times rate.
                        VoucherFieldIds("CGST", F8VoucherType, ref iCGST, ref iFieldType);
                        if ((iCGST & BodyLinkFlag) > 0)
                        {
                            oHeaderScData = new ScreenData();
                            oHeaderScData.FieldId = iCGST;
                            oHeaderScData.Input = cgst;
                            lstHeaderScreen.Add(oHeaderScData);
                        }

                        VoucherFieldIds("SGST", F8VoucherType, ref iSGST, ref iFieldType);
                        if ((iSGST & BodyLinkFlag) > 0)
                        {
                            oHeaderScData = new ScreenData();
                            oHeaderScData.FieldId = iSGST;
                            oHeaderScData.Input = sgst;
                            lstHeaderScreen.Add(oHeaderScData);
                        }
                        VoucherFieldIds("IGST", F8VoucherType, ref iIGST, ref iFieldType);
                        if ((iIGST & BodyLinkFlag) > 0)
                        {
                            oHeaderScData = new ScreenData();
                            oHeaderScData.FieldId = iIGST;
                            oHeaderScData.Input = igst;
                            lstHeaderScreen.Add(oHeaderScData);
                        }
                        VoucherFieldIds("Cess", F8VoucherType, ref iCess, ref iFieldType);
                        if ((iCess & BodyLinkFlag) > 0)
                        {
                            oHeaderScData = new ScreenData();
                            oHeaderScData.FieldId = iCess;
                            oHeaderScData.Input = gsstcess;
                            lstHeaderScreen.Add(oHeaderScData);
                        }
                        VoucherFieldIds("Taxable Value", F8VoucherType, ref iTVal, ref iFieldType);
                        if ((iTVal & BodyLinkFlag) > 0)
                        {
                            oHeaderScData = new ScreenData();
                            oHeaderScData.FieldId = iTVal;
                            oHeaderScData.Input = tcal;
                            lstHeaderScreen.Add(oHeaderScData);
                        }

                        // Only the last item gets bill-wise data: one entry for the whole invoice
                        // total, converted at rate 1. With two items of 300 at 9% CGST and 9%
                        // SGST, each adds 354, so the entry holds 708.
                        if (j == LstSalPur[iSalCount].Items.Count - 1)
                        {
                            BillAdjustment Adj1 = null;

                            Adj1 = new BillAdjustment();
                            Adj1.sReference = "";
                            Adj1.iBodyId = 0;
                            Adj1.iRefType = (Byte)0;
                            Adj1.iRef = 0;
                            Adj1.iCode = TransBd1.Book;
                            Adj1.iCurrencyId = TransBd1.CurrencyId;
                            headerItemsAmtSum = headerItemsAmtSum + TransBd1.Sales.Gross + CGSTAmt + SGSTAmt + IGSTAmt + gsstcess;
                            Adj1.mBATDBaseCurrency = headerItemsAmtSum;
                            Adj1.mBATDBillCurrency = headerItemsAmtSum;
                            Adj1.mBATDConversionRate = 1;
                            Adj1.NegetiveAmount = FConvert.IsItNegative(oVch1.Header.VoucherType);

                            objBill.Add(Adj1);
                            TransBd1.BillwiseData = objBill.ToArray();
                        }
                        else
                            headerItemsAmtSum = headerItemsAmtSum + TransBd1.Sales.Gross + CGSTAmt + SGSTAmt + IGSTAmt + gsstcess;


                        // Each body line carries its own screen data and an empty body-extra
                        // array.
                        TransBd1.Sales.ScreenData = lstHeaderScreen.ToArray();
                        TransBd1.BodyExtra = bodyExtra.ToArray();

                        TransBds.Add(TransBd1);
                    }
                    #endregion Assign Multiple Items Value
                    // An invoice with no items still reaches this point and is posted with no body
                    // lines.
                    oVch1.BodyData = TransBds.ToArray();


                    oVch1.HeaderExtra = headerExtra.ToArray();

                    oVch1.Footer = lstFooter.ToArray();
                    oVch1.Header.EnteredBy = 1;
                    oVch.bInfPresent = true;
                    // The footer is empty, and EnteredBy is set to 1 for every voucher.
                    svch = oVch.PostVoucher(oVch1, 1, iCompId, LoginId, ref Err);


                    // A failed post stops the import only when it also returns an error message. A
                    // header id of 0 with an empty message moves on to the next invoice without
                    // any report.
                    if (svch.HeaderId <= 0)
                    {
                        if (!string.IsNullOrEmpty(Err))
                        {
                            error = Err;
                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] setSalDate - " + Err);
                            return false;
                        }
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a parse error, a short string or a missing first item,
                // ends the import, and its message is returned through error.
                string sMessage = ex.Message;
                error = sMessage;
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] SetSalDate - " + sMessage);
                return false;
            }
        }
    }
}
