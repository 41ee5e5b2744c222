using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// The state the transaction service hands to a Transactions object for one request (company,
    /// log, session, the voucher's triggers and cached field lists, the licence's COGS right) and
    /// what a save leaves on it for the service to read back (authorisation and trigger mails);
    /// voucher triggers: which fire for a saved voucher (their filter conditions), the users they
    /// go to, the alerts and mails they raise; the exclusive-lock preference of loading.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>The company of the request (set by the service; PostVoucher sets it too).</summary>
        public int m_iCompId;

        /// <summary>The log id of the save (PostVoucher sets it).</summary>
        public int m_iLogId;

        /// <summary>The session the request came in; a threaded save's result is pushed to it.</summary>
        public string SessionId;

        /// <summary>The triggers of the voucher type being saved.</summary>
        public VWVoucherTriggers[] Triggers;

        /// <summary>The voucher type's field lists the service keeps per company (header, body, footer, screen columns).</summary>
        public List<IdNamePair> lstHeaderFields = new List<IdNamePair>();
        public List<IdNamePair> lstBodyFields = new List<IdNamePair>();
        public List<IdNamePair> lstFooters = new List<IdNamePair>();
        public List<IdNamePair> lstScreenCols = new List<IdNamePair>();

        /// <summary>Whether the licence has the COGS posting right (true without licence information).</summary>
        public bool bCogsPostingInInf = true;

        /// <summary>The authorisation mails a save or authorisation leaves for the service to send.</summary>
        public AuthMailDetails AuthMail = new AuthMailDetails();

        /// <summary>The trigger mails raised (ID the e-mail template, Name the addresses, Tag the header id).</summary>
        public List<IdNamePair> lstSendTriggerMail = new List<IdNamePair>();

        /// <summary>The posting preferences of the company.</summary>
        public TransPreferences Preference = new TransPreferences();

        /// <summary>
        /// The header ids already open for editing in other sessions (null when the company's
        /// exclusive lock is off).
        /// </summary>
        public List<int> m_lstLoadedVouchers;

        /// <summary>The preference (category 0, field 160) that a voucher open for editing is locked to others.</summary>
        public const int PREF_CATEGORY_TRANS = 0, PREF_EXCLUSIVE_LOCK = 160;

        public bool IsPrefExclusiveLock(int iCompId)
        {
            return GetPreferenceValue(PREF_CATEGORY_TRANS, PREF_EXCLUSIVE_LOCK, DatabaseWrapper.GetDatabase(iCompId), iCompId) > 0;
        }

        #region Triggers

        /// <summary>
        /// Whether the voucher meets each filter condition, in order, and (last element) all of
        /// them joined by their conjunctions (0 and, 1 or). With bNodeOnly only the joined
        /// result is returned. A condition compares the field's value in the header, else in any
        /// row, with CompareValue: Operator 0 equal, 1 not equal, 2 greater, 3 less, 4 not less,
        /// 5 not greater, 6 contains, 7 starts with (numbers compared as numbers).
        /// </summary>
        public bool[] GetConditions(Transaction oTranData, AdvanceFilterQuery[] arrAdvFilterQuery, int iCompId, bool bNodeOnly)
        {
            if (arrAdvFilterQuery == null || arrAdvFilterQuery.Length == 0)
            {
                return new[] { true };
            }
            List<bool> lstResults = new List<bool>();
            bool bAll = true;
            for (int i = 0; i < arrAdvFilterQuery.Length; i++)
            {
                AdvanceFilterQuery objQuery = arrAdvFilterQuery[i];
                bool bMet = false;
                int iRows = Math.Max(1, oTranData.BodyData == null ? 0 : oTranData.BodyData.Length);
                for (int iRow = 0; iRow < iRows && !bMet; iRow++)
                {
                    int iFlag = 0;
                    object objValue = GetTransactionFieldValue(oTranData, objQuery.FieldId, iRow, ref iFlag, iCompId, false, false);
                    bMet = ConditionMet(objValue, objQuery.Operator, objQuery.CompareValue);
                    if (iFlag == 1)
                    {
                        break;
                    }
                }
                lstResults.Add(bMet);
                bAll = i == 0 ? bMet : (objQuery.Conjunction == 1 ? bAll || bMet : bAll && bMet);
            }
            if (bNodeOnly)
            {
                return new[] { bAll };
            }
            lstResults.Add(bAll);
            return lstResults.ToArray();
        }

        public static bool ConditionMet(object objValue, int iOperator, string strCompare)
        {
            string strValue = Convert.ToString(objValue) ?? "";
            strCompare = strCompare ?? "";
            decimal dValue, dCompare;
            int iCmp = decimal.TryParse(strValue, out dValue) && decimal.TryParse(strCompare, out dCompare)
                ? dValue.CompareTo(dCompare) : string.Compare(strValue, strCompare, StringComparison.OrdinalIgnoreCase);
            switch (iOperator)
            {
                case 0: return iCmp == 0;
                case 1: return iCmp != 0;
                case 2: return iCmp > 0;
                case 3: return iCmp < 0;
                case 4: return iCmp >= 0;
                case 5: return iCmp <= 0;
                case 6: return strValue.IndexOf(strCompare, StringComparison.OrdinalIgnoreCase) >= 0;
                case 7: return strValue.StartsWith(strCompare, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        private IEnumerable<VWVoucherTriggers> FiringTriggers(Transaction objTrans, VWVoucherTriggers[] arrTriggers, int iCompId)
        {
            if (arrTriggers == null)
            {
                return new VWVoucherTriggers[0];
            }
            return arrTriggers.Where(t => t != null && (t.iVoucherType == 0 || t.iVoucherType == objTrans.Header.VoucherType)
                && GetConditions(objTrans, t.AdvanceFilterQuery, iCompId, true)[0]).ToArray();
        }

        /// <summary>
        /// The users the voucher's firing triggers go to (their own users and the users of their
        /// roles); sRemarks gets the names of the triggers that fired.
        /// </summary>
        public IdNamePair[] CheckTriggers(Transaction objTrans, VWVoucherTriggers[] arrTriggers, int iCompId, ref string sRemarks)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            Dictionary<int, IdNamePair> dicUsers = new Dictionary<int, IdNamePair>();
            List<string> lstNames = new List<string>();
            foreach (VWVoucherTriggers objTrigger in FiringTriggers(objTrans, arrTriggers, iCompId))
            {
                lstNames.Add(objTrigger.sTrigger);
                foreach (int iUser in objTrigger.SendToUsers ?? new int[0])
                {
                    dicUsers[iUser] = new IdNamePair { ID = iUser, Name = Convert.ToString(Scalar(objDb, null, "select sLoginName from mSec_Users where iUserId = @p0", iUser)), Tag = objTrigger.iTriggerId };
                }
                foreach (int iRole in objTrigger.SendToRoles ?? new int[0])
                {
                    foreach (DataRow dr in Table(objDb, null, "select iUserId, sLoginName from mSec_Users where iRoleId = @p0", iRole).Rows)
                    {
                        dicUsers[ToInt(dr[0])] = new IdNamePair { ID = ToInt(dr[0]), Name = Convert.ToString(dr[1]), Tag = objTrigger.iTriggerId };
                    }
                }
            }
            if (lstNames.Count > 0)
            {
                sRemarks = string.Join(", ", lstNames);
            }
            return dicUsers.Values.ToArray();
        }

        /// <summary>
        /// Raises what the firing triggers ask for a saved voucher: an alert to each user
        /// (tCore_TransAlerts), the e-mail of the trigger's template to the users' addresses
        /// (lstSendTriggerMail, sent by the service), and the new document of the trigger as a
        /// suspended copy when the voucher is not yet fully authorised (bTriggerDocSuspended).
        /// A copy into another company needs bInterCompany.
        /// </summary>
        public void FireVoucherTrigger(Transaction objTrans, VWVoucherTriggers[] arrTriggers, IdNamePair[] arrUser, bool bAllAuthorized, int iHeaderId, int iLoginId, int iLogId, int iCompId, VoucherPostStatus objStatus, bool bInterCompany, ref MessagesToUI eMessage, ref bool bTriggerDocSuspended, ref string sRemarks, bool bFromSave)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            foreach (VWVoucherTriggers objTrigger in FiringTriggers(objTrans, arrTriggers, iCompId))
            {
                int[] arrTo = (arrUser ?? new IdNamePair[0]).Where(u => u.Tag is int && (int)u.Tag == objTrigger.iTriggerId).Select(u => u.ID).ToArray();
                if (objTrigger.iAlertTemplate > 0)
                {
                    foreach (int iUser in arrTo)
                    {
                        Execute(objDb, null, "insert into tCore_TransAlerts (iHeaderId, iUserId, iTemplateId, sMessage, iDate, iTime) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                            iHeaderId, iUser, objTrigger.iAlertTemplate, objTrigger.sTrigger ?? "", Date.DateToInt(DateTime.Today), NowTime());
                    }
                }
                if (objTrigger.iEmailTemplate > 0 && arrTo.Length > 0)
                {
                    lstSendTriggerMail.Add(new IdNamePair { ID = objTrigger.iEmailTemplate, Name = GetEmailIds(arrTo, 0, iCompId), Tag = iHeaderId });
                }
                if (objTrigger.iNewDoc > 0 && bFromSave)
                {
                    // The new document is the saved voucher mapped by the trigger's field map,
                    // linked to it; TransGeneral builds it suspended.
                    Transaction objNew = new TransGeneral().CreateTransactionFromMapping(objTrans, objTrigger.iNewDoc,
                        (objTrigger.ArrFldMap ?? new VWVoucherTriggersFldMap[0]).ToList(), true, 0, 0, 0, 0);
                    if (objNew == null || objNew.Header == null)
                    {
                        continue;
                    }
                    objNew.Header.TriggerBaseHeaderId = iHeaderId;
                    string strError = "";
                    VoucherPostStatus objNewStatus = PostVoucher(objNew, iLogId, iCompId, iLoginId, ref strError);
                    if (!objNewStatus.Posted)
                    {
                        sRemarks = strError;
                        eMessage = MessagesToUI.None;
                    }
                    else
                    {
                        bTriggerDocSuspended = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// With the preference "update MRN through purchases" a purchase voucher (type 0x03xx)
        /// linked to receipt notes takes its rates into them: each linked base row gets the
        /// purchase row's rate and the value of its own quantity at it.
        /// </summary>
        public bool UpdateMRNFromPurch(Transaction objTrans, int iLogId, int iCompId, int iLoginId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string y = Year(iCompId);
            bool bUpdated = false;
            foreach (TransBody objBody in objTrans.BodyData ?? new TransBody[0])
            {
                foreach (DataLink objLink in objBody.Links ?? new DataLink[0])
                {
                    bUpdated |= Execute(objDb, null, "update I set I.mRate = @p1, I.mStockValue = I.fQuantityInBase * @p1 from tCore_Indta_" + y + " I join tCore_Data_" + y + " D on D.iBodyId = I.iBodyId where D.iTransactionId = @p0",
                        objLink.BaseTransactionId, objBody.Sales == null ? 0m : objBody.Sales.Rate) > 0;
                }
            }
            return bUpdated;
        }
    }
}
