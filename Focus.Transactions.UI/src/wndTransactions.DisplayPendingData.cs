/*
 * Merges lines pulled from linked source documents into the transaction grid, and records on each
 * line which source document, voucher number and reference it came from. For each incoming line,
 * it first rescales the field named by the link's key field (value, gross, amount, quantity or
 * alternate quantity) to the pending value. For outward quantity links it can also clamp that
 * value to live stock from the server. It then updates or creates an entry in the row-keyed list
 * m_lstLinks. When converting, it copies book, code, currency and exchange rates into the header
 * according to the link's mappings. Finally it removes zero-quantity lines, hands the rest to
 * DisplayBodyData, reapplies schemes and refreshes totals, clearing the loading flags set at the
 * start.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.Conn;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using FControls;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using Focus.TranSettings.UI;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Find Linked Items

        /// <summary>
        /// Displays the data on the Transaction window from links between documents
        /// </summary>
        /// <param name="arrBodyData">Body Data Received from the Financial Server</param>
        /// <param name="arrVoucherNos">Voucher No with which the document is linked</param>
        /// <param name="arrPendingVals">Pending Quanties with which the documents are being linked</param>
        /// <param name="arrRefIds">Id of the links with which the items are being linked</param>
        /// <param name="arrTolerance">Maximum tolerance allowed for the linkings</param>
        /// <param name="iKeyField">The key field of the transaction</param>
        /// <param name="objLinkDef">The link definition with which the transaction is being linked</param>
        public async Task DisplayPendingData(TransBody[] arrBodyData, string[] arrVoucherNos, decimal[] arrPendingVals, long[] arrRefIds,
            decimal[] arrTolerance, bool bCtrlL, int iBaseVoucher, byte iKeyField, LinkDefinition objLinkDef, bool bFromConvert)
        {
            // Gives the grid at least as many rows as there are incoming lines and rebinds it, so
            // rows exist before cells are read or written by index below.
            if (arrBodyData.Length > grdBody.GridRows)
            {
                grdBody.GridRows = arrBodyData.Length;
                grdBody.DataBind();
            }

            #region Initializations

            // Kept in a field so the linked voucher numbers are still available after this method
            // returns. m_bFromConvert is read again by the scheme step near the end and reset to
            // false there.
            m_arrLinkVoucherNos = arrVoucherNos;
            m_bFromConvert = bFromConvert;
            // When the link definition is used for loading, most of the UsedValue figures computed
            // below stay at zero, because each assignment from a pending value or a grid quantity
            // is guarded by !bLoaded.
            bool bLoaded = objLinkDef.UseLinkForLoading;
            bool bForConverting = false;

            // A negative base voucher type marks a conversion. The sign is flipped back, for
            // example -5 becomes 5, so every later comparison against DataLink.VoucherType and
            // every inward check uses the real type.
            if (iBaseVoucher < 0)
            {
                iBaseVoucher *= -1;
                bForConverting = true;

                //If Event is fired through event handler, only then we need to clear the Link List
                if (!bCtrlL)
                {
                    m_lstLinks.Clear();
                }
            }

            // Evaluated after the sign flip, so it reflects the real base voucher; it is only
            // passed on to DisplayBodyData.
            bool bInventoryCompatible1 = Common.DataStructs.FConvert.IsItInwardVoucher(iBaseVoucher);
            bool bStop = false;

            // Both the last edited row and grid focus are captured before any cell is changed,
            // because the start row below depends on them.
            int iLastEditRowIndex = grdBody.GetLastEditRowIndex();
            bool bGridHasFocus = IsFocusInGrid();
            int iStartRow = 0;
            // Start row choice: on Ctrl+L with an empty transaction it is 0, with focus outside
            // the grid it is the last edited row, otherwise the current row; without Ctrl+L and
            // not converting it is the current row; a conversion starts at row 0.
            if (bCtrlL)
            {
                if (m_objTrans.BodyData == null)
                    iStartRow = 0;
                else if (!bGridHasFocus)
                    iStartRow = iLastEditRowIndex;
                else
                    iStartRow = grdBody.CurrentRowIndex;
            }
            else if (!bForConverting)
            {
                iStartRow = grdBody.CurrentRowIndex;
            }

            // Avoid negative stock checking on mapping while saving
            m_bLoadingFromLinkCheckRule = true;

            #endregion

            if (arrBodyData != null && arrBodyData.Length > 0)
            {
                /*  
                 This loop contains lot of repeated code blocks, however I have the purpose of keeping all the for-each structures separate
                 because of possibility of different logic implementations. It may become messy by repetiton of a few
                 common statements. Moreover, I see this architecture to be better suited for better performance with sacfificing
                 repeated code.
                 */
                DataLink objDataLink = null;
                //Loop 1 -> Baselink which keeps the document specific objects
                int iLinkCount = 0;
                int iLinkList = 0;
                int iNewLinkOffset = 0;
                DataLink[] arrDataLinks;
                List<DataLink> lstDataLinks;

                /*We will update the structure for following indexes:
                 1.iKeyField
                 2.Quantity - if Inwards and the mutliunit is there
                 3.Alt qty
                 4.originalAmounts
                 */
                #region Update Structure

                for (int iBodyCount = 0; iBodyCount < arrBodyData.Length; iBodyCount++)
                {
                    bStop = false;
                    objDataLink = null;
                    switch (iKeyField)
                    {
                        case (int)LinkField.Value:

                            // The pending value is in base currency, so it is divided by the
                            // line's exchange rate and keeps the sign of the existing amount.
                            // Example: pending 500, rate 2, existing amount -300 gives -250; an
                            // existing amount of zero stays zero because Sign returns 0.
                            arrBodyData[iBodyCount].OriginalAmounts[0] = arrPendingVals[iBodyCount] / arrBodyData[iBodyCount].ExchangeRate
                                * System.Math.Sign(arrBodyData[iBodyCount].OriginalAmounts[0]);
                            arrBodyData[iBodyCount].OriginalAmounts[1] = arrPendingVals[iBodyCount] / arrBodyData[iBodyCount].ExchangeRate
                                * System.Math.Sign(arrBodyData[iBodyCount].OriginalAmounts[1]);

                            if (m_iAmountCol > 0)
                            {
                                // With an amount column present, the sign is then forced to follow
                                // the window's m_bNegative setting: negative when it is set,
                                // positive otherwise, whatever sign the source line carried.
                                if ((m_bNegative && arrBodyData[iBodyCount].OriginalAmounts[0] > 0)
                                    || (!m_bNegative && arrBodyData[iBodyCount].OriginalAmounts[0] < 0))
                                {
                                    arrBodyData[iBodyCount].OriginalAmounts[0] *= -1;
                                    arrBodyData[iBodyCount].OriginalAmounts[1] *= -1;
                                }
                            }
                            break;
                        case (int)LinkField.Gross:
                            if (arrBodyData[iBodyCount].Sales != null)
                            {
                                arrBodyData[iBodyCount].Sales.OrigGross = arrPendingVals[iBodyCount];
                                // Quantity is rederived from the new gross: sign of old quantity
                                // times gross, divided by the original rate (1 if the rate is
                                // zero), divided by the exchange rate. Example: gross 1000, rate
                                // 50, exchange 2, old quantity -4 gives -10.
                                arrBodyData[iBodyCount].Sales.Quantity = System.Math.Sign(arrBodyData[iBodyCount].Sales.Quantity) *
                                    arrBodyData[iBodyCount].Sales.OrigGross / (arrBodyData[iBodyCount].Sales.OrigRate == 0 ? 1 : arrBodyData[iBodyCount].Sales.OrigRate) /
                                    arrBodyData[iBodyCount].ExchangeRate;

                            }
                            break;
                        case (int)LinkField.OriginalAmount:
                            if (m_iAmountCol > 0)
                            {
                                // Unlike the Value case there is no exchange-rate division, and
                                // the amounts change only when an amount column exists.
                                arrBodyData[iBodyCount].OriginalAmounts[0] = arrPendingVals[iBodyCount] *
                                    System.Math.Sign(arrBodyData[iBodyCount].OriginalAmounts[0]);
                                arrBodyData[iBodyCount].OriginalAmounts[1] = arrPendingVals[iBodyCount] *
                                    System.Math.Sign(arrBodyData[iBodyCount].OriginalAmounts[1]);
                            }
                            break;
                        case (int)LinkField.Quantity:
                            if (arrBodyData[iBodyCount].Sales != null)
                            {
                                // dRate is the unit conversion factor between base and entered
                                // quantity. Example: base 24 and quantity 2 give 12. It is taken
                                // before either quantity is overwritten.
                                decimal dRate = arrBodyData[iBodyCount].Sales.BaseQuantity / arrBodyData[iBodyCount].Sales.Quantity;
                                if (!m_bInwardsDoc && objLinkDef.IsCheckStock)
                                {
                                    // The source product is written into the item cell of the
                                    // start row only so that GetMandatoryValues can read its
                                    // product type. The cell is set back to 0 right after, and
                                    // only in the Ctrl+L and conversion cases.
                                    if (bCtrlL || bForConverting || bFromConvert)
                                        grdBody.SetCellText(iStartRow, m_iItemCol, arrBodyData[iBodyCount].Sales.Product, true);
                                    int iProductType = Convert.ToInt32(grdBody.GetMandatoryValues("Item", "iProductType"));
                                    if (bCtrlL || bForConverting || bFromConvert)
                                        grdBody.SetCellText(iStartRow, m_iItemCol, 0, true);

                                    if (iProductType != (int)ProductType.Service)
                                    {
                                        // The inventory tag comes from the grid row for this line.
                                        // When that row has none (0 or less), the source line's
                                        // InvTag is used for the stock query.
                                        int iInvTag1 = GetTagValue(iStartRow + iBodyCount, GlobalPref.Pref.InvTag, true);
                                        iInvTag1 = iInvTag1 > 0 ? iInvTag1 : arrBodyData[iBodyCount].InvTag;
                                        // Stock is fetched from the server for the product, the
                                        // document date and the chosen tag; the result is cast
                                        // straight to decimal.
                                        Focus.Common.DataStructs.Output srTemp =
                                            Connection.CallServeRequest(ServiceType.TranSales, TransMethods.GetStock,
                                        arrBodyData[iBodyCount].Sales.Product, dtDate.Date, iInvTag1, Convert.ToInt64(0), Convert.ToInt64(0));
                                        decimal dStock = (decimal)srTemp.ReturnData;
                                        // The pending value is capped at the stock on hand and
                                        // never below zero. Example: pending 10 and stock 4 give
                                        // 4; stock -3 gives 0, which sets bStop so this line gets
                                        // no link entry.
                                        if (arrPendingVals[iBodyCount] > dStock)
                                        {
                                            arrPendingVals[iBodyCount] = dStock > 0 ? dStock : 0;
                                            if (arrPendingVals[iBodyCount] == 0)
                                            {
                                                bStop = true;
                                            }
                                        }
                                    }
                                }

                                // The quantity before rescaling is saved so the gross can be
                                // recomputed if the rescaling changed it.
                                decimal dQtyComparison = arrBodyData[iBodyCount].Sales.Quantity;

                                // The pending value is in base units, so dividing by |dRate| gives
                                // the entered quantity. With dRate 12 and pending 36, quantity
                                // becomes 3 and base quantity 3 × 12 = 36.
                                arrBodyData[iBodyCount].Sales.Quantity = arrPendingVals[iBodyCount] / Math.Abs(dRate);
                                arrBodyData[iBodyCount].Sales.BaseQuantity = arrBodyData[iBodyCount].Sales.Quantity * Math.Abs(dRate);

                                // Gross is rebuilt as quantity times original rate when a nonzero
                                // gross exists under a non-unit conversion, or whenever the
                                // absolute quantity changed.
                                if ((arrBodyData[iBodyCount].Sales.OrigGross != decimal.Zero && Math.Abs(dRate) != 1) || Math.Abs(dQtyComparison) != Math.Abs(arrBodyData[iBodyCount].Sales.Quantity))
                                {
                                    arrBodyData[iBodyCount].Sales.OrigGross = arrBodyData[iBodyCount].Sales.Quantity * arrBodyData[iBodyCount].Sales.OrigRate;
                                }

                                // Quantities are stored as positive for inward base vouchers; for
                                // any other base voucher both quantity and base quantity are
                                // negated.
                                if (!Common.DataStructs.FConvert.IsItInwardVoucher(iBaseVoucher))
                                {
                                    arrBodyData[iBodyCount].Sales.Quantity *= -1;
                                    arrBodyData[iBodyCount].Sales.BaseQuantity *= -1;
                                }

                                // dInStock is the quantity already in the grid row this source
                                // line maps to (start row plus line offset), not a stock figure.
                                decimal dInStock = Convert.ToDecimal(grdBody.GetText(iStartRow + iBodyCount, m_iQtyCol));

                                //quantity in stock as per multi unit, eg: units and packings
                                decimal dConvVal = 1;
                                if (m_iUnitCol > 0)
                                {
                                    // m_lstUnitConversion is keyed by grid row. If the row has an
                                    // entry, its Tag is the conversion factor, and both the grid
                                    // quantity and the new base quantity are scaled by it. Without
                                    // an entry the factor stays 1.
                                    IdNamePair[] arrInUnitPairs = m_lstUnitConversion.Where(p => p.ID == iStartRow + iBodyCount).ToArray();
                                    if (arrInUnitPairs.Length > 0)
                                    {
                                        dConvVal = Convert.ToDecimal(arrInUnitPairs[0].Tag);
                                        dInStock *= dConvVal;

                                        arrBodyData[iBodyCount].Sales.BaseQuantity *= dConvVal;
                                    }
                                }

                                if (objLinkDef.LinkCannotExceedBaseValue)
                                {
                                    // When the row already holds more than pending plus tolerance,
                                    // the row is clamped to the pending value and the user is
                                    // told. The structure written is the one behind the start row
                                    // plus offset.
                                    if (dInStock > arrPendingVals[iBodyCount] + arrTolerance[iBodyCount])
                                    {
                                        // The clamped base quantity is the pending value times the
                                        // row's conversion factor, negative when this document is
                                        // not inwards, so it has the same sign as the document's
                                        // stored quantities.
                                        m_objTrans.BodyData[GetStructIndex(iStartRow + iBodyCount)].Sales.BaseQuantity = arrPendingVals[iBodyCount] * dConvVal * (m_bInwardsDoc == false ? -1 : 1);
                                        grdBody.SetCellText(iStartRow + iBodyCount, m_iQtyCol, arrPendingVals[iBodyCount], true);

                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgQtyCannotExceedBase"));
                                    }

                                    //check whether already a maxqty id exist in a list
                                    //the pending val may change while it has more than one link
                                    int iMaxQtyInd = 0;
                                    // m_lstMaxQtyForLink keeps one entry per grid row. An existing
                                    // entry gets its limit replaced by the current pending value.
                                    // A new entry is added only when none was found and the line
                                    // was not stopped for lack of stock.
                                    for (iMaxQtyInd = 0; iMaxQtyInd < m_lstMaxQtyForLink.Count; iMaxQtyInd++)
                                    {
                                        if (m_lstMaxQtyForLink[iMaxQtyInd].ID == iStartRow + iBodyCount)
                                        {
                                            m_lstMaxQtyForLink[iMaxQtyInd].Tag = arrPendingVals[iBodyCount];
                                            break;
                                        }
                                    }
                                    if (iMaxQtyInd == m_lstMaxQtyForLink.Count && !bStop)
                                    {
                                        m_lstMaxQtyForLink.Add(new IdNamePair(iStartRow + iBodyCount, arrPendingVals[iBodyCount]));
                                    }
                                }
                            }
                            break;
                        case (int)LinkField.OriginalValue:
                            arrBodyData[iBodyCount].OriginalAmounts[0] = arrPendingVals[iBodyCount] *
                                System.Math.Sign(arrBodyData[iBodyCount].OriginalAmounts[0]);
                            arrBodyData[iBodyCount].OriginalAmounts[1] = arrPendingVals[iBodyCount] *
                                System.Math.Sign(arrBodyData[iBodyCount].OriginalAmounts[1]);
                            break;
                        case (int)LinkField.OriginalGross:
                            if (arrBodyData[iBodyCount].Sales != null)
                            {
                                arrBodyData[iBodyCount].Sales.OrigGross = arrPendingVals[iBodyCount];
                                // Same rederivation as the Gross case but without the
                                // exchange-rate division. Example: gross 300, rate 30, old
                                // quantity positive gives 10.
                                arrBodyData[iBodyCount].Sales.Quantity = System.Math.Sign(arrBodyData[iBodyCount].Sales.Quantity) *
                                    arrBodyData[iBodyCount].Sales.OrigGross / (arrBodyData[iBodyCount].Sales.OrigRate == 0 ? 1 : arrBodyData[iBodyCount].Sales.OrigRate);
                            }
                            break;
                        case (int)LinkField.AlternateQuantity:
                            if (arrBodyData[iBodyCount].Sales != null)
                            {
                                // The alternate quantity takes the pending value directly, negated
                                // when the base voucher is not inward, matching the sign rule used
                                // for quantity.
                                arrBodyData[iBodyCount].Sales.AlternateQuantity = arrPendingVals[iBodyCount];
                                if (!Common.DataStructs.FConvert.IsItInwardVoucher(iBaseVoucher))
                                {
                                    arrBodyData[iBodyCount].Sales.AlternateQuantity *= -1;
                                }
                            }
                            break;
                    }

                    if (!bStop)
                    {
                        lstDataLinks = null;
                        // iLinkList is reset for each body line, so every line searches the whole
                        // list and m_lstLinks need not be ordered by row.
                        for (iLinkList = 0; iLinkList < m_lstLinks.Count; iLinkList++)
                        {
                            // Entries in m_lstLinks are keyed by grid row index and hold the row's
                            // DataLink array in Tag. A match means this row is already linked to
                            // some document.
                            if (m_lstLinks[iLinkList].ID == iStartRow + iBodyCount)
                            {
                                arrDataLinks = (DataLink[])m_lstLinks[iLinkList].Tag;
                                if (arrDataLinks != null && arrDataLinks.Length > 0)
                                {
                                    lstDataLinks = new List<DataLink>(arrDataLinks);
                                }
                                else
                                {
                                    lstDataLinks = new List<DataLink>();
                                }

                                //Loop 2 -> keeps the link specific objects
                                //We have already added a key object and we r updating that key object to suite the link just found in collection
                                for (iLinkCount = 0; iLinkCount
                                    < lstDataLinks.Count; iLinkCount++)
                                {
                                    // At most one DataLink per base voucher type is kept on a row.
                                    // If one exists it is repointed at this source line: voucher
                                    // number, transaction id, ref id, used value and link id are
                                    // all replaced.
                                    if (lstDataLinks[iLinkCount].VoucherType == iBaseVoucher)
                                    {
                                        lstDataLinks[iLinkCount].VoucherNo = arrVoucherNos[iBodyCount];
                                        lstDataLinks[iLinkCount].BaseTransactionId = arrBodyData[iBodyCount].TransactionId;
                                        lstDataLinks[iLinkCount].RefId = arrRefIds[iBodyCount];
                                        decimal dQtyLinkBase = 0;
                                        // For a conversion the used value is the pending value and
                                        // BodyId is zeroed, so the line is saved as a new body
                                        // line. Otherwise, for quantity links, it is the base
                                        // quantity of the structure behind the current grid row.
                                        if (iKeyField == (int)LinkField.Quantity)
                                        {
                                            if (bForConverting)
                                            {
                                                if (!bLoaded)
                                                    dQtyLinkBase = arrPendingVals[iBodyCount];
                                                arrBodyData[iBodyCount].BodyId = 0;
                                            }
                                            else
                                            {
                                                if (!bLoaded)
                                                {
                                                    int iFocus = GetStructIndex(grdBody.CurrentRowIndex);
                                                    dQtyLinkBase = Math.Abs(m_objTrans.BodyData[iFocus].Sales.BaseQuantity);
                                                }
                                            }

                                        }
                                        else if (iKeyField == (int)LinkField.Gross)
                                        {
                                            if (bForConverting)
                                            {

                                                if (!bLoaded)
                                                    dQtyLinkBase = arrPendingVals[iBodyCount];
                                                arrBodyData[iBodyCount].BodyId = 0;
                                            }
                                            else
                                            {
                                                // For gross links outside conversion, the used value
                                                // is read from the gross column at current row plus
                                                // line offset. This row is not the iStartRow-based
                                                // row used to find the link entry.
                                                if (!bLoaded)
                                                    dQtyLinkBase = Convert.ToDecimal(grdBody.GetText(grdBody.CurrentRowIndex + iBodyCount, m_iGrossCol));
                                            }
                                        }
                                        else if (iKeyField == (int)LinkField.OriginalAmount)
                                        {
                                            // For original-amount links a used value is set only
                                            // during conversion. For all other key fields
                                            // UsedValue is left at zero.
                                            if (bForConverting)
                                            {
                                                if (!bLoaded)
                                                    dQtyLinkBase = arrPendingVals[iBodyCount];
                                                arrBodyData[iBodyCount].BodyId = 0;
                                            }
                                        }

                                        lstDataLinks[iLinkCount].UsedValue = dQtyLinkBase;
                                        lstDataLinks[iLinkCount].LinkId = objLinkDef.LinkId;
                                        break;
                                    }
                                }

                                //Loop 3 -> Added key object to the Link Key Object
                                if (iLinkCount == lstDataLinks.Count)
                                {
                                    //Hack to speed up the Qty used as compared with the actual item qty
                                    decimal dQtyChk = 0;
                                    // Reached when the row has links but none for this base
                                    // voucher type; a new DataLink is appended instead of
                                    // replacing an existing one. Its used value is not guarded by
                                    // bLoaded.
                                    if (iKeyField == (int)LinkField.Quantity)
                                    {
                                        if (bForConverting)
                                        {
                                            dQtyChk = arrPendingVals[iBodyCount];
                                        }
                                        else
                                        {
                                            // Outside conversion the quantity is taken from the
                                            // current row, counted among saleable body rows only,
                                            // because grid rows line up with saleable structures
                                            // rather than with every body entry.
                                            dQtyChk = Math.Abs((m_objTrans.BodyData.Where(p => p.RowType == _RowType.Saleable).ToArray())[grdBody.CurrentRowIndex].Sales.BaseQuantity);
                                        }
                                    }
                                    else if (iKeyField == (int)LinkField.OriginalAmount)
                                    {
                                        if (bForConverting)
                                        {
                                            dQtyChk = arrPendingVals[iBodyCount];
                                        }
                                    }

                                    objDataLink = new DataLink();
                                    objDataLink.BaseTransactionId = arrBodyData[iBodyCount].TransactionId;
                                    objDataLink.VoucherNo = arrVoucherNos[iBodyCount];
                                    objDataLink.VoucherType = iBaseVoucher;
                                    objDataLink.UsedValue = dQtyChk;
                                    objDataLink.LinkId = objLinkDef.LinkId;
                                    objDataLink.RefId = arrRefIds[iBodyCount];

                                    lstDataLinks.Add(objDataLink);
                                }
                                // The extended list is written back as an array into the same row
                                // entry. The break stops the row search, which also keeps
                                // iLinkList short of Count so the new-entry block below is
                                // skipped.
                                m_lstLinks[iLinkList].Tag = lstDataLinks.ToArray();
                                break;
                            }
                        }

                        //Loop 4 -> this loop creates new document links. 
                        if (iLinkList == m_lstLinks.Count)
                        {
                            // Reached only when no m_lstLinks entry has this row's id. A fresh
                            // list with a single DataLink is built, and a new row entry is added
                            // for it.
                            decimal dQtyUsed = 0;
                            if (!bLoaded)
                            {
                                if (iKeyField == (int)LinkField.Quantity)
                                {
                                    if (bForConverting || bFromConvert)
                                    {
                                        dQtyUsed = arrPendingVals[iBodyCount];
                                    }
                                    else
                                    {
                                        // Walks the body structures counting saleable rows until
                                        // the count reaches the current grid row, then takes that
                                        // structure's base quantity. If no saleable row matches,
                                        // the used value stays 0.
                                        decimal dBaseQty = 0;
                                        int iSaleableRow = -1;
                                        for (int iBody = 0; m_objTrans.BodyData != null && iBody < m_objTrans.BodyData.Length; iBody++)
                                        {
                                            if (m_objTrans.BodyData[iBody].RowType == _RowType.Saleable)
                                                iSaleableRow++;
                                            if (iSaleableRow == grdBody.CurrentRowIndex)
                                            {
                                                dBaseQty = m_objTrans.BodyData[iBody].Sales.BaseQuantity;
                                                break;
                                            }
                                        }
                                        dQtyUsed = Math.Abs(dBaseQty);
                                    }
                                }
                                else if (iKeyField == (int)LinkField.OriginalAmount)
                                {
                                    if (bForConverting || bFromConvert)
                                    {
                                        dQtyUsed = arrPendingVals[iBodyCount];
                                    }
                                }
                                else if (iKeyField == (int)LinkField.Value)
                                {
                                    if (bForConverting || bFromConvert)
                                    {
                                        dQtyUsed = arrPendingVals[iBodyCount];
                                    }
                                    else
                                    {
                                        // For value links outside conversion, the used value is
                                        // the absolute original amount of the structure behind the
                                        // current row, or 0 while the transaction has no body data
                                        // yet.
                                        dQtyUsed = m_objTrans.BodyData == null ? 0 : Math.Abs(m_objTrans.BodyData[GetStructIndex(grdBody.CurrentRowIndex)].OrigAmount);
                                    }
                                }
                            }

                            lstDataLinks = new List<DataLink>();

                            objDataLink = new DataLink();
                            objDataLink.BaseTransactionId = arrBodyData[iBodyCount].TransactionId;
                            objDataLink.VoucherNo = arrVoucherNos[iBodyCount];
                            objDataLink.VoucherType = iBaseVoucher;
                            objDataLink.UsedValue = dQtyUsed;
                            objDataLink.LinkId = objLinkDef.LinkId;
                            objDataLink.RefId = arrRefIds[iBodyCount];
                            lstDataLinks.Add(objDataLink);
                            iLinkCount = 0;
                            // Finds the first grid row whose first cell is empty. It is used as
                            // the target row when Ctrl+L is pressed with focus outside the grid;
                            // if every row is filled the index stays 0.
                            for (int iLink = 0; iLink < grdBody.GridRows; iLink++)
                            {
                                if (grdBody[iLink, 0] == null)
                                {
                                    iLinkCount = iLink;
                                    break;
                                }
                            }
                            // The new entry's row is 0 for an empty transaction on Ctrl+L, the
                            // current row when the grid has focus, or the first empty row
                            // otherwise. Without Ctrl+L it is 0 when converting, else the current
                            // row.
                            m_lstLinks.Add(new IdNamePair((bCtrlL ? (m_objTrans.BodyData == null ? 0 : IsFocusInGrid() ? grdBody.CurrentRowIndex : iLinkCount) : bForConverting ? 0 : grdBody.CurrentRowIndex) +
                                iNewLinkOffset, lstDataLinks.ToArray()));
                            // Each newly created entry shifts the next one down a row. Three
                            // unlinked lines starting at row 4 are keyed 4, 5 and 6, while rows
                            // already linked do not advance the offset.
                            iNewLinkOffset++;
                            // Outside conversion, a source line given a new link entry has its
                            // BodyId zeroed so it is treated as a new line of this document.
                            if (!bForConverting && !bFromConvert)
                            {
                                /// Reset the Body Id value.
                                /// This is to reset incase of Final Sales Invoices.
                                arrBodyData[iBodyCount].BodyId = 0;
                            }
                        }

                        //Loop 5 -> Setting the lines in the transaction to the new one
                        arrBodyData[iBodyCount].Links = lstDataLinks.ToArray();
                    }
                }

                #endregion

                    // The && binds first, so this runs for any bFromConvert call, or for a
                    // conversion with at least one line. Header values are taken from the first
                    // source line only.
                    if (bFromConvert || bForConverting && arrBodyData.Length > 0)
                {
                    #region Populate Header Fields According to Link
                    for (int iFieldCount = 0; iFieldCount < m_lstHeaderFields.Count; iFieldCount++)
                    {
                        if (m_lstHeaderFields[iFieldCount].FieldId == (int)Fields.Book)
                        {
                            // A book from the source is applied only if the header has none yet,
                            // and only when the matching link column's mappings target the book or
                            // book type field, checked through each mapping's Tag.
                            if (arrBodyData[0].Book > 0 && (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID <= 0)
                            {
                                for (int i = 0; i < grdBody.Columns.Count; i++)
                                {
                                    FieldProperties fp2 = grdBody.Columns[i].Tag as FieldProperties;

                                    // Grid columns carry FieldProperties in Tag. The link-id
                                    // columns carry their LinkDefinition, and only the column
                                    // whose link id equals this link's id supplies the mappings.
                                    if (fp2.FieldId == (int)Fields.LinkId && objLinkDef.LinkId == (fp2.Tag as LinkDefinition).LinkId)
                                    {
                                        IdNamePair[] idpLinkHeaderMappings = (grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition != null ?
                                            ((grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition).Mappings : null;
                                        if (idpLinkHeaderMappings != null && idpLinkHeaderMappings.Length > 0)
                                        {
                                            if (idpLinkHeaderMappings.Where(p => (VTFIELDID)p.Tag == VTFIELDID.VTFLDID_BOOK || (VTFIELDID)p.Tag == VTFIELDID.VTFLDID_BOOKTYPE).ToArray().Length > 0)
                                            {
                                                (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID = arrBodyData[0].Book;
                                                optGeneric_Leave(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);

                                                m_bLinkLoading = true;
                                                // m_bLinkLoading is raised only around this change
                                                // handler, so the handler can tell that the book
                                                // change comes from linking. It is lowered again
                                                // straight after.
                                                optGeneric_SelectedIDChanged(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);
                                                m_bLinkLoading = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When the header already has a book, the source keeps its own
                                // book only if the mappings map Book or BookType. Otherwise, or
                                // when there are no mappings, the header's book is written into
                                // the first source line.
                                if ((m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID > 0)
                                {
                                    for (int i = 0; i < grdBody.Columns.Count; i++)
                                    {
                                        FieldProperties fp2 = grdBody.Columns[i].Tag as FieldProperties;

                                        if (fp2.FieldId == (int)Fields.LinkId && objLinkDef.LinkId == (fp2.Tag as LinkDefinition).LinkId)
                                        {
                                            IdNamePair[] idpLinkHeaderMappings = (grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition != null ?
                                                ((grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition).Mappings : null;
                                            if (idpLinkHeaderMappings != null && idpLinkHeaderMappings.Length > 0)
                                            {
                                                //when the book is mapped, the book number of the source is kept
                                                if (idpLinkHeaderMappings.Where(p => p.ID == (int)Fields.Book || p.ID == (int)Fields.BookType).ToArray().Length > 0)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    arrBodyData[0].Book = (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                arrBodyData[0].Book = (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID;
                                                break;
                                            }
                                        }                                    
                                    }                                                        
                                }
                            }
                        }
                        else if (m_lstHeaderFields[iFieldCount].FieldId == (int)Fields.Code)
                        {
                            // The source party code is applied only when the header code is
                            // exactly 0. Leave and SelectedIDChanged are then fired in turn to run
                            // the same handlers a user selection would.
                            if (arrBodyData[0].Code > 0 && (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID == 0)
                            {
                                (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID = arrBodyData[0].Code;
                                optGeneric_Leave(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);
                                optGeneric_SelectedIDChanged(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);

                            }
                        }
                        else if (m_lstHeaderFields[iFieldCount].FieldId == (int)Fields.Currency)
                        {
                            // When the header has no currency, the source currency is taken. The
                            // Leave handler runs only if the link does not map the transaction
                            // currency rate, but the change handler runs in both cases.
                            if (arrBodyData[0].CurrencyId > 0 && (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID <= 0)
                            {
                                (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID = arrBodyData[0].CurrencyId;
                                bool bToApply = true;

                                if (objLinkDef.Mappings != null)
                                {
                                    bToApply = objLinkDef.Mappings.Where(p => p.ID == (int)Fields.TransCurrencyRate).ToArray().Length == 0;
                                }
                                if (bToApply)
                                {
                                    optGeneric_Leave(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);
                                }

                                optGeneric_SelectedIDChanged(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);
                            }
                            //to link multiple docs with different currency
                            //after saving and opening the transaction
                            else if ((m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID > 0)
                            {
                                // When the header already has a currency, the mappings decide
                                // direction. If currency is not mapped, the source takes the
                                // header's currency; if it is mapped, the header takes the
                                // source's. With no mappings at all, the source takes the
                                // header's.
                                for (int iCols = 0; iCols < grdBody.Columns.Count; iCols++)
                                {
                                    FieldProperties fp2 = grdBody.Columns[iCols].Tag as FieldProperties;

                                    if (fp2.FieldId == (int)Fields.LinkId && objLinkDef.LinkId == (fp2.Tag as LinkDefinition).LinkId)
                                    {
                                        IdNamePair[] idpLinkHeaderMappings = (grdBody.Columns[iCols].Tag as FieldProperties).Tag as LinkDefinition != null ?
                                            ((grdBody.Columns[iCols].Tag as FieldProperties).Tag as LinkDefinition).Mappings : null;
                                        if (idpLinkHeaderMappings != null && idpLinkHeaderMappings.Length > 0)
                                        {
                                            if (idpLinkHeaderMappings.Where(p => p.ID == (int)Fields.TransCurrency || p.ID == (int)Fields.Currency).ToArray().Length == 0)
                                            {
                                                arrBodyData[0].CurrencyId = (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID;
                                            }
                                            else
                                            {
                                                (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID = arrBodyData[0].CurrencyId;
                                            }
                                            // A mapped currency rate copies the source line's
                                            // exchange rate into m_dExchangeRate and shows it in
                                            // the header exchange box if that field exists.
                                            // Otherwise Leave runs on the currency control.
                                            if (idpLinkHeaderMappings.Where(p => p.ID == (int)Fields.TransCurrencyRate).ToArray().Length > 0)
                                            {
                                                m_dExchangeRate = arrBodyData[0].ExchangeRate;
                                                if (m_iHeaderExchangeIndex >= 0)
                                                    (m_lstHeaderFields[m_iHeaderExchangeIndex].Control as FTextBox).FText = m_dExchangeRate.ToString();
                                            }
                                            else
                                                optGeneric_Leave(m_lstHeaderFields[iFieldCount].Control as FOptionControl, null);
                                        }
                                        else
                                        {
                                            arrBodyData[0].CurrencyId = (m_lstHeaderFields[iFieldCount].Control as FOptionControl).SelectedID;
                                        }
                                        break;
                                    }
                                }
                            }
                            // Any nonzero window exchange rate overrides the first source line's
                            // rate, so the lines are displayed at the header's rate.
                            if (m_dExchangeRate != 0)
                                arrBodyData[0].ExchangeRate = m_dExchangeRate;
                        }
                        else if (m_lstHeaderFields[iFieldCount].FieldId == (int)Fields.Local_Exchg_Rate)
                        {
                            FTextBox ftbControl = (m_lstHeaderFields[iFieldCount].Control as FTextBox);
                            // The header local exchange rate box shows the first source line's
                            // local rate as text, replacing whatever was there.
                            ftbControl.FText = arrBodyData[0].LocalExchangeRate.ToString();
                        }
                    }
                    #endregion

                }
                else if (arrBodyData.Length > 0 && m_iCodeCol > 0)
                {
                    // Outside conversion, source lines without a party code take the code already
                    // in the grid's code column at the same offset from the start row.
                    for (int i = 0; i < arrBodyData.Length; i++)
                    {
                        if (arrBodyData[i].Code == 0)
                        {
                            arrBodyData[i].Code = grdBody.GetValue(iStartRow + i, m_iCodeCol);
                        }
                    }
                }

                // The display mode passed on depends on the path: conversions load from the
                // header, otherwise the link's LoadBaseDocDtlsAtLinking flag picks loading with
                // source details or a plain link load.
                CallingDisplayFrom objCallingDisplayFrom = bForConverting || bFromConvert ?
                    CallingDisplayFrom.LoadLinkFromHeader : objLinkDef.LoadBaseDocDtlsAtLinking ? CallingDisplayFrom.LoadLinkWithSourceInfo : CallingDisplayFrom.LoadLink;

                using (new OverrideCursor(Cursors.Wait))
                {
                    // Remove items which have no stock
                    int iCount = arrBodyData.Length;
                    // Lines left with zero quantity, for example after being clamped to no stock,
                    // are dropped. This happens only for inventory lines and only when the voucher
                    // is not set to show stock with multiple headers.
                    if (arrBodyData[0].Sales != null && (m_objVoucherSettings.Inventory.InventoryFlag & (ulong)InventoryOptions.ShowStockWithMultiHeaders) == 0)
                    {
                        arrBodyData = arrBodyData.Where(p => p.Sales.Quantity != 0).ToArray();
                    }
                    int iCount1 = arrBodyData.Length;
                    // The before and after counts are compared so the user is told in the status
                    // bar when lines were removed.
                    if (iCount != iCount1)
                    {
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Items having no stock have been removed from list.", "");
                    }
                    // If every line was removed, DisplayBodyData is skipped, but totals and flags
                    // below are still refreshed.
                    if(arrBodyData.Length > 0)
                        await DisplayBodyData(arrBodyData, iStartRow, bInventoryCompatible1, objCallingDisplayFrom, (LinkField)iKeyField, objLinkDef.LinkId);
                }

                #region Discount
                // On a conversion with schemes configured, existing schemes are removed before
                // ApplyScheme(-1) is awaited, so discounts are computed afresh over the newly
                // loaded lines.
                if (m_Schemes != null && m_bFromConvert == true)
                {
                    await RemoveSchemes();
                    await ApplyScheme(-1);
                }
                #endregion
                // Summary and grid totals are recomputed after all lines and schemes are in place.
                SetSummaryInfo(0, -1, false);
                grdBody.RefreshTotals();
                // m_bFromConvert set at the start is cleared here, so later scheme handling does
                // not treat ordinary edits as a conversion.
                m_bFromConvert = false;

                // This is added for preventing for Negative Stock checking being run for the other receipts notes. 
                m_bLoadingFromLinkCheckRule = false;
                // Clears the grid's current editing control after the bulk load.
                grdBody.GetStoreControl().CurrentControl = null;
            }
        }
        #endregion
    }
}
