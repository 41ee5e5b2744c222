/*
 * Writes audit rows for an authorization flow. It reloads the stored flow, flattens the header,
 * each detail and each detail's children into comma-separated value lists, and hands every list to
 * its own SaveAuthorization*_Audit call. The header row is built only on a full update. Detail
 * rows are always built, and for each detail come its filter-condition rows (full update only),
 * then its user-selection rows, each followed by its limit-condition rows (full update only).
 * Every list goes through the same pass, which turns empty segments into null. The detail call
 * fills iAuthorizationDetailId by ref, and the child calls reuse it, so a detail's row must be
 * saved before its children.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using System.ServiceModel;

namespace Focus.Masters.BL
{
    #region "CLASS Authorization"
    /// <summary>
    /// Provides generic facilities for managing authorization master
    /// </summary>
    /// <remarks>Responsible for validations and database integration</remarks>
    public partial class Authorization
    {
		/// <summary>
        /// This method saves Audit of Authorization 
        /// </summary>
        /// <param name="iCompanyId">Focus Company Id</param>
        /// <param name="objAuthorization">AuthorizationMasterTrans object</param>
        /// <param name="objSavedAuthorization">AuthorizationMasterTrans object</param>
        /// <param name="bFullUpdate">Boolean // Is Full Update</param>
        /// <param name="bOnSave">Boolean // Is On Save</param>
        /// <param name="iErrorNo">Integer // Error No</param>
        /// <param name="strErrorMsg">String // Error Message</param>
		private void SaveAudit(int iCompanyId, AuthorizationMasterTrans objAuthorization, AuthorizationMasterTrans objSavedAuthorization, bool bFullUpdate, bool bOnSave, ref int iErrorNo, ref string strErrorMsg)
        {
            // Any exception in this method sets iErrorNo to -1 and puts the full exception text in
            // strErrorMsg. The detail, filter and user-selection audit calls report only through
            // strErrorMsg and never touch iErrorNo.
            try
            {
                // Starts at 0 and is handed by ref to SaveAuthorizationDetails_Audit for each
                // detail. Whatever it holds after that call is what the filter, user-selection and
                // limit-condition calls for the same detail receive. It is never reset inside the
                // loop.
                int iAuthorizationDetailId = 0;
                int iYearId = 0;
				// Computed once, this value is passed to the detail and filter-condition audit
				// calls only.
				iYearId = FConvert.GetYearId(iCompanyId);

                // Read from the caller's object before that object is replaced below. It stays the
                // flow id passed to every SaveAuthorizationDetails_Audit call. The header call
                // instead reads AuthorizationId from the reloaded flow.
                Int32 iAuthorizationId = objAuthorization.AuthorizationId;
                // Reloads the stored flow, which then replaces the incoming object. The audit
                // therefore records what is actually in the database, not what the caller passed
                // in.
                AuthorizationMasterTrans objAuthorizationFlow = GetAuthorizationFlow(objAuthorization.AuthorizationId, iCompanyId, (AuthorizationTypes)objAuthorization.AuthorizationType, ref iErrorNo, ref strErrorMsg, false);
                // On save, both sides point to the same reloaded object, so every comparison below
                // is equal. The "| bOnSave" term then forces every value into the audit row, which
                // gives a full snapshot. On edit, only the current side is replaced, and the
                // caller's objSavedAuthorization remains the "before" image.
                if (bOnSave)
                {
                    objSavedAuthorization = objAuthorizationFlow;
                    objAuthorization = objAuthorizationFlow;
                }
                else
                {
                    // On edit, the caller's current object is dropped: only its AuthorizationId
                    // and AuthorizationType were used, to fetch the flow. From here on,
                    // objAuthorization always means the stored flow.
                    objAuthorization = objAuthorizationFlow;
                }

                #region Authorization

                // Header fields are audited only on a full update. Each field contributes its new
                // value when it differs from the saved value, or on save; otherwise it contributes
                // null. The column order here must match what SaveAuthorization_Audit expects.
                if (bFullUpdate)
                {
                    // Stays false unless some compared field is appended. The leading id never
                    // sets it, so an edit with no header change writes no header row.
                    bool bInsert = false;
                    // The id always leads the row and is never nulled, so the row can be matched
                    // to its flow.
                    string strInsert = string.Format("{0}", objAuthorization.AuthorizationId);
                    // Single "|" is the non-short-circuit boolean OR. Both sides are always
                    // evaluated, and the result is true if either is true.
                    if (objAuthorization.AuthorizationName != objSavedAuthorization.AuthorizationName | bOnSave)
                    {
                        // Every branch that appends a value also sets bInsert. A new field added
                        // without this line would be recorded but could not, on its own, cause the
                        // row to be written.
                        bInsert = true;
                        // In C#, != on strings compares the text by value. The name is wrapped in
                        // quotes with its inner quotes doubled, so a name A'B is written as
                        // 'A''B'.
                        strInsert += string.Format(",'{0}'", objAuthorization.AuthorizationName.Replace("'", "''"));
                    }
                    else
                    {
                        // The unchanged marker has a leading space. After the split below, its
                        // segment is " null", not empty, so the empty-to-null pass leaves it
                        // alone, and the text handed on keeps the space.
                        strInsert += ", null";
                    }
                    // AuthorizationType is also passed on its own to SaveAuthorization_Audit.
                    // Inside the row, it is just one more compared slot.
                    if (objAuthorization.AuthorizationType != objSavedAuthorization.AuthorizationType | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationType);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.DocumentId != objSavedAuthorization.DocumentId | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.DocumentId);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.Active != objSavedAuthorization.Active | bOnSave)
                    {
                        bInsert = true;
                        // string.Format on a bool writes True or False, so this flag and the other
                        // boolean header fields are mapped to 1 and 0 before formatting.
                        strInsert += string.Format(",{0}", objAuthorization.Active ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.KeepUnpostedInitialStatus != objSavedAuthorization.KeepUnpostedInitialStatus | bOnSave)
                    {
                        bInsert = true;
                        // This and the other KeepUnposted values are written through plain {0}, so
                        // their ToString form goes into the row unchanged.
                        strInsert += string.Format(",{0}", objAuthorization.KeepUnpostedInitialStatus);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.KeepUnpostedInitialSuspendCreditLimit != objSavedAuthorization.KeepUnpostedInitialSuspendCreditLimit | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.KeepUnpostedInitialSuspendCreditLimit ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.KeepUnpostedFinalStatus != objSavedAuthorization.KeepUnpostedFinalStatus | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.KeepUnpostedFinalStatus);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.KeepUnpostedInitialRejection != objSavedAuthorization.KeepUnpostedInitialRejection | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.KeepUnpostedInitialRejection);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.CreatedBy != objSavedAuthorization.CreatedBy | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.CreatedBy);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.ModifiedBy != objSavedAuthorization.ModifiedBy | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.ModifiedBy);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    // ModifiedDate comes before CreatedDate in the row. The callee receives the
                    // values by position only, so this order matters.
                    if (objAuthorization.ModifiedDate != objSavedAuthorization.ModifiedDate | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.ModifiedDate);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.CreatedDate != objSavedAuthorization.CreatedDate | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.CreatedDate);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.LocationId != objSavedAuthorization.LocationId | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.LocationId);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.EditedFrom != objSavedAuthorization.EditedFrom | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.EditedFrom ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.MarkDeleted != objSavedAuthorization.MarkDeleted | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.MarkDeleted ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.ActionOnInitialRejectionSuspendedVendorData != objSavedAuthorization.ActionOnInitialRejectionSuspendedVendorData | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.ActionOnInitialRejectionSuspendedVendorData ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    if (objAuthorization.ActionOnInitialRejectionSuspendedMrpData != objSavedAuthorization.ActionOnInitialRejectionSuspendedMrpData | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.ActionOnInitialRejectionSuspendedMrpData ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }
                    // This is the last of the 18 compared header fields. A field added after it
                    // lengthens the row by one slot.
                    if (objAuthorization.Alwaysauthorizationstartsfromfirstlevel != objSavedAuthorization.Alwaysauthorizationstartsfromfirstlevel | bOnSave)
                    {
                        bInsert = true;
                        strInsert += string.Format(",{0}", objAuthorization.Alwaysauthorizationstartsfromfirstlevel ? 1 : 0);
                    }
                    else
                    {
                        strInsert += ", null";
                    }


                    // A header row is written only when at least one field was included. On save
                    // this is always the case; on edit it happens only if something changed.
                    if (bInsert)
                    {
                        // Empty segments between commas become the word null, so "5,,3" becomes
                        // "5,null,3". The same pass is repeated for each row type below.
                        string[] sReplace = strInsert.Split(',');

                        // Each segment is tested for exact emptiness only. A segment of spaces, or
                        // quoted empty text such as '', is not empty and is kept as it is.
                        for (int L = 0; L < sReplace.Length; L++)
                        {

                            if (sReplace[L] == "")
                            {
                                sReplace[L] = "null";
                            }
                        }
                        strInsert = string.Join(",", sReplace);
                        // The row passed here holds the id followed by 18 field slots, each a
                        // value or null, in the order built above. On save, no slot is null,
                        // because bOnSave forces every branch.
                        SaveAuthorization_Audit(iCompanyId, objAuthorization.AuthorizationId, objAuthorization.AuthorizationType, strInsert, ref iErrorNo, ref strErrorMsg);
                    }
                }
                #endregion
                 #region AuthorizationDetails
                
                // Details are audited on both full and partial updates, but the compared columns
                // are included only when bFullUpdate or bOnSave is true.
                if (objAuthorization.AuthorizationDetails?.Length>0)
                {
                    // With no saved levels to compare against, every level is written in full,
                    // as on save.
                    if (!(objSavedAuthorization.AuthorizationDetails?.Length > 0))
                    {
                        // Pointing the saved side at the same object makes every comparison below
                        // equal. The forced bOnSave then includes each compared column on both
                        // full and partial updates. It stays true for all remaining details of
                        // this call.
                        objSavedAuthorization = objAuthorization;
                        bOnSave = true;
                    }
                    
                    // Details are handled in array order. Each detail's own row is saved first,
                    // then its filter conditions, then its user selections, each selection
                    // followed by its limit conditions.
                    for (int iAuthorizationDetailsCount = 0; iAuthorizationDetailsCount < objAuthorization.AuthorizationDetails.Length; iAuthorizationDetailsCount++)
                    {

                        // Pairs each new detail with the saved detail at the same position. The
                        // index is capped at the last saved one, so with 3 saved and 5 new
                        // details, the indices used are 0, 1, 2, 2, 2.
                        int savedAuthDetailInd=objSavedAuthorization.AuthorizationDetails.Length-1;
                        // Pairing is purely by position in the two arrays; detail ids are not
                        // matched. With one saved detail, index 0 is used for every new detail.
                        if (iAuthorizationDetailsCount < savedAuthDetailInd)
                        {
                            savedAuthDetailInd = iAuthorizationDetailsCount;
                        }
                        // strInsert is declared once per detail, and the filter, selection and
                        // limit blocks below reuse it. That is why each of those blocks clears it
                        // first.
                        string strInsert = "";
                        // Taken from the new detail, not the saved one. It is passed with every
                        // audit call for this detail and its children.
                        int iDetailId = objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AuthorizationDetailId;
                        // A detail row holds 59 slots: 4 identifying values, 13 compared columns,
                        // 24 notification values written as they are, and then 18 more compared
                        // columns. Inserting a column anywhere shifts every slot after it.
                        strInsert = string.Format("{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AuthorizationDetailId);
                        // Detail id, flow id, level and stage are always written so each audit row
                        // identifies its level.
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Level);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Stage);
                        // A column is included when it changed and this is a full update, or when
                        // this is a save. Otherwise it is null. A partial update therefore writes
                        // null for every compared column.
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].NodeType != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].NodeType & bFullUpdate) | bOnSave)
                        {
                            // In C#, & binds tighter than |, and the parentheses make the test
                            // (changed & bFullUpdate) | bOnSave. Both operators evaluate both of
                            // their sides.
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].NodeType ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Description != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Description & bFullUpdate) | bOnSave)
                        {
                            // Description is quoted in the same way as the header name: its inner
                            // quotes are doubled before it is wrapped.
                            strInsert += string.Format(",'{0}'", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Description.Replace("'", "''"));
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].LineWiseAutorization != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].LineWiseAutorization & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].LineWiseAutorization ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].DateRange != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].DateRange & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].DateRange ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FromDate != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].FromDate & bFullUpdate) | bOnSave)
                        {
                            // FromDate, ToDate, FromTime and ToTime are written through {0} in
                            // whatever form their ToString gives. No date formatting is applied
                            // here.
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FromDate);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ToDate != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].ToDate & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ToDate);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].TimeRange != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].TimeRange & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].TimeRange ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FromTime != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].FromTime & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FromTime);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ToTime != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].ToTime & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ToTime);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Status != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Status & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Status);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].SuspendCreditLimit != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].SuspendCreditLimit & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].SuspendCreditLimit ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AuthorizationMode != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].AuthorizationMode & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AuthorizationMode);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].KeepUnposted != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].KeepUnposted & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].KeepUnposted);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        // Notification flags, template ids and alert messages from here to
                        // StoppedEmailHeaderTemplateId are written unconditionally, with no
                        // comparison against the saved detail.
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Received ? 1 : 0);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Approved ? 1 : 0);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Rejected ? 1 : 0);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Stopped ? 1 : 0);
                        // string.Format writes a null argument as nothing. A null value here would
                        // leave an empty segment, which the split pass then turns into null.
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ReceivedEmailTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ReceivedSmsTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ReceivedRecipientId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ReceivedAlertTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ReceivedEmailHeaderTemplateId);
                        // Each of the four groups fills five slots in this order: email template,
                        // SMS template, recipient, alert, email header. Received puts an alert
                        // template id in the alert slot. Approved, rejected and stopped put alert
                        // message text there.
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovedEmailTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovedSmsTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovedRecipientId);
                        // Alert messages go through ToSqlLiteral, so a null message is stored as
                        // null rather than as an empty quoted string.
                        strInsert += string.Format(",{0}", ToSqlLiteral(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovedAlertMsg));
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovedEmailHeaderTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectedEmailTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectedSmsTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectedRecipientId);
                        strInsert += string.Format(",{0}", ToSqlLiteral(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectedAlertMsg));
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectedEmailHeaderTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StoppedEmailTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StoppedSmsTemplateId);
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StoppedRecipientId);
                        strInsert += string.Format(",{0}", ToSqlLiteral(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StoppedAlertMsg));
                        strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StoppedEmailHeaderTemplateId);
                        // The compared columns resume here. They use the same (changed &
                        // bFullUpdate) | bOnSave test against the saved detail at
                        // savedAuthDetailInd.
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UserSelectionType != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].UserSelectionType & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UserSelectionType);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UserSelectionFlag != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].UserSelectionFlag & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UserSelectionFlag);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Percentage != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Percentage & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Percentage);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UndoAutherizationOnEditing != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].UndoAutherizationOnEditing & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UndoAutherizationOnEditing);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Creditlimitexceeded != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Creditlimitexceeded & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Creditlimitexceeded ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Budgetexceeded != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Budgetexceeded & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Budgetexceeded ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].NegativeStockcheck != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].NegativeStockcheck & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].NegativeStockcheck ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Negativecashcheck != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Negativecashcheck & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Negativecashcheck ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }

                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ConditionNotReq != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].ConditionNotReq & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ConditionNotReq ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }

                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].CreditDaysexceeded != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].CreditDaysexceeded & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",'{0}'", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].CreditDaysexceeded ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        // Formula is compared as text and written through ToSqlLiteral, so a null
                        // formula becomes null rather than a quoted string.
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Formula != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Formula & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", ToSqlLiteral(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Formula));
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AskRemarksonapproval != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].AskRemarksonapproval & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AskRemarksonapproval ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AskremarksonRejection != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].AskremarksonRejection & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AskremarksonRejection ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }

                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UndoAutherization != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].UndoAutherization & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].UndoAutherization);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StatusUpdate != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].StatusUpdate & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].StatusUpdate);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Reason != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].Reason & bFullUpdate) | bOnSave)
                        {
                            // Reason is quoted with its inner quotes doubled, in the same way as
                            // Description.
                            strInsert += string.Format(",'{0}'", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].Reason.Replace("'", "''"));
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovalRemarksMandatory != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].ApprovalRemarksMandatory & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ApprovalRemarksMandatory ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        // This is the last of the 59 detail slots.
                        if ((objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectionRemarksMandatory != objSavedAuthorization.AuthorizationDetails[savedAuthDetailInd].RejectionRemarksMandatory & bFullUpdate) | bOnSave)
                        {
                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].RejectionRemarksMandatory ? 1 : 0);
                        }
                        else
                        {
                            strInsert += ", null";
                        }
                        
                        // The same empty-to-null pass as for the header row. Columns written as ",
                        // null" keep their leading space. Only segments left fully empty change,
                        // such as a null value written through {0}.
                        string[] sReplace = strInsert.Split(',');

                        for (int L = 0; L < sReplace.Length; L++)
                        {

                            if (sReplace[L] == "")
                            {
                                sReplace[L] = "null";
                            }
                        }
                        // The joined row is saved next by SaveAuthorizationDetails_Audit. Nothing
                        // checks strErrorMsg before the child rows, so they are still built and
                        // saved after that call, whatever it reported.
                        strInsert = string.Join(",", sReplace);

                        // save audit..............s
                        SaveAuthorizationDetails_Audit(iCompanyId, ref iAuthorizationDetailId, iAuthorizationId, iDetailId, strInsert, iYearId, ref strErrorMsg);

                        #region AdvanceFilterQuery

                        // Filter conditions are audited only on a full update, and every condition
                        // is written in full.
                        if (bFullUpdate)
                        {
                            // A null FilterCondition array fails the ?.Length > 0 test just as an
                            // empty one does, so neither writes any filter rows.
                            if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition?.Length > 0)
                            {
                                for (int iAuthorizationFilterCondition = 0; iAuthorizationFilterCondition < objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition?.Length; iAuthorizationFilterCondition++)
                                {
                                    // pid and subpid are reset to null for each condition, so one
                                    // condition's tree ids never carry into the next.
                                    strInsert = "";
                                    string pid = null;
                                    string subpid = null;
                                    // A filter row has 11 slots: detail id, field, operator,
                                    // compare-with, quoted compare value, conjunction, parent,
                                    // sub-parent, iValue, quoted name and value type.
                                    strInsert = string.Format("{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].AuthorizationDetailId);

                                    // Conditions without TreeData leave the parent and sub-parent
                                    // empty. The split pass then turns those empty fields into
                                    // null.
                                    if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].TreeData!=null)
                                    {
                                        // If the id is null, Convert.ToString yields empty text.
                                        // Either way, the slot ends up empty, and the split pass
                                        // writes null.
                                        pid = Convert.ToString(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].TreeData.ParentId);
                                        subpid = Convert.ToString(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].TreeData.SubParentId);
                                    }

                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].FieldId);
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].Operator);
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].CompareWith);
                                    // CompareValue and Name are the only text slots of a filter
                                    // row. Both are quoted with their inner quotes doubled.
                                    strInsert += string.Format(",'{0}'", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].CompareValue.Replace("'", "''"));
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].Conjunction);
                                    strInsert += string.Format(",{0}", pid);
                                    strInsert += string.Format(",{0}", subpid);
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].iValue);
                                    strInsert += string.Format(",'{0}'", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].Name.Replace("'", "''"));
                                    // The cast writes the enum's number. string.Format on an enum
                                    // value would write its member name instead.
                                    strInsert += string.Format(",{0}", (int)objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].FilterCondition[iAuthorizationFilterCondition].iValueType);
                                    string[] sReplace1 = strInsert.Split(',');

                                    for (int L = 0; L < sReplace1.Length; L++)
                                    {

                                        if (sReplace1[L] == "")
                                        {
                                            sReplace1[L] = "null";
                                        }
                                    }
                                    strInsert = string.Join(",", sReplace1);
                                    // Receives the iAuthorizationDetailId left by the detail call
                                    // above, the detail's own iDetailId, and the year id computed
                                    // at the start.
                                    SaveAuthorizationFilterCondition_Audit(iCompanyId, iAuthorizationDetailId, iDetailId, strInsert, iYearId, ref strErrorMsg);
                                }
                            }
                        }

                        #endregion

                        #region AuthorizationUserSelection //.............s

                        // User selections are written on every call, whatever bFullUpdate is. Only
                        // their limit conditions below depend on it.
                        if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection?.Count > 0)
                        {
                            // Each selection yields one row of seven slots: selection id, detail
                            // id, the chosen user, role or designation id, limit value, limit-on,
                            // frequency, and the quoted variable. When the flag is outside 0 to 3,
                            // the row has six slots.
                            for (int j = 0; j < objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection?.Count; j++)
                            {
                                strInsert = "";
                                strInsert = string.Format("{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].AuthorizationUserSelectionId);
                                strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].AuthorizationDetailId);
                                // The third column holds the selected id chosen by
                                // UserSelectionFlagId: 0 gives the user, 1 the role, 2 the
                                // designation, and 3 a fixed 0. Any other flag appends nothing for
                                // this column.
                                if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].UserSelectionFlagId == 0)
                                {
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].UserId);
                                }
                                else if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].UserSelectionFlagId == 1)
                                {
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].RoleId);
                                }
                                else if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].UserSelectionFlagId == 2)
                                {
                                    strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].DesignationId);
                                }
                                else if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].UserSelectionFlagId == 3)
                                {
                                    // Flag 3 writes a literal 0 rather than leaving the slot
                                    // empty, so it is stored as 0, not null.
                                    strInsert += string.Format(",{0}", 0);
                                }
                                strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitValue);
                                strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitOn);
                                strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].FrequencyId);
                                // The "?." keeps a null from Convert.ToString from throwing. The
                                // quoted result is then written as the row's last column.
                                strInsert += string.Format(",'{0}'", Convert.ToString(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].Variable)?.Replace("'", "''"));
                                // The quotes are part of the format string, so a null Variable
                                // gives '' rather than an empty slot. That segment is not empty,
                                // so the pass below keeps it as an empty quoted string, not null.
                                string[] sReplace2 = strInsert.Split(',');

                                for (int L = 0; L < sReplace2.Length; L++)
                                {

                                    if (sReplace2[L] == "")
                                    {
                                        sReplace2[L] = "null";
                                    }
                                }
                                // The save call that follows looks the year id up again with
                                // FConvert.GetYearId instead of reusing iYearId. Both lookups use
                                // the same company id.
                                strInsert = string.Join(",", sReplace2);
                                // save audit..............s
                                SaveAuthorizationUserSelection_Audit(iCompanyId, iAuthorizationDetailId, iDetailId, strInsert, FConvert.GetYearId(iCompanyId), ref strErrorMsg);

                                #region AuthorizationUserFilterCondition

                                // A selection's limit conditions are handled before the loop moves
                                // to the next selection, so the rows are written selection by
                                // selection.
                                if (objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition?.Length > 0)
                                {
                                    // On a partial update, this loop still runs, but the
                                    // bFullUpdate test inside skips every condition, so nothing is
                                    // written for them.
                                    for (int iListAuthorizationUserSelectionCount = 0; iListAuthorizationUserSelectionCount < objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition?.Length; iListAuthorizationUserSelectionCount++)
                                    {
                                        // Limit conditions are written only on a full update, and
                                        // each one carries the selection id and detail id of its
                                        // parent selection.
                                        if (bFullUpdate)
                                        {
                                            strInsert = "";
                                            // A limit row has seven slots: the parent selection's
                                            // id and detail id, then field, operator,
                                            // compare-with, compare value and conjunction.
                                            strInsert = string.Format("{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].AuthorizationUserSelectionId);
                                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].AuthorizationDetailId);
                                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition[iListAuthorizationUserSelectionCount].FieldId);
                                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition[iListAuthorizationUserSelectionCount].Operator);
                                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition[iListAuthorizationUserSelectionCount].CompareWith);
                                            // CompareValue goes through ToSqlLiteral, so a null
                                            // value is stored as null instead of quoted text.
                                            strInsert += string.Format(",{0}", ToSqlLiteral(objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition[iListAuthorizationUserSelectionCount].CompareValue));
                                            strInsert += string.Format(",{0}", objAuthorization.AuthorizationDetails[iAuthorizationDetailsCount].ListAuthorizationUserSelection[j].LimitCondition[iListAuthorizationUserSelectionCount].Conjunction);
                                            // The same empty-to-null pass. A null CompareValue is
                                            // already the word null from ToSqlLiteral, so it is
                                            // kept as it is.
                                            string[] sReplace3 = strInsert.Split(',');

                                            for (int L = 0; L < sReplace3.Length; L++)
                                            {

                                                if (sReplace3[L] == "")
                                                {
                                                    sReplace3[L] = "null";
                                                }
                                            }
                                            strInsert = string.Join(",", sReplace3);
                                            // Saved with the detail-level iAuthorizationDetailId
                                            // and iDetailId, not with a per-selection id. The
                                            // selection id travels only inside the row text.
                                            SaveAuthorizationUserFilterCondition_Audit(iCompanyId, iAuthorizationDetailId, iDetailId, strInsert, FConvert.GetYearId(iCompanyId), ref strErrorMsg);
                                        }
                                    }

                                }

                                #endregion
                            }
                        }
                    }
                        #endregion

                }
                #endregion
            }
            catch (Exception ex)
            {
                // -1 marks failure to the caller, and the full exception text, including the stack
                // trace, is returned.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
        } 

        /// <summary>
        /// Turns a value into a SQL text literal. Null becomes the bare word null, and anything
        /// else is wrapped in single quotes with each inner quote doubled, so it's becomes 'it''s'.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            // Only an actual null gives the bare word. An empty string still becomes the quoted
            // text ''.
            if (value == null)
            {
                return "null";
            }
            // Convert.ToString formats values that are not strings first, so an int 5 becomes '5'
            // and a bool true becomes 'True'.
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }
	}
    #endregion
}
