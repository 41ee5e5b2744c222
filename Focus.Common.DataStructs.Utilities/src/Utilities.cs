using System;
using System.Net;
using System.Net.Mail;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Sends mails through the company's SMTP settings and SMS through its gateway URL.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Sends the mail from objMessage.FromEmail to every address in TO, with its copies (CC,
        /// BCC), its body as HTML when IsBodyHtml is set, and its attachments. The server is
        /// SMTPAdress at Port, or at SSLPort over SSL when EnableSecureConnection is set; the
        /// sender's name and password log in when the server requires it (MailServerRequires).
        /// A mail with IsNonAsync set is sent before the call returns, any other one in the
        /// background (its outcome is then not known: Sent is true once it is handed over).
        /// </summary>
        public SentMessege SendEmail(FMailMesseges objMessage, SMTPSettings objSettings)
        {
            SentMessege objSent = new SentMessege { ErrorMessege = string.Empty };
            try
            {
                MailMessage objMail = new MailMessage();
                objMail.From = new MailAddress(objMessage.FromEmail);
                foreach (string strTo in objMessage.TO)
                {
                    if (!string.IsNullOrEmpty(strTo))
                        objMail.To.Add(strTo);
                }
                AddAddresses(objMail.CC, objMessage.CC);
                AddAddresses(objMail.Bcc, objMessage.BCC);
                objMail.Subject = objMessage.Subject;
                objMail.Body = objMessage.Messege;
                objMail.IsBodyHtml = objMessage.IsBodyHtml;
                if (objMessage.MailAttachments != null)
                {
                    foreach (FMailAttachments objAttachment in objMessage.MailAttachments)
                        objMail.Attachments.Add(new Attachment(new System.IO.MemoryStream(objAttachment.Attachment), System.IO.Path.GetFileName(objAttachment.AttachmentName)));
                    if (objSettings.SendAsBody && objMessage.IsBodyHtml)
                        AddImagesToBody(objMail);
                }

                SmtpClient objClient = new SmtpClient(objSettings.SMTPAdress);
                objClient.EnableSsl = objSettings.EnableSecureConnection;
                objClient.Port = objSettings.EnableSecureConnection ? objSettings.SSLPort : objSettings.Port;
                if (objSettings.MailServerRequires)
                    objClient.Credentials = new NetworkCredential(objSettings.FromUserName, objSettings.FromPassword);

                if (objMessage.IsNonAsync)
                    objClient.Send(objMail);
                else
                    objClient.SendMailAsync(objMail);
                objSent.Sent = true;
            }
            catch (Exception ex)
            {
                objSent.Sent = false;
                objSent.ErrorMessege = ex.Message;
            }
            return objSent;
        }

        /// <summary>
        /// SendAsBody: the html body followed by the image attachments (png, jpg, gif, bmp) shown
        /// in it, each by its attachment's content id.
        /// </summary>
        private static void AddImagesToBody(MailMessage objMail)
        {
            string[] arrImages = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };
            foreach (Attachment objAttachment in objMail.Attachments)
            {
                if (Array.IndexOf(arrImages, System.IO.Path.GetExtension(objAttachment.Name).ToLowerInvariant()) < 0)
                    continue;
                objAttachment.ContentId = Guid.NewGuid().ToString("N");
                objMail.Body += string.Format("<br/><img src=\"cid:{0}\" alt=\"{1}\"/>", objAttachment.ContentId, System.Net.WebUtility.HtmlEncode(objAttachment.Name));
            }
        }

        /// <summary>
        /// Adds the addresses that are not empty (a list typed with ';' leaves empty ones).
        /// </summary>
        private static void AddAddresses(MailAddressCollection colAddresses, string[] arrAddresses)
        {
            if (arrAddresses == null)
                return;
            foreach (string strAddress in arrAddresses)
            {
                if (!string.IsNullOrEmpty(strAddress))
                    colAddresses.Add(strAddress);
            }
        }

        /// <summary>
        /// Sends strMessage to strMobileNo through the gateway: strUrl with {0} standing for the
        /// mobile number and {1} for the message (URL-encoded), requested with GET. True when the
        /// gateway answered.
        /// </summary>
        public bool SendSMS(string strUrl, string strMobileNo, string strMessage)
        {
            try
            {
                using (WebClient objClient = new WebClient())
                {
                    objClient.DownloadString(string.Format(strUrl, Uri.EscapeDataString(strMobileNo), Uri.EscapeDataString(strMessage)));
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("SMS.Log", ex.Message);
                return false;
            }
        }
    }
}
