/*
 * Two helpers of the voucher-fields-mapping popup decide whether a voucher type needs a
 * nature-of-document choice and fill the combo box with its options. CheckDeliveryNotesDCType
 * checks whether a voucher type is derived from a fixed pair of base types and whether the section
 * is B2B. BindNatureOfDocument reads saved section mappings and the stored type, picks a list
 * type, loads it into fcboNatureOfDoc and switches the layout through NatureOfDocAlignment. Both
 * share the sError field for lookup errors, log to BeldaVikUI.log, and on an exception show a
 * message box and return false.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Focus.TranSettings.DataStructs;
using FControls;

using Microsoft.Win32;
#endregion
using DradeVel.BL;
namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        #region DeliveryNotesType

        /// <summary>
        /// Returns true only when iVType is among the voucher types found for base types
        /// "6144,6912" and sBType is exactly "B2B", compared case-sensitively.
        /// </summary>
        private bool CheckDeliveryNotesDCType(int iVType, string sBType)
        {
            bool bNOD = false;
            try
            {
                List<IdNamePair> lstVTypes = objBLGen.GetVTypesByBaseVType("6144,6912", ref sError, 0);
                // A lookup error is only logged, and lstVTypes is still used afterwards.
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CheckDeliveryNotesDcType : GetVTypesByBaseVType - " + sError);
                }
                if (lstVTypes.Where(x => x.ID == iVType).Count() > 0 && sBType == "B2B")
                {
                    bNOD = true;
                }
                return bNOD;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] ChcekMandatoryMappingData : " + ex.Message);
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        #endregion

        #region Nature of Document
        /// <summary>
        /// Returns true when a list was bound, or at once when bValidate is set and a stored type
        /// exists; otherwise it returns false.
        /// </summary>
        private bool BindNatureOfDocument(int iVoucherType, string sBType, int iNOD, bool bValidate)
        {
            bool bNOD = false;
            List<VoucherMapping> vList;
            int iNatureOfDocType;
            try
            {
                bNOD = false;
                vList = objBLPref.GetSectionsDataByVoucherType(iCompId, iVoucherType, ref sError);
                iNatureOfDocType = objBLPref.GetNatureOfDocumentType(iVoucherType, ref sError);
                // In validation mode a positive stored type is enough, so the combo box is left
                // untouched.
                if (iNatureOfDocType > 0 & bValidate)
                {
                    return true;
                }

                // A saved B2B section mapping for this voucher type overrides the stored type.
                if (vList.Count > 0 && vList.Any(x => x.iVoucherType == iVoucherType && x.sSectionName == "B2B"))
                {
                    List<VoucherMapping> filterData = vList.Where(x => x.iVoucherType == iVoucherType && x.sSectionName == "B2B").ToList();
                    // Only the first matching B2B row counts: an iNatureOfDocument of 4 gives list
                    // type 6, and any other value gives 2.
                    int iNatureOfSupply = filterData[0].iNatureOfDocument;
                    if (iNatureOfSupply == 4)
                    {
                        iNatureOfDocType = 6;
                    }
                    else
                    {
                        iNatureOfDocType = 2;
                    }
                }
                else if (iNatureOfDocType == 5 && sBType == "B2B" && objPref.bISD && iNOD != 1 && iNOD != 2)
                {
                    iNatureOfDocType = 5;
                }
                else if(iNatureOfDocType == 5)
                {
                    iNatureOfDocType = 2;
                }

                // Zero or below means no list applies, so NatureOfDocAlignment(false) is called
                // and false is returned.
                if (iNatureOfDocType > 0)
                {
                    var lstItems = objBLPref.GetNatureOfDocumentListByType(iNatureOfDocType, ref sError);
                    if (lstItems != null)
                    {
                        bNOD = true;
                        NatureOfDocAlignment(true);
                        fcboNatureOfDoc.ItemsSource = lstItems;
                        // The elements of lstItems must expose ID and Name properties for these
                        // binding paths to resolve.
                        fcboNatureOfDoc.SelectedValuePath = "ID";
                        fcboNatureOfDoc.DisplayMemberPath = "Name";

                    }
                    else
                    {
                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetNatureOfDocumentListByType : " + sError);
                        // A null list returns false without a message box and without changing the
                        // alignment.
                        return false;
                    }
                }
                else
                {
                    NatureOfDocAlignment(false);
                }

                return bNOD;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindNatureOfDocument : " + ex.Message);
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

        }
        #endregion

    }
}
