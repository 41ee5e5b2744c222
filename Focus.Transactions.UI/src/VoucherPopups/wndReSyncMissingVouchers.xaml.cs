/*
 * Finds vouchers that exist locally but not on the server within a date range, and sends them back
 * for resynchronisation. Loading the window fetches a voucher-type record whose Tag lists the
 * types to compare. Check asks for the local and the server voucher numbers of those types,
 * compares them, fills the grid with one row per missing number and keeps a per-type summary.
 * ReSync sends that summary to the server. Check relies on Loaded having run first, because both
 * of its server calls read m_objVoucherTypeId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using Focus.Conn;
using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndReSyncMissingVouchers.xaml
    /// </summary>
    public partial class wndReSyncMissingVouchers : FPopupWindow
    {
        /// <summary>
        /// Filled on load. Its ID, and its Name parsed as an integer, are passed with the server
        /// queries, and its Tag holds an IdNamePair[] of the voucher types to compare.
        /// </summary>
        IdNamePair m_objVoucherTypeId;
        /// <summary>
        /// Missing vouchers grouped by type, each Tag being a string[] of voucher numbers. It is
        /// replaced by every completed check and sent unchanged by ReSync.
        /// </summary>
        IdNamePair[] m_arrMissing;
        /// <summary>
        /// Initializes a new instance of the <see cref="wndReSyncMissingVouchers"/> class.
        /// </summary>
        public wndReSyncMissingVouchers()
        {
            InitializeComponent();
            // The columns bind to Name and Tag, so each grid row must carry the type name and a
            // single voucher number in Tag.
            CreateGrid();
        }
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetVoucherTypeForSync);
            // The cast assumes the server returns an IdNamePair; everything Check does depends on
            // this value.
            m_objVoucherTypeId = (IdNamePair)objOutput.ReturnData;
        }
        private void CreateGrid()
        {
            grdVouchers.AddColumn(new ColumnDetails
            {
                HeaderText = "Voucher Type",
                DataPropertyName = "Name",
                Width = 175
            });
            grdVouchers.AddColumn(new ColumnDetails
            {
                HeaderText = "Vouchers No",
                DataPropertyName = "Tag",
                Width = 175
            });
        }
        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            // Check stays disabled from here on, and nothing in this class enables it again.
            // ReSync is enabled only once a comparison has finished.
            btnCheck.IsEnabled = false;
            #region id fetch
            IdNamePair[] arrLocal = null;
            IdNamePair[] arrServer = null;
            Output objOutput = null;
            String sIP = null;
            int iStartDate = 0;
            int iEndDate = 0;
            #endregion
            iStartDate = dtStartDate.Date;
            iEndDate = dtEndDate.Date;
            // Only the type IDs are sent to the server; the names in this array are used later to
            // label the missing rows.
            var arrVID = m_objVoucherTypeId.Tag as IdNamePair[];
            List<int> lstid = new List<int>();
            for (int j = 0; j < arrVID.Length; j++)
            {
                lstid.Add(arrVID[j].ID);
            }
            var arrVoucherTypeId = lstid.ToArray();
            objOutput = GlobalPref.CallServeRequest(TransMethods.GetVoucherNo, arrVoucherTypeId, iStartDate, iEndDate, m_objVoucherTypeId.ID);
            arrLocal = (IdNamePair[])objOutput.ReturnData;
            // Application.Current.Properties must hold a ServSetting under this key. Its
            // organization server name is logged and passed to the server-side query.
            sIP = ((ServSetting)(Application.Current.Properties["ServSetting"])).Organization.ServerName;
            if (FConvert.ContainsLog())
            {
                FConvert.LogFile("ResyncLog.txt", string.Format("{0} - Server IP : {1}", DateTime.Now, sIP));
            }
            try
            {
                // If this call throws, the exception is logged, shown to the user and the
                // comparison stops.
                objOutput = GlobalPref.CallServeRequest(TransMethods.GetVoucherNoServer, arrVoucherTypeId, iStartDate, iEndDate, m_objVoucherTypeId.ID, sIP, Convert.ToInt32(m_objVoucherTypeId.Name));
            }
            catch (Exception ex)
            {
                FConvert.LogFile("ResyncLog.txt", string.Format("{0} - Exception : {1}", DateTime.Now, ex.Message));
                MessageBox.Show(ex.Message);
                return;
            }
            arrServer = (IdNamePair[])objOutput.ReturnData;
            // The comparison result both fills the grid and becomes exactly what ReSync will send.
            m_arrMissing = CheckMissingVoucher(arrLocal, arrServer);
            btnReSync.IsEnabled = true;
        }
        /// <summary>
        /// Returns, for each local voucher type, the voucher numbers the server lacks, matching
        /// types by ID and numbers by exact string equality. Example: local type 5 with A, B, C and
        /// server type 5 with only B gives two grid rows (A and C) and one returned entry whose Tag
        /// is {A, C}.
        /// </summary>
        private IdNamePair[] CheckMissingVoucher(IdNamePair[] arrLocal, IdNamePair[] arrServer)
        {
            //Logic to check missing  
            #region id fetch

            int i = 0;
            int j = 0;
            int k = 0;
            int iIndex = 0;
            IdNamePair orgObj = null;
            List<string> lstVouchers;
            List<IdNamePair> lst;
            List<IdNamePair> lstOrgObj = new List<IdNamePair>();
            string[] arrFSVoucher;
            string[] arrFSeVoucher;
            #endregion
            lst = new List<IdNamePair>();
            // If the local side is empty or null, nothing is reported. Local vouchers whose type
            // the server does not return are all listed as missing.
            if (arrLocal != null && arrLocal.Length > 0)
            {
                for (i = 0; i < arrLocal.Length; i++)
                {
                    lstVouchers = new List<string>();
                    bool bFound = false;
                    for (j = 0; arrServer != null && j < arrServer.Length; j++)
                    {
                        if (arrLocal[i].ID == arrServer[j].ID)
                        {
                            bFound = true;
                            arrFSVoucher = (string[])arrServer[j].Tag;
                            arrFSeVoucher = (string[])arrLocal[i].Tag;
                            for (k = 0; k < arrFSeVoucher.Length; k++)
                            {
                                // iIndex reaches the array length only when no server number
                                // matched, which marks this local number as missing.
                                for (iIndex = 0; iIndex < arrFSVoucher.Length; iIndex++)
                                {
                                    if (arrFSeVoucher[k] == arrFSVoucher[iIndex])
                                        break;
                                }
                                if (iIndex == arrFSVoucher.Length)
                                    lstVouchers.Add(arrFSeVoucher[k]);
                            }
                        }
                    }
                    if (!bFound)
                        lstVouchers.AddRange((string[])arrLocal[i].Tag);
                    if (lstVouchers.Count > 0)
                    {
                        // The display name comes from the first type with the same ID in the list
                        // fetched on load, and it overwrites the name held in arrLocal.
                        var vNew = (m_objVoucherTypeId.Tag as IdNamePair[]).Where(p => p.ID == arrLocal[i].ID);
                        if (vNew != null)
                        {
                            arrLocal[i].Name = vNew.ToArray()[0].Name;
                        }
                        // The returned entry keeps all missing numbers for a type in one string[]
                        // Tag, while the grid list below gets one row per number.
                        orgObj = new IdNamePair(arrLocal[i].ID, arrLocal[i].Name, lstVouchers.ToArray());
                        lstOrgObj.Add(orgObj);
                        for (int n = 0; n < lstVouchers.Count; n++)
                        {
                            lst.Add(new IdNamePair(arrLocal[i].ID, arrLocal[i].Name, lstVouchers[n]));
                        }
                    }
                }
            }
            // The grid is refreshed on every check, so it is emptied when nothing is missing.
            grdVouchers.DataSource = lst.ToArray();
            return lstOrgObj.ToArray();
        }
        private void btnReSync_Click(object sender, RoutedEventArgs e)
        {
            // Sends the last computed result without reading the Output the server returns.
            GlobalPref.CallServeRequest(TransMethods.ReSyncMissingVoucher, m_arrMissing);
        }
        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
