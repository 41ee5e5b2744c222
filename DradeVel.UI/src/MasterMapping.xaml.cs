/*
 * Code-behind for a popup window that maps e-invoice fields to master and voucher fields across
 * several grids. When the user leaves the sFocusFieldName cell of a row, the row's value is read
 * as a master type id. The master fields for that type are fetched through _BLEInvoice, or taken
 * from the lstFMasterFields cache that all grids share. Column 4 and the sFocusMasterFieldName
 * cell of that row are then re-sourced from that list. GetVoucherGridFields builds the voucher
 * field list: a blank entry, the business-layer fields, a fixed set of extra entries, and the
 * entry whose sColumn is "1" relabelled by voucher kind. Escape and the cancel button close the
 * window, and exceptions are logged to Focus8GSTUI.log and shown in a message box.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Windows.Controls.Primitives;

namespace DradeVel.UI
{
    public partial class wndEInvoiceFieldsMapping : FPopupWindow
    {
        #region Private Methods
        /// <summary>
        /// Shared CellLeave handler for the mapping grids. It acts only when the cell being left is
        /// in the sFocusFieldName column, and it picks the grid by its element name. A grid whose
        /// name matches none of the branches is ignored.
        /// </summary>
        private void FgEInvoice_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // The sender is cast to FGrid only to read its Name. Each branch then works
                // directly on its own named field (fgDispatch, fgShipping and so on), not on this
                // local.
                FGrid fgGrdAttributes = (FGrid)sender;
                // Col is read but not used below. Row selects the row whose cells are read, and
                // e.RowIndex selects the row whose cell is rewritten.
                int Col = e.ColumnIndex;
                int Row = e.RowIndex;

                if (e.ColumnName == "sFocusFieldName")
                {
                    if (((FrameworkElement)fgGrdAttributes).Name == "fgBuyer")
                    {
                    }
                    else if (((FrameworkElement)fgGrdAttributes).Name == "fgDispatch")
                    {
                        // The displayed text is checked first, so a row with an empty or
                        // whitespace-only selection is left untouched. Its column 4 source and
                        // sFocusMasterFieldName cell keep whatever they held before.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgDispatch.GetText(Row, "sFocusFieldName"))))
                        {
                            // The underlying value, not the displayed text, is parsed as the
                            // master type id.
                            string sValue = Convert.ToString(fgDispatch.GetValue(Row, "sFocusFieldName"));
                            Int32 iMasterTypeId = -1;
                            // The result of TryParse is not checked. A non-numeric or null value
                            // leaves iMasterTypeId at 0. For example, "12" gives 12 and goes on to
                            // the lookup, while "abc" gives 0 and takes the else branch, which
                            // empties the dropdown.
                            Int32.TryParse(sValue, out iMasterTypeId);
                            if (iMasterTypeId > 0)
                            {
                                List<GSTFieldsMapping> lstMasterFields = new List<GSTFieldsMapping>();
                                lstMasterFields.Add(new GSTFieldsMapping()
                                {
                                    sFocusFieldName = "",
                                    sColumn = "",
                                    sTableName = "",
                                    sTablePkey = "",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 0
                                });
                                // lstFMasterFields is a per-window cache keyed by master type. It
                                // is shared by every grid, so a type first fetched from the
                                // dispatch grid is reused by the shipping, item, payment,
                                // reference and export grids without another business-layer call.
                                if (!(lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).Count()>0))
                                {
                                    // Cache miss: the master fields for this company and type are
                                    // loaded from the business layer. The result replaces the list
                                    // built just above.
                                    lstMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterTypeId);
                                    
                                    // A null or empty result becomes an empty list and is not
                                    // cached. The next cell leave for the same type therefore
                                    // calls GetMasterFields again instead of reusing the empty
                                    // answer.
                                    if (lstMasterFields == null || !(lstMasterFields.Count > 0))
                                    {
                                        lstMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        // Only a non-empty result is cached. The stored MFields is
                                        // the same list object that is handed to the grid below.
                                        lstFMasterFields.Add(new FMasterFields
                                        {
                                            iMasterType = iMasterTypeId,
                                            MFields = lstMasterFields
                                        });
                                    }
                                }
                                else
                                {
                                    // Cache hit: the first cached entry for this type is used.
                                    // Because entries are only added on a miss, each type has at
                                    // most one entry.
                                    lstMasterFields= lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).ToList()[0].MFields;
                                }
                                // Column 4 gets the chosen list as its new source, with
                                // sFocusFieldName and sColumn passed as the two member names.
                                // ChangeSource is always called before SetCellText, so the cell is
                                // filled from a column whose source already matches the new type.
                                fgDispatch.ChangeSource(4, lstMasterFields.ToArray(), "", "", "sFocusFieldName", "sColumn");
                                // The same list is pushed into the sFocusMasterFieldName cell of
                                // the row that was left, so that row's choices follow the master
                                // type just picked.
                                fgDispatch.SetCellText(e.RowIndex, "sFocusMasterFieldName", lstMasterFields.ToArray());
                            }
                            else
                            {
                                // A zero or negative id, including any unparsable value, replaces
                                // both the column 4 source and the row's sFocusMasterFieldName
                                // cell with empty arrays. This clears master-field choices that
                                // belonged to an earlier type.
                                fgDispatch.ChangeSource(4, new List<GSTFieldsMapping>().ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgDispatch.SetCellText(e.RowIndex, "sFocusMasterFieldName", new List<GSTFieldsMapping>().ToArray());
                            }
                        }
                    }
                    else if (((FrameworkElement)fgGrdAttributes).Name == "fgShipping")
                    {
                        // Shipping grid follows the same flow as the dispatch grid: a non-blank
                        // selection is parsed as a master type id and looked up in the shared
                        // cache or the business layer.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgShipping.GetText(Row, "sFocusFieldName"))))
                        {
                            string sValue = Convert.ToString(fgShipping.GetValue(Row, "sFocusFieldName"));
                            Int32 iMasterTypeId = -1;
                            // As in the dispatch branch, an unparsable value leaves the id at 0
                            // and falls through to the clearing branch.
                            Int32.TryParse(sValue, out iMasterTypeId);
                            if (iMasterTypeId > 0)
                            {
                                List<GSTFieldsMapping> lstMasterFields = new List<GSTFieldsMapping>();
                                lstMasterFields.Add(new GSTFieldsMapping()
                                {
                                    sFocusFieldName = "",
                                    sColumn = "",
                                    sTableName = "",
                                    sTablePkey = "",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 0
                                });
                                if (!(lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).Count() > 0))
                                {
                                    // Loaded only when no grid has cached this type yet. An empty
                                    // or null result is not cached, so it is retried on the next
                                    // leave.
                                    lstMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterTypeId);

                                    if (lstMasterFields == null || !(lstMasterFields.Count > 0))
                                    {
                                        lstMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields
                                        {
                                            iMasterType = iMasterTypeId,
                                            MFields = lstMasterFields
                                        });
                                    }
                                }
                                else
                                {
                                    // Reuses the list that any grid cached earlier for this type.
                                    lstMasterFields = lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).ToList()[0].MFields;
                                }
                                // Re-sources column 4 of the shipping grid and then the left row's
                                // sFocusMasterFieldName cell, in the same order as the dispatch
                                // branch.
                                fgShipping.ChangeSource(4, lstMasterFields.ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgShipping.SetCellText(e.RowIndex, "sFocusMasterFieldName", lstMasterFields.ToArray());
                            }
                            else
                            {
                                // No valid master type, so the shipping grid's column 4 source and
                                // this row's cell are cleared with empty arrays.
                                fgShipping.ChangeSource(4, new List<GSTFieldsMapping>().ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgShipping.SetCellText(e.RowIndex, "sFocusMasterFieldName", new List<GSTFieldsMapping>().ToArray());
                            }
                        }
                    }
                    else if (((FrameworkElement)fgGrdAttributes).Name == "fgItem")
                    {
                        // Item grid uses the same lookup and re-sourcing steps against fgItem.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgItem.GetText(Row, "sFocusFieldName"))))
                        {
                            string sValue = Convert.ToString(fgItem.GetValue(Row, "sFocusFieldName"));
                            Int32 iMasterTypeId = -1;
                            // Parsed the same way. For example, "0" or a blank underlying value
                            // yields 0 and clears the row's choices.
                            Int32.TryParse(sValue, out iMasterTypeId);
                            if (iMasterTypeId > 0)
                            {
                                List<GSTFieldsMapping> lstMasterFields = new List<GSTFieldsMapping>();
                                lstMasterFields.Add(new GSTFieldsMapping()
                                {
                                    sFocusFieldName = "",
                                    sColumn = "",
                                    sTableName = "",
                                    sTablePkey = "",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 0
                                });
                                if (!(lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).Count() > 0))
                                {
                                    // A cache miss goes to the business layer with the window's
                                    // iCompId and the parsed type.
                                    lstMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterTypeId);

                                    if (lstMasterFields == null || !(lstMasterFields.Count > 0))
                                    {
                                        lstMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields
                                        {
                                            iMasterType = iMasterTypeId,
                                            MFields = lstMasterFields
                                        });
                                    }
                                }
                                else
                                {
                                    // A cache hit takes the first stored list for the type, which
                                    // is the same object the grid receives.
                                    lstMasterFields = lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).ToList()[0].MFields;
                                }
                                // The item grid's column 4 and the current row's
                                // sFocusMasterFieldName cell get the resolved list.
                                fgItem.ChangeSource(4, lstMasterFields.ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgItem.SetCellText(e.RowIndex, "sFocusMasterFieldName", lstMasterFields.ToArray());
                            }
                            else
                            {
                                // Clears the item grid's master-field choices when the id is not
                                // positive.
                                fgItem.ChangeSource(4, new List<GSTFieldsMapping>().ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgItem.SetCellText(e.RowIndex, "sFocusMasterFieldName", new List<GSTFieldsMapping>().ToArray());
                            }
                        }
                    }
                    else if (((FrameworkElement)fgGrdAttributes).Name == "fgPayment")
                    {
                        // Payment grid repeats the flow against fgPayment, reading the row given
                        // by e.RowIndex.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgPayment.GetText(Row, "sFocusFieldName"))))
                        {
                            string sValue = Convert.ToString(fgPayment.GetValue(Row, "sFocusFieldName"));
                            Int32 iMasterTypeId = -1;
                            // An unparsable value leaves 0, which selects the clearing path below.
                            Int32.TryParse(sValue, out iMasterTypeId);
                            if (iMasterTypeId > 0)
                            {
                                List<GSTFieldsMapping> lstMasterFields = new List<GSTFieldsMapping>();
                                lstMasterFields.Add(new GSTFieldsMapping()
                                {
                                    sFocusFieldName = "",
                                    sColumn = "",
                                    sTableName = "",
                                    sTablePkey = "",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 0
                                });
                                if (!(lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).Count() > 0))
                                {
                                    // Fetched only when no earlier leave on any grid has cached
                                    // this type.
                                    lstMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterTypeId);

                                    if (lstMasterFields == null || !(lstMasterFields.Count > 0))
                                    {
                                        lstMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields
                                        {
                                            iMasterType = iMasterTypeId,
                                            MFields = lstMasterFields
                                        });
                                    }
                                }
                                else
                                {
                                    // Reuses the shared cached list for this type.
                                    lstMasterFields = lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).ToList()[0].MFields;
                                }
                                // Column 4 source first, then the row's sFocusMasterFieldName
                                // cell, both from the same array contents.
                                fgPayment.ChangeSource(4, lstMasterFields.ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgPayment.SetCellText(e.RowIndex, "sFocusMasterFieldName", lstMasterFields.ToArray());
                            }
                            else
                            {
                                // Empties the payment grid's master-field choices for this row and
                                // column.
                                fgPayment.ChangeSource(4, new List<GSTFieldsMapping>().ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgPayment.SetCellText(e.RowIndex, "sFocusMasterFieldName", new List<GSTFieldsMapping>().ToArray());
                            }
                        }
                    }
                    else if (((FrameworkElement)fgGrdAttributes).Name == "fgReference")
                    {
                        // Reference grid repeats the flow against fgReference.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgReference.GetText(Row, "sFocusFieldName"))))
                        {
                            string sValue = Convert.ToString(fgReference.GetValue(Row, "sFocusFieldName"));
                            Int32 iMasterTypeId = -1;
                            // The id comes from the cell's value rather than its text, the same as
                            // in the other branches.
                            Int32.TryParse(sValue, out iMasterTypeId);
                            if (iMasterTypeId > 0)
                            {
                                List<GSTFieldsMapping> lstMasterFields = new List<GSTFieldsMapping>();
                                lstMasterFields.Add(new GSTFieldsMapping()
                                {
                                    sFocusFieldName = "",
                                    sColumn = "",
                                    sTableName = "",
                                    sTablePkey = "",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 0
                                });
                                if (!(lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).Count() > 0))
                                {
                                    // A cache miss calls the business layer. Null and empty
                                    // results both become an empty list and stay uncached.
                                    lstMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterTypeId);

                                    if (lstMasterFields == null || !(lstMasterFields.Count > 0))
                                    {
                                        lstMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields
                                        {
                                            iMasterType = iMasterTypeId,
                                            MFields = lstMasterFields
                                        });
                                    }
                                }
                                else
                                {
                                    // A cache hit returns the first entry stored for this type.
                                    lstMasterFields = lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).ToList()[0].MFields;
                                }
                                // Re-sources the reference grid's column 4 and then this row's
                                // sFocusMasterFieldName cell.
                                fgReference.ChangeSource(4, lstMasterFields.ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgReference.SetCellText(e.RowIndex, "sFocusMasterFieldName", lstMasterFields.ToArray());
                            }
                            else
                            {
                                // Clears the reference grid's choices when no positive master type
                                // id was found.
                                fgReference.ChangeSource(4, new List<GSTFieldsMapping>().ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgReference.SetCellText(e.RowIndex, "sFocusMasterFieldName", new List<GSTFieldsMapping>().ToArray());
                            }
                        }
                    }
                    else if (((FrameworkElement)fgGrdAttributes).Name == "fgExport")
                    {
                        // Export grid, the last branch, repeats the same lookup against fgExport.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgExport.GetText(Row, "sFocusFieldName"))))
                        {
                            string sValue = Convert.ToString(fgExport.GetValue(Row, "sFocusFieldName"));
                            Int32 iMasterTypeId = -1;
                            // Unparsable values leave 0 and take the clearing branch.
                            Int32.TryParse(sValue, out iMasterTypeId);
                            if (iMasterTypeId > 0)
                            {
                                List<GSTFieldsMapping> lstMasterFields = new List<GSTFieldsMapping>();
                                lstMasterFields.Add(new GSTFieldsMapping()
                                {
                                    sFocusFieldName = "",
                                    sColumn = "",
                                    sTableName = "",
                                    sTablePkey = "",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 0
                                });
                                if (!(lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).Count() > 0))
                                {
                                    // Fetched and cached only on a miss, with a non-empty result.
                                    lstMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterTypeId);

                                    if (lstMasterFields == null || !(lstMasterFields.Count > 0))
                                    {
                                        lstMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields
                                        {
                                            iMasterType = iMasterTypeId,
                                            MFields = lstMasterFields
                                        });
                                    }
                                }
                                else
                                {
                                    // Takes the cached list that any grid stored for this type.
                                    lstMasterFields = lstFMasterFields.Where(x => x.iMasterType == iMasterTypeId).ToList()[0].MFields;
                                }
                                // Points column 4 of the export grid and the current row's cell at
                                // the resolved list.
                                fgExport.ChangeSource(4, lstMasterFields.ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgExport.SetCellText(e.RowIndex, "sFocusMasterFieldName", lstMasterFields.ToArray());
                            }
                            else
                            {
                                // Clears the export grid's master-field choices for a non-positive
                                // id.
                                fgExport.ChangeSource(4, new List<GSTFieldsMapping>().ToArray(), "", "", "sFocusFieldName", "sColumn");
                                fgExport.SetCellText(e.RowIndex, "sFocusMasterFieldName", new List<GSTFieldsMapping>().ToArray());
                            }
                        }
                    }
                }
            }
#pragma warning disable
            catch (Exception ex)
            {
                // Any exception from the lookups or grid calls is logged with a timestamp and the
                // method name, then shown to the user. The handler itself does not rethrow, so no
                // exception escapes into the grid event.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] FgEInvoice_CellLeave : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the list of voucher fields for the given voucher type. It returns null both when
        /// the business layer gives null and when an exception is caught, and a message box has
        /// already been shown in each case, so callers only need to check for null.
        /// </summary>
        private List<GSTFieldsMapping> GetVoucherGridFields(int iVoucherType)
        {
            try
            {
                // sError is cleared first so that the message shown on failure comes from this
                // GetVoucherFields call and not from an earlier one.
                sError = string.Empty;
                List<GSTFieldsMapping> lstVoucherFields = _BLEInvoice.GetVoucherFields(iCompId, iVoucherType, ref sError);
                // A null list is the business layer's failure signal. An empty, non-null list is
                // accepted and still gets the blank entry and the fixed entries below.
                if (lstVoucherFields == null)
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                else
                {
                    // The result starts with one blank entry with empty strings and iHBSFM 0, so
                    // it always comes first, ahead of the business-layer fields.
                    List<GSTFieldsMapping> lstVoucherGrid = new List<GSTFieldsMapping>();
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "",
                        sColumn = "",
                        sTableName = "",
                        sTablePkey = "",
                        sJoinTableName = "",
                        sJoinPKey = "",
                        iHBSFM = 0
                    });
                    // Concat keeps order: the blank entry, then the fields exactly as returned by
                    // GetVoucherFields.
                    lstVoucherGrid = lstVoucherGrid.Concat(lstVoucherFields).ToList();
                    // From here on, fixed entries are appended after the business-layer fields,
                    // each with iHBSFM set to 2. This one reads iUnit from tCore_Indta_ joined to
                    // mCore_Units on iMasterId.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "Unit",
                        sColumn = "iUnit",
                        sTableName = "tCore_Indta_",
                        sTablePkey = "iBodyId",
                        sJoinTableName = "mCore_Units",
                        sJoinPKey = "iMasterId",
                        iHBSFM = 2
                    });
                    // Quantity reads fQuantity from tCore_Indta_, linked to tCore_Data_ on
                    // iBodyId.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "Quantity",
                        sColumn = "fQuantity",
                        sTableName = "tCore_Indta_",
                        sTablePkey = "iBodyId",
                        sJoinTableName = "tCore_Data_",
                        sJoinPKey = "iBodyId",
                        iHBSFM = 2
                    });
                    // Rate reads mRate from the same tables and key as Quantity.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "Rate",
                        sColumn = "mRate",
                        sTableName = "tCore_Indta_",
                        sTablePkey = "iBodyId",
                        sJoinTableName = "tCore_Data_",
                        sJoinPKey = "iBodyId",
                        iHBSFM = 2
                    });
                    // The next three entries come from tCore_Batch_ joined to tCore_Data_ on
                    // iBodyId. This one is the batch number.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "Batch No",
                        sColumn = "sBatchNo",
                        sTableName = "tCore_Batch_",
                        sTablePkey = "iBodyId",
                        sJoinTableName = "tCore_Data_",
                        sJoinPKey = "iBodyId",
                        iHBSFM = 2
                    });
                    // Expiry date reads iExpiryDate from the batch table.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "Expiry Date",
                        sColumn = "iExpiryDate",
                        sTableName = "tCore_Batch_",
                        sTablePkey = "iBodyId",
                        sJoinTableName = "tCore_Data_",
                        sJoinPKey = "iBodyId",
                        iHBSFM = 2
                    });
                    // MfDate reads iMfDate from the batch table.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "MfDate",
                        sColumn = "iMfDate",
                        sTableName = "tCore_Batch_",
                        sTablePkey = "iBodyId",
                        sJoinTableName = "tCore_Data_",
                        sJoinPKey = "iBodyId",
                        iHBSFM = 2
                    });
                    // Currency is the only fixed entry keyed on iCurrencyId in both its table and
                    // its join table.
                    lstVoucherGrid.Add(new GSTFieldsMapping
                    {
                        sFocusFieldName = "Currency",
                        sColumn = "iCurrencyId",
                        sTableName = "mCore_Currency",
                        sTablePkey = "iCurrencyId",
                        sJoinTableName = "tCore_Data_",
                        sJoinPKey = "iCurrencyId",
                        iHBSFM = 2
                    });
                    // iVType stays 0 when iVoucherType is not in lstEInvoiceVouchers. That sends
                    // the voucher to the Account branch below.
                    Int32 iVType = 0;
                    if (lstEInvoiceVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                    {
                        // When several entries share the voucher type, the first one decides the
                        // kind.
                        iVType = lstEInvoiceVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0].iVType;
                    }

                    // Only the entry whose sColumn is "1" is renamed, and the rename is made on
                    // that object inside the list. For example, iVType 3 labels it "Customer". If
                    // no entry has sColumn "1", nothing is renamed.
                    if (iVType == 1 || iVType == 3) //For vouchers which has customer goes ahead with Customer
                    {
                        if (lstVoucherGrid.Where(x => x.sColumn == "1").Count() > 0)
                        {
                            lstVoucherGrid.Where(x => x.sColumn == "1").ToList()[0].sFocusFieldName = "Customer";
                        }
                    }
                    else if (iVType == 2 || iVType == 4) //For vouchers which has vendor goes ahead with Vendor
                    {
                        // For example, iVType 4 labels the sColumn "1" entry "Vendor". In this
                        // branch, as in the customer branch, entries with sColumn "2" are kept.
                        if (lstVoucherGrid.Where(x => x.sColumn == "1").Count() > 0)
                        {
                            lstVoucherGrid.Where(x => x.sColumn == "1").ToList()[0].sFocusFieldName = "Vendor";
                        }
                    }
                    else //For everything goes as Account
                    {
                        // Every other iVType, including the default 0, labels the sColumn "1"
                        // entry "Account".
                        if (lstVoucherGrid.Where(x => x.sColumn == "1").Count() > 0)
                        {
                            lstVoucherGrid.Where(x => x.sColumn == "1").ToList()[0].sFocusFieldName = "Account";
                        }
                        // Only in the Account case are all entries whose sColumn is "2" dropped.
                        // The blank entry and the fixed entries have other sColumn values and
                        // survive this filter.
                        lstVoucherGrid = lstVoucherGrid.Where(x => x.sColumn != "2").ToList();
                    }
                    return lstVoucherGrid;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown, then reported to the caller as null, the same
                // result as a business-layer failure.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] GetVoucherGridFields : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }


        /// <summary>
        /// Key handler that closes the window only on Escape. Other keys pass through unchanged,
        /// and e.Handled is not set.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Cancel closes the window and runs no other step first.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
