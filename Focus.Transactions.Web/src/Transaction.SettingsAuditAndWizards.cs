/*
 * Thin service-side wrappers that turn a session id into a company id and, where needed, a login
 * id and calendar type, then pass each request to a business-layer object made by
 * ClassFactory.Instance. Most methods follow one path: resolve the company from the session,
 * create a fresh VoucherWiz, Transactions, Preference, Calendar or VoucherPopups object, set
 * either its m_objCalType or its m_iCompId, and return the business call's result unchanged. No
 * business object is kept between calls. The only shared state touched is lstLoadedVoucher, which
 * UnloadVoucher edits under thisLock. ImportVoucherWizard is the one method with logic of its own:
 * it compares imported voucher settings with the company's stored settings, field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using System.Security.Cryptography;
using Focus.Common;
using Focus.TranSettings.DataStructs;
using System.Data.SqlClient;
using Focus.TranSettings.BL;
using Preference = Focus.TranSettings.BL.Preference;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.RD.BL;
using Focus.QC.BL;
using Focus.Masters.DataStructs;
using Focus.Common.BL;
using Focus.QC.DataStructs;
using System.ServiceModel;
using System.Data.Common;

namespace Focus.Transactions.Web
{
    public partial class Transaction : ITransaction, ISessionMgmt
    {
        #region Normal Begin here

        #region Voucher and screen settings
        /// <summary>
        /// Reads a voucher settings file. When the file holds VWVoucherSettings, it loads the
        /// company's stored settings for the same voucher type so the two field lists can be
        /// compared. Every path returns an empty string, including when the file does not import or
        /// no stored settings come back.
        /// </summary>
        private string ImportVoucherWizard(string strFileName, string strSessionId)
        {
            // Receives any error text from LoadVoucherSettings through its ref argument.
            string strErrorMessage = string.Empty;
            int iCompanyId = GetCompanyId(strSessionId);
            // Each call gets a new wizard object, so nothing loaded here survives into other
            // requests.
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            // The calendar type is set on the wizard before the load call, so the load uses the
            // session's calendar type.
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            // Working array. Each time a stored field has no counterpart in the import, it is set
            // to a one-longer copy of the imported list with that stored field on the end.
            VWVoucherFields[] objScreenFields = null;
            // The import returns null when the file does not deserialize to VWVoucherSettings. The
            // stored settings are then not loaded, and the null checks below skip the merge.
            VWVoucherSettings objVoucherSettings = Common.DataStructs.ExportImport.Import(strFileName, typeof(VWVoucherSettings)) as VWVoucherSettings;
            //This method is to add missing fields if newly added
            VWVoucherSettings objSaveSettings = objVoucherSettings != null ? objVoucherWiz.LoadVoucherSettings(objVoucherSettings.VoucherType, iCompanyId, ref strErrorMessage) : null;
            // i and j are declared outside the loops because j is read after the inner loop ends
            // to tell whether a match was found.
            int i = 0;
            int j = 0;

            // The screen-field merge is skipped when either settings object is null or when the
            // stored settings carry no screen fields.
            if (objSaveSettings != null && objVoucherSettings != null && objSaveSettings.ScreenFields != null)
            {
                // Example: stored fields are [Qty in the body, Date in the header] and imported
                // fields are [Qty in the body]. For i=0, Qty matches at j=0, the loop breaks, and
                // 0 is not the length 1. For i=1, Date finds no match, j ends at 1, and the
                // working array becomes [Qty, Date].
                for (i = 0; i < objSaveSettings.ScreenFields.Length; i++)
                {
                    for (j = 0; j < objVoucherSettings.ScreenFields.Length; j++)
                    {
                        // A field matches only when both its name and its bBody flag agree. A
                        // field of the same name in the header and in the body therefore counts as
                        // two distinct fields.
                        if (objVoucherSettings.ScreenFields[j].sFieldName == objSaveSettings.ScreenFields[i].sFieldName && objVoucherSettings.ScreenFields[j].bBody == objSaveSettings.ScreenFields[i].bBody)
                        {
                            // Stopping here leaves j below the array length, which marks the
                            // stored field as already present.
                            break;
                        }
                    }

                    // j reaches the array length only when the inner loop ran to the end without a
                    // break, meaning this stored field has no counterpart in the import.
                    if (j == objVoucherSettings.ScreenFields.Length)
                    {
                        // The working array starts from the imported screen-field list each time a
                        // missing field is found.
                        objScreenFields = objVoucherSettings.ScreenFields;
                        // Array.Resize allocates a new array one element longer, copies the
                        // existing entries into it, and points objScreenFields at the new array.
                        Array.Resize(ref objScreenFields, objVoucherSettings.ScreenFields.Length + 1);
                        // The missing stored field goes into the new last slot.
                        objScreenFields[objScreenFields.Length - 1] = objSaveSettings.ScreenFields[i];
                    }
                }
            }

            // The same merge runs for VoucherFields, with the same name-and-bBody match, and it
            // reuses objScreenFields as its working array.
            if (objSaveSettings != null && objVoucherSettings != null && objSaveSettings.VoucherFields != null)
            {
                for (i = 0; i < objSaveSettings.VoucherFields.Length; i++)
                {
                    for (j = 0; j < objVoucherSettings.VoucherFields.Length; j++)
                    {
                        if (objVoucherSettings.VoucherFields[j].sFieldName == objSaveSettings.VoucherFields[i].sFieldName && objVoucherSettings.VoucherFields[j].bBody == objSaveSettings.VoucherFields[i].bBody)
                        {
                            break;
                        }
                    }

                    if (j == objVoucherSettings.VoucherFields.Length)
                    {
                        objScreenFields = objVoucherSettings.VoucherFields;
                        Array.Resize(ref objScreenFields, objVoucherSettings.VoucherFields.Length + 1);
                        objScreenFields[objScreenFields.Length - 1] = objSaveSettings.VoucherFields[i];
                    }
                }
            }

            // The empty string is returned whether or not any fields were missing and whatever
            // LoadVoucherSettings wrote into the error text.
            return string.Empty;
        }

        /// <summary>
        /// Returns the wizard's master list for the session's company. Only the company id is
        /// passed as an argument; the calendar type travels on the wizard object.
        /// </summary>
        private IdNamePair[] LoadMaster(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadMaster(iCompanyId);
        }

        /// <summary>
        /// Loads the document masters for one voucher type, scoped to the company of the session.
        /// </summary>
        private VWDocument LoadDocumentMasters(int iVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadDocumentMasters(iVoucherType, iCompanyId);
        }

        /// <summary>
        /// Passes both menu ids to the wizard unchanged, together with the company. The returned
        /// string is the wizard's result as is.
        /// </summary>
        private string MenuIndexUpdate(int iSelectedMenuId, int iReplaceMenuId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.MenuIndexUpdate(iSelectedMenuId, iReplaceMenuId, iCompanyId);
        }
        /// <summary>
        /// Resolves the company, the login and the calendar type from the session, then asks the
        /// wizard for the default layouts that match the given input for that company.
        /// </summary>
        private IdNamePair[] LoadDefaultLayoutForVoucher(LayoutFromMasterInput objLayoutFromMasterInput, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            GetLoginId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.LoadDefaultLayoutsForVoucher(objLayoutFromMasterInput, iCompanyId);
        }
        /// <summary>
        /// Unlike most wrappers here, this one sends both the login id and the company id to the
        /// business call, along with a fixed false as the third argument.
        /// </summary>
        private bool EnableWMS(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            // The login id goes first and the company id second, the reverse of the order the two
            // are resolved in.
            return objVoucherWiz.EnableWMS(iLoginId, iCompanyId, false);
        }
        #endregion
        /// <summary>
        /// The two LoadPartialTrans overloads differ only in how the body ids arrive, as plain ints
        /// or as IdNamePair entries. Both run the same session lookups and call
        /// LoadPartialTransaction with the company id last.
        /// </summary>
        private DataStructs.Transaction LoadPartialTrans(int[] arrBodyId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.LoadPartialTransaction(arrBodyId, iCompanyId);
        }
        /// <summary>
        /// IdNamePair overload; the steps are the same as in the int[] version, and overload
        /// resolution picks the business method by the array type.
        /// </summary>
        private DataStructs.Transaction LoadPartialTrans(IdNamePair[] arrBodyId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.LoadPartialTransaction(arrBodyId, iCompanyId);
        }
        /// <summary>
        /// Forwards the base and link voucher types and the base transaction id, which is a long,
        /// followed by the company id.
        /// </summary>
        private IdNamePair[] GetLinkTransactionId(int iBaseVT, int iLinkVT, long iBaseTrans, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            return objTrans.GetLinkTransactionId(iBaseVT, iLinkVT, iBaseTrans, iCompanyId);
        }
        /// <summary>
        /// Drops loaded-voucher bookkeeping for one company from the shared lstLoadedVoucher list.
        /// Entries are keyed by an ID equal to a company id and may carry a List&lt;int&gt; of
        /// header ids in Tag. A header id of 0 removes the company's whole entry; any other header
        /// id is removed only from that company's Tag list.
        /// </summary>
        private void UnloadVoucher(int iHeaderId, string strSessionId, int iCompanyId)
        {
            // A positive iCompanyId is used as given; zero or a negative value falls back to the
            // session's company. For example, iCompanyId 0 with a session for company 7 unloads
            // from the entry whose ID is 7.
            int iUnloadCompanyId = iCompanyId > 0 ? iCompanyId : GetCompanyId(strSessionId);
            // lstLoadedVoucher and the lists in its Tag values are shared across calls, so every
            // scan and change here happens under thisLock.
            lock (thisLock)
            {
                // Header id 0 means unload the company's entry as a whole.
                if (iHeaderId == 0)
                {
                    for (int i = 0; i < lstLoadedVoucher.Count; i++)
                    {
                        if (lstLoadedVoucher[i].ID == iUnloadCompanyId)
                        {
                            // Only the first entry with this ID is removed. The break ends the
                            // scan right away, so the element that shifts into index i after
                            // RemoveAt is never examined.
                            lstLoadedVoucher.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    // For any other header id, find the company's entry and drop just that header
                    // from its list.
                    for (int i = 0; i < lstLoadedVoucher.Count; i++)
                    {
                        if (lstLoadedVoucher[i].ID == iUnloadCompanyId)
                        {
                            // The as cast yields null when Tag is null or is not a List<int>, and
                            // then nothing is removed. List.Remove deletes only the first
                            // occurrence of the header id and does nothing when it is absent.
                            if ((lstLoadedVoucher[i].Tag as List<int>) != null)
                            {
                                (lstLoadedVoucher[i].Tag as List<int>).Remove(iHeaderId);
                            }
                            // The scan stops at the first matching company whether or not a header
                            // id was actually removed.
                            break;
                        }
                    }
                }
            }
        }
        #region performance
        /// <summary>
        /// Sets m_iCompId rather than the calendar type, and passes the whole transaction with both
        /// the company id and the login id to the credit check.
        /// </summary>
        private IdNamePair[] CheckCreditLimit(DataStructs.Transaction objTrans, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            int iLoginId = GetLoginId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.CheckCreditLimit(objTrans, iCompanyId, iLoginId);
        }

        /// <summary>
        /// Unlike its neighbours, this method sets both m_iCompId and m_objCalType on the business
        /// object before the call.
        /// </summary>
        private decimal GetCreditLimitRemaining(int iAccount, int iFATag, int iDate, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            objTrn.m_objCalType = GetCalType(strSession);
            // The business call takes account, date, FA tag and company in that order, so iDate is
            // passed before iFATag, the reverse of this method's own parameter order.
            return objTrn.GetCreditLimitRemaining(iAccount, iDate, iFATag, iCompanyId);
        }

        /// <summary>
        /// Forwards the bank, the cheque number and the bCallFromPmt flag unchanged; only m_iCompId
        /// is set on the business object.
        /// </summary>
        private bool CanReturnCheque(int iBank, string strCheque, bool bCallFromPmt, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.CanReturnCheque(iBank, strCheque, bCallFromPmt, iCompanyId);
        }


        private int GetMasterNameFieldId(int iMasterTypeId, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            // The field name is fixed to "sName", so the lookup always asks for that named field
            // of the given master type.
            return objTrn.GetMasterNameFieldId(iMasterTypeId, iCompanyId, "sName");
        }

        /// <summary>
        /// A public member that sends the body ids and the company id straight through and returns
        /// the business layer's array as is.
        /// </summary>
        public int[] GetVoucherDates(int[] arrBodyIds, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.GetVoucherDates(arrBodyIds, iCompanyId);
        }
        #endregion
        #region Foreign Currency
        /// <summary>
        /// The department, currency, default local currency, date and time are forwarded in the
        /// same order, with the company id appended last.
        /// </summary>
        private decimal GetExchRateForLocalCurr(int iDepId, int iCurrencyId, int iDefLocalCurrency, int iDate, int iTime, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.GetExchRateForLocalCurr(iDepId, iCurrencyId, iDefLocalCurrency, iDate, iTime, iCompanyId);
        }
        #endregion
        #region GIT
        /// <summary>
        /// Checks a carton id against the company's data and returns the business layer's
        /// CartonStatus unchanged.
        /// </summary>
        private CartonStatus CheckValidCarton(string strCartonId, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.CheckValidCarton(strCartonId, iCompanyId);
        }
        #endregion
        #region GIT
        /// <summary>
        /// The outward and inward carton lookups have the same shape: carton id plus company id in,
        /// transaction body rows out.
        /// </summary>
        private TransBody[] GetDataForOutwardCarton(string strCartonId, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.GetDataForOutwardCarton(strCartonId, iCompanyId);
        }
        #endregion
        #region GIT
        /// <summary>
        /// This is the inward counterpart of the outward lookup above; only the business method
        /// differs.
        /// </summary>
        private TransBody[] GetDataForInwardCarton(string strCartonId, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.GetDataForInwardCarton(strCartonId, iCompanyId);
        }
        #endregion
        #region  //condition checking
        /// <summary>
        /// Saves the whole hold-stock array in one business call; the returned string comes back
        /// unchanged.
        /// </summary>
        private string SaveHoldStock(HoldStock[] arrHoldStock, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.SaveHoldStock(arrHoldStock, iCompanyId);
        }
        #endregion
        /// <summary>
        /// Loads hold-stock rows that match the input object for the session's company.
        /// </summary>
        private HoldStock[] LoadHoldStock(HoldStockInput objInput, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.LoadHoldStock(objInput, iCompanyId);
        }
        /// <summary>
        /// Sends the id/name status pairs as one batch, together with the company id.
        /// </summary>
        private string UpdateHoldStatus(IdNamePair[] arrHoldStatus, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTrn = ClassFactory.Instance.CreateTransactionObject();
            objTrn.m_iCompId = iCompanyId;
            return objTrn.UpdateHoldStatus(arrHoldStatus, iCompanyId);
        }
        private string GetEmailIds(int iUserId, int iVendor, string strSession)
        {
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_iCompId = iCompanyId;
            // The business call accepts an array of user ids, so the single iUserId is wrapped in
            // a one-element array.
            return objTran.GetEmailIds(new int[] { iUserId }, iVendor, iCompanyId);
        }

        private IdNamePair[] GetDefaultEmails(int iUserId, string strSessionId)
        {
            // This lookup goes through the voucher wizard rather than the Transactions object,
            // with the calendar type set on the wizard.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            return objVoucherWiz.GetDefaultEmails(iUserId, iCompanyId);
        }
        #region CreditLimit
        /// <summary>
        /// to check if overdue bills exist
        /// </summary>
        /// <param name="iAccount">Account Id</param>
        /// <param name="iFATag">FA tag(only in sales sub-ledger)</param>
        /// <param name="iDate">date</param>
        /// <param name="strSession">Session Id</param>
        /// <returns>returns Days overdue in days </returns>
        private IdNamePair[] CheckOverdueBills(int iAccount, int iFATag, int iDate, string strSession)
        {
            // Only the company id comes from the session; the account, FA tag and date are passed
            // as given, in that order.
            int iCompanyId = GetCompanyId(strSession);
            BL.Transactions objTran = ClassFactory.Instance.CreateTransactionObject();
            objTran.m_iCompId = iCompanyId;
            return objTran.CheckOverdueBills(iAccount, iFATag, iDate, iCompanyId);
        }
        #endregion
        #region
        /// <summary>
        /// Selecting fixed assests tag or not 
        /// </summary>
        /// <param name="iTag"></param>
        /// <param name="strSession"></param>
        /// <returns></returns>
        private bool CheckFixedAssestsTagUsed(int iTag, string strSession)
        {
            // Uses the preference business object, which carries the session's calendar type, to
            // test the tag for the company.
            int iCompanyId = GetCompanyId(strSession);
            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSession);
            return objPref.CheckFixedAssestsTagUsed(iTag, iCompanyId);
        }
        #endregion

        #region Manage Recent Items
        /// <summary>
        /// Get Recent Items
        /// </summary>
        /// <param name="iLanguageId">Language Id</param>
        /// <param name="strSessionId">strSessionId</param>
        /// <returns>RecentItem Array</returns>
        private RecentItem[] GetRecentItems(int iLanguageId, string strSessionId)
        {
            // Recent items are fetched for the requested language and the session's company.
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPrefBL = ClassFactory.Instance.CreatePreferenceObject();
            objPrefBL.m_objCalType = GetCalType(strSessionId);
            return objPrefBL.GetRecentItems(iLanguageId, iCompanyId);
        }
        #endregion

        #region Calendar
        /// <summary>
        /// The calendar methods set the calendar type on a fresh Calendar object and resolve the
        /// company id inline as the last argument.
        /// </summary>
        private string SaveCalendar(CalendarMaster CalMastar, string strSession)
        {
            Calendar objcalendar = ClassFactory.Instance.CreateCalendarObject();
            objcalendar.m_objCalType = GetCalType(strSession);
            return objcalendar.SaveCalendar(CalMastar, GetCompanyId(strSession));
        }

        /// <summary>
        /// Returns the id/name list of calendars defined for the company.
        /// </summary>
        private IdNamePair[] LoadCalendarInfomation(string strSession)
        {
            Calendar objcalendar = ClassFactory.Instance.CreateCalendarObject();
            objcalendar.m_objCalType = GetCalType(strSession);
            return objcalendar.LoadCalendarInfomation(GetCompanyId(strSession));
        }
        /// <summary>
        /// Loads one calendar by id for the session's company.
        /// </summary>
        private CalendarMaster LoadCalendar(int iCalendarId, string strSession)
        {
            Calendar objcalendar = ClassFactory.Instance.CreateCalendarObject();
            objcalendar.m_objCalType = GetCalType(strSession);
            return objcalendar.LoadCalendar(iCalendarId, GetCompanyId(strSession));
        }
        /// <summary>
        /// Deletes one calendar by id; the boolean comes straight from the Calendar object.
        /// </summary>
        private bool DeleteCalendar(int iCalendarID, string strSession)
        {
            Calendar objcalendar = ClassFactory.Instance.CreateCalendarObject();
            objcalendar.m_objCalType = GetCalType(strSession);
            return objcalendar.DeleteCalendar(iCalendarID, GetCompanyId(strSession));
        }

        /// <summary>
        /// Forwards the date range and the shift flag unchanged; the company id is resolved as the
        /// final argument.
        /// </summary>
        private ListofHolidays[] GetHolidayList(int iCalendarID, int iStartDate, int iEndDate, bool bIsShiftRequired, string strSession)
        {
            Calendar objcalendar = ClassFactory.Instance.CreateCalendarObject();
            objcalendar.m_objCalType = GetCalType(strSession);
            return objcalendar.GetHolidayList(iCalendarID, iStartDate, iEndDate, bIsShiftRequired, GetCompanyId(strSession));
        }

        #endregion

        /// <summary>
        /// Object method to get a list of reservation details
        /// </summary>
        /// <param name="objReservations"> null, can use the specified parameters</param>
        /// <param name="objResPrefVWSettings"> null, can use the specified parameters</param>
        /// <param name="iInvTag">pass MIN_INT if stock availablity </param>
        /// <param name="bFilterOnInvTag">Set null, if no need to filter data on InvTag</param>
        /// <param name="bFilterOnDueDate">flag to filter data on Vourcher Due date</param>
        /// <param name="iHeaderID">>Used to exclude the voucher when saving in edit mode</param>
        /// <param name="iDate">Used to filter out expired reservation data during check for brk based RSM</param>
        /// /// <param name="objResCallType">Enum type used to pass info about from where GetReservationDetails() is getting called</param>
        /// <param name="iErrorNo">pass by reference - error no</param>
        /// <param name="strErrorMsg">pass by reference - error desc</param>
        /// <returns>Reservation Details list </returns>
        public List<Reservations> GetReservationDetails(Reservations[] objReservations, ResPrefVWSettings objResPrefVWSettings, int iInvTag, bool? bFilterOnInvTag, bool bFilterOnDueDate, int iHeaderId, int iDate, ResCallType objResCallType, ref int iErrorNo, ref string strErrorMsg, string strSessionId)
        {
            // The company id is inserted between bFilterOnDueDate and iHeaderId, where the
            // business call expects it. The ref error number and message are passed through, so
            // the caller sees whatever the business layer set in them.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.GetReservationDetails(objReservations
                                                                , objResPrefVWSettings
                                                                , iInvTag
                                                                , bFilterOnInvTag
                                                                , bFilterOnDueDate
                                                                , iCompanyId
                                                                , iHeaderId
                                                                , iDate
                                                                , objResCallType
                                                                , ref iErrorNo
                                                                , ref strErrorMsg);
        }

        /// <summary>
        /// Object method to get a list of reservation details for the parameter product and warehouse combo
        /// </summary>
        /// <param name="objReservations"> pass the details of PID and WID</param>
        /// <param name="iErrorNo">pass by reference - error no</param>
        /// <param name="strErrorMsg">pass by reference - error desc</param>
        /// <returns>Reservation details bof all clauses matching PID,WID</returns>
        public Reservations[] GetProductDetailsForReserveStock(Reservations[] objReservations, ref int iErrorNo, ref string strErrorMsg, string strSessionId)
        {
            // Uses the reservation popups object with the session's calendar type; the
            // reservations array is passed as given with the company id.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.GetProductDetailsForReserveStock(objReservations, iCompanyId);
        }

        /// <summary>
        /// Method to delete reservations with reference to a date
        /// </summary>
        /// <param name="iDate">date till which the reservation details are to be considered</param>
        /// <param name="iErrorNo">pass by reference - error no</param>
        /// <param name="strErrorMsg">pass by reference - error desc</param>
        /// <returns>>Number of reservations deleted, else return 0</returns>
        public int DeleteReservationWithDate(int iDate, ref int iErrorNo, ref string strErrorMsg, string strSessionId)
        {
            // The error number and message are forwarded by ref ahead of the company id, matching
            // the business call's order. The count it returns is passed back unchanged.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.DeleteReservationWithDate(iDate, ref iErrorNo, ref strErrorMsg, iCompanyId);
        }

        /// <summary>
        /// Method to get a list of reservations
        /// </summary>
        /// <param name="objReservations"> pass the WID & PID details</param>
        /// <param name="iInvTag">Pass Minimum value to get all data, if computation needed</param>
        /// <param name="bFilterOnInvTag">Set null, if no need to filter data on InvTag</param>
        /// <param name="bFilterOnDueDate">flag to filter data on Vourcher Due date</param>
        /// <param name="iHeaderId">Used to exclude the voucher when saving in edit mode</param>
        /// <param name="iErrorNo">pass by reference - error no</param>
        /// <param name="strErrorMsg">pass by reference - error desc</param>
        /// <returns>Reservations</returns>
        public List<Reservations> GetInwardResDetails(Reservations[] objReservations, int iInvTag, bool? bFilterOnInvTag, bool bFilterOnDueDate, int iHeaderId, ref int iErrorNo, ref string strErrorMsg, string strSessionId)
        {
            // Same pattern as GetReservationDetails but without the preference settings, date and
            // call type. The company id again sits just before iHeaderId.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.GetInwardResDetails(objReservations
                                                                , iInvTag
                                                                , bFilterOnInvTag
                                                                , bFilterOnDueDate
                                                                , iCompanyId
                                                                , iHeaderId
                                                                , ref iErrorNo
                                                                , ref strErrorMsg);
        }


        /// <summary>
        /// Method to cancel reservations
        /// </summary>
        /// <param name="arrTransactionId">array of transaction ids</param>
        /// <param name="iErrorNo">pass by reference - error no</param>
        /// <param name="strErrorMsg">pass by reference - error desc</param>
        /// <returns>Boolean value</returns>
        public bool CancelReservation(long[] arrTransactionId, ref int iErrorNo, ref string strErrorMsg, string strSessionId)
        {
            // Here the company id comes right after the transaction ids and before the ref error
            // values.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.CancelReservation(arrTransactionId, iCompanyId, ref iErrorNo, ref strErrorMsg);
        }


        /// <summary>
        /// Method for Stock Allocation
        /// </summary>
        /// <param name="objStockAllocation">if null is passed, then method will allocate stock based on iHeaderId & iCompanyId data of object updated above</param>
        /// <param name="iHeaderId">The method will allocate stock based on voucher & trans details</param>
        /// <param name="iErrorNo">pass by reference - error no</param>
        /// <param name="strErrorMsg">pass by reference - error desc</param>
        /// <returns>StockAllocation array</returns>
        public StockAllocation[] GetStockAllocation(StockAllocation objStockAllocation, int iHeaderId, ref int iErrorNo, ref string strErrorMsg, string strSessionId)
        {
            // The business call receives the allocation object, the company and the header id in
            // that order, followed by the ref error values.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.GetStockAllocation(objStockAllocation, iCompanyId, iHeaderId, ref iErrorNo, ref strErrorMsg);
        }

        /// <summary>
        /// To get reseive stock details
        /// </summary>
        /// <param name="iHeaderId">Header id</param>
        /// <param name="strSessionId">Session id</param>
        /// <returns>reserved details</returns>
        public ReservedDetails[] GetReservedStock(int iHeaderId, string strSessionId)
        {
            // Returns the reserved stock rows for one header id in the session's company.
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            return objVoucherPopups.GetReservedStock(iHeaderId, iCompanyId);
        }

        #region Voucher,Master Audit Logs
        private string SaveTranAuditTrail(AuditLog objAudit, int iVoucherType,  string strSessionId)
        {
            // The audit methods use a Transactions object that carries only the session's calendar
            // type.
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // Stamps the audit record's source as WCFTRANSWEB before saving, overwriting any
            // source the caller set on the same object. A null objAudit throws at this assignment.
            objAudit.VoucherSource = DataStructs.VoucherSource.WCFTRANSWEB;
            return objTrans.SaveTranAuditTrail(objAudit, iVoucherType, iCompanyId);
        }

        private string AuditLogDelete(AuditLogInput objInput, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // This wrapper's name differs from the business call it makes, DeleteAuditLog; the
            // input object is passed as is.
            return objTrans.DeleteAuditLog(objInput, iCompanyId);
        }

        private string ReSaveVoucher(AuditLogInput objAuditLog, Int32 iLogId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // Re-saving from an audit log needs the login id as well as the company id; both come
            // from the session, and the login id is passed before the company id.
            return objTrans.ReSaveVoucher(objAuditLog, iLogId, iLoginId, iCompanyId);
        }

        private DataStructs.Transaction GetTransactionFromAudit(int iVoucherType, int iAuditId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            GetLoginId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // The business call takes the audit id before the voucher type, the reverse of this
            // method's parameter order.
            return objTrans.GetAuditIdData(iAuditId, iVoucherType, iCompanyId);
        }

        private string SettingsAuditLogDetails(SettingAuditLog objLog , IdNamePair[] objLogDetails , string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherWiz objVoucherWiz = ClassFactory.Instance.CreateVoucherWizObject();
            objVoucherWiz.m_objCalType = GetCalType(strSessionId);
            // Settings audit entries go through the voucher wizard: the log header, its id/name
            // detail pairs and the company id.
            return objVoucherWiz.SettingsAuditLogDetails(objLog, objLogDetails, iCompanyId);
        }
        #endregion


        #region Forecast
        /// <summary>
        /// Method to Get Max ForeCast No 
        /// </summary>
        /// <param name="strVoucherNO">Existing Foreacat No</param>
        /// <param name="strSessionId">Session Id</param>
        /// <returns>Foreacst No</returns>
        public string GetMaxNoForForeCast(string strVoucherNO,string strSessionId)
        {
            // The forecast methods create a Transactions object without setting the calendar type
            // or m_iCompId; the company id reaches the business layer only as an argument.
            int iCompanyId = GetCompanyId(strSessionId);

            return ClassFactory.Instance.CreateTransactionObject().GetMaxNoForForeCast(strVoucherNO, iCompanyId);            
        }

        /// <summary>
        /// Get ForeCast Details
        /// </summary>
        /// <param name="strForecastName">Forecast Name</param>
        /// <param name="strSessionId">Session Id</param>
        /// <returns>Forecast Header Object</returns>
        public Focus.MRP.DataStructs.ForecastHeader GetForeCastDtls(string strForecastName, string strSessionId)
        {
            // Looks up one forecast by its name for the session's company.
            int iCompanyId = GetCompanyId(strSessionId);

            return ClassFactory.Instance.CreateTransactionObject().GetForeCastDtls(strForecastName, iCompanyId);
        }

        /// <summary>
        /// Save ForeCast Data
        /// </summary>
        /// <param name="objHeader">Forecast Header</param>
        /// <param name="strSessionId">Session Id</param>
        /// <returns>Auto Generated Forecast NO</returns>
        public int SaveForeCastData(Focus.MRP.DataStructs.ForecastHeader objHeader, string strSessionId)
        {
            // Returns the business layer's integer result for the saved header unchanged.
            int iCompanyId = GetCompanyId(strSessionId);

            return ClassFactory.Instance.CreateTransactionObject().SaveForeCastData(objHeader, iCompanyId);
        }

        /// <summary>
        /// Delete Forecast Data
        /// </summary>
        /// <param name="iForeCastID"></param>
        /// <param name="strSessionId"></param>
        /// <returns></returns>
        public bool DeleteForeCastData(int iForeCastID, string strSessionId)
        {
            // Deletes a forecast by id; the boolean is passed back unchanged.
            int iCompanyId = GetCompanyId(strSessionId);

            return ClassFactory.Instance.CreateTransactionObject().DeleteForeCastData(iForeCastID, iCompanyId);
        }

        /// <summary>
        /// Search Forecast
        /// </summary>
        /// <param name="strForecastName">Forecast Name</param>
        /// <param name="iNameFilterType">Filter Type,  0- starts with 1 - In b/w, 2- ends with</param>
        /// <param name="iProduct">Product</param>
        /// <param name="dtpDate">Date</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>List of Forecast Search Data</returns>
        public List<Focus.MRP.DataStructs.ForecastSearchData> SearchForecast(string strForecastName, int iNameFilterType, int iProduct, DateTime dtpDate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            // The name filter type, product and date are forwarded as given, with the company id
            // appended last.
            return ClassFactory.Instance.CreateTransactionObject().SearchForecast(strForecastName, iNameFilterType,iProduct, dtpDate, iCompanyId);
        }
        #endregion

        #region Quick View for Documents
        private IdNamePair[] GetVoucherName(string[] arrVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // Resolves names for an array of voucher type strings for the session's company.
            return objTrans.GetVoucherName(arrVoucherType, iCompanyId);
        }
        #endregion


        #region Default Wizard
        private int SaveSettingsWizard(int iPosStatus, bool bPosRestaurant, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // The login id is resolved inline as the last argument, after the company id.
            return objPref.SaveSettingsWizard(iPosStatus, bPosRestaurant, iCompanyId, GetLoginId(strSessionId));
        }
        #endregion

        #region VAT Settings Wizard
        private string VATPreloadValue(int iVoucherId, bool bIsInventory, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Each VAT wizard wrapper uses a fresh Preference object with the session's calendar
            // type and appends the company id to the arguments.
            return objPref.VATPreloadValue(iVoucherId, bIsInventory, iCompanyId);
        }

        private IdNamePair[] GetFormulaFields(int iVoucherId, bool IsInventory, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Returns the formula fields for the voucher, with the inventory flag passed as given.
            return objPref.GetFormulaFields(iVoucherId, IsInventory, iCompanyId);
        }

        private int SaveVATWizard(int iVatStatus, VATFields[] arrVATFields, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Saves the VAT status and the field array in one call and returns the business
            // layer's integer.
            return objPref.SaveVATWizard(iVatStatus, arrVATFields, iCompanyId);
        }

        private IdNamePair SaveTDSWizard(int iVatStatus, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // The parameter is named iVatStatus but is passed as the single status argument of
            // SaveTDSWizard.
            return objPref.SaveTDSWizard(iVatStatus, iCompanyId);
        }

        private IdNamePair SaveGSTWizard(int iGSTStatus, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Returns a single id/name pair from the GST wizard save.
            return objPref.SaveGSTWizard(iGSTStatus, iCompanyId);
        }
        private int SaveMRPWizard(int iMRPStatus, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);

            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Saves the MRP status for the company and returns the integer result unchanged.
            return objPref.SaveMRPWizard(iMRPStatus, iCompanyId);
        }
        #endregion

        #region WMS Wizard
        private int SaveSkidDefinition(int iMaxCount, int iQty, int iCartonId,string sPrefix, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // The skid definition values go through unchanged, with the company id last.
            return objPref.SaveSkidDefinition(iMaxCount, iQty, iCartonId, sPrefix, iCompanyId);
        }

        private IdNamePair[] LoadSkidNumber(string strSessionId, bool IsFromLoad)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Here the session id comes first in the parameter list, and IsFromLoad is passed
            // after the company id.
            return objPref.LoadSkidNumber(iCompanyId, IsFromLoad);
        }

        private string LoadCartonRFIDPrefix(int iCartonId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Reads the RFID prefix for one carton id in the session's company.
            return objPref.LoadCartonRFIDPrefix(iCartonId, iCompanyId);
        }

        public int SaveCartonRFID(int iCartonMaster, string strCartonNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            Preference objPref = ClassFactory.Instance.CreatePreferenceObject();
            objPref.m_objCalType = GetCalType(strSessionId);
            // Saves a carton number against a carton master and returns the business layer's
            // integer.
            return objPref.SaveCartonRFID(iCartonMaster, strCartonNo, iCompanyId);
        }
        #endregion

        #region LC Details
        /// <summary>
        /// Method to get LC details
        /// </summary>
        /// <param name="strVoucherNo">Pass Indent Voucher No (LCNumber)</param>
        /// <param name="strSessionId">SessionId</param>
        /// <returns>LCDetails Data</returns>
        public List<LCDetailsForReport> GetLCDetails(string strVoucherNo, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            // Uses the reservation popups object to read LC details for one voucher number.
            return objVoucherPopups.GetLCDetails(strVoucherNo, iCompanyId);
        }
        /// <summary>
        /// Method to get Payment Terms Details
        /// </summary>
        /// <param name="iPaymentTerms">Payment terms</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>List of Payment Term</returns>
        public List<PaymentTermForReport> GetPaymentTermDetails(int iPaymentTerms, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objVoucherPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objVoucherPopups.m_objCalType = GetCalType(strSessionId);
            // Payment term details come from the same popups object, keyed by the payment terms
            // id.
            return objVoucherPopups.GetPaymentTermDetails(iPaymentTerms, iCompanyId);
        }
        #endregion

        public List<int> CheckLinkExists(int iFromVoucherType, int iToVoucherType, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Returns the business layer's list for the pair of voucher types; no calendar type or
            // m_iCompId is set on the object.
            return ClassFactory.Instance.CreateTransactionObject().CheckLinkExists(iFromVoucherType, iToVoucherType, iCompanyId);
        }

        /// <summary>
        /// Get Voucher Header Link Id
        /// </summary>
        /// <param name="iFromLinkId">From Link ID</param>
        /// <param name="iToLinkID">To Link ID</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Voucher Header Link Id</returns>
        public int GetVoucherLinkId(int iFromLinkId, int iToLinkID, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // The two link ids are forwarded in the order given, with the company id last.
            return ClassFactory.Instance.CreateTransactionObject().GetVoucherLinkId(iFromLinkId, iToLinkID, iCompanyId);        
        }

        /// <summary>
        /// Save Current Rate and related data
        /// </summary>
        /// <param name="objCurrentRate">Current Rate Object</param>
        /// <param name="strSessionId">Session ID</param>
        /// <returns>Success in blank</returns>
        public string SaveCurrentRateDetails(CurrentRate objCurrentRate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // Sets the calendar type before saving, and returns the business layer's string as is.
            return objTrans.SaveCurrentRateDetails(objCurrentRate, iCompanyId);
        }

        public string SaveDocumentOrder(List<IdValuePair> lstVouchers, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // Saves the whole voucher order list in one call for the session's company.
            return objTrans.SaveDocumentOrder(lstVouchers, iCompanyId);
        }
        //get sequence no
        public List<IdValuePair> LoadDocumentOrder(string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Reads back the document order list for the company without setting a calendar type.
            return ClassFactory.Instance.CreateTransactionObject().LoadDocumentOrder(iCompanyId);        
        }

        /// <summary>
        /// Get Trans Body Data
        /// </summary>
        /// <param name="iTransactionId"></param>
        /// <param name="strSessionId"></param>
        /// <returns></returns>
        public LineInfo GetLineinfo(long iTransactionId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            // Returns the business layer's LineInfo for one transaction id, which is a long.
            return ClassFactory.Instance.CreateTransactionObject().GetLineInfo(iTransactionId, iCompanyId);
        }

        /// <summary>
        /// Method to Update Stock value usign QC BL
        /// </summary>
        /// <param name="iHeaderId">Header Id</param>
        /// <param name="strSessionId">Session Id</param>
        /// <returns>True or False</returns>
        public bool UpdateStockVal(int iHeaderId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);
            // Both ids come from the session, and the login id is passed ahead of the company id.
            return ClassFactory.Instance.CreateTransactionObject().UpdateStockValue(iHeaderId, iLoginId, iCompanyId);
        }

        /// <summary>
        /// Get Bins 2 Data
        /// </summary>
        /// <param name="arrTransId"></param>
        /// <param name="strSessionId"></param>
        /// <returns></returns>
        public List<BinsQuantity> LoadBins2Data(long[] arrTransId, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            int iLoginId = GetLoginId(strSessionId);

            List<long> lstNetQtyProduct = new List<long>();
            string strErrorMessage = string.Empty;
            // Passes null as the second argument and fresh locals for the ref net-quantity list
            // and error message; only the returned bins list reaches the caller.
            return ClassFactory.Instance.CreateTransactionObject().LoadBins2Data(arrTransId, null, iCompanyId,ref lstNetQtyProduct, ref strErrorMessage);        
        }
        /// <summary>
        /// Save All related data for updating rate in Product Master
        /// </summary>
        /// <param name="objCurrentRate">CurrentRate Object</param>
        /// <param name="strSessionId"></param>
        /// <returns>Success id 1 else 0</returns>
        public int SaveAllProductRateDetails(CurrentRate[] objCurrentRate, string strSessionId)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            BL.Transactions objTrans = ClassFactory.Instance.CreateTransactionObject();
            objTrans.m_objCalType = GetCalType(strSessionId);
            // Saves the rate details for every product in the array in one business call and
            // returns its integer result unchanged.
            return objTrans.SaveAllProductRateDetails(objCurrentRate, iCompanyId);
        }
        #endregion
    }
}
