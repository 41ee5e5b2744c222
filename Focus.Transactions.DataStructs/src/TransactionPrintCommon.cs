/*
 * Builds the field lists and per-field value arrays that a print template uses for a transaction:
 * user and authoriser details, voucher product lines, bill-wise references, LC details, payment
 * terms, and ageing or page fields. Each Get...Fields method returns a new array of id/name pairs.
 * The matching Get...Values method takes one field id and its source data and returns an object
 * array with one entry per printed line, or a single placeholder when there is nothing to print.
 * GetUserSpecificTemplate and GetMiscTemplate walk a field list in array order and call the value
 * method for each id, so that order becomes the template order. The only state shared between
 * calls is the data type that GetMiscTemplate passes through GetMiscSpecificValues by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Focus.Common.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.Transactions.DataStructs
{
    public partial class TransactionPrintCommon
    {
        /// <summary>
        /// Returns a new array on every call. The ids are grouped (current user, authoriser, next
        /// authoriser, then created and modified signatures) rather than sorted.
        /// GetUserSpecificValues picks the user for an id by where it falls against USER_FIELD
        /// range bounds, so a new id must sit inside the range of the group that fills it.
        /// GetUserSpecificTemplate emits its fields in the order of this array.
        /// </summary>
        public IdNamePair[] GetUserSpecificFields(bool bNextUSer)
        {
            IdNamePair[] arrFields =
                {
                    new IdNamePair(0, "User name")
                    ,new IdNamePair(1, "Mobile number")
                    ,new IdNamePair(2, "Phone number")
                    ,new IdNamePair(3, "E-Mail Id")
                    ,new IdNamePair(4, "Signature")
                    ,new IdNamePair(5, "Employee")

                    ,new IdNamePair(20, "Authorise User name")
                    ,new IdNamePair(21, "Authorise User Mobile number")
                    ,new IdNamePair(22, "Authorise User Phone number")
                    ,new IdNamePair(23, "Authorise User E-Mail Id")
                    ,new IdNamePair(24, "Authorise User Signature")
                    ,new IdNamePair(25, "Authorise by")
                    ,new IdNamePair(26, "Authorize remarks")

                    ,new IdNamePair(10, "Next Authorise User name")
                    ,new IdNamePair(11, "Next User Mobile number")
                    ,new IdNamePair(12, "Next User Phone number")
                    ,new IdNamePair(13, "Next User E-Mail Id")
                    ,new IdNamePair(14, "Next User Signature")
                    ,new IdNamePair(30, "Created by signature")
                    ,new IdNamePair(31, "Modified by signature")
                };

            return arrFields;
        }

        /// <summary>
        /// Only the five basic contact fields of one user, using the same ids 0 to 4 as the first
        /// entries of GetUserSpecificFields; no authoriser, next-user or role signature ids appear
        /// here.
        /// </summary>
        public IdNamePair[] GetUserDetailFields()
        {
            IdNamePair[] arrFields =
                {
                    new IdNamePair(0, "User name")
                    ,new IdNamePair(1, "Mobile number")
                    ,new IdNamePair(2, "Phone number")
                    ,new IdNamePair(3, "E-Mail Id")
                    ,new IdNamePair(4, "Signature")
                };

            return arrFields;
        }

        /// <summary>
        /// Product-line fields. GetVoucherSpecificValues answers ids through VOUCHER_FIELD cases
        /// for main product, modifiers and alias; an id it has no case for gets an empty array when
        /// the transaction has a body.
        /// </summary>
        public IdNamePair[] GetVoucherSpecificFields()
        {
            IdNamePair[] arrFields =
                {
                    new IdNamePair(0, "Main product")
                    ,new IdNamePair(1, "Modifiers")
                    ,new IdNamePair(2, "Alias")    
                    ,new IdNamePair(3, "Product Category")    
                };

            return arrFields;
        }

        /// <summary>
        /// Bill-wise reference fields, each paired with a MasterDataType. The ids are not in
        /// numeric order, and the array order is the display order. Whether GetReferenceValues
        /// prints a list of per-bill texts or one summed amount per row depends on BILLWISE_FIELD
        /// order, not on the type given here.
        /// </summary>
        public IdNamePair[] GetReferenceFields()
        {
            IdNamePair[] arrFields =
                {
                    new IdNamePair(0, "Actual amount", MasterDataType.STRING)
                    ,new IdNamePair(1, "Adjusted amount", MasterDataType.STRING)
                    ,new IdNamePair(14, "Reference amount", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(15, "Bill amount", MasterDataType.STRING)
                    ,new IdNamePair(12, "Discount amount", MasterDataType.STRING)
                    ,new IdNamePair(2, "Balance amount", MasterDataType.STRING)
                    ,new IdNamePair(3, "Due date", MasterDataType.DATE)
                    ,new IdNamePair(4, "Reference", MasterDataType.STRING)
                    ,new IdNamePair(6, "Doc number", MasterDataType.STRING)
                    ,new IdNamePair(11, "Bill number", MasterDataType.STRING) 
                    ,new IdNamePair(7, "Date", MasterDataType.STRING)
                    ,new IdNamePair(5, "Account", MasterDataType.STRING)
                    ,new IdNamePair(8, "Total actual amt", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(9, "Total adjusted amt", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(13, "Total discount amt", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(10, "Narration", MasterDataType.STRING)
                };

            return arrFields;
        }

        /// <summary>
        /// LC fields with ids 0 to 25 in order. GetLCValues maps INVOICE_FIELD members to
        /// LCDetailsForReport properties and returns one value per LC entry for the requested id.
        /// </summary>
        public IdNamePair[] GetLCFields()
        {
            IdNamePair[] arrFields =
                {
                    new IdNamePair(0, "Voucher No", MasterDataType.STRING)
                    ,new IdNamePair(1, "Date", MasterDataType.DATE)
                    ,new IdNamePair(2, "LC Number", MasterDataType.STRING)
                    ,new IdNamePair(3, "LC Description", MasterDataType.STRING)
                    ,new IdNamePair(4, "Transaction Type", MasterDataType.STRING)
                    ,new IdNamePair(5, "Date Of Issue", MasterDataType.DATE)
                    ,new IdNamePair(6, "Expiry Date", MasterDataType.DATE)
                    ,new IdNamePair(7, "LC Type", MasterDataType.STRING)
                    ,new IdNamePair(8, "LC Value", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(9, "Exchange Rate", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(10, "Credit Limit Type", MasterDataType.STRING)
                    ,new IdNamePair(11, "Revolving Type", MasterDataType.STRING)
                    ,new IdNamePair(12, "Payment Type", MasterDataType.STRING)
                    ,new IdNamePair(13, "Status", MasterDataType.STRING)
                    ,new IdNamePair(14, "Type", MasterDataType.STRING)
                    ,new IdNamePair(15, "Margin Account", MasterDataType.ACCOUNT)
                    ,new IdNamePair(16, "Margin Amount", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(17, "Receiving Bank", MasterDataType.ACCOUNT)
                    ,new IdNamePair(18, "No Of Days", MasterDataType.INT32)
                    ,new IdNamePair(19, "Released Date", MasterDataType.DATE)
                    ,new IdNamePair(20, "BL No", MasterDataType.STRING)
                    ,new IdNamePair(21, "TR Account", MasterDataType.ACCOUNT)
                    ,new IdNamePair(22, "Acceptance Account", MasterDataType.ACCOUNT)
                    ,new IdNamePair(23, "TR Reference No", MasterDataType.STRING)
                    ,new IdNamePair(24, "TR Amount", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(25, "TR NO Of Days", MasterDataType.INT32)
                };

            return arrFields;
        }

        /// <summary>
        /// Payment-term fields; the ids start at 1 and skip 5. GetPaymentTermsValues reads the
        /// matching PaymentTermForReport property for each term in its list.
        /// </summary>
        public IdNamePair[] GetPaymentTermFields()
        {
            IdNamePair[] arrFields =
                {
                    new IdNamePair(1, "Payment code", MasterDataType.STRING)
                    ,new IdNamePair(2, "Payment description", MasterDataType.STRING)
                    ,new IdNamePair(3, "Discount account", MasterDataType.STRING)
                    ,new IdNamePair(4, "Discount account code", MasterDataType.STRING)
                    ,new IdNamePair(6, "Due date", MasterDataType.STRING)
                    ,new IdNamePair(7, "Discount date", MasterDataType.STRING)
                    ,new IdNamePair(8, "Discount %", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(9, "Discount date 1", MasterDataType.STRING)
                    ,new IdNamePair(10, "Discount % 1", MasterDataType.FREIGHTVALUE)
                    ,new IdNamePair(11, "Discount date 2", MasterDataType.STRING)
                    ,new IdNamePair(12, "Discount % 2", MasterDataType.FREIGHTVALUE)
                };

            return arrFields;
        }

        /// <summary>
        /// Builds the page, ageing and slab fields. arrSlabs is read in pairs: the even entry names
        /// a slab field, and the odd entry is kept only to name the closing open-ended field. At
        /// most seven slabs are taken, starting at INVOICE_FIELD.AGEING_SLAB1, and a trailing
        /// unpaired entry is ignored. When arrSlabs is null or empty, the seven slab fields get
        /// default names and literal ids 30 to 36.
        /// </summary>
        public IdNamePair[] GetMiscFields(string[] arrSlabs)
        {
            List<IdNamePair> lstFields = new List<IdNamePair>();

            // Holds the odd entry of the last pair taken and names the closing "> ..." field. It
            // stays null when arrSlabs has exactly one entry, because the loop needs two entries
            // to run once. string.Format prints that null as empty, giving "> ".
            string sSlab = null;
            // These nine fields come first, whatever arrSlabs holds.
            lstFields.Add(new IdNamePair(11, "Login name", string.Empty));
            lstFields.Add(new IdNamePair(14, "Page number", 1));
            lstFields.Add(new IdNamePair(16, "Print date", 0));
            lstFields.Add(new IdNamePair(17, "Print time", 0));
            lstFields.Add(new IdNamePair(19, "Total page", 1));
            lstFields.Add(new IdNamePair(20, "Sr no", 1));
            lstFields.Add(new IdNamePair(24, "Page type", "Original"));
            lstFields.Add(new IdNamePair(29, "Ageing month-wise", 0));
            lstFields.Add(new IdNamePair(28, "Ageing balance", 0));
            
            // Any non-empty array replaces the seven default slabs. An array with one entry
            // therefore adds no slab field at all, only the closing "> " field.
            if (arrSlabs != null && arrSlabs.Length > 0)
            {
                int iIndex = 0;
                // The field number advances by one per pair, so pair k (counting from 0) uses
                // AGEING_SLAB1 plus k.
                int iFieldNo = (int)INVOICE_FIELD.AGEING_SLAB1;

                // Both limits are needed. iIndex + 1 < Length keeps arrSlabs[iIndex + 1] in
                // bounds, and the field-number bound stops at AGEING_SLAB7. Example: {"0-30",
                // "30", "31-60", "60"} runs twice, adds fields named "0-30" and "31-60", and
                // leaves sSlab as "60".
                for(iIndex = 0; iIndex + 1 <arrSlabs.Length && iFieldNo <= (int)INVOICE_FIELD.AGEING_SLAB7; iIndex += 2, iFieldNo++)
                {
                    // Every case adds the same kind of field. A field number that matches none of
                    // the seven slab members adds nothing but still uses up its pair.
                    switch ((INVOICE_FIELD)iFieldNo)
                    {
                        case INVOICE_FIELD.AGEING_SLAB1:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }

                        case INVOICE_FIELD.AGEING_SLAB2:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }

                        case INVOICE_FIELD.AGEING_SLAB3:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }

                        case INVOICE_FIELD.AGEING_SLAB4:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }

                        case INVOICE_FIELD.AGEING_SLAB5:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }

                        case INVOICE_FIELD.AGEING_SLAB6:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }

                        case INVOICE_FIELD.AGEING_SLAB7:
                            {
                                lstFields.Add(new IdNamePair(iFieldNo, arrSlabs[iIndex], 0));
                                break;
                            }
                    }

                    // Overwritten on each pass, so after the loop it holds the odd entry of the
                    // last pair.
                    sSlab = arrSlabs[iIndex + 1];
                }
            }
            else
            {
                // Default slab names when no labels are given; these ids are literal numbers, not
                // INVOICE_FIELD members.
                lstFields.Add(new IdNamePair(30, "Ageing slab1", 0));
                lstFields.Add(new IdNamePair(31, "Ageing slab2", 0));
                lstFields.Add(new IdNamePair(32, "Ageing slab3", 0));
                lstFields.Add(new IdNamePair(33, "Ageing slab4", 0));
                lstFields.Add(new IdNamePair(34, "Ageing slab5", 0));
                lstFields.Add(new IdNamePair(35, "Ageing slab6", 0));
                lstFields.Add(new IdNamePair(36, "Ageing slab7", 0));
                // Makes the closing field read "> Ageing slab7" in the default case.
                sSlab = "Ageing slab7";
            }

            // Both branches end with this field, named "> " followed by sSlab; for example, "> 60"
            // in the loop example above.
            lstFields.Add(new IdNamePair(40, string.Format("> {0}", sSlab), 0));

            return lstFields.ToArray();
        }

        /// <summary>
        /// Builds one TemplateFields entry per user-specific field, in list order, with values
        /// taken from arrUserDetails for iUserId. No transaction is passed on, so every value comes
        /// from the user list alone.
        /// </summary>
        public TemplateFields[] GetUserSpecificTemplate(UserContactDetails[] arrUserDetails, int iUserId)
        {
            TemplateFields oTemplateField = null;
            List<TemplateFields> lstTemplateFields = null;

            // GetUserSpecificValues reads arrUserDetails.Length without a null check, so null is
            // replaced by an empty array. Every field then finds no user and gets the single "0"
            // placeholder.
            if (arrUserDetails == null)
            {
                arrUserDetails = new UserContactDetails[0];
            }

            lstTemplateFields = new List<TemplateFields>();

            // Fields are emitted in the array order of the list, not sorted by id.
            foreach (IdNamePair oField in GetUserSpecificFields(true))
            {
                oTemplateField = new TemplateFields();

                oTemplateField.FieldId = oField.ID;
                oTemplateField.Name = oField.Name;
                // Employee is typed as an account with master type 800. The signature test ignores
                // case, so "Created by signature", with a lower-case s, is also typed BLOB. Any
                // other field keeps the DataType that TemplateFields starts with.
                if (oField.Name.Contains("Employee"))
                {
                    oTemplateField.DataType = MasterDataType.ACCOUNT;
                    oTemplateField.MasterType = 800;
                }
                else if(oField.Name.IndexOf("Signature", StringComparison.OrdinalIgnoreCase) >= 0)

                { oTemplateField.DataType = MasterDataType.BLOB; }

                // Each call scans the whole user array again for this field's group.
                oTemplateField.Values = GetUserSpecificValues(oField.ID, arrUserDetails, iUserId, null);

                lstTemplateFields.Add(oTemplateField);
            }

            return lstTemplateFields.ToArray();
        }

        /// <summary>
        /// Builds one TemplateFields entry per field from GetMiscFields(arrSlabs), with values
        /// taken from the first ageing record. Slab names come from arrSlabs and amounts from the
        /// ageing record; they are matched only by field id.
        /// </summary>
        public TemplateFields[] GetMiscTemplate(AccountAgeingDetails[] arrAccountAgeingDetails, string[] arrSlabs)
        {
            TemplateFields oTemplateField = null;
            // Declared once outside the loop and passed by ref, so a field whose case does not set
            // it keeps the type left by the previous field. It starts as STRING. Once any field
            // sets FREIGHTVALUE, every later field keeps it, because nothing sets it back.
            MasterDataType oType = MasterDataType.STRING;
            List<TemplateFields> lstTemplateFields = null;

            // Null is replaced by a one-element array whose single element is null, so
            // GetMiscSpecificValues does not take its empty-array branch.
            if (arrAccountAgeingDetails == null)
            {
                arrAccountAgeingDetails = new AccountAgeingDetails[1];
            }

            lstTemplateFields = new List<TemplateFields>();

            foreach (IdNamePair oField in GetMiscFields(arrSlabs))
            {
                oTemplateField = new TemplateFields();

                oTemplateField.FieldId = oField.ID;
                oTemplateField.Name = oField.Name;
                // oType is read only after this call because the call may change it.
                oTemplateField.Values = GetMiscSpecificValues(oField.ID, arrAccountAgeingDetails, ref oType);
                oTemplateField.DataType = oType;

                lstTemplateFields.Add(oTemplateField);
            }

            return lstTemplateFields.ToArray();
        }

        /// <summary>
        /// Stores the whole transaction as the only value of a formula field, with id 111 and type
        /// FREIGHTVALUE. The object itself is stored, not a computed number.
        /// </summary>
        public TemplateFields AddFormulaField(Transaction objTran)
        {
            TemplateFields oFormulaTemplate = new TemplateFields();

            oFormulaTemplate.FieldId = 111;
            oFormulaTemplate.Name = "Formula";
            oFormulaTemplate.DataType = MasterDataType.FREIGHTVALUE;

            oFormulaTemplate.Values = new object[1];
            oFormulaTemplate.Values[0] = objTran;

            return oFormulaTemplate;
        }

        /// <summary>
        /// Returns the values for one user field; the id's range picks the user. Below
        /// USER_FIELD.NEXT_USER_NAME it is the current user matching iUserId. Up to AUTH_USER_NAME
        /// it is the next authoriser, up to CREATED_SIGNATURE it is every authoriser, and from
        /// there on it is the creator or modifier. arrUserDetails must not be null. An id that
        /// finds no user, no matching case or only a short signature yields the single string "0".
        /// </summary>
        public object[] GetUserSpecificValues(int iFieldId, UserContactDetails[] arrUserDetails, int iUserId, Transaction objTran)
        {
            int iIndex = 0;
            int iIndexAuthUser = -1;

            string sRemarks = string.Empty;

            UserContactDetails oUserContactDetails = null;

            bool bAuthorized = false;

            List<Object> lstValues = null;

            lstValues = new List<Object>();
            if (objTran != null && objTran.Header != null && objTran.BodyData != null && objTran.BodyData.Length > 0)
                bAuthorized = (objTran.BodyData[0].AuthStatus == _AuthStatus.Authorized);

            // The branch tests rely on the USER_FIELD order NEXT_USER_NAME, AUTH_USER_NAME,
            // CREATED_SIGNATURE; an id is handled only by the branch whose range contains it.
            if (iFieldId < (int)USER_FIELD.NEXT_USER_NAME)
            {
                #region Current LogIn user

                // Takes the first entry that has both the requested UserId and the IsCurrentUser
                // flag. An entry with the matching id but without the flag is skipped.
                for (iIndex = 0; iIndex < arrUserDetails.Length; iIndex++)
                {
                    if (arrUserDetails[iIndex].UserId == iUserId && arrUserDetails[iIndex].IsCurrentUser == true)
                    {
                        oUserContactDetails = arrUserDetails[iIndex];
                        break;
                    }
                }

                // If no current user matches, every field in this group falls through to the "0"
                // placeholder.
                if (oUserContactDetails != null)
                {
                    switch (iFieldId)
                    {
                        #region

                        case (int)USER_FIELD.LOGIN_NAME:
                            {
                                lstValues.Add(oUserContactDetails.UserName);
                                break;
                            }

                        case (int)USER_FIELD.MOBILE_NO:
                            {
                                lstValues.Add(oUserContactDetails.MobileNumber);
                                break;
                            }

                        case (int)USER_FIELD.PHONE_NO:
                            {
                                lstValues.Add(oUserContactDetails.PhoneNumber);
                                break;
                            }

                        case (int)USER_FIELD.EMAIL_ID:
                            {
                                lstValues.Add(oUserContactDetails.EmailId);
                                break;
                            }

                        case (int)USER_FIELD.SIGNATURE:
                            {
                                // A signature of length 10 or less counts as absent, so the field
                                // ends up as "0".
                                if (oUserContactDetails.Signature == null || oUserContactDetails.Signature.Length <= 10)
                                    break;

                                lstValues.Add(oUserContactDetails.Signature);
                                break;
                            }

                        case (int)USER_FIELD.EMPLOYEE_ID:
                            {
                                lstValues.Add(oUserContactDetails.EmployeeId);
                                break;
                            }
                        #endregion
                    }
                }
                #endregion
            }
            else if (iFieldId >= (int)USER_FIELD.NEXT_USER_NAME && iFieldId < (int)USER_FIELD.AUTH_USER_NAME)
            {
                #region Next Authorise user

                // Only the first entry flagged IsNextAuthUser is used, even if several are
                // flagged.
                for (iIndex = 0; iIndex < arrUserDetails.Length; iIndex++)
                {
                    if (arrUserDetails[iIndex].IsNextAuthUser == true)
                    {
                        iIndexAuthUser = iIndex;
                        break;
                    }
                }

                if (iIndexAuthUser > -1 && iIndexAuthUser < arrUserDetails.Length)
                {
                    switch (iFieldId)
                    {
                        #region

                        case (int)USER_FIELD.NEXT_USER_NAME:
                            {
                                lstValues.Add(arrUserDetails[iIndexAuthUser].UserName);
                                break;
                            }

                        case (int)USER_FIELD.NEXT_MOBILE_NO:
                            {
                                lstValues.Add(arrUserDetails[iIndexAuthUser].MobileNumber);
                                break;
                            }

                        case (int)USER_FIELD.NEXT_PHONE_NO:
                            {
                                lstValues.Add(arrUserDetails[iIndexAuthUser].PhoneNumber);
                                break;
                            }

                        case (int)USER_FIELD.NEXT_EMAIL_ID:
                            {
                                lstValues.Add(arrUserDetails[iIndexAuthUser].EmailId);
                                break;
                            }

                        case (int)USER_FIELD.NEXT_SIGNATURE:
                            {
                                if (arrUserDetails[iIndexAuthUser].Signature == null || arrUserDetails[iIndexAuthUser].Signature.Length <= 10)
                                    break;

                                lstValues.Add(arrUserDetails[iIndexAuthUser].Signature);
                                break;
                            }
                        #endregion
                    }
                }
                #endregion
            }
            else if (iFieldId >= (int)USER_FIELD.AUTH_USER_NAME && iFieldId < (int)USER_FIELD.CREATED_SIGNATURE)
            {
                #region Authorise user

                // Unlike the other groups, this loop visits every entry flagged IsAuthUser, so a
                // field yields one value per authoriser, in array order.
                for (iIndex = 0; iIndex < arrUserDetails.Length; iIndex++)
                {
                    if (arrUserDetails[iIndex].IsAuthUser == true)
                    {
                        iIndexAuthUser = iIndex;

                        if (iIndexAuthUser <= -1 || iIndexAuthUser >= arrUserDetails.Length)
                            continue;

                        switch (iFieldId)
                        {
                            #region
                            case (int)USER_FIELD.AUTH_USER_NAME:
                                {
                                    lstValues.Add(arrUserDetails[iIndexAuthUser].UserName);
                                    // After each authoriser's name is added, the list is joined
                                    // with commas and replaced by that one string, so the names
                                    // collect into a single value. Example: authorisers A then B
                                    // give ["A"] after the first pass, then ["A", "B"], which is
                                    // joined to ["A,B"].
                                    if (lstValues.Count > 0)
                                    {
                                        sRemarks = string.Join(",", lstValues.Select(p => Convert.ToString(p)).ToArray<string>());
                                        lstValues.Clear();
                                        lstValues.Add(sRemarks);
                                    }
                                    break;
                                }

                            case (int)USER_FIELD.AUTH_MOBILE_NO:
                                {
                                    lstValues.Add(arrUserDetails[iIndexAuthUser].MobileNumber);
                                    break;
                                }

                            case (int)USER_FIELD.AUTH_PHONE_NO:
                                {
                                    lstValues.Add(arrUserDetails[iIndexAuthUser].PhoneNumber);
                                    break;
                                }

                            case (int)USER_FIELD.AUTH_EMAIL_ID:
                                {
                                    lstValues.Add(arrUserDetails[iIndexAuthUser].EmailId);
                                    break;
                                }

                            case (int)USER_FIELD.AUTH_SIGNATURE:
                                {
                                    // This continue moves on to the next authoriser, so a short or
                                    // missing signature adds nothing while later authorisers are
                                    // still read.
                                    if (arrUserDetails[iIndexAuthUser].Signature == null || arrUserDetails[iIndexAuthUser].Signature.Length <= 10)
                                        continue;

                                    lstValues.Add(arrUserDetails[iIndexAuthUser].Signature);
                                    break;
                                }

                            // Unlike AUTH_USER_NAME, these names are not joined, so two
                            // authorisers give two separate values.
                            case (int)USER_FIELD.AUTH_BY:
                                {
                                    lstValues.Add(arrUserDetails[iIndexAuthUser].UserName);
                                    break;
                                }

                            case (int)USER_FIELD.AUTH_REMARKS:
                                {
                                    lstValues.Add(arrUserDetails[iIndexAuthUser].Remarks);
                                    break;
                                }

                            #endregion
                        }
                    }
                }
                #endregion
            }
            else if (iFieldId >= (int)USER_FIELD.CREATED_SIGNATURE)
            {
                // Stops at the first entry that has the flag for the requested id, whether or not
                // its signature is long enough, so a later flagged entry is never read. Ids at or
                // above CREATED_SIGNATURE other than the created and modified ones add nothing.
                for (iIndex = 0; iIndex < arrUserDetails.Length; iIndex++)
                {
                    if (iFieldId == (int)USER_FIELD.CREATED_SIGNATURE && arrUserDetails[iIndex].IsCreatedByUser == true)
                    {
                        if (arrUserDetails[iIndex].Signature == null || arrUserDetails[iIndex].Signature.Length <= 10)
                            break;

                        lstValues.Add(arrUserDetails[iIndex].Signature);
                        break;
                    }
                    else if (iFieldId == (int)USER_FIELD.MODIFIED_SIGNATURE && arrUserDetails[iIndex].IsModifiedByUser == true)
                    {
                        if (arrUserDetails[iIndex].Signature == null || arrUserDetails[iIndex].Signature.Length <= 10)
                            break;

                        lstValues.Add(arrUserDetails[iIndex].Signature);
                        break;
                    }
                }
            }

            // Ensures at least one value, so the caller sees "0" when nothing was found.
            if (lstValues.Count == 0)
                lstValues.Add("0");

            return lstValues.ToArray();
        }

        /// <summary>
        /// Returns one value per body row that has bill-wise data. List fields (ids up to
        /// BILLWISE_FIELD.DATE, plus NARRATION and BILLNO) give that row's per-bill texts, joined
        /// by a space and a CR LF. Every other id gives the row's summed mValue as text. Zero
        /// amounts are left out unless bPrintValueAsZero is true. oCalType is used only to format
        /// due dates.
        /// </summary>
        public object[] GetReferenceValues(int iFieldId, Transaction objTran, CalendarType oCalType, bool bPrintValueAsZero)
        {
            string sDetails = null;
            decimal mValue = 0;
            int iIndex = 0, iIndex1 = 0;

            List<string> lstValues = new List<string>();
            List<string> lstDetails = null;

            lstDetails = new List<string>();

            // With no transaction, or no body row, the result is the single string "0".
            if (objTran != null && objTran.BodyData != null && objTran.BodyData.Length > 0)
            {
                for (int iRow = 0; iRow < objTran.BodyData.Length; iRow++)
                {
                    // lstDetails and mValue are reset for each row, so a row's output covers only
                    // its own bills.
                    lstDetails.Clear();
                    mValue = 0;
                    // A row without bill-wise data adds no entry, so the result can hold fewer
                    // values than there are body rows.
                    if(objTran.BodyData[iRow].BillwiseData != null)
                    {
                        for (int iCol = 0; iCol < objTran.BodyData[iRow].BillwiseData.Length; iCol++)
                        {
                            // Inside this switch, continue skips the current bill and moves to the
                            // next one; break ends the case after its text or sum is recorded.
                            switch (iFieldId)
                            {
                                case (int)BILLWISE_FIELD.ACTUAL_AMT:
                                {
                                    if (objTran.BodyData[iRow].BillwiseData[iCol].BillBaseInfo != null)
                                        mValue = objTran.BodyData[iRow].BillwiseData[iCol].BillBaseInfo.OrginalTransactionAmount;
                                    else
                                        mValue = 0;

                                    // When bPrintValueAsZero is false, a zero amount, including
                                    // one from a missing BillBaseInfo, skips the bill instead of
                                    // adding text.
                                    if (bPrintValueAsZero == false && mValue == 0)
                                        continue;

                                    // The decimal is cast to double and passed to
                                    // RDCommon.InsertComma with 2 and false; the adjusted and
                                    // balance amounts go through the same call.
                                    lstDetails.Add(RDCommon.InsertComma((double)mValue, 2, false).ToString());
                                    break;
                                }

                                case (int)BILLWISE_FIELD.ADJ_AMT:
                                {
                                    mValue = objTran.BodyData[iRow].BillwiseData[iCol].mAAIDInvoiceCurrency;

                                    if (bPrintValueAsZero == false && mValue == 0)
                                        continue;

                                    lstDetails.Add(RDCommon.InsertComma((double)mValue, 2, false).ToString());
                                    break;
                                }

                                case (int)BILLWISE_FIELD.BALANCE_AMT:
                                {
                                    // BalanceTransactionAmount minus mAAIDInvoiceCurrency; for
                                    // example, 1000 and 400 give 600. Without BillBaseInfo the
                                    // value is 0.
                                    if (objTran.BodyData[iRow].BillwiseData[iCol].BillBaseInfo != null)
                                        mValue = objTran.BodyData[iRow].BillwiseData[iCol].BillBaseInfo.BalanceTransactionAmount -
                                                  objTran.BodyData[iRow].BillwiseData[iCol].mAAIDInvoiceCurrency;
                                    else
                                        mValue = 0;

                                    if (bPrintValueAsZero == false && mValue == 0)
                                        continue;

                                    lstDetails.Add(RDCommon.InsertComma((double)mValue, 2, false).ToString());
                                    break;
                                }

                                case (int)BILLWISE_FIELD.DUE_DATE:
                                {
                                    // Formats the due date through Date with the caller's calendar
                                    // type; this case adds text for every bill, with no zero
                                    // check.
                                    lstDetails.Add(new Date(objTran.BodyData[iRow].BillwiseData[iCol].dDueDate, oCalType).ToString());
                                    break;
                                }

                                // Reference types 0 and 1 print fixed labels; any other type
                                // prints sReference as stored.
                                case (int)BILLWISE_FIELD.REFERENCE:
                                {
                                    if (objTran.BodyData[iRow].BillwiseData[iCol].iRefType == 0)
                                    {
                                        lstDetails.Add("New Reference");
                                    }
                                    else if (objTran.BodyData[iRow].BillwiseData[iCol].iRefType == 1)
                                    {
                                        lstDetails.Add("On Account");
                                    }
                                    else
                                        lstDetails.Add(objTran.BodyData[iRow].BillwiseData[iCol].sReference);

                                    break;
                                }

                                case (int)BILLWISE_FIELD.DOC_NO:
                                {
                                    if(objTran.BodyData[iRow].BillwiseData[iCol].sReference == null)
                                        continue;

                                    // sReference is split at the first " : ": DOC_NO takes the
                                    // part before it and DATE the part after. For example, "S-7 :
                                    // X9" gives "S-7" and "X9". For DOC_NO, a missing separator or
                                    // one at the very start skips the bill.
                                    iIndex = objTran.BodyData[iRow].BillwiseData[iCol].sReference.IndexOf(" : ");
                                    if(iIndex <= 0)
                                        continue;

                                    lstDetails.Add(objTran.BodyData[iRow].BillwiseData[iCol].sReference.Substring(0, iIndex));

                                    break;
                                }

                                case (int)BILLWISE_FIELD.DATE:
                                {
                                    if(objTran.BodyData[iRow].BillwiseData[iCol].sReference == null)
                                        continue;

                                    // The + 3 steps past the three-character separator; the bill
                                    // is skipped when nothing follows it.
                                    iIndex = objTran.BodyData[iRow].BillwiseData[iCol].sReference.IndexOf(" : ") + 3;
                                    iIndex1 =  objTran.BodyData[iRow].BillwiseData[iCol].sReference.Length;
                                    if(iIndex <= 0 || iIndex1 <= iIndex)
                                        continue;

                                    lstDetails.Add(objTran.BodyData[iRow].BillwiseData[iCol].sReference.Substring(iIndex, iIndex1 - iIndex));
                                    break;
                                }

                                case (int)BILLWISE_FIELD.ACCOUNT:
                                {
                                    // Adds the bill's iCode converted to text.
                                    lstDetails.Add(Convert.ToString( objTran.BodyData[iRow].BillwiseData[iCol].iCode));
                                    break;
                                }
                                case (int)BILLWISE_FIELD.NARRATION:
                                    {
                                        if (string.IsNullOrEmpty(objTran.BodyData[iRow].BillwiseData[iCol].sNarration))
                                            continue;
                                        lstDetails.Add(objTran.BodyData[iRow].BillwiseData[iCol].sNarration);
                                        break;
                                    }
                                case (int)BILLWISE_FIELD.BILLNO:
                                    {
                                        if (string.IsNullOrEmpty(objTran.BodyData[iRow].BillwiseData[iCol].sBillNo))
                                            continue;
                                        lstDetails.Add(objTran.BodyData[iRow].BillwiseData[iCol].sBillNo);
                                        break;
                                    }
                                // The two summing cases add to mValue across all of the row's
                                // bills instead of adding text. BILL_BASE_AMT skips bills without
                                // BillBaseInfo, but sums mBAIDInvoiceCurrency from the bill
                                // itself.
                                case (int)BILLWISE_FIELD.BILL_BASE_AMT:
                                {
                                    if(objTran.BodyData[iRow].BillwiseData[iCol].BillBaseInfo == null)
                                        continue;

                                    mValue = mValue + objTran.BodyData[iRow].BillwiseData[iCol].mBAIDInvoiceCurrency;
                                    break;
                                }
                                // The case labelled 9 sums mAAIDInvoiceCurrency over the row's
                                // bills.
                                case 9:
                                {
                                    mValue = mValue + objTran.BodyData[iRow].BillwiseData[iCol].mAAIDInvoiceCurrency;
                                    break;
                                }
                            }
                        }

                        // A field's output form depends on BILLWISE_FIELD order: any id at or
                        // below DATE is a list field, so a new summed field needs an id above
                        // DATE.
                        if (iFieldId <= (int)BILLWISE_FIELD.DATE || iFieldId == (int)BILLWISE_FIELD.NARRATION || iFieldId == (int)BILLWISE_FIELD.BILLNO)
                            sDetails = string.Join(" \r\n", lstDetails.ToArray<string>());
                        else if ((bPrintValueAsZero == false && mValue != 0) || bPrintValueAsZero == true)
                            sDetails = mValue.ToString();

                        lstValues.Add(sDetails);
                    }
                }
            }
            else
                lstValues.Add("0");

            return lstValues.ToArray();
        }

        /// <summary>
        /// Returns one value per LC entry for the given INVOICE_FIELD id, in list order. Values are
        /// added as stored, so their types vary by field. If the list has entries, an id with no
        /// case gives an empty array; a null or empty list gives the single string "0".
        /// </summary>
        public object[] GetLCValues(List<LCDetailsForReport> lstLCDetails, int iFieldId)
        {
            List<object> lstValues = new List<object>();

            if (lstLCDetails != null && lstLCDetails.Count > 0)
            {
                // Each entry adds at most one value, so for a handled id, entry i's value sits at
                // position i.
                for (int iIndex = 0; iIndex <lstLCDetails.Count ; iIndex++)
                {
                    switch (iFieldId)
                    {
                        case (int)INVOICE_FIELD.VOUCHER_NO:
                            lstValues.Add(lstLCDetails[iIndex].VoucherNo);
                            break;
                        case (int)INVOICE_FIELD.DATE:
                            lstValues.Add(lstLCDetails[iIndex].Date);
                            break;
                        case (int)INVOICE_FIELD.LCNUMBER:
                            lstValues.Add(lstLCDetails[iIndex].LCNumber);
                            break;
                        case (int)INVOICE_FIELD.LCDESCRIPTION:
                            lstValues.Add(lstLCDetails[iIndex].LCDescription);
                            break;
                        case (int)INVOICE_FIELD.TRANSACTIONTYPE:
                            lstValues.Add(lstLCDetails[iIndex].TransactionType);
                            break;
                        case (int)INVOICE_FIELD.DATEOFISSUE:
                            lstValues.Add(lstLCDetails[iIndex].DateOfIssue);
                            break;
                        case (int)INVOICE_FIELD.EXPIRYDATE:
                            lstValues.Add(lstLCDetails[iIndex].ExpiryDate);
                            break;
                        case (int)INVOICE_FIELD.LCTYPE:
                            lstValues.Add(lstLCDetails[iIndex].LCType);
                            break;
                        case (int)INVOICE_FIELD.LCVALUE:
                            lstValues.Add(lstLCDetails[iIndex].LCValue);
                            break;
                        case (int)INVOICE_FIELD.EXCHANGERATE:
                            lstValues.Add(lstLCDetails[iIndex].ExchangeRate);
                            break;
                        case (int)INVOICE_FIELD.CREDITLIMITTYPE:
                            lstValues.Add(lstLCDetails[iIndex].CreditLimitType);
                            break;
                        case (int)INVOICE_FIELD.REVOLVINGTYPE:
                            lstValues.Add(lstLCDetails[iIndex].RevolvingType);
                            break;
                        case (int)INVOICE_FIELD.PAYMENTTYPE:
                            lstValues.Add(lstLCDetails[iIndex].PaymentType);
                            break;
                        case (int)INVOICE_FIELD.STATUS:
                            lstValues.Add(lstLCDetails[iIndex].Status);
                            break;
                        case (int)INVOICE_FIELD.TYPE:
                            lstValues.Add(lstLCDetails[iIndex].Type);
                            break;
                        case (int)INVOICE_FIELD.MARGINACCOUNT:
                            lstValues.Add(lstLCDetails[iIndex].MarginAccount);
                            break;
                        case (int)INVOICE_FIELD.MARGINAMOUNT:
                            lstValues.Add(lstLCDetails[iIndex].MarginAmount);
                            break;
                        case (int)INVOICE_FIELD.RECEIVINGBANK:
                            lstValues.Add(lstLCDetails[iIndex].ReceivingBank);
                            break;
                        case (int)INVOICE_FIELD.NOOFDAYS:
                            lstValues.Add(lstLCDetails[iIndex].NoOfDays);
                            break;
                        case (int)INVOICE_FIELD.RELEASEDDATE:
                            lstValues.Add(lstLCDetails[iIndex].ReleasedDate);
                            break;
                        case (int)INVOICE_FIELD.BLNO:
                            lstValues.Add(lstLCDetails[iIndex].BLNo);
                            break;
                        case (int)INVOICE_FIELD.TRACCOUNT:
                            lstValues.Add(lstLCDetails[iIndex].TRAccount);
                            break;  
                        case (int)INVOICE_FIELD.ACCEPTANCEACCOUNT:
                            lstValues.Add(lstLCDetails[iIndex].AcceptanceAccountId);
                            break;
                        case (int)INVOICE_FIELD.TRREFERENCENO:
                            lstValues.Add(lstLCDetails[iIndex].TRReferenceNo);
                            break;
                        case (int)INVOICE_FIELD.TRAMOUNT:
                            lstValues.Add(lstLCDetails[iIndex].TRAmount);
                            break;
                        case (int)INVOICE_FIELD.TRNOOFDAYS:
                            lstValues.Add(lstLCDetails[iIndex].TRNOOfDays);
                            break;
                    }
                }
            }
            else
            {
                lstValues.Add("0");
            }
            return lstValues.ToArray();
        }

        /// <summary>
        /// Works like GetLCValues, but over payment terms, with one value per term. The differences
        /// are an empty string instead of "0" as the placeholder for a null or empty list, and an
        /// extra case for PMTTERM_DISCACC_ALIAS.
        /// </summary>
        public object[] GetPaymentTermsValues(List<PaymentTermForReport> lstPmtTerms, int iFieldId)
        {
            List<object> lstValues = new List<object>();

            if (lstPmtTerms != null && lstPmtTerms.Count > 0)
            {
                for (int iIndex = 0; iIndex < lstPmtTerms.Count; iIndex++)
                {
                    switch (iFieldId)
                    {
                        case (int)INVOICE_FIELD.PMTTERM_CODE:
                            lstValues.Add(lstPmtTerms[iIndex].Code);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DESCRIPTION:
                            lstValues.Add(lstPmtTerms[iIndex].Description);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCACCOUNT:
                            lstValues.Add(lstPmtTerms[iIndex].Account);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCACC_CODE:
                            lstValues.Add(lstPmtTerms[iIndex].AccountCode);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCACC_ALIAS:
                            lstValues.Add(lstPmtTerms[iIndex].AccountAlias);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DUEDATE:
                            lstValues.Add(lstPmtTerms[iIndex].DueDate);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCDATE:
                            lstValues.Add(lstPmtTerms[iIndex].DiscountDate);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCPERCENTAGE:
                            lstValues.Add(lstPmtTerms[iIndex].DiscountPercentage);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCDATE1:
                            lstValues.Add(lstPmtTerms[iIndex].DiscountDate1);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCPERCENTAGE1:
                            lstValues.Add(lstPmtTerms[iIndex].DiscountPercentage1);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCDATE2:
                            lstValues.Add(lstPmtTerms[iIndex].DiscountDate2);
                            break;
                        case (int)INVOICE_FIELD.PMTTERM_DISCPERCENTAGE2:
                            lstValues.Add(lstPmtTerms[iIndex].DiscountPercentage2);
                            break;
                    }
                }
            }
            else
            {
                lstValues.Add("");
            }
            return lstValues.ToArray();
        }

        /// <summary>
        /// Returns one value per body row that has Sales data and passes IsPrintModiferProduct for
        /// oOption. MAINPRODUCT and ALIAS print the product for ordinary lines and an empty string
        /// for modifier lines, and MODIFIERS does the reverse. These three fields therefore yield
        /// the same number of values for the same transaction. A null transaction or body gives
        /// "0"; an id with no case gives nothing.
        /// </summary>
        public object[] GetVoucherSpecificValues(int iFieldId, Transaction objTran, ModifierPrintOption oOption)
        {
            List<object> lstValues = new List<object>();

            if (objTran != null && objTran.BodyData != null)
            {
                for (int iRow = 0; iRow < objTran.BodyData.Length; iRow++)
                {
                    // Rows without Sales are skipped outright, with no placeholder.
                    if (objTran.BodyData[iRow].Sales != null 
                        && IsPrintModiferProduct(objTran.BodyData[iRow].Sales.POSData, objTran.BodyData[iRow].Sales.Rate, oOption))
                    {
                        switch (iFieldId)
                        {
                            case (int)VOUCHER_FIELD.MAINPRODUCT:
                                {
                                    // A line counts as ordinary when it has no POSData or has
                                    // ModifierId 0. For example, ModifierId 5 prints empty here
                                    // and prints the product under MODIFIERS.
                                    if (objTran.BodyData[iRow].Sales.POSData == null
                                        || (objTran.BodyData[iRow].Sales.POSData != null && objTran.BodyData[iRow].Sales.POSData.ModifierId == 0))
                                    {
                                        lstValues.Add(Convert.ToString(objTran.BodyData[iRow].Sales.Product));
                                    }
                                    else
                                        lstValues.Add(string.Empty);

                                    break;
                                }
                            case (int)VOUCHER_FIELD.MODIFIERS:
                                {
                                    if (objTran.BodyData[iRow].Sales.POSData != null && objTran.BodyData[iRow].Sales.POSData.ModifierId > 0)
                                    {
                                        lstValues.Add(Convert.ToString(objTran.BodyData[iRow].Sales.Product));
                                    }
                                    else
                                        lstValues.Add(string.Empty);

                                    break;
                                }
                            // Prints the same Sales.Product text as MAINPRODUCT, under the same
                            // condition.
                            case (int)VOUCHER_FIELD.ALIAS:
                                {
                                    if (objTran.BodyData[iRow].Sales.POSData == null
                                        || (objTran.BodyData[iRow].Sales.POSData != null && objTran.BodyData[iRow].Sales.POSData.ModifierId == 0))
                                    {
                                        lstValues.Add(Convert.ToString(objTran.BodyData[iRow].Sales.Product));
                                    }
                                    else
                                        lstValues.Add(string.Empty);

                                    break;
                                }
                        }
                    }
                }
            }
            else
                lstValues.Add("0");

           return lstValues.ToArray();
        }

        /// <summary>
        /// Returns one ageing value, read only from the first ageing record, and sets oType to
        /// FREIGHTVALUE for the amount fields. The month-wise slab, and any id with no case, leave
        /// oType unchanged. Ids with no case, such as the page fields, return an empty array.
        /// </summary>
        public object[] GetMiscSpecificValues(int iFieldId, AccountAgeingDetails[] arrAccountAgeingDetails, ref MasterDataType oType)
        {
            List<object> lstValues = null;

            lstValues = new List<object>();
            // A null or empty array returns the integer 0 before the switch, so oType is not
            // touched.
            if (arrAccountAgeingDetails == null || arrAccountAgeingDetails.Length <= 0)
            {
                lstValues.Add(0);
                return lstValues.ToArray();
            }

            switch ((INVOICE_FIELD)iFieldId)
            {
                case INVOICE_FIELD.AGEING_SLAB1:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab1);
                    break;
                }
                case INVOICE_FIELD.AGEING_SLAB2:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab2);
                    break;
                }
                case INVOICE_FIELD.AGEING_SLAB3:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab3);
                    break;
                }
                case INVOICE_FIELD.AGEING_SLAB4:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab4);
                    break;
                }
                case INVOICE_FIELD.AGEING_SLAB5:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab5);
                    break;
                }
                case INVOICE_FIELD.AGEING_SLAB6:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab6);
                    break;
                }
                case INVOICE_FIELD.AGEING_SLAB7:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Slab7);
                    break;
                }
                case INVOICE_FIELD.AGEING_GRT_THAN_LST_SLAB:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].GreterThanLastSlab);
                    break;
                }

                // Adds the month-wise slab value without changing oType.
                case INVOICE_FIELD.AGEING_MONTH_WISE_SLAB:
                {
                    lstValues.Add(arrAccountAgeingDetails[0].MonthlySlab);
                    break;
                }

                case INVOICE_FIELD.AGEING_BALANCE:
                {
                    oType = MasterDataType.FREIGHTVALUE;
                    lstValues.Add(arrAccountAgeingDetails[0].Balance);
                    break;
                }
            }

            return lstValues.ToArray();
        }

        /// <summary>
        /// Decides whether a product line is printed. Lines without POS data, or with ModifierId 0
        /// or less, always print. A modifier line prints under PRINT_MODIFIER, and under
        /// PRINT_MODIFIERS_WITH_RATES only when dRate is above zero; any other option leaves it
        /// printed. Example: a modifier with rate 0 is dropped under PRINT_MODIFIERS_WITH_RATES but
        /// kept under PRINT_MODIFIER.
        /// </summary>
        public bool IsPrintModiferProduct(TransPOS oPosData, decimal dRate, ModifierPrintOption oOption)
        {
            bool bPrintProduct = true;

            if (oPosData != null && oPosData.ModifierId > 0)
            {
                switch (oOption)
                {
                    case ModifierPrintOption.PRINT_MODIFIER:
                        bPrintProduct = true;
                        break;

                    case ModifierPrintOption.PRINT_MODIFIERS_WITH_RATES:
                        bPrintProduct = (dRate > 0);
                        break;
                }
            }

            return bPrintProduct;
        }
    }
}
