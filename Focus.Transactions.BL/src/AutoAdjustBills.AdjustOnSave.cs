/*
 * Matches the bill-relevant body rows of a transaction being saved against its billwise adjustment
 * rows, passes them to AdjustBills, and then writes the resulting exchange differences and cash
 * payment back onto the transaction. AutoAdjustBillsOnSave first reads the AR and AP tag settings
 * and builds one BillAdjustment for each qualifying body row. It then decides the reference type
 * and the adjustment mode (Online or Remote, and On, Agst or Ref), and groups the caller's
 * billwise rows into BillWiseAdjustVouches. It shares state with the rest of the partial class
 * through fields such as iYearId, m_iVTType, m_iInvoiceDate and m_arrAdjustedBills, and
 * AdjustBills must run before m_arrAdjustedBills is read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;

namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        #region Functions

        /// <summary>
        /// Returns false only when body row 0 is live (not void, and not both authorised and
        /// suspended) and neither or both of its Book and Code are expense, sales or purchase
        /// accounts; in that case row 0's billwise data is cleared. Every other path returns true,
        /// including the early exits when CheckAmount approves or no row was collected. objTrans
        /// must have at least one body row, because BodyData[0] is read unconditionally. A null
        /// m_db is replaced by a connection for iCompanyId. Row 0's BillwiseData and
        /// objTrans.HeaderExtra are changed in place.
        /// </summary>
        public bool AutoAdjustBillsOnSave(Transaction objTrans, bool bComprehensive, CallingType CallingType, int iNarrationFieldId, int iCompanyId, Database m_db=null)
        {
            iChangeIndexCount = 0;
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId,-1);
            }
            iYearId = FConvert.GetYearId(iCompanyId);
            // The tag array is read by position and needs at least four entries. Entries 0 and 1
            // are the tag ids whose values sit in a row's FATag and InvTag fields, and entries 2
            // and 3 are the configured AR and AP tag ids, as the comparisons below show.
            int[] iTagIds = GetARAPTagTypes(m_db,iCompanyId);

            List<BillAdjustment> objAdjBills = new List<BillAdjustment>();

            int iARTagId, iAPTagId;
            iARTagId = iTagIds[2];
            iAPTagId = iTagIds[3];

            bool bARFA;
            bool bAPFA;

            // bARFA is set when row 0 carries a value for the AR tag. The value comes through
            // InvTag when the AR tag is the one stored there, through FATag when it is that one,
            // and otherwise through an entry with the same ID in row 0's Tags list. A null Tags
            // list counts as no value.
            if (iARTagId == iTagIds[1] & objTrans.BodyData[0].InvTag > 0)
            {
                bARFA = true;
            }
            else if (iARTagId == iTagIds[0] && objTrans.BodyData[0].FATag > 0)
            {
                bARFA = true;
            }
            else
            {
                if (objTrans.BodyData[0].Tags != null)
                {
                    bARFA = objTrans.BodyData[0].Tags.Where(p => p.ID == iARTagId).ToArray().Length > 0;
                }
                else
                {
                    bARFA = false;
                }
            }

            // The same test for the AP tag. Both flags decide below whether iARTag and iAPTag are
            // filled on each collected bill.
            if (iAPTagId == iTagIds[1] & objTrans.BodyData[0].InvTag > 0)
            {
                bAPFA = true;
            }
            else if (iAPTagId == iTagIds[0] && objTrans.BodyData[0].FATag > 0)
            {
                bAPFA = true;
            }
            else
            {
                if (objTrans.BodyData[0].Tags != null)
                {
                    bAPFA = objTrans.BodyData[0].Tags.Where(p => p.ID == iAPTagId).ToArray().Length > 0;
                }
                else
                {
                    bAPFA = false;
                }
            }

            // Defaults to sales. Row 0 replaces it with the account type of whichever side, Book
            // or Code, is expense, sales or purchase, and the result is passed to AdjustBills.
            AccountTypes iTAccountType = AccountTypes.AccType_Sales;

            for (int j = 0; j < objTrans.BodyData.Length; j++)
            {
                // Rows that are both authorised and suspended are skipped, and so are void rows.
                // If row 0 is skipped, the validation and account-type choice below never run.
                if ((objTrans.BodyData[j].AuthStatus == _AuthStatus.Authorised && objTrans.BodyData[j].Flags.SuspendFA) == false)
                {
                    bool bBookExp, bCodeExp;

                    if (objTrans.BodyData[j].Flags.Void == false)
                    {
                        int iAccountType;
                        // bBookExp and bCodeExp mark which side of the row is an expense, sales or
                        // purchase account. Each row costs two GetAccountType lookups.
                        iAccountType = GetAccountType(objTrans.BodyData[j].Book,m_db);
                        bBookExp = (iAccountType == (int)AccountTypes.AccType_Expense || iAccountType == (int)AccountTypes.AccType_Sales || iAccountType == (int)AccountTypes.AccType_Purchase);

                        int iCodeAccountType;
                        iCodeAccountType = GetAccountType(objTrans.BodyData[j].Code,m_db);
                        bCodeExp = (iCodeAccountType == (int)AccountTypes.AccType_Expense || iCodeAccountType == (int)AccountTypes.AccType_Sales || iCodeAccountType == (int)AccountTypes.AccType_Purchase);

                        if (j == 0)
                        {
                            if (bBookExp == true)
                            {
                                iTAccountType = (AccountTypes)iAccountType;
                            }
                            else if (bCodeExp == true)
                            {
                                iTAccountType = (AccountTypes)iCodeAccountType;
                            }

                            // Exactly one side must be expense-like so that the other side is
                            // unambiguous. For example, a Sales Book with a Sales Code fails, and
                            // so do Book and Code that are both of some other type. The pair of
                            // types is logged and the method returns false.
                            if ((bBookExp == true & bCodeExp == true) || (bBookExp == false && bCodeExp == false))
                            {
                                FConvert.LogFile(String.Format("AutoAdjust{0}.log", DateTime.Now.ToString()),
                                    String.Format("AutoAdjustBillsOnSave:DocumentNo:{0}: Book Account Type={1},BookId={2},  Code Account Type={3} ,CodeId={4}",
                                    objTrans.Header.DocNo, ((AccountTypes)iAccountType).ToString(), objTrans.BodyData[j].Book, ((AccountTypes)iCodeAccountType).ToString(), objTrans.BodyData[j].Code));
                                objTrans.BodyData[j].BillwiseData = null;
                                return false;
                            }
                        }



                        // A later row is collected only if its expense-like side equals row 0's
                        // Book or Code, so rows posting to a different expense, sales or purchase
                        // account are left out. Row 0 always passes once it has cleared the check
                        // above.
                        if (((bBookExp == true && objTrans.BodyData[j].Book == objTrans.BodyData[0].Book) || (bCodeExp == true && objTrans.BodyData[j].Code == objTrans.BodyData[0].Code)))
                        {
                            BillAdjustment objAdjBill = new BillAdjustment();
                            // A zero due date falls back to the document date.
                            objAdjBill.dDueDate = objTrans.BodyData[j].DueDate != 0 ? objTrans.BodyData[j].DueDate : objTrans.Header.Date;
                            // iAccount takes the side that is not expense-like and iCode takes the
                            // expense-like side. For example, with Book = sales account 10 and
                            // Code = account 20 of another type, iAccount is 20 and iCode is 10.
                            // On a later row where both sides are expense-like, iAccount is Book
                            // and iCode is Code.
                            objAdjBill.iAccount = bCodeExp == true ? objTrans.BodyData[j].Book : objTrans.BodyData[j].Code;
                            if (bSubLedger)
                            {
                                // With bSubLedger set, iCode comes from the row's tag whose ID is
                                // 50. The first match is indexed directly, so every collected row
                                // needs such a tag.
                                objAdjBill.iCode = Convert.ToInt32(objTrans.BodyData[j].Tags.Where(p => p.ID == 50).ToArray()[0].Tag);
                            }
                            else
                            {
                                objAdjBill.iCode = bCodeExp == true ? objTrans.BodyData[j].Code : objTrans.BodyData[j].Book;
                            }
                            objAdjBill.iCurrencyId = objTrans.BodyData[j].CurrencyId;
                            // The amount column follows the expense-like side: index 1 when Book
                            // is expense-like, otherwise index 0. The original amount fills both
                            // the invoice and bill currency fields, Amounts fills the base
                            // currency field, and both exchange rates are copied into both rate
                            // pairs in the same way.
                            objAdjBill.mBAIDInvoiceCurrency = objAdjBill.mBATDBillCurrency = objTrans.BodyData[j].OriginalAmounts[bBookExp == true ? 1 : 0];

                            objAdjBill.mBATDBaseCurrency = objTrans.BodyData[j].Amounts[bBookExp == true ? 1 : 0];

                            objAdjBill.mBAIDConversionRate = objAdjBill.mBATDConversionRate = objTrans.BodyData[j].ExchangeRate;
                            objAdjBill.mBAIDLocalConversionRate = objAdjBill.mBATDLocalConversionRate = objTrans.BodyData[j].LocalExchangeRate;

                            // The product is recorded only for sales voucher types whose row has
                            // sales data.
                            if (FConvert.IsItSales(objTrans.Header.VoucherType) && objTrans.BodyData[j].Sales != null)
                            {
                                objAdjBill.iProduct = objTrans.BodyData[j].Sales.Product;
                            }

                            // The AR and AP tag values are read from the same source their flags
                            // were tested on above: FATag, InvTag, or the Tags entry with that ID.
                            // Indexing that entry directly requires each collected row to carry
                            // the tag.
                            if (bARFA == true)
                            {
                                if (iARTagId == iTagIds[0])
                                {
                                    objAdjBill.iARTag = objTrans.BodyData[j].FATag;
                                }
                                else if (iARTagId == iTagIds[1])
                                {
                                    objAdjBill.iARTag = objTrans.BodyData[j].InvTag;
                                }
                                else
                                {
                                    objAdjBill.iARTag = Convert.ToInt32(objTrans.BodyData[j].Tags.Where(p => p.ID == iARTagId).ToArray()[0].Tag);
                                }
                            }
                            if (bAPFA == true)
                            {
                                if (iAPTagId == iTagIds[0])
                                {
                                    objAdjBill.iAPTag = objTrans.BodyData[j].FATag;
                                }
                                else if (iAPTagId == iTagIds[1])
                                {
                                    objAdjBill.iAPTag = objTrans.BodyData[j].InvTag;
                                }
                                else
                                {
                                    objAdjBill.iAPTag = Convert.ToInt32(objTrans.BodyData[j].Tags.Where(p => p.ID == iAPTagId).ToArray()[0].Tag);
                                }
                            }
                            objAdjBill.iBodyId = objTrans.BodyData[j].BodyId;
                            
                            objAdjBills.Add(objAdjBill);
                            // The apply-PT amounts are kept on the first collected bill only.
                            // Setting them after every Add just rewrites that same element.
                            objAdjBills[0].mApplyPTOnAmt = m_mApplyPTOnAmt;
                            objAdjBills[0].mApplyPTOnAmtTC = m_mApplyPTOnAmtTC;

                        }
                    }
                }
            }

            // The reference type starts from the voucher type and is switched to Against below
            // when the relevant AR or AP tag is configured.
            ReferenceType iRefType = GetReferenceType(objTrans.Header.VoucherType, iCompanyId);
            // Masking with 65280 (0xFF00) keeps only the high byte of the voucher type. For
            // example, 0x0F23 gives 0x0F00, which is 3840, the form compared in the External-call
            // test below.
            m_iVTType = (VTTYPE)(objTrans.Header.VoucherType & 65280);


            // m_iAccountTypes is a class field, not the iTAccountType computed above, so this
            // choice depends on what the class set before the call.
            if (m_iAccountTypes == AccountTypes.AccType_Sales)
            {
                if (iARTagId > 0)
                {
                    iRefType = ReferenceType.Against;//'foraganist ref
                }
            }
            else if (m_iAccountTypes == AccountTypes.AccType_Purchase)
            {
                if (iAPTagId > 0)
                {
                    iRefType = ReferenceType.Against;//'foraganist ref
                }
            }
            else
            {
                // For other account types the direction comes from the sign of the summed base
                // amounts. A positive total on a sales voucher type, or a negative one on a
                // non-sales type, checks the AR tag for payment vouchers and the AP tag otherwise.
                // The opposite signs check the AP tag for receipt vouchers and the AR tag
                // otherwise. A zero total leaves the reference type unchanged.
                decimal mAmount = decimal.Zero;
                for (int i = 0; i < objAdjBills.Count; i++)
                {
                    mAmount = mAmount + objAdjBills[i].mBATDBaseCurrency;
                }

                if ((mAmount > decimal.Zero && FConvert.IsItSales((int)m_iVTType)) || (mAmount < decimal.Zero && FConvert.IsItSales((int)m_iVTType) == false))
                {
                    if (m_iVTType == VTTYPE.PAYMENT_VOUCHER)
                    {
                        if (iARTagId > 0)
                        {
                            iRefType = ReferenceType.Against;//'foraganist ref
                        }
                    }
                    else
                    {
                        if (iAPTagId > 0)
                        {
                            iRefType = ReferenceType.Against;//'foraganist ref
                        }
                    }
                }
                else if ((mAmount < decimal.Zero && FConvert.IsItSales((int)m_iVTType) == true) || (mAmount > decimal.Zero && FConvert.IsItSales((int)m_iVTType) == false))
                {

                    if (m_iVTType == VTTYPE.RECEIPT_VOUCHER)
                    {
                        if (iAPTagId > 0)
                        {
                            iRefType = ReferenceType.Against;//'foraganist ref
                        }
                    }
                    else
                    {
                        if (iARTagId > 0)
                        {
                            iRefType = ReferenceType.Against;//'foraganist ref
                        }
                    }
                }
            }

                // The document date and creation time are combined into m_iInvoiceDate, which is
                // the date passed to AdjustBills.
                Date Date = new Date(objTrans.Header.Date, CalendarType.AD);
                Time Time = new Time(objTrans.Header.CreatedTime);
                m_iInvoiceDate = new FDateTime(Date.Year, Date.Month, Date.Day, Time.Hours, Time.Minutes, Time.Seconds, CalendarType.AD).Value;

            // The calling type is reduced to Online or Remote by one rule in every branch. If row
            // 0's billwise data holds any row of type Agst, the call becomes Online with
            // AdjustBy.Agst; otherwise it becomes Remote with AdjustBy.On. Null or empty billwise
            // data counts as having no Agst row, so the voucher-type and source tests lead to the
            // same result. Any other calling type is kept, with AdjustBy.On.
            AdjustBy bA_R_AdjByOn = AdjustBy.On;
            if (CallingType == CallingType.External)
            {
                if (FConvert.IsItSales(objTrans.Header.VoucherType) == true || (objTrans.Header.VoucherType & 65280) == 3840 || (objTrans.Header.VoucherType & 65280) == 4096 || (objTrans.Header.VoucherType & 65280) == 256 || m_iVTType == VTTYPE.CHEQUE_REVERSAL || m_iVTType == VTTYPE.VOUCHER_BANK || m_iVTType == VTTYPE.VOUCHER_CHEQUE)
                {
                    if (objTrans.BodyData[0].BillwiseData != null)
                    {
                        // The Where/Distinct/Count chain is true exactly when at least one
                        // billwise row has iRefType equal to Agst.
                        if (objTrans.BodyData[0].BillwiseData.Where(p => p.iRefType == (int)BillAdjustment.AdjType.Agst).ToArray().Distinct().Select(i => i.iRefType).Count() > 0)
                        {
                            CallingType = CallingType.Online;
                            bA_R_AdjByOn = AdjustBy.Agst;
                        }
                        else
                        {
                            CallingType = CallingType.Remote;
                            bA_R_AdjByOn = AdjustBy.On;
                        }
                    }
                    else
                    {
                        CallingType = CallingType.Remote;
                        bA_R_AdjByOn = AdjustBy.On;
                    }
                }
                else if (objTrans.Header.Source == VoucherSource.Browse)
                {
                    if (objTrans.BodyData[0].BillwiseData != null)
                    {
                        if (objTrans.BodyData[0].BillwiseData.Where(p => p.iRefType == (int)BillAdjustment.AdjType.Agst).ToArray().Distinct().Select(i => i.iRefType).Count() > 0)
                        {
                            CallingType = CallingType.Online;
                            bA_R_AdjByOn = AdjustBy.Agst;
                        }
                        else
                        {
                            CallingType = CallingType.Remote;
                            bA_R_AdjByOn = AdjustBy.On;
                        }
                    }
                    else
                    {
                        CallingType = CallingType.Remote;
                        bA_R_AdjByOn = AdjustBy.On;
                    }
                }
                else
                {
                    if (objTrans.BodyData[0].BillwiseData != null && objTrans.BodyData[0].BillwiseData.Length > 0)
                    {
                        if (objTrans.BodyData[0].BillwiseData.Where(p => p.iRefType == (int)BillAdjustment.AdjType.Agst).ToArray().Distinct().Select(ii => ii.iRefType).Count() > 0)
                        {
                            CallingType = CallingType.Online;
                            bA_R_AdjByOn = AdjustBy.Agst;
                        }
                        else
                        {
                            CallingType = CallingType.Remote;
                            bA_R_AdjByOn = AdjustBy.On;
                        }
                    }
                    else
                    {
                        CallingType = CallingType.Remote;
                        bA_R_AdjByOn = AdjustBy.On;
                    }
                }
            }
            else if (CallingType == CallingType.Remote)
            {
                if (objTrans.BodyData[0].BillwiseData != null)
                {
                    if (objTrans.BodyData[0].BillwiseData.Where(p => p.iRefType == (int)BillAdjustment.AdjType.Agst).ToArray().Distinct().Select(i => i.iRefType).Count() > 0)
                    {
                        CallingType = CallingType.Online;
                        bA_R_AdjByOn = AdjustBy.Agst;
                    }
                    else
                    {
                        CallingType = CallingType.Remote;
                        bA_R_AdjByOn = AdjustBy.On;
                    }
                }
                else
                {
                    CallingType = CallingType.Remote;
                    bA_R_AdjByOn = AdjustBy.On;
                }
            }

            string sNarration = "";
            string sRefs = "";
            bool bIsHeader = false;

            // Whether the narration field is a header field is read from the voucher field table
            // for the current year. With no narration field id the flag stays false, and
            // GetNarration receives it either way.
            if (iNarrationFieldId > 0)
            {
                bIsHeader = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, String.Format("select bHeader from cCore_VoucherFields_{0}  with (ReadUnCommitted) where iFieldId = {1}", iYearId, iNarrationFieldId)));
            }
            sNarration = GetNarration(objTrans, iNarrationFieldId, 0, bIsHeader);
            List<BillAdjustment> arrAdjustedBills = new List<BillAdjustment>();

            List<BillWiseAdjustVouches> arrAdjustVouches = new List<BillWiseAdjustVouches>();
            if (objTrans.BodyData[0].BillwiseData != null)
            {
                // Enumerable.OrderBy is stable, so the second sort orders by iRefType while
                // keeping iRef order within each type. Rows end up grouped by type, then by
                // reference id.
                arrAdjustedBills = objTrans.BodyData[0].BillwiseData.OrderBy(p => p.iRef).OrderBy(p => p.iRefType).ToList();

                // Because && binds more loosely than |, this block runs when the source is Browse
                // or Browse3 or the call is comprehensive, and only if there are billwise rows.
                if ((objTrans.Header.Source == VoucherSource.Browse || objTrans.Header.Source == VoucherSource.Browse3) | bComprehensive && arrAdjustedBills != null && arrAdjustedBills.Count > 0)
                {
                    // iAdjRefType picks the grouping key from the last row whose type is above
                    // New: 0 for a reference id, 1 for a bill number, 2 for a reference text. Any
                    // such row that has a key also forces the call Online. If no row qualifies,
                    // the key stays 0.
                    int iAdjRefType = 0;
                    for (int i = 0; i < arrAdjustedBills.Count; i++)
                    {
                        if (arrAdjustedBills[i].iRefType > (int)BillAdjustment.AdjType.New)
                        {
                            if (arrAdjustedBills[i].iRef > 0)
                            {
                                iAdjRefType = 0;
                                CallingType = CallingType.Online;
                            }
                            else if (arrAdjustedBills[i].sBillNo != "")
                            {
                                iAdjRefType = 1;
                                CallingType = CallingType.Online;
                            }
                            else if (arrAdjustedBills[i].sReference != "")
                            {
                                iAdjRefType = 2;
                                CallingType = CallingType.Online;
                            }

                        }
                    }

                    // The sentinels make the first row open a group. Consecutive rows with the
                    // same key merge into one BillWiseAdjustVouches, adding OriginalAmountTC or,
                    // when that is zero, mBATDBillCurrency. For example, rows iRef 5 (TC 100),
                    // iRef 5 (TC 0, bill amount 40) and iRef 7 (TC 30) give vouches 5 = 140 and 7
                    // = 30. Only adjacent rows merge, and the rows are not sorted by bill number
                    // or reference text.
                    long iRef = -1;
                    string sBillNo = "~";
                    string sReference = "~";

                    for (int i = 0; i < arrAdjustedBills.Count; i++)
                    {
                        if (iAdjRefType == 0)
                        {
                            if (iRef != arrAdjustedBills[i].iRef)
                            {
                                iRef = arrAdjustedBills[i].iRef;
                                BillWiseAdjustVouches objAdjustVouch = new BillWiseAdjustVouches();
                                objAdjustVouch.Amount = arrAdjustedBills[i].OriginalAmountTC == 0 ? arrAdjustedBills[i].mBATDBillCurrency : arrAdjustedBills[i].OriginalAmountTC;
                                if (arrAdjustedBills[i].iRef > 0)
                                {
                                    objAdjustVouch.Ref = arrAdjustedBills[i].iRef;
                                }
                                else if (arrAdjustedBills[i].sBillNo != "")
                                {
                                    objAdjustVouch.VoucherNo = arrAdjustedBills[i].sBillNo;
                                }
                                else if (arrAdjustedBills[i].sReference != "")
                                {
                                    // Keeps the first two colon-separated parts; for example,
                                    // "A:B:C" becomes "A:B". A reference without a colon is used
                                    // as it is.
                                    objAdjustVouch.VoucherNo = arrAdjustedBills[i].sReference.Contains(":") ? arrAdjustedBills[i].sReference.Split(':')[0] + ":" + arrAdjustedBills[i].sReference.Split(':')[1] : arrAdjustedBills[i].sReference;
                                }
                                // RefType and CurrencyId are taken from the first row of each
                                // group.
                                objAdjustVouch.RefType = arrAdjustedBills[i].iRefType;
                                objAdjustVouch.CurrencyId = arrAdjustedBills[i].iCurrencyId;
                                arrAdjustVouches.Add(objAdjustVouch);
                            }
                            else
                            {
                                arrAdjustVouches[arrAdjustVouches.Count - 1].Amount = arrAdjustVouches[arrAdjustVouches.Count - 1].Amount + (arrAdjustedBills[i].OriginalAmountTC == 0 ? arrAdjustedBills[i].mBATDBillCurrency : arrAdjustedBills[i].OriginalAmountTC);
                            }
                        }
                        else if (iAdjRefType == 1)
                        {
                            if (sBillNo != arrAdjustedBills[i].sBillNo)
                            {
                                sBillNo = arrAdjustedBills[i].sBillNo;
                                BillWiseAdjustVouches objAdjustVouch = new BillWiseAdjustVouches();
                                objAdjustVouch.Amount = arrAdjustedBills[i].OriginalAmountTC == 0 ? arrAdjustedBills[i].mBATDBillCurrency : arrAdjustedBills[i].OriginalAmountTC;
                                if (arrAdjustedBills[i].sBillNo != "")
                                {
                                    objAdjustVouch.VoucherNo = arrAdjustedBills[i].sBillNo;
                                }
                                objAdjustVouch.RefType = arrAdjustedBills[i].iRefType;
                                objAdjustVouch.CurrencyId = arrAdjustedBills[i].iCurrencyId;
                                arrAdjustVouches.Add(objAdjustVouch);
                            }
                            else
                            {
                                arrAdjustVouches[arrAdjustVouches.Count - 1].Amount = arrAdjustVouches[arrAdjustVouches.Count - 1].Amount + (arrAdjustedBills[i].OriginalAmountTC == 0 ? arrAdjustedBills[i].mBATDBillCurrency : arrAdjustedBills[i].OriginalAmountTC);
                            }
                        }
                        else if (iAdjRefType == 2)
                        {
                            if (sReference != arrAdjustedBills[i].sReference)
                            {
                                sReference = arrAdjustedBills[i].sReference;
                                BillWiseAdjustVouches objAdjustVouch = new BillWiseAdjustVouches();
                                objAdjustVouch.Amount = arrAdjustedBills[i].OriginalAmountTC == 0 ? arrAdjustedBills[i].mBATDBillCurrency : arrAdjustedBills[i].OriginalAmountTC;
                                if (arrAdjustedBills[i].sReference != "")
                                {
                                    objAdjustVouch.VoucherNo = arrAdjustedBills[i].sReference.Contains(":") ? arrAdjustedBills[i].sReference.Split(':')[0] + ":" + arrAdjustedBills[i].sReference.Split(':')[1] : arrAdjustedBills[i].sReference;
                                }
                                objAdjustVouch.RefType = arrAdjustedBills[i].iRefType;
                                objAdjustVouch.CurrencyId = arrAdjustedBills[i].iCurrencyId;
                                arrAdjustVouches.Add(objAdjustVouch);
                            }
                            else
                            {
                                arrAdjustVouches[arrAdjustVouches.Count - 1].Amount = arrAdjustVouches[arrAdjustVouches.Count - 1].Amount + (arrAdjustedBills[i].OriginalAmountTC == 0 ? arrAdjustedBills[i].mBATDBillCurrency : arrAdjustedBills[i].OriginalAmountTC);
                            }
                        }
                    }
                }
            }
           

            // In Online mode every billwise row is flagged CurrentRow, and sRefs is built as a
            // comma-separated list of references for AdjustBills.
            if (CallingType == CallingType.Online)
            {
                if (objTrans.BodyData[0].BillwiseData != null)
                {

                    for (int i = 0; i < arrAdjustedBills.Count; i++)
                    {
                        arrAdjustedBills[i].CurrentRow = true;
                        // Under AdjustBy.On, the first row with a bill number switches the mode to
                        // Ref, so later rows take the else branch and add only type-2 references.
                        // Under Agst or Ref, a type-2 row adds its iRef, or its bill number when
                        // iRef is 0, which also sets Ref.
                        if (bA_R_AdjByOn == AdjustBy.On)
                        {
                            if (arrAdjustedBills[i].sBillNo != "")
                            {
                                if (sRefs != "")
                                {
                                    sRefs = sRefs + ",";
                                }
                                sRefs = sRefs + arrAdjustedBills[i].sBillNo;
                                bA_R_AdjByOn = AdjustBy.Ref;
                            }
                        }
                        else
                        {
                            if (arrAdjustedBills[i].iRef != 0 && arrAdjustedBills[i].iRefType == 2)//Agst!=null-> no new
                            {
                                if (sRefs != "")
                                {
                                    sRefs = sRefs + ",";
                                }
                                sRefs = sRefs + arrAdjustedBills[i].iRef.ToString();
                            }
                            else if (arrAdjustedBills[i].iRef == 0 && arrAdjustedBills[i].iRefType == 2 && arrAdjustedBills[i].sBillNo != "")
                            {
                                if (sRefs != "")
                                {
                                    sRefs = sRefs + ",";
                                }
                                sRefs = sRefs + arrAdjustedBills[i].sBillNo;
                                bA_R_AdjByOn = AdjustBy.Ref;
                            }
                        }

                        // Rows whose reference text is "Ref Not found" are dropped. Stepping i
                        // back stops the next row from being skipped once RemoveAt shifts the
                        // list.
                        if (arrAdjustedBills[i].sReference != "" && arrAdjustedBills[i].sReference == "Ref Not found")
                        {
                            arrAdjustedBills.RemoveAt(i);
                            i--;


                        }
                    }
                    objTrans.BodyData[0].BillwiseData = arrAdjustedBills.ToArray();
                    // When the first pass found nothing, a fallback pass builds sRefs from
                    // reference texts cut to their first two colon-separated parts under On or
                    // Ref, or from type-2 reference ids otherwise. This pass leaves a trailing
                    // comma.
                    if (arrAdjustedBills != null && String.IsNullOrEmpty(sRefs))
                    {
                        for (int i = 0; i < arrAdjustedBills.Count; i++)
                        {
                            if (bA_R_AdjByOn == AdjustBy.On || bA_R_AdjByOn == AdjustBy.Ref)
                            {


                                if (arrAdjustedBills[i].sReference != "")
                                {
                                    sRefs = sRefs + (arrAdjustedBills[i].sReference.Contains(":") ? arrAdjustedBills[i].sReference.Split(':')[0] + ":" + arrAdjustedBills[i].sReference.Split(':')[1] : arrAdjustedBills[i].sReference) + ",";
                                }
                            }
                            else if (arrAdjustedBills[i].iRef != 0 && arrAdjustedBills[i].iRefType == 2)
                            {
                                sRefs = sRefs + arrAdjustedBills[i].iRef.ToString() + ",";
                            }
                        }
                    }
                }
                // For a non-comprehensive call, CheckAmount can end the method early with true
                // before any adjustment is made.
                if (bComprehensive == false)
                {
                    if (CheckAmount(objAdjBills, arrAdjustedBills)) return true;
                }
            }
            else
            {
                // In Remote mode CheckAmount is tried first. Then every row typed above New is
                // removed, so only rows of type New or lower reach AdjustBills. Before removal, a
                // type-2 row with a reference id adds it to sRefs and sets AdjustBy.Agst.
                if (objTrans.BodyData[0].BillwiseData != null)
                {
                    if (bComprehensive == false)
                    {
                        if (CheckAmount(objAdjBills, arrAdjustedBills)) return true;
                    }
                    for (int i = 0; i < arrAdjustedBills.Count; i++)
                    {
                        arrAdjustedBills[i].CurrentRow = true;
                        if (arrAdjustedBills[i].iRefType > (int)BillAdjustment.AdjType.New)
                        {
                            if (arrAdjustedBills[i].iRef != 0 && arrAdjustedBills[i].iRefType == 2)//Agst!=null-> no new
                            {
                                sRefs = sRefs + arrAdjustedBills[i].iRef.ToString() + ",";
                                bA_R_AdjByOn = AdjustBy.Agst;
                            }
                            arrAdjustedBills.RemoveAt(i);
                            i--;

                        }
                    }
                    objTrans.BodyData[0].BillwiseData = arrAdjustedBills.ToArray();
                }
            }
            // If no body row was collected there is nothing to adjust. The billwise rewrite above
            // has already been applied by this point.
            if (objAdjBills == null || objAdjBills.Count == 0)
            {
                return true;
            }

            // AdjustBills receives the collected bills, row 0's remaining billwise rows, the
            // grouped vouches and sRefs, along with the first bill's iCode and whether the
            // invoice-currency total is positive.
            AdjustBills(m_iInvoiceDate, objAdjBills.ToArray(), objTrans.BodyData[0].BillwiseData,
                iRefType, FConvert.IsItSales(objTrans.Header.VoucherType), objAdjBills[0].iCode,
               objAdjBills.Sum(p => p.mBAIDInvoiceCurrency) > 0, objTrans.Header.HeaderId, objTrans.Header.Date,
               objTrans.BodyData[0].FATag, objTrans.Header.VoucherType, iTAccountType, CallingType, sNarration, sRefs, bA_R_AdjByOn,m_bExchRateChanged,iCompanyId,arrAdjustVouches);

            // The adjusted rows are read from the m_arrAdjustedBills field after AdjustBills and
            // replace row 0's billwise data. The loop below needs that field to be non-null here.
            objTrans.BodyData[0].BillwiseData = m_arrAdjustedBills;

            // Exchange and local exchange differences are summed over all adjusted rows, and
            // cash-payment rows add their base amount. When there are several cash-payment rows,
            // the last one's pay account id is kept.
            decimal mExchRateDiff = decimal.Zero;
            decimal mLocalExchDiff = decimal.Zero, mTotalPayment = decimal.Zero;
            int iPayAccountId=0;
                for (int i = 0; i < m_arrAdjustedBills.Length; i++)
                {
                    mExchRateDiff += m_arrAdjustedBills[i].mExchangeDifference;
                    mLocalExchDiff += m_arrAdjustedBills[i].mLocalExchangeDiff;
                    if (m_arrAdjustedBills[i].iFlag == AdjustmentFlag.CashPayment)
                    {
                        mTotalPayment = mTotalPayment + m_arrAdjustedBills[i].mAAIDBaseCurrency;
                        iPayAccountId = m_arrAdjustedBills[i].iPayAccountId;
                    }
                }
                // Each total goes to the first HeaderExtra entry with the matching name. If no
                // entry has that name, the total is not written anywhere.
                if (objTrans.HeaderExtra != null)
                {
                    for (int i = 0; i < objTrans.HeaderExtra.Length; i++)
                    {
                        if (objTrans.HeaderExtra[i].Name == "fExchRateDiff")
                        {
                            objTrans.HeaderExtra[i].Tag = mExchRateDiff;
                            break;
                        }
                    }

                    for (int i = 0; i < objTrans.HeaderExtra.Length; i++)
                    {
                        if (objTrans.HeaderExtra[i].Name == "fLocalExchRateDiff")
                        {
                            objTrans.HeaderExtra[i].Tag = mLocalExchDiff;
                            break;
                        }
                    }
                    for (int i = 0; i < objTrans.HeaderExtra.Length; i++)
                    {
                        // The fDiscount entry receives the payment total and has its Name replaced
                        // by the pay account id, so the name fDiscount no longer finds it
                        // afterwards.
                        if (objTrans.HeaderExtra[i].Name == "fDiscount")
                        {
                            objTrans.HeaderExtra[i].Tag = mTotalPayment;
                            objTrans.HeaderExtra[i].Name = iPayAccountId.ToString();
                            break;
                        }
                    }
                }
            return true;
        }

        #endregion
    }
}
