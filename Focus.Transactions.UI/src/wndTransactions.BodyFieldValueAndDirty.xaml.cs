/*
 * Part of the transactions window that reads values from body lines by field id, merges balanced
 * journal lines, and flags unsaved edits. GetBodyFieldValue maps a numeric field id onto a
 * TransBody. It tries lookups in a fixed order: fixed fields, then amounts, sales data, extra
 * fields, the account and item tags, and finally the tag list, so the first match wins. CompactJV
 * changes the lines of m_objTrans in place, closing each run of consecutive lines whose amounts
 * net to zero. SetDirty only touches window state in m_objFlags and m_bDirty.
 */
namespace Focus.Transactions.UI {
    using Focus;
    using Focus.Common.DataStructs;
    using Focus.Company.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.Masters.UI;
    using Focus.MRP.DataStructs;
    using Focus.Pos.BusinessObjects;
    using Focus.Printing.UI;
    using Focus.RD.DataStructs;
    using Focus.Security.DataStructs;
    using Focus.Synchronization.DataStructs;
    using Focus.TranSettings.DataStructs;
    using Focus.TranSettings.UI;
    using Focus.Transactions.DataStructs;
    using FocusWpfControls;
    using System;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class wndTransactions : System.Windows.Controls.Grid, System.Windows.Markup.IComponentConnector, ITabMdi, ITabClose {
        
        /// <summary>
        /// Returns null for a null body or a negative id, and an empty string when nothing matches,
        /// so callers can tell a missing line apart from an unmatched field.
        /// </summary>
        public object GetBodyFieldValue(TransBody objBody, int iFieldId) {
            int idx = 0;
            if (null == objBody || iFieldId < 0) {
                return null;
            }
            // Fixed fields match on the whole id, and paired cases such as code and inventory code
            // read the same property.
            switch ((VTFIELDID)iFieldId) {
                case VTFIELDID.VTFIELD_CODE:
                case VTFIELDID.VTFIELD_INVCODE:
                    return objBody.Code;
                case VTFIELDID.VTFIELD_BOOK:
                case VTFIELDID.VTFIELD_COSTCENTRE:
                    return objBody.Book;
                case VTFIELDID.VTFIELD_DUEDATE:
                case VTFIELDID.VTFIELD_BILLDATE:
                    return objBody.DueDate;
                case VTFIELDID.VTFIELD_EXRATE:
                    return objBody.ExchangeRate;
                case VTFIELDID.VTFIELD_LOC_EXRATE:
                    return objBody.LocalExchangeRate;
                case VTFIELDID.VTFIELD_CURRENCY:
                    return objBody.CurrencyId;
                case VTFIELDID.VTFIELD_LINKS:
                    return objBody.Links;
                case VTFIELDID.VTFIELD_AMOUNT:
                    return objBody.OrigAmount;
                default:
                break;
            }
            // The sign comes from Amounts[0]: a positive value is reported as debit, a negative
            // one as credit, and the other side falls back to Amounts[1]. For example, Amounts
            // {-250, 0} gives DR 0 and CR -250. With no Amounts array these ids fall through to
            // the later lookups.
            if (null != objBody.Amounts) {
                switch ((VTFIELDID)iFieldId) {
                    case VTFIELDID.VTFIELD_DR:
                        return (objBody.Amounts[0] > 0) ? objBody.Amounts[0] : objBody.Amounts[1];
                    case VTFIELDID.VTFIELD_CR:
                        return (objBody.Amounts[0] < 0) ? objBody.Amounts[0] : objBody.Amounts[1];
                    case VTFIELDID.VTFIELD_BILLFOR:
                        return objBody.Amounts[1];
                    default:
                    break;
                }
            }
            if (null != objBody.Sales) {
                switch ((VTFIELDID)iFieldId) {
                    case VTFIELDID.VTFIELD_INVBATCH:
                        if (null != objBody.Sales.BatchNo) {
                            return objBody.Sales.BatchNo.BatchNo;
                        }
                        return null;
                    // When there is no batch, the dates come back as 0, while the batch number
                    // itself comes back as null.
                    case VTFIELDID.VTFIELD_INVMFGDT:
                        if (null != objBody.Sales.BatchNo) {
                            return objBody.Sales.BatchNo.MfgDate;
                        }
                        return 0;
                    case VTFIELDID.VTFIELD_INVEXPDT:
                        if (null != objBody.Sales.BatchNo) {
                            return objBody.Sales.BatchNo.ExpDate;
                        }
                        return 0;
                    case VTFIELDID.VTFIELD_INVPRODUCT:
                        return objBody.Sales.Product;
                    case VTFIELDID.VTFIELD_INVUNIT:
                        return objBody.Sales.Unit;
                    case VTFIELDID.VTFIELD_INVQTY:
                        return objBody.Sales.BaseQuantity;
                    case VTFIELDID.VTFIELD_RATE:
                        return objBody.Sales.OrigRate;
                    case VTFIELDID.VTFIELD_GROSSAMT:
                        return objBody.Sales.OrigGross;
                    case VTFIELDID.VTFIELD_RMANOS:
                        return objBody.Sales.RMANos;
                    case VTFIELDID.VTFIELD_BINLOC:
                        if (null != objBody.Sales.BinsData) {
                            return objBody.Sales.BinsData;
                        }
                        return null;
                    case VTFIELDID.VTFIELD_SONO:
                        if (null != objBody.Sales.Reservation) {
                            return objBody.Sales.Reservation.Quantity;
                        }
                        return null;
                    default:
                        break;
                }
                // Screen-data fields need bit 33554432 set and match only on the low 24 bits (mask
                // 16777215), so id 33554437 finds the entry whose FieldId masks to 5.
                if ((null != objBody.Sales.ScreenData) && (iFieldId & 33554432) > 0) {
                    for (idx = 0; idx < objBody.Sales.ScreenData.Length; idx++) {
                        if ((objBody.Sales.ScreenData[idx].FieldId & 16777215) == (iFieldId & 16777215)) {
                            return objBody.Sales.ScreenData[idx].Input;
                        }
                    }
                }
            }
            if (null != objBody.BodyExtra && (objBody.BodyExtra.Length > 0)) {
                // The scan starts at index 1 and compares the full, unmasked id.
                for (int i = 1; i < objBody.BodyExtra.Length; i++) {
                    if (objBody.BodyExtra[i].ID == iFieldId) {
                        return objBody.BodyExtra[i].Tag;
                    }
                }
            }
            // The account and item tag ids from GlobalPref are compared on the low 24 bits, so any
            // flag bits on iFieldId are ignored here.
            if (GlobalPref.Pref.FATag == (iFieldId & 16777215)) {
                return objBody.FATag;
            }
            if (GlobalPref.Pref.InvTag == (iFieldId & 16777215)) {
                return objBody.InvTag;
            }
            if (objBody.Tags != null) {
                // The tag list is searched only when bit 536870912 or 268435456 is set, and the
                // first tag whose ID equals the masked id is returned.
                if ((iFieldId & 536870912) > 0 || (iFieldId & 268435456) > 0) {
                    IdNamePair[] tags = objBody.Tags.Where((IdNamePair p) => p.ID == (iFieldId & 16777215)).ToArray();
                    if (tags.Length > 0) {
                        return tags[0].Tag;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Scans body lines in order and closes a group as soon as one line (iCredit) exactly
        /// offsets the summed consecutive lines on the other side (dr, counted in iCreditCnt).
        /// Returns 0 when a group would need several lines on both sides, or when the last line
        /// closes a conflicting group. Otherwise it returns 1, even if the trailing lines never
        /// balance. Groups merged before a 0 return stay changed. Every line needs Amounts with at
        /// least two entries.
        /// </summary>
        private short CompactJV() {
            int iCredit = -1;
            int iDebit = -1;
            int iCreditCnt = 0;
            int idx = 0;
            int idx1 = 0;
            int iNext = 0;
            int iMergeCnt = 0;
            decimal cr = 0;
            decimal dr = 0;
            for (idx = 0; idx < m_objTrans.BodyData.Length; idx++) {
                // The side is taken from Amounts[0] < 0, so a zero amount counts with the positive
                // side.
                if (-1 != iDebit && ((m_objTrans.BodyData[idx].Amounts[0] < 0) == (m_objTrans.BodyData[iDebit].Amounts[0] < 0))) {
                    iCreditCnt++;
                    dr = dr + m_objTrans.BodyData[idx].Amounts[0];
                } else if (-1 != iCredit && ((m_objTrans.BodyData[idx].Amounts[0] < 0) == (m_objTrans.BodyData[iCredit].Amounts[0] < 0)) && iCreditCnt <= 1) {
                    decimal temp = cr;
                    cr = dr;
                    dr = temp;
                    dr += m_objTrans.BodyData[idx].Amounts[0];
                    int t = iCredit;
                    iCredit = iDebit;
                    iDebit = t;
                    iCreditCnt++;
                } else if (-1 == iCredit) {
                    iCredit = idx;
                    cr = m_objTrans.BodyData[idx].Amounts[0];
                } else if (-1 == iDebit) {
                    iDebit = idx;
                    dr = m_objTrans.BodyData[idx].Amounts[0];
                    iCreditCnt++;
                } else {
                    return 0;
                }
                // For example, with 100, -60, -40: 100 becomes iCredit, -60 and -40 accumulate
                // into dr as -100, and the group closes at the third line.
                if (cr != 0 && (Math.Abs(cr + dr) == 0)) {
                    bool bConflict = false;
                    // A group is skipped when any other line in it repeats the single line's Code
                    // or carries a different FATag.
                    for (idx1 = iNext; idx1 <= idx; idx1++) {
                        if (idx1 != iCredit && (m_objTrans.BodyData[idx1].Code == m_objTrans.BodyData[iCredit].Code || m_objTrans.BodyData[idx1].FATag != m_objTrans.BodyData[iCredit].FATag)) {
                            bConflict = true;
                            break;
                        }
                    }
                    if (bConflict) {
                        iNext = idx + 1;
                        iCredit = iDebit = -1;
                        iCreditCnt = 0;
                        dr = cr = 0;
                        // A conflict on the last line ends the method with 0.
                        if (idx + 1 >= m_objTrans.BodyData.Length) {
                            return 0;
                        }
                        continue;
                    }
                    // Each other line in the group takes the single line's Code as its Book, and
                    // every line in the group has Amounts[1] cleared.
                    int iCode = m_objTrans.BodyData[iCredit].Code;
                    for (idx1 = iNext; idx1 <= idx; idx1++) {
                        if (idx1 != iCredit) {
                            m_objTrans.BodyData[idx1].Book = iCode;
                        }
                        m_objTrans.BodyData[idx1].Amounts[1] = 0;
                    }
                    iMergeCnt++;
                    // The single line's Book becomes the Code of the first other line in the
                    // group, stepping past itself when it opened the group.
                    m_objTrans.BodyData[iCredit].Book = m_objTrans.BodyData[(iNext == iCredit) ? (iNext + 1) : iNext].Code;
                    // Resetting here starts the next group right after this one.
                    iNext = idx + 1;
                    iCredit = iDebit = -1;
                    iCreditCnt = 0;
                    dr = cr = 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Sets m_bDirty and turns the credit-limit and overdue-bill check flags back on with every
        /// call.
        /// </summary>
        private void SetDirty(bool bFromBody = false) {
            m_objFlags.CheckCreditLimit = true;
            m_objFlags.CheckOverdueBills = true;
            m_bDirty = true;
        }
    }
}
