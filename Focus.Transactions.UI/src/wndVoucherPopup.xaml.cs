/*
 * Opens vouchers in a transactions window by raising the application's EditClicked event with a
 * wndTransactions instance, in three ways. LoadDocAsync shows an existing document by id, the
 * Transaction constructor wraps a given transaction, and the three-id constructor prepares a
 * voucher of the link type with rights taken from the Menu entries in application properties. On
 * that last path, once the transactions window has loaded, objTrans_Loaded fetches the pending
 * lines of one base document and feeds them into the window through the link definition found on
 * its body grid.
 */
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
namespace Focus.Transactions.UI
{
    public partial class wndVoucherPopup
    {
        /// <summary>
        /// Set by Window_Loaded on its first run so later Loaded events return early.
        /// </summary>
        private bool m_bLoaded;
        public int[] Rights;
        /// <summary>
        /// These four are set only by the three-id constructor and read by objTrans_Loaded.
        /// </summary>
        private int m_iBaseVoucher;
        private int m_iLinkVoucher;
        private int m_iHeaderId;
        private wndTransactions objTrans;

        public wndVoucherPopup()
        {
            m_bLoaded = false;
            InitializeComponent();
        }

        /// <summary>
        /// Works on a fresh local transactions window rather than the objTrans field; a voucher
        /// type of 0 leaves VoucherType as it is, and EditClicked is raised only when the loaded
        /// document has a header id above zero.
        /// </summary>
        public async Task LoadDocAsync(int iVoucherType, long iId, LoadTransactionBy objLoadBy = LoadTransactionBy.HeaderId, int[] arrActionId = null)
        {
            wndTransactions objTrans = new wndTransactions();
            objTrans.SecurityRights = arrActionId;
            await objTrans.ShowDocAsync(iVoucherType, iId, objLoadBy);
            if (iVoucherType != 0)
            {
                objTrans.VoucherType = iVoucherType;
            }

            if (objTrans.m_objTrans.Header.HeaderId > 0)
            {
                GlobalPref.AppEvents.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.EditClicked, objTrans));
            }
        }

        /// <summary>
        /// Subscribes to the window's Loaded event before raising EditClicked, so objTrans_Loaded
        /// runs once that window has been loaded.
        /// </summary>
        public wndVoucherPopup(int iBaseVoucherType, int iLinkVoucherType, int iHeaderId)
        {
            m_iBaseVoucher = iBaseVoucherType;
            m_iLinkVoucher = iLinkVoucherType;
            m_iHeaderId = iHeaderId;
            m_bLoaded = false;
            InitializeComponent();
            objTrans = new wndTransactions();
            objTrans.Loaded += new RoutedEventHandler(objTrans_Loaded);
            objTrans.VoucherType = iLinkVoucherType;

            // Takes ActionId from the first Menu entry with MenuType 1 and TypeId equal to the
            // link type; with no match SecurityRights is left unset.
            DetailedMenuPermission[] arrMenuRights = ((DetailedMenuPermission[])(Application.Current.Properties["Menu"])).Where(p => p.MenuType == 1 && p.TypeId == iLinkVoucherType).ToArray();
            if (arrMenuRights.Length > 0)
            {
                objTrans.SecurityRights = arrMenuRights[0].ActionId;
            }

            GlobalPref.AppEvents.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.EditClicked, objTrans));
        }

        /// <summary>
        /// Finds the key field for the base voucher, asks for its pending lines for the one header
        /// id as of today, and, if any come back, resets the window and shows them through the
        /// matching link column.
        /// </summary>
        private async void objTrans_Loaded(object sender, RoutedEventArgs e)
        {
            byte iKeyField = 0;

            // Link fields list base vouchers under negated ids, for example base 12 under ID -12;
            // the first match's Tag, converted to a byte, becomes the key field, and with no match
            // it stays 0.
            IdNamePair[] arrPair = objTrans.LinkFields.Where(p => p.ID == -m_iBaseVoucher).ToArray();


            if (arrPair.Length > 0)
            {
                iKeyField = Convert.ToByte(arrPair[0].Tag);
            }

            Output objOutput = await GlobalPref.CallServeRequestAsync(new object[] { TransMethods.LoadPendingTransactions, m_iBaseVoucher, m_iLinkVoucher, new Date(GlobalPref.CalType).GetToday(GlobalPref.CalType).Value, iKeyField, new int[] { m_iHeaderId } });
            // A non-empty Message is traced as an error and nothing is displayed.
            if (objOutput.Message != null && objOutput.Message.Length > 0)
            {
                GlobalPref.TraceError(objOutput.Message);
            }
            else
            {
                if (objOutput.ReturnData != null)
                {
                    DetailedPendingLink[] arrLinkData = (DetailedPendingLink[])objOutput.ReturnData;

                    if (arrLinkData == null || arrLinkData.Length == 0)
                    {
                        return;
                    }

                    // A first row whose VoucherNo equals this resource key signals that nothing
                    // can be converted; the key is looked up to get the traced text.
                    if (arrLinkData[0].VoucherNo == "msgNoDataFoundToConvert")
                    {
                        GlobalPref.TraceError(GlobalPref.GetResourceValueResx("msgNoDataFoundToConvert"));
                        return;
                    }
                    else
                    {
                        // Rows without a positive pending value are dropped.
                        arrLinkData = arrLinkData.Where(p => p.PendingValue > 0).ToArray();
                    }

                    await objTrans.ResetScreen(true, true, false);

                    // Splits the rows into parallel arrays in which index i belongs to row i, the
                    // shape DisplayPendingData takes.
                    decimal[] arrPendingValues = new decimal[arrLinkData.Length];
                    string[] arrVoucherNos = new string[arrLinkData.Length];
                    TransBody[] arrBody = new TransBody[arrLinkData.Length];
                    long[] arrRefIds = new long[arrLinkData.Length];
                    decimal[] arrExtra = new decimal[arrLinkData.Length];

                    for (int i = 0; i < arrLinkData.Length; i++)
                    {
                        arrPendingValues[i] = arrLinkData[i].PendingValue;
                        arrVoucherNos[i] = arrLinkData[i].VoucherNo;
                        arrBody[i] = arrLinkData[i].BodyData;
                        arrRefIds[i] = arrLinkData[i].RefId;
                        arrExtra[i] = arrLinkData[i].Extra;
                    }

                    Focus.TranSettings.DataStructs.LinkDefinition objLink = null;

                    // Picks the first body column whose field id is 35 and whose MasterLink, cut
                    // to its low 16 bits, equals the base voucher; that column's
                    // FieldProperties.Tag holds the LinkDefinition.
                    for (int i = 0; i < objTrans.grdBody.Columns.Count; i++)
                    {
                        if ((objTrans.grdBody.Columns[i].Tag as FieldProperties).FieldId == 35 && ((objTrans.grdBody.Columns[i].Tag as FieldProperties).MasterLink & 0xffff) == m_iBaseVoucher)
                        {
                            objLink = (objTrans.grdBody.Columns[i].Tag as FieldProperties).Tag as Focus.TranSettings.DataStructs.LinkDefinition;
                            break;
                        }
                    }

                    // Without such a column the pending lines are not displayed; otherwise the two
                    // link flags are set before DisplayPendingData reads the link, and
                    // SetMaxRelease follows the display.
                    if (objLink != null)
                    {
                        objLink.UseLinkForLoading = false;
                        objLink.LoadBaseDocDtlsAtLinking = true;
                        await objTrans.DisplayPendingData(arrBody, arrVoucherNos, arrPendingValues, arrRefIds, arrExtra, false, m_iBaseVoucher, iKeyField, objLink, true);
                        objTrans.SetMaxRelease(m_iBaseVoucher, false);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps an existing Transaction in a new transactions window and raises EditClicked for
        /// it; the objTrans field stays null on this path.
        /// </summary>
        public wndVoucherPopup(Transaction objTran)
        {
            m_bLoaded = false;
            InitializeComponent();
            wndTransactions objTrans = new wndTransactions(objTran);
            GlobalPref.AppEvents.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.EditClicked, objTrans));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded event gets past this check and sets the flag.
            if (m_bLoaded)
            {
                return;
            }

            m_bLoaded = true;
        }
    }
}
