/*
 * Rolls stored budget and actual figures up an account tree held in objBudgetPlanningDetails,
 * where each row points to its group through ParentId, and derives new planned amounts from those
 * figures. Four recursive methods each sum one figure (this or last year, budget or actual) over a
 * group's descendants, writing the subtotal into every nested group row on the way back up.
 * UpdateHierarchyCBudgetAmount walks the children of the group held in the field iMasterId, fills
 * each leaf's Value through CalculateBudgetAmtForAccount and then sets the parent's Value. The
 * methods share state through the fields dAmt, iMasterId and iParentId, so the order of calls
 * decides what each one reads.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Linq;
using System.ServiceModel;
using System.Windows.Media.Animation;

using Focus.Common;
using Focus.Common.UI;
using Focus.CoreTransaction.BusinessObjects;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.BusinessObjects;
using Focus.Masters.DataStructs;
using FControls;

using Focus.CoreMasters.DataStructs;
using Focus.Masters.UI;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlan : Grid
    {
        #region Private Methods

        /// <summary>
        /// Returns the sum of ThisYearBudgetValue over every descendant of iAccountId and stores
        /// each nested group's subtotal in that group's row; the row of iAccountId itself is not
        /// written. Example: group G with leaves A = 100 and B = 50 and subgroup S holding leaf C =
        /// 30 gets S set to 30 and returns 180. ParentId links must form a tree, since a cycle
        /// would recurse without end. An account with no children returns 0.
        /// </summary>
        private decimal UpdateThistYearGroupBudget(int iAccountId)
        {
            decimal dThisTotal = 0;
            decimal dTotalValue = 0;

            // Children are snapshotted into an array, so later writes to the list rows do not
            // change which children are visited.
            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dThisTotal = UpdateThistYearGroupBudget(objFilter[i].MasterId);
                        // The subtotal is written before it is added, so a group row deeper down
                        // already holds its total when its parent is summed.
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().ThisYearBudgetValue = dThisTotal;
                        dTotalValue = dTotalValue + dThisTotal;
                    }
                    else
                    {
                        // Leaf values are taken as stored; only group rows are recomputed.
                        dTotalValue = dTotalValue + objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).
                                        Select(p => p.ThisYearBudgetValue).First();

                    }
                }
            }

            return Convert.ToDecimal(dTotalValue);
        }

        /// <summary>
        /// Same walk as UpdateThistYearGroupBudget, summing and writing ThisYearActualValue
        /// instead.
        /// </summary>
        private decimal UpdateThistYearActGroupBudget(int iAccountId)
        {
            decimal dThisTotal = 0;
            decimal dTotalValue = 0;

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dThisTotal = UpdateThistYearActGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().ThisYearActualValue = dThisTotal;
                        dTotalValue = dTotalValue + dThisTotal;
                    }
                    else
                    {
                        dTotalValue = dTotalValue + objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).
                                        Select(p => p.ThisYearActualValue).First();

                    }
                }
            }

            return Convert.ToDecimal(dTotalValue);
        }

        /// <summary>
        /// Same walk, for LastYearBudgetValue.
        /// </summary>
        private decimal UpdateLastYearGroupBudget(int iAccountId)
        {
            decimal dThisTotal = 0;
            decimal dTotalValue = 0;

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dThisTotal = UpdateLastYearGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().LastYearBudgetValue = dThisTotal;
                        dTotalValue = dTotalValue + dThisTotal;
                    }
                    else
                    {
                        dTotalValue = dTotalValue + objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).
                                        Select(p => p.LastYearBudgetValue).First();

                    }
                }
            }

            return Convert.ToDecimal(dTotalValue);
        }

        /// <summary>
        /// Same walk, for LastYearActualValue.
        /// </summary>
        private decimal UpdateLastYearActGroupBudget(int iAccountId)
        {
            decimal dThisTotal = 0;
            decimal dTotalValue = 0;

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dThisTotal = UpdateLastYearActGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().LastYearActualValue = dThisTotal;
                        dTotalValue = dTotalValue + dThisTotal;
                    }
                    else
                    {
                        dTotalValue = dTotalValue + objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).
                                        Select(p => p.LastYearActualValue).First();

                    }
                }
            }

            return Convert.ToDecimal(dTotalValue);
        }

        /// <summary>
        /// Works from the field iMasterId and changes it, so a caller sees it moved to the last
        /// leaf processed. With no children of iMasterId it only shows the msgApplyCreateBudget
        /// footer message.
        /// </summary>
        private void UpdateHierarchyCBudgetAmount()
        {
            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iMasterId).ToArray();
            
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if(objFilter[i].IsGroup == true)
                    {
                        // Child group: its own children are handed to UpdateGroupAccount rather
                        // than computed here.
                        BudgetPlanningDetails[] objGroupFilter = objBudgetPlanningDetails.Where(p => p.ParentId == objFilter[i].MasterId).ToArray();

                        UpdateGroupAccount(objGroupFilter);
                    }
                    else
                    {
                        // Leaf: dAmt receives the chosen year and figure, scaled by the
                        // percentage.
                        CalculateBudgetAmtForAccount(objFilter[i].MasterId);

                        // A zero amount stops the whole walk with a footer message; leaves already
                        // written in earlier iterations keep their new Value, and the parent step
                        // below is skipped.
                        if (dAmt != 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().Value = dAmt;

                            // After any leaf is processed, iMasterId is a direct child of the
                            // starting group, so the lookup below yields that group as iParentId.
                            // If only groups were visited, iMasterId is unchanged and iParentId
                            // becomes the starting group's own parent, or 0 when no row matches.
                            iMasterId = objFilter[i].MasterId;
                        }
                        else
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgAmountShouldNotbeZero").ToString());
                            return;
                        }
                    }
                }
                iParentId = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).Select(p => p.ParentId).
                    FirstOrDefault(); 
                CalculateBudgetAmtForAccountGroup(true);

                // The percentage is applied to whatever dAmt holds after
                // CalculateBudgetAmtForAccountGroup. Example: dAmt 200 with dPerc 10 gives 220
                // when increasing and 180 when decreasing.
                if (bIsIncrease == true)
                {
                    dAmt = dAmt + ((dAmt * dPerc) / 100);
                }
                else
                {
                    dAmt = dAmt - ((dAmt * dPerc) / 100);
                }

                // When no row has MasterId equal to iParentId, such as when iParentId is 0, the
                // amount goes to the row of iMasterId instead.
                if (objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).Count() > 0)
                {
                    objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).First().Value = dAmt;
                }
                else
                {
                    objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().Value = dAmt;
                }

                // Propagation further up runs only for a real parent and a positive amount; a zero
                // or negative result stops here.
                if (iParentId > 0 && dAmt > 0)
                {
                    UpdateParentAccountBudgetValue();
                }
            }
            else
            {
                SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgApplyCreateBudget").ToString());
                return;
            }
        }

        /// <summary>
        /// The parameter hides the field iMasterId, so the field is left untouched. cmbYear's value
        /// 0 picks last year and 1 picks this year. Method 1 reads budget and method 2 reads
        /// actual. Method 3 reads actual like method 2. Methods 4 and 5 read it only when the
        /// year is 1. Any other combination leaves dAmt at 0.
        /// </summary>
        private void CalculateBudgetAmtForAccount(int iMasterId)
        {
            // Reset first so an unmatched method and year combination yields 0, which the caller
            // treats as an error.
            dAmt = 0;
            // Convert.ToInt32 turns a null SelectedValue into 0, so having no selected year
            // behaves like last year. Each branch uses First, which throws when no row has the
            // given MasterId.
            if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 0)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearBudgetValue;
            }
            else if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearBudgetValue;
            }
            else if ((iMethodType == 2 || iMethodType == 3) && Convert.ToInt32(cmbYear.SelectedValue) == 0)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearActualValue;
            }
            else if (iMethodType == 2 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
            }
            else if (iMethodType == 3)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
            }
            else if (iMethodType == 4 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
            }
            else if (iMethodType == 5 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
            }

            // The adjustment runs on every path, and a base of 0 stays 0. Example: base 500 with
            // dPerc 20 becomes 600 when increasing and 400 when decreasing.
            if (bIsIncrease == true)
            {
                dAmt = dAmt + ((dAmt * dPerc) / 100);
            }
            else
            {
                dAmt = dAmt - ((dAmt * dPerc) / 100);
            }
        }

        #endregion
    }
}
