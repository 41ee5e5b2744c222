/*
 * Two public hooks post tax for a transaction row, and they differ only in the last argument they
 * pass to shared posting code: 0 or 1. Each hook reads BL_General.bCrDrbodyFlds to choose a route.
 * When the flag is set, PostCreditDebitNotesTaxBody runs and its bool becomes the hook's result.
 * Otherwise PostCreditDebitNotesTax runs and the hook reports true once it finishes. Neither hook
 * lets an exception escape.
 */
using System;
using System.Windows.Controls;
using System.Web.UI.WebControls;
using System.Windows;
using DataGrid = System.Windows.Controls.DataGrid;
using ComboBox = System.Windows.Controls.ComboBox;
using Keys = System.Windows.Forms.Keys;
using MessageBox = System.Windows.MessageBox;
using Focus.Common;
using VerticalAlignment = System.Windows.VerticalAlignment;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using DataTable = System.Data.DataTable;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Page = System.Windows.Controls.Page;
using Point = System.Windows.Point;
using System.Xml.Serialization;
using Common = Focus.Common;

namespace DradeVel.UI

{
    public partial class ClsDradeVel
    {

        /// <summary>
        /// Passes 0 as the last argument, and the transaction, settings, field id, field name and
        /// row index go through unchanged.
        /// </summary>
        public bool PostCNotesTax(Focus.Transactions.DataStructs.Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {

                // The flag is read on every call, so changing it between calls switches the route
                // the next call takes.
                if (BL_General.bCrDrbodyFlds)
                {
                    if (PostCreditDebitNotesTaxBody(objTrans, objSettings, iFieldId, strFieldName, iRowindex, 0))
                        return true;
                    else
                        return false;

                }
                else
                {


                    // Nothing from this call is checked, so true here means only that no exception
                    // was thrown.
                    PostCreditDebitNotesTax(objTrans, objSettings, iFieldId, strFieldName, iRowindex, 0);

                    return true;
                }
            }
            catch (Exception Ex)
            {
                // Errors are caught rather than passed to the caller. The user sees the message, a
                // timestamped line goes to BeldaVikUI.log, and the hook returns false.
                FControls.FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log label is PostNotesTax rather than the method's own name, so search the
                // log for that text.
                Common.DataStructs.FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] " + "PostNotesTax : " + Ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Works like PostCNotesTax but passes 1 as the last argument to whichever routine the flag
        /// selects.
        /// </summary>
        public bool PostDNotesTax(Focus.Transactions.DataStructs.Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {

                if (BL_General.bCrDrbodyFlds)
                {
                    if (PostCreditDebitNotesTaxBody(objTrans, objSettings, iFieldId, strFieldName, iRowindex, 1))
                        return true;
                    else
                        return false;

                }
                else
                {
                    PostCreditDebitNotesTax(objTrans, objSettings, iFieldId, strFieldName, iRowindex, 1);

                    return true;
                }
            }
            catch (Exception Ex)
            {
                // Same handling as PostCNotesTax, with log lines labelled PostDNotesTax.
                FControls.FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] " + "PostDNotesTax : " + Ex.Message);
                return false;
            }
        }
    }
}
