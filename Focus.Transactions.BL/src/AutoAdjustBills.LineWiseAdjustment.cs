/*
 * Auto-adjusts the bills of one invoice line of a transaction. It finds the main body row for the
 * requested line and turns that row and its linked Other rows into BillAdjustment candidates. It
 * collects bills already held on the transaction and decides the calling type and AdjustBy mode.
 * It groups the row's existing references into BillWiseAdjustVouches and calls AdjustBills. The
 * result, read back from the m_arrAdjustedBills field, replaces the row's billwise data, and its
 * exchange differences and discount are written into the row's BodyExtra. The method shares the
 * class fields iYearId, m_iVTType, m_iInvoiceDate, bSubLedger and m_bExchRateChanged with
 * AdjustBills.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using Focus.Pos.DataAccessLayer;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Used to Billwise Auto Adjust
    /// </summary>
    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Used to Auto Adjust Bills Line wise
        /// </summary>
        /// <param name="objTrans"></param>
        /// <param name="bComprehensive"></param>
        /// <param name="CallingType"></param>
        /// <param name="iRowIndex"></param>
        /// <param name="iNarrationFieldId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="m_db"></param>
        /// <returns></returns>
        public bool AutoAdjustBillsLineWise(Transaction objTrans, bool bComprehensive, CallingType CallingType, int iRowIndex, int iNarrationFieldId, int iCompanyId, Database m_db = null)
        {

            // Cleared at the start so that the array read after AdjustBills comes from this call.
            m_arrAdjustedBills = null;
            iChangeIndexCount = 0; //Line Wise Auto Adjust Does not support 

            // Callers that already hold a Database pass it in; otherwise one is opened for the
            // company, and the same instance is used for every query below.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            // FIFO is the default mode. It stays FIFO unless the calling-type decision further
            // down picks RefNo or BillNo.
            AdjustBy objAdjustBy = AdjustBy.FIFO;

            // Turns iRowIndex, the ordinal of a main row, into an index in BodyData. For rows
            // Main, Other, Main and iRowIndex 1, the counter reaches 0 at k=0 and 1 at k=2, so
            // iInvoiceRow becomes 2.
            int iInvoiceRow = -1;
            int k = 0;
            for (k = 0; k < objTrans.BodyData.Length; k++)
            {
                if (objTrans.BodyData[k].RowType == _RowType.Main)
                {
                    iInvoiceRow++;
                }
                if (iInvoiceRow == iRowIndex)
                {
                    iInvoiceRow = k;
                    break;
                }
            }

            // iYearId is a field. It also names the year-specific table in the narration query and
            // is passed to the preference read.
            iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
            // Reading from the comparisons below, entries 2 and 3 are the AR and AP tag ids.
            // Entries 0 and 1 mark which tag is carried in FATag and which in InvTag.
            int[] ITemData = GetARAPTagTypes(m_db, iCompanyId);
            bool bIsSales = false;
            bool bIsPurchases = false;
            List<BillAdjustment> objAdjBills = new List<BillAdjustment>();
            int iARTagId = ITemData[2];
            int iAPTagId = ITemData[3];
            bool bauth = false;
            bool bami = false;

            // The AR flag is decided from the first body row only. The AR tag is read from InvTag
            // or FATag when it is one of those two, and otherwise from the row's Tags list. The
            // flag then decides below whether iARTag is filled for every candidate row.
            if (iARTagId == ITemData[1]
                && objTrans.BodyData[0].InvTag > 0)
            {
                bauth = true;
            }
            else if (iARTagId == ITemData[0]
                && objTrans.BodyData[0].FATag > 0)
            {
                bauth = true;
            }
            else if (objTrans.BodyData[0].Tags != null)
            {
                bauth = (objTrans.BodyData[0].Tags.Where(p => p.ID == iARTagId).ToArray<IdNamePair>()).Length != 0;
            }

            // Same test as above for the AP tag. It sets whether iAPTag is filled on each
            // candidate.
            if (iAPTagId == ITemData[1]
            && objTrans.BodyData[0].InvTag > 0)
            {
                bami = true;
            }
            else if (iAPTagId == ITemData[0]
                && objTrans.BodyData[0].FATag > 0)
            {
                bami = true;
            }
            else if (objTrans.BodyData[0].Tags != null)
            {
                bami = (objTrans.BodyData[0].Tags.Where(p => p.ID == iAPTagId).ToArray<IdNamePair>()).Length != 0;
            }

            // Holds the type of the last qualifying side seen in the row loop, so the last
            // examined row decides what is passed to AdjustBills.
            AccountTypes accType = AccountTypes.Assets;
            bool bIsSalesLineItem = false;
            bool bIsPurchasesLineItem = false;
            VoucherPopups objVoucherPopups = new VoucherPopups();
            objVoucherPopups.GetPreferenceValue(FormControls.FormName.AutoAdjustBills, VoucherPopups.Preference.AutoAdjustToZero, ref m_db, iYearId, iCompanyId);
            bool bHeaderNarration = false;
            // A narration field id of 0 or less skips the query, and the narration is treated as
            // body-level.
            if (iNarrationFieldId > 0)
            {
                // Reads whether the narration field is a header field. GetNarration uses this flag
                // to choose where to take the narration text from.
                bHeaderNarration = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, string.Format("select bHeader from cCore_VoucherFields_{0} with (ReadUnCommitted)  where iFieldId = {1}", iYearId, iNarrationFieldId)));
            }

            for (int i = 0; i < objTrans.BodyData.Length; i++)
            {
                // Only the invoice main row and the Other rows linked to it are examined. Those
                // rows are linked through MainBodyId, which is compared with the main-row ordinal
                // iRowIndex, not the BodyData index.
                if ((i == iInvoiceRow && objTrans.BodyData[i].RowType == _RowType.Main) || (objTrans.BodyData[i].RowType == _RowType.Other && objTrans.BodyData[i].MainBodyId == iRowIndex))
                {
                    // The account types of both sides of the row are read, because which side is
                    // Assets, Liabilities or Capital decides the direction of the line.
                    Focus.Common.DataStructs.AccountTypes BookAccType = (Focus.Common.DataStructs.AccountTypes)(byte)GetAccountType(objTrans.BodyData[i].Book, m_db);
                    Focus.Common.DataStructs.AccountTypes CodeAccType = (Focus.Common.DataStructs.AccountTypes)(byte)GetAccountType(objTrans.BodyData[i].Code, m_db);
                    // A row counts as a sales line when its Book account has one of the three
                    // types. It counts as a purchases line when its Code account has one of them.
                    bIsSalesLineItem = BookAccType == Focus.Common.DataStructs.AccountTypes.Assets || BookAccType == Focus.Common.DataStructs.AccountTypes.Liabilities || BookAccType == Focus.Common.DataStructs.AccountTypes.Capital;
                    bIsPurchasesLineItem = CodeAccType == Focus.Common.DataStructs.AccountTypes.Assets || CodeAccType == Focus.Common.DataStructs.AccountTypes.Liabilities || CodeAccType == Focus.Common.DataStructs.AccountTypes.Capital;
                    // Only the invoice row sets the document-level flags. bIsSales later selects
                    // which side of the invoice row identifies the party when earlier bills are
                    // gathered.
                    if (i == iInvoiceRow)
                    {
                        bIsPurchases = bIsPurchasesLineItem;
                        bIsSales = bIsSalesLineItem;
                    }

                    if (bIsSalesLineItem)
                    {
                        accType = BookAccType;
                    }
                    else if (bIsPurchasesLineItem)
                    {
                        accType = CodeAccType;
                    }

                    // Exactly one side must qualify. When both or neither do, the row is logged
                    // with its account ids, its billwise data is dropped and it adds no candidate.
                    if ((bIsSalesLineItem && bIsPurchasesLineItem) || (!bIsSalesLineItem && !bIsPurchasesLineItem))
                    {
                        // The log file name contains the current date and time, so entries from
                        // different moments go to different files.
                        Focus.Common.DataStructs.FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("AutoAdjustBillsLineWise:DocumentNo:{0}: Book Account Type={1},BookId={2},  Code Account Type={3} ,CodeId={4}", objTrans.Header.DocNo, BookAccType.ToString(), objTrans.BodyData[i].Book, CodeAccType.ToString(), objTrans.BodyData[i].Code));
                        objTrans.BodyData[i].BillwiseData = null;
                        continue;
                    }
                    else if ((bIsSalesLineItem || bIsPurchasesLineItem))
                    {
                        BillAdjustment objBillAdj = new BillAdjustment();
                        // A due date of 0 falls back to the voucher header date.
                        objBillAdj.dDueDate = (objTrans.BodyData[i].DueDate != 0) ? objTrans.BodyData[i].DueDate : objTrans.Header.Date;
                        // iCode is the qualifying side and iAccount the opposite side. For a
                        // purchases line Code is the party and Book the account; for a sales line
                        // it is the other way round.
                        objBillAdj.iAccount = bIsPurchasesLineItem ? objTrans.BodyData[i].Book : objTrans.BodyData[i].Code;
                        if (bSubLedger)
                        {
                            // With sub-ledgers on, the party comes from the row tag with ID 50
                            // instead. When no such tag exists, indexing the empty result throws.
                            objBillAdj.iCode = Convert.ToInt32(objTrans.BodyData[i].Tags.Where(p => p.ID == 50).ToArray<IdNamePair>()[0].Tag);
                        }
                        else
                        {
                            objBillAdj.iCode = bIsPurchasesLineItem ? objTrans.BodyData[i].Code : objTrans.BodyData[i].Book;
                        }
                        objBillAdj.iCurrencyId = objTrans.BodyData[i].CurrencyId;
                        // Amount slot 0 is used for purchases lines and slot 1 for sales lines, in
                        // both the original and the base currency arrays.
                        objBillAdj.mBAIDInvoiceCurrency = objBillAdj.mBATDBillCurrency = objTrans.BodyData[i].OriginalAmounts[bIsPurchasesLineItem ? 0 : 1];
                        objBillAdj.mBATDBaseCurrency = objTrans.BodyData[i].Amounts[bIsPurchasesLineItem ? 0 : 1];
                        objBillAdj.mBAIDConversionRate = objBillAdj.mBATDConversionRate = objTrans.BodyData[i].ExchangeRate;
                        objBillAdj.mBAIDLocalConversionRate = objBillAdj.mBATDLocalConversionRate = objTrans.BodyData[i].LocalExchangeRate;
                        // The tag source follows the same test used for the flags. FATag, InvTag
                        // or a Tags entry is read, and a missing Tags entry throws on the [0]
                        // index.
                        if (bauth)
                        {
                            if (iARTagId == ITemData[0])
                            {
                                objBillAdj.iARTag = objTrans.BodyData[i].FATag;
                            }
                            else if (iARTagId == ITemData[1])
                            {
                                objBillAdj.iARTag = objTrans.BodyData[i].InvTag;
                            }
                            else
                            {
                                objBillAdj.iARTag = Convert.ToInt32(objTrans.BodyData[i].Tags.Where(p => p.ID == iARTagId).ToArray<IdNamePair>()[0].Tag);
                            }
                        }
                        if (bami)
                        {
                            if (iAPTagId == ITemData[0])
                            {
                                objBillAdj.iAPTag = objTrans.BodyData[i].FATag;
                            }
                            else if (iAPTagId == ITemData[1])
                            {
                                objBillAdj.iAPTag = objTrans.BodyData[i].InvTag;
                            }
                            else
                            {
                                objBillAdj.iAPTag = Convert.ToInt32(objTrans.BodyData[i].Tags.Where(p => p.ID == iAPTagId).ToArray<IdNamePair>()[0].Tag);
                            }
                        }
                        // BodyId ties the candidate back to the row it came from.
                        objBillAdj.iBodyId = objTrans.BodyData[i].BodyId;
                        objAdjBills.Add(objBillAdj);
                    }
                    else
                    {
                        Focus.Common.DataStructs.FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("AutoAdjustBillsLineWise:Step2: DocumentNo:{0}: Book Account Type={1},BookId={2},  Code Account Type={3} ,CodeId={4}", objTrans.Header.DocNo, BookAccType.ToString(), objTrans.BodyData[i].Book, CodeAccType.ToString(), objTrans.BodyData[i].Code));
                        objTrans.BodyData[iInvoiceRow].BillwiseData = null;
                        continue;

                    }

                }

            }

            //Clear the currentRow is false;
            for (int i = 0; i < objTrans.BodyData.Length; i++)
            {
                if (objTrans.BodyData[i].BillwiseData != null)
                {
                    for (int j = 0; j < objTrans.BodyData[i].BillwiseData.Length; j++)
                    {
                        objTrans.BodyData[i].BillwiseData[j].CurrentRow = false;
                    }
                }
            }


            // The rest of the method runs only when at least one row qualified; otherwise the
            // method returns true with the rows as changed above.
            if (objAdjBills.Count > 0)
            {
                //Clear the currentRow and find last bill adjustment
                List<BillAdjustment> objPrevBillList = new List<BillAdjustment>();
                // The invoice row's existing bills are marked current and start the list of
                // previous bills given to AdjustBills.
                if (objTrans.BodyData[iInvoiceRow].BillwiseData != null && objTrans.BodyData[iInvoiceRow].BillwiseData.Length > 0)
                {
                    for (int i = 0; i < objTrans.BodyData[iInvoiceRow].BillwiseData.Length; i++)
                    {
                        objTrans.BodyData[iInvoiceRow].BillwiseData[i].CurrentRow = true;
                    }
                    objPrevBillList = objTrans.BodyData[iInvoiceRow].BillwiseData.ToList();

                }

                for (int i = 0; i < objTrans.BodyData.Length; i++)
                {
                    // The bill lists of other rows are added when their first entry's party
                    // matches the invoice row's party, which is Book for a sales invoice and Code
                    // otherwise. Only entry 0 is compared.
                    if (i != iInvoiceRow && objTrans.BodyData[i].BillwiseData != null && objTrans.BodyData[i].BillwiseData.Length > 0)
                    {
                        if (objTrans.BodyData[i].BillwiseData[0].iCode == (bIsSales ? objTrans.BodyData[iInvoiceRow].Book : objTrans.BodyData[iInvoiceRow].Code))
                        {
                            objPrevBillList.AddRange(objTrans.BodyData[i].BillwiseData);
                        }
                    }
                }

                // Ref.No "" removed. 
                for (int i = 0; i < objPrevBillList.Count; i++)
                {
                    // Entries whose reference is "Ref Not found", or whose bill number is "FIFO"
                    // in any case, are dropped. The i-- makes the loop recheck the index that now
                    // holds the next entry.
                    if ((objPrevBillList[i].sReference != "") || objPrevBillList[i].sBillNo.ToUpper() == "FIFO")
                    {
                        if ((objPrevBillList[i].sReference == "Ref Not found") || (objPrevBillList[i].sBillNo.ToUpper() == "FIFO"))
                        {
                            objPrevBillList.RemoveAt(i);
                            i--;
                        }
                    }
                }

                ReferenceType iRefType = GetReferenceType(objTrans.Header.VoucherType, iCompanyId);

                // Keeps only the high byte of the voucher type, e.g. 0x0F23 becomes 0x0F00. The
                // comparisons below and AdjustBills use it in this masked form.
                m_iVTType = (VTTYPE)((objTrans.Header.VoucherType & 0xFF00));
                decimal decSum = 0;
                for (int i = 0; i < objAdjBills.Count; i++)
                {
                    decSum += objAdjBills[i].mBATDBaseCurrency;
                }
                // The invoice timestamp combines the header date with the voucher's creation time.
                Date dtCurDate = new Date(objTrans.Header.Date, CalendarType.Default);
                Time tmTime = new Time(objTrans.Header.CreatedTime);
                m_iInvoiceDate = new Focus.Common.DataStructs.FDateTime(dtCurDate.Year, dtCurDate.Month, dtCurDate.Day, tmTime.Hours, tmTime.Minutes, tmTime.Seconds, CalendarType.Default).Value;


                // From here the calling type and AdjustBy mode are chosen. Each count below is the
                // number of distinct iRefType values among AgstRef entries, so it is 0 or 1 and
                // only tells whether any AgstRef entry exists.
                if (CallingType == CallingType.Default)
                {
                    // For the listed voucher-type groups, existing bill data decides the mode.
                    // AgstRef entries give Manual with RefNo; otherwise Automatic with FIFO.
                    if (FConvert.IsItSales(objTrans.Header.VoucherType) || (objTrans.Header.VoucherType & 0xFF00) == 0x0F00 ||
                        (objTrans.Header.VoucherType & 0xFF00) == 0x1000 || (objTrans.Header.VoucherType & 0xFF00) == 0x0100 ||
                         ((int)m_iVTType) == 0x1100 || ((int)m_iVTType) == 0x2200 || ((int)m_iVTType) == 0x0E00)
                    {
                        if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                        {
                            int count = objTrans.BodyData[iInvoiceRow].BillwiseData.Where(p => p.iRefType == (byte)ReferenceType.AgstRef).ToArray<BillAdjustment>().Select(ii => ii.iRefType).Distinct().Count();

                            if (count > 0)
                            {
                                CallingType = CallingType.Manual;
                                objAdjustBy = AdjustBy.RefNo;
                            }
                            else
                            {
                                CallingType = CallingType.AutoMatic;
                                objAdjustBy = AdjustBy.FIFO;
                            }
                        }
                        else if (objTrans.Header.Source == VoucherSource.Manual)
                        {
                            if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                            {
                                int count = objTrans.BodyData[iInvoiceRow].BillwiseData.Where(p => p.iRefType == (byte)ReferenceType.AgstRef)
                                                                                       .ToArray<BillAdjustment>().Select(ii => ii.iRefType).Distinct().Count();

                                if (count > 0)
                                {
                                    CallingType = CallingType.Manual;
                                    objAdjustBy = AdjustBy.RefNo;
                                }
                                else
                                {
                                    CallingType = CallingType.AutoMatic;
                                    objAdjustBy = AdjustBy.FIFO;
                                }
                            }
                            else
                            {
                                CallingType = CallingType.AutoMatic;
                                objAdjustBy = AdjustBy.FIFO;
                            }
                        }
                        else
                        {
                            CallingType = CallingType.Manual;
                        }
                    }
                    else if (objTrans.Header.Source == VoucherSource.Manual)
                    {
                        if (objTrans.BodyData[iInvoiceRow].BillwiseData != null && objTrans.BodyData[iInvoiceRow].BillwiseData.Length > 0)
                        {
                            int count = objTrans.BodyData[iInvoiceRow].BillwiseData.Where(p => p.iRefType == (byte)ReferenceType.AgstRef)
                                                                                   .ToArray<BillAdjustment>().Select(ii => ii.iRefType).Distinct().Count();
                            if (count > 0)
                            {
                                CallingType = CallingType.Manual;
                                int refno = objTrans.BodyData[iInvoiceRow].BillwiseData.Where(p => p.iRef > 0).ToArray<BillAdjustment>().Select(ii => ii.iRef).Distinct().Count();
                                if (refno > 0)
                                {
                                    objAdjustBy = AdjustBy.RefNo;
                                }
                                else
                                {
                                    objAdjustBy = AdjustBy.BillNo;
                                }
                            }
                            else
                            {
                                CallingType = CallingType.AutoMatic;
                                objAdjustBy = AdjustBy.FIFO;
                            }
                        }
                        else
                        {
                            CallingType = CallingType.AutoMatic;
                            objAdjustBy = AdjustBy.FIFO;
                        }
                    }
                    else if (objTrans.BodyData[iInvoiceRow].BillwiseData != null && objTrans.BodyData[iInvoiceRow].BillwiseData.Length > 0)
                    {
                        int count = objTrans.BodyData[iInvoiceRow].BillwiseData.Where(p => p.iRefType == (byte)ReferenceType.AgstRef)
                                                                                   .ToArray<BillAdjustment>().Select(ii => ii.iRefType).Distinct().Count();
                        if (count > 0)
                        {
                            CallingType = CallingType.Manual;
                            objAdjustBy = AdjustBy.RefNo;
                        }
                        else
                        {
                            CallingType = CallingType.AutoMatic;
                            objAdjustBy = AdjustBy.FIFO;
                        }
                    }
                    else
                    {
                        CallingType = CallingType.Manual;
                        objAdjustBy = AdjustBy.FIFO;
                    }
                }
                else if (CallingType == CallingType.AutoMatic)
                {
                    if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                    {
                        int count = objTrans.BodyData[iInvoiceRow].BillwiseData.Where(p => p.iRefType == (byte)ReferenceType.AgstRef)
                                                                                   .ToArray<BillAdjustment>().Select(ii => ii.iRefType).Distinct().Count();

                        if (count > 0)
                        {
                            CallingType = CallingType.Manual;
                            objAdjustBy = AdjustBy.RefNo;

                        }
                        else
                        {
                            CallingType = CallingType.AutoMatic;
                            objAdjustBy = AdjustBy.FIFO;
                        }
                    }
                    else
                    {
                        CallingType = CallingType.AutoMatic;
                        objAdjustBy = AdjustBy.FIFO;
                    }
                }

                string sNarration = "";
                string sBillNames = "";
                // The narration is passed to AdjustBills along with the bill names built below.
                sNarration = GetNarration(objTrans, iNarrationFieldId, 0, bHeaderNarration);

                List<BillAdjustment> bAdjs = new List<BillAdjustment>();
                List<BillWiseAdjustVouches> vch = new List<BillWiseAdjustVouches>();
                if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                {
                    // LINQ OrderBy is stable, so the second sort leaves the list ordered by
                    // iRefType and, within each type, by iRef.
                    bAdjs = objTrans.BodyData[iInvoiceRow].BillwiseData.OrderBy(p => p.iRef).OrderBy(p => p.iRefType).ToList();
                    // The bitwise | evaluates both sides. Grouped reference rows are built only
                    // for manual or copied vouchers, or for comprehensive runs.
                    if ((objTrans.Header.Source == VoucherSource.Manual || objTrans.Header.Source == VoucherSource.Copy) | bComprehensive)
                    {
                        if (bAdjs != null && bAdjs.Count > 0)
                        {
                            #region
                            /*
                            if CALLINGTYPE can be set to Manual only when
      1. Some REfNo or Bill No found if found new logic to be added
                        --REfNo found as well as some receipt given against on acc

      Logic-- Before doing below , u need to add the entry to group object given against on acc.

      If u get Refno then to store dataset amount=amount given aganst that Refno for each row
        if refno not found then if bill no found then dataset amount= total amount given against that bill no
      if bill no found  but refno not found then dataset amount = some row amount given against on acc

                            */
                            #endregion


                            //fetch distinct Ref no count
                            int iFoundRef = 0;
                            // The first entry with a reference type above OnAccount picks the
                            // grouping key. A positive iRef selects key 0, a bill number key 1, a
                            // reference text key 2, and finding one forces the Manual calling
                            // type. If no entry qualifies, the key stays 0.
                            for (int j = 0; j < bAdjs.Count; j++)
                            {

                                if (bAdjs[j].iRefType > (byte)ReferenceType.OnAccount)
                                {
                                    if (bAdjs[j].iRef > 0)//ref no found
                                    {
                                        iFoundRef = 0;//CLOSE Loop                                       
                                        CallingType = CallingType.Manual;
                                        break;
                                    }
                                    else if (bAdjs[j].sBillNo != "")
                                    {
                                        iFoundRef = 1;
                                        CallingType = CallingType.Manual;
                                        break;
                                    }
                                    else if (bAdjs[j].sReference != "")
                                    {
                                        iFoundRef = 2;
                                        CallingType = CallingType.Manual;
                                        break;
                                    }
                                }
                            }
                            // Expanding The Records into Seperate one Row For Each one
                            //first add  ref no agst /bill no only
                            long blnCurrentRef = -1;
                            // "~" starts the bill-number and reference trackers, so the first
                            // entry always opens a new group.
                            string blnCurentBillRef = "~";
                            string blnCurentNameRef = "~";

                            // Only consecutive entries with the same key merge, adding their
                            // amount to the last BillWiseAdjustVouches. Because the order is by
                            // iRefType and iRef, equal bill numbers separated by other entries
                            // become separate rows.
                            for (int j = 0; j < bAdjs.Count; j++)
                            {
                                if (iFoundRef == 0)
                                {
                                    if ((blnCurrentRef != bAdjs[j].iRef))
                                    {
                                        blnCurrentRef = bAdjs[j].iRef;
                                        BillWiseAdjustVouches _billWiseAdjustVouch = new BillWiseAdjustVouches();

                                        // The amount is OriginalAmountTC when the bill is kept in
                                        // invoice currency and OriginalAmount otherwise. A zero
                                        // value falls back to mBATDBillCurrency, so OriginalAmount
                                        // 0 with a bill amount of 150 gives 150.
                                        if (!bAdjs[j].MaintainInInviceCurrency)
                                        {
                                            if (bAdjs[j].OriginalAmount == decimal.Zero)
                                            {
                                                _billWiseAdjustVouch.Amount = bAdjs[j].mBATDBillCurrency;
                                            }
                                            else
                                            {
                                                _billWiseAdjustVouch.Amount = bAdjs[j].OriginalAmount;
                                            }
                                        }
                                        else
                                        {
                                            if (bAdjs[j].OriginalAmountTC == decimal.Zero)
                                            {
                                                _billWiseAdjustVouch.Amount = bAdjs[j].mBATDBillCurrency;
                                            }
                                            else
                                            {
                                                _billWiseAdjustVouch.Amount = bAdjs[j].OriginalAmountTC;
                                            }
                                        }
                                        // For a real reference the group amount is replaced by the
                                        // total bill-currency amount of all previous bills with
                                        // that iRef, but only when that total is positive. Two
                                        // earlier entries of 100 and 50 on iRef 7 give 150.
                                        if (bAdjs[j].iRef > 0)
                                        {
                                            decimal decsum;
                                            decsum = decimal.Zero;
                                            _billWiseAdjustVouch.Ref = bAdjs[j].iRef;
                                            for (int m = 0; m < objPrevBillList.Count; m++)
                                            {
                                                if (_billWiseAdjustVouch.Ref == objPrevBillList[m].iRef)
                                                {
                                                    decsum = decsum + objPrevBillList[m].mBATDBillCurrency;
                                                }

                                            }
                                            if (decsum > decimal.Zero)
                                            {
                                                _billWiseAdjustVouch.Amount = decsum;
                                            }
                                        }
                                        else if (bAdjs[j].sBillNo != "")
                                        {
                                            _billWiseAdjustVouch.VoucherNo = bAdjs[j].sBillNo;
                                        }

                                        else if (bAdjs[j].sReference != "")
                                        {
                                            // Only the first two ':'-separated parts of sReference
                                            // are kept, so "A:B:C" becomes "A:B". A reference with
                                            // no ':' is kept whole.
                                            _billWiseAdjustVouch.VoucherNo = bAdjs[j].sReference.Contains(':') ? bAdjs[j].sReference.Split(':')[0] + ":" + bAdjs[j].sReference.Split(':')[1] : bAdjs[j].sReference;
                                        }
                                        _billWiseAdjustVouch.RefType = bAdjs[j].iRefType;
                                        _billWiseAdjustVouch.CurrencyId = bAdjs[j].iCurrencyId;
                                        vch.Add(_billWiseAdjustVouch);
                                    }
                                    else
                                    {//if found merge it to refrenc eitself
                                        // This merge picks OriginalAmount or OriginalAmountTC by
                                        // MaintainInInviceCurrency, the same way as the first row
                                        // of the group.
                                        vch[vch.Count - 1].Amount = vch[vch.Count - 1].Amount + (bAdjs[j].MaintainInInviceCurrency ? (bAdjs[j].OriginalAmountTC == decimal.Zero ? bAdjs[j].mBATDBillCurrency : bAdjs[j].OriginalAmountTC) : (bAdjs[j].OriginalAmount == decimal.Zero ? bAdjs[j].mBATDBillCurrency : bAdjs[j].OriginalAmount));
                                    }
                                }
                                else if (iFoundRef == 1)//refno not found but bill no found
                                {
                                    // Grouping by bill number always uses OriginalAmountTC,
                                    // falling back to mBATDBillCurrency when it is zero.
                                    if (blnCurentBillRef != bAdjs[j].sBillNo)
                                    {
                                        blnCurentBillRef = bAdjs[j].sBillNo;
                                        BillWiseAdjustVouches _billWiseAdjustVouch = new BillWiseAdjustVouches();
                                        _billWiseAdjustVouch.Amount = bAdjs[j].OriginalAmountTC == decimal.Zero ? bAdjs[j].mBATDBillCurrency : bAdjs[j].OriginalAmountTC;
                                        if (bAdjs[j].sBillNo != "")
                                        {
                                            _billWiseAdjustVouch.VoucherNo = bAdjs[j].sBillNo;
                                        }
                                        _billWiseAdjustVouch.RefType = bAdjs[j].iRefType;
                                        _billWiseAdjustVouch.CurrencyId = bAdjs[j].iCurrencyId;
                                        vch.Add(_billWiseAdjustVouch);
                                    }
                                    else
                                    {//if found merge it to refrenc eitself
                                        vch[vch.Count - 1].Amount = vch[vch.Count - 1].Amount + (bAdjs[j].OriginalAmountTC == decimal.Zero ? bAdjs[j].mBATDBillCurrency : bAdjs[j].OriginalAmountTC);
                                    }

                                }
                                else if (iFoundRef == 2)
                                {
                                    // Grouping by reference text keys on the whole sReference,
                                    // while the row stores only its first two ':'-separated parts.
                                    if (blnCurentNameRef != bAdjs[j].sReference)
                                    {
                                        blnCurentNameRef = bAdjs[j].sReference;
                                        BillWiseAdjustVouches _billWiseAdjustVouch = new BillWiseAdjustVouches();
                                        _billWiseAdjustVouch.Amount = bAdjs[j].OriginalAmountTC == decimal.Zero ? bAdjs[j].mBATDBillCurrency : bAdjs[j].OriginalAmountTC;
                                        if (bAdjs[j].sReference != "")
                                        {
                                            _billWiseAdjustVouch.VoucherNo = bAdjs[j].sReference.Contains(':') ? bAdjs[j].sReference.Split(':')[0] + ":" + bAdjs[j].sReference.Split(':')[1] : bAdjs[j].sReference;
                                        }
                                        _billWiseAdjustVouch.RefType = bAdjs[j].iRefType;
                                        _billWiseAdjustVouch.CurrencyId = bAdjs[j].iCurrencyId;
                                        vch.Add(_billWiseAdjustVouch);
                                    }
                                    else
                                    {//if found merge it to refrenc eitself
                                        vch[vch.Count - 1].Amount = vch[vch.Count - 1].Amount + (bAdjs[j].OriginalAmountTC == decimal.Zero ? bAdjs[j].mBATDBillCurrency : bAdjs[j].OriginalAmountTC);
                                    }
                                }

                            }
                        }
                    }
                }


                // The invoice row's bills are reloaded. This list holds the same objects as
                // BillwiseData, so setting CurrentRow here also marks them on the row.
                if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                {
                    bAdjs = objTrans.BodyData[iInvoiceRow].BillwiseData.ToList();
                    for (int i = 0; i < bAdjs.Count; i++)
                    {
                        bAdjs[i].CurrentRow = true;

                        // In BillNo or FIFO mode, the bill names are the comma-joined bill
                        // numbers, with "FIFO" excluded.
                        if (objAdjustBy == AdjustBy.BillNo || objAdjustBy == AdjustBy.FIFO)
                        {
                            if (bAdjs[i].sBillNo != "" && bAdjs[i].sBillNo.ToUpper() != "FIFO")
                            {
                                if (sBillNames != "")
                                {
                                    sBillNames += ",";
                                }
                                sBillNames += bAdjs[i].sBillNo;
                            }
                        }
                        else
                        {
                            // In RefNo mode, AgstRef entries contribute their iRef. When nothing
                            // has been collected yet, a bill number is taken instead and the mode
                            // switches to BillNo, so later entries follow the bill-number branch.
                            // Bills "B1" and "B2" without refs give "B1,B2".
                            if (bAdjs[i].iRef != 0 && bAdjs[i].iRefType == (byte)ReferenceType.AgstRef)
                            {
                                if (sBillNames != "")
                                {
                                    sBillNames += ",";
                                }
                                sBillNames += bAdjs[i].iRef.ToString();
                            }
                            else if (sBillNames == "" && bAdjs[i].sBillNo != "" && bAdjs[i].sBillNo.ToUpper() != "FIFO")
                            {
                                if (sBillNames != "")
                                {
                                    sBillNames += ",";
                                }
                                sBillNames += bAdjs[i].sBillNo;
                                objAdjustBy = AdjustBy.BillNo;
                            }
                        }

                        // The same "Ref Not found" and "FIFO" filter as for the previous bills is
                        // applied, with i-- so that no entry is skipped.
                        if ((bAdjs[i].sReference != "") || bAdjs[i].sBillNo.ToUpper() == "FIFO")
                        {
                            if ((bAdjs[i].sReference == "Ref Not found") || (bAdjs[i].sBillNo.ToUpper() == "FIFO"))
                            {
                                bAdjs.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }
                // In manual mode the filtered list replaces the row's bills. When no names were
                // collected, a fallback list is built.
                if (CallingType == CallingType.Manual)
                {
                    if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                    {
                        objTrans.BodyData[iInvoiceRow].BillwiseData = bAdjs.ToArray();
                        if (string.IsNullOrEmpty(sBillNames))
                        {
                            if (bAdjs != null)
                            {
                                for (int z = 0; z < bAdjs.Count; z++)
                                {
                                    // Outside RefNo mode each reference contributes its first two
                                    // ':'-parts followed by a comma, so "A:B:C" and "D" give
                                    // "A:B,D,".
                                    if (objAdjustBy != AdjustBy.RefNo)
                                    {
                                        if (bAdjs[z].sReference != "")
                                        {
                                            sBillNames = sBillNames + (bAdjs[z].sReference.Contains(':') ? bAdjs[z].sReference.Split(':')[0] + ":" + bAdjs[z].sReference.Split(':')[1] : bAdjs[z].sReference) + ",";
                                        }
                                    }
                                    else
                                    {
                                        if (bAdjs[z].iRef > 0 && bAdjs[z].iRefType == (byte)ReferenceType.AgstRef)
                                        {
                                            if (sBillNames != "")
                                            {
                                                sBillNames += ",";
                                            }
                                            sBillNames += bAdjs[z].iRef.ToString();
                                            objAdjustBy = AdjustBy.RefNo;
                                        }
                                    }

                                }
                            }
                        }

                    }
                }
                else
                {
                    // In automatic mode the list is reloaded from the row, so the earlier filter
                    // does not apply. AgstRef entries other than "FIFO" are removed and their
                    // positive iRefs are joined into the names, and any such entry switches the
                    // mode to RefNo.
                    if (objTrans.BodyData[iInvoiceRow].BillwiseData != null)
                    {
                        bAdjs = objTrans.BodyData[iInvoiceRow].BillwiseData.ToList();
                        for (int i = 0; i < bAdjs.Count; i++)
                        {
                            if (bAdjs[i].iRefType == (byte)ReferenceType.AgstRef && bAdjs[i].sBillNo.ToUpper() != "FIFO")
                            {
                                if (bAdjs[i].iRef > 0)
                                {
                                    if (sBillNames != "")
                                    {
                                        sBillNames += ",";
                                    }
                                    sBillNames += bAdjs[i].iRef.ToString();
                                }
                                objAdjustBy = AdjustBy.RefNo;
                                bAdjs.RemoveAt(i);
                                i--;
                            }
                        }
                        objTrans.BodyData[iInvoiceRow].BillwiseData = bAdjs.ToArray();
                    }
                }

                // A non-comprehensive run stops here when CheckAmount accepts the candidates
                // against the remaining bills, leaving the row's bills as written above.
                if (bComprehensive == false && (CheckAmount(objAdjBills, bAdjs)))
                {
                    return true;
                }
                // The first candidate supplies the party and, through the sign of its
                // invoice-currency amount, the direction. AdjustBills leaves its result in
                // m_arrAdjustedBills.
                AdjustBills(m_iInvoiceDate, objAdjBills.ToArray(), objPrevBillList.ToArray(), iRefType,
                    FConvert.IsItSales(objTrans.Header.VoucherType), objAdjBills[0].iCode, (objAdjBills[0].mBAIDInvoiceCurrency > decimal.Zero),
                    objTrans.Header.HeaderId, objTrans.Header.Date, objTrans.BodyData[iInvoiceRow].FATag, objTrans.Header.VoucherType,
                    accType, CallingType, sNarration, sBillNames, objAdjustBy,
                    m_bExchRateChanged, iCompanyId, vch);

                // The adjusted bills replace whatever this row held before.
                objTrans.BodyData[iInvoiceRow].BillwiseData = m_arrAdjustedBills;
                decimal Diff = 0, LocalDiff = 0, Discount = 0;
                int PayAc = 0;
                // Exchange differences are summed over all adjusted bills. Only OTHEREXP entries
                // add to the discount, and PayAc keeps the pay account of the last such entry.
                for (int i = 0; i < m_arrAdjustedBills.Length; i++)
                {
                    Diff += m_arrAdjustedBills[i].mExchangeDifference;
                    LocalDiff += m_arrAdjustedBills[i].mLocalExchangeDiff;
                    if (m_arrAdjustedBills[i].iFlag == AdjustmentFlag.OTHEREXP)
                    {
                        Discount += m_arrAdjustedBills[i].mAAIDInvoiceCurrency;
                        PayAc = m_arrAdjustedBills[i].iPayAccountId;
                    }


                }

                // Each total goes into the BodyExtra entry with the matching name; a missing name
                // leaves that total unwritten.
                if (objTrans.BodyData[iInvoiceRow].BodyExtra != null)
                {
                    for (int i = 0; i < objTrans.BodyData[iInvoiceRow].BodyExtra.Length; i++)
                    {
                        if (objTrans.BodyData[iInvoiceRow].BodyExtra[i].Name == "fExchRateDiff")
                        {
                            objTrans.BodyData[iInvoiceRow].BodyExtra[i].Tag = Diff;
                            break;
                        }
                    }

                    for (int i = 0; i < objTrans.BodyData[iInvoiceRow].BodyExtra.Length; i++)
                    {
                        if (objTrans.BodyData[iInvoiceRow].BodyExtra[i].Name == "fLocalExchRateDiff")
                        {
                            objTrans.BodyData[iInvoiceRow].BodyExtra[i].Tag = LocalDiff;
                            break;
                        }
                    }

                    for (int i = 0; i < objTrans.BodyData[iInvoiceRow].BodyExtra.Length; i++)
                    {
                        if (objTrans.BodyData[iInvoiceRow].BodyExtra[i].Name == "fDiscount")
                        {
                            objTrans.BodyData[iInvoiceRow].BodyExtra[i].Tag = Discount;
                            // After the discount is stored, the entry's name is replaced by the
                            // pay account id. A later call therefore no longer finds this entry
                            // under "fDiscount".
                            objTrans.BodyData[iInvoiceRow].BodyExtra[i].Name = PayAc.ToString();
                            break;
                        }
                    }
                }
            }
            // Both return statements return true, so the result never reports a failure; errors
            // surface only as exceptions.
            return true;
        }

    }
}
