/*
 * Builds the default header and body field layout for one voucher type and returns it as an array
 * of VWVoucherFields. The type is first masked down to its high byte and sorted into families
 * (sales, purchase, cash/bank, journal-like, stock). Company preferences and the voucher's own
 * settings row are then read, and each field is added only when its family and settings allow it.
 * All database reads go through one database object that is opened at the start, handed back
 * through the ref parameter and reused by the later queries, while one running counter gives the
 * fields their order, so the sequence of if-blocks is the sequence of fields. A caught exception
 * stores its message in m_strCatchException and returns null instead of a partial array.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Common.BL;
using Focus.DataLayer;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Works in three phases: six company preference values, then the settings row for this
        /// exact voucher type followed by the header fields, then the body fields, with one Link
        /// field for each incoming link path. The objDB passed in is replaced inside the first try,
        /// so callers get back whichever database was used. A null return means a query or
        /// conversion failed, and callers must check for it before using the array.
        /// </summary>
        private VWVoucherFields[] getVoucherDefaultFlds(int iVoucherType, int iComp, int iLogIn, ref Microsoft.Practices.EnterpriseLibrary.Data.Database objDB)
        {
            // Fields are appended in display order, so the array index and iFieldOrder normally
            // rise together.
            List<VWVoucherFields> arrFields = new List<VWVoucherFields>();

            IDataReader objReader = null;
            DbCommand objCmdSelect = null;
            string strSelectSql = null;

            // Bit flags from the voucher settings row. In lngInvFlag, bit 16 enables units, 32
            // disables units, 64 disables quantity and 256 disables rate and gross. In
            // lngMiscFlag, bit 64 hides the date.
            ulong lngInvFlag = 0;
            ulong lngMiscFlag = 0;
            // Only bit 2 of bBatchPick is tested; it turns the Batch body field off.
            byte bBatchPick = 0;
            byte bCurrencyPos = 0;
            // bDueDate and bCurrencyPos are compared with exactly 1 further down, so any other
            // value, including 0, adds no due date or currency field.
            byte bDueDate = 0;

            bool bUpdateFA = false;
            bool bInputExchangeRate = false;
            bool bUpdateInvCanBeChanged = false;
            bool bAccInLine = false;
            bool bUpdateInv = false;
            bool bEnableUnit = false;
            bool bDisAllUnit = false;
            bool bDisAllQty = false;
            bool bHideDate = false;
            bool bDisableRateGrossAmt = false;
            bool bDisableBatch = false;

            // Running display order, starting at 1; each field that sets iFieldOrder takes the
            // current value and increments it, so skipping a field closes the gap rather than
            // leaving a hole.
            short k = 1;

            VWVoucherFields objField;

            // The AND with 0xFF00 keeps only bits 8 to 15, so two voucher types that differ only
            // in their low byte fall into the same family. For example, 0x0A05 and 0x0A07 both
            // become 0x0A00, provided VTTYPE.ALL has those high bits set.
            short iVType = (short)(iVoucherType & (Convert.ToUInt16(VTTYPE.ALL) & 0xFF00));

            // The family flags can overlap: SALES and SALES_RETURN set both bShowSales and
            // bShowSalesPurchase, and a type outside every list gets only the header fields.
            bool bShowSales = iVType == (short)VTTYPE.SALES
                                || iVType == (short)VTTYPE.SALES_RETURN
                                || iVType == (short)VTTYPE.SALES_ORDER
                                || iVType == (short)VTTYPE.SALES_QUOTATION
                                || iVType == (short)VTTYPE.DELIVERY_NOTE;

            bool bShowPurchase = iVType == (short)VTTYPE.PURCHASE
                                    || iVType == (short)VTTYPE.PURCHASE_RETURN
                                    || iVType == (short)VTTYPE.PURCHASE_ORDER
                                    || iVType == (short)VTTYPE.JOB_WORK
                                    || iVType == (short)VTTYPE.PURCHASE_QUOTATION
                                    || iVType == (short)VTTYPE.RECEIPT_NOTE;

            bool bShowCashBank = iVType == (short)VTTYPE.PAYMENT
                                    || iVType == (short)VTTYPE.RECEIPT
                                    || iVType == (short)VTTYPE.FUND_TRANSFER
                                    || iVType == (short)VTTYPE.LOAN_PAYMENT
                                    || iVType == (short)VTTYPE.LOAN_RECEIPT;

            // Journal-style types that receive an Account body column plus separate Debit and
            // Credit columns instead of a single Amount.
            bool bShowCashBankOnPages = iVType == (short)VTTYPE.JOURNAL
                                    || iVType == (short)VTTYPE.BANK_RECONCILE
                                    || iVType == (short)VTTYPE.RECONCILE
                                    || iVType == (short)VTTYPE.RECONCILE_GROUP
                                    || iVType == (short)VTTYPE.OPENING_BALANCE
                                    || iVType == (short)VTTYPE.CONTRA;

            bool bShowUnits = iVType == (short)VTTYPE.MATERIAL_RECEIPT
                                || iVType == (short)VTTYPE.MATERIAL_ISSUE
                                || iVType == (short)VTTYPE.OPENING_STOCK
                                || iVType == (short)VTTYPE.STOCK_TRANSFER
                                || iVType == (short)VTTYPE.PRODUCTION
                                || iVType == (short)VTTYPE.STOCK_ADJUSTMENT;

            // The four invoice and return types; they alone get UpdateStock, RaiseReceipt,
            // PmtTerms, LCNO and a possible in-line account column.
            bool bShowSalesPurchase = iVType == (short)VTTYPE.SALES
                                || iVType == (short)VTTYPE.SALES_RETURN
                                || iVType == (short)VTTYPE.PURCHASE
                                || iVType == (short)VTTYPE.PURCHASE_RETURN;

            // Company preferences filled from the first query; they stay false only if that query
            // fails, and in that case the method has already returned null.
            bool bInputUnits = false;
            bool bSupportRMA = false;
            bool bEnableExpDate = false;
            bool bEnableMfgDate = false;

            // The values are taken by position, so ORDER BY 2, 3 is what maps each Read to its
            // setting. Category 6 returns fields 8, 15 and 17, then category 7 returns 0, 8 and
            // 16. Changing the IN lists or the sort changes which flag each row fills. GetSuffix
            // picks the company's own table.
            strSelectSql = string.Format(@"select iValue, iCategory, iFieldId from cCore_PreferenceVal{0} with (ReadUncommitted)  where iCategory = 6 and iFieldId in (8, 15, 17) -- input units, rma b4 qty, rma support
                        union all
                        select iValue, iCategory, iFieldId from cCore_PreferenceVal{0}  with (ReadUncommitted) where iCategory = 7 and iFieldId in (0, 8, 16) -- enable batch, exp. mfg
                        order by 2, 3", GetSuffix(iComp));

            try
            {
                // The database is resolved for the company here and written to the ref parameter,
                // and every later command in this method runs against it.
                objDB = DatabaseWrapper.GetDatabase(iComp, -1, false);

                objCmdSelect = objDB.GetSqlStringCommand(strSelectSql);
                objReader = objDB.ExecuteReader(objCmdSelect);
                // The six Read calls walk the ordered rows one by one. The first, third, fifth and
                // sixth rows fill input units, RMA support, expiry date and manufacture date, in
                // that order.
                objReader.Read();
                bInputUnits = Convert.ToBoolean(objReader["iValue"]);
                objReader.Read();
                Convert.ToBoolean(objReader["iValue"]);
                objReader.Read();
                bSupportRMA = Convert.ToBoolean(objReader["iValue"]);
                objReader.Read();
                Convert.ToBoolean(objReader["iValue"]);
                objReader.Read();
                bEnableExpDate = Convert.ToBoolean(objReader["iValue"]);
                objReader.Read();
                bEnableMfgDate = Convert.ToBoolean(objReader["iValue"]);
            }
            catch (Exception excp)
            {
                // The exception text is kept for the caller, and null signals the failure; nothing
                // is retried.
                m_strCatchException = excp.Message;
                return null;
            }
            finally
            {
                // The reader is closed in finally because objReader is reused by the next query on
                // the same database.
                if (objReader != null)
                {
                    if (objReader.IsClosed == false)
                        objReader.Close();
                }
            }
            try
            {
                // The settings row is looked up by the full iVoucherType, not the masked family,
                // and the table takes the company suffix. Each nullable setting column is passed
                // through FDataLayer.SQL_ISNULL with "0" before the Convert calls below.
                strSelectSql = string.Format(@"SELECT bInventory, " + FDataLayer.SQL_ISNULL("iDueDate", "0") + @"iDueDate, " + FDataLayer.SQL_ISNULL("bUpdateFA", "0") + @"bUpdateFA, " + FDataLayer.SQL_ISNULL("bUpdateInv", "0") + @"bUpdateInv,
                                            " + FDataLayer.SQL_ISNULL("bAccInLine", "0") + @"bAccInLine, " + FDataLayer.SQL_ISNULL("iCurrencyPos", "0") + @"iCurrencyPos, " + FDataLayer.SQL_ISNULL("bInputExchangeRate", "0") + @"bInputExchangeRate,
                                            " + FDataLayer.SQL_ISNULL("iReserveStock", "0") + @"iReserveStock, " + FDataLayer.SQL_ISNULL("iBatchPick", "0") + @"iBatchPick, " + FDataLayer.SQL_ISNULL("bUpdateInvCanBeChanged", "0") + @"bUpdateInvCanBeChanged,
                                            " + FDataLayer.SQL_ISNULL("iInvFlag", "0") + @"iInvFlag, " + FDataLayer.SQL_ISNULL("iMiscFlag", "0") + @"iMiscFlag, 
                                            " + FDataLayer.SQL_ISNULL("iARAPOptions", "0") + @"iARAPOptions FROM cCore_Vouchers{0}  with (ReadUncommitted) WHERE iVoucherType={1}", GetSuffix(iComp), iVoucherType);

                objCmdSelect = objDB.GetSqlStringCommand(strSelectSql);
                objReader = objDB.ExecuteReader(objCmdSelect);

                // When no row matches, every flag keeps its default of false or 0. Only DocNo,
                // Date and the fields driven purely by the family flags are then added.
                if (objReader.Read())
                {
                    lngInvFlag = Convert.ToUInt64(objReader["iInvFlag"]);
                    lngMiscFlag = Convert.ToUInt64(objReader["iMiscFlag"]);
                    bBatchPick = Convert.ToByte(objReader["iBatchPick"]);
                    Convert.ToByte(objReader["iReserveStock"]);
                    bCurrencyPos = Convert.ToByte(objReader["iCurrencyPos"]);
                    bDueDate = Convert.ToByte(objReader["iDueDate"]);
                    Convert.ToByte(objReader["iARAPOptions"]);
                    bAccInLine = Convert.ToBoolean(objReader["bInventory"]);

                    bUpdateFA = Convert.ToBoolean(objReader["bUpdateFA"]);
                    bAccInLine = Convert.ToBoolean(objReader["bAccInLine"]);
                    bInputExchangeRate = Convert.ToBoolean(objReader["bInputExchangeRate"]);
                    bUpdateInvCanBeChanged = Convert.ToBoolean(objReader["bUpdateInvCanBeChanged"]);
                    bAccInLine = Convert.ToBoolean(objReader["bAccInLine"]);
                    bUpdateInv = Convert.ToBoolean(objReader["bUpdateInv"]);
                    // Worked example: lngInvFlag = 80 (16 + 64) gives bEnableUnit true and
                    // bDisAllQty true. The result is a Unit column when the preference allows it,
                    // but no Quantity or Rate column.
                    bEnableUnit = (lngInvFlag & 16ul) != 0;
                    bDisAllUnit = (lngInvFlag & 32ul) != 0;
                    bDisAllQty = (lngInvFlag & 64ul) != 0;
                    bDisableRateGrossAmt = (lngInvFlag & 256ul) != 0;
                    // Example: iBatchPick = 3 has bit 2 set, so Batch, MfgDate and ExpDate are all
                    // left out.
                    bDisableBatch = (bBatchPick & 2) != 0;
                    bHideDate = (lngMiscFlag & 64ul) != 0;
                }

                // Closed here so the reader is free again; the finally block below only closes it
                // if it is still open.
                objReader.Close();

                // DocNo is added unconditionally and always takes order 1.
                objField = new VWVoucherFields();
                objField.iFieldId = 1;
                objField.sFieldName = "DocNo";
                objField.sCaption = objField.sFieldName;
                objField.bMandatory = true;
                objField.iFieldOrder = k++;
                arrFields.Add(objField);

                // Date is added unless misc bit 64 is set. When it is left out, every later field
                // moves up by one place.
                if (bHideDate == false)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldId = 2;
                    objField.bBody = false;
                    objField.sFieldName = "Date";
                    objField.sCaption = objField.sFieldName;
                    objField.bMandatory = true;
                    // This check uses the unmasked iVoucherType's high byte against
                    // FTransactionVIDBase values rather than VTTYPE. For those two bases the date
                    // is shown but locked.
                    if ((iVoucherType & 0xFF00) == (short)FTransactionVIDBase.VIDMAST || (iVoucherType & 0xFF00) == (short)FTransactionVIDBase.VIDMAST_GRP)
                    {
                        objField.bReadOnly = true;
                    }
                    objField.iFieldOrder = k++;
                    arrFields.Add(objField);
                }

                // At most one header account field with id 4 is added, chosen in this precedence:
                // reconcile types get Account, cash/bank types get CashBankAC, and invoice types
                // get SalesAC or PurchaseAC. The invoice case applies only when bUpdateFA is set
                // and the account is not entered per line.
                bool bAddCashBank = false;
                string sCashBank = string.Empty;
                if (iVType == (short)VTTYPE.BANK_RECONCILE
                    || iVType == (short)VTTYPE.RECONCILE
                    || iVType == (short)VTTYPE.RECONCILE_GROUP)
                {
                    bAddCashBank = true;
                    sCashBank = "Account";
                }
                else if (bShowCashBank)
                {
                    bAddCashBank = true;
                    sCashBank = "CashBankAC";
                }
                else if (bShowSalesPurchase)
                {
                    // Example: a SALES voucher with bUpdateFA true and bAccInLine false gets a
                    // SalesAC header. If bAccInLine is true, the account becomes the body column
                    // with id 39 further down.
                    if (bUpdateFA && bAccInLine == false)
                    {
                        bAddCashBank = true;
                        sCashBank = iVType == (short)VTTYPE.SALES || iVType == (short)VTTYPE.SALES_RETURN ? "SalesAC" : "PurchaseAC";
                    }
                }

                if (bAddCashBank)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = sCashBank;
                    objField.sCaption = objField.sFieldName;
                    objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Master;
                    objField.bMandatory = true;
                    objField.iFieldId = 4;
                    arrFields.Add(objField);
                }

                // One party field with id 3 is added: CustomerAC for the sales family and VendorAC
                // for the purchase family. The sales check wins because the two families do not
                // overlap.
                if (bShowSales || bShowPurchase)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = bShowSales ? "CustomerAC" : "VendorAC";
                    objField.sCaption = objField.sFieldName;
                    objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Master;
                    objField.bMandatory = true;
                    objField.iFieldId = 3;
                    arrFields.Add(objField);
                }

                // UpdateFA is added without iFieldOrder or a caption, so it does not take a value
                // from k and does not shift the order of later fields.
                if (bUpdateFA)
                {
                    objField = new VWVoucherFields();
                    objField.sFieldName = "UpdateFA";
                    objField.iFieldId = 40;
                    arrFields.Add(objField);
                }
                if (bShowSalesPurchase)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "UpdateStock";
                    objField.sCaption = objField.sFieldName;
                    // The default is stored as the string "1" or "0" to match the YesNo data type
                    // set below.
                    objField.sDefaultValue = bUpdateInv == true ? "1" : "0";
                    // The read-only flag is the inverse of bUpdateInvCanBeChanged, so a false
                    // value locks the UpdateStock field.
                    objField.bReadOnly = !bUpdateInvCanBeChanged;
                    objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.YesNo;
                    objField.iFieldId = 20;
                    arrFields.Add(objField);
                }

                // RaiseReceipt is added for the same four invoice types as UpdateStock, with no
                // default value or read-only setting.
                if (bShowSalesPurchase)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "RaiseReceipt";
                    objField.sCaption = objField.sFieldName;
                    objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.YesNo;
                    objField.iFieldId = 21;
                    arrFields.Add(objField);
                }

                // Only an iDueDate of exactly 1 adds this field. Loan receipts and payments name
                // it MaturityDate and every other type names it DueDate; bClearDate is set in both
                // cases.
                if (bDueDate == 1)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = (iVType == (short)VTTYPE.LOAN_RECEIPT || iVType == (short)VTTYPE.LOAN_PAYMENT ? "MaturityDate" : "DueDate");

                    objField.sCaption = objField.sFieldName;
                    objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Date;
                    objField.iFieldId = 6;
                    objField.bClearDate = true;
                    arrFields.Add(objField);
                }

                // Stock transfers get two extra header fields. Warehouse is a master field but is
                // given no iFieldId.
                if (iVType == (short)VTTYPE.STOCK_TRANSFER)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "IssuesReceipts";
                    objField.sCaption = objField.sFieldName;
                    objField.iFieldId = 31;
                    arrFields.Add(objField);

                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "Warehouse";
                    objField.sCaption = objField.sFieldName;
                    objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Master;
                    arrFields.Add(objField);
                }

                // ExchangeRate sits inside the currency block, so it needs both iCurrencyPos = 1
                // and bInputExchangeRate. A voucher with the exchange rate enabled but the
                // currency position set to 0 gets neither field.
                if (bCurrencyPos == 1)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "Currency";
                    objField.sCaption = objField.sFieldName;
                    objField.iFieldId = 10;
                    arrFields.Add(objField);

                    if (bInputExchangeRate)
                    {
                        objField = new VWVoucherFields();
                        objField.iFieldOrder = k++;
                        objField.sFieldName = "ExchangeRate";
                        objField.sCaption = objField.sFieldName;
                        objField.iFieldId = 11;
                        arrFields.Add(objField);
                    }
                }

                // PmtTerms (id 32) and LCNO (id 29) are both added to the four invoice types, one
                // after the other.
                if (bShowSalesPurchase)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "PmtTerms";
                    objField.sCaption = objField.sFieldName;
                    objField.iFieldId = 32;
                    arrFields.Add(objField);

                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.sFieldName = "LCNO";
                    objField.sCaption = objField.sFieldName;
                    objField.iFieldId = 29;
                    arrFields.Add(objField);

                }

            }
            catch (Exception excp)
            {
                m_strCatchException = excp.Message;
                return null;
            }
            finally
            {
                // The reader is closed again on the exception path so that the later link query
                // can open a new one.
                if (objReader != null)
                {
                    if (!objReader.IsClosed)
                        objReader.Close();
                }
            }

            // Body fields start here, marked with bBody = true. No database access happens until
            // the link query, so these blocks sit outside any try.
            if (bShowCashBank || bShowCashBankOnPages)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Account";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Master;
                objField.iFieldId = 12;
                arrFields.Add(objField);
            }
            // Amount goes to cash/bank types and to RECONCILE and RECONCILE_GROUP, but not to
            // BANK_RECONCILE. The journal-style types get Debit and Credit instead.
            if (bShowCashBank || iVType == (short)VTTYPE.RECONCILE || iVType == (short)VTTYPE.RECONCILE_GROUP)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Amount";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Amount;
                objField.iFieldId = 16;
                arrFields.Add(objField);
            }

            if (bShowCashBankOnPages)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Debit";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Amount;
                objField.iFieldId = 18;
                arrFields.Add(objField);

                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Credit";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Amount;
                objField.iFieldId = 19;
                arrFields.Add(objField);
            }

            // Product is the first line-item column for every sales, purchase and stock family
            // type. Unit, Quantity, Rate and Gross are all gated by the same family test.
            if (bShowSales || bShowPurchase || bShowUnits)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Product";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Master;
                objField.iFieldId = 23;
                arrFields.Add(objField);
            }
            // The in-line account column needs both the account-in-line setting and an invoice
            // type. SALES and SALES_RETURN get SalesAC, while PURCHASE and PURCHASE_RETURN get
            // PurchaseAC.
            if (bAccInLine && bShowSalesPurchase)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = bShowSales ? "SalesAC" : bShowPurchase ? "PurchaseAC" : "Account";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Master;
                objField.iFieldId = 39;
                arrFields.Add(objField);
            }
            // Unit needs three things together: voucher flag 16 set, voucher flag 32 clear and the
            // company's input-units preference on. Example: lngInvFlag = 48 has both 16 and 32
            // set, so no Unit column is added.
            if ((bShowSales || bShowPurchase || bShowUnits) && !bDisAllUnit && bEnableUnit && bInputUnits == true)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Unit";
                objField.sCaption = objField.sFieldName;
                objField.iFieldId = 24;
                arrFields.Add(objField);
            }
            // Quantity is dropped only by voucher flag 64; the unit flags do not affect it.
            if ((bShowSales || bShowPurchase || bShowUnits) && !bDisAllQty)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Quantity";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Amount;
                objField.iFieldId = 24;
                arrFields.Add(objField);
            }

            // One Link body field is added for each link path whose target node has this full
            // voucher type. iMasterLink carries the source voucher type, so two incoming paths
            // give two Link fields with consecutive orders.
            if (bShowSales || bShowPurchase || bShowUnits)
            {
                // Both link-node joins use the company-suffixed tables, and the source type is
                // read from the node joined on iFromLinkId.
                strSelectSql = string.Format(@"Select BaseVoucher.iVoucherType
                                            from mCore_LinkPath{0} with (ReadUncommitted) 
                                            join mCore_LinkNodes{0} BaseVoucher  with (ReadUncommitted) on BaseVoucher.iLinkId= mCore_LinkPath{0}.iFromLinkId
                                            join mCore_LinkNodes{0} LinkVoucher  with (ReadUncommitted) on LinkVoucher.iLinkId= mCore_LinkPath{0}.iToLinkId
                                            where LinkVoucher.iVoucherType = {1}", GetSuffix(iComp), iVoucherType);

                try
                {
                    objCmdSelect = objDB.GetSqlStringCommand(strSelectSql);
                    objReader = objDB.ExecuteReader(objCmdSelect);

                    while (objReader.Read())
                    {
                        objField = new VWVoucherFields();
                        objField.iFieldOrder = k++;
                        objField.bBody = true;
                        objField.sFieldName = "Link";
                        objField.sCaption = objField.sFieldName;
                        objField.iFieldId = 35;
                        objField.iMasterLink = Convert.ToInt32(objReader["iVoucherType"]);
                        arrFields.Add(objField);
                    }
                }
                catch (Exception excp)
                {
                    // A failure here discards all the fields built so far and returns null, the
                    // same as the earlier queries.
                    m_strCatchException = excp.Message;
                    return null;
                }
                finally
                {
                    if (objReader != null)
                    {
                        if (!objReader.IsClosed)
                            objReader.Close();
                    }
                }
            }


            // Rate needs quantity to be enabled as well as rate and gross not being disabled,
            // while Gross only needs the latter. Example: lngInvFlag = 64 drops Quantity and Rate
            // but keeps Gross.
            if ((bShowSales || bShowPurchase || bShowUnits) && !bDisAllQty
                && !bDisableRateGrossAmt)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Rate";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Amount;
                objField.iFieldId = 27;
                arrFields.Add(objField);
            }
            if ((bShowSales || bShowPurchase || bShowUnits) && !bDisableRateGrossAmt)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "Gross";
                objField.sCaption = objField.sFieldName;
                objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Amount;
                objField.iFieldId = 28;
                arrFields.Add(objField);
            }

            // Batch is considered only for these ten stock-moving types, and only when bit 2 of
            // iBatchPick is clear.
            if (iVType == (short)VTTYPE.PURCHASE
                || iVType == (short)VTTYPE.RECEIPT_NOTE
                || iVType == (short)VTTYPE.SALES_RETURN
                || iVType == (short)VTTYPE.MATERIAL_RECEIPT
                || iVType == (short)VTTYPE.OPENING_STOCK
                || iVType == (short)VTTYPE.SALES
                || iVType == (short)VTTYPE.PURCHASE_RETURN
                || iVType == (short)VTTYPE.DELIVERY_NOTE
                || iVType == (short)VTTYPE.MATERIAL_ISSUE
                || iVType == (short)VTTYPE.STOCK_TRANSFER)
            {
                if (!bDisableBatch)
                {
                    objField = new VWVoucherFields();
                    objField.iFieldOrder = k++;
                    objField.bBody = true;
                    objField.sFieldName = "Batch";
                    objField.sCaption = objField.sFieldName;
                    objField.iFieldId = 13;
                    // Batch is locked for SALES, PURCHASE_RETURN, DELIVERY_NOTE, MATERIAL_ISSUE
                    // and STOCK_TRANSFER. The other five types in the list above leave it
                    // editable.
                    objField.bReadOnly = iVType == (short)VTTYPE.SALES
                                || iVType == (short)VTTYPE.PURCHASE_RETURN
                                || iVType == (short)VTTYPE.DELIVERY_NOTE
                                || iVType == (short)VTTYPE.MATERIAL_ISSUE
                                || iVType == (short)VTTYPE.STOCK_TRANSFER;
                    arrFields.Add(objField);
                    // The date columns follow only an editable Batch, so they appear just for
                    // PURCHASE, RECEIPT_NOTE, SALES_RETURN, MATERIAL_RECEIPT and OPENING_STOCK.
                    // MfgDate always comes before ExpDate, and each date needs its own preference.
                    if (!objField.bReadOnly)
                    {
                        if (bEnableMfgDate)
                        {
                            objField = new VWVoucherFields();
                            objField.iFieldOrder = k++;
                            objField.bBody = true;
                            objField.sFieldName = "MfgDate";
                            objField.sCaption = objField.sFieldName;
                            objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Date;
                            objField.iFieldId = 36;
                            arrFields.Add(objField);
                        }
                        if (bEnableExpDate)
                        {
                            objField = new VWVoucherFields();
                            objField.iFieldOrder = k++;
                            objField.bBody = true;
                            objField.sFieldName = "ExpDate";
                            objField.sCaption = objField.sFieldName;
                            objField.iDataTypeId = (byte)Focus.Common.DataStructs.DataType.Date;
                            objField.iFieldId = 37;
                            arrFields.Add(objField);
                        }
                    }
                }
            }
            // RMA needs a family type, the company's RMA preference and the voucher's
            // update-inventory setting. The four order and quotation types are excluded even when
            // both settings are on.
            if ((bShowSales || bShowPurchase || bShowUnits) && bSupportRMA == true && bUpdateInv == true &&
                iVType != (short)VTTYPE.PURCHASE_QUOTATION
                && iVType != (short)VTTYPE.SALES_ORDER
                && iVType != (short)VTTYPE.PURCHASE_ORDER
                && iVType != (short)VTTYPE.SALES_QUOTATION)
            {
                objField = new VWVoucherFields();
                objField.iFieldOrder = k++;
                objField.bBody = true;
                objField.sFieldName = "RMA";
                objField.sCaption = objField.sFieldName;
                objField.iFieldId = 38;
                // The read-only rule is the same five-type list that locks Batch.
                objField.bReadOnly = iVType == (short)VTTYPE.SALES
                            || iVType == (short)VTTYPE.PURCHASE_RETURN
                            || iVType == (short)VTTYPE.DELIVERY_NOTE
                            || iVType == (short)VTTYPE.MATERIAL_ISSUE
                            || iVType == (short)VTTYPE.STOCK_TRANSFER;
                arrFields.Add(objField);
            }
            // The list is copied into a new array in insertion order. An empty array is not
            // possible here, because DocNo is always added.
            return arrFields.ToArray();
        }
    }
}
