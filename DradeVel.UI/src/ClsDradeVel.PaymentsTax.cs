/*
 * Works out GST for an advance payment voucher and rewrites the voucher body with the results.
 * PostPaymentsTax first runs a series of gates: place-of-supply preferences, a company turnover
 * check for vouchers past a fixed cutoff date, a customer or vendor body account, and one account
 * in the body. It then settles the supply state from the account master, a shipping tag or a
 * header state field. If the voucher type is mapped for payments and its CGST, SGST, IGST and cess
 * fields resolve, it turns each row's stored tax amounts into percentages and lets the user edit
 * them in wndCalculateAdvanceTax. It then rebuilds objTrans.BodyData with one row per returned
 * line, plus an adjustment row when one applies. It returns false only for missing field setup or
 * an exception, and true otherwise.
 */
namespace DradeVel.UI
{
    #region Namespaces

    using System;
    using System.Windows;
    using System.Data;
    using System.Linq;
    using FControls;
    using DradeVel.BL;
    using Focus.Common.DataStructs;
    using DradeVel.DataStructs;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;
    using DradeVel.Help;
    using System.Reflection;
    using System.Collections.Generic;
    using System.IO.Compression;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Schema;
    using System.Web.Script.Serialization;
    using System.Data.SqlClient;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// Company DradeVel Class with all the methods used in GST Module
    /// </summary>
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Changes objTrans in place: the header place-of-supply tag and the whole BodyData array
        /// can be replaced. Each gate that turns the voucher away writes a line to the GST UI log
        /// and returns true with objTrans untouched. False comes from a missing place-of-supply or
        /// tax field id, a null field mapping, or an exception caught at the end.
        /// </summary>
        public bool PostPaymentsTax(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                // These locals outlive the row loops below. iStateCode, iProduct and dCalAmount
                // are not reset for each row, so a row that lacks the field or bill line keeps the
                // value from an earlier row.
                long iRefType = 0; int iProduct = 0;
                decimal dBillNetAmount = 0; decimal dCGST = 0; decimal dSGST = 0; decimal dIGST = 0; decimal dCess = 0;
                int iStateCode = 0; string strCompStateCode = "", strShippingPOS = ""; int iShippingPOS = -1; bool blIsCompzOne = false;
                int iCompStateCode = 0; bool blInclusive = false;
                string strState = "";
                string strtaxACtype = string.Empty;
                bool blIsCustomerVendorRow = false;
                int iLegalName = 0;
                bool blReceipt = false;
                bool blIsCustomerVendor = false;
                bool blIsAccountsValid = true;
                decimal dCalAmount = 0;
                // Gathers one ClsAdvanceTax for each billed row. It is handed to the dialog and
                // then replaced by the list the dialog returns.
                List<ClsAdvanceTax> lstCalTaxDetails = new List<ClsAdvanceTax>();
                // Company id comes from the WPF application properties and is passed to every
                // preference and field lookup below.
                int iCompID = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                // Keeps a reference to the original body array, because objTrans.BodyData is
                // replaced later. The extras of old row 0 are read from here while the new rows
                // are built.
                TransBody[] arrBodyOld = objTrans.BodyData;
                int vouchertype = objTrans.Header.VoucherType;
                // The editing flag picks between the new-voucher and edit-voucher rules for
                // several body rows.
                var blnIsEditing = objTrans.Header.Flags.Editing;
                var iBodyRowsCount = objTrans.BodyData.Count();

                // GST free-form currency preference. It becomes iCurrencyId on every rebuilt bill
                // line.
                int iPreferenceVal = CurrentData.get().GetPreferenceValue(PreferenceCategories.GST, (int)GSTPreference.GstFreeFormCurrency);


                // Row 0 supplies the account and book used for the rest of the method. An empty
                // BodyData makes this index throw, and the catch then returns false.
                int iBodyAcc = objTrans.BodyData[0].Code;
                int iBodyBook = objTrans.BodyData[0].Book;
                int iHeaderDate = objTrans.Header.Date;
                // GetPlaceofSupply fills the ref arguments: blIsCompzOne, the company state code
                // string, strState and the shipping place-of-supply string. A result of zero or
                // less means the GST preferences hold no data, so nothing is calculated.
                int iResult = objBLGen.GetPlaceofSupply(iHeaderDate, ref blIsCompzOne, ref strCompStateCode, ref strState, ref strShippingPOS, ref iShippingPOS, 0);
                if (iResult <= 0)
                {
                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + "  PostAdvanceTax : No data available in Preferences ");
                    return true;
                }

                // With the flag set and a state code other than "-1", the turnover check runs for
                // the FATag of row 0. With an FATag of zero, only a log line is written and
                // blIsCustomerVendor stays false.
                if (blIsCompzOne == true)
                {
                    if (strCompStateCode != "-1")
                    {
                        int iFATag = objTrans.BodyData[0].FATag;
                        if (iFATag != 0)
                        {
                            blIsCustomerVendor = objBLGen.AggregateTurnoverLY(iCompID, strCompStateCode, iFATag);
                        }
                        else
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " PostAdvanceTax : FATag not found in voucher level ");
                        }
                    }
                }
                else
                {
                    // Without the flag, the check runs with "-1" and tag 0 in place of a state
                    // code and tag.
                    blIsCustomerVendor = objBLGen.AggregateTurnoverLY(iCompID, "-1", 0);
                }

                // Dates are compared as the integers DateToInt returns. A voucher dated after this
                // fixed cutoff goes on only if the turnover check returned true; an earlier
                // voucher goes on either way.
                Date dtNoLocaltax = objBLDate.StringToDate("12-10-2017");
                int iNoLocaltax = objBLDate.DateToInt(dtNoLocaltax);

                if (iHeaderDate > iNoLocaltax)
                {
                    if (blIsCustomerVendor == false)
                    {
                        return true;
                    }
                }



                // IsCustomerVendor returns zero for an account that is neither customer nor
                // vendor. An account code of 0 skips the lookup and also ends the method here.
                if (iBodyAcc != 0)
                {
                    iLegalName = objBLGen.IsCustomerVendor(iBodyAcc);
                }
                if (iLegalName == 0)
                {
                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Selected Account is not customer/vendor type while calculate GST");
                    return true;
                }
                // Only General rows count. A new voucher may hold at most one; an edited voucher
                // may hold several if they all share one account code. Example on edit: codes 12,
                // 12, 15 set blBodyAccUnique at the third row and end the method. The comparison
                // needs a positive previous code, so a row that follows a code 0 row is not
                // compared.
                if (iBodyRowsCount > 1)
                {
                    if (iBodyRowsCount > 1)/*ticket #556438 Validation added for check only single body is allowed*/
                    {
                        bool blBodyAccUnique = false;
                        int iBodyAccnew = 0;
                        int iBodyAccold = 0;
                        int iBodyRowsCountForNew = 0;   //For New Voucher
                        string strBodyAcc = string.Empty;

                        for (int j1 = 0; j1 < iBodyRowsCount; j1++)
                        {
                            if (objTrans.BodyData[j1].RowType == _RowType.General)
                            {
                                iBodyRowsCountForNew++;

                                iBodyAccnew = objTrans.BodyData[j1].Code;
                                if (iBodyAccold > 0 && iBodyAccnew != iBodyAccold)//To find Another body acc
                                {
                                    blBodyAccUnique = true;
                                } 
                                iBodyAccold = iBodyAccnew;
                            }
                        }

                        if (blnIsEditing == false)//For New Voucher
                        {
                            if (iBodyRowsCountForNew > 1)
                            {

                                blIsAccountsValid = false;
                                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Body records more than one not allowed in new voucher.");
                                return true;
                            }
                        }
                        else//For Edit Voucher
                        {
                            if (blBodyAccUnique == true)
                            {
                                blIsAccountsValid = false;
                                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Accounts are different in the Body.");
                                return true;
                            }
                        }
                    }
                }


                // From here the place of supply is resolved into strTIN. strCheckPos names its
                // source so that a failed validation can say where the state came from.
                int iHeaderState = 0;
                string strTIN = "";
                int iTag = 0;
                int iStateAccount = objTrans.BodyData[0].Code;
                // Reads the preferences again into the same ref variables before the shipping mode
                // is examined.
                iResult = objBLGen.GetPlaceofSupply(iHeaderDate, ref blIsCompzOne, ref strCompStateCode, ref strState, ref strShippingPOS, ref iShippingPOS, 0);
                if (iResult <= 0)
                {
                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : No data available in Preferences ");
                    return true;
                }

                string strCheckPos = "in Account master";
                bool bResult = false;
                // GetShippingDetails picks the source of the state. 0 means the account master, 1
                // a shipping tag whose id is in strShippingPOS, and 2 the StateName field of the
                // voucher header. Any other value leaves strTIN empty.
                iShippingPOS = objBLGen.GetShippingDetails(ref bResult);

                if (iShippingPOS == 0)
                {
                    if (iStateAccount > 0)
                    {
                        // The account master state code is turned into a TIN number through
                        // GetStateTIN. An empty code is passed as 0.
                        strTIN = objBLGen.GetAccountMasterStateCode(iStateAccount);
                        strTIN = Convert.ToString(objBLGen.GetStateTIN(strTIN == "" ? 0 : Convert.ToInt32(strTIN)));
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : State is empty in selected Account account");
                    }
                }

                else if (iShippingPOS == 1)
                {
                    // In this mode strShippingPOS holds the shipping tag id. A value that is not
                    // numeric throws, and the method ends through the catch.
                    int iShipping = Convert.ToInt32(strShippingPOS);
                    iTag = objTrans.BodyData[0].InvTag;
                    // When row 0 carries an inventory tag, the shipping tag may be the inventory
                    // tag itself. In that case the inventory tag's sCode is looked up directly,
                    // and the jump to A skips the strTIN validation below.
                    if (iTag != 0)/*Ticket #544156*/
                    {
                        int invTag = objBLGen.GetInventorytag();
                        if (invTag != 0)
                        {
                            if (invTag == iShipping)
                            {
                                string strPerValue = objBLGen.GetMasterTagFieldValue(iCompID, iShipping, iTag, "sCode", ref sError);
                                // "NA" from the tag's sCode means no state is stored on the tag,
                                // so the account master state is used instead.
                                if (strPerValue == "NA")
                                {
                                    if (iStateAccount > 0)
                                    {
                                        strTIN = objBLGen.GetAccountMasterStateCode(iStateAccount);
                                        strTIN = Convert.ToString(objBLGen.GetStateTIN(strTIN == "" ? 0 : Convert.ToInt32(strTIN)));
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : State is empty in selected Account account  ");
                                    }
                                }
                                else
                                {
                                    // Otherwise the state comes from the tag master through
                                    // GetStateCodefromMultipleEntity.
                                    strTIN = GetStateCodefromMultipleEntity(iCompID, iShipping, Convert.ToInt32(iTag));
                                    strCheckPos = "in Shipping tag";
                                }
                                goto A;
                            }
                            else
                            {
                                // When the shipping tag is a different tag, iTag is taken from the
                                // Tags entry of row 0 whose ID equals it. If several entries
                                // match, the last one wins; with no match, iTag keeps the
                                // inventory tag value.
                                for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                                {
                                    if (Convert.ToInt32(objTrans.BodyData[0].Tags[i].ID) == iShipping)
                                    {
                                        iTag = Convert.ToInt32(objTrans.BodyData[0].Tags[i].Tag);
                                    }
                                }
                            }
                        }

                        else
                        {
                            // A voucher with no inventory tag defined cannot resolve a shipping
                            // tag in this branch, so the method ends.
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Shipping details tag is not defined in voucher level ");
                            return true;
                        }

                    }
                    else
                    {
                        // With no inventory tag on the row, the same Tags search runs. With no
                        // match iTag stays 0, and the check below ends the method.
                        for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                        {
                            if (Convert.ToInt32(objTrans.BodyData[0].Tags[i].ID) == iShipping)
                            {
                                iTag = Convert.ToInt32(objTrans.BodyData[0].Tags[i].Tag);
                            }
                        }
                    }



                    // Both 0 and -1 count as no tag selected.
                    if (iTag != 0 && iTag != -1)
                    {
                        // Same sCode lookup and "NA" fallback to the account master as in the
                        // inventory tag branch, this time for the tag found in Tags.
                        string strPerValue = objBLGen.GetMasterTagFieldValue(iCompID, iShipping, iTag, "sCode", ref sError);
                        if (strPerValue == "NA")
                        {
                            if (iStateAccount > 0)
                            {
                                strTIN = objBLGen.GetAccountMasterStateCode(iStateAccount);
                                strTIN = Convert.ToString(objBLGen.GetStateTIN(strTIN == "" ? 0 : Convert.ToInt32(strTIN)));
                            }
                            else
                            {
                                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : State is empty in selected Account account  ");
                            }
                        }
                        else
                        {
                            strTIN = GetStateCodefromMultipleEntity(iCompID, iShipping, Convert.ToInt32(iTag));
                            strCheckPos = "in Shipping tag";
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Shipping details tag is not defined in voucher level ");
                        return true;
                    }
                }
                else if (iShippingPOS == 2)
                {
                    // Header extras are compared by id with FieldType.Header OR-ed in. The raw id
                    // is kept only to test for 0, which means the voucher has no StateName field.
                    int stateFieldIdWithTag = objBLGen.getFieldId(iCompID, vouchertype, "StateName", (int)FormControlType.Search);
                    int stateFieldId = stateFieldIdWithTag;
                    stateFieldIdWithTag = stateFieldIdWithTag | (int)FieldType.Header;
                    if (stateFieldId == 0)
                    {
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : State fileld is not defined in voucher level ");
                        return true;
                    }
                    // Takes the tag of the last HeaderExtra entry whose ID matches. A missing or
                    // non-positive value ends the method.
                    for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                    {
                        if (objTrans.HeaderExtra[i].ID == stateFieldIdWithTag)
                        {
                            iHeaderState = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                        }
                    }
                    if (iHeaderState > 0)
                    {
                        strTIN = Convert.ToString(objBLGen.GetStateTIN(iHeaderState));
                        strCheckPos = "in Voucher level";
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : State is not select in voucher level ");
                        return true;
                    }
                }

                // ValidateGSTINTIN_Damanand_Diu returns a message string for the voucher date and
                // TIN. Any non-empty message is logged with strCheckPos and ends the method
                // without changes. An empty strTIN skips the check.
                if (!string.IsNullOrWhiteSpace(strTIN))
                {
                    string strGSTIN = objBLGen.ValidateGSTINTIN_Damanand_Diu(iHeaderDate, "", Convert.ToInt32(strTIN));
                    if (!string.IsNullOrEmpty(strGSTIN))
                    {
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : " + strGSTIN + strCheckPos);
                        return true;
                    }
                }


                // Also reached directly by the jump from the inventory tag branch. When the
                // company flag is set, the company's own state is taken from the FATag master of
                // row 0 and validated the same way.
                A:
                if (blIsCompzOne == true)
                {
                    if (strCompStateCode != "-1")
                    {
                        int iFATag = objTrans.BodyData[0].FATag;

                        if (iFATag != 0)
                        {
                            strState = GetStateCodefromMultipleEntity(iCompID, Convert.ToInt32(strCompStateCode), iFATag);

                            if (!string.IsNullOrWhiteSpace(strState))
                            {
                                string strGSTIN = objBLGen.ValidateGSTINTIN_Damanand_Diu(iHeaderDate, "", Convert.ToInt32(strState));
                                if (!string.IsNullOrEmpty(strGSTIN))
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : " + strGSTIN + "in Multi Entity Tag");
                                    return true;
                                }
                            }


                        }
                        else
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : FATag not found in voucher level ");
                        }
                    }
                }

                // strState holds either the preference value or the multi-entity state. An empty
                // value leaves iCompStateCode at 0; a value that is not numeric throws.
                if (strState.Trim() != "")
                {
                    iCompStateCode = Convert.ToInt32(strState);
                }


                List<int> lstPayVtypes = new List<int>();
                // Returns the voucher types mapped as payment vouchers in preferences. Null
                // signals a lookup error, with the text left in sError.
                lstPayVtypes = objBLPref.GetVTypesByPaymentVouchersmapping(iCompID, vouchertype, ref sError);/*Ticket #555572*/
                if (lstPayVtypes == null)
                {
                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : " + sError);
                    return true;
                }
                if (lstPayVtypes.Count() <= 0)
                {
                    FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Voucher does not mapped in preferences level.");
                    return true;
                }

                // Only the entry equal to this voucher's type does any work, and the break at the
                // end stops the search after it. If the type is not in the list, nothing changes
                // and the method returns true.
                for (int iVType = 0; iVType < lstPayVtypes.Count(); iVType++)
                {
                    if (lstPayVtypes[iVType] == vouchertype)
                    {
                        // The Place of Supply header field must exist. Unlike the earlier gates,
                        // its absence returns false.
                        int iPosfieldIdWithTag = objBLGen.getFieldId(iCompID, vouchertype, "PlaceofSupply", (int)FormControlType.Search);
                        int iPosfieldId = iPosfieldIdWithTag;
                        if (iPosfieldId == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Place of Supply field is not defined.");
                            return false;
                        }
                        iPosfieldIdWithTag = iPosfieldIdWithTag | (int)FieldType.Header;


                        // Loads the field mapping for this voucher type under the name "Advance
                        // (Reverse Charge Supplies)". A null list carries its error in sError.
                        List<GSTFieldsMapping> lstFieldMapping = new BLPreferences().GetVoucherMappingDatabyVtBt(iCompID, vouchertype, "Advance (Reverse Charge Supplies)", ref sError); // Ticket 514523
                        if (lstFieldMapping == null)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : " + sError);
                            return false;
                        }
                        string strCGSTField = string.Empty;
                        string strSGSTField = string.Empty;
                        string strIGSTField = string.Empty;
                        string strCESSField = string.Empty;

                        // Entries with the same field name, column and table are collapsed to the
                        // first one, and then only the four rate parameters remain. At least four
                        // entries must survive. Each parameter's first column is then taken, so if
                        // one of the four names is missing among them, the [0] index throws and
                        // the catch returns false.
                        lstFieldMapping = lstFieldMapping.GroupBy(x => new {x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                        lstFieldMapping = lstFieldMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();//Ticket #555572
                        if (lstFieldMapping.Count() > 3)
                        {
                            strCGSTField = lstFieldMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                            strSGSTField = lstFieldMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                            strIGSTField = lstFieldMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                            strCESSField = lstFieldMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }

                        else
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : 1.Voucher fields are not mapped correctly.");
                            return true;
                        }

                        // A mapped parameter with a blank column name is treated as not mapped.
                        if (string.IsNullOrWhiteSpace(strCGSTField) || string.IsNullOrWhiteSpace(strSGSTField) || string.IsNullOrWhiteSpace(strIGSTField) || string.IsNullOrWhiteSpace(strCESSField))
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : 2.Voucher fields are not mapped correctly.");
                            return true;
                        }
                        // Body field ids carry FieldType.Body OR-ed in, because BodyExtra IDs are
                        // compared in that form. The plain id is kept for the zero checks below.
                        int iCGSTfieldId = objBLGen.getFieldId(iCompID, vouchertype, strCGSTField, 0);
                        int iCGSTfieldIdWithBody = iCGSTfieldId;
                        iCGSTfieldIdWithBody = iCGSTfieldIdWithBody | (int)FieldType.Body;
                        int iSGSTfieldId = objBLGen.getFieldId(iCompID, vouchertype, strSGSTField, 0);
                        int iSGSTfieldIdWithBody = iSGSTfieldId;
                        iSGSTfieldIdWithBody = iSGSTfieldIdWithBody | (int)FieldType.Body;
                        int iIGSTfieldId = objBLGen.getFieldId(iCompID, vouchertype, strIGSTField, 0);
                        int iIGSTfieldIdWithBody = iIGSTfieldId;
                        iIGSTfieldIdWithBody = iIGSTfieldIdWithBody | (int)FieldType.Body;
                        int iCESSfieldId = objBLGen.getFieldId(iCompID, vouchertype, strCESSField, 0);
                        int iCESSfieldIdWithBody = iCESSfieldId;
                        iCESSfieldIdWithBody = iCESSfieldIdWithBody | (int)FieldType.Body;
                        // The Item field id gets the same Body flag. It has no zero check, unlike
                        // the four tax fields.
                        int iItemfieldIdWithBody = objBLGen.getFieldId(iCompID, vouchertype, "Item", 0);
                        iItemfieldIdWithBody = iItemfieldIdWithBody | (int)FieldType.Body;
                        if (iCGSTfieldId == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : CGST field is not defined in body.");
                            return false;
                        }
                        if (iSGSTfieldId == 0)
                        {

                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : SGST field is not defined in body.");
                            return false;
                        }
                        if (iIGSTfieldId == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : IGST field is not defined in body.");
                            return false;
                        }
                        if (iCESSfieldId == 0)
                        {
                            FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Cess field is not defined in body.");
                            return false;
                        }

                        // One entry per General row: Id is the body index, Name holds the net bill
                        // amount as text, and Tag records whether the row had a type 0 or type 1
                        // bill line.
                        List<IDNameTag> lstAmount = new List<IDNameTag>();

                        for (int i = 0; i < iBodyRowsCount; i++)
                        {
                            if (objTrans.BodyData[i].RowType == _RowType.General)
                            {

                                // Row flag and amount start fresh for each General row before its
                                // bill lines are read.
                                blIsCustomerVendorRow = false;
                                dBillNetAmount = 0;
                                // For each general row, the bill lines are totalled. Ref type 0
                                // starts the total and type 1 adds to it. Type 2 records the
                                // adjusted amount as dCalAmount. dBillNetAmount is reset for
                                // each row, so a row with no type 0 line starts from zero.
                                for (int j = 0; j < objTrans.BodyData[i].BillwiseData.Count(); j++)
                                {
                                    if (objTrans.BodyData[i].BillwiseData != null)
                                    {
                                        iRefType = objTrans.BodyData[i].BillwiseData[j].iRefType;
                                        if (iRefType == 0)
                                        {
                                            dBillNetAmount = objTrans.BodyData[i].BillwiseData[j].mBATDBaseCurrency;
                                            blIsCustomerVendorRow = true;/*Ticket #517613*/
                                        }
                                        else if (iRefType == 1)
                                        {
                                            dBillNetAmount += objTrans.BodyData[i].BillwiseData[j].mBATDBaseCurrency;
                                            blIsCustomerVendorRow = true;/*Ticket #517613*/
                                        }
                                        else if (iRefType == 2)
                                        {
                                            // A type 2 line sets the method-wide dCalAmount and
                                            // blIsCustomerVendor, not the row flag. Across rows,
                                            // the last type 2 line seen wins.
                                            dCalAmount = objTrans.BodyData[i].BillwiseData[j].mAAIDBaseCurrency;
                                            blIsCustomerVendor = true;/*Ticket #517613*/
                                        }
                                    }
                                }
                                // The amount goes into Name as text and is parsed back with
                                // Convert.ToDecimal under the same culture.
                                lstAmount.Add(new IDNameTag() { Id = i, Name = dBillNetAmount.ToString(), Tag = blIsCustomerVendorRow.ToString() });

                            }


                        }

                        // The prompt appears only if some row had a type 0 or type 1 bill line.
                        // Answering No ends the method with the voucher unchanged.
                        if (lstAmount.Where(x => Convert.ToBoolean(x.Tag) == true).Count() > 0)
                        {
                            MessageBoxResult result = FMessageBox.Show("Do you want to calculate GST?", "Almeno8GST", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.No)
                            {
                                return true;
                            }
                        }

                        List<ClsAdvanceTax> lstCalTaxDetails1 = new List<ClsAdvanceTax>();
                        List<int> productList = new List<int>();

                        // i indexes lstAmount. Its Id gives the matching body index below.
                        for (int i = 0; i < lstAmount.Count; i++)
                        {



                            dBillNetAmount = Convert.ToDecimal(lstAmount[i].Name);
                            blIsCustomerVendorRow = Convert.ToBoolean(lstAmount[i].Tag);/*If body voucher account does n't contain billwise adjustment that item should skipped Ticket #545849 */
                            if (blIsCustomerVendorRow == false)
                            {
                                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Billwise Adjustment does not allowed at row " + i.ToString());
                                continue;

                            }
                            // Rows with a zero amount are logged and skipped. This also keeps the
                            // rate formulas below from dividing by zero.
                            if (dBillNetAmount != 0)
                            {
                                dCGST = 0;
                                dSGST = 0;
                                dIGST = 0;
                                dCess = 0;
                                decimal dljTotal = 0;
                                // The header place-of-supply tag is turned into a TIN for this
                                // row. A tag of 0 or less leaves iStateCode as it was.
                                for (int k = 0; k < objTrans.HeaderExtra.Count(); k++)
                                {
                                    if (objTrans.HeaderExtra[k].ID == iPosfieldIdWithTag)
                                    {
                                        if (Convert.ToInt32(objTrans.HeaderExtra[k].Tag) > 0)
                                        {
                                            iStateCode = Convert.ToInt32(objTrans.HeaderExtra[k].Tag);
                                            iStateCode = objBLGen.GetStateTIN(iStateCode);
                                        }
                                    }
                                }
                                // lstAmount's Id points back to the body row, because skipped
                                // non-General rows make the list index differ from the body index.
                                int iBodyRow = lstAmount[i].Id;
                                // Reads the stored tax amounts and the item of the matching body
                                // row. dljTotal sums the four taxes for the inclusive formula.
                                for (int k = 0; k < objTrans.BodyData[iBodyRow].BodyExtra.Count(); k++)
                                {
                                    if (objTrans.BodyData[iBodyRow].BodyExtra[k].ID == iCGSTfieldIdWithBody)
                                    {
                                        dCGST = Convert.ToDecimal(objTrans.BodyData[iBodyRow].BodyExtra[k].Tag);
                                        dljTotal = dljTotal + dCGST;

                                    }
                                    if (objTrans.BodyData[iBodyRow].BodyExtra[k].ID == iSGSTfieldIdWithBody)
                                    {
                                        dSGST = Convert.ToDecimal(objTrans.BodyData[iBodyRow].BodyExtra[k].Tag);
                                        dljTotal = dljTotal + dSGST;
                                    }
                                    if (objTrans.BodyData[iBodyRow].BodyExtra[k].ID == iIGSTfieldIdWithBody)
                                    {
                                        dIGST = Convert.ToDecimal(objTrans.BodyData[iBodyRow].BodyExtra[k].Tag);
                                        dljTotal = dljTotal + dIGST;
                                    }
                                    if (objTrans.BodyData[iBodyRow].BodyExtra[k].ID == iCESSfieldIdWithBody)
                                    {
                                        dCess = Convert.ToDecimal(objTrans.BodyData[iBodyRow].BodyExtra[k].Tag);
                                        dljTotal = dljTotal + dCess;
                                    }
                                    if (objTrans.BodyData[iBodyRow].BodyExtra[k].ID == iItemfieldIdWithBody)
                                    {
                                        iProduct = Convert.ToInt32(objTrans.BodyData[iBodyRow].BodyExtra[k].Tag);
                                    }
                                }
                                // The inclusive formula divides by the amount net of taxes.
                                // Example: 1180 with CGST 90 and SGST 90 gives dljTotal 180, so
                                // each rate is 90 / 1000 * 100 = 9.00.
                                if (blInclusive == true)
                                {
                                    if (dCGST != 0)
                                    {
                                        dCGST = Math.Round((dCGST / (dBillNetAmount - dljTotal) * 100), 2);
                                    }
                                    if (dSGST != 0)
                                    {
                                        dSGST = Math.Round((dSGST / (dBillNetAmount - dljTotal) * 100), 2);
                                    }
                                    if (dIGST != 0)
                                    {
                                        dIGST = Math.Round((dIGST / (dBillNetAmount - dljTotal) * 100), 2);
                                    }
                                    if (dCess != 0)
                                    {
                                        dCess = Math.Round((dCess / (dBillNetAmount - dljTotal) * 100), 2);
                                    }
                                }
                                else
                                {
                                    // Each amount is taken as a percentage of the net. Example:
                                    // CGST 90 on 1000 gives 90 * 100 / 1000 = 9.00, rounded to two
                                    // places; zero amounts stay 0.
                                    if (dCGST != 0)
                                    {
                                        dCGST = Math.Round((dCGST * 100 / dBillNetAmount), 2);
                                    }
                                    if (dSGST != 0)
                                    {
                                        dSGST = Math.Round((dSGST * 100 / dBillNetAmount), 2);
                                    }
                                    if (dIGST != 0)
                                    {
                                        dIGST = Math.Round((dIGST * 100 / dBillNetAmount), 2);
                                    }
                                    if (dCess != 0)
                                    {
                                        dCess = Math.Round((dCess * 100 / dBillNetAmount), 2);
                                    }
                                }

                                // Carries the row into the dialog: the rates rather than the
                                // amounts, together with the net amount, product and three state
                                // codes. iShippingPOS parses strTIN, so an empty strTIN throws
                                // here and the catch returns false.
                                ClsAdvanceTax objAdvanceTaxData = new ClsAdvanceTax();
                                blReceipt = false;
                                objAdvanceTaxData.iDocDate = objTrans.Header.Date;
                                objAdvanceTaxData.iCompStateCode = iCompStateCode;
                                objAdvanceTaxData.iShippingPOS = Convert.ToInt32(strTIN);
                                objAdvanceTaxData.iStateCode = iStateCode;
                                objAdvanceTaxData.iInclusiveTax = 0;
                                objAdvanceTaxData.iProduct = iProduct;
                                objAdvanceTaxData.CGST = dCGST;
                                objAdvanceTaxData.SGST = dSGST;
                                objAdvanceTaxData.IGST = dIGST;
                                objAdvanceTaxData.Cess = dCess;
                                objAdvanceTaxData.dAmount = dBillNetAmount;
                                lstCalTaxDetails.Add(objAdvanceTaxData);
                            }
                            else
                            {
                                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : Amount not defined at row." + i.ToString());
                            }
                        }

                        // The dialog opens only when at least one row was collected and row 0 has
                        // an account. It is modal; its lstCalTaxDetails, possibly edited by the
                        // user, replaces the list.
                        if (lstCalTaxDetails.Count > 0 && iBodyAcc > 0)
                        {
                            wndCalculateAdvanceTax wAdvanceTax = new wndCalculateAdvanceTax(lstCalTaxDetails, vouchertype, blReceipt, blIsAccountsValid);
                            wAdvanceTax.ShowDialog();
                            lstCalTaxDetails = wAdvanceTax.lstCalTaxDetails;/*Ticket #551452*/
                            // A null or empty list from the dialog leaves the voucher body
                            // unchanged.
                            if (lstCalTaxDetails != null && lstCalTaxDetails.Count() > 0)
                            {
                                int iFAtag = objTrans.BodyData[0].FATag;
                                int iInvTag = objTrans.BodyData[0].InvTag;
                                int iCurrencyId = objTrans.BodyData[0].CurrencyId;
                                IdNamePair[] Tags = objTrans.BodyData[0].Tags;
                                List<IdNamePair> arrTags = Tags.ToList();
                                // bodydata1 and arrBodyExtraold keep the old rows, since
                                // objTrans.BodyData is replaced next. Every new row copies its
                                // book, account, tags, currency and extras from old row 0.
                                List<TransBody> bodydata1 = objTrans.BodyData.ToList();
                                List<IdNamePair> arrBodyExtraold = arrBodyOld[0].BodyExtra.ToList();
                                // One new row for each returned line, plus one when a type 2 line
                                // gave a positive dCalAmount. Example: two lines with dCalAmount
                                // 500 give three rows.
                                int iRowsCount = lstCalTaxDetails.Count();
                                if (dCalAmount > 0)
                                    iRowsCount++;/*Ticket #544156*/
                                objTrans.BodyData = new TransBody[iRowsCount];
                                int intCount = 0;
                                for (int i = 0; i < lstCalTaxDetails.Count(); i++)
                                {
                                    // Rates turn back into amounts. Example: 1000 at a CGST rate
                                    // of 9 gives Math.Round(1000 * (9 / 100), 2) = 90.00.
                                    decimal dAmount = lstCalTaxDetails[i].dAmount;
                                    dCGST = lstCalTaxDetails[i].CGST;
                                    dCGST = Math.Round(((dAmount) * (dCGST / 100)), 2);
                                    dSGST = lstCalTaxDetails[i].SGST;
                                    dSGST = Math.Round(((dAmount) * (dSGST / 100)), 2);
                                    dIGST = lstCalTaxDetails[i].IGST;
                                    dIGST = Math.Round(((dAmount) * (dIGST / 100)), 2);
                                    dCess = lstCalTaxDetails[i].Cess;
                                    dCess = Math.Round(((dAmount) * (dCess / 100)), 2);
                                    decimal dms = dAmount;/*Ticket #551452*/
                                    decimal dml = Math.Round((100 + lstCalTaxDetails[i].CGST + lstCalTaxDetails[i].SGST + lstCalTaxDetails[i].IGST + lstCalTaxDetails[i].Cess), 2);
                                    // Only the first line sets the header place of supply.
                                    // GetPOSStateiMasterId maps the line's TIN back to a state
                                    // master id.
                                    if (i == 0)
                                    {
                                        for (int k = 0; k < objTrans.HeaderExtra.Count(); k++)
                                        {
                                            if (objTrans.HeaderExtra[k].ID == iPosfieldIdWithTag)
                                            {
                                                objTrans.HeaderExtra[k].Tag = objBLGen.GetPOSStateiMasterId(lstCalTaxDetails[i].iStateCode);
                                            }
                                        }
                                    }
                                    // The loop body runs once for most lines. For the first line
                                    // with a positive dCalAmount it runs twice: the first pass
                                    // fills slot 0, rewrites it as the adjustment row and
                                    // increments intCount, and the second pass builds the line's
                                    // own row in slot 1. With two lines this gives row 0
                                    // adjustment, row 1 first line, row 2 second line.
                                    while (true)
                                    {
                                        objTrans.BodyData[intCount] = new TransBody();
                                        objTrans.BodyData[intCount].Book = iBodyBook;
                                        /*Ticket #551452*/
                                        objTrans.BodyData[intCount].FATag = bodydata1[0].FATag;
                                        objTrans.BodyData[intCount].InvTag = bodydata1[0].InvTag;
                                        objTrans.BodyData[intCount].CurrencyId = bodydata1[0].CurrencyId;
                                        objTrans.BodyData[intCount].Code = bodydata1[0].Code;
                                        objTrans.BodyData[intCount].Tags = bodydata1[0].Tags;
                                        // Extras are rebuilt from old row 0. The tax fields get
                                        // the computed amounts and the item field gets the line's
                                        // product. Any other field is copied from the old entry
                                        // whose ID equals its Body-flagged id.
                                        objTrans.BodyData[intCount].BodyExtra = new IdNamePair[arrBodyExtraold.Count()];
                                        for (int iBodyE = 0; iBodyE < arrBodyExtraold.Count(); iBodyE++)
                                        {
                                            objTrans.BodyData[intCount].BodyExtra[iBodyE] = new IdNamePair();
                                            /*Ticket #551452*/

                                            if (iCGSTfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                int iLedCGstId = objBLGen.getFieldId(iCompID, vouchertype, strCGSTField, 0);
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iCGSTfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = dCGST;
                                            }
                                            else if (iSGSTfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iSGSTfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = dSGST;
                                            }
                                            else if (iIGSTfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iIGSTfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = dIGST;
                                            }
                                            else if (iCESSfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iCESSfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = dCess;
                                            }
                                            else if (iItemfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iItemfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = lstCalTaxDetails[i].iProduct;
                                            }
                                            else
                                            {

                                                if (i == 0 && dCalAmount <= 0)
                                                {
                                                    objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = arrBodyExtraold[iBodyE].ID | (int)FieldType.Body;
                                                    objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = arrBodyExtraold.Where(x => x.ID == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body)).ToList()[0].Tag;
                                                }
                                                else
                                                {

                                                    objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = arrBodyExtraold[iBodyE].ID | (int)FieldType.Body;
                                                    objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = arrBodyExtraold.Where(x => x.ID == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body)).ToList()[0].Tag;
                                                }
                                            }
                                        }
                                        // The amount pair is stored as -dAmount and dAmount, and
                                        // OriginalAmounts mirrors Amounts.
                                        objTrans.BodyData[intCount].OrigAmount = dAmount;
                                        objTrans.BodyData[intCount].Amounts[0] = -dAmount;
                                        objTrans.BodyData[intCount].Amounts[1] = dAmount;
                                        objTrans.BodyData[intCount].OriginalAmounts[0] = -dAmount;
                                        objTrans.BodyData[intCount].OriginalAmounts[1] = dAmount;


                                        // Every pass except the first pass of the first line stops
                                        // here.
                                        if (!(i == 0 && intCount == 0))
                                            break;

                                        // Without an adjustment amount, slot 0 stays the first
                                        // line's row.
                                        if (dCalAmount <= 0)
                                            break;

                                        // Slot 0 is rebuilt as the adjustment row: the same extras
                                        // with the four tax fields set to 0, the line's product,
                                        // and dCalAmount as its amount.
                                        objTrans.BodyData[intCount].BodyExtra = new IdNamePair[arrBodyExtraold.Count()];
                                        for (int iBodyE = 0; iBodyE < arrBodyExtraold.Count(); iBodyE++)
                                        {
                                            objTrans.BodyData[intCount].BodyExtra[iBodyE] = new IdNamePair();
                                            if (iCGSTfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                int iLedCGstId = objBLGen.getFieldId(iCompID, vouchertype, strCGSTField, 0);
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iCGSTfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = 0;
                                            }
                                            else if (iSGSTfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iSGSTfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = 0;
                                            }
                                            else if (iIGSTfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iIGSTfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = 0;
                                            }
                                            else if (iCESSfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iCESSfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = 0;
                                            }
                                            else if (iItemfieldIdWithBody == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body))
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = iItemfieldIdWithBody;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = lstCalTaxDetails[i].iProduct;
                                            }
                                            else
                                            {
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].ID = arrBodyExtraold[iBodyE].ID | (int)FieldType.Body;
                                                objTrans.BodyData[intCount].BodyExtra[iBodyE].Tag = arrBodyExtraold.Where(x => x.ID == (arrBodyExtraold[iBodyE].ID | (int)FieldType.Body)).ToList()[0].Tag;
                                            }
                                        }
                                        objTrans.BodyData[intCount].OrigAmount = dCalAmount;
                                        objTrans.BodyData[intCount].Amounts[0] = -dCalAmount;
                                        objTrans.BodyData[intCount].Amounts[1] = dCalAmount;
                                        objTrans.BodyData[intCount].OriginalAmounts[0] = -dCalAmount;
                                        objTrans.BodyData[intCount].OriginalAmounts[1] = dCalAmount;

                                        // Row 0 keeps only the first type 2 bill line of old row
                                        // 0. If old row 0 has none, the index throws and the catch
                                        // returns false.
                                        objTrans.BodyData[0].BillwiseData = new BillAdjustment[1];/*Ticket #555451*/
                                        objTrans.BodyData[0].BillwiseData[0] = bodydata1[0].BillwiseData.Where(p => p.iRefType == 2).ToList()[0];/*Ticket #555451*/
                                        intCount++;
                                    }
                                    /*Ticket #551452*/
                                    objTrans.BodyData[intCount].BillwiseData = new BillAdjustment[1];
                                    // Each line's row gets one new bill line of ref type 0 for
                                    // dAmount. Most settings are copied from the first bill line
                                    // of old row 0, so that line must exist.
                                    objTrans.BodyData[intCount].BillwiseData[0] = new BillAdjustment();
                                    objTrans.BodyData[intCount].BillwiseData[0].BillBaseInfo = bodydata1[0].BillwiseData[0].BillBaseInfo;
                                    objTrans.BodyData[intCount].BillwiseData[0].CurrentRow = bodydata1[0].BillwiseData[0].CurrentRow;
                                    objTrans.BodyData[intCount].BillwiseData[0].MaintainInInviceCurrency = bodydata1[0].BillwiseData[0].MaintainInInviceCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].NegetiveAmount = bodydata1[0].BillwiseData[0].NegetiveAmount;
                                    objTrans.BodyData[intCount].BillwiseData[0].OriginalAmount = bodydata1[0].BillwiseData[0].OriginalAmount;
                                    objTrans.BodyData[intCount].BillwiseData[0].PaymentTerm = bodydata1[0].BillwiseData[0].PaymentTerm;
                                    objTrans.BodyData[intCount].BillwiseData[0].Select = bodydata1[0].BillwiseData[0].Select;
                                    objTrans.BodyData[intCount].BillwiseData[0].dActualDiscountAmount = bodydata1[0].BillwiseData[0].dActualDiscountAmount;
                                    objTrans.BodyData[intCount].BillwiseData[0].dDiscountAmount = bodydata1[0].BillwiseData[0].dDiscountAmount;
                                    objTrans.BodyData[intCount].BillwiseData[0].dDiscountPercentage = bodydata1[0].BillwiseData[0].dDiscountPercentage;
                                    objTrans.BodyData[intCount].BillwiseData[0].dDueDate = bodydata1[0].BillwiseData[0].dDueDate;
                                    objTrans.BodyData[intCount].BillwiseData[0].iAPTag = bodydata1[0].BillwiseData[0].iAPTag;
                                    objTrans.BodyData[intCount].BillwiseData[0].iARTag = bodydata1[0].BillwiseData[0].iARTag;
                                    // iAccount takes the book and iCode the body account, both
                                    // read from row 0 before the body was rebuilt.
                                    objTrans.BodyData[intCount].BillwiseData[0].iAccount = iBodyBook;
                                    objTrans.BodyData[intCount].BillwiseData[0].iBodyId = 0;
                                    objTrans.BodyData[intCount].BillwiseData[0].iCode = iBodyAcc;
                                    // The currency comes from the GST free-form currency
                                    // preference, not from the copied bill line.
                                    objTrans.BodyData[intCount].BillwiseData[0].iCurrencyId = iPreferenceVal;

                                    objTrans.BodyData[intCount].BillwiseData[0].iFlag = bodydata1[0].BillwiseData[0].iFlag;
                                    objTrans.BodyData[intCount].BillwiseData[0].iLocalCurrencyId = bodydata1[0].BillwiseData[0].iLocalCurrencyId;
                                    // Master type, ref and body id are zeroed so the line is
                                    // stored as a fresh reference.
                                    objTrans.BodyData[intCount].BillwiseData[0].iMasterTypeId = 0;
                                    objTrans.BodyData[intCount].BillwiseData[0].iPayAccountId = bodydata1[0].BillwiseData[0].iPayAccountId;
                                    objTrans.BodyData[intCount].BillwiseData[0].iProduct = lstCalTaxDetails[i].iProduct;
                                    objTrans.BodyData[intCount].BillwiseData[0].iRef = 0;
                                    objTrans.BodyData[intCount].BillwiseData[0].iRefType = 0;
                                    objTrans.BodyData[intCount].BillwiseData[0].iTag = bodydata1[0].BillwiseData[0].iTag;
                                    objTrans.BodyData[intCount].BillwiseData[0].iYearId = bodydata1[0].BillwiseData[0].iYearId;
                                    objTrans.BodyData[intCount].BillwiseData[0].mAAdIDBaseCurrency = bodydata1[0].BillwiseData[0].mAAdIDBaseCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mAAdIDInvoiceCurrency = bodydata1[0].BillwiseData[0].mAAdIDInvoiceCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mAAdIDLocalCurrency = bodydata1[0].BillwiseData[0].mAAdIDLocalCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mAAIDBaseCurrency = bodydata1[0].BillwiseData[0].mAAIDBaseCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mAAIDInvoiceCurrency = bodydata1[0].BillwiseData[0].mAAIDInvoiceCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mAAIDLocalCurrency = bodydata1[0].BillwiseData[0].mAAIDLocalCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBAIDConversionRate = bodydata1[0].BillwiseData[0].mBAIDConversionRate;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBAIDInvoiceCurrency = bodydata1[0].BillwiseData[0].mBAIDInvoiceCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBAIDLocalConversionRate = bodydata1[0].BillwiseData[0].mBAIDLocalConversionRate;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBAIDLocalCurrency = bodydata1[0].BillwiseData[0].mBAIDLocalCurrency;
                                    // Base and bill currency amounts both take the line amount;
                                    // the other currency amounts and rates are copied unchanged.
                                    objTrans.BodyData[intCount].BillwiseData[0].mBATDBaseCurrency = dAmount;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBATDBillCurrency = dAmount;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBATDConversionRate = bodydata1[0].BillwiseData[0].mBATDConversionRate;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBATDLocalConversionRate = bodydata1[0].BillwiseData[0].mBATDLocalConversionRate;
                                    objTrans.BodyData[intCount].BillwiseData[0].mBATDLocalCurrency = bodydata1[0].BillwiseData[0].mBATDLocalCurrency;
                                    objTrans.BodyData[intCount].BillwiseData[0].mExchangeDifference = bodydata1[0].BillwiseData[0].mExchangeDifference;
                                    objTrans.BodyData[intCount].BillwiseData[0].sNarration = bodydata1[0].BillwiseData[0].sNarration;
                                    objTrans.BodyData[intCount].BillwiseData[0].sReference = ""; /*Ticket #545356 If BillNo/Order no was entered manually and make transaction, then Billno. is saving twice in Storage.*/

                                    // intCount moves past this line's row, so the next line fills
                                    // the following slot.
                                    intCount++;
                                }
                            }

                        }
                        // Stops the voucher type search once the matching entry has been handled.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user, logged, and turned into false. By then
                // objTrans may already be partly rebuilt.
                FMessageBox.Show(ex.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] PostPaymentsTax : " + ex.Message);
                return false;
            }
            // Also reached when the voucher type is not among the mapped payment types.
            return true;
        }
    }

}
