/*
 * Declares the reminder operations of credit management: saving, changing, checking and deleting
 * reminders, listing reminders and pending bills, marking reminders as sent, reading account
 * details, building and mailing reminders, and reading reminder template data. Most members report
 * failure through the ref iErrorNo and strErrorMsg pair rather than through their return value.
 */
using System.Collections.Generic;
using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CreditManagement.BL
{
    public interface IAddReminder
    {
        bool saveAddReminder(int iCompanyId, int LogId, ActionSource ActionSrc, Reminders objReminder, RemindersConsolidated objRmdrConsldDetails,
                              ref int iErrorNo, ref string strErrorMsg);
        void updateAddReminder(int iCompanyId, Reminders objReminder, int iVoucherHeaderId, ref int iErrorNo, ref string strErrorMsg);
        void deleteAddReminder(int iCompanyId, int LogId, ActionSource ActionSrc, int iReminderId, ref int iErrorNo, ref string strErrorMsg);
        int VerifyAddReminder(int iCompanyId, Reminders objReminder, int iVoucherHeaderId, ref int iErrorNo, ref string strErrorMsg);
        List<IdNamePair> GetPendingBillsOfAccount(int iCompanyId, int iAccountId, int iVoucherType, ref int iErrorNo, ref string strErrorMsg);
        /// <summary>
        /// Results come one page at a time, selected by iPageNo. The status list is passed by ref,
        /// so an implementation can hand status values back to the caller along with the page.
        /// </summary>
        AddReminderStruct[] getReminders(int iCompanyId, int LogId, ActionSource ActionSrc, int iAccountId, int iAccountTypeId,
                                   int iFromDate, int iToDate, short iMsgStatus, uint iPageNo, ref List<int> lstStatus,
                                    ref string strErrorMsg);
        void changeStatusToSent_SendReminders(int iCompanyId, int LogId, ActionSource ActionSrc, string strIds, short Status, ref int iErrorNo, ref string strErrorMsg);
        AccountDetails[] getAccountDetails(int iCompanyId, string strAccIds, ref int iErrorNo, ref string strErrorMsg);
        /// <summary>
        /// The mail server settings come in as separate arguments instead of a settings object.
        /// There is no error pair, so the bool result is the only outcome the caller sees.
        /// </summary>
        bool CreateAndSendReminders(int iCompanyId, int iReminderTermId, bool bIsBillWise, int iLocationId, int iCreatedBy, bool bIsMailNow, int AuthenticationType, bool EnableSecureConnection, string FromPassword, string FromUserName, bool FullEmailId, bool MailServerRequires, int Port, int SecureConnection, bool SecurePassword, int SettingsType, string SMTPAdress, int SSLPort);
        HeaderGroup[] GetReminderTemplateDetails(int iCompanyId, int iReminderId, int iMasterId, int iYearId, ref int iErrorNo, ref string strErrorMsg);
    }
}
