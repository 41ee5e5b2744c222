/*
 * Popup that turns an approved cheque voucher into a new voucher of a chosen target type and posts
 * it. The caller passes the source transaction and sets Fields to the source's field list. On load
 * the window rejects unapproved vouchers and fills a lookup of voucher types limited by the
 * payment flag. On OK it checks that the target carries every tag of the source, maps fields,
 * builds and posts the new transaction, and links the source body rows to the new ones; PostStatus
 * holds the outcome for the caller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    public partial class wndUnadjustChequeEdit : FPopupWindow
    {
        private bool m_bPayment = false;
        private Transaction m_objTrans = null;
        /// <summary>
        /// Backing store for PostStatus. It stays null until a post succeeds and is reset to null
        /// on failure or cancel, so callers can read null as "nothing posted".
        /// </summary>
        private VoucherPostStatus objStatus = null;

        public VoucherPostStatus PostStatus
        {
            get { return objStatus; }
            set { objStatus = value; }
        }

        public wndUnadjustChequeEdit()
        {
            InitializeComponent();
        }

        public wndUnadjustChequeEdit(bool bPayment, Transaction objTrans)
        {
            InitializeComponent();

            m_bPayment = bPayment;
            m_objTrans = objTrans;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // An unapproved voucher closes the window before the message is shown, so no
            // conversion can begin. A null transaction, header or flags skips this check.
            if (m_objTrans != null && m_objTrans.Header != null && m_objTrans.Header.Flags != null && !m_objTrans.Header.Flags.Approved)
            {
                this.Close();
                FMessageBox.Show("Voucher is not authorize.");
                return;
            }
            try
            {
                ocChequeType.OptionType = OptionControlType.LookUp;

                // The lookup reads the company's year-specific voucher table, left-joined to the
                // names for the current language, so voucher types without a translation still
                // appear.
                ocChequeType.TableView = string.Format(@"cCore_Vouchers_{0} v 
                                Left Join 
                                (
                                    SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_{0} WHERE iLanguageId = {1}
                                ) l
                                On v.iVoucherType = l.iVoucherId "
                                , FConvert.GetYearId(GlobalPref.iCompId), GlobalPref.LanguageId);


                ocChequeType.DisplayColumn = "sName";
                ocChequeType.PrimaryColumn = "iVoucherType";
                if (m_bPayment)
                {
                    // Keeps only voucher types whose bits under mask 65280 equal the given value;
                    // for example type 4610 gives 4610 & 65280 = 4608 and matches the payment
                    // filter. The default selection is set to that base value.
                    ocChequeType.Filter = string.Format(" (iVoucherType & {0}) = {1} ", 65280, 4608);
                    ocChequeType.SelectedID = 4608;
                }
                else
                {
                    ocChequeType.Filter = string.Format(" (iVoucherType & {0}) = {1} ", 65280, 4864);
                    ocChequeType.SelectedID = 4864;
                }

                btnOk.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // No target type chosen means OK does nothing and the window stays open.
            if (ocChequeType.SelectedID <= 0) return;
            try
            {
                #region Load Transaction
                if (m_objTrans != null)
                {
                    // The source body ids are captured before m_objTrans is replaced by the
                    // converted transaction; they are needed afterwards to link the old rows to
                    // the new ones.
                    int[] BodyIds = new int[m_objTrans.BodyData.Length];
                    for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                    {
                        BodyIds[i] = m_objTrans.BodyData[i].BodyId;
                    }
                    var CurrentVoucherFields = (VWVoucherFields[])GlobalPref.CallServeRequest(new object[] { TransMethods.GetMapListForPrinting, ocChequeType.SelectedID, CurrentData.get().LanguageId }).ReturnData;

                    // Fields is the source field list the caller supplied. Both sides keep only
                    // fields shown in transactions or reports whose master type id is above 2.
                    var FromFields = Fields.Where(p => ((p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInTransaction) > 0 || (p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInReport) > 0) && p.iMasterTypeId > 2).ToArray();
                    var ToFields = CurrentVoucherFields.Where(p => ((p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInTransaction) > 0 || (p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInReport) > 0) && p.iMasterTypeId > 2).ToArray();

                    int i1 = 0, i2 = 0;
                    // Every source tag's master type must occur in the target list; the inner loop
                    // leaves i2 equal to ToFields.Length only when no match exists, and then
                    // posting is abandoned.
                    for (i1 = 0; i1 < FromFields.Length; i1++)
                    {
                        for (i2 = 0; i2 < ToFields.Length; i2++)
                            if (FromFields[i1].iMasterTypeId == ToFields[i2].iMasterTypeId)
                                break;
                        if (i2 == ToFields.Length)
                        {
                            FMessageBox.Show("The target document type does not contain all the tags, it cannot be posted", "Valdetra", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    // Besides the automatic mapping, ids 4 and 12 always map to themselves, and
                    // the cheque number field is mapped by name when both voucher types have it,
                    // so the cheque number carries over even when its field ids differ.
                    var IDMapping = General.MapFields(Fields, CurrentVoucherFields);
                    IDMapping.Add(new IdNamePair(4, 4));
                    IDMapping.Add(new IdNamePair(12, 12));
                    VWVoucherFields[] VWFrom = Fields.Where(P => P.sFieldName == "sChequeNo").ToArray();
                    VWVoucherFields[] VWTo = CurrentVoucherFields.Where(P => P.sFieldName == "sChequeNo").ToArray();
                    if (VWFrom.Length > 0 && VWTo.Length > 0)
                    {
                        IDMapping.Add(new IdNamePair(VWFrom[0].iFieldId, VWTo[0].iFieldId));
                    }
                    m_objTrans = new TransGeneral().CreateTransactionFromMapping(m_objTrans, ocChequeType.SelectedID, IDMapping, false, 0, 0, GlobalPref.Pref.FATag, GlobalPref.Pref.InvTag);

                    // The converted rows start with no links, billwise data is cleared further
                    // below, and the header is unsuspended, dated today and marked as a
                    // conversion, so the new voucher is posted as a fresh document.
                    for (i1 = 0; i1 < m_objTrans.BodyData.Length; i1++)
                    {
                        m_objTrans.BodyData[i1].Links = null;
                    }

                    m_objTrans.Header.Flags.Suspended = false;
                    m_objTrans.Header.Date = new Focus.Common.DataStructs.Date(GlobalPref.CalType).GetToday(GlobalPref.CalType).Value;
                    m_objTrans.Header.Source = VoucherSource.Convert;

                    if (m_objTrans.BodyData != null)
                    {
                        for (i1 = 0; i1 < m_objTrans.BodyData.Length; i1++)
                        {
                            m_objTrans.BodyData[i1].BillwiseData = null;
                        }
                    }

                    // PostVoucher shows its own message and returns null when posting throws.
                    PostStatus = PostVoucher();
                    if (PostStatus.Posted == false)
                    {
                        FMessageBox.Show("Data could not be posted", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        PostStatus = null;
                    }
                    else
                    {
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Cheque return raised", "Document no. " + PostStatus.VoucherNo);

                        if (PostStatus.BodyIds.Length > 0)
                        {
                            // Links the source body rows to the posted voucher's body rows,
                            // passing old ids first and new ids second; this is skipped when
                            // posting returned no body ids.
                            GlobalPref.CallServeRequest(new object[] { TransMethods.UpdateBosunCreditRef, BodyIds, PostStatus.BodyIds, true });
                        }
                    }
                }
                #endregion
                // Reached after both a successful and a failed post, and also when there was no
                // transaction, so callers should check PostStatus as well as DialogResult.
                this.DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling clears any earlier status so the caller sees that nothing was posted.
            PostStatus = null;
            Close();
        }

        #region Manage Functions

        private VoucherPostStatus PostVoucher()
        {
            try
            {
                return (new General().PostVoucher(m_objTrans));
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }
        #endregion

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Must be set by the caller before OK is pressed; it is the source voucher's field list
        /// used for the tag check and for mapping.
        /// </summary>
        public VWVoucherFields[] Fields { get; set; }
    }
}
