using System;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using BL = DradeVel.BL;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-1 screen's tag look-up, which no piece holds; it waits with the screen.
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        /// <summary>
        /// The multi-entity tag look-up, as the other returns screens bind it (grdMainGSTR2A,
        /// wndGSTR1ExcelCSVJSON): the preference tag's table for the year, its active top-level
        /// entries.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                int iYearId = BL.GetiYearID.iYearID;
                var lstTag = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (lstTag != null)
                {
                    if (lstTag.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        foptMultyEntiyTag.TableView = string.Format(lstTag[0].TableName + "_" + iYearId.ToString());
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = lstTag[0].MasterName;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] BindOptTags : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] BindOptTags : " + ex.Message.ToString());
            }
        }
    }
}
