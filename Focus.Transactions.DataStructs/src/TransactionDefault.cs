/*
 * Builds the field lists and values used to show and print vouchers, and merges a voucher's field
 * layout into a view. GetGridFieldInfo and GetCompanyFields return fixed or company-derived field
 * descriptors. GetTransactionValue is the main lookup: for one field id and one body row it
 * returns the value from a Transaction. It also reports, through a ref argument, which master type
 * the value is an id of, and routes date and time fields through ConvertValue. RefreshViewFields
 * takes no transaction; it reconciles a view's field list with the document's field list, then
 * sets each field's behaviour, removes duplicates and repositions multi-row fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Stateless holder of static helpers; nothing here keeps data between calls, so the methods
    /// can be called in any order.
    /// </summary>
    public class TransactionDefault
    {

        /// <summary>
        /// Every list starts with the same three columns (header id, date, voucher number);
        /// bSummary then picks one of two disjoint column sets. bSalPurInvRet is read only in the
        /// summary branch and bSalesVoucher only in the detail branch, so each flag has no effect
        /// in the other mode.
        /// </summary>
        public static GridFieldInfo[] GetGridFieldInfo(bool bSummary, bool bSalPurInvRet, bool bSalesVoucher)
        {
            // Insertion order here is the column order of the returned array, so appending or
            // reordering Add calls changes the grid layout.
            List<GridFieldInfo> li = new List<GridFieldInfo>();
            li.Add(GetGridFieldObject("iHeaderId", "HeaderId", 0, MasterDataType.Integer));
            li.Add(GetGridFieldObject("iDate", "Date", 2, MasterDataType.CalendarDate));
            li.Add(GetGridFieldObject("sVoucherNo", "Voucher No", 1, MasterDataType.String));
            // The summary set holds audit fields (creator, modifier, their dates and times), the
            // total amount and the suspended, cancelled and authorization states.
            if (bSummary)
            {
                li.Add(GetGridFieldObject("iCreatedBy", "Created By", 73, MasterDataType.String));
                li.Add(GetGridFieldObject("iModifiedBy", "Modified By", 78, MasterDataType.String));
                li.Add(GetGridFieldObject("iCreatedDate", "Created Date", 79, MasterDataType.CalendarDate));
                li.Add(GetGridFieldObject("iCreatedTime", "Created Time", 80, MasterDataType.CalendarTime));
                li.Add(GetGridFieldObject("iModifiedDate", "Modified Date", 81, MasterDataType.CalendarDate));
                li.Add(GetGridFieldObject("iModifiedTime", "Modified Time", 82, MasterDataType.CalendarTime));
                li.Add(GetGridFieldObject("fAmount", "Amount", 16, MasterDataType.Amount));
                li.Add(GetGridFieldObject("bSuspended", "Suspended", 61, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bCancelled", "Cancelled", 43, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("AuthStatus", "Authorization", 95, MasterDataType.String));
                // Payment terms and LC number are appended at the end of the summary set, after
                // the authorization column.
                if (bSalPurInvRet)
                {
                    li.Add(GetGridFieldObject("sPaymentCode", "Payment Terms", 32, MasterDataType.Integer));
                    li.Add(GetGridFieldObject("sLCNumber", "LC Number", 29, MasterDataType.Integer));
                }
            }
            else
            {
                li.Add(GetGridFieldObject("sCodeName", "Code Name", 3, MasterDataType.String));
                li.Add(GetGridFieldObject("sCodeCode", "Code", 12, MasterDataType.String));
                li.Add(GetGridFieldObject("sBookName", "Book Name", 4, MasterDataType.String));
                li.Add(GetGridFieldObject("sBookCode", "Book Code", 39, MasterDataType.String));
                li.Add(GetGridFieldObject("DepartmentName", "Department Name", 48, MasterDataType.String));
                li.Add(GetGridFieldObject("WarehouseName", "Warehouse Name", 51, MasterDataType.String));

                // Product, quantity, rate and gross columns go between the warehouse column and
                // the two amount columns, so sales vouchers get them in the middle of the detail
                // grid.
                if (bSalesVoucher)
                {
                    li.Add(GetGridFieldObject("sProductName", "Product Name", 23, MasterDataType.String));
                    li.Add(GetGridFieldObject("sProductCode", "Product Code", 0, MasterDataType.String));
                    li.Add(GetGridFieldObject("fQuantity", "Quantity", 26, MasterDataType.Amount));
                    li.Add(GetGridFieldObject("mRate", "Rate", 27, MasterDataType.Amount));
                    li.Add(GetGridFieldObject("mGross", "Gross", 28, MasterDataType.Amount));
                    li.Add(GetGridFieldObject("fQuantityInBase", "Quantity In Units", 59, MasterDataType.Amount));
                    li.Add(GetGridFieldObject("fAlternateQty", "Qty", 41, MasterDataType.Amount));
                }
                // The detail set ends with two amounts, the due date and a run of boolean status
                // flags.
                li.Add(GetGridFieldObject("mAmount1", "Amount1", 16, MasterDataType.Amount));
                li.Add(GetGridFieldObject("mAmount2", "Amount2", 75, MasterDataType.Amount));
                li.Add(GetGridFieldObject("iDueDate", "Due Date", 6, MasterDataType.CalendarDate));
                li.Add(GetGridFieldObject("bSuspendUpdateStocks", "Suspend Update Stocks", 66, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bSuspendUpdateFA", "Suspend Update FA", 65, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bSuspendLinkSaved", "Suspend Link Saved", 63, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bSuspendBaseSaved", "Suspend Base Saved", 62, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bSuspendReservation", "Suspend Reservation", 64, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bChecked", "Checked", 44, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bSpecialMeaning", "SpecialMeaning", 60, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bBrs", "BRS", 42, MasterDataType.Boolean));
                li.Add(GetGridFieldObject("bCOGS", "COGS", 45, MasterDataType.Boolean));
                
            }
            // A new array is built on every call, so callers can change it without affecting later
            // calls.
            return li.ToArray();
        }

        /// <summary>
        /// Maps the alias to HeaderText; FieldName is the data column name and FieldId the numeric
        /// id passed by the caller.
        /// </summary>
        private static GridFieldInfo GetGridFieldObject(string sFieldName, string sAlias, int iFieldId, MasterDataType oDataType)
        {
            return new GridFieldInfo() { FieldName = sFieldName, FieldId = iFieldId, HeaderText = sAlias, DataType = oDataType };
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no company extra fields, even if a logo
        /// or address was passed in; callers must check for null. Otherwise the list is the logo
        /// entry (101), the address entry (102), then one entry per extra field in array order.
        /// </summary>
        public static List<TemplateFields> GetCompanyFields(CompanyExtraField[] arrCompnyEXField, string strAddress,byte[] arrCompanyLogo)
        {
            List<TemplateFields> lstTData = null;
            TemplateFields objData = null;
            // The logo and address entries are only built inside this check, so they depend on at
            // least one extra field existing.
            if (arrCompnyEXField != null && arrCompnyEXField.Length > 0)
            {


                lstTData = new List<TemplateFields>();

                #region Company Logo
                objData = new TemplateFields();
                objData.FieldId = 101;
                objData.Name = "Company logo";
                // A logo array of 10 bytes or fewer is treated as absent. The field still appears
                // with Image type, but its single value is an empty string, not a byte array.
                if (arrCompanyLogo != null && arrCompanyLogo.Length > 10)
                {
                    objData.DataType = MasterDataType.Image;
                    objData.Values = new object[] { arrCompanyLogo };
                }
                else
                {
                    objData.DataType = MasterDataType.Image;
                    objData.Values = new object[] { string.Empty };
                }
                lstTData.Add(objData);
                #endregion

                #region Company Address
                // The address is stored as given; a null strAddress becomes a single null value.
                objData = new TemplateFields();
                objData.FieldId = 102;
                objData.Name = "Company address";
                objData.DataType = MasterDataType.String;
                objData.Values = new object[] { strAddress };
                lstTData.Add(objData);
                #endregion

                #region EXTRA FIELDS
                // Each extra field keeps its own id, name and value, and its stored data type
                // number is cast straight to MasterDataType.
                for (int i = 0; i < arrCompnyEXField.Length; i++)
                {
                    objData = new TemplateFields();
                    objData.FieldId = arrCompnyEXField[i].FieldId;
                    objData.Name = arrCompnyEXField[i].FieldName;
                    objData.DataType = (MasterDataType)arrCompnyEXField[i].DataType;
                    // MasterType carries the linked master id only for Key fields, so only those
                    // can be resolved to a master record; every other type gets -1.
                    objData.MasterType = (objData.DataType == MasterDataType.Key) ? arrCompnyEXField[i].LinkMasterId : -1;
                    objData.Values = new object[] { arrCompnyEXField[i].Value };
                    lstTData.Add(objData);
                }
                #endregion
            }
            // Holds null when the guard at the top failed, otherwise the filled list.
            return lstTData;
        }

        /// <summary>
        /// The field id is first matched against the known VTFIELDID cases; anything else falls to
        /// the default branch, which searches tags, header extras, footer, row tags, body extras
        /// and screen data in that order. iMasterType works both ways: cases that return a master
        /// id set it, and AMOUNT2 and LINKEDVOUCHERNO read the incoming value as a selector. A null
        /// return means no source held the field.
        /// </summary>
        public static object GetTransactionValue(int iFieldId, MasterDataType objType, Transaction objTran, int iRowIndex, ref int iMasterType,
            int iFATagId, int iInvTagId, CalendarType oCalType = CalendarType.Gregorian)
        {
            // iIndex is 0 until a loop reassigns it, and some cases index BodyData with it rather
            // than iRowIndex.
            int iIndex = 0;
            string sValue = null;
            TransBody[] arrRowDataBody = null;
            int iRows;
            // Casting does not validate: flagged ids such as tag or section fields are not enum
            // members and fall to the default branch.
            VTFIELDID oFieldid = (VTFIELDID)iFieldId;
            switch (oFieldid)
            {
                // Header-level cases ignore iRowIndex; row-level cases below index BodyData
                // directly, so they need a non-null BodyData and an iRowIndex within its bounds or
                // they throw.
                case VTFIELDID.PRINTCOUNT:
                    {
                        return objTran.Header.PrintCount;
                    }
                case VTFIELDID.EMAILCOUNT:
                    {
                        return objTran.Header.EmailCount;
                    }
                // With authorization entries present, the result is "Authorized" only if every
                // entry has Status 1. Without entries, it is empty when the header id is 0 or the
                // first body row is not Authorized. A nonzero header with no body rows also yields
                // "Authorized".
                case VTFIELDID.AUTHORIZATION:
                    {
                        if (objTran.AuthData != null && objTran.AuthData.Length > 0)
                        {
                            for (iIndex = 0; iIndex < objTran.AuthData.Length; iIndex++)
                            {
                                if (objTran.AuthData[iIndex].Status != 1)
                                {
                                    return string.Empty;
                                }
                            }
                        }
                        else if (objTran.Header.HeaderId == 0 || (objTran.BodyData != null && objTran.BodyData.Length > 0 && objTran.BodyData[0].AuthStatus != _AuthStatus.Authorized))
                        {
                            return string.Empty;
                        }
                        return "Authorized";
                    }
                // Uses the same all-Status-1 test as AUTHORIZATION, but a passing check returns
                // the header's modified date run through ConvertValue, not a name.
                case VTFIELDID.AUTHORIZEDBY:
                    {
                        if (objTran.AuthData != null && objTran.AuthData.Length > 0)
                        {
                            for (iIndex = 0; iIndex < objTran.AuthData.Length; iIndex++)
                            {
                                if (objTran.AuthData[iIndex].Status != 1)
                                {
                                    return string.Empty;
                                }
                            }
                        }
                        // When there are no authorization entries, this return is reached without
                        // any check.
                        return ConvertValue(objTran.Header.ModifiedDate, objType, oCalType);
                    }
                case VTFIELDID.VERSIONS:
                    {
                        // Returns the count of version entries, with 0 for a null or empty array,
                        // so the value is always an int.
                        return objTran.Header.Versions != null && objTran.Header.Versions.Length > 0 ? objTran.Header.Versions.Length : 0;
                    }
                case VTFIELDID.VOUCHERNO:
                    {
                        return objTran.Header.DocNo;
                    }
                case VTFIELDID.DATE:
                    {
                        return ConvertValue(objTran.Header.Date, objType, oCalType);
                    }
                // User-linked fields set iMasterType to the User group so the caller can resolve
                // the returned id into a user.
                case VTFIELDID.ENTEREDBY:
                    {
                        iMasterType = (int)CommonGroup.User;
                        return objTran.Header.EnteredBy;
                    }
                case VTFIELDID.CREATEDDATE:
                    {
                        return ConvertValue(objTran.Header.CreatedDate, objType, oCalType);
                    }
                case VTFIELDID.CREATEDTIME:
                    {
                        return ConvertValue(objTran.Header.CreatedTime, objType, oCalType);
                    }
                case VTFIELDID.MODIFIEDBY:
                    {
                        iMasterType = (int)CommonGroup.User;
                        return objTran.Header.ModifiedBy;
                    }
                case VTFIELDID.MODIFIEDDATE:
                    {
                        return ConvertValue(objTran.Header.ModifiedDate, objType, oCalType);
                    }
                case VTFIELDID.MODIFIEDTIME:
                    {
                        return ConvertValue(objTran.Header.ModifiedTime, objType, oCalType);
                    }
                // Reads the tag from the requested row directly; INVENTORYTAG1 further down adds
                // the transfer row mapping.
                case VTFIELDID.INVTAG:
                    {
                        return objTran.BodyData[iRowIndex].InvTag;
                    }
                case VTFIELDID.DUEDATE:
                    {
                        return ConvertValue(objTran.BodyData[iRowIndex].DueDate, objType, oCalType);
                    }
                case VTFIELDID.UPDATEINVENTORY:
                    {
                        // Both update flags come from the header Flags object, so they are the
                        // same for every row.
                        return objTran.Header.Flags.UpdateInv;
                    }
                case VTFIELDID.UPDATEFA:
                    {
                        return objTran.Header.Flags.UpdateFA;
                    }
                // LC, payment term, production order and process return ids and set iMasterType to
                // the matching group.
                case VTFIELDID.LC:
                    {
                        iMasterType = (int)CommonGroup.LC;
                        return objTran.Header.LC;
                    }
                case VTFIELDID.PAYMENTTERM:
                    {
                        iMasterType = (int)CommonGroup.PaymentTerms;
                        return objTran.Header.PmtTerm;
                    }
                // Sets the master type from the caller's inventory tag id, not from a fixed group.
                case VTFIELDID.PRODUCTINVTAG:
                    {
                        iMasterType = iInvTagId;
                        return objTran.BodyData[iIndex].InvTag;
                    }
                case VTFIELDID.PRDTYPE:
                    {
                        // Quantity zero or above reports "Receipts" and only a negative quantity
                        // reports "Issues"; a Sales block is assumed present here, with no null
                        // check.
                        return objTran.BodyData[iRowIndex].Sales.Quantity >= 0 ? "Receipts" : "Issues";
                    }
                case VTFIELDID.PRODUCTIONORDERNO:
                    {
                        iMasterType = (int)CommonGroup.PRODORDERTYPE;
                        return objTran.Header.ProdOrderId;
                    }
                case VTFIELDID.PRODUCTIONSIZE:
                    {
                        return objTran.Header.ProductionSize;
                    }
                case VTFIELDID.PRODUCTIONPROCESS:
                    {
                        iMasterType = (int)CommonGroup.ProductionProcess;
                        return objTran.Header.ProcessId;
                    }
                // Code and book both set iMasterType to Ledger, and each pair of cases shares one
                // result.
                case VTFIELDID.CODE:
                case VTFIELDID.LEDGERCODE:
                    {
                        iMasterType = (int)CommonGroup.Ledger;
                        return objTran.BodyData[iRowIndex].Code;
                    }
                case VTFIELDID.BOOK:
                case VTFIELDID.BOOKCODE:
                    {
                        iMasterType = (int)CommonGroup.Ledger;
                        return objTran.BodyData[iRowIndex].Book;
                    }
                case VTFIELDID.CODEDUEDATE:
                    {
                        return ConvertValue(objTran.BodyData[iRowIndex].DueDate, objType, oCalType);
                    }
                // Returns the batch number only when the row has both Sales and BatchNo; otherwise
                // the break leads to the final null.
                case VTFIELDID.BATCHNO:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BatchNo != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.BatchNo.BatchNo;
                        }
                        break;
                    }
                // Both currency cases return the row's currency id and tag it as a Currency
                // master.
                case VTFIELDID.CURRENCY:
                case VTFIELDID.CODECURRENCY:
                    {
                        iMasterType = (int)CommonGroup.Currency;
                        return objTran.BodyData[iRowIndex].CurrencyId;
                    }
                case VTFIELDID.CURRENCYRATE:
                case VTFIELDID.CODECURRENCYRATE:
                    {
                        return objTran.BodyData[iRowIndex].ExchangeRate;
                    }
                // Returns the first original amount with no null or length check on
                // OriginalAmounts.
                case VTFIELDID.AMOUNT:
                    {
                        return objTran.BodyData[iRowIndex].OriginalAmounts[0];
                    }
                // The caller's incoming iMasterType decides the source. LC reads the second
                // local-currency amount, or 0 when that data is missing. Currency reads the second
                // entry of Amounts. Any other value returns the first original amount.
                case VTFIELDID.AMOUNT2:
                    {
                        switch (iMasterType)
                        {
                            case (int)CommonGroup.LC:
                                {
                                    if (objTran.BodyData[iRowIndex].LocalCurrencyData != null)
                                    {
                                        return objTran.BodyData[iRowIndex].LocalCurrencyData.Amounts[1];
                                    }
                                    return 0;
                                }
                            case (int)CommonGroup.Currency:
                                {
                                    return objTran.BodyData[iRowIndex].Amounts[1];
                                }
                            default:
                                {
                                    return objTran.BodyData[iRowIndex].OriginalAmounts[0];
                                }
                        }
                    }
                // Needs at least two amounts; with fewer the case breaks and returns null. When
                // the first amount is negative it returns the second, otherwise 0.
                case VTFIELDID.DRAMOUNT:
                case VTFIELDID.CODEDRAMOUNT:
                    {
                        if (objTran.BodyData[iRowIndex].Amounts != null && objTran.BodyData[iRowIndex].Amounts.Length > 1)
                        {
                            if (objTran.BodyData[iRowIndex].Amounts[0] < 0)
                            {
                                return objTran.BodyData[iRowIndex].Amounts[1];
                            }
                            return 0;
                        }
                        break;
                    }
                // Needs at least two amounts as well. When the second amount is negative it
                // returns the first, otherwise 0; with fewer amounts the result is null.
                case VTFIELDID.CRAMOUNT:
                    {
                        if (objTran.BodyData[iRowIndex].Amounts != null && objTran.BodyData[iRowIndex].Amounts.Length > 1)
                        {
                            if (objTran.BodyData[iRowIndex].Amounts[1] < 0)
                            {
                                return objTran.BodyData[iRowIndex].Amounts[0];
                            }
                            return 0;
                        }
                        break;
                    }
                // Both branches break, so this field always ends in the final null.
                case VTFIELDID.RESERVATIONNO:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.Reservation != null)
                        {
                            break;
                        }
                        break;
                    }
                // Returns only the quantity of the stock-to-release data, not the whole object.
                case VTFIELDID.STOCKTORELEASE:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.StockToRelease != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.StockToRelease.Quantity;
                        }
                        break;
                    }
                // Product and unit set iMasterType only when the row has Sales; without Sales they
                // return null and leave it unchanged.
                case VTFIELDID.PRODUCT:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            iMasterType = (int)CommonGroup.Product;
                            return objTran.BodyData[iRowIndex].Sales.Product;
                        }
                        break;
                    }
                case VTFIELDID.QUANTITYUNITS:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            iMasterType = (int)CommonGroup.Unit;
                            return objTran.BodyData[iRowIndex].Sales.Unit;
                        }
                        break;
                    }
                // The next cases read plain Sales values without setting a master type.
                case VTFIELDID.RFID:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.RFID;
                        }
                        break;
                    }
                case VTFIELDID.QUANTITY:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.Quantity;
                        }
                        break;
                    }
                case VTFIELDID.SECONDARYQUANTITY:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.AlternateQuantity;
                        }
                        break;
                    }
                // Starts from an empty string, so a row with no matching link gives "" rather than
                // null.
                case VTFIELDID.LINKEDVOUCHERNO:
                    {
                        sValue = string.Empty;
                        if (objTran.BodyData[iRowIndex].Links != null && objTran.BodyData[iRowIndex].Links.Length > 0)
                        {
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Links.Length; iIndex++)
                            {
                                // Only the low 16 bits of the incoming iMasterType are compared
                                // with each link's voucher type. The first matching link wins, so
                                // later links of the same type are ignored.
                                if ((iMasterType & 0xFFFF) == objTran.BodyData[iRowIndex].Links[iIndex].VoucherType)
                                {
                                    sValue = objTran.BodyData[iRowIndex].Links[iIndex].VoucherNo;
                                    break;
                                }
                            }
                        }
                        return sValue;
                    }
                // The manufacturing date is returned as its ToString text, not as a date value.
                case VTFIELDID.MFG:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BatchNo != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.BatchNo.MfgDate.ToString();
                        }
                        break;
                    }
                // Only an expiry date with a stored value above 0 is returned; a zero value breaks
                // to null.
                case VTFIELDID.EXP:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && (objTran.BodyData[iRowIndex].Sales.BatchNo != null && objTran.BodyData[iRowIndex].Sales.BatchNo.ExpDate.Value > 0))
                        {
                            string strexpDate = objTran.BodyData[iRowIndex].Sales.BatchNo.ExpDate.ToString();

                            // The display preference is read from CurrentData at call time, so the
                            // same transaction can print differently under different settings.
                            if (Convert.ToBoolean(CurrentData.Get().GetPreferenceValue(PreferenceCategories.DisplayDate, (int)DisplayDatePrefs.DisplayExpDateMonthYear)))
                            {
                                // Convert.ToDateTime parses the text with the current culture, so
                                // the text must be in a form that culture accepts.
                                DateTime dt = Convert.ToDateTime(strexpDate);
                                // Builds month, slash, year from plain integers; the month is not
                                // zero-padded.
                                strexpDate = dt.Month + "/" + dt.Year;
                            }
                            return strexpDate;
                        }
                        break;
                    }
                // RMA numbers are joined with a comma and a space; an empty array gives an empty
                // string.
                case VTFIELDID.RMANO:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.RMANos != null)
                        {
                            return string.Join(", ", objTran.BodyData[iRowIndex].Sales.RMANos);
                        }
                        break;
                    }
                // Gross and rate return the row's original-currency values, OrigGross and
                // OrigRate.
                case VTFIELDID.GROSS:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.OrigGross;
                        }
                        break;
                    }
                case VTFIELDID.RATE:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            return objTran.BodyData[iRowIndex].Sales.OrigRate;
                        }
                        break;
                    }
                // Each bill entry becomes its reference, a space, and its invoice-currency amount
                // formatted to 2 decimals by AddDecimalInColumn. Entries are joined with ", ", and
                // an empty array gives an empty string.
                case VTFIELDID.BILLGSTATUS:
                    {
                        if (objTran.BodyData[iRowIndex].BillwiseData != null)
                        {
                            List<string> str = new List<string>();
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].BillwiseData.Length; iIndex++)
                            {
                                str.Add(string.Format("{0} {1}", objTran.BodyData[iRowIndex].BillwiseData[iIndex].sReference, AttachedMethods.AddDecimalInColumn(objTran.BodyData[iRowIndex].BillwiseData[iIndex].mAAIDInvoiceCurrency, 2)));
                            }
                            return string.Join(", ", str.ToArray());
                        }
                        break;
                    }
                // Joins the bin ids with a bare comma and no spaces, and tags the result as Bin
                // master ids.
                case VTFIELDID.BIN:
                case VTFIELDID.BUILTINBINS:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            sValue = string.Empty;
                            iMasterType = (int)CommonGroup.Bin;
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length; iIndex++)
                            {
                                if (iIndex > 0)
                                {
                                    sValue += ",";
                                }
                                sValue += objTran.BodyData[iRowIndex].Sales.BinsData[iIndex].BinId;
                            }
                            return sValue;
                        }
                        break;
                    }
                // Checks Sales and BinsData on the requested row, but the bins returned come from
                // the Default row half a list further on.
                case VTFIELDID.FOCFREEBINS:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            sValue = string.Empty;
                            iMasterType = (int)CommonGroup.Bin;
                            // Only Default rows are counted and indexed, so other row types do not
                            // shift the pairing.
                            arrRowDataBody = objTran.BodyData.Where(p => p.RowType == _RowType.Default).ToArray(); ;
                            // Offsets into the second half of the Default rows and wraps to row 0
                            // when past the end. For example, with 6 Default rows, index 2 reads
                            // row 5 and index 3 reads row 0.
                            iRowIndex = (arrRowDataBody.Length / 2) + iRowIndex;
                            if (iRowIndex >= arrRowDataBody.Length)
                                iRowIndex = 0;
                            for (iIndex = 0; iIndex < arrRowDataBody[iRowIndex].Sales.BinsData.Length; iIndex++)
                            {
                                if (iIndex > 0)
                                {
                                    sValue += ",";
                                }
                                sValue += arrRowDataBody[iRowIndex].Sales.BinsData[iIndex].BinId;
                            }
                            return sValue;
                        }
                        break;
                    }
                // Joins the skid ids of the row's bins, not the bin ids, and does not set
                // iMasterType.
                case VTFIELDID.USERDEFINEDBINS:
                    {
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            sValue = string.Empty;
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length; iIndex++)
                            {
                                if (iIndex > 0)
                                {
                                    sValue += ",";
                                }
                                iRows = objTran.BodyData[iRowIndex].Sales.BinsData[iIndex].SkidId;
                                sValue += iRows.ToString();
                            }
                            return sValue;
                        }
                        break;
                    }
                // The master type is set from the inventory tag id whether or not the voucher is a
                // transfer.
                case VTFIELDID.INVENTORYTAG1:
                    {
                        iMasterType = iInvTagId;
                        if (FConvert.IsItTransfer(objTran.Header.VoucherType))
                        {
                            // Transfers appear to hold paired rows, the second half mirroring the
                            // first. With 4 Default rows and iRowIndex 1, this reads row 3. The
                            // count and the index both use the Default rows.
                            arrRowDataBody = objTran.BodyData.Where(p => p.RowType == _RowType.Default).ToArray();
                            iRows = arrRowDataBody.Length;
                            iRowIndex = (iRows / 2) + iRowIndex;
                            if (iRowIndex >= iRows)
                                iRowIndex = 0;
                            return arrRowDataBody[iRowIndex].InvTag;
                        }
                        return objTran.BodyData[iRowIndex].InvTag;
                    }
                // Masked ids keep only the TAGID bits of iFieldId, so one tag id can appear under
                // several flag combinations. Each region returns on its first match; a miss moves
                // on to the next region.
                default:
                    {
                        #region Tag ID
                        // Fields with the ARTICLE flag are looked up at header level, on the first
                        // body row's tags, before any header-extra or footer search.
                        if ((iFieldId & (int)VTFIELDFLAG.ARTICLE) > 0)
                        {
                            // A tag id equal to the inventory or FA tag id returns that tag
                            // straight from BodyData[iIndex], which is row 0 at this point, before
                            // the generic tag search.
                            if (iInvTagId == (iFieldId & (int)VTFIELDFLAG.TAGID))
                            {
                                iMasterType = iInvTagId;
                                return objTran.BodyData[iIndex].InvTag;
                            }
                            else if (iFATagId == (iFieldId & (int)VTFIELDFLAG.TAGID))
                            {
                                iMasterType = iFATagId;
                                return objTran.BodyData[iIndex].FATag;
                            }

                            // Searches the first body row's Tags for the masked id and reports
                            // that tag id as the master type.
                            if (objTran.BodyData[0].Tags != null && objTran.BodyData[0].Tags.Length > 0)
                            {
                                for (iIndex = 0; iIndex < objTran.BodyData[0].Tags.Length; iIndex++)
                                {
                                    if (objTran.BodyData[0].Tags[iIndex].ID == (iFieldId & (int)VTFIELDFLAG.TAGID))
                                    {
                                        iMasterType = objTran.BodyData[0].Tags[iIndex].ID;
                                        return objTran.BodyData[0].Tags[iIndex].Tag;
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Header ID
                        // Header extras must match the full field id, flags included. iMasterType
                        // is set to the masked id only when the caller passed -1, so a value the
                        // caller already set is kept.
                        if (objTran.HeaderExtra != null)
                        {
                            for (iIndex = 0; iIndex < objTran.HeaderExtra.Length; iIndex++)
                            {
                                if (objTran.HeaderExtra[iIndex].ID == iFieldId)
                                {
                                    iMasterType = (iMasterType == -1) ? (iFieldId & (int)VTFIELDFLAG.TAGID) : iMasterType;
                                    return objTran.HeaderExtra[iIndex].Tag;
                                }
                            }
                        }
                        // A footer entry whose FieldId equals the masked id is returned at once.
                        // The FOOTERACCOUNT checks run for each index of the same loop, after that
                        // match test.
                        if (objTran.Footer != null)
                        {
                            FooterData[] arrFD = null;
                            for (iIndex = 0; iIndex < objTran.Footer.Length; iIndex++)
                            {
                                if (objTran.Footer[iIndex].FieldId == (iFieldId & (int)VTFIELDFLAG.TAGID))
                                {
                                    return objTran.Footer[iIndex].Value;
                                }

                                // For footer account fields the masked id encodes a footer
                                // position. Subtracting 1001 gives the position for Account1 and
                                // subtracting 2001 gives it for Account2, so masked id 1003 points
                                // at footer index 2.
                                if ((iFieldId & Convert.ToInt32(VTFIELDFLAG.FOOTERACCOUNT)) == Convert.ToInt32(VTFIELDFLAG.FOOTERACCOUNT))
                                {
                                    if (((iFieldId & (int)VTFIELDFLAG.TAGID) - 1001) == iIndex)
                                    {
                                        // Takes the first footer entry sharing the positioned
                                        // entry's ColMap. It returns that entry's account only
                                        // when the account is positive, and tags it as a Ledger.
                                        arrFD = objTran.Footer.Where(p => p.ColMap == objTran.Footer[iIndex].ColMap).ToArray();
                                        if (arrFD.Length > 0 && arrFD[0].Account1 > 0)
                                        {
                                            iMasterType = (int)CommonGroup.Ledger;
                                            return arrFD[0].Account1;
                                        }
                                    }
                                    else if (((iFieldId & (int)VTFIELDFLAG.TAGID) - 2001) == iIndex)
                                    {
                                        arrFD = objTran.Footer.Where(p => p.ColMap == objTran.Footer[iIndex].ColMap).ToArray();
                                        if (arrFD.Length > 0 && arrFD[0].Account2 > 0)
                                        {
                                            iMasterType = (int)CommonGroup.Ledger;
                                            return arrFD[0].Account2;
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Row ID
                        // SECTION-flagged fields use the same inventory and FA tag checks as
                        // ARTICLE, but read the requested row instead of row 0.
                        if ((iFieldId & (int)VTFIELDFLAG.SECTION) > 0)
                        {
                            if (iInvTagId == (iFieldId & (int)VTFIELDFLAG.TAGID))
                            {
                                iMasterType = iInvTagId;
                                return objTran.BodyData[iRowIndex].InvTag;
                            }
                            else if (iFATagId == (iFieldId & (int)VTFIELDFLAG.TAGID))
                            {
                                iMasterType = iFATagId;
                                return objTran.BodyData[iRowIndex].FATag;
                            }

                            // A row tag matches on either the masked id or the full id, and the
                            // master type reported is always the masked id.
                            if (objTran.BodyData[iRowIndex].Tags != null && objTran.BodyData[iRowIndex].Tags.Length > 0)
                            {
                                for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Tags.Length; iIndex++)
                                {
                                    if (objTran.BodyData[iRowIndex].Tags[iIndex].ID == (iFieldId & (int)VTFIELDFLAG.TAGID) ||
                                        objTran.BodyData[iRowIndex].Tags[iIndex].ID == iFieldId)
                                    {
                                        iMasterType = iFieldId & (int)VTFIELDFLAG.TAGID;
                                        return objTran.BodyData[iRowIndex].Tags[iIndex].Tag;
                                    }
                                }
                            }
                        }
                        // Body extras need an exact id match and use the same
                        // keep-if-not-minus-one rule for iMasterType as header extras.
                        if (objTran.BodyData[iRowIndex].BodyExtra != null)
                        {
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].BodyExtra.Length; iIndex++)
                            {
                                if (objTran.BodyData[iRowIndex].BodyExtra[iIndex].ID == iFieldId)
                                {
                                    iMasterType = (iMasterType == -1) ? (iFieldId & (int)VTFIELDFLAG.TAGID) : iMasterType;
                                    return objTran.BodyData[iRowIndex].BodyExtra[iIndex].Tag;
                                }
                            }
                        }
                        // Screen data is the last source searched; a miss here falls through to
                        // the final null.
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.ScreenData != null)
                        {
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.ScreenData.Length; iIndex++)
                            {
                                // A negative field id is negated before comparing and returns the
                                // entry's Value. A positive id returns its Input instead, so the
                                // sign of the id chooses which of the two is read.
                                if (iFieldId < 0)
                                {
                                    if (objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == (((iFieldId * -1) & (int)VTFIELDFLAG.TAGID)) ||
                                        objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == iFieldId * -1)
                                    {
                                        return objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].Value;
                                    }
                                }
                                else
                                {
                                    if (objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == (iFieldId & (int)VTFIELDFLAG.TAGID) ||
                                        objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == iFieldId)
                                    {
                                        return objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].Input;
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    }
            }
            // Reached by any case that breaks and by a default search that finds nothing.
            return null;
        }

        /// <summary>
        /// Only the three calendar types are converted; any other data type returns the value
        /// unchanged.
        /// </summary>
        private static object ConvertValue(object oValue, MasterDataType oDataType, CalendarType oCalType)
        {
            switch (oDataType)
            {
                case MasterDataType.CalendarDate:
                    {
                        // A stored date of 0 (compared as text) becomes an empty string rather
                        // than a formatted date.
                        if (Convert.ToString(oValue) == "0")
                        {
                            oValue = string.Empty;
                        }
                        else
                        {
                            // The int date is wrapped in the project's Date type for the given
                            // calendar and returned as text.
                            oValue = new Date(Convert.ToInt32(oValue), oCalType).ToString();
                        }
                        break;
                    }
                case MasterDataType.CalendarTime:
                    {
                        // Times are stored as ints and turned into text by
                        // FConvert.IntToStringTime, with no zero check.
                        oValue = FConvert.IntToStringTime(Convert.ToInt32(oValue));
                        break;
                    }
                case MasterDataType.CalendarDateTime:
                    {
                        // Date-times are returned as an FDateTime object, not a string, so callers
                        // get a different type than for dates and times.
                        oValue = new FDateTime(Convert.ToInt64(oValue), oCalType);
                        break;
                    }
            }
            return oValue;
        }

        /// <summary>
        /// Merges in six steps. Each view field is kept when it matches a document field, with
        /// document layout laid over it, and unmatched flagged view fields are also kept. Document
        /// fields still missing are then inserted, behaviours are set, duplicates dropped,
        /// behaviours reapplied and multi-row fields moved around Quantity, Rate and Gross. If
        /// either input is null, it returns an empty array.
        /// </summary>
        public static VWVoucherFields[] RefreshViewFields(VWVoucherFields[] arrDocFields, VWVoucherFields[] arrViewFields, bool bFromLyte = false)
        {
            int iIndex = 0, iFIndex = 0;
            int iSearchFIdIndex = -1;
            int iRowIdSp = -1;
            int iRowIdRate = -1;
            int iRowIdGross = -1;
            int iRowIdSearch = -1;
            VWVoucherFields objTemp = null;
            List<VWVoucherFields> arrFields = null;
            List<int> arrCnt = null;
            try
            {
                arrFields = new List<VWVoucherFields>();
                // When either list is null, every merge step is skipped and the later steps run on
                // an empty list.
                if (arrDocFields != null && arrViewFields != null)
                {
                    // For each view field, the inner loop leaves iIndex at the matching document
                    // field or at arrDocFields.Length when none matched.
                    for (iFIndex = 0; iFIndex < arrViewFields.Length; iFIndex++)
                    {
                        for (iIndex = 0; iIndex < arrDocFields.Length; iIndex++)
                        {
                            // Equal ids count as a match. Equal names, or equal non-empty
                            // captions, also count, even when the ids differ.
                            if (arrViewFields[iFIndex].iFieldId == arrDocFields[iIndex].iFieldId)
                            {
                                // Link fields share one id, so they also need the same LinkId;
                                // otherwise the search goes on to later document fields.
                                if (arrViewFields[iFIndex].iFieldId == (int)VTFIELDID.LINKID)
                                {
                                    if (((arrViewFields[iFIndex].Tag as LinkDefinition).LinkId != (arrDocFields[iIndex].Tag as LinkDefinition).LinkId))
                                    {
                                        continue;
                                    }
                                }
                                break;
                            }
                            else if (arrViewFields[iFIndex].sFieldName == arrDocFields[iIndex].sFieldName || (!string.IsNullOrEmpty(arrViewFields[iFIndex].sCaption) && arrViewFields[iFIndex].sCaption == arrDocFields[iIndex].sCaption))
                            {
                                break;
                            }
                        }
                        // A view field with no document match is kept only when it carries the
                        // ARTICLE or SECTION flag and its data type id is not 12; all other
                        // unmatched view fields are dropped.
                        if (iIndex >= arrDocFields.Length)
                        {
                            if ((arrViewFields[iFIndex].iFieldId & Convert.ToInt32(VTFIELDFLAG.ARTICLE)) > 0 && arrViewFields[iFIndex].iDataTypeId != 12)
                            {
                                objTemp = new VWVoucherFields(arrViewFields[iFIndex]);
                                arrFields.Add(objTemp);
                            }
                            else if ((arrViewFields[iFIndex].iFieldId & Convert.ToInt32(VTFIELDFLAG.SECTION)) > 0 && arrViewFields[iFIndex].iDataTypeId != 12)
                            {
                                objTemp = new VWVoucherFields(arrViewFields[iFIndex]);
                                arrFields.Add(objTemp);
                            }
                        }
                        else
                        {
                            // The merged field starts as a copy of the view field, and document
                            // values are laid over it below.
                            objTemp = new VWVoucherFields(arrViewFields[iFIndex]);
                            // bClearDate, bMandatory, bReadOnly and bHidden are only ever switched
                            // on from the document. A view setting of true stays true even when
                            // the document has false.
                            if(arrDocFields[iIndex].bClearDate)
                            {
                                objTemp.bClearDate = arrDocFields[iIndex].bClearDate;
                            }
                            // Layout, type, ordering, master linkage and external-table settings
                            // are always taken from the document field, overwriting the view's
                            // values.
                            objTemp.bBody = arrDocFields[iIndex].bBody;
                            if (arrDocFields[iIndex].bMandatory)
                            {
                                objTemp.bMandatory = true;
                            }
                            if (arrDocFields[iIndex].bReadOnly)
                            {
                                objTemp.bReadOnly = true;
                            }
                            if (arrDocFields[iIndex].bHidden)
                            {
                                objTemp.bHidden = true;
                            }
                            objTemp.bMandatoryView = arrDocFields[iIndex].bMandatoryView;
                            objTemp.iColMap = arrDocFields[iIndex].iColMap;
                            objTemp.iColSpan = arrDocFields[iIndex].iColSpan;
                            objTemp.iDataTypeId = arrDocFields[iIndex].iDataTypeId;
                            objTemp.iFieldId = arrDocFields[iIndex].iFieldId;
                            objTemp.iFieldOrder = arrDocFields[iIndex].iFieldOrder;
                            objTemp.iMasterLink = arrDocFields[iIndex].iMasterLink;
                            objTemp.iMasterTypeId = arrDocFields[iIndex].iMasterTypeId;
                            objTemp.iPosition = arrDocFields[iIndex].iPosition;
                            objTemp.iPrevDataTypeId = arrDocFields[iIndex].iPrevDataTypeId;
                            // The view's default value is kept unless the document supplies a
                            // non-empty one.
                            if (!string.IsNullOrEmpty(arrDocFields[iIndex].sDefaultValue))
                            {
                                objTemp.sDefaultValue = arrDocFields[iIndex].sDefaultValue;
                            }
                            objTemp.sExternalTableName = arrDocFields[iIndex].sExternalTableName;
                            objTemp.sExternalValueMember = arrDocFields[iIndex].sExternalValueMember;
                            objTemp.sExternalDisplayMember = arrDocFields[iIndex].sExternalDisplayMember;
                            // With bFromLyte, inventory-tag and FA-asset fields take the
                            // document's bHidden exactly. The document can then unhide a field the
                            // view had hidden, undoing the switch-on-only rule above.
                            if (bFromLyte)
                            {
                                if ((objTemp.iFieldId & (int)VTFIELDFLAG.INVENTORYTAG) > 0 || (objTemp.iFieldId & (int)VTFIELDFLAG.FAASSETID) > 0)
                                {
                                    objTemp.bHidden = arrDocFields[iIndex].bHidden;
                                }
                            }
                            arrFields.Add(objTemp);
                        }
                    }
                    // Second step: each document field not yet in the merged list is inserted, so
                    // document-only fields are kept even when the view lacks them.
                    for (iIndex = 0; iIndex < arrDocFields.Length; iIndex++)
                    {
                        for (iFIndex = 0; iFIndex < arrFields.Count; iFIndex++)
                        {
                            if (arrFields[iFIndex].iFieldId == arrDocFields[iIndex].iFieldId ||
                                arrFields[iFIndex].sFieldName == arrDocFields[iIndex].sFieldName ||
                                arrFields[iFIndex].sCaption == arrDocFields[iIndex].sCaption)
                            {
                                // Link fields again need the same LinkId. A document field with an
                                // id below 200 matches only on an exact id, not on name or caption
                                // alone.
                                if (arrFields[iFIndex].iFieldId == (int)VTFIELDID.LINKID)
                                {
                                    if (((arrFields[iFIndex].Tag as LinkDefinition).LinkId != (arrDocFields[iIndex].Tag as LinkDefinition).LinkId))
                                    {
                                        continue;
                                    }
                                }
                                else if (arrDocFields[iIndex].iFieldId < 200 && arrFields[iFIndex].iFieldId != arrDocFields[iIndex].iFieldId)
                                {
                                    continue;
                                }
                                // Remembers where the last document field was found, so the next
                                // missing one is inserted just after it.
                                iSearchFIdIndex = iFIndex;
                                break;
                            }
                        }
                        // After the inner search, iFIndex equals arrFields.Count when nothing
                        // matched, and the document field is then inserted. It goes after the
                        // last matched position (iSearchFIdIndex + 1), which is carried over from
                        // earlier document fields and is 0 when none has matched yet.
                        if (iFIndex >= arrFields.Count)
                        {
                            objTemp = new VWVoucherFields(arrDocFields[iIndex]);
                            arrFields.Insert(iSearchFIdIndex + 1, objTemp);
                        }
                    }
                }
                // Hidden takes priority over read-only, and anything else becomes a tab stop.
                if (arrFields != null)
                {
                    for (iIndex = 0; iIndex < arrFields.Count; iIndex++)
                    {
                        if (arrFields[iIndex].bHidden)
                        {
                            arrFields[iIndex].iFieldBehaviour = (int)_FieldBehaviour.Hidden;
                        }
                        else if (arrFields[iIndex].bReadOnly)
                        {
                            arrFields[iIndex].iFieldBehaviour = (int)_FieldBehaviour.ReadOnly;
                        }
                        else
                        {
                            arrFields[iIndex].iFieldBehaviour = (int)_FieldBehaviour.TabStop;
                        }
                    }
                }
                // Of any entries with the same id and name, the first is kept and later ones are
                // removed.
                if (arrFields != null)
                {
                    for (iIndex = 0; iIndex < arrFields.Count; iIndex++)
                    {
                        for (iFIndex = iIndex + 1; iFIndex < arrFields.Count; iFIndex++)
                        {
                            if (arrFields[iIndex].iFieldId == arrFields[iFIndex].iFieldId
                                && arrFields[iIndex].sFieldName == arrFields[iFIndex].sFieldName)
                            {
                                // Stepping back after RemoveAt checks the element that moved into
                                // the removed slot.
                                arrFields.RemoveAt(iFIndex);
                                iFIndex--;
                            }
                        }
                    }

                    // Behaviours are reapplied after duplicates are removed. Read-only is set only
                    // when the behaviour is not 0, and hidden always wins.
                    for (iIndex = 0; iIndex < arrFields.Count; iIndex++)
                    {
                        if (arrFields[iIndex].bReadOnly && arrFields[iIndex].iFieldBehaviour != 0)
                        {
                            arrFields[iIndex].iFieldBehaviour = (int)_FieldBehaviour.ReadOnly;
                        }
                        if (arrFields[iIndex].bHidden)
                        {
                            arrFields[iIndex].iFieldBehaviour = (int)_FieldBehaviour.Hidden;
                        }
                    }

                }

                // Queues the id of every MULTIROW-flagged field, in list order, to be repositioned
                // one at a time.
                arrCnt = new List<int>();
                for (iFIndex = 0; iFIndex < arrFields.Count; iFIndex++)
                {
                    if ((arrFields[iFIndex].iFieldId & Convert.ToInt32(VTFIELDFLAG.MULTIROW)) > 0)
                    {
                        arrCnt.Add(arrFields[iFIndex].iFieldId);
                    }
                }
                // Each pass handles the first queued id and removes it only when the field was
                // found.
                while (arrCnt.Count > 0)
                {
                    iRowIdSp = -1;
                    iRowIdRate = -1;
                    iRowIdGross = -1;
                    iRowIdSearch = -1;
                    // Positions are rescanned on every pass because earlier moves shift indexes. A
                    // missing Quantity, Rate or Gross leaves its index at -1.
                    for (iFIndex = 0; iFIndex < arrFields.Count; iFIndex++)
                    {
                        if (arrFields[iFIndex].iFieldId == (int)VTFIELDID.QUANTITY)
                        {
                            iRowIdSp = iFIndex;
                        }
                        else if (arrFields[iFIndex].iFieldId == (int)VTFIELDID.RATE)
                        {
                            iRowIdRate = iFIndex;
                        }
                        else if (arrFields[iFIndex].iFieldId == (int)VTFIELDID.GROSS)
                        {
                            iRowIdGross = iFIndex;
                        }
                        else if (arrFields[iFIndex].iFieldId == arrCnt[0])
                        {
                            iRowIdSearch = iFIndex;
                        }
                    }
                    // A position value outside the four cases leaves the field where it is, but
                    // its id is still dequeued.
                    if (iRowIdSearch >= 0)
                    {
                        switch (arrFields[iRowIdSearch].iPosition)
                        {
                            case (int)_SectionFieldPrefs.AfterProduct:
                                {
                                    // Moving to iRowIdSp places the field just before Quantity.
                                    // When Quantity is absent iRowIdSp is -1 and the field stays
                                    // where it is.
                                    if (iRowIdSp >= 0 && iRowIdSearch > iRowIdSp)
                                    {
                                        objTemp = arrFields[iRowIdSearch];
                                        arrFields.RemoveAt(iRowIdSearch);
                                        arrFields.Insert(iRowIdSp, objTemp);
                                    }
                                    break;
                                }
                            // When Quantity comes before Rate, the field ends up just before Rate.
                            // With Quantity at 2 and Rate at 5, a field at 0 is removed, Rate
                            // moves to 4, and inserting at 4 puts the field before Rate. A field
                            // at 7 is inserted at 5, which is also just before Rate.
                            case (int)_SectionFieldPrefs.AfterQuantityUnit:
                                {
                                    if (iRowIdSp < iRowIdRate)
                                    {
                                        objTemp = arrFields[iRowIdSearch];
                                        arrFields.RemoveAt(iRowIdSearch);
                                        if (iRowIdSearch < iRowIdSp)
                                        {
                                            arrFields.Insert(iRowIdRate - 1, objTemp);
                                        }
                                        else if (iRowIdSearch > iRowIdRate)
                                        {
                                            arrFields.Insert(iRowIdRate, objTemp);
                                        }
                                        else
                                        {
                                            // A field already between Quantity and Rate goes back
                                            // into its own slot, so its position does not change.
                                            arrFields.Insert(iRowIdSearch, objTemp);
                                        }
                                    }
                                    else if (iRowIdSp >= 0 && iRowIdSearch > iRowIdSp)
                                    {
                                        objTemp = arrFields[iRowIdSearch];
                                        arrFields.RemoveAt(iRowIdSearch);
                                        arrFields.Insert(iRowIdSp, objTemp);
                                    }
                                    break;
                                }
                            // Uses the same scheme with Rate and Gross: when Rate precedes Gross
                            // the field lands just before Gross. Otherwise a field after Rate
                            // moves to just before Rate.
                            case (int)_SectionFieldPrefs.AfterRfid:
                                {
                                    if (iRowIdRate < iRowIdGross)
                                    {
                                        objTemp = arrFields[iRowIdSearch];
                                        arrFields.RemoveAt(iRowIdSearch);
                                        if (iRowIdSearch < iRowIdRate)
                                        {
                                            arrFields.Insert(iRowIdGross - 1, objTemp);
                                        }
                                        else if (iRowIdSearch > iRowIdGross)
                                        {
                                            arrFields.Insert(iRowIdGross, objTemp);
                                        }
                                        else
                                        {
                                            arrFields.Insert(iRowIdSearch, objTemp);
                                        }
                                    }
                                    else if (iRowIdRate >= 0 && iRowIdSearch > iRowIdRate)
                                    {
                                        objTemp = arrFields[iRowIdSearch];
                                        arrFields.RemoveAt(iRowIdSearch);
                                        arrFields.Insert(iRowIdRate, objTemp);
                                    }
                                    break;
                                }
                            // Only a field before Gross moves. After removal Gross shifts down
                            // one, so inserting at the old Gross index puts the field just after
                            // Gross. With the field at 1 and Gross at 4, Gross becomes 3 and the
                            // field goes to 4. When Gross is absent (-1) nothing moves.
                            case (int)_SectionFieldPrefs.AfterQuantity:
                                {
                                    if (iRowIdSearch < iRowIdGross)
                                    {
                                        objTemp = arrFields[iRowIdSearch];
                                        arrFields.RemoveAt(iRowIdSearch);
                                        arrFields.Insert(iRowIdGross, objTemp);
                                    }
                                    break;
                                }
                        }
                        arrCnt.RemoveAt(0);
                    }
                }
                // Returns a new array of the merged fields; document and view entries were copied
                // into new objects rather than shared.
                return arrFields.ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
