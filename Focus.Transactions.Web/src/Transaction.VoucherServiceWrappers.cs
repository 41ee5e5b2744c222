/*
 * Session-bound wrappers that turn a session id into company id, login id and calendar type, build
 * a business-layer Transactions object through ClassFactory, configure it and hand the call on to
 * it. Most methods are thin pass-throughs, but posting and loading share state held on the class:
 * lstVouchersFieldSettings caches per-company, per-voucher-type field lists; lstCompPref caches a
 * per-company exclusive-lock preference; lstLoadedVoucher is guarded by thisLock. PostVoucher
 * either finishes at once through AfterPostVoucher or, for threaded saves, subscribes
 * ObjTran_VoucherSaved. That handler runs AfterPostVoucher when the business layer raises
 * VoucherSaved and then pushes the result to the session through a SignalR hub.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.Web.SignalR;

namespace Focus.Transactions.Web
{
    public partial class Transaction : ITransaction,ISessionMgmt
    {
        /// <summary>
        /// To Get Tran Home Data
        /// </summary>
        /// <param name="objData">Filter </param>
        /// <param name="iTotalRow">TotalRows</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>Return data as object[] format</returns>
        private object[][] GetTranHomeData(TranHomeFilterData objData, ref int iTotalRow, string strSessionId)
        {
            // The company and login ids come from the session, and iTotalRow is passed by
            // reference straight to the business layer, so the total row count it sets reaches the
            // caller unchanged.
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            // The calendar type is set on the business object before the call, as most wrappers
            // here do, so date handling inside it follows the session's calendar rather than
            // whatever the object was created with.
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetTranHomeData(objData, ref iTotalRow, iLoginId, iCompId);
        }

        /// <summary>
        /// Only the company id is resolved from the session; no login id is passed, so the label
        /// lookup between the start and end voucher numbers for the given products is scoped by
        /// company alone.
        /// </summary>
        private IdNamePair[] GetProductLabelData(int iVoucherType, string sStartVoucherNo, string sEndVoucherNo, int[] arrProductId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetProductLabelData(iVoucherType, sStartVoucherNo, sEndVoucherNo, arrProductId, iCompId);
        }

        /// <summary>
        /// To Get Next VoucherNo in Series
        /// </summary>
        /// <param name="iVoucherType">VoucherType</param>
        /// <param name="strSearch">Search</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>string</returns>
        private string GetNextVoucherNoInSeries(int iVoucherType, string strSearch, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            // The business method takes company id before login id, whereas GetTranHomeData passes
            // login before company; each call's argument order must be kept as written, since both
            // are plain ints and a swap would still compile.
            return objTran.GetNextVoucherNoInSeries(iVoucherType, strSearch, iCompId, iLoginId);
        }

        /// <summary>
        /// Same setup as GetNewVoucherNo, but it calls the business layer's extended variant and
        /// returns its string array; the series values are forwarded as received.
        /// </summary>
        private string[] GetNewVoucherNoEx(int iVoucherType, SeriesValues objSeriesValues, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetNewVoucherNoEx(iVoucherType, objSeriesValues, iCompId, iLoginId);
        }

        /// <summary>
        /// Batch definitions and series pairs are forwarded together with the session's company and
        /// login ids; this wrapper itself does no matching between the two arrays.
        /// </summary>
        private string[] GetNewBatchNo(BatchCodeGeneration[] arrBatchData, IdNamePair[] arrSeries, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetNewBatchNo(arrBatchData, arrSeries, iCompId, iLoginId);
        }

        /// <summary>
        /// To Get New VoucherNo
        /// </summary>
        /// <param name="iVoucherType">VoucherType</param>
        /// <param name="objSeriesValues">SeriesValues</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>string</returns>
        private string GetNewVoucherNo(int iVoucherType, SeriesValues objSeriesValues, string strSessionId)
        {
            // Returns the next number the business layer produces for the voucher type under the
            // given series values, for the session's company and login.
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetNewVoucherNo(iVoucherType, objSeriesValues, iCompId, iLoginId);
        }

        /// <summary>
        /// Deletes by voucher number; the log id is taken from the caller, not from the session,
        /// and the business layer's status object is returned as is.
        /// </summary>
        private VoucherDeleteStatus DeleteVoucher(int iVoucherType, string strVoucherNo, int iLogId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.DeleteVoucher(iVoucherType, strVoucherNo, iLogId, iCompId, iLoginId);
        }

        /// <summary>
        /// Deletes by header id instead of voucher number, going through the business layer's
        /// DeleteVoucherByIdWrapper with the same company, login and caller-supplied log id.
        /// </summary>
        private VoucherDeleteStatus DeleteVoucherById(int iVoucherType, int iHeaderId, int iLogId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.DeleteVoucherByIdWrapper(iVoucherType, iHeaderId, iLogId, iCompId, iLoginId);
        }

        /// <summary>
        /// Triggers come from the voucher wizard object of the settings layer, not from a
        /// Transactions object; AfterPostVoucher calls this when a posting arrives with no triggers
        /// from source 0.
        /// </summary>
        private VWVoucherTriggers[] LoadVoucherTriggers(int iVoucherType, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Focus.TranSettings.BL.VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadVoucherTriggers(iVoucherType, iCompId, iLoginId);
        }

        /// <summary>
        /// To RePost Vouchers
        /// </summary>
        /// <param name="objVoucherData">Vouchers</param>
        /// <param name="iLogId">LogId</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>int[]</returns>
        private int[] RePostVouchers(RePostData objVoucherData, int iLogId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            // Reposting tells the business object whether the session's licence is present, as
            // posting and authorising do, before handing over the voucher data and caller log id.
            objTran.bInfPresent = IsLicensePresent(strSessionId);
            return objTran.RePostVouchers(objVoucherData, iLogId, iCompId, iLoginId);
        }

        /// <summary>
        /// The business layer erases the data first; only afterwards is the company's entry dropped
        /// from lstLoadedVoucher.
        /// </summary>
        private void EraseAll(bool bOnlyTrans, bool bDelOrgInfo, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            ClassFactory.Instance.CreateTransactionObject().EraseAll(bOnlyTrans, bDelOrgInfo, iCompId, iLoginId);
            // The lock covers only the list removal, so the erase itself runs outside it.
            lock (thisLock)
            {
                for (int i = 0; i < lstLoadedVoucher.Count; i++)
                {
                    if (lstLoadedVoucher[i].ID == iCompId)
                    {
                        lstLoadedVoucher.RemoveAt(i);
                        // The loop stops at the first entry whose ID matches the company, so at
                        // most one entry is removed per call; stopping right after RemoveAt also
                        // avoids reading an index that the removal has shifted.
                        break;
                    }
                }
            }
        }

        private VoucherPostStatus PostVoucher(Focus.Transactions.DataStructs.Transaction objTrans, int iLogId, VWVoucherTriggers[] arrTriggers, bool bVersion, string strSessionId, ref string strError)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            CalendarType calType = GetCalType(strSessionId);
            // A caller log id of zero means none was given, so the session's log id is used
            // instead.
            if (iLogId == 0)
            {
                iLogId = GetLogId(strSessionId);
            }

            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            // SessionId and Triggers are stored on the business object because the threaded path
            // later reads them back from the event sender in ObjTran_VoucherSaved.
            objTran.SessionId = strSessionId;
            objTran.Triggers = arrTriggers;
            objTran.m_objCalType = calType;
            // EnteredBy is filled only when it is zero, so a voucher that already has a creator
            // keeps it, while ModifiedBy is always set to the current login.
            if (objTrans.Header.EnteredBy == 0)
            {
                objTrans.Header.EnteredBy = iLoginId;
            }
            objTrans.Header.ModifiedBy = iLoginId;
            TranSettings.BL.Preference objPref = new TranSettings.BL.Preference();
            objPref.m_objCalType = calType;
            CDID objInf = GetInf(strSessionId);
            // A missing licence info object is only logged; posting continues with the defaults
            // below.
            if (objInf == null)
            {
                FConvert.LogFile("CDID.log", strSessionId + " : NULL INF");
            }
            objTran.bInfPresent = IsLicensePresent(strSessionId);
            // With no licence info, COGS posting defaults to true; otherwise it follows the COGS
            // right in the licence's module rights.
            objTran.bCogsPostingInInf = (objInf != null ? objInf.ModulesRights.FARights.COGS : true);
            objTran.m_objCalType = calType;
            
            // Cache entries carry the company in ID and a VoucherFieldData in Tag. For company 5
            // posting voucher type 768, only an entry with ID 5 whose data has iVoucherType 768
            // matches, and only the first match is used.
            var lst = lstVouchersFieldSettings.Where(p => p.ID == iCompId &&
                (p.Tag as VoucherFieldData).iVoucherType == objTrans.Header.VoucherType).ToArray();
            if (lst.Length > 0)
            {
                // The business object receives the cached list objects themselves, so it starts
                // with the field layout already known for this company and voucher type.
                objTran.lstScreenCols = (lst[0].Tag as VoucherFieldData).lstScreenFlds;
                objTran.lstFooters = (lst[0].Tag as VoucherFieldData).lstFooterFlds;
                objTran.lstBodyFields = (lst[0].Tag as VoucherFieldData).lstBodyFlds;
                objTran.lstHeaderFields = (lst[0].Tag as VoucherFieldData).lstHeaderFlds;
            }

            VoucherPostStatus objStatus;
            bool bReturnImmediately = false;
            // For a threaded save the handler is attached before posting, so the business layer
            // can raise VoucherSaved once its background save completes.
            if (objTrans.Header.Flags.SaveInThread)
            {
                bReturnImmediately = true;
                objTran.VoucherSaved += new Transactions.BL.Transactions.VoucherSavedEventHandler(ObjTran_VoucherSaved);
            }
            // bVersion selects PostVoucherVersion instead of PostVoucher; both receive the same
            // company, login, log id and error reference.
            if (bVersion)
            {
                objStatus = objTran.PostVoucherVersion(objTrans, iLogId, iCompId, iLoginId, ref strError, false, false);
            }
            else
            {
                objStatus = objTran.PostVoucher(objTrans, iLogId, iCompId, iLoginId, ref strError, false, false, 0);
            }
            // When not threaded, the follow-up work runs here and its status is returned. When
            // threaded, the status from the post call is returned as is, and AfterPostVoucher runs
            // later from ObjTran_VoucherSaved.
            if (!bReturnImmediately)
            {
                objStatus = AfterPostVoucher(objTran, objTrans, iCompId, objStatus, iLogId, iLoginId, arrTriggers, strSessionId);
            }
            return objStatus;
        }

        /// <summary>
        /// Finishes a posting: it checks triggers, caches field settings, gathers authorisation
        /// details and mails, and fires voucher triggers. On a failed post it returns the status
        /// unchanged after the trigger check. It is called directly by PostVoucher or from the
        /// VoucherSaved handler.
        /// </summary>
        private VoucherPostStatus AfterPostVoucher(Transactions.BL.Transactions objTran, Focus.Transactions.DataStructs.Transaction objTrans, int iCompId, VoucherPostStatus objStatus, int iLogId, int iLoginId, VWVoucherTriggers[] arrTriggers, string strSessionId)
        {
            string sRemarks = string.Empty;
            if (objTrans.Header.Flags.SaveInThread)
            {
                // A new delegate for the same method and target compares equal to the one added in
                // PostVoucher, so this removes that subscription and the handler does not run
                // again for this object.
                objTran.VoucherSaved -= new Transactions.BL.Transactions.VoucherSavedEventHandler(ObjTran_VoucherSaved);
            }
            // Triggers are loaded here only for source 0 with none supplied; other sources with a
            // null array pass null on to CheckTriggers and FireVoucherTrigger.
            if (objTrans.Header.Source == 0 && arrTriggers == null)
            {
                arrTriggers = LoadVoucherTriggers(objTrans.Header.VoucherType, strSessionId);
            }
            var lstFieldsVoucher = lstVouchersFieldSettings.Where(p => p.ID == iCompId &&
               (p.Tag as VoucherFieldData).iVoucherType == objTrans.Header.VoucherType).ToArray();
            // CheckTriggers runs before the posted check, so it runs even for a posting that
            // failed.
            IdNamePair[] arrUser = objTran.CheckTriggers(objTrans, arrTriggers, iCompId, ref sRemarks);
            // On both paths objTran.SessionId equals strSessionId, because PostVoucher stored it
            // before posting.
            CDID objInf = GetInf(objTran.SessionId);
            bool bAllAuthorized = true;
            bool bTriggerDocSuspended = false;
            MessagesToUI eMessage = MessagesToUI.None;
            if (objStatus.Posted)
            {
                // When the cache has no entry yet for this company and voucher type, the lists the
                // business layer filled during posting are stored, provided at least one of the
                // four is non-empty. Later posts and loads then reuse them.
                if (lstFieldsVoucher.Length == 0)
                {
                    if (objTran.lstScreenCols.Count > 0 || objTran.lstBodyFields.Count > 0 ||
                        objTran.lstHeaderFields.Count > 0 || objTran.lstFooters.Count > 0)
                    {
                        VoucherFieldData objData = new VoucherFieldData();
                        objData.iVoucherType = objTrans.Header.VoucherType;
                        objData.lstScreenFlds = objTran.lstScreenCols;
                        objData.lstFooterFlds = objTran.lstFooters;
                        objData.lstHeaderFlds = objTran.lstHeaderFields;
                        objData.lstBodyFlds = objTran.lstBodyFields;
                        lstVouchersFieldSettings.Add(new IdNamePair() { ID = iCompId, Tag = objData });
                    }
                }
                // Any body row that is not Authorized clears bAllAuthorized; with no body rows it
                // stays true.
                for (int i = 0; i < objTrans.BodyData.Length; i++)
                {
                    if (objTrans.BodyData[i].AuthStatus != _AuthStatus.Authorized)
                    {
                        bAllAuthorized = false;
                    }
                }
                // An authorisation mail layout id above zero yields one pair per email, each with
                // that layout id in ID, the address in Name and the message in Tag. For layout 4
                // with two emails, AuthMails gets two entries, both with ID 4.
                if (objTran.AuthMail.LayoutId > 0)
                {
                    objStatus.AuthMails = new IdNamePair[objTran.AuthMail.Emails.Count];
                    for (int i = 0; i < objTran.AuthMail.Emails.Count; i++)
                    {
                        objStatus.AuthMails[i] = new IdNamePair() { ID = objTran.AuthMail.LayoutId, Name = objTran.AuthMail.Emails[i].EMailId, Tag = objTran.AuthMail.Emails[i].Message };
                    }
                }
            }
            else
            {
                return objStatus;
            }
            // The mask keeps the high byte of the voucher type: 0x0305 & 0xff00 gives 0x0300 and
            // qualifies, while 0x0405 gives 0x0400 and does not. The preference flag must also be
            // set.
            if (objTran.Preference.bUpdateMRNThruPurch && (objTrans.Header.VoucherType & 0xff00) == 0x0300)
            {
                // Only the first body row's links and authorisation status decide whether the MRN
                // update runs.
                if (objTrans.BodyData[0].Links != null && objTrans.BodyData[0].AuthStatus == _AuthStatus.Authorized)
                {
                    objTran.UpdateMRNFromPurch(objTrans, iLogId, iCompId, iLoginId);
                }
            }

            eMessage = MessagesToUI.None;
            // A status header id of zero falls back to the transaction header's id. The
            // inter-company flag is true when no licence info exists; otherwise it follows the
            // InterCompanyTransactions right.
            objTran.FireVoucherTrigger(objTrans, arrTriggers, arrUser, bAllAuthorized,
                 objStatus.HeaderId == 0 ? objTrans.Header.HeaderId : objStatus.HeaderId,
                 iLoginId, iLogId, iCompId, objStatus, objInf == null || objInf.ModulesRights.FARights.InterCompanyTransactions,
                 ref eMessage, ref bTriggerDocSuspended, ref sRemarks, true);
            // The trigger outcome is only returned through the status; nothing else here acts on
            // the message or the suspension flag.
            objStatus.TriggerMessage = eMessage;
            objStatus.TriggerDocSuspended = bTriggerDocSuspended;
            return objStatus;
        }

        /// <summary>
        /// Company, log id, triggers and session are read back from the business object that raised
        /// the event, and the login id from Header.ModifiedBy, which PostVoucher set to the
        /// session's login.
        /// </summary>
        void ObjTran_VoucherSaved(object sender, Transactions.BL.VoucherSavedEventArgs e)
        {
            e.PostStatus = AfterPostVoucher(sender as Transactions.BL.Transactions, e.Trans, (sender as Transactions.BL.Transactions).m_iCompId,
                e.PostStatus, (sender as Transactions.BL.Transactions).m_iLogId, e.Trans.Header.ModifiedBy, (sender as Transactions.BL.Transactions).Triggers, (sender as Transactions.BL.Transactions).SessionId);
            // The finished status is written into the event args and then pushed with the
            // transaction to the session through the SignalR hub.
            var sg = new SignalRHub();
            sg.MethodOfServerPassingObject((sender as Transactions.BL.Transactions).SessionId, e.Trans,e.PostStatus);
        }

        /// <summary>
        /// To Load Vouchers
        /// </summary>
        /// <param name="iVoucherType">VoucherType</param>
        /// <param name="iId">Id</param>
        /// <param name="objLoadUsing">LoadTransactionBy</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>Transaction</returns>
        private Focus.Transactions.DataStructs.Transaction LoadVoucherById(int iVoucherType, long iId, LoadTransactionBy objLoadUsing, int iCompanyId, string strSessionId, List<int> lst,bool bFromUI)
        {
            // A positive company id passed by the caller overrides the session's company; the
            // login id always comes from the session.
            int iCompId = iCompanyId > 0 ? iCompanyId : GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            var lstPrefExclusive = lstCompPref.Where(p => p.ID == iCompId);
            bool bCheckForDuplicacySettings = false;
            // The exclusive-lock preference is read from the business layer once per company and
            // cached as a bool in Tag. Company 3's first load queries it and adds an entry {3,
            // value}, and later loads reuse that value.
            if (lstPrefExclusive.Count() == 0)
            {
                bCheckForDuplicacySettings = objTran.IsPrefExclusiveLock(iCompId);
                lstCompPref.Add(new IdNamePair() { ID = iCompId, Tag = bCheckForDuplicacySettings });
            }
            else
            {
                bCheckForDuplicacySettings = (bool)lstPrefExclusive.ToArray()[0].Tag;
            }
            objTran.m_objCalType = GetCalType(strSessionId);
            // With the exclusive-lock preference on, the business object gets no loaded-vouchers
            // list; otherwise it gets the caller's list.
            objTran.m_lstLoadedVouchers = bCheckForDuplicacySettings ? null : lst;
            return objTran.LoadVoucherById(iVoucherType, iId, objLoadUsing, iCompId, iLoginId, bFromUI, false, true);
        }

        private IdNamePair GetMasterValues(int iMasterTypeId, int iMasterId, int iFieldId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetMasterValues(iMasterTypeId, iMasterId, iFieldId, iCompId);
        }

        private string GetMasterName(int iMasterTypeId, int iMasterId, int iLangId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetMasterName(iMasterTypeId, iMasterId, iLangId, iCompId);
        }

        private Focus.Transactions.DataStructs.Transaction LoadVoucher(int iVoucherType, string strVoucherNo, int iCompanyId, bool bProcess, string strSessionId, List<int> lst, bool bFromUI)
        {
            // A positive company id both replaces the session's company and forces login id 1;
            // with zero or less, both come from the session.
            int iCompId = iCompanyId > 0 ? iCompanyId : GetCompanyId(strSessionId),
            iLoginId = iCompanyId > 0 ? 1 : GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            // Same once-per-company exclusive-lock cache as LoadVoucherById, sharing the same
            // lstCompPref entries.
            var lstPrefExclusive = lstCompPref.Where(p => p.ID == iCompId);
            bool bCheckForDuplicacySettings = false;
            if (lstPrefExclusive.Count() == 0)
            {
                bCheckForDuplicacySettings = objTran.IsPrefExclusiveLock(iCompId);
                lstCompPref.Add(new IdNamePair() { ID = iCompId, Tag = bCheckForDuplicacySettings });
            }
            else
            {
                bCheckForDuplicacySettings = (bool)lstPrefExclusive.ToArray()[0].Tag;
            }
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_lstLoadedVouchers = bCheckForDuplicacySettings ? null : lst;
            var arrVoucherFieldSettings = lstVouchersFieldSettings.Where(p => p.ID == iCompId &&
                 (p.Tag as VoucherFieldData).iVoucherType == iVoucherType).ToArray();
            // A cached field layout for this company and voucher type is handed to the business
            // object before loading.
            if (arrVoucherFieldSettings.Length > 0)
            {
                objTran.lstScreenCols = (arrVoucherFieldSettings[0].Tag as VoucherFieldData).lstScreenFlds;
                objTran.lstFooters = (arrVoucherFieldSettings[0].Tag as VoucherFieldData).lstFooterFlds;
                objTran.lstBodyFields = (arrVoucherFieldSettings[0].Tag as VoucherFieldData).lstBodyFlds;
                objTran.lstHeaderFields = (arrVoucherFieldSettings[0].Tag as VoucherFieldData).lstHeaderFlds;
            }
            else
            {
                // With no cache entry the four lists are emptied, so the load starts with no field
                // layout and no settings from another voucher type.
                objTran.lstScreenCols.Clear();
                objTran.lstFooters.Clear();
                objTran.lstBodyFields.Clear();
                objTran.lstHeaderFields.Clear();
            }
            Focus.Transactions.DataStructs.Transaction objTrans = objTran.LoadVoucher(iVoucherType, strVoucherNo, iCompId, iLoginId, bFromUI);
            // ProcessAfterLoading runs only when the caller asks for it, and its result replaces
            // the loaded transaction.
            if (bProcess)
            {
                objTrans = objTran.ProcessAfterLoading(objTrans);
            }
            return objTrans;
        }

        /// <summary>
        /// Returns the cheque series definition for the given master id in the session's company.
        /// </summary>
        private ChequeSeriesDefinition GetChequeSeriesDetails(int iMasterId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetChequeSeriesDetails(iMasterId, iCompId);
        }

        /// <summary>
        /// Unlike most wrappers here, no calendar type is set before the business call; only the
        /// company id is resolved.
        /// </summary>
        private IdNamePair[] LoadChequeDetails(int iAccountId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            return ClassFactory.Instance.CreateTransactionObject().LoadChequeDetails(iAccountId, iCompId);
        }

        private bool SaveChequeSeries(ChequeSeriesDefinition objChequeSeries, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.SaveChequeSeries(objChequeSeries, iCompId);
        }

        /// <summary>
        /// Goes through a QueryGenerator from a different business namespace rather than a
        /// Transactions object, checking the cheque number for the given bank account within the
        /// session's company.
        /// </summary>
        private int CheckSeriesNumber(string sChequeNumber, int iBankAc, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            return new RD.BL.QueryGenerator().CheckSeriesNumber(sChequeNumber, iBankAc, iCompId);
        }

        /// <summary>
        /// Records a cancelled cheque number against the account for the session's company and
        /// returns the business layer's result.
        /// </summary>
        private bool SaveCancelledCheque(int iAccountId, string sChequeNumber, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.SaveCancelledCheque(iAccountId, sChequeNumber, iCompId);
        }

        /// <summary>
        /// Deletes the cheque series with the given master id in the session's company.
        /// </summary>
        private bool DeleteChequeSeries(int iMasterId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.DeleteChequeSeries(iMasterId, iCompId);
        }

        /// <summary>
        /// The login id here comes from the caller's argument, not the session; only the company
        /// and calendar type come from the session.
        /// </summary>
        private string SaveTransHomeCustomization(int iVoucherType, int iViewId, int iLoginId, GridFieldInfo[] arrTransData, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.SaveTransHomeCustomization(iVoucherType, iViewId, iLoginId, arrTransData, iCompId);
        }

        /// <summary>
        /// Reads the stored home customisation for the voucher id in the session's company.
        /// </summary>
        private IdNamePair[] GetTransHomeCustomization(int iVoucherId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.GetTransHomeCustomization(iVoucherId, iCompId);
        }

        /// <summary>
        /// Paging values and filter conditions are passed through, and iTotalRows is filled by
        /// reference by the business layer for the caller's pager.
        /// </summary>
        private GridFieldDetail CopyDocGetVoucherData(int iCurrentPage, int iRecordsPerPage, int iVoucherType, ref int iTotalRows, Common.DataStructs.AdvanceFilterQuery[] arrFilterCondition, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            return objTran.CopyDocGetVoucherData(iCurrentPage, iRecordsPerPage, iVoucherType, ref iTotalRows, arrFilterCondition, iLoginId, iCompId);
        }

        /// <summary>
        /// To Authorize Voucher
        /// </summary>
        /// <param name="objTrans">Transaction</param>
        /// <param name="arrAuthData">AuthData[]</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>IdNamePair[]</returns>
        private IdNamePair[] AuthorizeVoucher(Focus.Transactions.DataStructs.Transaction objTrans, AuthData[] arrAuthData, string strSessionId)
        {
            string sRemarks = string.Empty;
            // A null or empty authorisation array returns null, not an empty array, and no
            // business object is created.
            if (arrAuthData == null || arrAuthData.Length == 0)
            {
                return null;
            }
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_iCompId = iCompId;
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.bInfPresent = IsLicensePresent(strSessionId);

            List<IdNamePair> lstIdNamePairs = new List<IdNamePair>();
            IdNamePair idNamePairTemp = new IdNamePair();
            // The node id used is that of the last authorisation entry; the first pair holds the
            // Authorize result in Tag.
            idNamePairTemp.Tag = objTran.Authorize(objTrans, arrAuthData, arrAuthData[arrAuthData.Length - 1].NodeId, iLoginId, 
                iCompId, ref sRemarks,"");
            lstIdNamePairs.Add(idNamePairTemp);

            // When a mail layout is set, only the first email's address and message are returned.
            // With layout 7 and two trigger mails, the result has four pairs: result, mail, then
            // the two trigger mails.
            if (objTran.AuthMail.LayoutId > 0)
            {
                idNamePairTemp = new IdNamePair();
                //Email Management
                idNamePairTemp.ID = objTran.AuthMail.LayoutId;
                idNamePairTemp.Name = objTran.AuthMail.Emails[0].EMailId;
                idNamePairTemp.Tag = objTran.AuthMail.Emails[0].Message;
                lstIdNamePairs.Add(idNamePairTemp);
            }
            if(objTran.lstSendTriggerMail.Count> 0)
            {
                lstIdNamePairs.AddRange(objTran.lstSendTriggerMail);
            }           
            return lstIdNamePairs.ToArray();
        }

        /// <summary>
        /// This overload takes header ids and remarks and returns the business layer's pair; the
        /// string overload below takes no remarks and returns nothing.
        /// </summary>
        private IdNamePair AuthorizeVouchers(int iVoucherType, int[] arrHeaderId, string sRemarks, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_iCompId = iCompId;
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.bInfPresent = IsLicensePresent(strSessionId);
            return objTran.AuthorizeVouchers(iVoucherType, arrHeaderId, sRemarks, iLoginId, iCompId, "");
        }

        private void AuthorizeVouchers(int iVoucherType, string[] arrHeaderId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.bInfPresent = IsLicensePresent(strSessionId);
            objTran.AuthorizeVouchers(iVoucherType, arrHeaderId, iLoginId, iCompId, "");
        }

        /// <summary>
        /// Unlike the authorise wrappers, the reject wrappers do not set the licence flag on the
        /// business object.
        /// </summary>
        private void RejectVouchers(int iVoucherType, int[] arrHeaderId, string sRemarks, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.RejectVouchers(iVoucherType, arrHeaderId, sRemarks, iLoginId, iCompId,"");
        }

        /// <summary>
        /// This overload takes string ids and no remarks; it otherwise matches the int overload
        /// above.
        /// </summary>
        private void RejectVouchers(int iVoucherType, string[] arrHeaderId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.RejectVouchers(iVoucherType, arrHeaderId, iLoginId, iCompId, "");
        }

        /// <summary>
        /// Stops vouchers by int ids for the session's company and login, returning nothing to the
        /// caller.
        /// </summary>
        private void StopVouchers(int iVoucherType, int[] arrVouchers, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.StopVouchers(iVoucherType, arrVouchers, iLoginId, iCompId, "");
        }
        
        /// <summary>
        /// Same as the int overload, taking string ids.
        /// </summary>
        private void StopVouchers(int iVoucherType, string[] arrVouchers, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.StopVouchers(iVoucherType, arrVouchers, iLoginId, iCompId, "");
        }

        /// <summary>
        /// The caller supplies the log id, and the suspension is always tagged with
        /// VoucherSource.API; one status is returned per the business layer's result.
        /// </summary>
        private VoucherPostStatus[] SuspendVouchers(int iVoucherType, int[] arrHeaderId, int iLogId,string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            return objTran.SuspendVouchers(iVoucherType, arrHeaderId, iLogId, iLoginId, iCompId, VoucherSource.API);
        }

        /// <summary>
        /// Asks the business layer whether the tag of the given type may change to the new tag id
        /// in the session's company.
        /// </summary>
        private bool CanChangeTag(byte iTagType, int iNewTagId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            return objTran.CanChangeTag(iTagType, iNewTagId, iCompId);
        }

        /// <summary>
        /// Changes the tag from the old id to the new one, passing the session's login as well as
        /// company.
        /// </summary>
        private bool ChangeTag(byte iTagType, int iNewTagId, int iOldTagId, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            return objTran.ChangeTag(iTagType, iNewTagId, iOldTagId, iLoginId, iCompId);
        }

        /// <summary>
        /// Evaluates the filter conditions against the given transaction through GetConditions;
        /// bNodeOnly is forwarded unchanged.
        /// </summary>
        private bool[] CheckTransaction(AdvanceFilterQuery[] arrAdvFilterQuery, Focus.Transactions.DataStructs.Transaction oTranData, bool bNodeOnly, string strSessionId)
        {
            int iCompId = GetCompanyId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            return objTran.GetConditions(oTranData, arrAdvFilterQuery, iCompId, bNodeOnly);
        }

        /// <summary>
        /// Reject Voucher
        /// </summary>
        /// <param name="objTrans">Transaction</param>
        /// <param name="arrAuthData">AuthData[]</param>
        /// <param name="strSessionId">SessionId</param>
        private void RejectVoucher(Focus.Transactions.DataStructs.Transaction objTrans, AuthData[] arrAuthData, string strSessionId)
        {
            // Nothing happens for a null or empty authorisation array; otherwise the first entry's
            // node id is used, whereas AuthorizeVoucher uses the last.
            if (arrAuthData == null || arrAuthData.Length == 0)
            {
                return;
            }
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.RejectVoucher(objTrans, arrAuthData, arrAuthData[0].NodeId, iLoginId, iCompId, "");
        }

        /// <summary>
        /// Mirrors RejectVoucher: it returns early on missing authorisation data and stops the
        /// voucher at the first entry's node id.
        /// </summary>
        private void StopVoucher(Focus.Transactions.DataStructs.Transaction objTrans, AuthData[] arrAuthData, string strSessionId)
        {
            if (arrAuthData == null || arrAuthData.Length == 0)
            {
                return;
            }
            int iCompId = GetCompanyId(strSessionId), iLoginId = GetLoginId(strSessionId);
            Transactions.BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_objCalType = GetCalType(strSessionId);
            objTran.m_iCompId = iCompId;
            objTran.StopVoucher(objTrans, arrAuthData, arrAuthData[0].NodeId, iLoginId, iCompId, "");
        }
    }
}
