/*
 * Builds the text of budget approval alerts and emails, and sends them, for a plan that needs
 * approval. Message text comes from MasterCustomization.GetTemplateMessage, which reads the
 * HeaderGroup array after the recipient's display name has been written into it. For email,
 * SendEmailOfSpecificTemplete chooses a subject, builds a token-bearing body for each recipient
 * and calls SendEmail for that one recipient. SendEmail renders the template layout into page
 * images through InvoicePrinting, which getPrintObjectInternal sets up from company preferences,
 * and attaches those images to the mail. The header array is shared and changed in place, and the
 * class fields m_strPlanName, m_iTypeId, bSummaryMail and m_objDB feed the subjects, alerts and
 * preference queries.
 */
extern alias DataStructsUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Linq;
using System.IO;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Printing.VoucherPrint;
using Focus.TranSettings.DataStructs;
using Focus.Printing;
using Utilities = DataStructsUtilities::Focus.Common.DataStructs.Utilities;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region Alert Methods

        /// <summary>
        /// To Send Alert While Saving
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="objBudgetAuth"></param>
        /// <param name="iTemplateId"></param>
        /// <param name="iUserId"></param>
        /// <param name="lstUserList"></param>
        /// <param name="iUserSelectionFlag"></param>
        /// <param name="eAlertPurpose"></param>
        /// <param name="strError"></param>
        /// <param name="arrHeaderGroup"></param>
        private void SendAlertOfSpecificTemplete(Int32 iCompanyId, Focus.CoreTransaction.DataStructs.BudgetAuth objBudgetAuth, Int32 iTemplateId, Int32 iUserId, List<IdNamePair> lstUserList, Int32 iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError, HeaderGroup[] arrHeaderGroup)
        {
            // Only the first user in the list decides the name written into the template, and only
            // when that user's Tag is set. The header array must have at least three groups, and
            // the third must have at least three fields.
            if (lstUserList.Count > 0)
            {
                if (lstUserList[0].Tag != null)
                {
                    // User ID 1 is shown as "Super User" instead of the value in its Tag.
                    if (lstUserList[0].ID == 1)
                    {
                        arrHeaderGroup[2].Fields[2].Values[0] = "Super User";
                    }
                    else
                    {
                        arrHeaderGroup[2].Fields[2].Values[0] = lstUserList[0].Tag;
                    }
                }
            }
            // The message is built after the name has been written, so the template picks up the
            // recipient name.
            MasterCustomization objMasterBL = new MasterCustomization();
            string strMessage = objMasterBL.GetTemplateMessage(iTemplateId, arrHeaderGroup, iUserId, iCompanyId, ref strError);
            SendAlerts(iCompanyId, objBudgetAuth, strMessage, lstUserList, iUserSelectionFlag, eAlertPurpose, m_iTypeId);

        }
        private void SendSMSOfSpecificTemplete(Int32 iCompanyId, Focus.CoreTransaction.DataStructs.BudgetAuth objBudgetAuth, Int32 iTemplateId, Int32 iUserId, List<IdNamePair> lstUserList, Int32 iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError, HeaderGroup[] arrHeaderGroup)
        {
            MasterCustomization objMasterBL = new MasterCustomization();
            int iCurrentUser = iUserId;
            string strMessage = objMasterBL.GetTemplateMessage(iTemplateId, arrHeaderGroup, iCurrentUser, iCompanyId, ref strError);

        }


        private void SendEmailOfSpecificTemplete(Int32 iCompanyId, Focus.CoreTransaction.DataStructs.BudgetAuth objBudgetAuth, Int32 iTemplateId, Int32 iUserId, List<IdNamePair> lstUserList, SMTPSettings objMailSettings, ref string strError, HeaderGroup[] arrHeaderGroup, string strHeaderTemplateMsg)
        {
            string strSubject = string.Empty;
            // BudgetType false means a new plan. When it is true, ScreenType picks the wording of
            // the revision. A ScreenType that matches none of the branches leaves the subject
            // empty.
            if (!objBudgetAuth.BudgetType)
                strSubject = string.Format("New budget plan {0} requires your approval", m_strPlanName);
            else
                if (objBudgetAuth.ScreenType == ReviseBudgetType.Append)
                    strSubject = string.Format("Appended budget {0} requires your approval", m_strPlanName);
                else if (objBudgetAuth.ScreenType == ReviseBudgetType.AddReduce)
                {
                    // A summary mail gets one combined subject. Otherwise the sign of the first
                    // group's "Budget Value" field chooses the wording: "500" gives Added, while
                    // "0" or "-200" gives Reduced. That field must exist, because FirstOrDefault
                    // returns null when it is missing.
                    if (bSummaryMail)
                        strSubject = string.Format("Added/Reduced budget {0} requires your approval", m_strPlanName);
                    else
                       
                    if (Convert.ToDecimal(arrHeaderGroup[0].Fields.Where(p => p.Name == "Budget Value").FirstOrDefault().Values[0])>0)
                        strSubject = string.Format("Added budget {0} requires your approval", m_strPlanName);
                    else
                        strSubject = string.Format("Reduced budget {0} requires your approval", m_strPlanName);
                }
                else if (objBudgetAuth.ScreenType == ReviseBudgetType.Transfer)
                    strSubject = string.Format("Transferred budget {0} requires your approval", m_strPlanName);
            // The auth token body is built for each recipient, so every recipient
            // receives a token of their own user id in their own message text.
            foreach (IdNamePair objUser in lstUserList)
            {
                // Each recipient gets a body with a token built from their own user ID, and the
                // screen type is passed as a byte.
                string strMessage = getAuthToken(objBudgetAuth, objUser.Name, "", strHeaderTemplateMsg, objUser.ID, iCompanyId, (byte)objBudgetAuth.ScreenType);
                // Each call passes a one-user list, so SendEmail's loop runs once per call. All
                // recipients share the same header array.
                SendEmail(objMailSettings, strMessage, new List<IdNamePair> { objUser }, strSubject, iTemplateId, iCompanyId, arrHeaderGroup, objBudgetAuth);
            }

        }


        /// <summary>
        /// Print Object Creation Internal
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iAuthMailLoginId"></param>
        /// <param name="iFileType"></param>
        /// <param name="objInvoiceLayout"></param>
        /// <param name="sFilename"></param>
        /// <param name="arrHeaderGroup"></param>
        /// <returns></returns>
        public InvoicePrinting getPrintObjectInternal(int iCompanyId, LayoutInformation objInvoiceLayout, string sFilename, int iAuthMailLoginId, Int32 iFileType, List<HeaderGroup> arrHeaderGroup)
        {
             InvoicePrinting objPrint = null;
            PrintPreferences objPrintSettings = null;
            string strFileFormat = null;
            Dictionary<string, string> objResource = null;

           
            objResource = new Dictionary<string, string>();
            objPrintSettings = new PrintPreferences();

            // Every preference is read from tables whose names carry the company's year ID, so
            // each call runs five separate scalar queries.
            string strSql = string.Format("select sValue from cCore_PreferenceText_{0} where iCategory ={1} and iFieldId ={2};"
                        , FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Miscelleneous), Convert.ToInt32(Miscelleneous.FileFormat));
            strFileFormat = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSql));

            strSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};"
                        , FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Print), Convert.ToInt32(Print.Print_PrintZeroValueAsNumeric));
            // When no row is found, ExecuteScalar returns null and Convert.ToInt32 gives 0, so a
            // missing numeric preference reads as 0.
            objPrintSettings.Print_PrintZeroValueAsNumeric = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSql));
            

            strSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};"
                        , FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Miscelleneous), Convert.ToInt32(Miscelleneous.NumericSeparator));//Miscelleneous.NumericSeparator=12
            objPrintSettings.Misc_NumericSeparator = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSql));
            
            strSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};"
                        , FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Print), Convert.ToInt32(Print.Print_PrintBooleanAs));
            objPrintSettings.Print_PrintBooleanAs = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSql));

            strSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};"
                                   , FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Miscelleneous), Convert.ToInt32(Miscelleneous.DefaultCurrencyId));
            objPrintSettings.Misc_DefaultCurrencyId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSql));
            
            // The page-image paths built in SendEmail always end in .png, whatever format is
            // stored here.
            objPrintSettings.FileFormat = strFileFormat == ""?"png": strFileFormat;
            objPrint = new InvoicePrinting();
            objPrint.DefaultCalendar = CalendarType.English;
            objPrint.CompanyId = iCompanyId;
            objPrint.UserId = iAuthMailLoginId;
            objPrint.AlternateLaguageId = 0;
            objPrint.UserName = "";
            objPrint.ResourceMessage = objResource;
            objPrint.LayoutInfo = objInvoiceLayout;
            objPrint.FileName = sFilename;
            objPrint.InvoicePreferences = objPrintSettings;
            // iFileType is cast to byte, so values above 255 wrap around.
            objPrint.FileType = (byte)iFileType;
            // The same list serves as both header data and body data.
            objPrint.HeaderData = arrHeaderGroup;
            objPrint.BodyData = arrHeaderGroup;
           
            return objPrint;
        }

        /// <summary>
        /// To Send Email , Layout Based
        /// </summary>
        /// <param name="objMailSettings"></param>
        /// <param name="strMessage"></param>
        /// <param name="lstUserIds"></param>
        /// <param name="strSubject"></param>
        /// <param name="iTemplateId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="arrHeaderGroup"></param>
        /// <param name="objBudgetAuth"></param>
        private void SendEmail(SMTPSettings objMailSettings, string strMessage, List<IdNamePair> lstUserIds, string strSubject, int iTemplateId, int iCompanyId, HeaderGroup[] arrHeaderGroup,Focus.CoreTransaction.DataStructs.BudgetAuth objBudgetAuth)
        {
            InvoicePrinting objPrint = new InvoicePrinting();
            LayoutInformation objInvoiceLayout = null;
            string sFilename = null;
            string filePath = null;
            byte[] file = null;
            if (lstUserIds.Count > 0)
            {
                for (int itr = 0; itr < lstUserIds.Count; itr++)
                {
                    // This uses the same name substitution as SendSMS and SendAlert, but applies
                    // it to each recipient in turn before rendering, so each rendered copy shows
                    // that recipient's name.
                    if (lstUserIds[itr].Tag != null)
                    {
                        if (lstUserIds[itr].ID == 1)
                        {
                            arrHeaderGroup[2].Fields[2].Values[0] = "Super User";
                        }
                        else
                        {
                            arrHeaderGroup[2].Fields[2].Values[0] = lstUserIds[itr].Tag;
                        }
                    }
                    // The layout is reloaded from the template ID for each recipient, because
                    // every loop pass renders its own copy.
                    objInvoiceLayout = new InvoiceLayout().LoadPrintingInvoice(iTemplateId, iCompanyId);
                    // The render target is the temp folder, then a random six-digit number, then
                    // the layout name. For example, layout "Approval" gives
                    // "<temp>483920Approval". The random part keeps repeated renders apart.
                    sFilename = String.Format("{0}{1}{2}", Path.GetTempPath(), Common.DataStructs.FConvert.RandomNumber(100000, 999999), objInvoiceLayout.Layout.Name);
                    // The login ID and the file type are both fixed at 1 here, whatever user is
                    // receiving the mail.
                    objPrint = getPrintObjectInternal(iCompanyId, objInvoiceLayout, sFilename, 1, Convert.ToInt32( 1), arrHeaderGroup.ToList());
                    Int32 iSlectedRevisionId = objBudgetAuth.RevisonReviseId;
                    Int32 iSelectedBudgetDetailId = objBudgetAuth.DetailId;
                    // The approval history of this revision and detail is passed to the print
                    // object so the rendered layout can show it.
                    RD.DataStructs.ApprovalHistoryDetail[] lstApprovalHistory = GetApprovalHistory(iSlectedRevisionId, iSelectedBudgetDetailId, iCompanyId, objBudgetAuth.BudgetType);
                    objPrint.ApprovalHistoryData = lstApprovalHistory;
                    // Rendering writes one image per page and sets CurrentImagePage. Because of
                    // this, the count on the next line is valid only after PrintVoucher has run.
                    objPrint.PrintVoucher();
                    Int32 iCurrentImgPage = objPrint.CurrentImagePage;

                    List<FMailAttachments> lstAttachment = new List<FMailAttachments>();
                    for (Int32 i = 0; i < iCurrentImgPage; i++)
                    {
                        // The page path is everything before the first '.' anywhere in sFilename,
                        // plus "_n.png". For example, "<temp>483920Approval" with two pages gives
                        // "<temp>483920Approval_1.png" and "_2.png". A dot in the temp folder name
                        // would cut the path short.
                        filePath = string.Format("{0}_{1}.png", sFilename.Split('.')[0], i + 1);
                        // ReadAllBytes throws if the renderer did not write a page under the
                        // expected name.
                        file = File.ReadAllBytes(filePath);
                        lstAttachment.Add(new FMailAttachments {  Attachment = file,AttachmentName=Path.GetFileName(filePath) });
                    }

                    // This flag is set on the caller's settings object, so it stays set after this
                    // method returns.
                    objMailSettings.SendAsBody = true;
                    Utilities objUtilities = new Utilities();
                    FMailMesseges objMesseges = new FMailMesseges();
                    objMesseges.IsBodyHtml = true;
                    objMesseges.Subject = strSubject;
                    // The recipient's Name is used as the mail address, and each message goes to
                    // exactly one address.
                    objMesseges.TO = new String[] { lstUserIds[itr].Name };
                    objMesseges.Messege = strMessage;
                    objMesseges.FromEmail =objMailSettings.FromUserName;
                    objMesseges.IsNonAsync = true;
                    objMesseges.MailAttachments = lstAttachment.ToArray();
                    objUtilities.SendEmail(objMesseges,objMailSettings);

                }
            }
        }
        #endregion

    }
}
