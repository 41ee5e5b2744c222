/*
 * Imports vouchers from a DataTable built from a spreadsheet template and posts them through the
 * Transactions business layer. ImportTransActionsDataFromTemplate matches each column to a
 * VoucherFields entry by caption and groups consecutive rows that share a Document No into one
 * voucher. On the way it creates any missing account, product and HSN/SAC masters, then posts each
 * finished voucher after deleting an existing voucher with the same number.
 * ImportStockDataFromTemplate reads product, quantity and amount from fixed column positions into
 * a single voucher. Row errors from the first import are joined and passed through ShowErrorLog to
 * DataImportExportLog, which writes them to a dated file under the temp folder and returns its
 * path.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using System.Dynamic;
using System.Web.Configuration;
using System.Security.Cryptography;
using Transaction = Focus.Transactions.DataStructs.Transaction;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Returns an empty string when every row imports cleanly, the log file path when any row
        /// error was collected, or the exception message when an exception ends the run. sErr also
        /// receives the first message of the latest failed post. Lookups, deletes and posts use
        /// iCompId, while new masters are saved under the session CompanyId.
        /// </summary>
        public string ImportTransActionsDataFromTemplate(int iCompId, int LoginId, DataTable dt, List<VoucherFields> lstFields, int VoucherType, VoucherHeadder objHeaderFields, VoucherBody objBodyFields, bool bLyteVersion, ref string sErr)
        {
            List<VoucherFields> lstField = new List<VoucherFields>();
            var lvi = VoucherType;
            string sDocNo = string.Empty;
            string sLogFile = string.Empty;
            String strMsg = String.Empty;
            try
            {
                // sDocNoIter holds the number of the voucher being filled and blDocExist marks a
                // row that continues it; both live across rows, so a voucher can only span
                // consecutive rows with the same Document No.
                string sDocNoIter = string.Empty;
                bool blDocExist = false;
                int intRows = dt.Rows.Count;

                // The voucher object and its body, header-extra and footer lists are per voucher:
                // they are replaced when a new document number starts and posted as a unit at L5.
                Transactions objBL_Trans = new Transactions();
                Transaction objBE_Trans = new Transaction();
                List<TransBody> lstTransactions = new List<TransBody>();
                List<IdNamePair> lstHeaderExtra = new List<IdNamePair>();
                List<FooterData> lstFooter = new List<FooterData>();
                TransBody objBodyTransactions = new TransBody();

                List<IdNamePair> lstBodyExtra = new List<IdNamePair>();
                List<ScreenData> lstScreenData = new List<ScreenData>();
                ScreenData objScreenData = new ScreenData();

                string sMessage = string.Empty;
                // Messages from all rows are kept here and only written out after the loop, so one
                // bad row does not stop the others.
                List<string> lstErrMsg = new List<string>();
                // The loop runs one pass beyond the last data row, for example i = 0..3 for 3
                // rows; that pass reads no cells, leaves sDocNo empty and so lets L5 post the last
                // open voucher.
                for (int i = 0; i < dt.Rows.Count + 1; i++)
                {
                    MasterField field = new MasterField();
                    // A MasterGeneration is built on every pass for the session company and is
                    // used only when an account, product or HSN/SAC master has to be created.
                    Focus.Masters.BL.MasterGeneration objMasGen = new Focus.Masters.BL.MasterGeneration(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));
                    List<IdNamePair> lstExtraMasterFields = new List<IdNamePair>();
                    // sDocNo is cleared on every pass; if a pass ends with it empty while a
                    // voucher is open, the comparison at L5 posts that voucher.
                    sDocNo = "";
                    // Only the extra final pass takes this branch, and it adds nothing to the
                    // voucher.
                    if (intRows == i)
                    {
                        // every row load flow 
                        if (intRows == 1)
                        {
                            // for the system  system generated last row not required to call next if
                        }
                        else
                        {

                            if (blDocExist)
                                blDocExist = false;
                        }
                    }
                    else
                    {
                        // Each data row starts a fresh body line, screen-data list and body-extra
                        // list, so values never carry over from the previous row.
                        VoucherPostStatus obVoc = null;
                        objBodyTransactions = new TransBody();
                        objBodyTransactions.Sales = new TransSales();
                        lstScreenData = new List<ScreenData>();
                        lstBodyExtra = new List<IdNamePair>();
                        objScreenData = new ScreenData();

                        FooterData objFooter = new FooterData();
                        List<BillAdjustment> lstBillAdjust = new List<BillAdjustment>();

                        BL_DateTime intDate = new BL_DateTime();
                        lstField = new List<VoucherFields>();
                        // iFld and iHedOrBod are filled by VoucherFieldIds for each field; some
                        // branches seed them with defaults first.
                        int iFld = 0; int iHedOrBod = 0; int iTranItem = 0;
                        // Columns are read left to right, so the template order matters: Document
                        // No must come before Date, and Quantity and Rate before Gross.
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            // Columns whose caption matches no VoucherFields entry are ignored,
                            // and when several entries match only the first is used.
                            var lstTemp = lstFields.Where(x => x.sCaption == dt.Columns[j].ColumnName).ToList();
                            if (lstTemp.Count > 0)
                            {
                                // On continuation rows only header (3) and body (0) fields are
                                // read, so gross-type header extras and the footer come only from
                                // the first row of each voucher.
                                if (blDocExist && (lstTemp[0].iFieldType != 0 && lstTemp[0].iFieldType != 3))
                                    continue;
                                else if (lstTemp[0].iFieldType == 3)  // Header Details
                                {
                                    if (lstTemp[0].iDataTypeId != 12)
                                    {
                                        if (lstTemp[0].sCaption == "Document No")
                                        {
                                            // The value is read from the mapped DocNumber column,
                                            // not from column j itself.
                                            if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[i][objHeaderFields.DocNumber])))
                                            {
                                                sDocNo = Convert.ToString(dt.Rows[i][objHeaderFields.DocNumber]);
                                                // sDocNoIter holds the number of the voucher being
                                                // built; it is empty at the start and again after
                                                // every post, so the first row of each
                                                // group never takes this branch.
                                                if (sDocNoIter != "" && sDocNoIter != sDocNo)
                                                {
                                                    // Stepping i back makes the loop's i++ revisit this
                                                    // row: at L5 sDocNoIter differs from sDocNo, so the
                                                    // previous voucher is posted and sDocNoIter cleared,
                                                    // and the revisit then opens the new voucher. For
                                                    // rows A, A, B, the voucher A is posted while
                                                    // reading the third row, and that row is read again
                                                    // as the first row of B.
                                                    i = i - 1;
                                                    goto L5;
                                                }
                                                else if (sDocNoIter == sDocNo)
                                                {
                                                    // A repeated number marks this row as another body
                                                    // line of the open voucher; the header is not
                                                    // rebuilt and reading moves on to the next column.
                                                    blDocExist = true;
                                                    continue;
                                                }
                                                blDocExist = false;
                                                sDocNoIter = sDocNo;

                                                // A new voucher starts: header, body list, header
                                                // extras and footer are all replaced, so nothing
                                                // from the previous document leaks in.
                                                objBE_Trans = new Transaction();
                                                objBE_Trans.Header.VoucherType = lvi;
                                                objBE_Trans.Header.DocNo = sDocNo;

                                                lstTransactions = new List<TransBody>();
                                                lstHeaderExtra = new List<IdNamePair>();
                                                lstFooter = new List<FooterData>();
                                            }
                                            else
                                            {
                                                sMessage = "Document Number value is mandatory for Voucher Creation in Line no :" + (i + 1);
                                                lstErrMsg.Add(sMessage);
                                                // Setting sDocNo back to sDocNoIter keeps L5 from
                                                // posting, and jumping there drops this row's body
                                                // line while any open voucher stays open.
                                                sDocNo = sDocNoIter;
                                                goto L5;
                                            }
                                        }
                                        else if (lstTemp[0].sCaption == "Date")
                                        {
                                            if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[i][objHeaderFields.DocDate])))
                                            {
                                                if (string.IsNullOrWhiteSpace(sDocNo))
                                                {
                                                    // A Date reached with no document number yet ends
                                                    // the column loop for this row, but the body line
                                                    // built so far is still added.
                                                    break;
                                                }
                                                // These defaults are passed in by reference and may
                                                // be replaced by VoucherFieldIds.
                                                iFld = 2; iHedOrBod = 1;
                                                VoucherFieldIds("Date", VoucherType, ref iFld, ref iHedOrBod);

                                                string sDocDate = Convert.ToString(dt.Rows[i][objHeaderFields.DocDate]);
                                                // Only header-side fields whose id is not 3 or 4 are
                                                // written through setTransHeader.
                                                if (iHedOrBod == 1 && iFld != 4 && iFld != 3)
                                                {
                                                    // A value with a space, such as a date with a time
                                                    // part, is reparsed with Convert.ToDateTime under
                                                    // the current culture and cut down to dd/MM/yyyy.
                                                    if (sDocDate.Contains(" "))
                                                        sDocDate = Convert.ToDateTime(sDocDate).ToString("dd/MM/yyyy");
                                                    objBE_Trans.Header = setTransHeader(objBE_Trans.Header, iFld, sDocDate);
                                                }
                                            }
                                            else
                                            {
                                                sMessage = "Document Date value is mandatory for Voucher Creation in Line no :" + (i + 1);
                                                lstErrMsg.Add(sMessage);
                                                // A missing date records an error and moves on to
                                                // the next column; the row itself is still imported.
                                                continue;
                                            }
                                        }
                                    }
                                    // Every header text field sets Code to the party account type
                                    // for the two recognised voucher types, and only BookNo goes
                                    // further.
                                    if (lstTemp[0].iDataTypeId == 12) // Text Data Type
                                    {
                                        if (VoucherType == 3328)
                                            objBodyTransactions.Code = 1104; //Customer Account Type
                                        else if (VoucherType == 768)
                                            objBodyTransactions.Code = 1105; //Vendor Account Type
                                        if (lstTemp[0].sFieldName == "BookNo")  // Field Name of Book
                                        {
                                            string sParAcc = string.Empty;
                                            // For any other voucher type sParAcc stays empty, so
                                            // the row gets the mandatory-account error.
                                            if (VoucherType == 3328)
                                                sParAcc = Convert.ToString(dt.Rows[i][objHeaderFields.CustomerAccount]);
                                            else if (VoucherType == 768)
                                                sParAcc = Convert.ToString(dt.Rows[i][objHeaderFields.VendorAccount]);
                                            if (!string.IsNullOrEmpty(sParAcc))
                                            {
                                                // The account is looked up by name first; an account
                                                // is created only when no id above zero is found.
                                                int iAccId = GetMasterIdByName("vmCore_Account", sParAcc, VoucherType, ref strError);
                                                if (iAccId > 0)
                                                {
                                                    iTranItem = iAccId;
                                                    objBodyTransactions.Book = iTranItem;
                                                }
                                                else
                                                {
                                                    MasterAPI objMasterAPI = new MasterAPI();
                                                    objMasterAPI.Name = Convert.ToString(sParAcc);
                                                    objMasterAPI.Code = Convert.ToString(sParAcc);
                                                    string sAccountType = string.Empty;
                                                    // The numeric string is parsed into AccountType by
                                                    // value, case-insensitively.
                                                    if (VoucherType == 3328)
                                                        sAccountType = "5";
                                                    else if (VoucherType == 768)
                                                        sAccountType = "6";
                                                    objMasterAPI.AccountType = (AccountType)Enum.Parse(typeof(AccountType), sAccountType, true);
                                                    
                                                    // GSTIN is set on the new account only when a GSTIN
                                                    // column is mapped.
                                                    if (!string.IsNullOrEmpty(objHeaderFields.CustGSTIN))
                                                    {
                                                        objMasterAPI.HeaderData.MAPIDataRow.AddField("GSTIN", dt.Rows[i][objHeaderFields.CustGSTIN]);
                                                    }

                                                    objMasterAPI.MasterTypeId = 1;
                                                    objMasterAPI.LanguageId = 0;
                                                    objMasterAPI.UserId = 1;
                                                    string masResult = string.Empty;
                                                    // A non-empty masResult is only logged; the returned
                                                    // id is used as the Book either way.
                                                    int iAccountId = objMasGen.SaveMaster(objMasterAPI, ref masResult, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), LoginId);
                                                    if (!string.IsNullOrEmpty(masResult))
                                                    {
                                                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] ImportTransActionsDataFromTemplate - " + masResult);
                                                    }
                                                    iTranItem = iAccountId;
                                                    objBodyTransactions.Book = iTranItem;
                                                }
                                            }
                                            else
                                            {
                                                sMessage = "Customer Account mapped field value is mandatory for Voucher Creation in Line no :" + (i + 1);
                                                lstErrMsg.Add(sMessage);
                                            }
                                        }
                                    }
                                }
                                else if (lstTemp[0].iFieldType == 2) // Gross Details
                                {
                                    // Gross-type fields become header extras, and their field id
                                    // comes from VoucherFieldIds by field name.
                                    iFld = 0;
                                    iHedOrBod = 0;
                                    VoucherFieldIds(lstTemp[0].sFieldName, VoucherType, ref iFld, ref iHedOrBod);
                                    string sStringValue = string.Empty;
                                    // For data types 12 and 9 only the text before the first '-'
                                    // is kept, so "A12-Blue" gives "A12" and a value with no dash
                                    // is kept whole.
                                    if (lstTemp[0].iDataTypeId == 12 || lstTemp[0].iDataTypeId == 9)
                                    {
                                        string tempString = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                        var parts = tempString.Split('-').ToList();
                                        sStringValue = parts[0];
                                    }
                                    else if (lstTemp[0].iDataTypeId == 4)
                                    {
                                        // An empty date cell falls back to the document date, and
                                        // the result is stored as the integer from
                                        // getStrDateToInt.
                                        int iiFld = 2;
                                        iHedOrBod = 1;
                                        VoucherFieldIds(lstTemp[0].sFieldName, VoucherType, ref iiFld, ref iHedOrBod);
                                        sStringValue = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                        if (string.IsNullOrWhiteSpace(sStringValue))
                                        {
                                            sStringValue = Convert.ToString(dt.Rows[i][objHeaderFields.DocDate]);
                                        }
                                        if (!string.IsNullOrWhiteSpace(sStringValue))
                                        {
                                            if (sStringValue.Contains(" "))
                                                sStringValue = Convert.ToDateTime(sStringValue).ToString("dd/MM/yyyy");
                                            sStringValue = Convert.ToString(getStrDateToInt(sStringValue));
                                            
                                        }
                                    }
                                    else
                                    {
                                        sStringValue = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                    }
                                    // The value is kept only when iFld has bit 67108864 set;
                                    // otherwise it is discarded.
                                    if ((iFld & 67108864) > 0)
                                    {
                                        lstHeaderExtra.Add(new IdNamePair(iFld, string.Empty, sStringValue));
                                    }
                                }
                                else if (lstTemp[0].iFieldType == 0) // Body Details
                                {
                                    // Both tags are cleared on every body field seen in the row.
                                    objBodyTransactions.FATag = 0;
                                    objBodyTransactions.InvTag = 0;

                                    if (lstTemp[0].iDataTypeId == 12) // Text Data Type
                                    {
                                        if (lstTemp[0].sCaption == "Product")
                                        {
                                            if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[i][objBodyFields.ProductName])))
                                            {
                                                string sItemName = Convert.ToString(dt.Rows[i][objBodyFields.ProductName]);
                                                // The product is looked up by name, and a product
                                                // master is created only when no id above zero comes
                                                // back.
                                                int iProductId = GetMasterIdByName("vmCore_Product", sItemName, 1, ref strError);
                                                if (iProductId > 0)
                                                {
                                                    objBodyTransactions.Sales.Product = iProductId;
                                                }
                                                else
                                                {
                                                    MasterAPI objMasterAPI = new MasterAPI();
                                                    objMasterAPI.Name = Convert.ToString(sItemName);
                                                    objMasterAPI.Code = Convert.ToString(sItemName);
                                                    // HSN/SAC checks run only when an HSN column is
                                                    // mapped and the cell has a value.
                                                    if (!string.IsNullOrEmpty(objHeaderFields.ProductHSN) && !string.IsNullOrEmpty(Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN])))
                                                    {
                                                        // Each failed check skips to the next column, so the
                                                        // product master is not created and Product stays
                                                        // unset for the row. For example "12AB" fails the
                                                        // digit check and "1" fails the length check.
                                                        if (!Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN]).All(char.IsDigit))
                                                        {
                                                            sMessage = "Product HSNSAC Line:" + (i + 1) + ") code accepts numbers only.";
                                                            lstErrMsg.Add(sMessage);
                                                            continue;
                                                        }
                                                        if (objBLGen.GetSpecialCharIndexforHSNSAC(Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN])) > -1)
                                                        {
                                                            sMessage = "Product HSNSAC Line:" + (i + 1) + ") code is not valid as per GST.";
                                                            lstErrMsg.Add(sMessage);
                                                            continue;
                                                        }
                                                        if (Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN]).Length < 2)
                                                        {
                                                            sMessage = "Product HSNSAC Line:" + (i + 1) + ") code length must be atleast 2 digits.";
                                                            lstErrMsg.Add(sMessage);
                                                            continue;
                                                        }
                                                        if (Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN]).Length > 8)
                                                        {
                                                            sMessage = "Product HSNSAC Line:" + (i + 1) + ") code length must not exceed 8 digits.";
                                                            lstErrMsg.Add(sMessage);
                                                            continue;
                                                        }

                                                        string sHsnName = Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN]);

                                                        field = new MasterField();
                                                        // The HSN/SAC master is found by code and created
                                                        // when missing; any save message is recorded with
                                                        // the row number in front.
                                                        int iMasterId = objBLGen.GetMasterIdByCode(iCompId, "vmCore_HSNSACCode", sHsnName, ref strError);
                                                        if (iMasterId <= 0)
                                                        {
                                                            MasterAPI objHSNSACMasterAPI = new MasterAPI();
                                                            string masResultHSN = string.Empty;
                                                            objHSNSACMasterAPI.MasterTypeId = (int)EnumMasters.HSNSACCode;
                                                            objHSNSACMasterAPI.LanguageId = 0;
                                                            objHSNSACMasterAPI.UserId = 1;
                                                            objHSNSACMasterAPI.Code = sHsnName;
                                                            objHSNSACMasterAPI.Name = sHsnName;
                                                            iMasterId = objMasGen.SaveMaster(objHSNSACMasterAPI, ref masResultHSN, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), LoginId);
                                                            
                                                            if (!string.IsNullOrEmpty(masResultHSN))
                                                            {
                                                                sMessage = (i + 1) + "-" + masResultHSN;
                                                                lstErrMsg.Add(sMessage);
                                                            }                                                            
                                                        }

                                                        // The product gets both a link to the HSN/SAC master
                                                        // and the raw code text.
                                                        field.MasterId = iMasterId;
                                                        lstExtraMasterFields.Add(new IdNamePair((int)MasterEnum.HSNSACCode, "HSN", field));

                                                        objMasterAPI.HeaderData.MAPIDataRow.AddField(lstExtraMasterFields);
                                                        objMasterAPI.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(dt.Rows[i][objHeaderFields.ProductHSN]));
                                                    }
                                                    // New products are saved as the Product type, with a
                                                    // default base unit named NOS and master id 70.
                                                    objMasterAPI.HeaderData.MAPIDataRow.AddField("iProductType", (int)ProductTypeSelection.Product);
                                                    field = new MasterField();
                                                    field.Name = "NOS";
                                                    field.MasterId = 70;
                                                    List<IdNamePair> objBase = new List<IdNamePair>();
                                                    objBase.Add(new IdNamePair((int)ProductFieldsEnum.iDefaultBaseUnit, "iDefaultBaseUnit", field));
                                                    objMasterAPI.HeaderData.MAPIDataRow.AddField(objBase);
                                                    objMasterAPI.MasterTypeId = 2;
                                                    objMasterAPI.LanguageId = 0;
                                                    objMasterAPI.UserId = 1;
                                                    string masResult = string.Empty;
                                                    // The returned id is used without checking
                                                    // masResult.
                                                    int iProduct = objMasGen.SaveMaster(objMasterAPI, ref masResult, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), LoginId);
                                                    objBodyTransactions.Sales.Product = iProduct;
                                                }
                                            }
                                            else
                                            {
                                                sMessage = "Item value mapped field value is mandatory for Voucher Creation in Line no :" + (i + 1);
                                                lstErrMsg.Add(sMessage);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (lstTemp[0].sCaption == "Quantity")
                                        {
                                            if (!string.IsNullOrEmpty(objBodyFields.Quantity))
                                            {
                                                // Convert.ToDecimal throws on an empty or
                                                // non-numeric cell, and the outer catch then ends
                                                // the whole import.
                                                objBodyTransactions.Sales.Quantity = Convert.ToDecimal(dt.Rows[i][objBodyFields.Quantity]);
                                            }
                                            else
                                            {
                                                objBodyTransactions.Sales.Quantity = 0;
                                            }
                                        }
                                        else if (lstTemp[0].sCaption == "Rate")
                                        {
                                            if (!string.IsNullOrEmpty(objBodyFields.Rate))
                                            {
                                                // The one rate value fills OrigRate, Rate and
                                                // OrigAmount alike.
                                                objBodyTransactions.Sales.OrigRate = Convert.ToDecimal(dt.Rows[i][objBodyFields.Rate]);
                                                objBodyTransactions.Sales.Rate = objBodyTransactions.Sales.OrigRate;
                                                objBodyTransactions.OrigAmount = objBodyTransactions.Sales.OrigRate;
                                            }
                                            else
                                            {
                                                objBodyTransactions.Sales.OrigRate = 0;
                                                objBodyTransactions.Sales.Rate = objBodyTransactions.Sales.OrigRate;
                                                objBodyTransactions.OrigAmount = objBodyTransactions.Sales.OrigRate;
                                            }
                                        }
                                        else if (lstTemp[0].sCaption == "Gross")
                                        {
                                            // Gross ignores its own cell and multiplies values
                                            // already read for this row, for example 3 × 12.5 =
                                            // 37.5; it is 0 unless Quantity and Rate come first.
                                            objBodyTransactions.Sales.Gross = objBodyTransactions.Sales.Quantity * objBodyTransactions.Sales.Rate;
                                        }
                                        else
                                        {
                                            iFld = 0;
                                            iHedOrBod = 0;
                                            string sStringValue = string.Empty;
                                            // Tax captions read from their mapped columns; when a
                                            // mapping is blank the value stays empty and the field
                                            // is skipped.
                                            if (lstTemp[0].sCaption == "CGST")
                                            {
                                                if (!string.IsNullOrEmpty(objBodyFields.CGST))
                                                {
                                                    sStringValue = Convert.ToString(dt.Rows[i][objBodyFields.CGST]);
                                                }
                                            }
                                            else if (lstTemp[0].sCaption == "SGST")
                                            {
                                                if (!string.IsNullOrEmpty(objBodyFields.SGST))
                                                {
                                                    sStringValue = Convert.ToString(dt.Rows[i][objBodyFields.SGST]);
                                                }
                                            }
                                            else if (lstTemp[0].sCaption == "IGST")
                                            {
                                                if (!string.IsNullOrEmpty(objBodyFields.IGST))
                                                {
                                                    sStringValue = Convert.ToString(dt.Rows[i][objBodyFields.IGST]);
                                                }
                                            }
                                            else if (lstTemp[0].sCaption == "Cess")
                                            {
                                                if (!string.IsNullOrEmpty(objBodyFields.Cess))
                                                {
                                                    sStringValue = Convert.ToString(dt.Rows[i][objBodyFields.Cess]);
                                                }
                                            }
                                            else if (lstTemp[0].sCaption == "Taxable Value")
                                            {
                                                if (!string.IsNullOrEmpty(objBodyFields.TaxableValue))
                                                {
                                                    sStringValue = Convert.ToString(dt.Rows[i][objBodyFields.TaxableValue]);
                                                }
                                            }
                                            else
                                            {
                                                sStringValue = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                            }

                                            if (!string.IsNullOrEmpty(sStringValue))
                                            {
                                                // The field name is passed when present, otherwise
                                                // the caption.
                                                VoucherFieldIds(string.IsNullOrWhiteSpace(lstTemp[0].sFieldName) ? (String.IsNullOrWhiteSpace((lstTemp[0].sFieldName)) ? lstTemp[0].sCaption : lstTemp[0].sFieldName) : lstTemp[0].sFieldName, VoucherType, ref iFld, ref iHedOrBod);

                                                // Bit 33554432 is tested first and makes the value
                                                // screen data; bit 16777216 makes it a body extra; a
                                                // field id with neither bit is dropped.
                                                if ((iFld & 33554432) > 0)
                                                {
                                                    objScreenData = new ScreenData();
                                                    objScreenData.FieldId = iFld;

                                                    // decimal.Parse throws on a non-numeric cell, which
                                                    // ends the import through the outer catch.
                                                    objScreenData.Input = decimal.Parse(String.IsNullOrWhiteSpace(sStringValue) ? "0" : sStringValue);

                                                    lstScreenData.Add(objScreenData);
                                                }
                                                else if ((iFld & 16777216) > 0)
                                                {
                                                    // This follows the same text and date handling as
                                                    // the gross header extras: keep the text before '-',
                                                    // or convert the date to an integer.
                                                    if (lstTemp[0].iDataTypeId == 12 || lstTemp[0].iDataTypeId == 9)
                                                    {
                                                        string tempString = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                                        var parts = tempString.Split('-').ToList();
                                                        sStringValue = parts[0];
                                                    }
                                                    else if(lstTemp[0].iDataTypeId == 4)
                                                    {
                                                        int iiFld = 2;
                                                        iHedOrBod = 1;
                                                        VoucherFieldIds("Date", VoucherType, ref iiFld, ref iHedOrBod);
                                                        sStringValue = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                                        // Unlike the header date, the value is not trimmed
                                                        // of a time part before conversion, and an empty
                                                        // cell stays empty.
                                                        if (!string.IsNullOrWhiteSpace(sStringValue))

                                                            sStringValue = Convert.ToString(getStrDateToInt(sStringValue));
                                                    }
                                                    else
                                                    {
                                                        sStringValue = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                                    }
                                                    lstBodyExtra.Add(new IdNamePair(iFld, string.Empty, sStringValue));
                                                }
                                            }
                                        }                                       
                                    }
                                }
                                else if (lstTemp[0].iFieldType == 1) // Footer Details
                                {
                                    // Only the Net Amt caption is read among footer fields.
                                    if (lstTemp[0].sCaption == "Net Amt")
                                    {
                                        iFld = 0;
                                        iHedOrBod = 0;
                                        string sFooterAmt = Convert.ToString(dt.Rows[i][lstTemp[0].sCaption]);
                                        VoucherFieldIds("Net Amt", VoucherType, ref iFld, ref iHedOrBod);

                                        // The footer entry is kept only when bit 134217728 is set;
                                        // an empty cell is stored as 0.
                                        if ((iFld & 134217728) > 0)
                                        {
                                            objFooter = new FooterData();
                                            objFooter.FieldId = iFld;
                                            objFooter.Input = decimal.Parse(String.IsNullOrWhiteSpace(sFooterAmt) ? "0" : sFooterAmt);
                                            lstFooter.Add(objFooter);
                                        }                                        
                                    }
                                }
                            }
                        }
                        // The row's screen data and body extras are attached before the line joins
                        // the open voucher.
                        objBodyTransactions.Sales.ScreenData = lstScreenData.ToArray();
                        objBodyTransactions.BodyExtra = lstBodyExtra.ToArray();
                        lstTransactions.Add(objBodyTransactions);
                    }

                // Every pass reaches L5, either by falling through or by goto; a voucher is posted
                // only when the open number differs from this pass's sDocNo.
                L5:
                    if (sDocNoIter != sDocNo)
                    {
                        objBE_Trans.BodyData = lstTransactions.ToArray();
                        objBE_Trans.HeaderExtra = lstHeaderExtra.ToArray();
                        objBE_Trans.Footer = lstFooter.ToArray();
                        objBE_Trans.Header.EnteredBy = 1;

                        // Delete Same Voucher
                        Transaction objBEPreviousVoucher = objBL_Trans.LoadVoucher(VoucherType, sDocNoIter, iCompId, 1, false);

                        if (objBEPreviousVoucher != null && objBEPreviousVoucher.Header.HeaderId != 0)
                        {
                            if (objBEPreviousVoucher.Header.DocNo == sDocNoIter)
                            {
                                objBL_Trans.DeleteVoucher(VoucherType, sDocNoIter, 1, iCompId, 1);
                            }
                        }

                        objBL_Trans.bInfPresent = true;
                        // The voucher is posted in Add mode; a HeaderId of zero or less counts as
                        // failure.
                        VoucherPostStatus objPostStatus = objBL_Trans.PostVoucher(objBE_Trans, (int)EntryMode.Add, iCompId, LoginId, ref sLogFile);
                        if (objPostStatus.HeaderId <= 0)
                        {
                            if (objPostStatus.Messages != null && !string.IsNullOrEmpty(Convert.ToString(objPostStatus.Messages[0])))
                            {
                                sErr = Convert.ToString(objPostStatus.Messages[0]);
                                // The line number is i + 1. After a document change, when i was
                                // stepped back, this is the previous voucher's last row; on the
                                // extra final pass it is one more than the row count.
                                sMessage = sErr + " Voucher Failed to save Line No:" + (i + 1);
                                lstErrMsg.Add(sMessage);
                            }
                            else if (!string.IsNullOrEmpty(sLogFile))
                            {
                                sMessage = sLogFile + " Voucher Failed to save Line No:" + (i + 1);
                                lstErrMsg.Add(sMessage);
                            }

                        }
                        // Clearing the number makes the next row with a Document No open a fresh
                        // voucher.
                        sDocNoIter = string.Empty;
                    }
                }
                string sError = string.Empty;
                if (lstErrMsg.Count > 0)
                {
                    for (int i = 0; i < lstErrMsg.Count; i++)
                    {
                        // Messages are joined with no separator between them.
                        sError = sError + lstErrMsg[i];
                    }
                }
                if (!string.IsNullOrEmpty(sError))
                {
                    // The file name has only a time of day, so two runs in the same second append
                    // to one file.
                    string sFileName = "DataImportExport_" + DateTime.Now.ToString("HHmmss") + ".log";
                    strMsg = ShowErrorLog(sFileName, sError);
                    return strMsg;
                }
            }
            catch (Exception ex)
            {
                // Vouchers already posted before the exception stay posted; the rest of the rows
                // are not processed.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] ImportTransActionsDataFromTemplate - " + ex.Message);
                sErr = ex.Message;
                return sErr;
            }
            // strMsg is still empty here when no row error was collected.
            return strMsg;
        }

        /// <summary>
        /// Builds one voucher for VoucherType from every row, reading cells by position: column 0
        /// is the product name, 1 the quantity and 2 the amount. It returns an empty string unless
        /// an unknown product or an exception stops the run; post failures are reported only
        /// through sErr.
        /// </summary>
        public string ImportStockDataFromTemplate(int iLoginId, DataTable dt, List<VoucherFields> lstFields, int VoucherType, bool bLyteVersion, ref string sErr)
        {
            List<VoucherFields> lstField = new List<VoucherFields>();
            int lvi = VoucherType;

            // The company comes from the session, not from a parameter.
            int iCompId = Convert.ToInt32(HttpContext.Current.Session["CompanyId"]);

            try
            {
                string sMessage = string.Empty;
                List<string> lstErrMsg = new List<string>();

                Transactions objBL_Trans = new Transactions();
                Transaction objBE_Trans = new Transaction();
                List<TransBody> lstTransactions = new List<TransBody>();

                // A single voucher dated now holds every row as a body line.
                objBE_Trans = new Transaction();
                objBE_Trans.Header.VoucherType = lvi;
                objBE_Trans.Header.Date = Focus.Common.DataStructs.Date.DateToInt(DateTime.Now);

                int intRows = dt.Rows.Count;
                for (int i = 0; i < intRows; i++)
                {
                    TransBody objBodyTransactions = new TransBody();
                    objBodyTransactions.Sales = new TransSales();
                    objBodyTransactions.FATag = 0;
                    objBodyTransactions.InvTag = 0;

                    string sItemName = Convert.ToString(dt.Rows[i][0]);
                    // The product must already exist; this method creates no masters.
                    int iProductId = GetMasterIdByName("vmCore_Product", sItemName, 1, ref strError);
                    if (iProductId > 0)
                    {
                        objBodyTransactions.Sales.Product = iProductId;
                    }
                    else
                    {
                        // An unknown product stops the import at that row; nothing is posted and
                        // the error is returned for that row.
                        sErr = "Product not found for Stock Voucher Creation in Line no :" + (i + 1);
                        return sErr;
                    }

                    decimal dQuantity = 0.00m;
                    // A cell that does not parse leaves the quantity at its default.
                    if (decimal.TryParse(Convert.ToString(dt.Rows[i][1]), out dQuantity))
                    {
                        objBodyTransactions.Sales.Quantity = dQuantity;
                    }

                    decimal dAmount = 0.00m;
                    if (decimal.TryParse(Convert.ToString(dt.Rows[i][2]), out dAmount))
                    {
                        // The amount goes into OrigRate only; Rate is not set here.
                        objBodyTransactions.Sales.OrigRate = dAmount;
                    }

                    // Empty arrays are attached rather than leaving these members unset.
                    objBodyTransactions.Sales.ScreenData = new List<ScreenData>().ToArray();
                    objBodyTransactions.BodyExtra = new List<IdNamePair>().ToArray();
                    lstTransactions.Add(objBodyTransactions);
                }

                objBE_Trans.BodyData = lstTransactions.ToArray();
                objBE_Trans.HeaderExtra = new List<IdNamePair>().ToArray();
                objBE_Trans.Footer = new List<FooterData>().ToArray();
                objBE_Trans.Header.EnteredBy = 1;

                string sLogFile = string.Empty;

                // Every row is posted in one Add call, so the lines succeed or fail together.
                VoucherPostStatus objPostStatus = objBL_Trans.PostVoucher(objBE_Trans, (int)EntryMode.Add, iCompId, iLoginId, ref sLogFile);

                // Errors collected here are not returned or logged; the caller only sees them
                // through sErr.
                if (objPostStatus.HeaderId <= 0)
                {
                    if (objPostStatus.Messages != null && !string.IsNullOrEmpty(Convert.ToString(objPostStatus.Messages[0])))
                    {
                        sErr = Convert.ToString(objPostStatus.Messages[0]);
                        lstErrMsg.Add(sErr);
                    }
                    else if (!string.IsNullOrEmpty(sLogFile))
                    {
                        sMessage = sLogFile;
                        sErr = sMessage;
                        lstErrMsg.Add(sMessage);
                    }                    
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] ImportStockDataFromTemplate - " + ex.Message);
                sErr = ex.Message;
                return sErr;
            }
            // This is also reached after a failed post, so an empty return alone does not mean
            // success.
            return "";
        }

        /// <summary>
        /// Writes only when there is text and returns the log file path, or an empty string when
        /// there was nothing to write.
        /// </summary>
        public string ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            string sMessage = string.Empty;
            if (!string.IsNullOrEmpty(sTransactionsLog))
            {
                sMessage = DataImportExportLog(sTransactionsLog, sLogFileName);
            }
            return sMessage;
        }

        /// <summary>
        /// Appends content to a file inside a per-day folder under the temp directory, creating
        /// both folders as needed, and returns the full file path.
        /// </summary>
        public string DataImportExportLog(string content, string sFileName)
        {
            string strLogPath = string.Empty;

            // GetTempPath ends with a directory separator, so plain concatenation gives a valid
            // folder path.
            strLogPath = System.IO.Path.GetTempPath() + "DataImportExportLog";
            if (!System.IO.Directory.Exists(strLogPath))
            {
                System.IO.Directory.CreateDirectory(strLogPath);
            }

            // One subfolder per day, named dd-MM-yyyy, keeps each day's logs apart.
            var currentTime = DateTime.Now.ToString("dd-MM-yyyy");

            if (!System.IO.Directory.Exists(strLogPath + @"\" + currentTime))
            {
                System.IO.Directory.CreateDirectory(strLogPath + @"\" + currentTime);
            }                        

            string filePath = strLogPath + @"\" + currentTime + @"\" + sFileName;

            // OpenOrCreate together with the seek to the end makes repeated writes to the same
            // name append rather than overwrite.
            System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            System.IO.StreamWriter m_streamWriter = new System.IO.StreamWriter(fs);

            m_streamWriter.BaseStream.Seek(0, System.IO.SeekOrigin.End);
            // Write to the file using StreamWriter class 

            content = content.Replace(Environment.NewLine, Environment.NewLine + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [DataImportExport] ");

            // Each line of content, including the first, gets a date-time and [DataImportExport]
            // prefix, because every line break inside it was expanded with the same prefix.
            m_streamWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [DataImportExport] " + content);

            m_streamWriter.Flush();
            // Closing the writer also closes the underlying FileStream.
            m_streamWriter.Close();
            return filePath;
        }
    }
}
