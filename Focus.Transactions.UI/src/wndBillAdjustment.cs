/*
 * Builds the instalment schedule shown in the fgInstallment grid of a bill-adjustment popup.
 * DisplayDates reads the instalment count from txtNoInstallment and the frequency from the
 * selected index of cmbRecFrequency. It sets the grid's MaxRows to that count plus one and passes
 * control to one of five date fillers. Each filler clears the grid and steps forward from the
 * month of dtDueDate by a fixed number of months or years per row. It keeps the due date's day,
 * lowered to the target month's length when needed, and writes the formatted date into column 1
 * from row 1 onward.
 */
using System;
using FControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Transactions.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class wndBillAdjustment : FPopupWindow
    {
        #region Contstructor

        #endregion

        #region load

        #endregion load

        #region Button Click Events

        
        #endregion Button Click Events

        private void fgAdjustment_CellEnter(int Row, string ColumnName, string TreeColumn = "")
        {
        }

        #region instalment
        /// <summary>
        /// Fills one date per row, one calendar month apart. Each date is built from dtDueDate
        /// afresh rather than from the previous row, so a short month does not shorten later ones.
        /// A due date of 31 January gives 31 Jan, 28 Feb in a non-leap year, then 31 Mar.
        /// </summary>
        private void DisplayDatesForMonthly()
        {
            int nnextDateId;
            string strDay;

            fgInstallment.Clear(0);
            for (int i = 0; i < fgInstallment.Rows - 1; i++)
            {
                // Starting from the first of the month means AddMonths never has to adjust the day
                // itself; the due day is reapplied below.
                DateTime dtMonth = new DateTime(dtDueDate.Value.Year, dtDueDate.Value.Month, 1).AddMonths(i);
                nnextDateId = 0;
                strDay = "";
                strDay = dtDueDate.Value.Day.ToString("00");
                // new DateTime throws for a day past the month's end, so the due day is lowered to
                // the month's last day when needed, e.g. day 30 in February becomes 28 or 29.
                if (DateTime.DaysInMonth(dtMonth.Year, dtMonth.Month) < strDay.ToInt32())
                {
                    nnextDateId = (DateTime.DaysInMonth(dtMonth.Year, dtMonth.Month));
                    strDay = "" + nnextDateId;
                }

                // Row i + 1 is written, so row 0 is not written by this loop; column 1 gets the
                // date as text in the business short-date format.
                fgInstallment.SetCellValue(i + 1, 1, new DateTime(dtMonth.Year, dtMonth.Month, Convert.ToInt32(strDay)).ToString(BusinessUtils.GetShortDateFormat()));
            }
        }

        private void DisplayDatesForInstallment()
        {
            int nnextDateId;
            string strDay;

            fgInstallment.Clear(0);
            for (int i = 0; i < fgInstallment.Rows - 1; i++)
            {
                // Rows are two months apart: a due date of 31 March gives 31 Mar, 31 May, 31 Jul,
                // then 30 Sep after clamping.
                DateTime dtMonth = new DateTime(dtDueDate.Value.Year, dtDueDate.Value.Month, 1).AddMonths(i * 2);
                nnextDateId = 0;
                strDay = "";
                strDay = dtDueDate.Value.Day.ToString("00");
                nnextDateId = (DateTime.DaysInMonth(dtMonth.Year, dtMonth.Month));
                if (nnextDateId < strDay.ToInt32())
                {
                    strDay = "" + nnextDateId;
                }
                fgInstallment.SetCellValue(i + 1, 1, (new DateTime(dtMonth.Year, dtMonth.Month, Convert.ToInt32(strDay))).ToString(BusinessUtils.GetShortDateFormat()));
            }

        }

        private void DisplayDatesForQuarter()
        {
            int nnextDateId;
            string strDay;

            fgInstallment.Clear(0);
            for (int i = 0; i < fgInstallment.Rows - 1; i++)
            {
                // Rows are three months apart: a due day of 31 starting in January gives 31 Jan,
                // 30 Apr, 31 Jul, 31 Oct.
                DateTime dtMonth = new DateTime(dtDueDate.Value.Year, dtDueDate.Value.Month, 1).AddMonths(i * 3);
                nnextDateId = 0;
                strDay = "";
                strDay = dtDueDate.Value.Day.ToString("00");
                nnextDateId = (DateTime.DaysInMonth(dtMonth.Year, dtMonth.Month));
                if (nnextDateId < strDay.ToInt32())
                {
                    strDay = "" + nnextDateId;
                }
                fgInstallment.SetCellValue(i + 1, 1, (new DateTime(dtMonth.Year, dtMonth.Month, Convert.ToInt32(strDay))).ToString(BusinessUtils.GetShortDateFormat()));
            }

        }

        private void DisplayDatesForHalfYearly()
        {
            int nnextDateId;
            string strDay;

            fgInstallment.Clear(0);
            for (int i = 0; i < fgInstallment.Rows - 1; i++)
            {
                // Rows are six months apart: a due date of 31 August gives 31 Aug, then the last
                // day of February in the next year, then 31 Aug again.
                DateTime dtMonth = new DateTime(dtDueDate.Value.Year, dtDueDate.Value.Month, 1).AddMonths(i * 6);
                nnextDateId = 0;
                strDay = "";
                strDay = dtDueDate.Value.Day.ToString("00");
                nnextDateId = (DateTime.DaysInMonth(dtMonth.Year, dtMonth.Month));
                if (nnextDateId < strDay.ToInt32())
                {
                    strDay = "" + nnextDateId;
                }
                fgInstallment.SetCellValue(i + 1, 1, (new DateTime(dtMonth.Year, dtMonth.Month, Convert.ToInt32(strDay))).ToString(BusinessUtils.GetShortDateFormat()));
            }

        }

        private void DisplayDatesForYearly()
        {
            int nnextDateId;
            string strDay;

            fgInstallment.Clear(0);
            for (int i = 0; i < fgInstallment.Rows - 1; i++)
            {
                nnextDateId = 0;
                strDay = "";
                strDay = dtDueDate.Value.Day.ToString("00");

                // The month stays fixed and the year advances by i, so only a February due date
                // can be clamped: 29 February becomes 28 February in each following non-leap year.
                nnextDateId = (DateTime.DaysInMonth((dtDueDate.Value.Year + i), dtDueDate.Value.Month));
                if (nnextDateId < strDay.ToInt32())
                {
                    strDay = "" + nnextDateId;
                }
                fgInstallment.SetCellValue(i + 1, 1, (new DateTime((dtDueDate.Value.Year + i), dtDueDate.Value.Month, Convert.ToInt32(strDay))).ToString(BusinessUtils.GetShortDateFormat()));
            }

        }

        private void DisplayDates()
        {
            int nInstallments;
            // An empty box is written back as "0" and no dates are filled; any other text is
            // converted with ToInt32.
            if (txtNoInstallment.Text == "")
            {
                txtNoInstallment.Text = "0";
                nInstallments = 0;
            }
            else
            {
                nInstallments = txtNoInstallment.Text.ToInt32();
            }
            if (nInstallments > 0)
            {
                int nReccurence = cmbRecFrequency.SelectedIndex;

                // One row beyond the count, because the fillers write rows 1 to n and leave row 0
                // alone.
                fgInstallment.MaxRows = nInstallments + 1;
                // The combo's selected index is cast straight to the frequency enum, so the order
                // of the combo's items decides which filler runs.
                switch ((AppEnums.enumInstallmentFrequency)nReccurence)
                {
                    case AppEnums.enumInstallmentFrequency.Monthly:
                        {
                            // Each case also requires the index to be above zero; otherwise the
                            // method returns with MaxRows already set but no dates filled.
                            if (nInstallments > 0 && nReccurence > 0)
                            {

                                DisplayDatesForMonthly();
                                break;
                            }
                            else
                                return;
                        }
                    case AppEnums.enumInstallmentFrequency.BiMonthly:
                        {
                            if (nInstallments > 0 && nReccurence > 0)
                            {
                                DisplayDatesForInstallment();
                                break;
                            }
                            else
                                return;
                        }
                    case AppEnums.enumInstallmentFrequency.Quarterly:
                        {
                            if (nInstallments > 0 && nReccurence > 0)
                            {
                                DisplayDatesForQuarter();
                                break;
                            }
                            else
                                return;
                        }
                    case AppEnums.enumInstallmentFrequency.HalfYearly:
                        {
                            if (nInstallments > 0 && nReccurence > 0)
                            {
                                DisplayDatesForHalfYearly();
                                break;
                            }
                            else
                                return;
                        }
                    case AppEnums.enumInstallmentFrequency.Yearly:
                        {
                            if (nInstallments > 0 && nReccurence > 0)
                            {
                                DisplayDatesForYearly();
                                break;
                            }
                            else
                                return;
                        }
                    // An index matching none of the five frequencies leaves the grid resized but
                    // unfilled.
                    default:
                        break;
                }
            }
        }
        #endregion

        private void optDepartment_SelectedIDChanged(int selectedID, string SelectedValue1, string SelectedValue2)
        {
        }
    }
}
