/*
 * Computes and balances a voucher's net totals, rounds amounts, builds a sample voucher, and runs
 * reservation handling across grid rows, all on the window's shared m_objTrans, grid and lookup
 * lists. For sales-type vouchers, CalcNet sums the net, rounds it, pushes any rounding difference
 * into the first row, and then balances the row amounts. It does the balancing either by adjusting
 * the first row or by appending a TermFlying row whose book comes from preferences. RoundOff and
 * FRoundOff are the rounding helpers it uses. AutoReserve replays cell enter and leave events so
 * the grid's own handlers fill the reserve column.
 */
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using _Interop = System;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Properties

        #endregion

        #region Logics
        #region Calculate net
        /// <summary>
        /// Returns 0 when done, 1 or 2 when a TermFlying row is needed but the preference gives no
        /// book. It changes objTrans in place: row amounts, possibly a new appended row, and
        /// Header.Net and Header.TransNet. The first row is the reference for book, exchange rate
        /// and currency, so BodyData must have at least one row.
        /// </summary>
        private int CalcNet(Focus.Transactions.DataStructs.Transaction objTrans)
        {
            int i = 0;
            
            // Transfer vouchers skip this branch even in sales mode and fall through to the
            // voucher-type check below.
            if (m_bSalesType && !FConvert.IsItTransfer(objTrans.Header.VoucherType))
            {
                decimal dNet = 0, dTransNet = 0;
                
                for (i = 0; i < objTrans.BodyData.Length; i++)
                {
                    // Only rows in the first row's book count toward the net. TermFlying rows add
                    // to the original-amount total but not to dNet, so an earlier balancing row
                    // does not inflate the converted net.
                    if (objTrans.BodyData[i].Book == objTrans.BodyData[0].Book)
                    {
                        if (objTrans.BodyData[i].RowType != _RowType.TermFlying) dNet += objTrans.BodyData[i].Amounts[1];
                        dTransNet += objTrans.BodyData[i].OriginalAmounts[1];
                    }
                }

                if (m_bSalesType)
                {
                    decimal dActNet = 0;
                    // The expected net is the original-amount total converted by the first row's
                    // exchange rate, rounded to the currency's GeneralRoundOff only when ROUNDOFF
                    // is on.
                    if(ROUNDOFF)
                        dActNet = FConvert.RoundOff(dTransNet * objTrans.BodyData[0].ExchangeRate, GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)GlobalPref.DefaultCurrency.RoundingType);
                    else
                        dActNet = dTransNet * objTrans.BodyData[0].ExchangeRate;
                    // Differences smaller than one rounding unit are ignored. For example, with
                    // dActNet 100, dNet 99.98 and GeneralRoundOff 0.01, dDiff is 0.02 and is
                    // applied to the first row.
                    if (dActNet != dNet && Math.Abs(dActNet - dNet) >= GlobalPref.DefaultCurrency.GeneralRoundOff)
                    {
                        decimal dDiff = dActNet - dNet;
                        bool bNegativeNet = true;
                        if (dActNet > 0) bNegativeNet = false;
                        int j = 0;

                        // The sign test decides whether dDiff grows or shrinks the first row's
                        // Amounts[1]. With dActNet positive and the row at 50, it becomes 50.02;
                        // if the row were -50, it would become -50.02.
                        if (bNegativeNet)
                        {
                            if (objTrans.BodyData[j].Amounts[1] > 0) objTrans.BodyData[j].Amounts[1] -= dDiff;
                            else objTrans.BodyData[j].Amounts[1] += dDiff;
                        }
                        else
                        {
                            if (objTrans.BodyData[j].Amounts[1] > 0) objTrans.BodyData[j].Amounts[1] += dDiff;
                            else objTrans.BodyData[j].Amounts[1] -= dDiff;
                        }

                        // FRoundOff is used here, so this adjusted amount is rounded even when
                        // ROUNDOFF is off. dNet is then taken as the expected value instead of
                        // being re-summed.
                        objTrans.BodyData[j].Amounts[1] = FRoundOff(objTrans.BodyData[j].Amounts[1], GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);
                        
                        dNet = dActNet;
                    }
                }

                // Balance check across both amount columns of every row, in all books. dPositive
                // collects the positive values and dNegative the negative values; they balance
                // when their sum is zero.
                decimal dNegative = 0, dPositive = 0;

                for (i = 0; i < objTrans.BodyData.Length; i++)
                {
                    if (objTrans.BodyData[i].Amounts[0] > 0) dPositive += objTrans.BodyData[i].Amounts[0];
                    if (objTrans.BodyData[i].Amounts[1] > 0) dPositive += objTrans.BodyData[i].Amounts[1];
                    if (objTrans.BodyData[i].Amounts[0] < 0) dNegative += objTrans.BodyData[i].Amounts[0];
                    if (objTrans.BodyData[i].Amounts[1] < 0) dNegative += objTrans.BodyData[i].Amounts[1];
                }

                if (dNegative != dPositive && Math.Abs(dNegative + dPositive) != 0)
                {
                    // Example: positives 100 and negatives -99.5 give a difference of 0.5. Since
                    // 99.5 is not greater than 100, the positive side is the larger one.
                    decimal dTermFlyDiff = Math.Abs(dNegative + dPositive);
                    // The first row absorbs the difference in Amounts[0] when FA updating is off
                    // or the first row is in the base or default currency. Otherwise a separate
                    // TermFlying row is added.
                    if (!objTrans.Header.Flags.UpdateFA || objTrans.BodyData[0].CurrencyId == 0 || objTrans.BodyData[0].CurrencyId == GlobalPref.DefaultCurrency.CurrencyId)
                    {
                        // Both inner branches make the same change, so only the comparison
                        // matters. In the 0.5 example, the first row's Amounts[0] drops by 0.5: 60
                        // becomes 59.5, or -10 becomes -10.5, and either way the totals balance.
                        if (-dNegative > dPositive)
                        {
                            if (objTrans.BodyData[0].Amounts[0] > 0) objTrans.BodyData[0].Amounts[0] += dTermFlyDiff;
                            else objTrans.BodyData[0].Amounts[0] += dTermFlyDiff;
                        }
                        else
                        {
                            if (objTrans.BodyData[0].Amounts[0] > 0) objTrans.BodyData[0].Amounts[0] -= dTermFlyDiff;
                            else objTrans.BodyData[0].Amounts[0] -= dTermFlyDiff;
                        }
                    }
                    else
                    {
                        int iBook = 0;
                        if (-dNegative > dPositive)
                        {
                            // The same TermFlyings preference, index 5, supplies the book for both
                            // directions. Only the return code tells the caller which side was
                            // short.
                            iBook = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TermFlyings, 5);
                            if (iBook <= 0)
                                return 1;
                        }
                        else
                        {
                            iBook = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TermFlyings, 5);
                            if (iBook <= 0)
                                return 2;
                        }
                        if (iBook > 0)
                        {
                            Focus.Transactions.DataStructs.TransBody newRowBody = new Focus.Transactions.DataStructs.TransBody();
                            newRowBody.RowType = _RowType.TermFlying;
                            // When the first row has no positive BodyId, the link uses -i, where i
                            // equals the row count after the loops. A zero result is replaced with
                            // int.MinValue so the link is never 0.
                            newRowBody.MainBodyId = objTrans.BodyData[0].BodyId > 0 ? objTrans.BodyData[0].BodyId : -i;
                            if (newRowBody.MainBodyId == 0) newRowBody.MainBodyId = int.MinValue;
                            newRowBody.Code = objTrans.BodyData[0].Code;
                            newRowBody.Book = iBook;

                            // The new amount offsets the imbalance. With negatives -100 and
                            // positives 99.5, it is +0.5.
                            newRowBody.Amounts[1] = -dNegative > dPositive ? dTermFlyDiff : -dTermFlyDiff;
                            newRowBody.FATag = objTrans.BodyData[0].FATag;
                            newRowBody.InvTag = objTrans.BodyData[0].InvTag;
                            newRowBody.Tags = objTrans.BodyData[0].Tags;
                            newRowBody.CurrencyId = objTrans.BodyData[0].CurrencyId;
                            newRowBody.ExchangeRate = objTrans.BodyData[0].ExchangeRate;
                            newRowBody.DueDate = objTrans.BodyData[0].DueDate;

                            newRowBody.Flags.SuspendFA = objTrans.BodyData[0].Flags.SuspendFA;
                            // BodyExtra entries are copied into new IdNamePair objects, one per
                            // entry, instead of sharing the first row's array.
                            if (objTrans.BodyData[0].BodyExtra != null && objTrans.BodyData[0].BodyExtra.Length != 0)
                            {
                                newRowBody.BodyExtra = new IdNamePair[objTrans.BodyData[0].BodyExtra.Length];

                                for (int k = 0; k < newRowBody.BodyExtra.Length; k++)
                                {
                                    newRowBody.BodyExtra[k] = new IdNamePair(objTrans.BodyData[0].BodyExtra[k].ID, objTrans.BodyData[0].BodyExtra[k].Name, objTrans.BodyData[0].BodyExtra[k].Tag);
                                }
                            }

                            // BodyData is an array, so it is rebuilt to append the row.
                            List<TransBody> lstTransBody = objTrans.BodyData.ToList();
                            lstTransBody.Add(newRowBody);
                            objTrans.BodyData = lstTransBody.ToArray();

                            // The code-type and book-type lists get one entry each for the new
                            // row. The code type repeats the first row's, and the book type is
                            // OtherChart.
                            m_lstCodeTypes.Add(m_lstCodeTypes[0]);
                            m_lstBookTypes.Add(AccountTypes.OtherChart);
                        }
                    }
                }

                // Header totals are written only after any rounding correction, so Net reflects
                // the adjusted first row.
                objTrans.Header.Net = dNet;
                objTrans.Header.TransNet = dTransNet;
            }
            else if((objTrans.Header.VoucherType & 0xFF00) == 0x0F00 || (objTrans.Header.VoucherType & 0xFF00) == 0x1000)
            {
                // These voucher types only get their totals computed, using the same book and
                // TermFlying rules as above, with no rounding or balancing.
                decimal dNet = 0, dTransNet = 0;

                for (i = 0; i < objTrans.BodyData.Length; i++)
                {
                    if (objTrans.BodyData[i].Book == objTrans.BodyData[0].Book)
                    {
                        if (objTrans.BodyData[i].RowType != _RowType.TermFlying) dNet += objTrans.BodyData[i].Amounts[1];
                        dTransNet += objTrans.BodyData[i].OriginalAmounts[1];
                    }
                }

                objTrans.Header.Net = dNet;
                objTrans.Header.TransNet = dTransNet;
            }
            
            return 0;
        }
        #endregion
        #region Round Offs

        /// <summary>
        /// Returns dAmt unchanged when ROUNDOFF is off. Otherwise it rounds the magnitude and
        /// restores the sign, so rounding -x gives the negation of rounding x. Zero is treated as
        /// positive.
        /// </summary>
        private decimal RoundOff(decimal dAmt, decimal dGeneralRoundOff, int iRoundingType)
        {
            if (!ROUNDOFF) return dAmt;

            int iSign = (dAmt < 0) ? -1 : 1;
            dAmt = FConvert.RoundOff(Math.Abs(dAmt), dGeneralRoundOff, (RoundingType)iRoundingType);
            dAmt *= iSign;
            return dAmt;
        }

        /// <summary>
        /// Same as RoundOff but ignores the ROUNDOFF flag, so it always rounds.
        /// </summary>
        private decimal FRoundOff(decimal dAmt, decimal dGeneralRoundOff, int iRoundingType)
        {
            int iSign = (dAmt < 0) ? -1 : 1;
            dAmt = FConvert.RoundOff(Math.Abs(dAmt), dGeneralRoundOff, (RoundingType)iRoundingType);
            dAmt *= iSign;
            return dAmt;
        }
        #endregion
        #region Create Dummy Trans
        /// <summary>
        /// Replaces m_objTrans's header fields and body with a new debit-note voucher: not in edit
        /// mode, document number "1", dated today in the Miti calendar, with three rows in book 1.
        /// </summary>
        private void CreateDummyTrans()
        {
            m_objTrans.Header.Flags.Editing = false;
            m_objTrans.Header.VoucherType = (int)VoucherTypes.DebitNote;
            m_objTrans.Header.DocNo = "1";
            m_objTrans.Header.Date = (int)new Focus.Common.DataStructs.Date().GetToday(CalendarType.Miti);

            // Any existing body rows are discarded. In every row, the debit and credit entries are
            // equal and opposite, and OriginalAmounts matches Amounts.
            m_objTrans.BodyData = new TransBody[3];

            //Row 1
            m_objTrans.BodyData[0] = new TransBody();

            m_objTrans.BodyData[0].Book = 1;
            m_objTrans.BodyData[0].Code = 2;
            m_objTrans.BodyData[0].FATag = 1;
            m_objTrans.BodyData[0].OriginalAmounts = new decimal[2];
            m_objTrans.BodyData[0].OriginalAmounts[(int)TransType.Debit] = -10;
            m_objTrans.BodyData[0].OriginalAmounts[(int)TransType.Credit] = 10;

            m_objTrans.BodyData[0].Amounts = new decimal[2];
            m_objTrans.BodyData[0].Amounts[(int)TransType.Debit] = -10;
            m_objTrans.BodyData[0].Amounts[(int)TransType.Credit] = 10;


            //Row 2
            m_objTrans.BodyData[1] = new TransBody();

            m_objTrans.BodyData[1].Book = 1;
            m_objTrans.BodyData[1].Code = 3;
            m_objTrans.BodyData[1].FATag = 0;
            m_objTrans.BodyData[1].FATag = 1;
            m_objTrans.BodyData[1].OriginalAmounts = new decimal[2];
            m_objTrans.BodyData[1].OriginalAmounts[(int)TransType.Debit] = -20;
            m_objTrans.BodyData[1].OriginalAmounts[(int)TransType.Credit] = 20;

            m_objTrans.BodyData[1].Amounts = new decimal[2];
            m_objTrans.BodyData[1].Amounts[(int)TransType.Debit] = -20;
            m_objTrans.BodyData[1].Amounts[(int)TransType.Credit] = 20;

            //Row 3
            m_objTrans.BodyData[2] = new TransBody();

            // Debits over the three rows total -10, -20 and 50, which is 20; credits total -20.
            // Each column is nonzero, but all six values together sum to zero.
            m_objTrans.BodyData[2].Book = 1;
            m_objTrans.BodyData[2].Code = 4;
            m_objTrans.BodyData[2].FATag = 0;
            m_objTrans.BodyData[2].FATag = 1;
            m_objTrans.BodyData[2].OriginalAmounts = new decimal[2];
            m_objTrans.BodyData[2].OriginalAmounts[(int)TransType.Debit] = 50;
            m_objTrans.BodyData[2].OriginalAmounts[(int)TransType.Credit] = -50;

            m_objTrans.BodyData[2].Amounts = new decimal[2];
            m_objTrans.BodyData[2].Amounts[(int)TransType.Debit] = 50;
            m_objTrans.BodyData[2].Amounts[(int)TransType.Credit] = -50;
        }
        #endregion

        #region Populate Vouchers Roundoff

        /// <summary>
        /// Runs only when the inventory ReserveFlags setting is 2 and a reserve column exists. It
        /// visits every row below the last edited row index whose RowType ID is not in
        /// m_lstReservation.
        /// </summary>
        private void AutoReserve()
        {
            if (m_objVoucherSettings.Inventory.ReserveFlags == 2)
            {
                if (m_iReserveCol > 0)
                {
                    int iReserveStatus = 0, iLastEditRowIndex = 0;
                    iLastEditRowIndex = grdBody.GetLastEditRowIndex();
                    for (int iRow = 0; iRow < iLastEditRowIndex; iRow++)
                    {
                        iReserveStatus = m_lstReservation.Where(i => i.ID == (int)m_objTrans.BodyData[iRow].RowType).ToArray().Length;
                        if (iReserveStatus == 0)
                        {
                            int iLast1, iLast2;
                            iLast1 = grdBody.GetLastEditRowIndex();
                            // Focusing the reserve cell and then calling the enter and leave
                            // handlers directly makes the grid process that cell as if the user
                            // had visited it.
                            grdBody.SetFocusToCell(iRow, m_iReserveCol);
                            this.grdBody_CellEnter(this.grdBody, new FControls.FGrid.CellEnterEventArgs(iRow, m_iReserveCol, null, "", false));
                            this.grdBody_CellLeave(this.grdBody, new FControls.FGrid.CellLeaveEventArgs(iRow, m_iReserveCol, null, ""));
                            iLast2 = grdBody.GetLastEditRowIndex();
                            // The handlers may change the last edited row index. For example, if
                            // it goes from 5 to 7, the loop bound rises by 2 and iRow skips the 2
                            // rows that came after this one.
                            if (iLast1 != iLast2)
                            {
                                iLastEditRowIndex += (iLast2 - iLast1);
                                iRow += (iLast2 - iLast1);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
