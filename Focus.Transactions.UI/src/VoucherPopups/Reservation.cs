/*
 * Works out a product's reservation for the selected voucher row when the object is constructed,
 * and leaves the outcome in ReservedDetails, TotalQty and Status. The constructor reads the module
 * flags, batch preferences and voucher settings into one settings object, narrows the rows to the
 * selected product, and asks the server for its reservation type. Depending on that type and on
 * the direction and authorisation flags, it either stops early, opens an outward or inward
 * reservation dialog, or reserves on the server and runs the matching Assign method. The server
 * path then runs auto allocation and splitting before the total is summed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.Conn;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using ModulePacks = Focus.Common.DataStructs.ModuleList;
using InventoryTaggingFlags = Focus.Common.DataStructs.InventoryFlags;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// This class returns refernce on the basis of reserve type
    /// </summary>
    public partial class Reservation
    {
        #region Private Variable
        /// <summary>
        /// Reservation rows returned by the ReservStock call; the dispatch below reads the selected
        /// entry's type and flags from them.
        /// </summary>
        Reservations[] arrReservations;
        Reservations[] arrSplittedResStock;
        /// <summary>
        /// Product-filtered input rows, kept so the Assign methods can compare them with the server
        /// result.
        /// </summary>
        Reservations[] arrRes;
        Reservations[] arrProductWiseResDetail;
        /// <summary>
        /// Inventory tagging preference, passed to the ReservStock call.
        /// </summary>
        int iInvTag;
        decimal dAlreadyReserved;
        int iVDate;
        bool m_bBinEnabled;
        bool m_bBatchEnabled;
        #endregion

        /// <summary>
        /// All work runs inside the constructor, and the callers read the results from the
        /// properties it sets. The early returns decide which of those properties get set: type 1
        /// sets only TotalQty, and the dialog paths set ReservedDetails, TotalQty and Status from
        /// the dialog.
        /// </summary>
        public Reservation(Reservations[] arrProductReservation, int iVType, InvTagInVoucher InvTagInRes, int iSelectedRowIndex, bool bReserveType, Boolean bInwardDocument, int iHeaderId, bool bAllowExpBatches, int iDate, bool bBinEnabled, bool bBatchEnabled)
        {
            ResPrefVWSettings ResPrefSettings = new ResPrefVWSettings();
            // The module list is a bit mask, so any non-zero AND with the WMS bit turns WMS
            // support on.
            if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModulePacks.WMS) > 0)
            {
                ResPrefSettings.IsWMSEnabled = true;
            }
            if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModulePacks.THREEPL) > 0)
            {
                ResPrefSettings.Is3PLEnabled = true;
            }

            ResPrefSettings.IgnoreDayInExp = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.INV_BATCH, (int)BatchPreferences.ALLOW_DURING_DAY_EXPIRE));
            ResPrefSettings.CanNotSellBatchExpInNext = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.INV_BATCH, (int)BatchPreferences.CANT_SELL_EXPIRE_IN_AFTER_DAYS));

            object objExpireInNextNo = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.INV_BATCH, (int)BatchPreferences.CANT_SELL_EXPIRE_IN_AFTER_DAYS_NO);
            // Convert.ToInt32 throws on an empty string, so a blank or null preference leaves the
            // default count in place.
            if (Convert.ToString(objExpireInNextNo) != "")
            {
                ResPrefSettings.CantSellBatchesExpireInNextNo = Convert.ToInt32(objExpireInNextNo);
            }
            ResPrefSettings.CantSellBatchesExpireInNextMonth = Convert.ToByte(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.INV_BATCH, (int)BatchPreferences.CANT_SELL_EXPIRE_IN_AFTER_DAYS_INTERVAL));
            ResPrefSettings.DecimalQuantity = Convert.ToInt16(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.PRODUCT_DIMENSIONS, (int)ProductPreferences.NO_OF_DECIMAL_QTY));

            this.iInvTag = Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.DOCUMENTS, (int)DocumentPreferences.INVENTORY_TAGGING));
            // Fetches the settings for this voucher type from the server and allows expired
            // batches when the WarnOnUsingExpiredBatch bit is set in the inventory flags.
            if ((((VWVoucherSettings)(GlobalPref.CallServeRequest(Focus.Common.DataStructs.TransMethods.GetVWVoucherSettings, iVType)).ReturnData).Inventory.InventoryFlag & (ulong)InventoryTaggingFlags.WarnOnUsingExpiredBatch) > 0)
            {
                ResPrefSettings.AllowExpBatches = true;
            }
            // Marks only the chosen row as selected. This runs before the product filter so the
            // flag stays on the matching row once the other rows are dropped.
            for (int i = 0; i < arrProductReservation.Length; i++)
            {
                if (i == iSelectedRowIndex)
                    arrProductReservation[i].IsSelected = true;
                else
                    arrProductReservation[i].IsSelected = false;
            }
            // iSelectedRowIndex must index the unfiltered array. For example, with products 5, 7,
            // 5 and index 2, the filter keeps the two rows for product 5, and the second of them
            // is selected.
            int iProductId = arrProductReservation[iSelectedRowIndex].ProductId;
            arrProductReservation = arrProductReservation.Where(p => p.ProductId == iProductId).ToArray();
            this.m_bBinEnabled = bBinEnabled;
            this.m_bBatchEnabled = bBatchEnabled;
            this.iVDate = iDate;
            //for search voucher if inventory tag is full then reserve stock is enable and in validatequantity only must be 1 for allow entering quantity
            if (InvTagInRes == InvTagInVoucher.Full)
            {
                InvTagInRes = InvTagInVoucher.Yes;
            }
            // First throws if the server result has no row for this product. Type 1 returns here,
            // before the dialogs, auto allocation or splitting, and Status keeps its default.
            if (((Reservations[])(GlobalPref.CallServeRequest(TransMethods.GetReservationType, arrProductReservation)).ReturnData).Where(p => p.ProductId == iProductId).First().ReserveType == 1)
            {
                Focus.Transactions.DataStructs.ReservedDetails reservedDetails = new Focus.Transactions.DataStructs.ReservedDetails();
                TotalQty = GetTotalReseredQty(ReservedDetails);
                return;
            }
            else
            {
                // Outward voucher with bReserveType set: the stock reservation dialog decides the
                // result. Status takes the dialog's nullable result, and the method returns before
                // auto allocation.
                if (!bInwardDocument && bReserveType)//If it is outward voucher and auth is o then open this window
                {
                    wndStockReservation SRWindow = new wndStockReservation(arrProductReservation, ResPrefSettings, InvTagInRes, iSelectedRowIndex, bReserveType, iHeaderId, iVDate, bAllowExpBatches, bBinEnabled, bBatchEnabled);
                    SRWindow.ShowDialog();
                    ReservedDetails = SRWindow.StockReservationDetails;
                    TotalQty = GetTotalReseredQty(ReservedDetails);
                    Status = SRWindow.DialogResult;
                    return;
                }
                else if (bInwardDocument & bReserveType)//If it is inward voucher and auth is o then open inward window
                {

                    // Same handling as the outward case, but through the inward window.
                    wndInwardReservation inwRes = new wndInwardReservation(arrProductReservation, ResPrefSettings, InvTagInRes, iSelectedRowIndex, bReserveType, iHeaderId, bAllowExpBatches);
                    inwRes.ShowDialog();

                    ReservedDetails = inwRes.StockReservationDetails;
                    TotalQty = GetTotalReseredQty(ReservedDetails);
                    Status = inwRes.DialogResult;
                    return;
                }
                else//If authdiff flag is enable or authorize flag is N
                {
                    // Three-state direction flag for ReservStock: Yes gives true, and any other
                    // value apart from Full gives null. A Full setting was already changed to Yes
                    // above, so it also arrives here as true.
                    bool? IsInward = false;
                    this.iInvTag = Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.DOCUMENTS, (int)DocumentPreferences.INVENTORY_TAGGING));
                    if (InvTagInRes == InvTagInVoucher.Yes)
                    {
                        IsInward = true;
                    }
                    else if (InvTagInRes == InvTagInVoucher.Full)
                    {
                        IsInward = false;
                    }
                    else
                    {
                        IsInward = null;
                    }
                    Output objResponse = new Output();
                    arrRes = arrProductReservation;
                    // Reserves on the server using the after-authorisation call type.
                    objResponse = Connection.CallServeRequest(Common.DataStructs.ServiceType.Transaction, Focus.Common.DataStructs.TransMethods.ReservStock, arrProductReservation, ResPrefSettings, this.iInvTag, IsInward, false, iHeaderId, iDate, ResCallType.AfterAuth);//arg[2] is flag for inventory tagging setting in preference
                    arrReservations = ((List<Reservations>)objResponse.ReturnData).ToArray();
                   
                    //if item already selected, after auth difference also item is set as selected
                    if (arrReservations != null)
                    {
                        if (arrReservations.Where(p => p.IsSelected).Count() > 0)
                        {
                            int iSelIndex = Array.FindIndex(arrReservations, p => p.IsSelected == true);
                            arrReservations[iSelIndex].IsSelected = true;
                        }
                    }

                    // Each First call below needs at least one selected entry in the server
                    // result. Type 2 uses stock reservation. Type 3 picks a handler from the bin,
                    // batch and RMA flags: bin with batch, bin alone, batch with RMA, batch alone,
                    // and RMA when neither bin nor batch is set.
                    if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 2)
                    {
                        AssignStockReservedValue(arrReservations, arrRes, iSelectedRowIndex);
                    }
                    else if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 3)
                    {
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByBin)
                        {
                            if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                            {
                                if (!arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                                {
                                    AssignBinBatchReservedValue(arrReservations, arrRes, iSelectedRowIndex);
                                }
                            }
                            else
                            {
                                if (!arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                                {
                                    AssignBinReservedValue(arrReservations, arrRes, iSelectedRowIndex);
                                }
                            }
                        }
                        else if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                        {
                            if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                            {
                                AssignRMABatchReservedValue(arrReservations, arrRes, iSelectedRowIndex);
                            }
                            else
                            {
                                AssignBatchReservedValue(arrReservations, arrRes, iSelectedRowIndex);
                            }
                        }
                        else
                        {
                            AssignRMAReservedValue(arrReservations, arrRes, iSelectedRowIndex);
                        }
                    }
                }
            }
            // Reached only on the server reservation path. Auto allocation and splitting run after
            // the Assign step and before the total is summed, so TotalQty reflects their result.
            AutoAllocationReservation();

            SplittedReservedStock();
            TotalQty = GetTotalReseredQty(ReservedDetails);
            // Status is true on this path no matter how much was reserved.
            Status = true;
        }

        /// <summary>
        /// Only the first element's type and flags decide which list is summed. A null or empty
        /// array, a type other than 2 or 3, or any exception such as a failed cast gives 0.
        /// </summary>
        private static decimal GetTotalReseredQty(Reservations[] objReservedDetails)
        {
            decimal dQty = 0;
            try
            {
                if (objReservedDetails != null && objReservedDetails.Count() > 0)
                {
                    switch (objReservedDetails[0].ReserveType)
                    {
                        case 2:
                            // Example: a stock list with ReserveQty values of 2.5 and 4 gives 6.5.
                            dQty = ((StockReservationList)objReservedDetails[0]).StockList.Sum(p => p.ReserveQty);
                            break;
                        case 3:
                            // Bin with batch is tested before RMA, so a row that has bin, batch
                            // and RMA all set is summed from its batch list.
                            if (objReservedDetails[0].ReserveByBatch && objReservedDetails[0].ReserveByBin)
                            {
                                dQty = ((BatchReservationList)objReservedDetails[0]).BatchList.Sum(p => p.ReserveQty);
                            }
                            else if (objReservedDetails[0].ReserveByRMA)
                            {
                                // Each RMA entry counts as one unit, so three entries give 3
                                // whatever their quantities.
                                dQty = ((RMAReservationList)objReservedDetails[0]).RMAList.Count();
                            }
                            else if (objReservedDetails[0].ReserveByBatch)
                            {
                                dQty = ((BatchReservationList)objReservedDetails[0]).BatchList.Sum(p => p.ReserveQty);
                            }
                            else if (objReservedDetails[0].ReserveByBin)
                            {
                                dQty = ((BinReservationList)objReservedDetails[0]).BinList.Sum(p => p.ReserveQty);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {

                return Convert.ToDecimal(0);
            }

            return dQty;
        }
    }
}
