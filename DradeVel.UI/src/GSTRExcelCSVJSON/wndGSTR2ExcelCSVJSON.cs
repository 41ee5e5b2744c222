using System;
using System.Collections.Generic;
using System.Windows;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-2 Excel/CSV/JSON window's members its piece uses and no piece holds: the
    /// constructor, which reads the GSTR-2 upload's sections (BLPreferences'
    /// GetSectionsDataforGSTR2ExcelUpload) with each section's mapped fields into VouchersMap and
    /// shows their summary (populateControls), and the sort key of its sections.
    /// </summary>
    public partial class wndGSTR2ExcelCSVJSON
    {
        List<VoucherMapping> VouchersMap = new List<VoucherMapping>();

        public wndGSTR2ExcelCSVJSON()
        {
            InitializeComponent();
            int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
            string sError = string.Empty;
            BLPreferences objBLPref = new BLPreferences();
            VouchersMap = objBLPref.GetSectionsDataforGSTR2ExcelUpload(iCompId, ref sError) ?? new List<VoucherMapping>();
            foreach (VoucherMapping objVM in VouchersMap)
                objVM.GSTFieldsMap = objBLPref.GetVoucherMappingDatabyVtBt(iCompId, objVM.iVoucherType, objVM.sSectionName, ref sError) ?? new List<GSTFieldsMapping>();
            if (!string.IsNullOrEmpty(sError))
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR2ExcelCSVJSON] : " + sError);
            populateControls();
        }

        /// <summary>
        /// Pads every run of digits to ten places, as the returns windows sort their sections and
        /// documents (grdEWayBill's).
        /// </summary>
        public static string PadNumbers(string input)
        {
            return grdEWayBill.PadNumbers(input);
        }
    }
}
