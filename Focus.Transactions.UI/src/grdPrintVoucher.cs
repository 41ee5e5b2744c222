using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The print dialog control of the voucher layout window (wndPrintVoucher.xaml): the layout,
    /// document set and draft-mode layout to print with, the mail's recipients, and the buttons,
    /// each raising PrintVoucherClicked with its ClickButton. The mail itself goes out through
    /// SendEmail with the company's mail preferences.
    /// </summary>
    public class grdPrintVoucher : UserControl
    {
        public FOptionControl m_optLayout = new FOptionControl();
        public FOptionControl m_optDocSet = new FOptionControl();
        public FOptionControl m_optDMPLayout = new FOptionControl();
        public CheckBox chkPrintAttachmentDocument = new CheckBox { Content = "Print attached documents", Margin = new Thickness(2) };
        public CheckBox chkPickEmail = new CheckBox { Content = "Pick e-mail from the document", Margin = new Thickness(2) };
        public CheckBox chkDraftMode = new CheckBox { Content = "Draft mode (dot matrix)", Margin = new Thickness(2) };
        public TextBox txtEmail = new TextBox { Margin = new Thickness(2) };
        public TextBox txtCCEmail = new TextBox { Margin = new Thickness(2) };
        public TextBox txtSubject = new TextBox { Margin = new Thickness(2) };
        private readonly Dictionary<ClickButton, Button> m_dicButtons = new Dictionary<ClickButton, Button>();

        /// <summary>
        /// A button was clicked (print, preview, mail, new/modify layout, …).
        /// </summary>
        public event PrintVoucherClickedEventHandler PrintVoucherClicked;

        /// <summary>
        /// The "print attached documents" box was ticked or cleared.
        /// </summary>
        public event RoutedEventHandler AttachDocOnPrint;

        public grdPrintVoucher()
        {
            m_optLayout.DisplayColumn = m_optDMPLayout.DisplayColumn = m_optDocSet.DisplayColumn = "sName";
            m_optLayout.PrimaryColumn = m_optDMPLayout.PrimaryColumn = "iLayoutId";
            m_optDocSet.PrimaryColumn = "iDocSetId";
            chkPrintAttachmentDocument.IsChecked = false;
            chkPrintAttachmentDocument.Click += (s, e) => { if (AttachDocOnPrint != null) AttachDocOnPrint(s, e); };

            StackPanel pnlMain = new StackPanel { Margin = new Thickness(6) };
            pnlMain.Children.Add(Labelled("Layout", m_optLayout));
            pnlMain.Children.Add(Labelled("Document set", m_optDocSet));
            pnlMain.Children.Add(chkDraftMode);
            pnlMain.Children.Add(Labelled("Draft layout", m_optDMPLayout));
            pnlMain.Children.Add(chkPrintAttachmentDocument);
            pnlMain.Children.Add(Labelled("To", txtEmail));
            pnlMain.Children.Add(Labelled("CC", txtCCEmail));
            pnlMain.Children.Add(Labelled("Subject", txtSubject));
            pnlMain.Children.Add(chkPickEmail);

            WrapPanel pnlButtons = new WrapPanel { Margin = new Thickness(0, 6, 0, 0) };
            AddButton(pnlButtons, ClickButton.Preview, "Preview");
            AddButton(pnlButtons, ClickButton.Print, "Print");
            AddButton(pnlButtons, ClickButton.ToPDF, "PDF");
            AddButton(pnlButtons, ClickButton.ToExcel, "Excel");
            AddButton(pnlButtons, ClickButton.EmailOption, "E-mail options");
            AddButton(pnlButtons, ClickButton.SendMail, "Send mail");
            AddButton(pnlButtons, ClickButton.PrintAndSendMail, "Print and mail");
            AddButton(pnlButtons, ClickButton.New, "New layout");
            AddButton(pnlButtons, ClickButton.Modify, "Modify layout");
            AddButton(pnlButtons, ClickButton.CreateDocSet, "New document set");
            AddButton(pnlButtons, ClickButton.EditDocSet, "Edit document set");
            AddButton(pnlButtons, ClickButton.Cancel, "Cancel");
            pnlMain.Children.Add(pnlButtons);
            Content = pnlMain;
        }

        /// <summary>
        /// The voucher type whose layouts are offered.
        /// </summary>
        public int VoucherType { get; set; }

        /// <summary>
        /// The voucher (type, name) and the document number (Tag) the mail is about.
        /// </summary>
        public IdNamePair VoucherInfo { get; set; }

        /// <summary>
        /// The account whose e-mail address the mail goes to when no address is typed.
        /// </summary>
        public int BookNo { get; set; }

        /// <summary>
        /// The sender's password from the mail options window.
        /// </summary>
        public string FromPassword { get; set; }

        /// <summary>
        /// The mail prepared in the mail options window, if any.
        /// </summary>
        public FMailMesseges MailData { get; set; }

        /// <summary>
        /// The print has no voucher data: the buttons that print it are off.
        /// </summary>
        public bool IsDataNotExists
        {
            get { return m_bDataNotExists; }
            set
            {
                m_bDataNotExists = value;
                foreach (ClickButton eButton in new[] { ClickButton.Preview, ClickButton.Print, ClickButton.ToPDF, ClickButton.ToExcel, ClickButton.SendMail, ClickButton.PrintAndSendMail })
                    m_dicButtons[eButton].IsEnabled = !value;
            }
        }
        private bool m_bDataNotExists;

        /// <summary>
        /// Print through the dot-matrix (draft) layout.
        /// </summary>
        public bool DraftModePrinting
        {
            get { return chkDraftMode.IsChecked == true; }
        }

        /// <summary>
        /// Leaves on only the buttons the user's rights allow (null: all): printing and preview
        /// need Print, the mails Email, the layouts and document sets Modify.
        /// </summary>
        public void ImplementSecurity(int[] arrActions)
        {
            if (arrActions == null)
                return;
            bool bPrint = arrActions.Contains((int)global::Focus.Common.UI.UserActions.Print);
            bool bMail = arrActions.Contains((int)global::Focus.Common.UI.UserActions.Email);
            bool bModify = arrActions.Contains((int)global::Focus.Common.UI.UserActions.Modify);
            m_dicButtons[ClickButton.Preview].IsEnabled = m_dicButtons[ClickButton.Print].IsEnabled = bPrint;
            m_dicButtons[ClickButton.ToPDF].IsEnabled = m_dicButtons[ClickButton.ToExcel].IsEnabled = bPrint;
            m_dicButtons[ClickButton.EmailOption].IsEnabled = m_dicButtons[ClickButton.SendMail].IsEnabled = bMail;
            m_dicButtons[ClickButton.PrintAndSendMail].IsEnabled = bPrint && bMail;
            m_dicButtons[ClickButton.New].IsEnabled = m_dicButtons[ClickButton.Modify].IsEnabled = bModify;
            m_dicButtons[ClickButton.CreateDocSet].IsEnabled = m_dicButtons[ClickButton.EditDocSet].IsEnabled = bModify;
        }

        /// <summary>
        /// Sends the document by mail: to the typed addresses (or the prepared mail's), with the
        /// printed files and the attached documents (their paths in Name), the message as the
        /// body unless the prepared mail has one, through the company's mail server (the Emails
        /// preferences). The error, if any, comes back in strError.
        /// </summary>
        public void SendEmail(IdNamePair[] arrAttachments, ref string strError, bool bContinousMail, List<IdNamePair> lstAttachedDocuments, string strMessage)
        {
            try
            {
                CurrentData objCurrent = CurrentData.get();
                FMailMesseges objMail = MailData ?? new FMailMesseges();
                if (!string.IsNullOrEmpty(txtEmail.Text))
                    objMail.TO = txtEmail.Text.Split(';');
                if (!string.IsNullOrEmpty(txtCCEmail.Text))
                    objMail.CC = txtCCEmail.Text.Split(';');
                if (string.IsNullOrEmpty(objMail.Subject))
                    objMail.Subject = string.IsNullOrEmpty(txtSubject.Text) && VoucherInfo != null ? VoucherInfo.Name + " " + Convert.ToString(VoucherInfo.Tag) : txtSubject.Text;
                if (string.IsNullOrEmpty(objMail.Messege))
                    objMail.Messege = strMessage;
                if (string.IsNullOrEmpty(objMail.FromEmail))
                    objMail.FromEmail = objCurrent.GetPreferenceText(PreferenceCategories.Emails, (int)MailSettings.FromUserName);
                if (objMail.TO == null || objMail.TO.All(string.IsNullOrEmpty))
                {
                    strError = "No e-mail address to send the document to";
                    return;
                }
                List<FMailAttachments> lstFiles = new List<FMailAttachments>();
                foreach (IdNamePair objFile in (arrAttachments ?? new IdNamePair[0]).Concat(lstAttachedDocuments ?? new List<IdNamePair>()))
                {
                    if (!string.IsNullOrEmpty(objFile.Name) && File.Exists(objFile.Name))
                        lstFiles.Add(new FMailAttachments { AttachmentName = Path.GetFileName(objFile.Name), Attachment = File.ReadAllBytes(objFile.Name) });
                }
                objMail.MailAttachments = lstFiles.ToArray();
                objMail.IsNonAsync = true;

                SMTPSettings objSettings = new SMTPSettings();
                objSettings.SMTPAdress = objCurrent.GetPreferenceText(PreferenceCategories.Emails, (int)MailSettings.SMTPAdress);
                objSettings.Port = objCurrent.GetPreferenceValue(PreferenceCategories.Emails, (int)MailSettings.Port);
                objSettings.SSLPort = objSettings.Port;
                objSettings.EnableSecureConnection = objCurrent.GetPreferenceValue(PreferenceCategories.Emails, (int)MailSettings.EnableSecureConnection) > 0;
                objSettings.FromUserName = objMail.FromEmail;
                objSettings.FromPassword = string.IsNullOrEmpty(FromPassword) ? objCurrent.GetPreferenceText(PreferenceCategories.Emails, (int)MailSettings.FromPassword) : FromPassword;
                objSettings.MailServerRequires = !string.IsNullOrEmpty(objSettings.FromPassword);

                SentMessege objSent = new Utilities().SendEmail(objMail, objSettings);
                if (!objSent.Sent)
                    strError = objSent.ErrorMessege;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        private void AddButton(Panel pnlButtons, ClickButton eButton, string strText)
        {
            Button btn = new Button { Content = strText, Margin = new Thickness(2), MinWidth = 70 };
            btn.Click += (s, e) => { if (PrintVoucherClicked != null) PrintVoucherClicked(this, eButton); };
            m_dicButtons[eButton] = btn;
            pnlButtons.Children.Add(btn);
        }

        private static FrameworkElement Labelled(string strLabel, FrameworkElement objControl)
        {
            DockPanel pnl = new DockPanel { Margin = new Thickness(2) };
            TextBlock lbl = new TextBlock { Text = strLabel, Width = 90, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(lbl, Dock.Left);
            pnl.Children.Add(lbl);
            pnl.Children.Add(objControl);
            return pnl;
        }
    }
}
