/*
 * Converts the PDC rows a user selects into posted vouchers of a configured target type, and
 * reports the outcome through a returned list plus iErrorNo and strErrorMsg. ConvertPDC can first
 * reload the whole filtered PDC set, then drops rows already converted and reads company
 * preferences once. For each distinct source transaction it loads the PDC voucher, builds a new
 * header and body lines, maps custom fields, tags and exchange rates, and posts the voucher. Links
 * to the posted lines are collected and written back in a single UpdateStatus call after the loop.
 * The database handle and connection are kept in instance fields (m_objDB, m_Connection), which
 * this call replaces and closes in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.Printing;
using Focus.Printing.ModelReport;
using System.ServiceModel;
using Focus.Masters.BL;
using Focus.Printing.Provider;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// This calss is to convert a PDC to a VOucher
    /// </summary>
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        /// <summary>
        /// This method is used to convert PDC's got selected to regular vouchers
        /// </summary>
        /// <param name="iCompanyId">Logged in CompanyId</param>
        /// <param name="arrSelectedPDCDetails">Selected Transactions</param>
        /// <param name="m_arrobjPdcDet">List of vouchers defined as Pdc's</param>
        /// <param name="objPDCParams">PDC Details as Parameter</param>
        /// <param name="iErrorNo">Error No</param>
        /// <param name="strErrorMsg">Error Message</param>
        /// <returns>List of Converted PDC's</returns>
        public List<PDCDetails> ConvertPDC(Int32 iCompanyId, PDCDetails[] arrSelectedPDCDetails, PDCConversionDetails[] m_arrobjPdcDet, PDCParameterDetails objPDCParams, ref Int32 iErrorNo, ref string strErrorMsg)
        {
            DbTransaction dbTrn = null;
            DbTransaction dbTrnVoucher = null;
            // lstSuccessPDCs is returned on every path, including the early error returns and both
            // catch blocks. Its contents mean success only when iErrorNo ends as 1 or 2. With
            // other codes it can still hold rows that were added before the run stopped.
            List<PDCDetails> lstSuccessPDCs = new List<PDCDetails>();
            // The try covers the whole run. Handled stops return early with a negative iErrorNo.
            // Any exception is turned into a message and a code by the two catch blocks below, and
            // the finally block closes the shared connection in every case.
            try
            {
                // Post-all ignores the incoming selection. It reloads every PDC matching the
                // filter, drops the ids the user removed, and keeps the voucher type the user
                // chose for each selected row.
                if (objPDCParams.IsPostAll) /// code added for postall
                {
                    // GetPDCDetails writes the total row count here through its ref parameter. The
                    // paging argument below asks for all rows, so the returned array is the full
                    // filtered set.
                    Int32 iTotalRecordsCount = 0;
                    // PageCriteria.All and _PDCTypes.All request every page and every PDC type, so
                    // only the as-on date, the post-on settings, the conversion setup and
                    // FilterQuery narrow the set. strErrorMsg is passed by ref, so a message left
                    // here is seen by the empty-message check after CheckPDCStatus and stops the
                    // run there.
                    PDCDetails[] pdcDetails = GetPDCDetails(iCompanyId, objPDCParams.AsonDate, objPDCParams.IsPostOnDateChecked, objPDCParams.PostOnDate, m_arrobjPdcDet, objPDCParams.FilterQuery, (Int32)PageCriteria.All, ref iTotalRecordsCount, (Int32)_PDCTypes.All, ref strErrorMsg, objPDCParams);
                    // With no removed ids, the reloaded set is used unchanged.
                    if (objPDCParams.RemovedListFromConvertAll.Count() > 0)
                    {
                        // Removed ids arrive as strings, so HeaderId is compared in its string
                        // form.
                        for (int i = 0; i < objPDCParams.RemovedListFromConvertAll.Count(); i++)
                            pdcDetails = pdcDetails.Where((PDCDetails userRecord) => Convert.ToString(userRecord.HeaderId) != objPDCParams.RemovedListFromConvertAll[i]).ToArray();
                    }
                    // Copies each selected row's ConvertedVoucherType onto the reloaded row with
                    // the same HeaderId. Selected rows missing from the reload change nothing, and
                    // reloaded rows that were not selected keep their loaded type. For example,
                    // selected row 10 with type T gives reloaded row 10 type T, while reloaded row
                    // 12 keeps its own.
                    for (int i = 0; i < arrSelectedPDCDetails.Count(); i++)
                       pdcDetails.Where(p => p.HeaderId == arrSelectedPDCDetails[i].HeaderId).ToList().ForEach(p => p.ConvertedVoucherType = arrSelectedPDCDetails[i].ConvertedVoucherType);
                    // From here on, the reloaded and filtered rows replace the caller's selection.
                    // Every later step works on this array and its length, including the final
                    // comparison with iCountWizard.
                    arrSelectedPDCDetails = pdcDetails;
                    // With Validate set, cheques maturing after the post date stop the run with the
                    // -4 question (the screen asks and resends without Validate). Without it, those
                    // cheques are silently filtered out.
                    if (objPDCParams.Validate)
                    {
                        // Both dates pass through DateTimeProvider.GetDate with the same script,
                        // so they are compared in the same form. The check runs after the
                        // removals, so a removed row with a late maturity does not raise the
                        // question. One late row among any number of others is enough to raise it.
                        if (arrSelectedPDCDetails.Where(c => DateTimeProvider.GetDate(_ScriptPaths.getSingledate, c.MaturityDate) > DateTimeProvider.GetDate(_ScriptPaths.getSingledate, objPDCParams.PostOnDate)).Count() > 0)
                        {
                            // -4 asks the caller a question rather than reporting a failure. The
                            // empty list is returned before this call opens its own connection, so
                            // nothing has been posted or changed.
                            iErrorNo = -4;
                            strErrorMsg = "Few of the selected vouchers has maturity date greate than posting date.Do u want to proceed Posting of remaining vouchers ?";
                            return lstSuccessPDCs;
                        }
                    }
                    else
                    {
                        // Keeps only rows maturing on or before the post date, so a cheque
                        // maturing exactly on the post date stays. If every row is later, the
                        // array becomes empty and the run goes on with nothing to convert, ending
                        // with iErrorNo 0 and an empty list.
                        arrSelectedPDCDetails = arrSelectedPDCDetails.Where(c => DateTimeProvider.GetDate(_ScriptPaths.getSingledate, c.MaturityDate) <= DateTimeProvider.GetDate(_ScriptPaths.getSingledate, objPDCParams.PostOnDate)).ToArray();


                    }
                }
                // Reset here so that a value passed in by the caller does not survive. Each
                // handled outcome below overwrites it, and a run with nothing to convert returns
                // with this 0.
                iErrorNo = 0;
                // The company database for the root module is stored in the instance field
                // m_objDB. Every later query and helper call in this run uses it, and any previous
                // handle on the same instance is replaced.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, _ModuleIndex.X_RootCode, false);
                // The connection is also held in an instance field, and the finally block closes
                // it on every exit.
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();
                Transactions.BL.Transactions objTransaction = new Transactions.BL.Transactions();
                // CheckPDCStatus returns the ids already converted. Any error message returned
                // from it stops the run before anything is posted.
                List<string> lstMessages = CheckPDCStatus(iCompanyId, arrSelectedPDCDetails.Select(p => new IdNamePair() { ID = p.HeaderId, Name = p.PDCNo }).ToList(), ref strErrorMsg);
                // The comparison is with string.Empty, so a null message would also count as
                // non-empty and stop the run with -1.
                if (strErrorMsg != string.Empty)
                {
                    // -1 here returns the list before any preference is read or any voucher is
                    // loaded.
                    iErrorNo = -1;
                    return lstSuccessPDCs;
                }

                // A null list means no id was reported. The selection is then kept whole, and
                // nothing is added to the returned list at this point.
                if (lstMessages != null)
                {
                    // The returned entries may each hold several comma-separated ids, so they are
                    // joined and split again into single ids.
                    var tmp = string.Join(",", lstMessages);
                    // For example, entries "5,6" and "9" join to "5,6,9" and split into 5, 6 and
                    // 9. These are compared below with each row's HeaderId in string form.
                    string[] arrTransId = tmp.Split(',');
                    // HeaderIds are joined and split back so that each string is one row's id.
                    // Each is turned back into a number with Convert.ToInt64 when the rows are
                    // gathered.
                    string NewtempstringSelTransID = string.Join(",", arrSelectedPDCDetails.Select(p => p.HeaderId));
                    String[] arrSelTransID = NewtempstringSelTransID.Split(',');
                    // Every selected row is added to the returned list here. Rows whose ids were
                    // reported as already converted are then removed from the work list.
                    for (Int32 iCount = 0; iCount < arrSelTransID.Length; iCount++)
                        lstSuccessPDCs.AddRange(arrSelectedPDCDetails.Where(p => p.HeaderId == Convert.ToInt64(arrSelTransID[iCount])).ToList());
                    // For example, selected ids 5, 7 and 9 with 5 reported leave 7 and 9 to
                    // convert, while lstSuccessPDCs already holds all three rows.
                    arrSelectedPDCDetails = arrSelectedPDCDetails.Where(p => !arrTransId.Contains(Convert.ToString(p.HeaderId))).ToArray();
                }

                // If everything selected was already converted, the run returns -1 with the prior
                // list.
                if (arrSelectedPDCDetails.Length == 0 && lstSuccessPDCs != null && lstSuccessPDCs.Count > 0)
                {
                    // Reached only when CheckPDCStatus reported every selected id. The returned
                    // list then holds all of those rows.
                    strErrorMsg = "Already pdc are converted";
                    iErrorNo = -1;
                    return lstSuccessPDCs;
                }

                // objTrans holds the voucher being built. After the loop it still refers to the
                // last voucher built, which is the one the status-failure branch deletes.
                Transaction objTrans = null;
                // Holds the status of the most recent PostVoucher call only. Earlier statuses are
                // dropped once their line links have been copied into lstPDCTransDetails.
                VoucherPostStatus objVoucherPostStatus = null;
                // Collects the reasons PDCs were skipped or failed across the whole loop. It is
                // read only to build the -2 message when nothing was posted.
                string strMessages = string.Empty;

                // Holds one entry per posted line, linking the PDC body and transaction to the new
                // voucher's transaction and body. The whole list goes to UpdateStatus in one call
                // after the loop.
                List<PDCTransDetails> lstPDCTransDetails = new List<PDCTransDetails>();
                // Holds the TransactionId strings of groups already posted. It is checked at the
                // top of each pass to skip the remaining rows of a converted group.
                List<string> lstSelectedTransIds = new List<string>();
                // Rebuilt for every voucher before its lines are filled, so lines from one voucher
                // never carry over into the next.
                List<TransBody> lstBodyData = new List<TransBody>();
                string strChequeNo = string.Empty;
                // Holds the group of selected rows that share the current row's PDCEntryId. Its
                // first row supplies the accounts, amounts, tags and ids for the whole voucher.
                List<PDCDetails> lstpdc = new List<PDCDetails>();
                // Holds the user-defined tags of one body line. It is reset for each matched body
                // before tags are added.
                List<IdNamePair> lstTags = new List<IdNamePair>();
                // Counts posted vouchers, one per group. At the end it is compared with the number
                // of rows to choose between 1 and 2.
                Int32 iCountWizard = 0;
                // Collects inventory rows of the source vouchers whose transaction ids are not PDC
                // lines, as MainBodyId and TransactionId pairs. They are passed to UpdateStatus
                // together with the posted lines.
                List<IdNamePair> lstInvBodies = new List<IdNamePair>();

                // Master type id of the inventory article master. It is read once per run and
                // compared later with each tag field's master id to route that tag to InvTag.
                Int32 iInvId = 0;
                // A missing preference row gives null, which Convert.ToInt32 turns into 0. A 0
                // here means no inventory or FA master is set, and the FA table lookup is skipped.
                String strInvQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", iCompanyId.GetYearId(), Convert.ToInt32(PreferenceCategories.ArticleSetUp), (Int32)PreferenceFieldValue.ArticleMaster);
                iInvId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strInvQuery));

                Int32 iFaId = 0;
                String strFAQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", iCompanyId.GetYearId(), Convert.ToInt32(PreferenceCategories.ArticleSetUp), (Int32)PreferenceFieldValue.AssetMaster);
                // Master type id of the asset master, read the same way, with 0 when the
                // preference is missing. A matching tag field routes its value to FATag, and the
                // id also selects the FA master table below.
                iFaId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strFAQuery));

                String strFATable = string.Empty;
                if (iFaId > 0)
                {
                    // Builds the FA master's table name from its module and master name; for
                    // example, module M and master X give vmM_X. The name is placed directly into
                    // the later queries that read a tag's currency.
                    String strGetFATable = string.Format(@"select 'vm'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iFaId);
                    // When iFaId is 0, strFATable stays empty and the currency queries built from
                    // it cannot run. Those queries sit inside try blocks, so the local exchange
                    // difference then falls back to the PDC property value or 0, or the created
                    // field is left out.
                    strFATable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strGetFATable));
                }



                /// Inv Currency
                String strGetInvCurQry = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", iCompanyId.GetYearId(), (int)PreferenceCategories.CompanySetup, (int)PreferenceFieldValue.InventoryCurrency);
                // The inner join drops preference values that are not existing currencies, giving
                // 0 in that case.
                int iInvCurId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strGetInvCurQry));

                /// Fa Pref Cur
                String strGetFACurQry = string.Format(@"
                        select iValue from cCore_PreferenceVal_{0} inner join mCore_Currency on mCore_Currency.iCurrencyId = cCore_PreferenceVal_{0}.iValue
                        where iCategory={1} and iFieldId ={2}", iCompanyId.GetYearId(), (int)PreferenceCategories.CompanySetup, (int)PreferenceFieldValue.FAPreferenceCurrency);
                // FA preference currency, or 0 when the preference holds no existing currency. It
                // is the fallback base currency for a tag with no currency and the base for local
                // exchange rates.
                int iFAPrefCur = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strGetFACurQry));

                // When no rows remain, the loop and UpdateStatus are skipped, and the method
                // returns at the end with iErrorNo 0.
                if (arrSelectedPDCDetails.Length > 0)   //// Loop through Pdc vouchers
                {
                    // Rows are visited in array order. The row that builds a group's voucher
                    // supplies that voucher's type, date, number and header fields.
                    for (var i = 0; i < arrSelectedPDCDetails.Length; i++)
                    {
                        // Starts at 0 for every row. It is passed to UpdateLog when the audit
                        // entry opens, and the value returned there is passed again to the
                        // finishing entry.
                        Int32 iSetAlert = 0;
                        // The audit entry is opened before each conversion, and its state is
                        // carried in iSetAlert to the finishing entry after posting.
                        if (bAuditLog)
                        {

                            // The utilities and log objects are created fresh for each row. The
                            // finishing entry after posting reuses objUtilities but builds a new
                            // SecurityLog.
                            objUtilities = new Utilities();
                            objSecurityLog = new SecurityLog();

                            objSecurityLog.ActionId = LogActions.VocuherPost;
                            objSecurityLog.ActionType = AuditActionType.Information;
                            objSecurityLog.LogId = iLogId;
                            objSecurityLog.ModuleId = MenuTypes.VoucherEntry;
                            // RecordId is 0 on the opening entry because the new voucher does not
                            // exist yet. The finishing entry sets it to the posted HeaderId.
                            objSecurityLog.RecordId = 0;
                            objSecurityLog.ScreenId = 0;
                            iSetAlert = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iSetAlert, m_objCalType);
                        }

                        // The PDC's own year id selects the tCore_Refrn_ table for bill
                        // references. Preferences, by contrast, come from the company's current
                        // year through GetYearId.
                        Int32 iYearId = arrSelectedPDCDetails[i].YearId;

                        // Several PDC rows (for example, those from a wizard) can share one
                        // TransactionId. Only the first row with that id builds and posts a
                        // voucher. The later rows are skipped because lstSelectedTransIds is
                        // extended only after a successful post, so a failed post leaves the
                        // remaining rows free to try again.
                        if (!lstSelectedTransIds.Contains(arrSelectedPDCDetails[i].TransactionId)) /// Do overall just once for all pdc bodies whose transaction id is same. ex:wizard
                        {
                            // A new voucher object per group, so the header, extras and body lines
                            // of the previous group are not reused.
                            objTrans = new Transaction();
                            // Target voucher type and cheque reassignment come from the conversion
                            // setup for this PDC. When no setup row exists, FirstOrDefault gives 0
                            // and false.
                            Int32 iVoucherTypeToFill = m_arrobjPdcDet.Where(p => p.PDCId == arrSelectedPDCDetails[i].HeaderId).Select(p => p.Valueint).FirstOrDefault();
                            // A false value here moves the date choice below to the post-on date
                            // or today, instead of the maturity date.
                            bool bChequeNoReassigned = m_arrobjPdcDet.Where(p => p.PDCId == arrSelectedPDCDetails[i].HeaderId).Select(p => p.IsChqReassigned).FirstOrDefault();
                            // Loads the source PDC voucher by its own voucher type, header id and
                            // year, for the requesting user. The target type from the setup is
                            // used only for the new voucher.
                            Transaction objTrans1 = GetPDCLoadVoucherById(arrSelectedPDCDetails[i].VoucherType, arrSelectedPDCDetails[i].HeaderId, arrSelectedPDCDetails[i].YearId, iCompanyId, objPDCParams.UserId, ref strErrorMsg);
                            // A null load, a null body (no rights for the user) and an
                            // already-matured cheque each skip this PDC. They do not abort the
                            // run, and the outer loop moves on to the next one.
                            if (objTrans1 == null)
                            {
                                // Sets -1 and moves on. strErrorMsg now holds this message, and
                                // the loop continues with the next row.
                                strErrorMsg = "Unable to Load Voucher";
                                iErrorNo = -1;
                            }
                            else if (objTrans1.BodyData == null)
                            {
                                // The text is appended without a separator, so the messages for
                                // several restricted vouchers run together in the -2 text.
                                strMessages = strMessages + "This Voucher conversion is restricted for logged in user : " + objTrans1.Header.DocNo;
                                iErrorNo = -1;
                            }
                            else if (arrSelectedPDCDetails[i].UpdatFA && !objPDCParams.ReversePosting)
                            {
                                // UpdatFA marks a row as already matured, and such a row is
                                // converted only during reverse posting. No error code is set, so
                                // this skip alone does not change iErrorNo.
                                strMessages = strMessages + "Voucher is already matured";
                            }
                            else
                            {
                                Transactions.BL.Transactions objTransaction1 = new Transactions.BL.Transactions();
                                // Field definitions of the target voucher type in the user's
                                // language. As filtered below, Type 1 are header fields, Type 2
                                // body fields and Type 3 tag fields. When none come back, all
                                // three mapped arrays stay null and the body falls back to the
                                // first source line's currency.
                                VWVoucherFields[] arrFormFields = (new VoucherWiz()).GetDocFields(iVoucherTypeToFill, iCompanyId, objPDCParams.UserId, objPDCParams.LanguageId);
                                VWVoucherFields[] arrHeaderCustomFormFields = null;
                                IdNamePair[] arrHeaderMandatoryFields = null;
                                // Filled later from the header definitions and used only to check
                                // that the target type defines header fields before mapping.
                                VWVoucherFields[] arrHeaderMandatoryFormFields = null;
                                if (arrFormFields != null && arrFormFields.Length > 0) // Get Header Custom Fields
                                {
                                    // Header fields of the target type. Each becomes an IdNamePair
                                    // whose Tag is filled below from the cheque or from the source
                                    // header.
                                    arrHeaderCustomFormFields = arrFormFields.Where(p => p.Type == 1).ToArray();
                                    // Field ids are offset by 16777216 so they match the ids used
                                    // in the loaded voucher's HeaderExtra and BodyExtra. For
                                    // example, voucher field 12 becomes 16777228. The same offset
                                    // is applied to every custom field below, and to fields
                                    // created on the fly.
                                    arrHeaderMandatoryFields = arrHeaderCustomFormFields.Select(p => new IdNamePair() { ID = p.VoucherFieldsId + 16777216, Name = p.FieldName, Tag = null }).ToArray();

                                }
                                VWVoucherFields[] arrBodyCustomFormFields = null;
                                IdNamePair[] arrBodyMandatoryFields = null;
                                if (arrFormFields != null && arrFormFields.Length > 0) /// Get Body Custom Fields
                                {
                                    // The body field definitions are kept alongside the mapped
                                    // pairs, because fresh pairs are built from them for each
                                    // matched body line.
                                    arrBodyCustomFormFields = arrFormFields.Where(p => p.Type == 2).ToArray();
                                    arrBodyMandatoryFields = arrBodyCustomFormFields.Select(p => new IdNamePair() { ID = p.VoucherFieldsId + 16777216, Name = p.FieldName, Tag = null }).ToArray();

                                }

                                VWVoucherFields[] arrBodyExtraCustomFormFields = null;
                                IdNamePair[] arrBodyExtraMandatoryFields = null;
                                // Type 3 fields are tags. FaTag and InvTag are excluded because
                                // those tags are copied straight onto the body's FATag and InvTag
                                // instead of being sent as extra fields.
                                if (arrFormFields != null && arrFormFields.Length > 0) /// Tag FaTag and InvTag are not sent existing tags
                                {
                                    arrBodyExtraCustomFormFields = arrFormFields.Where(p => p.Type == 3).ToArray();
                                    // Filtering by name must happen after filtering by type so
                                    // that only tag fields are affected.
                                    arrBodyExtraCustomFormFields = arrBodyExtraCustomFormFields.Where(p => p.FieldName != "FaTag" && p.FieldName != "InvTag").ToArray();
                                    // The pairs built here are replaced by fresh ones for every
                                    // matched body before the tags are resolved.
                                    arrBodyExtraMandatoryFields = arrBodyExtraCustomFormFields.Select(p => new IdNamePair() { ID = p.VoucherFieldsId + 16777216, Name = p.FieldName, Tag = null }).ToArray();

                                }

                                // Date precedence: a reassigned cheque uses its maturity date;
                                // otherwise the post-on date if that option is checked; otherwise
                                // today in the active calendar.
                                iVoucherDate = bChequeNoReassigned ? arrSelectedPDCDetails[i].MaturityDate : objPDCParams.IsPostOnDateChecked ? objPDCParams.PostOnDate : new Focus.Common.DataStructs.Date().GetToday(m_objCalType).Value;
                                // The header takes the target type, the chosen date and the row's
                                // ReassignedVNo as voucher number. iVoucherDate is also read by
                                // every rate query below, so all of them use this same date.
                                objTrans.Header = FillHeaderDetails(iVoucherTypeToFill, iVoucherDate, arrSelectedPDCDetails[i].ReassignedVNo, objPDCParams.UserId);
                                VoucherFlags objVoucherFlags = new VoucherFlags();
                                // Flags start fresh with Suspended false. DontAdjustBills is set
                                // on this same object just before posting.
                                objVoucherFlags.Suspended = false;
                                objTrans.Header.Flags = objVoucherFlags;
                                // objtag is a scratch value reused for every header and body
                                // field. Each branch assigns it before it is stored, so no value
                                // leaks from one field to the next.
                                object objtag = null;
                                if (arrHeaderMandatoryFields != null && arrHeaderMandatoryFields.Count() > 0)
                                {
                                    //// Header Custom field mapping
                                    arrHeaderMandatoryFormFields = arrHeaderCustomFormFields.Where(p => p.Type == 1).ToArray();
                                    // Missing the PDC header fields stops the whole run with -3,
                                    // returning whatever was already collected as successful.
                                    if ((arrHeaderMandatoryFormFields == null) || (arrHeaderMandatoryFormFields.Length == 0))
                                    {
                                        var strPDCRefFieldNo = m_arrobjPdcDet.Where(p => p.PDCId == arrSelectedPDCDetails[i].HeaderId).Select(p => p.PDCRefFieldNo).FirstOrDefault();
                                        // The message names the PDCRefFieldNo from the setup when
                                        // there is one, and otherwise the enum name of the target
                                        // voucher type.
                                        strErrorMsg = " Create PDCNo Field in Header Of " + (strPDCRefFieldNo != null ? strPDCRefFieldNo : ((VTTYPE)iVoucherTypeToFill).ToString()) + " Voucher";
                                        iErrorNo = -3;
                                        return lstSuccessPDCs;
                                    }

                                    // Fills each header pair's Tag in turn. The pairs come from
                                    // the target type, so source header fields without a
                                    // counterpart are not copied.
                                    for (int iCount = 0; iCount < arrHeaderMandatoryFields.Count(); iCount++)
                                    {
                                        try
                                        {
                                            // PDCNo and PDCMaturityDate are taken from the cheque
                                            // itself, not copied from the source voucher. The name
                                            // checks are case-insensitive.
                                            if (arrHeaderMandatoryFields[iCount].Name.ToUpper() == "PDCNO")
                                            {
                                                objtag = arrSelectedPDCDetails[i].VoucherNo;
                                            }
                                            else if (arrHeaderMandatoryFields[iCount].Name.ToUpper() == "PDCMATURITYDATE")
                                            {
                                                objtag = arrSelectedPDCDetails[i].MaturityDate;
                                            }
                                            else if (arrHeaderMandatoryFields[iCount].Name == "sChequeNo")
                                            {
                                                // sChequeNo prefers the value on the source voucher
                                                // header. When no matching field exists, First
                                                // throws and the cheque's MacNo property is used
                                                // instead.
                                                try
                                                {
                                                    // Matching is by the offset field id, so the source
                                                    // and target fields must share a VoucherFieldsId.
                                                    // First throws when they do not.
                                                    objtag = objTrans1.HeaderExtra.Where(p => p.ID == arrHeaderMandatoryFields[iCount].ID).First().Tag;
                                                }
                                                catch
                                                {
                                                    // The MacNo value is turned into a string before it
                                                    // is stored.
                                                    objtag = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "MacNo").First().Value);
                                                }
                                            }
                                            else
                                            {
                                                objtag = objTrans1.HeaderExtra.Where(p => p.ID == arrHeaderMandatoryFields[iCount].ID).First().Tag;
                                            }
                                        }
                                        catch
                                        {
                                            // A field whose value cannot be found is still sent,
                                            // but with a null Tag.
                                            objtag = null;
                                        }
                                        arrHeaderMandatoryFields[iCount].Tag = objtag;
                                    }
                                    // HeaderExtra is replaced rather than merged, so only the
                                    // target header fields are sent.
                                    objTrans.HeaderExtra = arrHeaderMandatoryFields;
                                }

                                /// To mark the transaction status for savings wiz + normal contra
                                if (arrSelectedPDCDetails[i].Properties != null)
                                {
                                    lstpdc = new List<PDCDetails>();
                                    if (arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "MacNo").Count() > 0)
                                    {
                                        strChequeNo = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "MacNo").First().Value);
                                        // Gathers every selected row with the same PDCEntryId, the
                                        // current one included, so a cheque entry spread over
                                        // several rows is posted as one voucher. For example, rows
                                        // A and B that both have PDCEntryId 40 give lstpdc {A, B},
                                        // and only lstpdc[0] is read below.
                                        lstpdc = arrSelectedPDCDetails.Where(p => p.PDCEntryId == arrSelectedPDCDetails[i].PDCEntryId).ToList();
                                    }
                                }
                                // code for loading transbody details
                                lstBodyData = new List<TransBody>();
                                // Amount, TransactionId, FATag, sCustAcc and BodyId are parallel
                                // comma-separated lists, one entry per cheque line. lstpdc must
                                // hold at least one entry here. It is filled only when the PDC has
                                // a MacNo property; otherwise indexing it throws and control lands
                                // in the outer catch.
                                string[] tempAmount = lstpdc[0].Amount.Split(',');
                                // Each TransactionId entry produces one body line in the loop
                                // below and one status entry after posting.
                                string[] arrTransactionIds = lstpdc[0].TransactionId.Split(',');
                                // When FATag holds a single value, that one tag is used for every
                                // line; otherwise line n takes entry n. For example, "7" applies 7
                                // to all lines, while "7,9" gives 7 then 9.
                                string[] arrFaTag = lstpdc[0].FATag.Split(',');
                                // Customer account ids as strings. The branches below compare the
                                // stored debit or credit account with them to decide which account
                                // goes on each line.
                                string[] arrCustAcc = lstpdc[0].sCustAcc.Split(',');
                                // Index n reads amount n, and also tag n and customer account n
                                // when those lists have more than one entry. Those lists therefore
                                // need at least as many entries as TransactionId.
                                for (int iCount = 0; iCount < arrTransactionIds.Length; iCount++)
                                {
                                    // The voucher type keeps its family in the high byte, so
                                    // masking with 0xFF00 compares families and ignores the low
                                    // byte. For example, 0x1234 & 0xFF00 gives 0x1200. This branch
                                    // handles a reverse posting into a bank payment. The debit and
                                    // credit sides are swapped depending on whether the cheque was
                                    // converted to a bank receipt.
                                    if ((iVoucherTypeToFill & 0xFF00) == (int)ContraPaymentVoucherTypes.BankPayment && objPDCParams.ReversePosting)
                                    {
                                        // The first group row's ConvertedVoucherType decides the
                                        // side order for every line of the voucher.
                                        if ((lstpdc[0].ConvertedVoucherType & 0xFF00) == (int)ContraReceiptVoucherTypes.BankReceipt)
                                        {
                                            // The amount is passed twice, as base and as original
                                            // amount, so both start from the same cheque value.
                                            lstBodyData.Add(FillBodyDetailsPDCSave(lstpdc[0].DebitAccount, lstpdc[0].CreditAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, true));
                                        }
                                        else
                                        {
                                            // Otherwise the stored accounts are swapped, with the
                                            // credit account first.
                                            lstBodyData.Add(FillBodyDetailsPDCSave(lstpdc[0].CreditAccount, lstpdc[0].DebitAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, true));
                                        }

                                    }
                                    else if ((iVoucherTypeToFill & 0xFF00) == (int)ContraPaymentVoucherTypes.BankPayment || objPDCParams.ReversePosting)
                                    {
                                        if ((lstpdc[0].ConvertedVoucherType & 0xFF00) == (int)ContraReceiptVoucherTypes.BankReceipt)
                                        {
                                            // If the stored credit account is one of the customer
                                            // accounts, the stored debit and credit are used.
                                            // Otherwise the first sCustAcc entry takes the debit
                                            // position.
                                            if (arrCustAcc.Contains(Convert.ToString(lstpdc[0].CreditAccount)))
                                                lstBodyData.Add(FillBodyDetailsPDCSave(lstpdc[0].DebitAccount, lstpdc[0].CreditAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, false));
                                            else
                                                lstBodyData.Add(FillBodyDetailsPDCSave(Convert.ToInt32(arrCustAcc.Length == 1 ? arrCustAcc[0] : arrCustAcc[0]), lstpdc[0].CreditAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, false));
                                        }
                                        else
                                        {
                                            // If the stored debit account is a customer account,
                                            // this line's customer account is paired with the
                                            // credit account. Otherwise it is paired with the
                                            // stored debit account.
                                            if (arrCustAcc.Contains(Convert.ToString(lstpdc[0].DebitAccount)))
                                                lstBodyData.Add(FillBodyDetailsPDCSave(Convert.ToInt32(arrCustAcc.Length == 1 ? arrCustAcc[0] : arrCustAcc[iCount]), lstpdc[0].CreditAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, true));
                                            else
                                                lstBodyData.Add(FillBodyDetailsPDCSave(Convert.ToInt32(arrCustAcc.Length == 1 ? arrCustAcc[0] : arrCustAcc[iCount]), lstpdc[0].DebitAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, true));
                                        }
                                    }
                                    else
                                    {
                                        // The last argument is false when the cheque was converted
                                        // to a bank receipt and true otherwise. For example, a
                                        // ConvertedVoucherType in the bank receipt family gives
                                        // false.
                                        if (arrCustAcc.Contains(Convert.ToString(lstpdc[0].DebitAccount)))
                                            lstBodyData.Add(FillBodyDetailsPDCSave(Convert.ToInt32(arrCustAcc.Length == 1 ? arrCustAcc[0] : arrCustAcc[iCount]), lstpdc[0].CreditAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, (lstpdc[0].ConvertedVoucherType & 0xFF00) == (int)ContraReceiptVoucherTypes.BankReceipt ? false : true));
                                        else
                                            lstBodyData.Add(FillBodyDetailsPDCSave(Convert.ToInt32(arrCustAcc.Length == 1 ? arrCustAcc[0] : arrCustAcc[iCount]), lstpdc[0].DebitAccount, Convert.ToDecimal(tempAmount[iCount]), Convert.ToDecimal(tempAmount[iCount]), Convert.ToInt32(arrFaTag.Length == 1 ? arrFaTag[0] : arrFaTag[iCount]), iCompanyId, (lstpdc[0].ConvertedVoucherType & 0xFF00) == (int)ContraReceiptVoucherTypes.BankReceipt ? false : true));
                                    }
                                }
                                // The built lines become the voucher body. The field mapping below
                                // addresses them by the same index as arrTransactionIds.
                                objTrans.BodyData = lstBodyData.ToArray();
                                String strbel = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", iCompanyId.GetYearId(), Convert.ToInt32(PreferenceCategories.DefaultVoucherSettings), (Int32)PreferenceFieldValue.LocalCurrency);
                                // Convert.ToBoolean turns a missing preference (null) into false
                                // and any non-zero numeric value into true.
                                Boolean bBillref1 = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strbel));
                                strbel = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", iCompanyId.GetYearId(), Convert.ToInt32(PreferenceCategories.DefaultVoucherSettings), (Int32)PreferenceFieldValue.FCurrency);
                                Boolean bExchToBillref1 = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strbel));
                                // Set for each source body from one of the two preferences above.
                                // When it is false, exchange differences come from the PDC's own
                                // properties instead of from bill references.
                                Boolean bCheckbill = false;
                                // Bodies with TransactionId 0 are dropped so that the index
                                // matching below only sees real transaction lines.
                                objTrans1.BodyData = objTrans1.BodyData.Where(p => p.TransactionId != 0).ToArray();
                                if (arrBodyMandatoryFields != null && arrBodyMandatoryFields.Count() > 0)    /// Body Custom field mapping
                                {

                                    // Every source body is compared with every PDC transaction id.
                                    // With 3 source bodies and 2 ids the inner body runs 6 times,
                                    // but field mapping happens only on a match.
                                    for (int iBodyCount = 0; iBodyCount < objTrans1.BodyData.Length; iBodyCount++)    /// Track bodies and assign the field values to valid body udfs
                                    {

                                        // Voucher type 5888 reads the FCurrency preference and all
                                        // others read the LocalCurrency preference. This decides
                                        // whether the exchange differences are recomputed from
                                        // bill references.
                                        if (objTrans1.Header.VoucherType == 5888)
                                        {
                                            bCheckbill = bExchToBillref1;
                                        }
                                        else
                                        {
                                            bCheckbill = bBillref1;
                                        }

                                        // Each PDC transaction id is matched to the loaded body
                                        // with the same TransactionId. index also addresses
                                        // objTrans.BodyData, which was built in the same order
                                        // from arrTransactionIds.
                                        for (int index = 0; index < arrTransactionIds.Length; index++)
                                        {
                                            // These values are reset for every index. A zero left
                                            // after the field loop signals, further down, that no
                                            // bill rate was found and the default rate lookup is
                                            // needed.
                                            Decimal decsysavgrate = 0;
                                            Decimal decsysavg = 0;

                                            // Ids are compared as numbers. On a mismatch, an
                                            // inventory row is recorded instead.
                                            if (Convert.ToInt64(arrTransactionIds[index]) == objTrans1.BodyData[iBodyCount].TransactionId)   /// if pdc bodytransid = pdc transactions bodytransId
                                            {
                                                if (arrBodyCustomFormFields != null && arrBodyCustomFormFields.Length > 0)
                                                {
                                                    // The field array is rebuilt for each matched body
                                                    // so that bodies do not share IdNamePair objects.
                                                    // Otherwise the tags written for one line would
                                                    // overwrite another's.
                                                    arrBodyMandatoryFields = arrBodyCustomFormFields.Select(p => new IdNamePair() { ID = p.VoucherFieldsId + 16777216, Name = p.FieldName, Tag = null }).ToArray();
                                                }

                                                //// Body Custom field mapping
                                                int iCount = 0;
                                                // iCount runs alongside the foreach so that
                                                // arrBodyMandatoryFields[iCount] is the same entry
                                                // as item.
                                                foreach (IdNamePair item in arrBodyMandatoryFields)
                                                {
                                                    if (item.Name == "sChequeNo")
                                                    {
                                                        try
                                                        {
                                                            // FirstOrDefault gives null when the source line
                                                            // lacks the field. Reading Tag then throws, which
                                                            // sends control to the MacNo fallback.
                                                            objtag = objTrans1.BodyData[iBodyCount].BodyExtra.Where(p => p.ID == arrBodyMandatoryFields[iCount].ID).FirstOrDefault().Tag;
                                                        }
                                                        catch
                                                        {
                                                            objtag = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "MacNo").First().Value);
                                                        }
                                                    }
                                                    else if (item.Name == "fExchRateDiff")
                                                    {
                                                        // bCheckbill was chosen for this source body from
                                                        // the voucher-type preference above.
                                                        if (bCheckbill)
                                                        {
                                                            try
                                                            {
                                                                // For each bill, the difference is (system rate at
                                                                // the voucher date − rate on the bill reference) ×
                                                                // amount. The amount is the bill's pending amount
                                                                // when that is smaller than the line's original
                                                                // amount; otherwise it is the original amount. The
                                                                // sums are added across bills. For example, with
                                                                // rates 3.70 and 3.65, pending 600 and original
                                                                // 1000, the result is 600 × 0.05 = 30.
                                                                decimal decAdvanceDiff = 0;	decimal decTax = 0; decimal decConversionRate = 0;decimal decPendingAmount = 0;Int32 iCurrencyId = 0;
                                                                // A source line without billwise data leaves decTax
                                                                // at 0. The field is then sent as 0, and
                                                                // decsysavgrate stays 0 for the rate step.
                                                                if (objTrans1.BodyData[iBodyCount].BillwiseData != null)
                                                                {
                                                                    for (int billcnt = 0; billcnt < objTrans1.BodyData[iBodyCount].BillwiseData.Length; billcnt++)
                                                                    {
                                                                        // The pending amount is reset for each bill so that
                                                                        // a bill with no iRefType 2 row contributes 0
                                                                        // instead of the previous bill's amount.
                                                                        decPendingAmount = 0;
                                                                        // The iRefType 0 row of the reference supplies the
                                                                        // bill's original conversion rate and currency.
                                                                        string strRate = string.Format(@"Select mConversionRate, iCurrencyId from tCore_Refrn_{0} where iRef = {1} and iRefType = 0 ", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef);
                                                                        IDataReader iDr = m_objDB.ExecuteReader(CommandType.Text, strRate);
                                                                        // If several rows match, the last row read wins. If
                                                                        // none match, the values from the previous bill are
                                                                        // kept.
                                                                        while (iDr.Read())
                                                                        {
                                                                            // A NULL in either column would make Convert throw,
                                                                            // which sends control to the property fallback
                                                                            // below.
                                                                            decConversionRate = Convert.ToDecimal(iDr["mConversionRate"]);
                                                                            iCurrencyId = Convert.ToInt32(iDr["iCurrencyId"]);
                                                                        }
                                                                        // Each reader is closed before the next command runs
                                                                        // on the same database handle.
                                                                        iDr.Close();
                                                                        // The iRefType 2 row for this reference and source
                                                                        // body supplies the pending amount. When several
                                                                        // rows match, the last one read wins.
                                                                        string strRate1 = string.Format(@"Select  mAmount from tCore_Refrn_{0} where iRef = {1} and iRefType = 2 and iBodyId = {2}", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef, objTrans1.BodyData[iBodyCount].BodyId);
                                                                        iDr = m_objDB.ExecuteReader(CommandType.Text, strRate1);
                                                                        while (iDr.Read())
                                                                        {
                                                                            decPendingAmount = Convert.ToDecimal(iDr["mAmount"]);
                                                                        }
                                                                        iDr.Close();
                                                                        string strSysavgRate = string.Empty;
                                                                        // For a cheque that is not yet matured, the rate is
                                                                        // looked up for the bill's currency. For a matured
                                                                        // one, the line's currency is used, and the line's
                                                                        // own exchange rate replaces the bill rate as the
                                                                        // baseline.
                                                                        if (!arrSelectedPDCDetails[i].UpdatFA)
                                                                        {
                                                                            // fCore_GetCurrencyRate is called with the inventory
                                                                            // currency, the bill's currency and the voucher date
                                                                            // as a long value in the active calendar.
                                                                            strSysavgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iInvCurId, iCurrencyId, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                                        }
                                                                        else
                                                                        {
                                                                            strSysavgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iInvCurId, objTrans1.BodyData[iBodyCount].CurrencyId, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                                            // For a matured cheque, the baseline is the source
                                                                            // line's own ExchangeRate. The bill's currency read
                                                                            // above is then used only in the currency comparison
                                                                            // below.
                                                                            decConversionRate = objTrans1.BodyData[iBodyCount].ExchangeRate;
                                                                        }

                                                                        DbCommand oCmd = m_objDB.GetSqlStringCommand(strSysavgRate);
                                                                        // decsysavgrate is declared per index, so after the
                                                                        // bill loop it holds the last bill's system rate,
                                                                        // and the exchange rate step reads it. For example,
                                                                        // with two bills at system rates 3.68 and 3.70, the
                                                                        // line later gets 3.70 when its currency differs
                                                                        // from the inventory currency.
                                                                        decsysavgrate = Convert.ToDecimal(m_objDB.ExecuteScalar(oCmd));

                                                                        // When the bill and the line share a currency, the
                                                                        // amount is capped as described above. When the
                                                                        // currencies differ, the full pending amount is
                                                                        // used.
                                                                        if (iCurrencyId == objTrans1.BodyData[iBodyCount].CurrencyId)
                                                                        {
                                                                            decAdvanceDiff = decsysavgrate - decConversionRate;
                                                                            if (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) > decPendingAmount)
                                                                            {
                                                                                // Math.Abs keeps the amount positive, so the sign of
                                                                                // each term comes only from the rate change.
                                                                                decTax = decTax + (Math.Abs(decPendingAmount) * decAdvanceDiff);
                                                                            }
                                                                            else
                                                                            {
                                                                                decTax = decTax + (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) * decAdvanceDiff);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            decAdvanceDiff = decsysavgrate - decConversionRate;
                                                                            // In the differing-currency case the pending amount
                                                                            // is used without Math.Abs, so its own sign carries
                                                                            // into the sum.
                                                                            decTax = decTax + (decPendingAmount * decAdvanceDiff);
                                                                        }
                                                                    }
                                                                }
                                                                // The total is stored as a decimal, while the
                                                                // property fallbacks below store a string or the
                                                                // integer 0.
                                                                objtag = decTax;
                                                            }
                                                            catch
                                                            {
                                                                // Any failure in the bill queries discards the
                                                                // partial sum. The PDC's FExchRateDiff property is
                                                                // used instead, or 0 when it is absent.
                                                                if (arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FExchRateDiff").Count() > 0)
                                                                {
                                                                    objtag = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FExchRateDiff").FirstOrDefault().Value);
                                                                }
                                                                else
                                                                {
                                                                    objtag = 0;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Without bill-based recomputation, the PDC's stored
                                                            // FExchRateDiff property is reused as it is.
                                                            if (arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FExchRateDiff").Count() > 0)
                                                            {
                                                                objtag = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FExchRateDiff").FirstOrDefault().Value);
                                                            }
                                                            else
                                                            {
                                                                objtag = 0;
                                                            }
                                                        }
                                                    }
                                                    else if (item.Name == "fLocalExchRateDiff")
                                                    {
                                                        if (bCheckbill)
                                                        {
                                                            try
                                                            {
                                                                // Same calculation as fExchRateDiff, but against the
                                                                // local currency. The base currency is that of the
                                                                // line's FA tag master, or the FA preference
                                                                // currency when the tag has no currency (0).
                                                                decimal decAdvanceDiff2 = 0;decimal decsysavgrate2 = 0;decimal decConversionRate2 = 0;decimal decPendingAmount1 = 0;Int32 iLocalCurrencyId = 0;Int32 iCurrencyId1 = 0;
                                                                // As above, a line without billwise data gives 0 and
                                                                // leaves decsysavg at 0 for the local rate step.
                                                                if (objTrans1.BodyData[iBodyCount].BillwiseData != null)
                                                                {
                                                                    for (int billcnt = 0; billcnt < objTrans1.BodyData[iBodyCount].BillwiseData.Length; billcnt++)
                                                                    {
                                                                        // The same reference row also supplies the bill's
                                                                        // local conversion rate and local currency, beside
                                                                        // its currency.
                                                                        string strRate = string.Format(@"Select mLocalConversionRate, iLocalCurrencyId, iCurrencyId from tCore_Refrn_{0} where iRef={1} and iRefType=0", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef);
                                                                        IDataReader iDr = m_objDB.ExecuteReader(CommandType.Text, strRate);
                                                                        while (iDr.Read())
                                                                        {
                                                                            // When a reference has no row, the values from the
                                                                            // previous bill are kept, just as in the
                                                                            // foreign-currency calculation.
                                                                            decConversionRate2 = Convert.ToDecimal(iDr["mLocalConversionRate"]);
                                                                            iLocalCurrencyId = Convert.ToInt32(iDr["iLocalCurrencyId"]);
                                                                            iCurrencyId1 = Convert.ToInt32(iDr["iCurrencyId"]);
                                                                        }
                                                                        iDr.Close();
                                                                        string strRate1 = string.Format(@"Select  mAmount from tCore_Refrn_{0} where iRef = {1} and iRefType = 2 and iBodyId = {2}", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef, objTrans1.BodyData[iBodyCount].BodyId);
                                                                        iDr = m_objDB.ExecuteReader(CommandType.Text, strRate1);
                                                                        while (iDr.Read())
                                                                        {
                                                                            decPendingAmount1 = Convert.ToDecimal(iDr["mAmount"]);
                                                                        }
                                                                        iDr.Close();
                                                                        string strSysAvgRate = string.Empty;
                                                                        // The source line's FA tag is looked up in the FA
                                                                        // master table built earlier to find that tag's
                                                                        // currency.
                                                                        string strLCur = string.Format(@" select iCurrencyId from {0} where iMasterId = {1}", strFATable, objTrans1.BodyData[iBodyCount].FATag);
                                                                        int iA = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strLCur));
                                                                        // For example, a tag with currency 0 uses
                                                                        // iFAPrefCur, while a tag with currency 4 uses 4.
                                                                        int iFA = iA == 0 ? iFAPrefCur : iA;
                                                                        if (!arrSelectedPDCDetails[i].UpdatFA)
                                                                            strSysAvgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iFA, iCurrencyId1, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                                        else
                                                                        {
                                                                            strSysAvgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iFA, objTrans1.BodyData[iBodyCount].CurrencyId, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                                            decConversionRate2 = objTrans1.BodyData[iBodyCount].ExchangeRate;
                                                                        }

                                                                        DbCommand oCmd = m_objDB.GetSqlStringCommand(strSysAvgRate);
                                                                        // After the loop, decsysavg holds the last bill's
                                                                        // local system rate, and the local rate step below
                                                                        // reads it.
                                                                        decsysavg = Convert.ToDecimal(m_objDB.ExecuteScalar(oCmd));
                                                                        // The pending-amount cap applies only when the
                                                                        // bill's local currency equals the FA base currency.
                                                                        if (iLocalCurrencyId == iFA)
                                                                        {
                                                                            decAdvanceDiff2 = decsysavg - decConversionRate2;
                                                                            if (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) > decPendingAmount1)
                                                                            {
                                                                                // Example: a local system rate of 1.02, a bill local
                                                                                // rate of 1.00, a pending amount of 500 and an
                                                                                // original amount of 800 give 500 × 0.02 = 10, added
                                                                                // to decsysavgrate2.
                                                                                decsysavgrate2 = decsysavgrate2 + (Math.Abs(decPendingAmount1) * decAdvanceDiff2);
                                                                            }
                                                                            else
                                                                            {
                                                                                decsysavgrate2 = decsysavgrate2 + (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) * decAdvanceDiff2);
                                                                            }
                                                                        }

                                                                        else
                                                                        {
                                                                            decAdvanceDiff2 = decsysavg - decConversionRate2;
                                                                            decsysavgrate2 = decsysavgrate2 + (decPendingAmount1 * decAdvanceDiff2);
                                                                        }

                                                                    }


                                                                }
                                                                objtag = decsysavgrate2;
                                                            }
                                                            catch
                                                            {
                                                                // The fallback property name here is
                                                                // FLocalExcRateDiffer, which is not the same as the
                                                                // FExchRateDiff used above.
                                                                if (arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FLocalExcRateDiffer").Count() > 0)
                                                                {
                                                                    objtag = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FLocalExcRateDiffer").FirstOrDefault().Value);
                                                                }
                                                                else
                                                                {
                                                                    objtag = 0;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FLocalExcRateDiffer").Count() > 0)
                                                            {
                                                                objtag = Convert.ToString(arrSelectedPDCDetails[i].Properties.Where(p => p.Field == "FLocalExcRateDiffer").FirstOrDefault().Value);
                                                            }
                                                            else
                                                            {
                                                                objtag = 0;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Any other body field is copied from the matching
                                                        // source body field. If no such field exists,
                                                        // FirstOrDefault returns null, the property access
                                                        // throws, and the field is sent as null.
                                                        try
                                                        {
                                                            objtag = objTrans1.BodyData[iBodyCount].BodyExtra.Where(p => p.ID == arrBodyMandatoryFields[iCount].ID).FirstOrDefault().Tag;
                                                        }
                                                        catch
                                                        {
                                                            objtag = null;
                                                        }
                                                    }
                                                    // The pair at iCount is the same object as item, so
                                                    // setting Tag here fills the pair that is sent with
                                                    // this line.
                                                    arrBodyMandatoryFields[iCount].Tag = objtag;
                                                    iCount++;
                                                }

                                                // When the target voucher has no exchange difference
                                                // fields but the source line carries them, the
                                                // fields are created on the target voucher type and
                                                // appended to this line's extras. The FExchRateDiff
                                                // field is added only when the source value is above
                                                // 0.
                                                if (objTrans1.BodyData[iBodyCount].BodyExtra != null && bCheckbill)
                                                {
                                                    // Two candidate pairs for fields created on the
                                                    // target type. Each is added to lststruct only when
                                                    // its field was created.
                                                    IdNamePair objtimport = new IdNamePair();
                                                    IdNamePair objlocalimport = new IdNamePair();
                                                    List<IdNamePair> lststruct = new List<IdNamePair>();
                                                    // The id test needs exactly one matching source
                                                    // extra. With two or more, the field is not created.
                                                    if (objTrans1.BodyData[iBodyCount].BodyExtra.Where(p => p.ID == 15108).Count() == 1 && objTrans1.BodyData[iBodyCount].BodyExtra.Where(p => p.ID == 15108).Select(p => Convert.ToDecimal(p.Tag)).FirstOrDefault() > 0 && arrFormFields.Where(p => p.sFieldName == "FExchRateDiff").Count() <= 0)
                                                    {
                                                        // Any exception in this block, including a failed
                                                        // field save, is swallowed. The line is then sent
                                                        // without the created field.
                                                        try
                                                        {
                                                            // Same bill calculation as the fExchRateDiff field,
                                                            // kept in separate variables. decsysavgrate5 is the
                                                            // sum stored in the new field.
                                                            decimal decsysavgrate4 = 0;
                                                            decimal decsysavgrate5 = 0;
                                                            decimal decConversionRate3 = 0;
                                                            decimal decPendingAmount3 = 0;
                                                            Int32 iCurrencyId2 = 0;
                                                            if (objTrans1.BodyData[iBodyCount].BillwiseData != null)
                                                            {
                                                                for (int billcnt = 0; billcnt < objTrans1.BodyData[iBodyCount].BillwiseData.Length; billcnt++)
                                                                {
                                                                    decPendingAmount3 = 0;
                                                                    // The same two reference queries as in the field
                                                                    // computation. The pending amount is reset per bill
                                                                    // here too.
                                                                    string strRate = string.Format(@"Select mConversionRate, iCurrencyId from tCore_Refrn_{0} where iRef = {1} and iRefType = 0 ", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef);
                                                                    IDataReader iDr = m_objDB.ExecuteReader(CommandType.Text, strRate);
                                                                    while (iDr.Read())
                                                                    {
                                                                        decConversionRate3 = Convert.ToDecimal(iDr["mConversionRate"]);
                                                                        iCurrencyId2 = Convert.ToInt32(iDr["iCurrencyId"]);
                                                                    }
                                                                    iDr.Close();
                                                                    string strRate1 = string.Format(@"Select  mAmount from tCore_Refrn_{0} where iRef = {1} and iRefType = 2 and iBodyId = {2}", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef, objTrans1.BodyData[iBodyCount].BodyId);
                                                                    iDr = m_objDB.ExecuteReader(CommandType.Text, strRate1);
                                                                    while (iDr.Read())
                                                                    {
                                                                        decPendingAmount3 = Convert.ToDecimal(iDr["mAmount"]);
                                                                    }
                                                                    iDr.Close();
                                                                    string strSysavgRate = string.Empty;

                                                                    // Unlike the field computation above, this always
                                                                    // uses the bill's currency, even for a matured
                                                                    // cheque.
                                                                    strSysavgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iInvCurId, iCurrencyId2, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));

                                                                    DbCommand oCmd = m_objDB.GetSqlStringCommand(strSysavgRate);
                                                                    // This writes decsysavgrate, the variable the
                                                                    // exchange rate step reads. When this block runs,
                                                                    // the rate set below comes from its last bill.
                                                                    decsysavgrate = Convert.ToDecimal(m_objDB.ExecuteScalar(oCmd));
                                                                    if (iCurrencyId2 == objTrans1.BodyData[iBodyCount].CurrencyId)
                                                                    {
                                                                        decsysavgrate4 = decsysavgrate - decConversionRate3;
                                                                        if (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) > decPendingAmount3)
                                                                        {
                                                                            decsysavgrate5 = decsysavgrate5 + (Math.Abs(decPendingAmount3) * decsysavgrate4);
                                                                        }
                                                                        else
                                                                        {
                                                                            decsysavgrate5 = decsysavgrate5 + (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) * decsysavgrate4);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        decsysavgrate4 = decsysavgrate - decConversionRate3;
                                                                        decsysavgrate5 = decsysavgrate5 + (decPendingAmount3 * decsysavgrate4);
                                                                    }
                                                                }
                                                            }

                                                            // The new field is a float body field of the target
                                                            // type, stored as numeric(28,10), with fExchRateDiff
                                                            // as both name and caption.
                                                            VWVoucherFields forFields = new VWVoucherFields() { iVoucherType = iVoucherTypeToFill, sFieldName = "fExchRateDiff", sCaption = "fExchRateDiff", iDataTypeId = (byte)DataTypeId.Float, bBody = true, sDataType = "numeric(28,10)", sColumnToType = "numeric(28,10)" };
                                                            // SaveVoucherFields adds the field to the voucher
                                                            // type definition, so this changes the target
                                                            // voucher's layout and is not local to this run.
                                                            Int32 iVoucherFieldsId = (new VoucherWiz()).SaveVoucherFields(forFields, iCompanyId);
                                                            objtimport.ID = iVoucherFieldsId + 16777216;
                                                            objtimport.Name = "fExchRateDiff";
                                                            objtimport.Tag = decsysavgrate5;
                                                            lststruct.Add(objtimport);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    // This block needs only a single source extra with
                                                    // id 17769, and that extra's value is not checked.
                                                    if (objTrans1.BodyData[iBodyCount].BodyExtra.Where(p => p.ID == 17769).Count() == 1 && arrFormFields.Where(p => p.sFieldName == "fLocalExchRateDiff").Count() <= 0)
                                                    {
                                                        try
                                                        {
                                                            decimal decAdvanceDiff2 = 0;
                                                            decimal decsysavgrate2 = 0;
                                                            decimal decConversionRate2 = 0;
                                                            decimal decPendingAmount1 = 0;
                                                            Int32 iLocalCurrencyId = 0;
                                                            Int32 iCurrencyId1 = 0;
                                                            if (objTrans1.BodyData[iBodyCount].BillwiseData != null)
                                                            {
                                                                for (int billcnt = 0; billcnt < objTrans1.BodyData[iBodyCount].BillwiseData.Length; billcnt++)
                                                                {
                                                                    string strRate = string.Format(@"Select mLocalConversionRate, iLocalCurrencyId, iCurrencyId from tCore_Refrn_{0} where iRef={1} and iRefType=0", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef);
                                                                    IDataReader iDr = m_objDB.ExecuteReader(CommandType.Text, strRate);
                                                                    while (iDr.Read())
                                                                    {
                                                                        decConversionRate2 = Convert.ToDecimal(iDr["mLocalConversionRate"]);
                                                                        iLocalCurrencyId = Convert.ToInt32(iDr["iLocalCurrencyId"]);
                                                                        iCurrencyId1 = Convert.ToInt32(iDr["iCurrencyId"]);
                                                                    }
                                                                    iDr.Close();
                                                                    string strRate1 = string.Format(@"Select  mAmount from tCore_Refrn_{0} where iRef = {1} and iRefType = 2 and iBodyId = {2}", iYearId, objTrans1.BodyData[iBodyCount].BillwiseData[billcnt].iRef, objTrans1.BodyData[iBodyCount].BodyId);
                                                                    iDr = m_objDB.ExecuteReader(CommandType.Text, strRate1);
                                                                    while (iDr.Read())
                                                                    {
                                                                        decPendingAmount1 = Convert.ToDecimal(iDr["mAmount"]);
                                                                    }
                                                                    iDr.Close();
                                                                    string strSysAvgRate = string.Empty;
                                                                    // The same FA currency lookup as in the field
                                                                    // mapping. An empty strFATable makes it throw, and
                                                                    // the empty catch then leaves the field out.
                                                                    string strLCur = string.Format(@" select iCurrencyId from {0} where iMasterId = {1}", strFATable, objTrans1.BodyData[iBodyCount].FATag);
                                                                    int iA = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strLCur));
                                                                    int iFA = iA == 0 ? iFAPrefCur : iA;
                                                                    if (!arrSelectedPDCDetails[i].UpdatFA)
                                                                        strSysAvgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iFA, iCurrencyId1, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                                    else
                                                                    {
                                                                        strSysAvgRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iFA, objTrans1.BodyData[iBodyCount].CurrencyId, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                                        decConversionRate2 = objTrans1.BodyData[iBodyCount].ExchangeRate;
                                                                    }

                                                                    DbCommand oCmd = m_objDB.GetSqlStringCommand(strSysAvgRate);
                                                                    // Like decsysavgrate above, this overwrites
                                                                    // decsysavg, so the local rate step uses this
                                                                    // block's last bill rate.
                                                                    decsysavg = Convert.ToDecimal(m_objDB.ExecuteScalar(oCmd));
                                                                    if (iLocalCurrencyId == iFA)
                                                                    {
                                                                        decAdvanceDiff2 = decsysavg - decConversionRate2;
                                                                        if (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) > decPendingAmount1)
                                                                        {
                                                                            decsysavgrate2 = decsysavgrate2 + (Math.Abs(decPendingAmount1) * decAdvanceDiff2);
                                                                        }
                                                                        else
                                                                        {
                                                                            decsysavgrate2 = decsysavgrate2 + (Math.Abs(objTrans1.BodyData[iBodyCount].OrigAmount) * decAdvanceDiff2);
                                                                        }
                                                                    }

                                                                    else
                                                                    {
                                                                        decAdvanceDiff2 = decsysavg - decConversionRate2;
                                                                        decsysavgrate2 = decsysavgrate2 + (decPendingAmount1 * decAdvanceDiff2);
                                                                    }

                                                                }
                                                            }

                                                            VWVoucherFields forFields = new VWVoucherFields() { iVoucherType = iVoucherTypeToFill, sFieldName = "fLocalExchRateDiff", sCaption = "fLocalExchRateDiff", iDataTypeId = (byte)DataTypeId.Float, bBody = true, sDataType = "numeric(28,10)", sColumnToType = "numeric(28,10)" };
                                                            // Saving adds fLocalExchRateDiff to the target
                                                            // type's definition, which is separate from this
                                                            // voucher's posting.
                                                            Int32 iVoucherFieldsId = (new VoucherWiz()).SaveVoucherFields(forFields, iCompanyId);
                                                            objlocalimport.ID = iVoucherFieldsId + 16777216;
                                                            objlocalimport.Name = "fLocalExchRateDiff";
                                                            objlocalimport.Tag = decsysavgrate2;
                                                            lststruct.Add(objlocalimport);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                    // The created fields are appended after the mapped
                                                    // ones, keeping the offset id scheme.
                                                    if (lststruct.Count() > 0)
                                                    {
                                                        arrBodyMandatoryFields = arrBodyMandatoryFields.Concat(lststruct.ToArray()).ToArray<IdNamePair>();
                                                    }
                                                }
                                                // The mapped pairs go to the built line at the same
                                                // index as the matching PDC transaction id, not at
                                                // the source body's index.
                                                objTrans.BodyData[index].BodyExtra = arrBodyMandatoryFields;
                                                lstTags = new List<IdNamePair>();
                                                if (arrBodyExtraCustomFormFields != null && arrBodyExtraCustomFormFields.Length > 0)
                                                {
                                                    // Fresh tag pairs for each matched body, so setting
                                                    // IDs and Tags here does not change another line's
                                                    // pairs.
                                                    arrBodyExtraMandatoryFields = arrBodyExtraCustomFormFields.Select(p => new IdNamePair() { ID = p.VoucherFieldsId + 16777216, Name = p.FieldName, Tag = null }).ToArray();
                                                }

                                                /// Push the body tags in the object
                                                DbCommand oMasterCmd = null;
                                                // The master list is reloaded for every matched
                                                // body. It holds each visible master's id and its
                                                // caption in the requested language.
                                                List<IdNamePair> lstMaster = new List<IdNamePair>();
                                                // All visible masters are loaded with their caption
                                                // in the requested language. Tag fields are then
                                                // matched by caption, not by internal name.
                                                string strMst = string.Format(@"select iMasterTypeId,sMasterName,cCore_MasterLanguage.sCaption as Alias from cCore_MasterDef  With (ReadUncommitted) 
                                        inner join cCore_MasterLanguage  With (ReadUncommitted) on cCore_MasterLanguage.iLinkId =cCore_MasterDef.iMasterTypeId and iLinkTypeId=0 and iLanguageId={0}                                                
                                        where cCore_MasterDef.bVisible=1", objPDCParams.LanguageId);
                                                oMasterCmd = m_objDB.GetSqlStringCommand(strMst);
                                                // Pick master ids from given master name
                                                using (IDataReader iDr = m_objDB.ExecuteReader(oMasterCmd))
                                                {
                                                    while (iDr.Read())
                                                    {
                                                        IdNamePair objPair = new IdNamePair() { ID = Convert.ToInt32(iDr["iMasterTypeId"]), Name = iDr["Alias"].ToString() };
                                                        lstMaster.Add(objPair);
                                                    }
                                                    iDr.Close();
                                                }

                                                // Each tag field is matched to a master by name. The
                                                // inventory and FA masters go to InvTag and FATag.
                                                // Any other master takes its value from the source
                                                // tag whose name equals the field name without its
                                                // first two characters. Anything that cannot be
                                                // resolved gets tag 0 and is not added to the tag
                                                // list.
                                                foreach (IdNamePair item in arrBodyExtraMandatoryFields)
                                                {
                                                    try
                                                    {
                                                        // The pair's ID is overwritten with the master type
                                                        // id. Its Name stays the field name, which is used
                                                        // for the source tag lookup below.
                                                        item.ID = lstMaster.Where(p => p.Name == item.Name).First().ID;  /// pick given pdc voucher tag mapping with corresponding BodyextraUdf for pdc containing the PI

                                                        if (iInvId == item.ID)   /// incase if it is tagged with invmaster
                                                        {
                                                            // Inventory and FA values are copied from the source
                                                            // line's own InvTag and FATag, not from its Tags
                                                            // list.
                                                            objTrans.BodyData[index].InvTag = objTrans1.BodyData[iBodyCount].InvTag;
                                                        }
                                                        else if (iFaId == item.ID)  /// incase if it is tagged with FaMaster
                                                        {
                                                            objTrans.BodyData[index].FATag = objTrans1.BodyData[iBodyCount].FATag;
                                                        }
                                                        else   /// is user defined master
                                                        {
                                                            // For example, a field named ABColor is matched to
                                                            // the source tag named Color. A field name shorter
                                                            // than two characters makes Substring throw, and the
                                                            // pair gets tag 0.
                                                            item.Tag = objTrans1.BodyData[iBodyCount].Tags.Where(p => p.Name == item.Name.Substring(2)).First().Tag; /// Assigning Tag Id to obtained pdc voucher body
                                                            lstTags.Add(item);
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        item.Tag = 0;
                                                    }

                                                }
                                                // Only the user-defined tags resolved above are sent
                                                // in Tags. InvTag and FATag are set on the line
                                                // separately.
                                                objTrans.BodyData[index].Tags = lstTags.ToArray();
                                                // The line keeps the source line's currency, so the
                                                // rates below are taken against that currency.
                                                objTrans.BodyData[index].CurrencyId = objTrans1.BodyData[iBodyCount].CurrencyId;
                                                // When no bill rate was computed, the rate is taken
                                                // at the voucher date against the inventory
                                                // currency. When one was computed, it is used only
                                                // if the line's currency differs from the inventory
                                                // currency; otherwise the rate stays at its default.
                                                if (decsysavgrate == 0)
                                                {
                                                    string strExchRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iInvCurId, objTrans1.BodyData[iBodyCount].CurrencyId, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                    DbCommand oRateCmd = m_objDB.GetSqlStringCommand(strExchRate);
                                                    // The rate comes from fCore_GetCurrencyRate for the
                                                    // inventory currency and the line currency at the
                                                    // voucher date.
                                                    objTrans.BodyData[index].ExchangeRate = Convert.ToDecimal(m_objDB.ExecuteScalar(oRateCmd));
                                                }
                                                else if (iInvCurId != objTrans1.BodyData[iBodyCount].CurrencyId)
                                                {
                                                    objTrans.BodyData[index].ExchangeRate = decsysavgrate;
                                                }
                                                // The local rate follows the same rule, based on the
                                                // FA preference currency and the line's local
                                                // currency.
                                                if (decsysavg == 0)
                                                {
                                                    string strLocalExchRate = string.Format(@"Select dbo.fCore_GetCurrencyRate({0},{1},{2})  ", iFAPrefCur, objTrans1.BodyData[iBodyCount].LocalCurrencyData.CurrencyId, new Focus.Common.DataStructs.FDateTime(iVoucherDate, m_objCalType).NowLong(m_objCalType));
                                                    DbCommand oLocalRateCmd = m_objDB.GetSqlStringCommand(strLocalExchRate);
                                                    // The local rate uses the FA preference currency and
                                                    // the source line's local currency at the voucher
                                                    // date.
                                                    objTrans.BodyData[index].LocalExchangeRate = Convert.ToDecimal(m_objDB.ExecuteScalar(oLocalRateCmd));
                                                }
                                                else if (iFAPrefCur != objTrans1.BodyData[iBodyCount].LocalCurrencyData.CurrencyId)
                                                {
                                                    objTrans.BodyData[index].LocalExchangeRate = decsysavg;
                                                }

                                            }
                                           else if (objTrans1.BodyData[iBodyCount].RowType == _RowType.InvTransaction)
                                           {
                                                // Records the inventory row so that it is passed to
                                                // UpdateStatus with the posted lines.
                                                lstInvBodies.Add(new IdNamePair() { ID = objTrans1.BodyData[iBodyCount].MainBodyId, Tag = objTrans1.BodyData[iBodyCount].TransactionId });
                                           }
                                        }
                                    }
                                }
                                else /// if body udf doesnt exist for target voucher
                                {
                                    // Without body custom fields, every line takes its currency
                                    // and rate from the first source body.
                                    for (int index = 0; index < objTrans.BodyData.Count(); index++)
                                    {
                                        // This loop needs at least one source body left after the
                                        // TransactionId filter. With none, BodyData[0] throws and
                                        // the run ends in the general catch with -1.
                                        objTrans.BodyData[index].CurrencyId = objTrans1.BodyData[0].CurrencyId;
                                        objTrans.BodyData[index].ExchangeRate = objTrans1.BodyData[0].ExchangeRate;
                                    }
                                }
                                // A separate posting object receives this instance's bInfPresent
                                // and calendar type before PostVoucher runs.
                                Transactions.BL.Transactions objPost = new Transactions.BL.Transactions();
                                objPost.bInfPresent = bInfPresent;
                                objPost.m_objCalType = m_objCalType;
                                string htmlMessages = string.Empty;
                                // Bill adjustment is switched off and all billwise data is
                                // cleared, so posting does not settle bills again. The source is
                                // marked as PDC.
                                objTrans.Header.Flags.DontAdjustBills = true;
                                objTrans.Header.Source = VoucherSource.PDC;

                                for (int iBody = 0; iBody < objTrans.BodyData.Length; iBody++)
                                {
                                    objTrans.BodyData[iBody].BillwiseData = null;
                                }

                                // Posts the voucher under the request's LogId and user, with
                                // strErrorMsg passed by ref. The returned status supplies Posted,
                                // Messages, VoucherNo and the new transaction and body ids read
                                // below.
                                objVoucherPostStatus = objPost.PostVoucher(objTrans, objPDCParams.LogId, iCompanyId, objPDCParams.UserId, ref strErrorMsg);
                                if (bAuditLog)
                                {
                                    objSecurityLog = new SecurityLog();

                                    // The finishing entry carries the state returned by the
                                    // opening entry through iSetAlert, plus the first post message
                                    // when there is one.
                                    objSecurityLog.ActionId = LogActions.VoucherPostFinish;
                                    objSecurityLog.ActionType = AuditActionType.Finish;
                                    objSecurityLog.LogId = iLogId;
                                    objSecurityLog.ModuleId = MenuTypes.VoucherEntry;
                                    // RecordId is set only when the post succeeded. Otherwise the
                                    // new log object keeps its default.
                                    if (objVoucherPostStatus != null && objVoucherPostStatus.Posted)
                                        objSecurityLog.RecordId = objVoucherPostStatus.HeaderId;
                                    objSecurityLog.ScreenId = 0;
                                    // Messages[0] is read only when the list exists and the first
                                    // entry is not empty.
                                    if (objVoucherPostStatus.Messages != null && objVoucherPostStatus.Messages[0].ToString() != "")
                                    {
                                        objSecurityLog.Message = objVoucherPostStatus.Messages[0].ToString();
                                    }
                                    iSetAlert = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iSetAlert, m_objCalType);
                                }
                                // Success needs a non-null status with Posted set. Anything else
                                // falls to the message handling below, and the loop continues.
                                if (objVoucherPostStatus != null && objVoucherPostStatus.Posted)
                                {

                                    FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Voucher posted successfully"));
                                    // Counted once per posted voucher, not once per row.
                                    iCountWizard++;

                                    // Posted transaction and body ids come back in the order the
                                    // lines were built, so position n ties PDC line n to the new
                                    // line n.
                                    string[] lstBodyIds = lstpdc[0].BodyId.Split(',');
                                    for (int iBodyCount = 0; iBodyCount < arrTransactionIds.Length; iBodyCount++)
                                    {
                                        lstPDCTransDetails.Add(new PDCTransDetails() { PDCBodyId = Convert.ToInt32(lstBodyIds[iBodyCount]), PDCTransactionId = Convert.ToInt64(arrTransactionIds[iBodyCount]), UpdatFA = lstpdc[0].UpdatFA, TransactionId = objVoucherPostStatus.TransIds[iBodyCount], BodyId = objVoucherPostStatus.BodyIds[iBodyCount], YearId = lstpdc[0].YearId });
                                    }
                                    // The whole cheque entry group counts as converted. Its
                                    // TransactionIds are recorded so that the remaining rows of
                                    // the group are skipped.
                                    lstSuccessPDCs.AddRange(lstpdc); // To send to session
                                    lstSelectedTransIds.AddRange(lstpdc.Select(p => p.TransactionId).ToArray()); // Contains only successfully posted transactions        
                                    // A differing number means posting assigned a new voucher
                                    // number instead of the reassigned one.
                                    if (!objVoucherPostStatus.VoucherNo.Equals(arrSelectedPDCDetails[i].ReassignedVNo))
                                    {
                                        htmlMessages += string.Format(" {2} \\n {0} {3} {1} ", objVoucherPostStatus.VoucherNo,
                                        arrSelectedPDCDetails[i].ReassignedVNo, "Voucher Number is conflicted. New Voucher number is", "For the given voucher number");
                                    }
                                    Int32 iMsgTyp = 0;
                                    // The alert raised for this PDC is cleared only after a
                                    // successful post.
                                    new Masters.BL.Alert().DeleteAlert(Convert.ToInt32(objPDCParams.UserId), 15, iMsgTyp, arrSelectedPDCDetails[i].HeaderId, iCompanyId);
                                    FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Deleted alert"));
                                }
                                else if (strErrorMsg != string.Empty || objVoucherPostStatus.Messages != null)
                                {
                                    if (strErrorMsg != string.Empty)
                                    {
                                        if (objVoucherPostStatus.Messages != null)
                                        {
                                            // PostVoucher's own message comes first, followed by
                                            // the status messages joined with commas.
                                            strErrorMsg = strErrorMsg + " " + string.Join(",", objVoucherPostStatus.Messages.Select(p => p.ToString()).ToArray());
                                        }
                                        iErrorNo = -1;
                                        FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Posting failed due to " + strErrorMsg));
                                    }
                                    else if (objVoucherPostStatus.Messages != null)
                                    {
                                        // strMessages keeps only the first message, followed by
                                        // "::", while strErrorMsg gets all of them joined with
                                        // commas.
                                        strMessages = strMessages + objVoucherPostStatus.Messages.First().ToString() + "::";
                                        strErrorMsg = string.Join(",", objVoucherPostStatus.Messages.Select(p => p.ToString()).ToArray());
                                        FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Posting failed due to " + strErrorMsg));
                                        iErrorNo = -1;
                                    }
                                }
                            }
                        }

                    }

                    // Nothing posted gives -2. The collected reasons are included when there are
                    // any.
                    if (lstPDCTransDetails.Count == 0)
                    {
                        // strMessages holds the skip and failure reasons gathered across every
                        // pass.
                        if (strMessages != "")
                        {
                            strErrorMsg = "No PDC's are converted due to " + strMessages;
                            iErrorNo = -2;
                            return lstSuccessPDCs;
                        }
                        else
                        {
                            strErrorMsg = "No PDC's are converted";
                            iErrorNo = -2;
                            return lstSuccessPDCs;
                        }
                    }
                    // Status is written for all posted lines in one call. If it fails (-1), only
                    // the voucher posted last is deleted, since objTrans and objVoucherPostStatus
                    // hold just that one.
                    UpdateStatus(iCompanyId, lstPDCTransDetails.ToArray(), objPDCParams.LogId, objPDCParams.UserId, ref iErrorNo, ref strErrorMsg, objPDCParams.ReversePosting, lstInvBodies.ToArray());
                    if (Convert.ToInt32(iErrorNo) == -1)
                    {
                        Transactions.BL.Transactions transactions = new Transactions.BL.Transactions();
                        FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", "Deleting voucher due to udpate status failed"));
                        // The voucher to delete is found by the built voucher's type and the
                        // number PostVoucher returned.
                        VoucherDeleteStatus VoucherDelStatus = transactions.DeleteVoucher(objTrans.Header.VoucherType, objVoucherPostStatus.VoucherNo, 0, iCompanyId, objPDCParams.UserId);
                        // With a null delete status nothing returns here, and the method returns
                        // the list at the end with -1 still set.
                        if (VoucherDelStatus != null)
                        {
                            if (VoucherDelStatus.Deleted)
                            {
                                strErrorMsg = "Error while updating voucher status";
                                iErrorNo = -1;
                                return lstSuccessPDCs;
                            }
                            else
                            {
                                // When the deletion fails, its first message replaces the status
                                // error.
                                strErrorMsg = Convert.ToString(VoucherDelStatus.Messages[0]);
                                iErrorNo = -1;
                                FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", strErrorMsg));
                                return lstSuccessPDCs;
                            }
                        }
                    }
                    else
                    {
                        // 1 means every selected row posted; 2 means only some did. Rows that
                        // share a transaction count once per voucher, so grouped rows also give 2.
                        if (iCountWizard == arrSelectedPDCDetails.Length)
                        {
                            // For example, three rows each posted as its own voucher give 3 == 3
                            // and therefore 1. Two rows sharing one voucher give 1 against 2 and
                            // therefore 2.
                            iErrorNo = 1;
                            return lstSuccessPDCs;
                        }
                        else
                        {
                            iErrorNo = 2;
                            return lstSuccessPDCs;
                        }
                    }
                }
                // Reached when no rows were left to convert, with iErrorNo 0, or when the delete
                // status after a failed UpdateStatus was null, with -1.
                return lstSuccessPDCs;
            }
            catch (SqlException ex)
            {
                // Any rollback happens only if a transaction was started. The SQL error number
                // becomes the error code.
                FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", ex.ToString()));
                if (dbTrn != null)
                {
                    dbTrn.Rollback();
                }
                if (dbTrnVoucher != null)
                {
                    dbTrnVoucher.Rollback();
                }

                // ex.Number is the server's error number, so callers receive a positive code
                // rather than one of the negative handled codes.
                strErrorMsg = ex.Message;
                iErrorNo = ex.Number;
                return lstSuccessPDCs;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PDCConvertion.txt", String.Format("ConvertPDC : {0} : {1} : {2}", DateTime.Now, "", ex.ToString()));
                if (dbTrn != null)
                {
                    dbTrn.Rollback();
                }
                if (dbTrnVoucher != null)
                {
                    dbTrnVoucher.Rollback();
                }

                // Any other exception, including index and conversion failures in the field
                // mapping, ends the whole run with -1 and its message. Vouchers posted earlier in
                // the loop are not removed by this catch.
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                return lstSuccessPDCs;
            }
            finally
            {
                // The connection opened for this run is closed on every exit path, including early
                // returns.
                if (m_Connection.State == ConnectionState.Open)
                {
                    // State is checked first so that Close is called only on an open connection.
                    m_Connection.Close();
                }
            }
        }
    }
}
