/*
 * Popup for composing an email. setData fills the recipient, subject and body boxes and the
 * attachment list from a message, and getData reads them back into a new message. The sender
 * appears in a combo box when several from-addresses are given and in a text box when exactly one
 * is, and getData reads whichever is visible. A user-signature attachment is kept out of the
 * editable list and fetched from the server on read when its checkbox is ticked. Send only sets
 * DialogResult; the caller then reads MailData and, after it, FromPassword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using FControls;
using System.Windows.Forms;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using System.IO;
using System.IO.Compression;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Focus.Common.UI
{
    /// <summary>
    /// Interaction logic for wndEmail.xaml
    /// </summary>
    public partial class wndEmail : FPopupWindow
    {
        #region Variables
        /// <summary>
        /// Attachments being edited, excluding the user signature; the list is null until setData
        /// receives attachments or the first file is attached, and UpdateContextMenu refreshes its
        /// count label.
        /// </summary>
        List<FMailAttachments> m_arrMailAttachment = null;
        /// <summary>
        /// Sender choices: Name is the address shown, and Tag is the value later returned through
        /// FromPassword.
        /// </summary>
        IdNamePair[] m_arrFromMail = null;
        string m_strFromPwd;
        /// <summary>
        /// Attachment name that marks the user signature, both on incoming messages and on the one
        /// getData adds.
        /// </summary>
        private const string USER_SIGNATURE = "User signature";
        #endregion
        #region Constructor
        public wndEmail()
        {
            InitializeComponent();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Each read builds a new message from the controls and also sets FromPassword, so MailData
        /// must be read before FromPassword.
        /// </summary>
        public FMailMesseges MailData
        {
            get { return getData(); }
            set { setData(value); }
        }

        public IdNamePair[] FromEmail
        {
            set { m_arrFromMail = value; }
        }

        public string FromPassword
        {
            get { return m_strFromPwd; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Recipient lists are joined with semicolons, the inverse of the split in getData, so
        /// ["a@x", "b@y"] shows as "a@x;b@y". A message without an attachments array leaves the
        /// current list untouched.
        /// </summary>
        private void setData(FMailMesseges oMsg)
        {
            if (oMsg != null)
            {
                if (oMsg.TO != null)
                    txtTo.Text = string.Join(";", oMsg.TO);
                if (oMsg.CC != null)
                    txtCc.Text = string.Join(";", oMsg.CC);
                if (oMsg.BCC != null)
                    txtBcc.Text = string.Join(";", oMsg.BCC);
                txtSub.Text = oMsg.Subject;
                txtBody.Text = oMsg.Messege;
                if (oMsg.MailAttachments != null)
                {
                    m_arrMailAttachment = new List<FMailAttachments>();
                    // An incoming signature ticks the checkbox and is kept out of the list,
                    // because getData fetches a fresh signature instead.
                    if (oMsg.MailAttachments.Where(p=>p.AttachmentName == USER_SIGNATURE).Count() > 0)
                    {
                        this.chkUserSignature.IsChecked = true;
                        m_arrMailAttachment.AddRange(oMsg.MailAttachments.Where(p => p.AttachmentName != USER_SIGNATURE));
                    }
                    else
                    {
                        m_arrMailAttachment.AddRange(oMsg.MailAttachments);
                    }
                    UpdateContextMenu();
                }
            }
        }

        /// <summary>
        /// Recipient boxes are split on semicolons without trimming or dropping blanks, so an empty
        /// box gives one empty entry and "a;b;" gives three.
        /// </summary>
        private FMailMesseges getData()
        {
            FMailMesseges oMsg = new FMailMesseges();

            // Reads the sender from whichever control Window_Loaded made visible; in the combo
            // box, SelectedValue is the chosen item's Tag.
            if (this.txtFrom.Visibility == System.Windows.Visibility.Visible)
            {
                oMsg.FromEmail = txtFrom.Text;
                m_strFromPwd = Convert.ToString(txtFrom.Tag);
            }
            else
            {
                oMsg.FromEmail = this.cmbFrom.Text;
                m_strFromPwd = Convert.ToString(this.cmbFrom.SelectedValue);
            }
            oMsg.TO = this.txtTo.Text.Split(new char[] { ';' });
            oMsg.CC = this.txtCc.Text.Split(new char[]{';'});
            oMsg.BCC = this.txtBcc.Text.Split(new char[]{';'});
            oMsg.Subject = this.txtSub.Text;
            oMsg.Messege = this.txtBody.Text;
            // The body is typed as plain text, so it is sent as plain text.
            oMsg.IsBodyHtml = false;
            // The signature is attached only when the box is ticked and the user ID is above 1;
            // the first contact record for this user whose signature has a length over 10 is used,
            // and nothing is added otherwise.
            if (this.chkUserSignature.IsChecked == true)
                if (CurrentData.get().UserId > 1)
                {
                    UserContactDetails[] arrDetails = (UserContactDetails[])GeneralCommon.CallServeRequest
                        (RDMethods.GetUserContactDetails, 0, CurrentData.get().UserId, CurrentData.get().CompanyId);
                    if (arrDetails != null && arrDetails.Length > 0)
                        for (int iCount = 0; iCount < arrDetails.Length; iCount++)
                        {
                            if (arrDetails[iCount].UserId == CurrentData.get().UserId && arrDetails[iCount].Signature != null && arrDetails[iCount].Signature.Length > 10)
                            {
                                FMailAttachments oAttach = new FMailAttachments();
                                oAttach.AttachmentName = USER_SIGNATURE;
                                oAttach.Attachment = arrDetails[iCount].Signature;
                                if (m_arrMailAttachment == null)
                                    m_arrMailAttachment = new List<FMailAttachments>();
                                m_arrMailAttachment.Add(oAttach);
                                break;
                            }
                        }
                }

            // MailAttachments stays unset when nothing is attached.
            if (m_arrMailAttachment != null && m_arrMailAttachment.Count > 0)
                oMsg.MailAttachments = m_arrMailAttachment.ToArray();
            return oMsg;
        }
        #endregion

        #region Events
        /// <summary>
        /// Two or more sender choices go into the combo box with the first one selected; exactly
        /// one goes into the text box, with its Tag kept for FromPassword. With none, neither
        /// control is made visible here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.m_arrFromMail != null && this.m_arrFromMail.Length > 0)
            {
                if (m_arrFromMail.Length > 1)
                {
                    this.cmbFrom.Visibility = Visibility.Visible;
                    this.cmbFrom.DisplayMemberPath = "Name";
                    this.cmbFrom.SelectedValuePath = "Tag";
                    this.cmbFrom.ItemsSource = m_arrFromMail;
                    this.cmbFrom.SelectedIndex = 0;
                }
                else
                {
                    this.txtFrom.Visibility = Visibility.Visible;
                    this.txtFrom.Text = m_arrFromMail[0].Name;
                    this.txtFrom.Tag = m_arrFromMail[0].Tag;
                }
            }
        }

        /// <summary>
        /// Reads the whole chosen file into memory and stores it under its full path, which the
        /// remove menu shows and matches on.
        /// </summary>
        private void btnAttach_Click(object sender, RoutedEventArgs e)
        {
            if (m_arrMailAttachment == null)
                m_arrMailAttachment = new List<FMailAttachments>();
            OpenFileDialog objFile = new OpenFileDialog();
            if (objFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FMailAttachments oAttch = new FMailAttachments();
                oAttch.AttachmentName = objFile.FileName;
                oAttch.Attachment = System.IO.File.ReadAllBytes(objFile.FileName);
                m_arrMailAttachment.Add(oAttch);
                UpdateContextMenu();
            }
        }

        /// <summary>
        /// The menu is rebuilt on every click so it lists the current attachments, and it opens
        /// above the button.
        /// </summary>
        private void btnAttachMenu_Click(object sender, RoutedEventArgs e)
        {            
            btnAttachMenu.ContextMenu = GetContextMenu();
            btnAttachMenu.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            btnAttachMenu.ContextMenu.PlacementTarget = btnAttachMenu;
            btnAttachMenu.ContextMenu.IsOpen = true;
        } 

        /// <summary>
        /// Only sets DialogResult; the caller collects the message through MailData afterwards.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private ContextMenu GetContextMenu()
        {
            ContextMenu contextMenu = null;
            
            contextMenu = new ContextMenu();

            for (int i = 0; i < this.m_arrMailAttachment.Count; i++)
            {
                contextMenu.Items.Add(GetGridContextMenu(m_arrMailAttachment[i].AttachmentName));
            }

            return contextMenu;
        }

         /// <summary>
        /// Creates the menu item that removes an attachment
        /// </summary>
        private MenuItem GetGridContextMenu(string strFileName)
        {
            MenuItem mi;

            mi = new MenuItem();
            mi.Header = string.Format("Remove [{0}]", strFileName);           
            mi.Tag = strFileName;           
            mi.Click += new RoutedEventHandler(Mi_Click);
            return mi;
        }

        /// <summary>
        /// Removes the first attachment whose name equals the item's Tag, so if the same file was
        /// attached twice, each click removes one copy; the next menu click rebuilds the menu
        /// without it.
        /// </summary>
        private void Mi_Click(object sender, RoutedEventArgs e)
        {
            for (int iCount = 0; iCount < this.m_arrMailAttachment.Count; iCount++)
            {
                if (m_arrMailAttachment[iCount].AttachmentName == Convert.ToString((sender as MenuItem).Tag))
                {
                    m_arrMailAttachment.RemoveAt(iCount);
                    UpdateContextMenu();
                    break;
                }
            }
        }

        /// <summary>
        /// The menu button is enabled and the count shown, such as " [3]", only while attachments
        /// remain; with none, the button is disabled and the label cleared. The list must already
        /// exist.
        /// </summary>
        private void UpdateContextMenu()
        {
            this.btnAttachMenu.IsEnabled = false;
            this.txtAttachCount.Text = string.Empty;
            if (m_arrMailAttachment.Count > 0)
            {
                btnAttachMenu.IsEnabled = true;
                txtAttachCount.Text = string.Format(" [{0}]", m_arrMailAttachment.Count);
            }
        }
        #endregion
    }
}
