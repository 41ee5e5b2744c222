/*
 * Fills the transaction body grid from an array of TransBody rows, starting at a given grid row,
 * for several kinds of caller such as plain display, copy and the link loads. For the two link
 * loads that carry source information, it first asks the server for the source transaction, maps
 * it into this voucher's layout and replaces the incoming rows with the mapped ones. Each data row
 * is then written cell by cell. Many writes are followed by a direct grdBody_CellLeave call so the
 * column's own leave logic runs, often with m_bLoading raised and then restored. Per-row extras
 * such as batches, links, bins and set ids go into shared member lists keyed by grid row. Optional
 * passes over the filled rows then trigger bin allocation and reservation, and the grid is
 * redrawn.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Data;
using System.Text;
using Microsoft.Win32; 
using Forms = System.Windows.Forms;
using FControls;
using Focus.Conn;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Printing.UI;
using Focus.Pos.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.Company.DataStructs;
using Focus.Security.DataStructs;
using Focus.MRP.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
         #region DisplayBodyData

        /// <summary>
        /// Writes arrBody into grdBody beginning at grid row iRow, which advances once per data
        /// row. bInwardsDoc drives the quantity sign flip in the row loop, and
        /// objCallingDisplayFrom selects which branches run. iLinkField and iLinkId pick the link
        /// column and decide how quantity, amount and footer values are taken. An awaiting caller
        /// sees every server call finish before the grid is invalidated at the end.
        /// </summary>
        private async Task DisplayBodyData(TransBody[] arrBody, int iRow, bool bInwardsDoc, CallingDisplayFrom objCallingDisplayFrom, LinkField iLinkField = 0, int iLinkId = 0)
        {
            try
            {
                // The grid is cleared when the caller value is 0. It is also cleared when filling
                // starts at row 0 for any caller other than the two LoadLink kinds, which may be
                // adding to rows already present. Any exception from Clear is swallowed, so
                // display goes on.
                if (objCallingDisplayFrom == 0 || (iRow == 0 && (objCallingDisplayFrom != CallingDisplayFrom.LoadLink && objCallingDisplayFrom != CallingDisplayFrom.LoadLinkWithSourceInfo)))
                    grdBody.Clear();
            }
            catch (Exception) { }

            // Grows the grid so it has at least arrBody.Length rows and rebinds it. A grid that is
            // already large enough is left as it is.
            if (arrBody.Length > grdBody.GridRows)
            {
                grdBody.GridRows = arrBody.Length;
                grdBody.DataBind();
            }

            // Holds the credit half of the debit/credit split worked out for each row further
            // down. It is reset at the start of each row.
            decimal dTempCr = default(decimal);

            // Only the two source-aware link loads rebuild the rows from the source transaction.
            // LoadLink, Display and CopyDocument go straight to the row loop with arrBody
            // unchanged.
            if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo ||
                objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader)
            {
                TransGeneral objGen = new TransGeneral();
                Transaction objTrans = new Transaction();
                objTrans.Header = new TransHeader();
                // The first row's TransactionId stands for the whole source here. Its header
                // extras, docs, date and payment term are copied into a fresh Transaction. If the
                // call returns null, HeaderExtra becomes an empty array, so the copy loop below
                // runs zero times.
                Output objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.DisplaySourceTrans, arrBody[0].TransactionId);
                if (objOutput != null)
                {
                    objTrans.HeaderExtra = ((Transaction)objOutput.ReturnData).HeaderExtra;
                    objTrans.HeaderDocs = ((Transaction)objOutput.ReturnData).HeaderDocs;
                    objTrans.Header.Date = ((Transaction)objOutput.ReturnData).Header.Date;
                    objTrans.Header.PmtTerm = ((Transaction)objOutput.ReturnData).Header.PmtTerm;
                }
                else
                    objTrans.HeaderExtra = new IdNamePair[0];
                // Copies the source header extras into new pairs before the mapping call below
                // replaces objTrans, so the InvTag2 lookup after the loop still sees the source
                // values.
                IdNamePair[] arrHeaderExtraFlds = new IdNamePair[objTrans.HeaderExtra.Length];
                for (int i = 0; i < objTrans.HeaderExtra.Length; i++)
                    arrHeaderExtraFlds[i] = new IdNamePair(objTrans.HeaderExtra[i].ID , objTrans.HeaderExtra[i].Name, objTrans.HeaderExtra[i].Tag);
                // The second argument is bits 56 to 62 of the first row's TransactionId, shifted
                // down to a value from 0 to 127. For example, 0x0300000000000005 gives 3. The
                // footer array stays null when the call returns null.
                objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.DisplayBody, arrBody[0].BodyId, (int)((arrBody[0].TransactionId & 0x7F00000000000000) >> 56));
                if (objOutput != null)
                    objTrans.Footer = (FooterData[])objOutput.ReturnData;
                
                objTrans.BodyData = arrBody;

                // Collects every incoming body id so one GetCostingRates call covers all rows. Its
                // int array result goes to the mapping as the base dates and stays null if the
                // call returns null.
                List<int> lstBodyIds = new List<int>();
                for (int i = 0; i < arrBody.Length; i++)
                    lstBodyIds.Add(arrBody[i].BodyId);

                objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.GetCostingRates, lstBodyIds.ToArray());
                int[] arrBaseDates = null;
                if (objOutput != null)
                    arrBaseDates = (int[])objOutput.ReturnData;
                // Filled inside the column loop with the original body ids before arrBody is
                // replaced. It stays all zero if no link column matches, and it later feeds the
                // workflow status group requests.
                int[] arrBodyIds = new int[arrBody.Length];

                List<IdNamePair> lstFieldMapping = new List<IdNamePair>();
                // Walks the grid columns looking for the DocID column whose LinkDefinition has a
                // LinkId equal to iLinkId. Only that first match is processed, and the break at
                // the end of the body then leaves the loop.
                for (int i = 0; i < grdBody.Columns.Count; i++)
                {
                    FieldProperties objFP = grdBody.Columns[i].Tag as FieldProperties;

                    if (objFP.FieldId != (int)TranFields.DocID)
                        continue;

                    LinkDefinition objFldLD = (objFP.Tag as LinkDefinition);
                    if (iLinkId != objFldLD.LinkId)
                        continue;


                    List<decimal> lstLinkQty = new List<decimal>();
                    if (iLinkField == LinkField.Quantity)
                    {                        
                        for (int j = 0; j < arrBody.Length; j++)
                            lstLinkQty.Add(arrBody[j].Sales.Quantity);                        
                    }

                    // The header DocNo is set for the mapping to the source voucher number. That
                    // number comes from the first link of the first row, or else from the first
                    // stored link voucher number. The old DocNo is put back after mapping when the
                    // first row had links.
                    string strTempDocNo = objTrans.Header.DocNo;
                    if (arrBody[0].Links != null)
                        objTrans.Header.DocNo = arrBody[0].Links[0].VoucherNo;
                    else if (m_arrLinkVoucherNos != null && m_arrLinkVoucherNos.Length > 0)
                        objTrans.Header.DocNo = m_arrLinkVoucherNos[0];

                    // Kept outside the loop so the header date, InvTag and InvTag2 handling after
                    // the loop can inspect the same mappings.
                    lstFieldMapping = ((grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition).Mappings.ToList();

                    List<int> lstFieldIds = new List<int>();
                    // The footer field ids go to the mapping as its last argument. With no footer
                    // fields, an empty array is passed.
                    if (m_lstFooterFields.Count > 0)
                    {
                        for (int j = 0; j < m_lstFooterFields.Count; j++)
                            lstFieldIds.Add(m_lstFooterFields[j].FieldId);
                    }
                    
                    // objTrans is replaced by the mapped transaction. From here on it supplies the
                    // new BodyData, header, header extras and footer used by the rest of this
                    // method.
                    objTrans = objGen.CreateTransactionFromMapping(objTrans, m_iVoucherType,
                            ((grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition).Mappings.ToList(), false,
                            0, 0, GlobalPref.Pref.FATag, GlobalPref.Pref.InvTag, arrBaseDates,  false, null, lstFieldIds.ToArray());

                    // Only the first mapped row is checked and patched. If mapping left its
                    // currency at 0, the first incoming row's currency is used.
                    if (objTrans.BodyData[0].CurrencyId == 0 && arrBody[0].CurrencyId > 0)
                        objTrans.BodyData[0].CurrencyId = arrBody[0].CurrencyId;

                    // When the voucher allows Update Inventory to be changed, the voucher's own
                    // setting replaces whatever the mapping produced.
                    if (m_objVoucherSettings.Misc.UpdateInvCanBeChanged)
                        objTrans.Header.Flags.UpdateInv = m_objVoucherSettings.Misc.UpdateInventory;

                    if (arrBody[0].Links != null)
                        objTrans.Header.DocNo = strTempDocNo;

                    // For the header Book and Code controls, a selection above 0 is copied into
                    // every mapped row. This happens only when the first mapped row has no value;
                    // a first row with a value leaves all rows untouched.
                    for (int k = 0; k < m_lstHeaderFields.Count; k++)
                    {                        
                        if (m_lstHeaderFields[k].FieldId == (int)TranFields.Book)
                        {
                            if ((m_lstHeaderFields[k].Control as FOptionControl).SelectedID > 0 && objTrans.BodyData[0].Book == 0)
                            {
                                for (int l = 0; l < objTrans.BodyData.Length; l++)
                                    objTrans.BodyData[l].Book = (m_lstHeaderFields[k].Control as FOptionControl).SelectedID;
                            }
                        }

                        if (m_lstHeaderFields[k].FieldId == (int)TranFields.Code)
                        {
                            // For the Cassette Code, if the Header Code is explicitly updated, use it for the link...
                            if ((m_lstHeaderFields[k].Control as FOptionControl).SelectedID > 0 && objTrans.BodyData[0].Code == 0)
                            {
                                for (int l = 0; l < objTrans.BodyData.Length; l++)
                                    objTrans.BodyData[l].Code = (m_lstHeaderFields[k].Control as FOptionControl).SelectedID;
                            }
                        }
                    }

                    // If there is Header field mentioned in the link mapping and UDF Preload formula,
                    // then call the DisplayBody service to fetch all Extra data from the link source, so that Dynamic labels
                    // will get them and compute the values...
                    List<IdNamePair> lstMapping = ((grdBody.Columns[i].Tag as FieldProperties).Tag as LinkDefinition).Mappings.ToList();
                    // Keeps only the mappings whose ID has the Header field-type bit. It then
                    // checks whether any of them carries the UDF preload flag in its Tag, and the
                    // extra server calls below run only when one does.
                    IdNamePair[] arrHeaderFlds = lstMapping.Where(p => (p.ID & (int)RuleFormulaFieldTypes.Header) > 0).ToArray();
                    bool bTempFound = false;
                    for (int j = 0; j < arrHeaderFlds.Length; j++)
                    {
                        if (((int)arrHeaderFlds[j].Tag & (int)RuleFormulaFlags.bUdfPreloadFormula) > 0)
                        {
                            bTempFound = true;
                            break;
                        }
                    }
                    if (bTempFound)
                    {
                        // Row 0 is skipped because its source was fetched at the start of this
                        // block and passed through the mapping. Each later row costs one
                        // DisplaySourceTrans call. For every flagged header mapping, a matching
                        // source header extra is copied into the row's BodyExtra entries whose ID
                        // equals the mapping's full Tag value.
                        for (int j = 1; j < arrBody.Length; j++)
                        {
                            objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.DisplaySourceTrans, arrBody[j].TransactionId);
                            if (objOutput != null)
                            {
                                IdNamePair[] arrTempHExtra = ((Transaction)objOutput.ReturnData).HeaderExtra;
                                for (int k = 0; k < arrHeaderFlds.Length; k++)
                                {
                                    int iTag = (int)arrHeaderFlds[k].Tag;
                                    if ((iTag & (int)RuleFormulaFlags.bUdfPreloadFormula) > 0)
                                    {
                                        // The source header extra must have the same ID as the
                                        // mapping, and only the first such extra is used.
                                        IdNamePair[] arrTempRes = arrTempHExtra.Where(p => p.ID == arrHeaderFlds[k].ID).ToArray();
                                        if (arrTempRes.Length > 0)
                                        {
                                            for (int l = 0; l < objTrans.BodyData[j].BodyExtra.Length; l++)
                                            {
                                                if (objTrans.BodyData[j].BodyExtra[l].ID == iTag)
                                                    objTrans.BodyData[j].BodyExtra[l].Tag = arrTempRes[0].Tag;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Saves the incoming body ids before arrBody is pointed at the mapped rows on
                    // the next line.
                    for (int k = 0; k < arrBody.Length; k++)
                        arrBodyIds[k] = arrBody[k].BodyId;

                    arrBody = objTrans.BodyData;

                    // For outward documents, the mapped quantities are negated here; for example,
                    // a source quantity of 5 becomes -5. The row loop below negates Sales
                    // quantities again when the bInwardsDoc parameter is false.
                    if (arrBody != null && arrBody[0].Sales != null && !m_bInwardsDoc)
                    {
                        for (int k = 0; k < arrBody.Length; k++)
                        {
                            arrBody[k].Sales.Quantity *= -1;
                            arrBody[k].Sales.BaseQuantity *= -1;
                            arrBody[k].Sales.AlternateQuantity *= -1;
                        }
                    }
                    break;
                }

                // Only the header-driven link load touches m_objTrans and the header controls, and
                // only when filling starts at row 0. Calls with a non-zero iRow reach just the
                // transfer handling and the body id reset.
                if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader)
                {
                    if (iRow == 0)
                    {
                        m_objTrans.BodyData = objTrans.BodyData;
                        m_objTrans.HeaderExtra = objTrans.HeaderExtra;
                        m_objTrans.HeaderDocs = objTrans.HeaderDocs;
                        // A header Code selection above 0 replaces the first mapped row's Code. A
                        // selection of 0 or less leaves the row alone and stops the search.
                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            if (m_lstHeaderFields[i].FieldId == (int)TranFields.Code)
                            {
                                if ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID <= 0)
                                    break;

                                objTrans.BodyData[0].Code = (m_lstHeaderFields[i].Control as FOptionControl).SelectedID;
                                break;
                            }
                        }
                        // m_bLinkLoading is raised while the date change and header display run
                        // and is lowered afterwards. Handlers reached from them can read it to
                        // tell that a link load is in progress.
                        m_bLinkLoading = true;
                        // The source date is copied into the header and the date picker only when
                        // the mapping has an entry whose ID and Tag are both 2.
                        // ImplementDocDateChange then runs whether or not the date changed.
                        if (lstFieldMapping.Where(p => p.ID == 2 && Convert.ToInt32(p.Tag) == 2).ToArray().Length > 0)
                        {
                            m_objTrans.Header.Date = objTrans.Header.Date;
                            dtDate.Date = m_objTrans.Header.Date;
                        }
                        await ImplementDocDateChange();
                        DisplayHeader(objTrans.Header, objTrans.HeaderExtra, m_objTrans.HeaderDocs);
                        // For transfer vouchers whose mapping has no entry targeting InvTag, the
                        // header InvTag control is reset to 0 after DisplayHeader. Whatever
                        // DisplayHeader put there is cleared.
                        if (FConvert.IsItTransfer(m_iVoucherType))
                        {
                            if (lstFieldMapping.Where(p => Convert.ToInt32(p.Tag) == (int)TranFields.InvTag).ToArray ( ).Length == 0)
                            {
                                for (int i = 0; i < m_lstHeaderFields.Count; i++)
                                {
                                    if (m_lstHeaderFields[i].FieldId == (int)TranFields.InvTag)
                                    {
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = 0;
                                        break;
                                    }
                                }
                            }
                        }
                        m_bLinkLoading = false;

                        // Footer values are copied from the source footer. With no link field they
                        // match by field name; otherwise they match by the low 24 bits of the
                        // field id, so a field id of 0x05000012 matches a source id of 0x12. The
                        // first match sets the text and, when the field has one, its first account
                        // control.
                        for (int i = 0; i < m_lstFooterFields.Count; i++)
                        {
                            if (objTrans.Footer !=  null && objTrans.Footer.Length != 0)
                            {
                                if (iLinkField == LinkField.NA)
                                {
                                    FooterData[] arrFooterData = objTrans.Footer.Where(p => p.FieldName == m_lstFooterFields[i].FieldName).ToArray();
                                    if (arrFooterData.Length > 0)
                                    {
                                        m_lstFooterFields[i].TextControl.FText = arrFooterData[0].Input.ToString();
                                        if (m_lstFooterFields[i].CtrlAcc1 != null)
                                            m_lstFooterFields[i].CtrlAcc1.SelectedID = arrFooterData[0].Account1;
                                    }
                                }
                                else
                                {
                                    FooterData[] arrFooterData = objTrans.Footer.Where(p => p.FieldId == (m_lstFooterFields[i].FieldId & 0xFFFFFF)).ToArray();
                                    if (arrFooterData.Length > 0)
                                    {
                                        m_lstFooterFields[i].TextControl.FText = arrFooterData[0].Input.ToString();
                                        if (m_lstFooterFields[i].CtrlAcc1 != null)
                                            m_lstFooterFields[i].CtrlAcc1.SelectedID = arrFooterData[0].Account1;
                                    }
                                }
                            }
                        }
                    }

                    // Runs whenever both this voucher and the link source are transfers. The
                    // source voucher type is read from the bits of iLinkId above bit 16, so a link
                    // id of 0x00100003 gives 0x10.
                    if (FConvert.IsItTransfer(m_iVoucherType) && iLinkId > 0 && FConvert.IsItTransfer(iLinkId >> 16))
                    {
                        int iInvTag2Index = -1;
                        // When InvTag2 is a header field, a header mapping supplies its value
                        // through the saved source header extras, matched on the low 24 bits. In
                        // other cases, including when no mapping targets InvTag2, the value is the
                        // workflow status group of the first original body row.
                        if ((iInvTag2Index = m_lstHeaderFields.FindIndex(p => p.FieldId == (int)TranFields.InvTag2)) != -1)
                        {
                            IdNamePair[] arrMap = lstFieldMapping.Where(p => Convert.ToInt32(p.Tag) == (int)TranFields.InvTag2).ToArray();
                            if (arrMap.Length > 0)
                            {
                                if ((arrMap[0].ID & (int)RuleFormulaFieldTypes.Header ) > 0)
                                {
                                    IdNamePair[] arrTemp = arrHeaderExtraFlds.Where(p => (p.ID & 0xFFFFFF) == (arrMap[0].ID & 0xFFFFFF)).ToArray();
                                    if (arrTemp.Length > 0)
                                        (m_lstHeaderFields[iInvTag2Index].Control as FOptionControl).SelectedID = Convert.ToInt32(arrTemp[0].Tag);
                                }
                                else
                                {
                                    objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.GetWorkflowStatusGroups, new int[] { arrBodyIds[0] });
                                    if (objOutput != null)
                                    {
                                        int[] arrStatusCatIds = objOutput.ReturnData as int[];
                                        (m_lstHeaderFields[iInvTag2Index].Control as FOptionControl).SelectedID = arrStatusCatIds[0];
                                    }
                                }
                            }
                            else
                            {
                                objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.GetWorkflowStatusGroups, new int[] { arrBodyIds[0] });
                                if (objOutput != null)
                                {
                                    int[] arrStatusCatIds = objOutput.ReturnData as int[];
                                    (m_lstHeaderFields[iInvTag2Index].Control as FOptionControl).SelectedID = arrStatusCatIds[0];
                                }
                            }
                        }
                        else
                        {
                            // When InvTag2 is a body column, the search starts at column 1 because
                            // column 0 holds the body id. One workflow status group per original
                            // body id is written to grid rows iRow, iRow+1 and so on.
                            int colIndexStatgrp = -1;
                            for (int i = 1; i < grdBody.Columns.Count; i++)
                            {
                                if ((grdBody.Columns[i].Tag as FieldProperties).FieldId == (int)TranFields.InvTag2)
                                {
                                    colIndexStatgrp = i;
                                    break;
                                }
                            }

                            if (colIndexStatgrp >= 0)
                            {
                                objOutput = await GlobalPref.CallServeRequestAsync(TransMethods.GetWorkflowStatusGroups, arrBodyIds);
                                if (objOutput != null)
                                {
                                    int[] arrStatusCatIds = objOutput.ReturnData as int[];
                                    for (int j = 0; j < arrStatusCatIds.Length; j++)
                                        grdBody.SetCellText(j + iRow, colIndexStatgrp, arrStatusCatIds[j]);
                                }
                            }
                        }
                        // For a second bins column, this collects the RefId of each mapped row's
                        // first link whose LinkId equals iLinkId. Rows without such a link add
                        // nothing.
                        if (m_iBins2Col > 0)
                        {                            
                            List<long> lstSrcIds = new List<long>();
                            for (int k = 0; k < objTrans.BodyData.Length; k++)
                            {
                                if (objTrans.BodyData[k].Links != null)
                                {
                                    for (int q = 0; q < objTrans.BodyData[k].Links.Length; q++)
                                    {
                                        if (objTrans.BodyData[k].Links[q].LinkId == iLinkId)
                                        {
                                            lstSrcIds.Add(objTrans.BodyData[k].Links[q].RefId);
                                            break;
                                        }
                                    }
                                }                                
                            }

                            if (lstSrcIds.Count > 0)
                            {
                                // A synchronous server call. Result j is paired with arrBody[j]:
                                // its quantity becomes the absolute base quantity of that row, so
                                // -12 becomes 12. It is then stored in m_lstBins2 under index j,
                                // which the row loop reads back by arrBodyData index.
                                Output objOut = GlobalPref.CallServeRequest(TransMethods.GetBinsQuantity, lstSrcIds.ToArray());
                                if (objOut != null && objOut.ReturnData != null)
                                {
                                    BinsQuantity[] arrTemp1 = (objOut.ReturnData as List<BinsQuantity>).ToArray();
                                    if (arrTemp1 != null && arrTemp1.Length > 0)
                                    {
                                        for (int j = 0; j < arrTemp1.Length; j++)
                                        {
                                            arrTemp1[j].Quantity = Math.Abs(arrBody[j].Sales.BaseQuantity);
                                            m_lstBins2.Add(new IdNamePair { ID = j, Tag = new BinsQuantity[] { arrTemp1[j] } });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Body ids are zeroed whenever the header-driven load ran. The body id write
                    // in the row loop then puts 0 in column 0 for these rows rather than a source
                    // row's id.
                    for (int k = 0; k < arrBody.Length; k++)
                        arrBody[k].BodyId = 0;
                }
                else if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo)
                {                    
                    // When the first incoming row has no Code, every row takes the code already
                    // shown in its target grid cell, row iRow + k.
                    if (m_iCodeCol > 0 && arrBody[0].Code == 0)
                    {
                        for (int k = 0; k < arrBody.Length; k++)
                            arrBody[k].Code = grdBody.GetValue(iRow + k, (int)m_iCodeCol);
                    }
                }
            }

            decimal dTempAmt = 0;
            // Only data rows are displayed, and each one advances iRow by one, so grid row =
            // iOrigRow + its index in arrBodyData. iSetFound stays -1 when there are no set items.
            // It becomes 0 when a set member is seen and 1 once a set's own header item is seen.
            TransBody[] arrBodyData = arrBody.Where(p => (int)p.RowType == (int)_RowType.Data).ToArray();
            int iOrigRow = iRow, iSetFound = -1;
            for (int i = 0; i < arrBodyData.Length; i++)
            {
                if ((int)arrBodyData[i].RowType == (int)_RowType.Data)
                {
                    if (m_bSalesType && arrBodyData[i].Sales != null)
                    {
                        // Applies when the voucher type masked with 0xFF00 equals 0xB00. A
                        // negative quantity is then displayed as positive alongside the
                        // receipt/issue flag.
                        if ((m_iVoucherType & 0xFF00) == 0xB00)
                        {
                            if (arrBodyData[i].Sales.Quantity < 0)
                            {
                                grdBody.SetCellText(iRow, (int)m_iRctIssueCol, 0); //Set it to Rct since it is -ve
                                arrBodyData[i].Sales.Quantity *= -1;
                                arrBodyData[i].Sales.AlternateQuantity *= -1;
                            }
                            else
                                grdBody.SetCellText(iRow, (int)m_iRctIssueCol, 1); //Set it to Iss
                        }
                        // Outward rows are displayed with quantities of the opposite sign to those
                        // stored, so a stored -3 shows as 3.
                        if (!bInwardsDoc)
                        {
                            arrBodyData[i].Sales.Quantity *= -1;
                            arrBodyData[i].Sales.AlternateQuantity *= -1;
                            arrBodyData[i].Sales.BaseQuantity *= -1;
                        }
                    }

                    // Billwise data is kept per grid row with the first original amount as text.
                    // With m_bOnSaveBillwise set, the amount is always positive. Otherwise its
                    // sign follows the amount after m_bNegative is applied, so 100 with
                    // m_bNegative set is stored as "-100".
                    if (arrBodyData[i].BillwiseData != null)
                    {
                        if (m_bOnSaveBillwise)
                            m_lstBillwiseData.Add(new IdNamePair(iRow, Math.Abs(arrBodyData[i].OriginalAmounts[0]).ToString(), arrBodyData[i].BillwiseData));
                        else
                        {
                            if (((m_bNegative) ? - arrBodyData[i].OriginalAmounts[0] : arrBodyData[i].OriginalAmounts[0]) < 0)
                                m_lstBillwiseData.Add(new IdNamePair(iRow, (Math.Abs(arrBodyData[i].OriginalAmounts[0]) * -1).ToString(), arrBodyData[i].BillwiseData));
                            else
                                m_lstBillwiseData.Add(new IdNamePair(iRow, Math.Abs(arrBodyData[i].OriginalAmounts[0]).ToString(), arrBodyData[i].BillwiseData));
                        }
                    }

                    if (m_iBillwiseCol > 0 && arrBodyData[i].BillwiseData != null)
                        grdBody.SetCellText(iRow, (int)m_iBillwiseCol, FormBillwiseString(arrBodyData[i].BillwiseData));

                    //Display Reserved Stock Column 
                    if (m_iReserveCol > 0 && arrBodyData[i].Sales.Reservation != null)
                        grdBody.SetCellText(iRow, (int)m_iReserveCol, "Reserved");

                    if (m_iRelAllocCol > 0 && arrBodyData[i].Sales.RelAllocation != null && arrBodyData[i].Sales.RelAllocation.Qty != 0)
                        grdBody.SetCellText(iRow, (int)m_iRelAllocCol, "Released");

                    if (m_iRFIDCol > 0 && !string.IsNullOrEmpty(arrBodyData[i].Sales.RFID))
                        grdBody.SetCellText(iRow, (int)m_iRFIDCol, arrBodyData[i].Sales.RFID);

                    if (m_iSkidCol > 0 && arrBodyData[i].Sales.BinsData != null && arrBodyData[i].Sales.BinsData.Length > 0)
                    {
                        // The skid column's filter is cleared while the skid id is written, so a
                        // value outside the current filter can still be set. The filter is then
                        // restored.
                        string strOldFilter = grdBody.GetOptionControl((int)m_iSkidCol).Filter;
                        grdBody.GetOptionControl((int)m_iSkidCol).Filter = "";
                        grdBody.SetCellText(iRow, (int)m_iSkidCol, arrBodyData[i].Sales.BinsData[0].SkidId);
                        grdBody.GetOptionControl((int)m_iSkidCol).Filter = strOldFilter;
                    }

                    if (m_iDefStatCol > 0 && arrBodyData[i].Sales.BinsData != null && arrBodyData[i].Sales.BinsData.Length > 0)
                        grdBody.SetCellText(iRow, (int)m_iDefStatCol, arrBodyData[i].Sales.BinsData[0].Flag);

                    // Column 0 carries the body id, and link loads leave it as it is. For the
                    // header-driven link load, the ids were already zeroed above.
                    if (objCallingDisplayFrom != CallingDisplayFrom.LoadLink && objCallingDisplayFrom != CallingDisplayFrom.LoadLinkWithSourceInfo)
                        grdBody.SetCellText(iRow, 0, arrBodyData[i].BodyId);

                    // Set Department and Location fields to Dependant Columns...
                    bool bTempLoad = m_bLoading;
                    // While tag columns are filled, m_bLoading is forced true and restored
                    // afterwards. Each tag column's leave handler is called directly so dependent
                    // columns react to the new value.
                    if (objCallingDisplayFrom != CallingDisplayFrom.LoadLink)
                    {
                        m_bLoading = true;
                        for (int j = 0; j < m_lstTagsColIndex.Count; j++)
                        {
                            if ((grdBody.Columns[m_lstTagsColIndex[j]].Tag as FieldProperties).MasterTypeId == GlobalPref.Pref.InvTag)
                            {
                                // The header-driven link load skips the InvTag2 body column, since
                                // the transfer block above already wrote workflow status groups
                                // into it.
                                if (objCallingDisplayFrom != CallingDisplayFrom.LoadLinkFromHeader || (grdBody.Columns[m_lstTagsColIndex[j]].Tag as FieldProperties).FieldId != (int)TranFields.InvTag2)
                                {
                                    int iTempTag = grdBody.GetValue(iRow, m_lstTagsColIndex[j]);
                                    // For link loads, a row tag of 0 is replaced by a positive
                                    // value already in the grid cell. For example, InvTag 0 with 7
                                    // in the cell keeps 7, and the row takes 7 as well.
                                    if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo || objCallingDisplayFrom == CallingDisplayFrom.LoadLink)
                                    {
                                        if (arrBodyData[i].InvTag == 0 && iTempTag > 0)
                                            arrBodyData[i].InvTag = iTempTag;
                                    }
                                    grdBody.SetCellText(iRow, m_lstTagsColIndex[j], arrBodyData[i].InvTag);
                                }
                            }
                            else if ((grdBody.Columns[m_lstTagsColIndex[j]].Tag as FieldProperties).MasterTypeId == GlobalPref.Pref.FATag)
                            {
                                int iTempTag = grdBody.GetValue(iRow, m_lstTagsColIndex[j]);
                                if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo || objCallingDisplayFrom == CallingDisplayFrom.LoadLink)
                                {
                                    if (arrBodyData[i].FATag == 0 && iTempTag > 0)
                                        arrBodyData[i].FATag = iTempTag;
                                }

                                grdBody.SetCellText(iRow, m_lstTagsColIndex[j], arrBodyData[i].FATag);
                            }
                            else
                            {
                                // Other tag columns look for the row tag whose ID equals the
                                // column's master type. When none is found, the cell is left
                                // alone, but its leave handler still runs.
                                int iTempTag = 0;
                                for (int k = 0; k < arrBodyData[i].Tags.Length; k++)
                                {
                                    if (arrBodyData[i].Tags[k].ID == (grdBody.Columns[m_lstTagsColIndex[j]].Tag as FieldProperties).MasterTypeId)
                                    {
                                        iTempTag = grdBody.GetValue(iRow, m_lstTagsColIndex[j]);
                                        if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo || objCallingDisplayFrom == CallingDisplayFrom.LoadLink)
                                        {
                                            if ((int)arrBodyData[i].Tags[k].Tag == 0 && iTempTag > 0)
                                                arrBodyData[i].Tags[k].Tag = iTempTag;
                                        }
                                        grdBody.SetCellText(iRow, m_lstTagsColIndex[j], Convert.ToInt32(arrBodyData[i].Tags[k].Tag));
                                        break;
                                    }
                                }
                            }
                            grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, m_lstTagsColIndex[j], null, ""));
                        }
                        m_bLoading = bTempLoad;
                    }

                    // Set Code (Cassette/Unit Code)...
                    if (m_iCodeCol > 0)
                    {
                        //If link voucher have code tag as "0" and then set the default code if there is any default code tag...
                        if (arrBodyData[i].Code <= 0)
                        {
                            // For the two source-aware link loads only, a row without a Code takes
                            // the column's default value when that value is numeric; for example,
                            // "15" gives 15.
                            if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo)
                            {
                                FieldProperties objFP = grdBody.Columns[(int)m_iCodeCol].Tag as FieldProperties;
                                if (!string.IsNullOrEmpty(objFP.DefaultValue) && FConvert.IsNumeric(objFP.DefaultValue))
                                    arrBodyData[i].Code = Convert.ToInt32(objFP.DefaultValue);
                            }
                        }

                        // The code is written and then read back, so the row holds whatever value
                        // the grid accepted. The leave handler then runs under m_bLoading.
                        grdBody.SetCellText(iRow, (int)m_iCodeCol, arrBodyData[i].Code);
                        arrBodyData[i].Code = grdBody.GetValue(iRow, (int)m_iCodeCol);

                        bool bLoadingTemp = m_bLoading;
                        m_bLoading = true;
                        grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iCodeCol, null, ""));
                        m_bLoading = bLoadingTemp;
                    }

                    //To set the default value for the Book
                    if (m_iBookCol > 0)
                    {
                        // Book and currency cells are set from the row, and their leave handlers
                        // run straight away without any change to m_bLoading.
                        grdBody.SetCellText(iRow, (int)m_iBookCol, arrBodyData[i].Book);
                        grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iBookCol, null, ""));
                    }

                    //To set the default value for the Currency
                    if (m_iCurrencyCol > 0)
                    {
                        grdBody.SetCellText(iRow, (int)m_iCurrencyCol, arrBodyData[i].CurrencyId);
                        grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iCurrencyCol, null, ""));
                    }

                    if (arrBodyData[i].Sales != null)
                    {
                        // The item block is skipped for LoadLink. Any exception inside it is
                        // traced, and the remaining cells of the row are still filled.
                        if (m_iItemCol > 0 && objCallingDisplayFrom != CallingDisplayFrom.LoadLink)
                        {
                            try
                            {
                                bool LoadingTemp = m_bLoading;
                                m_bLoading = true;
                                grdBody.SetCellText(iRow, (int)m_iItemCol, arrBodyData[i].Sales.Product);
                                // m_bLinkLoading is raised around the item's leave handler only
                                // when the row has no Code. It is lowered right after in every
                                // case.
                                if (arrBodyData[i].Code == 0)
                                    m_bLinkLoading = true;
                                grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iItemCol, null, ""));
                                m_bLinkLoading = false;
                                // For the first row, when the item column is the current column,
                                // the previous-cell value is refreshed to match the item text just
                                // set.
                                if (i == 0 && grdBody.CurrentColumnIndex == m_iItemCol)
                                    m_objPrevCellValue = grdBody.GetText(iRow, (int)m_iItemCol);

                                m_bLoading = LoadingTemp;
                                if (!m_bLoading && m_iDescriptionCol > 0)
                                    SetDescription(arrBodyData[i].Sales.Product, iRow);
                                // Unlike most columns, the unit column is tested with >= 0. The
                                // unit control gets the item's default base unit and the product.
                                // Units come from m_arrUnitData by row index when it has an entry
                                // and the caller is not the header-driven load; otherwise they
                                // come from the row, after the control is cleared.
                                if (m_iUnitCol >= 0)
                                {
                                    // Set the Unit type...
                                    string strDUnit = Convert.ToString(grdBody.GetMandatoryValues((int)m_iItemCol, "iDefaultBaseUnit"));
                                    int iDUnit = 0;
                                    if (!string.IsNullOrEmpty(strDUnit))
                                        iDUnit = Convert.ToInt32(strDUnit);

                                    FOptionControl objFO = grdBody.GetOptionControl((int)m_iUnitCol);
                                    objFO.UnitId = iDUnit;
                                    objFO.Param = arrBodyData[i].Sales.Product;
                                    if (m_arrUnitData == null || m_arrUnitData.Length == 0 || m_arrUnitData.Length <= i || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader)
                                    {
                                        objFO.SelectedID = -1;
                                        objFO.Clear();
                                        grdBody.SetCellText(iRow, (int)m_iUnitCol, arrBodyData[i].Sales.Unit);
                                    }
                                    else
                                    {
                                        objFO.SelectedID = -1;
                                        grdBody.SetCellText(iRow, (int)m_iUnitCol, m_arrUnitData[i]);
                                    }

                                    LoadingTemp = m_bLoading;
                                    m_bLoading = true;
                                    grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iUnitCol, null, ""));
                                    m_bLoading = LoadingTemp;
                                }

                                //If Code is not displayed for any reason, afer item is set code will get set both to the display and the array
                                if (m_iCodeCol > 0)
                                {
                                    // When the row still has no Code, the item's account is used
                                    // instead. That is the stock account for inward, journal-like,
                                    // transfer, note, adjustment or quality note vouchers, and the
                                    // sales account otherwise. A value of 0 from the grid's item
                                    // data leads to a server request, and the result is written
                                    // only when the code cell is empty.
                                    if (arrBodyData[i].Code <= 0)
                                    {
                                        int iVType = m_iVoucherType & 0xFF00;

                                        bool bJournalType = (iVType == (int)VType.Journal || iVType == (int)VType.ManufactureJournal || iVType == (int)VType.OpeningStocks || FConvert.IsItTransfer(iVType) || iVType == (int)VType.DebitNote || iVType == (int)VType.CreditNote || iVType == (int)VType.StockAdjustment);  
                                        int iCode = Convert.ToInt32(grdBody.GetMandatoryValues("Item", iRow, (m_bInwardsDoc || bJournalType || iVType == (int)VType.QualityNote) ? "iStocksAccount" : "iSalesAccount", 0));
                                        if (iCode <= 0)
                                        {
                                            int iProduct = arrBodyData[i].Sales.Product;

                                            Output objOut = await Connection.CallServeRequestAsync (ServiceType.General, TransMethods.GetProductAccount, iProduct,
                                                                                                                (m_bInwardsDoc || bJournalType || iVType == (int)VType.QualityNote)? ProdAccountTypes.StockAccount : ProdAccountTypes.SalesAccount);

                                            iCode = Convert.ToInt32(objOut.ReturnData);
                                        }

                                        object objCode = grdBody.GetText(iRow, (int)m_iCodeCol);
                                        if (objCode == null || string.IsNullOrEmpty(objCode.ToString()))
                                            grdBody.SetCellText(iRow, (int)m_iCodeCol, iCode);
                                    }
                                }

                                //set the BatchNo,MfgDt,ExpiryDt fields...
                                if (m_iBatchCol > 0 && arrBodyData[i].Sales.BatchNo != null)
                                {
                                    // Each of these per-row lists gains an entry only when none
                                    // exists yet for that grid row, so showing the same row again
                                    // keeps the first entry. RMA numbers are the exception: when
                                    // an external module is calling, the existing entry is
                                    // replaced.
                                    if (m_lstInvBatches.Where(p => p.ID == iRow).ToArray().Length == 0)
                                    {
                                        arrBodyData[i].Sales.BatchNo.dAltQty = arrBodyData[i].Sales.AlternateQuantity;
                                        m_lstInvBatches.Add(new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.BatchNo });
                                    }
                                }

                                if (arrBodyData[i].Sales.RMANos != null)
                                {
                                    if (m_lstRMANos.Where(p => p.ID == iRow).ToArray().Length == 0)
                                    {
                                        m_lstRMANos.Add(new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.RMANos });
                                    }
                                    else if (m_bExernalModuleCalling && m_lstRMANos.Count > 0)
                                    {
                                        for (int j = 0; j < m_lstRMANos.Count; j++)
                                        {
                                            if (m_lstRMANos[j].ID == iRow)
                                            {
                                                m_lstRMANos[j].Tag = arrBodyData[i].Sales.RMANos;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (arrBodyData[i].Sales.Reservation != null)
                                {
                                    if (m_lstReservation.Where(p => p.ID == iRow).ToArray().Length == 0)
                                    {
                                        m_lstReservation.Add(new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.Reservation });
                                    }
                                }

                                if (arrBodyData[i].Sales.RelAllocation != null && arrBodyData[i].Sales.RelAllocation.Qty != 0)
                                {
                                    if (m_lstRelAllocation.Where(p => p.ID == iRow).ToArray().Length == 0)
                                    {
                                        m_lstRelAllocation.Add(new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.RelAllocation });
                                        if (m_iRelAllocCol > 0)
                                            grdBody.SetCellText(iRow, (int)m_iRelAllocCol, "Released");
                                    }
                                }

                                // If StockToRelease is sent from source voucher then save this also in m_lstRelease
                                if (arrBodyData[i].Sales.StockToRelease != null && m_iMaxReleaseCol > 0)
                                {
                                    // The release list stores the base transaction id as the entry
                                    // name. The max release cell is written on every pass, whether
                                    // or not a new entry was added.
                                    if (m_lstRelease.Where(p => p.ID == iRow).ToArray().Length == 0)
                                    {
                                        m_lstRelease.Add(new IdNamePair() { ID = iRow, Name = arrBodyData[i].Sales.StockToRelease.BaseTransactionId.ToString(), Tag = arrBodyData[i].Sales.StockToRelease }); // Tag is Stocks to release
                                    }

                                    grdBody.SetCellText(iRow, (int)m_iMaxReleaseCol, arrBodyData[i].Sales.StockToRelease.Quantity);
                                }

                                // Max Qty for Link drilldown...
                                if (m_lstMaxQtyForLink.Where(p => p.ID == iRow).ToArray().Length == 0)
                                {
                                    // An entry is added for every new grid row, even when
                                    // StockToRelease is null.
                                    m_lstMaxQtyForLink.Add(new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.StockToRelease });
                                }

                                if (m_lstSetIds.Where(p => p.ID == iRow).ToArray().Length == 0)
                                {
                                    IdNamePair objTemp = new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.SetId };
                                    if (arrBodyData[i].Sales.SetId > 0)
                                    {
                                        // Name holds the grid row of the set's header item, or
                                        // that row's own row number when it is the header. The
                                        // search runs backward through earlier rows and stores the
                                        // grid row of arrBodyData index j.
                                        if (arrBodyData[i].Sales.SetId == arrBodyData[i].Sales.Product)
                                            objTemp.Name = iRow.ToString();
                                        else
                                        {
                                            for (int j = i - 1; j >= 0; j--)
                                            {
                                                if (arrBodyData[j].Sales != null && arrBodyData[j].Sales.Product == arrBodyData[i].Sales.SetId)
                                                {
                                                    // Example: if the rows start at grid row 7, the item
                                                    // at index 3 sits on row 10. A header found at index
                                                    // 1 then gives 10 - 3 + 1 = 8.
                                                    objTemp.Name = (iRow - i + j).ToString();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    m_lstSetIds.Add(objTemp);
                                    // Once a set header has been seen (iSetFound is 1), later rows
                                    // leave the flag alone. A member seen before any header sets
                                    // it to 0, and the header itself sets it to 1.
                                    if (arrBodyData[i].Sales.SetId > 0 && iSetFound != 1)
                                    {
                                        iSetFound = 0;
                                        if (arrBodyData[i].Sales.SetId == arrBodyData[i].Sales.Product)
                                            iSetFound = 1;
                                    }
                                }

                                if((arrBodyData[i].Sales.BinsData != null && arrBodyData[i].Sales.BinsData.Length > 0) || FConvert.IsItTransfer(m_iVoucherType))
                                {
                                    // From-bins are taken from the row for non-transfers and for
                                    // the two source-aware link loads. Negative bin quantities are
                                    // negated first, so -4 becomes 4. The from-skid cell is filled
                                    // only when it holds no positive value.
                                    if (arrBodyData[i].Sales.BinsData != null && (!FConvert.IsItTransfer(m_iVoucherType) || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo))
                                    {
                                        // Set From Bins..
                                        for (int j = 0; j < arrBodyData[i].Sales.BinsData.Length; j++)
                                        {
                                            if (arrBodyData[i].Sales.BinsData[j].Quantity < 0)
                                            {
                                                BinsQuantity objBinsQuantity = arrBodyData[i].Sales.BinsData[j];
                                                objBinsQuantity.Quantity *= -1;
                                            }
                                        }
                                        m_lstBins.Add(new IdNamePair() { ID = iRow, Tag = arrBodyData[i].Sales.BinsData });
                                        grdBody.SetCellText(iRow, (int)m_iBinsCol, FormBinsString(arrBodyData[i].Sales.BinsData));
                                        if (m_iFromSkidCol > 0 && grdBody.GetValue(iRow, (int)m_iFromSkidCol) <= 0)
                                            grdBody.SetCellText(iRow, (int)m_iFromSkidCol, arrBodyData[i].Sales.BinsData[0].SkidId);
                                        // For the header-driven link load, the second bins column
                                        // comes from m_lstBins2. That list was built above and is
                                        // keyed by arrBodyData index i, not by grid row.
                                        if (m_iBins2Col > 0 && objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader)
                                        {
                                            IdNamePair[] arrTmp = m_lstBins2.Where(p => p.ID == i).ToArray();
                                            if (arrTmp.Length != 0)
                                            {
                                                grdBody.SetCellText(iRow, (int)m_iBins2Col, FormBinsString((arrTmp[0].Tag as BinsQuantity[])));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Set To Bins..
                                        IdNamePair[] arrTmp = m_lstBins.Where(p => p.ID == i).ToArray();
                                        // For other transfer displays, bins come from m_lstBins
                                        // and m_lstBins2, looked up by index i. A skid cell is
                                        // filled from the first bin only when it holds no positive
                                        // value.
                                        if (arrTmp.Length != 0)
                                        {
                                            grdBody.SetCellText(iRow, (int)m_iBinsCol, FormBinsString((arrTmp[0].Tag as BinsQuantity[])));
                                            if (m_iFromSkidCol > 0 && grdBody.GetValue(iRow, (int)m_iFromSkidCol) <= 0)
                                                grdBody.SetCellText(iRow, (int)m_iFromSkidCol, (arrTmp[0].Tag as BinsQuantity[])[0].SkidId);
                                        }

                                        arrTmp = m_lstBins2.Where(p => p.ID == i).ToArray();
                                        if (arrTmp.Length != 0)
                                        {
                                            grdBody.SetCellText(iRow, (int)m_iBins2Col, FormBinsString((arrTmp[0].Tag as BinsQuantity[])));
                                            if (m_iToSkidCol > 0 && grdBody.GetValue(iRow, (int)m_iToSkidCol) <= 0)
                                                grdBody.SetCellText(iRow, (int)m_iToSkidCol, (arrTmp[0].Tag as BinsQuantity[])[0].SkidId);
                                        }
                                    }
                                }
                                
                            }
                            catch (Exception e)
                            {
                                General.TraceError(e.Message);
                            }
                        }

                        if (m_iQCCol > 0)
                        {
                            string strText = string.Empty;
                            // QC status 0 shows N.A, 1 shows Inspection, 2 shows Failed, and any
                            // other value shows Passed.
                            if (arrBodyData[i].Sales.QCStatus == 0)
                                strText = "N.A";
                            else if (arrBodyData[i].Sales.QCStatus == 1) strText = "Inspection";
                            else if (arrBodyData[i].Sales.QCStatus == 2) strText = "Failed";
                            else strText = "Passed";
                            grdBody.SetCellText(iRow, (int)m_iQCCol, strText);
                        }

                        if (m_iQtyCol > 0)
                        {
                            // Every caller except LoadLink reaches the inner test. Quantity is
                            // then written for conversions, display, copy, caller 0 and the
                            // header-driven load. It is also written for the source-aware load
                            // unless the link field is Quantity.
                            if (objCallingDisplayFrom != CallingDisplayFrom.LoadLink || (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo))
                            {
                                if (m_bFromConvert || objCallingDisplayFrom == CallingDisplayFrom.Display || objCallingDisplayFrom == CallingDisplayFrom.CopyDocument || objCallingDisplayFrom == 0
                                    || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader ||
                                    (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo && iLinkField != LinkField.Quantity))
                                    grdBody.SetCellText(iRow, (int)m_iQtyCol, arrBodyData[i].Sales.Quantity);
                            }
                        }

                        if (m_iAltQtyCol > 0 && objCallingDisplayFrom != CallingDisplayFrom.LoadLink)
                        {
                            grdBody.SetCellText(iRow, (int)m_iAltQtyCol, arrBodyData[i].Sales.AlternateQuantity);
                        }

                        if (m_iRateCol > 0 && objCallingDisplayFrom != CallingDisplayFrom.LoadLink)
                        {
                            // For source-aware link loads, the rate's preload formula is evaluated
                            // for this row when it starts with "&" or when the rate is 0. The
                            // result replaces OrigRate before it is displayed.
                            if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader)
                            {
                                FieldProperties objFP = grdBody.Columns[(int)m_iRateCol].Tag as FieldProperties;

                                if (!string.IsNullOrEmpty(objFP.Preload))
                                {
                                    if (objFP.Preload.StartsWith("&") || arrBodyData[i].Sales.OrigRate == 0)
                                        arrBodyData[i].Sales.OrigRate = Convert.ToDecimal(EvaluateBodyFormula(objFP.Preload, iRow));
                                }
                            }

                            grdBody.SetCellText(iRow, (int)m_iRateCol, arrBodyData[i].Sales.OrigRate);
                        }

                        if (m_iGrossCol > 0 && objCallingDisplayFrom != CallingDisplayFrom.LoadLink)
                        {
                            // For the source-aware link load, gross is recomputed as rate times
                            // the quantity already in the grid, for example 12.5 × 4 = 50, instead
                            // of keeping the source gross.
                            if (objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo)
                            {
                                if (m_iQtyCol > 0)
                                    arrBodyData[i].Sales.OrigGross = arrBodyData[i].Sales.OrigRate * Convert.ToDecimal(grdBody.GetText(iRow, (int)m_iQtyCol));
                            }

                            grdBody.SetCellText(iRow, (int)m_iGrossCol, arrBodyData[i].Sales.OrigGross);
                        }

                        if (m_iBatchCol > 0 && arrBodyData[i].Sales.BatchNo != null)
                        {
                            bool bTemp = true;
                            // For link loads, a batch with an empty number is not displayed at
                            // all, while other callers show it even when empty. Dates and batch
                            // rates are written only when they are greater than 0.
                            if (objCallingDisplayFrom == CallingDisplayFrom.LoadLink || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo)
                            {
                                if (string.IsNullOrEmpty(arrBodyData[i].Sales.BatchNo.BatchNo))
                                    bTemp = false;
                            }

                            if (bTemp)
                            {
                                grdBody.SetCellText(iRow, (int)m_iBatchCol, arrBodyData[i].Sales.BatchNo.BatchNo);

                                if (m_iMfgDateCol > 0 && arrBodyData[i].Sales.BatchNo.MfgDate.Value > 0)
                                    grdBody.SetCellText(iRow, (int)m_iMfgDateCol, arrBodyData[i].Sales.BatchNo.MfgDate.Value);

                                if (m_iExpDateCol > 0 && arrBodyData[i].Sales.BatchNo.ExpDate.Value > 0)
                                    grdBody.SetCellText(iRow, (int)m_iExpDateCol, arrBodyData[i].Sales.BatchNo.ExpDate.Value);

                                if (m_iBatchRateCol > 0 && arrBodyData[i].Sales.BatchNo.BatchRate > 0)
                                    grdBody.SetCellText(iRow, (int)m_iBatchRateCol, arrBodyData[i].Sales.BatchNo.BatchRate);

                                if (m_iBatchRate1Col > 0 && arrBodyData[i].Sales.BatchNo.Value1 > 0)
                                    grdBody.SetCellText(iRow, (int)m_iBatchRate1Col, arrBodyData[i].Sales.BatchNo.Value1);

                                if (m_iBatchRate2Col > 0 && arrBodyData[i].Sales.BatchNo.Value2 > 0)
                                    grdBody.SetCellText(iRow, (int)m_iBatchRate2Col, arrBodyData[i].Sales.BatchNo.Value2);
                            }
                        }

                        // Runs after the batch block, so a positive manufacture or expiry date on
                        // the first bin overwrites the batch dates just written.
                        if (m_iBinsCol > 0 && arrBodyData[i].Sales.BinsData != null && arrBodyData[i].Sales.BinsData.Length > 0)
                        {
                            if (m_iMfgDateCol > 0 && arrBodyData[i].Sales.BinsData[0].MfgDate > 0)
                                grdBody.SetCellText(iRow, (int)m_iMfgDateCol, arrBodyData[i].Sales.BinsData[0].MfgDate);

                            if (m_iExpDateCol > 0 && arrBodyData[i].Sales.BinsData[0].ExpDate > 0)
                                grdBody.SetCellText(iRow, (int)m_iExpDateCol, arrBodyData[i].Sales.BinsData[0].ExpDate);
                        }

                        if (m_iRMACol > 0 && arrBodyData[i].Sales.RMANos != null)
                        {
                            // RMA numbers are joined with commas and no trailing separator, so two
                            // numbers A and B give "A,B".
                            StringBuilder objTempSB = new StringBuilder("");
                            for (int j = 0; j < arrBodyData[i].Sales.RMANos.Length; j++)
                            {
                                objTempSB.Append(string.Format("{0}{1}", arrBodyData[i].Sales.RMANos[j], j == arrBodyData[i].Sales.RMANos.Length - 1 ? "" : ","));
                            }
                            grdBody.SetCellText(iRow, (int)m_iRMACol, objTempSB);
                        }
                    }

                    // A negative amount goes to debit as a positive value and a positive amount
                    // goes to credit. For example, -200 gives debit 200, and 150 gives credit 150.
                    // When the amount is 0, both debit and credit are 0.
                    dTempAmt = arrBodyData[i].OriginalAmounts[0];
                    dTempCr = default(decimal);
                    if (dTempAmt < 0)
                    {
                        dTempAmt *= -1;
                    }
                    else if (dTempAmt > 0)
                    {
                        dTempCr = dTempAmt;
                        dTempAmt = default(decimal);
                    }

                    // Only a non-zero half is written, so an amount of 0 leaves both the debit and
                    // credit cells untouched.
                    if (m_iDebitCol >= 0 && dTempAmt != 0)
                        grdBody.SetCellText(iRow, (int)m_iDebitCol, dTempAmt);

                    if (m_iCreditCol >= 0 && dTempCr != 0)
                        grdBody.SetCellText(iRow, (int)m_iCreditCol, dTempCr);

                    if (m_iAmountCol >= 0)
                    {
                        // The amount is skipped only for LoadLink with no link field. m_bNegative
                        // flips the displayed sign, so 250 shows as -250.
                        if (objCallingDisplayFrom != CallingDisplayFrom.LoadLink || (int)iLinkField != 0)
                            grdBody.SetCellText(iRow, (int)m_iAmountCol, (m_bNegative) ? -arrBodyData[i].OriginalAmounts[0] : arrBodyData[i].OriginalAmounts[0]);
                    }

                    if (m_iDueDateCol >= 0)
                    {
                        grdBody.SetCellText(iRow, (int)m_iDueDateCol, arrBodyData[i].DueDate);
                        // Every call appends a due-date entry for the grid row.
                        IdNamePair objTemp = new IdNamePair() { ID = iRow, Tag = arrBodyData[i].DueDate };
                        m_lstDueDates.Add(objTemp);
                    }

                    if (m_iExchangeRateCol >= 0)
                    {
                        grdBody.SetCellText(iRow, (int)m_iExchangeRateCol, arrBodyData[i].ExchangeRate);

                        // The exchange list is matched on the arrBodyData index i. Only the first
                        // entry with that index is updated, and nothing is added when there is
                        // none.
                        for (int k = 0; k < m_lstCurrencyExchange.Count; k++)
                        {
                            if (m_lstCurrencyExchange[k].ID == i)
                            {
                                m_lstCurrencyExchange[k].Tag = arrBodyData[i].ExchangeRate;
                                break;
                            }
                        }
                    }

                    if (m_iLocalExchangeRateCol >= 0)
                        grdBody.SetCellText(iRow, (int)m_iLocalExchangeRateCol, arrBodyData[i].LocalExchangeRate);

                    // Every DocID column on the row is cleared and then filled with the voucher
                    // number of the link whose LinkId equals the column's. The column type comes
                    // from bits 24 to 31 of MasterLink, so 0x02000010 gives 2.
                    if (arrBodyData[i].Links != null && arrBodyData[i].Links.Length > 0)
                    {
                        for (int j = 1; j < grdBody.Columns.Count; j++)
                        {
                            FieldProperties objFP = grdBody.Columns[j].Tag as FieldProperties;

                            if (objFP.FieldId != (int)TranFields.DocID)
                                continue;

                            grdBody.SetCellText(iRow, j, string.Empty);
                            long iMasLnk = objFP.MasterLink;
                            ColumnTypes elcType = (ColumnTypes)((iMasLnk & 0xFF000000) >> 24);

                            if (arrBodyData[i].Links != null)
                            {
                                // For display, copy and caller 0, the row's links are kept in
                                // m_lstLinks under the grid row. They are added once, or replaced
                                // when an external module is calling.
                                if (objCallingDisplayFrom == CallingDisplayFrom.Display || objCallingDisplayFrom == CallingDisplayFrom.CopyDocument || objCallingDisplayFrom == 0)
                                {
                                    if (m_lstLinks.Where(p => p.ID == iRow).ToArray().Length == 0)
                                        m_lstLinks.Add(new IdNamePair(iRow, arrBodyData[i].Links));
                                    else if (m_bExernalModuleCalling)
                                    {
                                        for (int k = 0; k < m_lstLinks.Count; k++)
                                        {
                                            if (m_lstLinks[k].ID == iRow)
                                            {
                                                m_lstLinks[k].Tag = arrBodyData[i].Links;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            for (int k = 0; k < arrBodyData[i].Links.Length; k++)
                            {
                                if (arrBodyData[i].Links[k] != null && arrBodyData[i].Links[k].LinkId == (objFP.Tag as LinkDefinition).LinkId)
                                {
                                    grdBody.SetCellText(iRow, j, arrBodyData[i].Links[k].VoucherNo);
                                    
                                    if (objCallingDisplayFrom == CallingDisplayFrom.Display || objCallingDisplayFrom == CallingDisplayFrom.CopyDocument || objCallingDisplayFrom == 0)
                                    {
                                        arrBodyData[i].Links[k].LinkId = (objFP.Tag as LinkDefinition).LinkId;

                                        // Unless the link is used for loading, UsedValue is
                                        // recomputed. For sales vouchers it is the base quantity
                                        // or the gross, depending on column type. LrAmt columns
                                        // take the absolute second amount, and all others take the
                                        // absolute first amount, so -300 gives 300.
                                        if (!(objFP.Tag as LinkDefinition).UseLinkForLoading)
                                        {
                                            if (elcType == ColumnTypes.Qty && m_bSalesType)
                                                arrBodyData[i].Links[k].UsedValue = arrBodyData[i].Sales.BaseQuantity;
                                            else if (elcType == ColumnTypes.Amt && m_bSalesType)
                                                arrBodyData[i].Links[k].UsedValue = arrBodyData[i].Sales.Gross;
                                            else if (elcType == ColumnTypes.LrAmt)
                                                arrBodyData[i].Links[k].UsedValue = Math.Abs(arrBodyData[i].Amounts[1]);
                                            else arrBodyData[i].Links[k].UsedValue = Math.Abs(arrBodyData[i].Amounts[0]);
                                        }
                                    }                                                                         
                                }
                            }
                        }
                    }

                    // Layout columns take their values from BodyExtra. For copy and paste they
                    // match by field name, and otherwise by field id. The first match wins, and
                    // unmatched columns keep their contents.
                    for (int j = 0; j < m_lstLayoutColIndex.Count; j++)
                    {
                        if (arrBodyData[i].BodyExtra != null)
                        {
                            for (int k = 0; k < arrBodyData[i].BodyExtra.Length; k++)
                            {
                                if (objCallingDisplayFrom == CallingDisplayFrom.CopyDocument || m_bPasteFromClipboard)
                                {
                                    if ((grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).FieldName == arrBodyData[i].BodyExtra[k].Name)
                                    {
                                        grdBody.SetCellText(iRow, m_lstLayoutColIndex[j], arrBodyData[i].BodyExtra[k].Tag);
                                        break;
                                    }
                                }
                                else if ((grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).FieldId == arrBodyData[i].BodyExtra[k].ID)
                                {
                                    grdBody.SetCellText(iRow, m_lstLayoutColIndex[j], arrBodyData[i].BodyExtra[k].Tag);
                                    break;
                                }
                            }
                        }
                    }

                    //On copy or paste from clipboard BatchData is not set hence setting the bins data...
                    if (arrBodyData[i].Sales != null && arrBodyData[i].Sales.BinsData != null && arrBodyData[i].Sales.BinsData.Length > 0)
                    {
                        // Repeats the skid part of the bins block above for rows that have bins.
                        // Rows that skipped the item block, such as LoadLink ones, still get empty
                        // skid cells filled.
                        if (!FConvert.IsItTransfer(m_iVoucherType) || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkFromHeader || objCallingDisplayFrom == CallingDisplayFrom.LoadLinkWithSourceInfo)
                        {
                            if (m_iFromSkidCol > 0 && grdBody.GetValue(iRow, (int)m_iFromSkidCol) <= 0)
                                grdBody.SetCellText(iRow, (int)m_iFromSkidCol, arrBodyData[i].Sales.BinsData[0].SkidId);
                        }
                        else
                        {
                            // Set To Bins..
                            IdNamePair[] arrTmp = m_lstBins.Where(p => p.ID == i).ToArray();
                            if (arrTmp.Length != 0)
                            {
                                if (m_iFromSkidCol > 0 && grdBody.GetValue(iRow, (int)m_iFromSkidCol) <= 0)
                                    grdBody.SetCellText(iRow, (int)m_iFromSkidCol, (arrTmp[0].Tag as BinsQuantity[])[0].SkidId);
                            }

                            arrTmp = m_lstBins2.Where(p => p.ID == i).ToArray();
                            if (arrTmp.Length != 0)
                            {
                                if (m_iToSkidCol > 0 && grdBody.GetValue(iRow, (int)m_iToSkidCol) <= 0)
                                    grdBody.SetCellText(iRow, (int)m_iToSkidCol, (arrTmp[0].Tag as BinsQuantity[])[0].SkidId);
                            }
                        }
                    }

                    // When not loading, default values of the form "&?…#…" are evaluated. The
                    // first two characters are dropped before evaluation. These calls pass iRow
                    // as the row.
                    if (!m_bLoading)
                    {
                        for (int j = 0; j < m_lstLayoutColIndex.Count; j++)
                        {
                            string strDefaultValue = (grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).DefaultValue;
                            if (!string.IsNullOrEmpty(strDefaultValue) && strDefaultValue.Contains("#") && strDefaultValue.StartsWith("&"))
                            {
                                // Check-text columns resolve the rest of the default as a
                                // variable. Check columns get the formula result as an integer, so
                                // 1.0 becomes 1, and other columns get the decimal.
                                if (grdBody.Columns[m_lstLayoutColIndex[j]].ColumnType == GridColumnType.CheckTextControl)
                                {
                                    VariablePar objVariable = new VariablePar();
                                    objVariable.Var = strDefaultValue.Substring(2);
                                    grdBody.SetCellText(iRow, m_lstLayoutColIndex[j], GetVariableValue(objVariable, iRow));
                                }
                                else
                                {
                                    decimal dValue = EvaluateBodyFormula(strDefaultValue.Substring(2), iRow);
                                    if (grdBody.Columns[m_lstLayoutColIndex[j]].ColumnType == GridColumnType.CheckControl)
                                        grdBody.SetCellText(iRow, m_lstLayoutColIndex[j], Convert.ToInt32(dValue));
                                    else
                                        grdBody.SetCellText(iRow, m_lstLayoutColIndex[j], dValue);
                                }
                            }
                        }
                    }

                    // Screen data columns are filled next. Copy and paste match by field name, and
                    // other callers by the low 24 bits of the field id. After a match, the leave
                    // handler runs only if an active on-leave voucher rule uses that field, which
                    // is tested with the Product field-type bit added.
                    for (int j = 0; j < m_lstScreenColIndex.Count; j++)
                    {
                        if (arrBodyData[i].Sales != null && arrBodyData[i].Sales.ScreenData != null)
                        {
                            for (int k = 0; k < arrBodyData[i].Sales.ScreenData.Length; k++)
                            {
                                //For copying purpose
                                if (objCallingDisplayFrom == CallingDisplayFrom.CopyDocument || m_bPasteFromClipboard)
                                {
                                    if ((grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).FieldName == arrBodyData[i].Sales.ScreenData[k].FieldName)
                                    {
                                        grdBody.SetCellText(iRow, m_lstScreenColIndex[j], arrBodyData[i].Sales.ScreenData[k].Input);
                                        break;
                                    }
                                }
                                else
                                {
                                    if (((grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).FieldId & 0xFFFFFF) == ((int)arrBodyData[i].Sales.ScreenData[k].FieldId & 0xFFFFFF))
                                    {
                                        grdBody.SetCellText(iRow, m_lstScreenColIndex[j], arrBodyData[i].Sales.ScreenData[k].Input);

                                        if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length != 0
                                            && m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.IsRuleActive &&
                                            IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, ((int)arrBodyData[i].Sales.ScreenData[k].FieldId | (int)RuleFormulaFieldTypes.Product))).ToArray().Length > 0)
                                            grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, m_lstScreenColIndex[j], null, ""));
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // && binds tighter than ||, so a rejected row is greyed whether or not loading
                    // is in progress, while a cancelled row is greyed only during loading.
                    if (m_bLoading && arrBodyData[i].AuthStatus == _AuthStatus.Cancelled || arrBodyData[i].AuthStatus == _AuthStatus.Rejected)
                    {
                        // The row background is a light grey with red, green and blue each at 230
                        // and full opacity.
                        SolidColorBrush objSCB = new SolidColorBrush(new Color() { A = 255, R = 230, G = 230, B = 230 });
                        grdBody.SetRowColor(iRow, objSCB);
                        if (m_objTrans.BodyData[i].AuthStatus == _AuthStatus.Rejected)
                            grdBody.SetRowType(iRow + 1, FormatType.Bold);
                    }
                }
                // iRow moves on for every data row, including rows whose item block failed.
                iRow++;
            }

            // A set member with no set header in this batch clears bIncludeSet. A batch with no
            // set items, or with a header, leaves it unchanged.
            if (iSetFound == 0)
                bIncludeSet = false;

            // Calculate Bins for transfers. 
            int iRowCount = 0;
            // When GRN auto-select is on and not loading, each bin cell is entered and left so
            // bins are allocated automatically. These calls address the rows just filled.
            if (!m_bLoading && Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.BusinessRules, (int)BusinessRules.GRNAutoSelect)))
            {
                if (m_iBinsCol > 0 || m_iBins2Col > 0)
                {
                    iRowCount = arrBodyData.Length;
                    // Rewinds to the first filled row, so every row just displayed gets one enter
                    // and one leave on each bins column.
                    iRow = iOrigRow;

                    for (int i = 0; i < iRowCount; i++)
                    {
                        if (m_iBinsCol > 0)
                        {
                            grdBody_CellEnter(grdBody, new FGrid.CellEnterEventArgs(iRow, (int)m_iBinsCol, null, ""));
                            grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iBinsCol, null, ""));
                        }
                        if (m_iBins2Col > 0)
                        {
                            grdBody_CellEnter(grdBody, new FGrid.CellEnterEventArgs(iRow, (int)m_iBins2Col, null, ""));
                            grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iBins2Col, null, ""));
                        }

                        iRow++;
                    }
                }
            }

            //Need to be called because after every CellLeave for the YesNo columns with Value "Yes"
            //Reservation will get called, hence Display may get Scrambled since we are Inserting new Rows. 
            if (!m_bLoading && m_objVoucherSettings.Inventory.ReserveFlags == 2 && m_iReserveCol > 0)
            {
                iRow = iOrigRow;
                iRowCount = arrBodyData.Length;
                object objPrevCellValue = m_objPrevCellValue;
                for (int i = 0; i < iRowCount; i++)
                {
                    // Rows are skipped when there is a batch column and the row's batch cell has
                    // no text.
                    if (m_iBatchCol <= 0 || grdBody.GetText(iRow, (int)m_iBatchCol) != null)
                    {
                        // The reserve leave handler can insert rows. If the last edit row moves,
                        // for example from 20 to 22, the count, the loop index and iRow all
                        // advance by 2. The inserted rows are stepped over, and every original row
                        // is still visited.
                        int iLastIndex = grdBody.GetLastEditRowIndex(), iNewIndex = 0;
                        grdBody_CellEnter(grdBody, new FGrid.CellEnterEventArgs(iRow, (int)m_iReserveCol, null, ""));
                        grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(iRow, (int)m_iReserveCol, null, ""));
                        if (iLastIndex != (iNewIndex = grdBody.GetLastEditRowIndex()))
                        {
                            //index has been changed after EnterCell as a result new body row is index with RowType body... add data to rows
                            iRowCount += (iNewIndex - iLastIndex);
                            i += (iNewIndex - iLastIndex);
                            iRow += (iNewIndex - iLastIndex);
                        }
                    }
                    iRow++;
                }
                // Puts the previous-cell value back to what it was before the reservation pass
                // began.
                m_objPrevCellValue = objPrevCellValue;
            }

            // Redraws the grid once, after all the cell writes.
            grdBody.InvalidateVisual();
        }
        #endregion            
    }
}
