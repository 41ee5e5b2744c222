/*
 * Turns the voucher grid into the final set of posting rows before a save. FillFinal moves screen
 * and layout column values into each row's code and book amounts or into generated AC rows,
 * evaluates and spreads the footers, adds header-field rows, rounds each Code and Book group,
 * converts to base currency, sets signs, calls CalcNet and records link values. It works on a
 * local list, lstBody, which holds the same row objects as m_objTrans.BodyData and is written back
 * at fixed points. m_lstCodeTypes and m_lstBookTypes must grow in step with lstBody, and the grid
 * columns' FieldProperties are changed in place.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.UI;
using FControls;
using Image = System.Drawing.Image;
using MessageBox = FControls.FMessageBox;
using System.Xml.Serialization;
using System.Xaml;
using System.Windows.Controls.Primitives;
using Focus.Masters.UI;
using Focus.TranSettings.DataStructs;
using System.Timers;
using GlobalPref = Focus.TranSettings.DataStructs.Preference;
using Focus.MRP.DataStructs;
using PosObjs = Focus.Pos.BusinessObjects;
using Focus.Conn;
using Focus.Masters.DataStructs;
using System.Windows.Documents;
using Focus.Printing.UI;
using PosObjects = Focus.Pos.BusinessObjects;
using Focus.Export;
using static Focus.Transactions.DataStructs.TransPrinterDocuments;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions
    {
        #region Final

        /// <summary>
        /// Builds the posting rows for the voucher before it is saved. It reads the grid rows, adds
        /// account rows for line charges, taxes, header fields and footers, spreads footer amounts
        /// over the detail rows, rounds the amounts and converts them to base currency. It then
        /// checks the exchange accounts and records used values on links. It returns false when
        /// there is no body, or when CalcNet reports a missing exchange gain or loss account. The
        /// method changes the shared column properties, m_lstCodeTypes, m_lstBookTypes and
        /// m_objTrans.BodyData as it goes.
        /// </summary>
        private bool FillFinal(bool bConsolidate)
        {
            // testNumber holds one screen value from the row while it is optionally rounded, and
            // is then added to or subtracted from one side. It is overwritten for every side of
            // every column, so no value carries over from one column to the next.
            decimal testNumber = 0;

            // The null check runs before anything is changed, so a voucher without a body leaves
            // the column properties, the type lists and the footers as they were. An empty but
            // non-null array passes this check. Many later steps read BodyData[0], so they rely on
            // at least one row being present.
            if (m_objTrans.BodyData == null)
                return false;

            // i is the one counter shared by most loops below, including the footer loops where it
            // is a footer index. Each loop sets it again before use, so no value of i is carried
            // from one section into the next.
            int i = 0;
            // dInvoiceTotal first collects the book side of non-void rows during posting, and for
            // sales types it is rebuilt from BodyData before the footers use it. dTotal is reused
            // several times: as the signed invoice total that moves with each footer value, then
            // as a running balance in the net pass and in the base-currency pass.
            decimal dInvoiceTotal = 0, dTotal = 0;
            // objColProp always refers to the FieldProperties object held by a grid column's Tag,
            // or to a footer field, never to a copy of it. A write to Account1, Account2, AddToNet
            // or ValueInBaseCurrency therefore changes that column's setup for every following row
            // and for later calls of this method, which is why the VAT values are saved and put
            // back.
            FieldProperties objColProp = null;
            // The mask keeps bits 8 to 15 of the voucher type and drops the low byte, so every
            // subtype of a voucher type compares equal to its base type. For example, 0x0A05
            // becomes 0x0A00.
            VTTYPE enmVoucherType = (VTTYPE)((int)m_iVoucherType & 0xFF00);
            #region Template auto issue

            // lstBody starts with the same row objects as BodyData. Rows added later are added to
            // lstBody and reach BodyData only when it is reassigned from lstBody.
            var lstBody = m_objTrans.BodyData.ToList();
            //Transfered to issue when VoucherSubType is Template
            if (enmVoucherType == VTTYPE.ProductionPlaning)
            {
                // Each flagged row gets a copy inserted right after it, and the quantities of the
                // original row are negated. The copy is marked false in lstIssRct so the flag list
                // stays aligned with lstBody. The extra i++ skips the copy, so it is never split
                // again.
                for (i = 0; i < lstBody.Count; i++)
                {
                    // lstIssRct is read at the same index as lstBody, so it needs one entry per
                    // row. For example, rows A and B flagged true and false become A with negated
                    // quantities, a copy of A, and B, with flags true, false and false.
                    if (lstIssRct[i])
                    {
                        // The copy is constructed from the row before the three quantities below
                        // are negated, and it goes in at i + 1 so it sits right after the row it
                        // came from.
                        lstBody.Insert(i + 1, new TransBody(lstBody[i]));
                        // For example, a quantity of 10 on the flagged row becomes -10, and the
                        // base and alternate quantities change sign in the same way.
                        lstBody[i].Sales.Quantity = lstBody[i].Sales.Quantity * (-1);
                        lstBody[i].Sales.BaseQuantity = lstBody[i].Sales.BaseQuantity * (-1);
                        lstBody[i].Sales.AlternateQuantity = lstBody[i].Sales.AlternateQuantity * (-1);
                        lstIssRct.Insert(i + 1, false);
                        i++;
                    }
                }
                // BodyData is written back here because the later loops that index BodyData must
                // see the inserted rows.
                m_objTrans.BodyData = lstBody.ToArray();
            }
            #endregion

            objColProp = null;
            // Only sales-type vouchers carry Sales screen data, so only they build StockValue
            // here. Non-sales vouchers skip this block and later take their postings from the
            // layout columns alone.
            if (m_bSalesType)
            {
                //Calculating StockValue
                for (i = 0; i < lstBody.Count; i++)
                {
                    // lstBody and BodyData hold the same rows in the same order at this point, so
                    // index i addresses the same row in both.
                    if (m_objTrans.BodyData[i].Sales != null)
                    {
                        // j indexes both the screen-column list and the row's ScreenData array, so
                        // ScreenData has to hold one entry per screen column, in the same order as
                        // m_lstScreenColIndex.
                        for (int j = 0; j < m_lstScreenColIndex.Count; j++)
                        {
                            objColProp = grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties;
                            // AddToStock 0 adds the column value to StockValue, 1 subtracts it,
                            // and any other value leaves StockValue alone. StockValue is not reset
                            // here, so it builds on whatever value the row already holds.
                            if (objColProp.AddToStock == 0)
                                m_objTrans.BodyData[i].Sales.StockValue += m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                            // For example, a row with StockValue 0, one column of 100 with
                            // AddToStock 0 and one column of 10 with AddToStock 1 ends with a
                            // StockValue of 90. A second call on the same rows adds to that 90
                            // again.
                            if (objColProp.AddToStock == 1)
                                m_objTrans.BodyData[i].Sales.StockValue -= m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                        }
                    }
                }
            }
            // Detailed Posting here, contains simple posting too

            bool bCode, bBook;
            // bCode and bBook record, for the column being posted, whether the code side and the
            // book side stay on the source row (true) or need a separate AC row (false). Every
            // column and every footer resets them before deciding.
            bCode = false;
            bBook = false;
            // A value of -1 in iVatCol2 or iTaxCodeCol means no such column was found, and each
            // later use checks for that before indexing. iVatCol2 is later compared with the
            // counter of the screen-column loop and with the counter of the layout-column loop
            // alike.
            int iVatCol2 = -1, iVatConfig1AC = 0, iVatConfig2AC = 0, iTaxCodeCol = -1;
            // bAdd saves the VAT column's AddToNet so it can be put back after the per-row
            // overrides, in the same way as the two saved accounts. It stays 0 when no screen
            // column is named VAT.
            byte bAdd = 0;

            // This finds the VAT column and its configured accounts. iVatConfig1AC, iVatConfig2AC
            // and bAdd are kept so that the per-row overrides below can be undone after each row.
            if (m_objVoucherSettings.Misc.PostVAT)
            {
                // Sales vouchers take the VAT column from the screen columns. The layout loop
                // below replaces it only for non-sales vouchers.
                for (int j = 0; j < m_lstScreenColIndex.Count; j++)
                {
                    objColProp = (FieldProperties)grdBody.Columns[m_lstScreenColIndex[j]].Tag;

                    // The break keeps the first screen column whose name is exactly VAT, so a
                    // second one with that name is never looked at.
                    if (objColProp.FieldName == "VAT")
                    {
                        iVatCol2 = j;
                        iVatConfig1AC = objColProp.Account1;
                        iVatConfig2AC = objColProp.Account2;
                        bAdd = objColProp.AddToNet;
                        break;
                    }
                }

                // The tax code index found here is also used to read
                // lstBody[i].BodyExtra[iTaxCodeCol], so each row's BodyExtra is expected to follow
                // the order of the layout columns. Every read checks the array length first.
                for (int j = 0; j < m_lstLayoutColIndex.Count; j++)
                {
                    objColProp = grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties;
                    // Tax code matching ignores case. The VAT field name match below is case
                    // sensitive.
                    if (objColProp.FieldName.ToLower() == "taxcode")
                    {
                        // For non-sales vouchers the search keeps going, so a later tax code
                        // column replaces this index and the last one wins.
                        iTaxCodeCol = j;
                        // For sales vouchers the loop stops at the tax code column. A VAT layout
                        // column after it is never read, which is fine because sales vouchers take
                        // VAT from the screen columns.
                        if (m_bSalesType)
                            break;
                    }

                    // For non-sales vouchers a later "VAT" layout column replaces the index and
                    // accounts found among the screen columns.
                    if (!m_bSalesType && objColProp.FieldName == "VAT")
                    {
                        // This search never stops early, so the last VAT layout column wins for
                        // non-sales vouchers. Its AddToNet is not saved, and bAdd keeps whatever
                        // the screen-column search set, or 0.
                        iVatCol2 = j;
                        iVatConfig1AC = objColProp.Account1;
                        iVatConfig2AC = objColProp.Account2;
                    }
                }
            }

            // Detailed posting puts each generated account row right after the row it comes from.
            // Normal posting merges generated rows and appends them at the end.
            if (m_objVoucherSettings.Misc.DetailedPosting)
            {
                // These three lists collect the AC rows built from the current source row and the
                // code and book types that go with them. They are inserted into lstBody and the
                // type lists together once the row is done.
                List<TransBody> lstExtraBody = new List<TransBody>();
                List<AccountTypes> lstExtraCodeTypes = new List<AccountTypes>();
                List<AccountTypes> lstExtraBookTypes = new List<AccountTypes>();
                // iLoopRecord counts only the Details, FA and Total rows. Formulas use it as the
                // grid record index, because i moves past the inserted AC rows and no longer
                // matches the grid row.
                int iLoopRecord = -1;

                // lstBody.Count is read on every pass, so the AC rows inserted inside this loop
                // extend it. The step at the end of each source row moves i past them.
                for (i = 0; i < lstBody.Count; i++)
                {
                    // Only Details, FA and Total rows produce postings. AC rows inserted earlier
                    // in this loop are skipped here as well.
                    if (lstBody[i].RowType == _RowType.Details || lstBody[i].RowType == _RowType.FA || lstBody[i].RowType == _RowType.Total)
                    {
                        iLoopRecord++;
                        // The extra-row lists are cleared for each source row because their
                        // contents are inserted right after that row.
                        lstExtraBody.Clear();
                        lstExtraCodeTypes.Clear();
                        lstExtraBookTypes.Clear();

                        // A row without Sales data skips the screen columns, adds nothing to
                        // dInvoiceTotal, but still goes through the layout-column posting below.
                        if (m_bSalesType && lstBody[i].Sales != null)
                        {
                            #region Sales Case

                            for (int j = 0; j < m_lstScreenColIndex.Count; j++)
                            {
                                // The account formulas, the VAT overrides and the AddToNet rules
                                // below all read and write this one shared column object, so their
                                // order matters.
                                objColProp = grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties;

                                bCode = false;
                                bBook = false;
                                // The base-currency flag is read before any branch runs, because
                                // it is written back unchanged once this column has been posted.
                                var bValueInBase = objColProp.ValueInBaseCurrency;

                                // The formula result overwrites Account1 on the shared column
                                // properties. The new account stays in place for later rows unless
                                // the formula runs again.
                                if (!string.IsNullOrEmpty(objColProp.Account1Formula))
                                    objColProp.Account1 = Convert.ToInt32(EvaluateBodyFormula(objColProp.Account1Formula, iLoopRecord));

                                // Account2 follows the same rule as Account1, evaluated for the
                                // same grid record.
                                if (!string.IsNullOrEmpty(objColProp.Account2Formula))
                                    objColProp.Account2 = Convert.ToInt32(EvaluateBodyFormula(objColProp.Account2Formula, iLoopRecord));

                                #region Vat Calculation

                                // The VAT column accounts are reset from the saved configuration
                                // for each row, because the voucher-type branches below overwrite
                                // them. They are set back again after the posting for this column.
                                if (j == iVatCol2)
                                {
                                    objColProp.Account1 = iVatConfig1AC;
                                    objColProp.Account2 = iVatConfig2AC;
                                    objColProp.AddToNet = bAdd;

                                    // Without a tax code column, or when the row has no tax code
                                    // entry, the tax type is 0 and the VAT column is posted with
                                    // the accounts set just above.
                                    // Convert.ToInt32 turns a null Tag into 0.
                                    int iTaxType = (iTaxCodeCol >= 0 && lstBody[i].BodyExtra != null && lstBody[i].BodyExtra.Length > iTaxCodeCol)
                                        ? Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag) : 0;

                                    // For example, an exempt row carrying VAT 18 has that 18
                                    // replaced by 0 in the row's own screen data, not only in the
                                    // posting, so later readers of that screen value see 0 as
                                    // well.
                                    if (iTaxType == (int)TaxType.Exempt || iTaxType == (int)TaxType.ZeroRated)
                                    {
                                        // Exempt and zero-rated rows have their VAT set to zero in
                                        // both Input and Value. The posting below then moves
                                        // nothing for this column.
                                        lstBody[i].Sales.ScreenData[j].Input = lstBody[i].Sales.ScreenData[j].Value = decimal.Zero;
                                    }
                                    // The switch uses the masked voucher type, so every subtype of
                                    // Payment, Receipt, Journal and the three purchase types falls
                                    // into the same case.
                                    switch (enmVoucherType)
                                    {
                                        case VTTYPE.Payment:
                                        case VTTYPE.Receipt:
                                        case VTTYPE.Journal:
                                                // Reverse-charge tax on payments, receipts and
                                                // journals goes to the input VAT and VAT-on-sales
                                                // preference accounts. AddToNet 0 keeps it out of
                                                // the net.
                                                if (lstBody[i].BodyExtra != null && lstBody[i].BodyExtra.Length > iTaxCodeCol && (iTaxType == (int)TaxType.ReverseCharge || iTaxType == (int)TaxType.RCM))
                                                {
                                                    // Both accounts are read from the financial
                                                    // preference group for every row that qualifies, so
                                                    // the values in force at the time of this call are
                                                    // used.
                                                    objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                                    objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                                    objColProp.AddToNet = 0;
                                                }
                                            // The break sits outside the reverse-charge check, so
                                            // payment, receipt and journal rows with any other tax
                                            // type keep the configured VAT accounts set at the top
                                            // of this block.
                                            break;

                                        case VTTYPE.PurchaseInvoice:
                                        case VTTYPE.PurchaseAddition:
                                        case VTTYPE.PurchaseExchange:
                                            {
                                                // The purchase overrides apply only when the row has
                                                // a nonzero VAT value and a readable tax code.
                                                if (lstBody[i].Sales.ScreenData[j].Value != decimal.Zero && iTaxCodeCol != -1 && lstBody[i].BodyExtra!=null &&lstBody[i].BodyExtra.Length>iTaxCodeCol)
                                                {
                                                    // bVatPurchase is true for both reverse-charge tax
                                                    // types. It moves only the book side to the sales
                                                    // VAT preference and keeps the VAT out of the row
                                                    // total by setting AddToNet to 0.
                                                    bool bVatPurchase = iTaxType == (int)TaxType.ReverseCharge || iTaxType == (int)TaxType.RCM;
                                                    int iVATGroup = 0;

                                                    // The item column index must be above 0 for the tax
                                                    // category to be read, so an item column at index 0
                                                    // counts as absent and iVATGroup stays 0.
                                                    if (m_iItemCol > 0)
                                                    {
                                                        // The tax category comes from the Item master of the
                                                        // current record. A missing or empty value leaves
                                                        // iVATGroup at 0.
                                                        object objVATGroup = grdBody.GetMandatoryValues("Item", iLoopRecord, "TaxCategory");
                                                        // A category that is present has to be numeric text,
                                                        // because Convert.ToInt32 throws on anything else.
                                                        if (objVATGroup != null && !string.IsNullOrEmpty(Convert.ToString(objVATGroup)))
                                                        {
                                                            iVATGroup = Convert.ToInt32(objVATGroup);
                                                        }
                                                    }

                                                    // These checks run in order, so a later match
                                                    // overrides the accounts set by an earlier one.
                                                    // InputExempt runs last and always clears both
                                                    // accounts.
                                                    if (bVatPurchase)
                                                    {
                                                        objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                                        objColProp.AddToNet = 0;
                                                    }
                                                    if (iTaxType == (int)Transactions.DataStructs.TaxType.ProportionateInput)
                                                    {
                                                        // ProportionateInput sends the code side to the
                                                        // proportionate expense account held in LocalPref,
                                                        // and the book side to the sales VAT preference,
                                                        // keeping the VAT out of the row total.
                                                        objColProp.Account1 = GlobalPref.LocalPref.ProportionateExpenseAccount;
                                                        objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                                        objColProp.AddToNet = 0;
                                                    }
                                                    // For items in the NonResidence VAT group, the
                                                    // item's VAT expense account replaces only the code
                                                    // side. The book side keeps whatever the earlier
                                                    // checks chose.
                                                    if (iVATGroup == (int)TaxVATGroup.NonResidence)
                                                    {
                                                        int iVATExpenseAC = 0;
                                                        // A missing VAT expense account gives 0 here, which
                                                        // then counts as "no account" when the amounts are
                                                        // posted.
                                                        object objVATExpenseAC = grdBody.GetMandatoryValues(m_iItemCol, "VATExpenseAccount");
                                                        if (objVATExpenseAC != null && !string.IsNullOrEmpty(Convert.ToString(objVATExpenseAC)))
                                                        {
                                                            iVATExpenseAC = Convert.ToInt32(objVATExpenseAC);
                                                        }
                                                        objColProp.Account1 = iVATExpenseAC;
                                                    }

                                                    if (iTaxType == (int)Transactions.DataStructs.TaxType.InputExempt)
                                                    {
                                                        objColProp.Account1 = 0;
                                                        objColProp.Account2 = 0;
                                                    }
                                                }
                                                break;
                                            } 

                                        // Credit notes, debit notes and every type not listed keep
                                        // the configured VAT accounts that were restored at the
                                        // start of this block.
                                        case VTTYPE.CreditNote:
                                        case VTTYPE.DebitNote:
                                            break;

                                        default:
                                            break;
                                    }
                                }
                                #endregion //Vat Calculation end

                                // AddToNet 0 adds the column value to the row, 1 subtracts it, and
                                // any other value takes it out of the row and posts it to the
                                // configured accounts. A side stays on the row when its account is
                                // unset (0 or less) or equals the row's own account. Otherwise
                                // bCode or bBook stays false and a separate AC row carries that
                                // side.
                                switch (objColProp.AddToNet)
                                {
                                    // For example, a row whose code side is 1000 with a VAT value
                                    // of 50 and no Account1 becomes 1050, and bCode stays true. If
                                    // Account1 were some other account, the row would stay at 1000
                                    // and an AC row would carry the 50 instead.
                                    case 0:
                                        if (objColProp.Account1 <= 0 || objColProp.Account1 == lstBody[i].Code)
                                        {
                                            if (lstBody[i].Sales.ScreenData != null && lstBody[i].Sales.ScreenData.Length > j)
                                            {
                                                // The value is read only when ScreenData has an
                                                // entry at j. A shorter array adds nothing, but the
                                                // side is still marked as kept on the row, so no AC
                                                // row is made for it.
                                                testNumber = lstBody[i].Sales.ScreenData[j].Value;
                                                // Rounding is applied only to values entered in base
                                                // currency, and only when ROUNDOFF is on.
                                                if (bValueInBase && ROUNDOFF)
                                                {
                                                    testNumber = FConvert.RoundOff(testNumber, m_dGeneralRoundOff, RoundingType.Normal);
                                                }
                                                // OriginalAmounts[0] pairs with Code and
                                                // OriginalAmounts[1] with Book throughout this
                                                // method; Amounts holds the same two sides after
                                                // conversion with the exchange rate.
                                                lstBody[i].OriginalAmounts[0] += testNumber;
                                            }
                                            bCode = true;
                                        }
                                        if (objColProp.Account2 <= 0 || objColProp.Account2 == lstBody[i].Book)
                                        {
                                            if (lstBody[i].Sales.ScreenData != null && lstBody[i].Sales.ScreenData.Length > j)
                                            {
                                                testNumber = lstBody[i].Sales.ScreenData[j].Value;
                                                if (bValueInBase && ROUNDOFF)
                                                {
                                                    testNumber = FConvert.RoundOff(testNumber, m_dGeneralRoundOff, RoundingType.Normal);
                                                }
                                                lstBody[i].OriginalAmounts[1] += testNumber;
                                            }
                                            bBook = true;
                                        }
                                        break;

                                    // For example, a discount column of 20 on a row of 1000, with
                                    // no separate account, leaves that side of the row at 980.
                                    // With a separate account the row stays at 1000 and the AC row
                                    // carries -20.
                                    case 1:
                                        if (objColProp.Account1 <= 0 || objColProp.Account1 == lstBody[i].Code)
                                        {
                                            if (lstBody[i].Sales.ScreenData != null && lstBody[i].Sales.ScreenData.Length > j)
                                            {
                                                testNumber = lstBody[i].Sales.ScreenData[j].Value;
                                                if (bValueInBase && ROUNDOFF)
                                                {
                                                    testNumber = FConvert.RoundOff(testNumber, m_dGeneralRoundOff, RoundingType.Normal);
                                                }
                                                lstBody[i].OriginalAmounts[0] -= testNumber;
                                            }

                                            bCode = true;
                                        }
                                        if (objColProp.Account2 <= 0 || objColProp.Account2 == lstBody[i].Book)
                                        {
                                            if (lstBody[i].Sales.ScreenData != null && lstBody[i].Sales.ScreenData.Length > j)
                                            {
                                                testNumber = lstBody[i].Sales.ScreenData[j].Value;
                                                if (bValueInBase && ROUNDOFF)
                                                {
                                                    testNumber = FConvert.RoundOff(testNumber, m_dGeneralRoundOff, RoundingType.Normal);
                                                }
                                                lstBody[i].OriginalAmounts[1] -= testNumber;
                                            }
                                            bBook = true;
                                        }
                                        break;

                                    // For example, AddToNet 2 with Account1 set and a value of 15
                                    // takes the code side of a 1000 row down to 985, and the AC
                                    // row below carries the 15. Unlike cases 0 and 1, this case
                                    // never rounds the value.
                                    default:
                                        // In the default case the value is subtracted from the row
                                        // on each side that has its own account, and that side is
                                        // posted to an extra row. A side without an account stays
                                        // on the row and gets no extra row.
                                        if (objColProp.Account1 > 0)
                                        {
                                            if (lstBody[i].Sales.ScreenData != null && lstBody[i].Sales.ScreenData.Length > j)
                                                lstBody[i].OriginalAmounts[0] -= lstBody[i].Sales.ScreenData[j].Value;
                                            bCode = false;
                                        }
                                        else
                                            bCode = true;

                                        if (objColProp.Account2 > 0)
                                        {
                                            if (lstBody[i].Sales.ScreenData != null && lstBody[i].Sales.ScreenData.Length > j)
                                                lstBody[i].OriginalAmounts[1] -= lstBody[i].Sales.ScreenData[j].Value;
                                            bBook = false;
                                        }
                                        else
                                            bBook = true;
                                        break;
                                }

                                // An extra AC row is built for each side that did not stay on the
                                // source row. A side that did stay takes the source row's account
                                // and type, so the code and book type lists stay parallel to the
                                // body.
                                if (!bCode || !bBook)
                                {
                                    // The AC row starts with no accounts. Its Code and Book are
                                    // filled either from the column accounts, for the sides that
                                    // left the row, or from the source row by the fallback below.
                                    TransBody objExtraBody = new TransBody();
                                    objExtraBody.RowType = _RowType.AC;
                                    if (!bCode)
                                    {
                                        objExtraBody.Code = objColProp.Account1;
                                        // The sign is flipped for AddToNet 1, so the extra row
                                        // mirrors the amount subtracted from the source row.
                                        objExtraBody.OriginalAmounts[0] = lstBody[i].Sales.ScreenData[j].Value * (objColProp.AddToNet == 1 ? -1 : 1);
                                        // For base-currency values the base amount is set
                                        // directly. Later steps recompute Amounts for AC rows only
                                        // while they are still zero, so this value is kept and not
                                        // multiplied by the rate.
                                        if (bValueInBase)
                                        {
                                            objExtraBody.Amounts[0] = lstBody[i].Sales.ScreenData[j].Value;
                                        }
                                        lstExtraCodeTypes.Add(objColProp.Account1Type);
                                    }
                                    if (!bBook)
                                    {
                                        objExtraBody.Book = objColProp.Account2;
                                        objExtraBody.OriginalAmounts[1] = lstBody[i].Sales.ScreenData[j].Value * (objColProp.AddToNet == 1 ? -1 : 1);
                                        if (bValueInBase)
                                        {
                                            objExtraBody.Amounts[1] = lstBody[i].Sales.ScreenData[j].Value;
                                        }
                                        lstExtraBookTypes.Add(objColProp.Account2Type);
                                    }

                                    // The type is added only when the account falls back to the
                                    // source row. A side with its own account already added its
                                    // type above, so exactly one code type and one book type is
                                    // added per extra row.
                                    if (objExtraBody.Code <= 0)
                                    {
                                        objExtraBody.Code = lstBody[i].Code;
                                        lstExtraCodeTypes.Add(m_lstCodeTypes[i]);
                                    }
                                    if (objExtraBody.Book <= 0)
                                    {
                                        objExtraBody.Book = lstBody[i].Book;
                                        lstExtraBookTypes.Add(m_lstBookTypes[i]);
                                    }

                                    // The AC row takes the source row's asset tag, inventory tag
                                    // and analysis tags, so postings made from the row carry the
                                    // same tags as the row itself.
                                    objExtraBody.FATag = lstBody[i].FATag;
                                    objExtraBody.InvTag = lstBody[i].InvTag;
                                    objExtraBody.Tags = lstBody[i].Tags;

                                    // SuspendFA is copied to the extra row only when some loaded
                                    // data is marked UseForCalculation.
                                    if (m_lstLoadedData.Where(d => d.UseForCalculation).ToArray().Length != 0)
                                        objExtraBody.Flags.SuspendFA = lstBody[i].Flags.SuspendFA;

                                    // Currency and rate are copied so the later base-currency
                                    // passes convert this AC row at its source row's rate.
                                    objExtraBody.CurrencyId = lstBody[i].CurrencyId;
                                    objExtraBody.ExchangeRate = lstBody[i].ExchangeRate;
                                    // ScreenValueInBase tells the net calculation not to round
                                    // this row's original amounts, because its base amount was
                                    // already set from the screen value.
                                    objExtraBody.Flags.ScreenValueInBase = bValueInBase;
                                    lstExtraBody.Add(objExtraBody);
                                }
                                // The base-currency flag is written back because a branch above
                                // may have changed the shared column properties.
                                objColProp.ValueInBaseCurrency = bValueInBase;

                                if (j == iVatCol2)
                                {
                                    objColProp.Account1 = iVatConfig1AC;
                                    objColProp.Account2 = iVatConfig2AC;
                                    objColProp.AddToNet = bAdd;
                                }
                            } // For Different Screen Columns

                            // Void rows are left out of the invoice total.
                            if (!lstBody[i].Flags.Void)
                                dInvoiceTotal += lstBody[i].OriginalAmounts[1];
                            #endregion //Sales Case
                        } // If m_bSalesType

                        // Layout columns are posted for every Details, FA and Total row, sales or
                        // not. Inside, the VAT rules pick accounts by voucher type, and the amount
                        // joins the row itself only for sales types.
                        for (int j = 0; j < m_lstLayoutColIndex.Count; j++)
                        {
                            objColProp = grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties;

                            // Only layout columns with DataTypeId 6 that are flagged PostToAccount
                            // are posted. AC rows are skipped so generated rows are never posted
                            // again.
                            if (objColProp.DataTypeId == 6 && lstBody[i].RowType != _RowType.AC && objColProp.PostToAccount)
                            {
                                bCode = false;
                                bBook = false;
                                decimal dAmount = 0;
                            #region Simple Posting
                                // An empty or zero default means the stored value is read from
                                // BodyExtra by field name. Any other default is a formula
                                // evaluated for the current record. A missing entry leaves the
                                // amount at 0.
                                if (string.IsNullOrEmpty(objColProp.DefaultValue) ||
                                    objColProp.DefaultValue == "0" || objColProp.DefaultValue == "0.00")
                                {
                                    // The first BodyExtra entry whose Name equals the column's
                                    // field name supplies the amount. Convert.ToDecimal turns a
                                    // null Tag into 0, and text that is not a number makes it
                                    // throw.
                                    if (lstBody[i].BodyExtra != null)
                                    {
                                        IdNamePair[] idBodyExtra =
                                            lstBody[i].BodyExtra.Where(p => p.Name == objColProp.FieldName).ToArray();
                                        if (idBodyExtra.Length != 0)
                                            dAmount = Convert.ToDecimal(idBodyExtra[0].Tag);
                                    }
                                }
                                else
                                {
                                    dAmount = EvaluateBodyFormula(objColProp.DefaultValue, iLoopRecord);
                                }

                                // itype holds the tax type read from the tax code column. It stays
                                // 0 when the column or the row's entry is missing, and every
                                // voucher-type branch below reads it.
                                int itype = 0;
                                // For the VAT column the accounts are chosen by voucher type, by
                                // the row's account types and by the tax code. A missing tax code
                                // column, or a row without a tax code entry, leaves itype at 0.
                                if (j == iVatCol2)
                                {
                                    if (iTaxCodeCol >= 0 && lstBody[i].BodyExtra != null && lstBody[i].BodyExtra.Length > iTaxCodeCol)
                                    {
                                        itype = Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag);
                                        if (itype == (int)TaxType.Exempt || itype == (int)TaxType.ZeroRated)
                                        {
                                            dAmount = decimal.Zero;
                                        }
                                    }
                                    // Payments and receipts start from no accounts and build them
                                    // from the tax type and the row's code and book types. Later
                                    // checks overwrite earlier ones, and InputExempt clears both
                                    // accounts at the end.
                                    if (enmVoucherType == VTTYPE.Payment || enmVoucherType == VTTYPE.Receipt)
                                    {
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        if (lstBody[i].BodyExtra != null && lstBody[i].BodyExtra.Length > iTaxCodeCol && (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM))
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                            objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                        }

                                        // When the row's code account is a debtor or
                                        // UNREALISEDGAIN type, the VAT book side goes to the row's
                                        // own code account and the code side to the
                                        // VAT_Rounding_Account preference.
                                        if ((m_lstCodeTypes[i] == AccountTypes.Debtors) || (m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN))
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        else if (m_lstCodeTypes[i] == AccountTypes.Creditors)
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        else if (m_lstCodeTypes[i] == AccountTypes.FixedAssets)
                                        {
                                            // Fixed-asset rows post VAT between two preference
                                            // accounts and never touch the row's own account.
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                        }
                                        else if (m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.Bank)
                                        {
                                            // Cash and bank rows change accounts only when the
                                            // book type is a debtor, creditor or expenditure
                                            // account. Otherwise both stay 0, which keeps both
                                            // sides on the source row and creates no AC row.
                                            if (m_lstBookTypes[i] == AccountTypes.Debtors || m_lstBookTypes[i] == AccountTypes.Creditors || m_lstBookTypes[i] == AccountTypes.EXPENDITURE)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                                objColProp.Account2 = lstBody[i].Code;
                                            }
                                        }
                                        if (itype == (int)Transactions.DataStructs.TaxType.InputExempt)
                                        {
                                            objColProp.Account1 = 0;
                                            objColProp.Account2 = 0;
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.Sales)
                                    {
                                        // Sales vouchers start from the configured book account
                                        // and leave Account1 as it stood after the last reset or
                                        // formula.
                                        objColProp.Account2 = iVatConfig2AC;
                                        // A negative row amount on a sales voucher switches the
                                        // VAT posting to the preference accounts.
                                        if (lstBody[i].OrigAmount < decimal.Zero)
                                        {
                                            objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);

                                        }
                                        // For party-type rows the VAT book side posts to the row's
                                        // own code account.
                                        if (m_lstCodeTypes[i] == AccountTypes.Debtors || m_lstCodeTypes[i] == AccountTypes.Creditors || m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN)
                                        {
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        if (m_lstCodeTypes[i] == AccountTypes.Cash)
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                        }
                                        if (itype == (int)Transactions.DataStructs.TaxType.InputExempt)
                                        {
                                            objColProp.Account1 = 0;
                                            objColProp.Account2 = 0;
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.CreditNote)
                                    {
                                        // Credit notes follow the sales pattern. For a negative
                                        // row amount, a debtor row with reverse charge changes
                                        // only the code side, and every other row moves both sides
                                        // to preference accounts.
                                        objColProp.Account2 = iVatConfig2AC;
                                        if (lstBody[i].OrigAmount < decimal.Zero)
                                        {
                                            if (m_lstCodeTypes[i] == AccountTypes.Debtors && itype == (int)TaxType.ReverseCharge)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                            else
                                            {
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                            }
                                        }
                                        // For this wide set of account types the book side then
                                        // goes to the row's own code account, replacing whatever
                                        // the negative-amount check put there.
                                        if (m_lstCodeTypes[i] == AccountTypes.Debtors || m_lstCodeTypes[i] == AccountTypes.Creditors || m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg
                                            || m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN || m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS || m_lstCodeTypes[i] == AccountTypes.Customers || m_lstCodeTypes[i] == AccountTypes.Suppliers
                                            || m_lstCodeTypes[i] == AccountTypes.Bank || m_lstCodeTypes[i] == AccountTypes.PDC || m_lstCodeTypes[i] == AccountTypes.Purchase || m_lstCodeTypes[i] == AccountTypes.Sales)
                                        {
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        if (itype == (int)Transactions.DataStructs.TaxType.InputExempt)
                                        {
                                            objColProp.Account1 = 0;
                                            objColProp.Account2 = 0;
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.DebitNote)
                                    {
                                        // Debit notes mirror the credit note rules, with
                                        // UNREALISEDGAIN in place of debtors for the
                                        // reverse-charge case.
                                        objColProp.Account2 = iVatConfig2AC;
                                        if (lstBody[i].OrigAmount < decimal.Zero)
                                        {
                                            if (m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN && itype == (int)TaxType.ReverseCharge)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                            }
                                            else
                                            {
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                        }
                                        if (m_lstCodeTypes[i] == AccountTypes.Debtors || m_lstCodeTypes[i] == AccountTypes.Creditors || m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN
                                            || m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS || m_lstCodeTypes[i] == AccountTypes.Customers
                                            || m_lstCodeTypes[i] == AccountTypes.Suppliers || m_lstCodeTypes[i] == AccountTypes.Bank || m_lstCodeTypes[i] == AccountTypes.PDC
                                            || m_lstCodeTypes[i] == AccountTypes.Purchase || m_lstCodeTypes[i] == AccountTypes.Sales || m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg)
                                        {
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        if (itype == (int)Transactions.DataStructs.TaxType.InputExempt)
                                        {
                                            objColProp.Account1 = 0;
                                            objColProp.Account2 = 0;
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.PurchaseEntry)
                                    {
                                        // Purchase entries start with no accounts. Cash, bank and
                                        // UNREALISEDLOSS code types go through the sign-based
                                        // rules, debtors and creditors through their own branches,
                                        // and other types except PDC through the last branch.
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        if (m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.Bank || m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS)
                                        {
                                            // In purchase entries the sign of Amounts[0] decides
                                            // both the accounts and whether dAmount is negated.
                                            // The amount is negated for rows with a negative
                                            // amount, so VAT always posts in the direction of the
                                            // row.
                                            if (m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS && lstBody[i].Amounts[0] > decimal.Zero)
                                            {
                                                if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                                {
                                                    // For reverse charge, the first other Details row
                                                    // with a negative amount gives the book account.
                                                    for (int k = 0; k < lstBody.Count; k++)
                                                    {
                                                        // The search skips the row itself and any row that
                                                        // is not a Details row, and stops at the first one
                                                        // with a negative amount. Without such a row both
                                                        // accounts stay 0.
                                                        if (k != i && lstBody[k].RowType == _RowType.Details && lstBody[k].Amounts[0] < decimal.Zero)
                                                        {
                                                            objColProp.Account1 = lstBody[i].Code;
                                                            objColProp.Account2 = lstBody[k].Code;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    objColProp.Account2 = lstBody[i].Code;
                                                    objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                }
                                            }
                                            else if (m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN && lstBody[i].Amounts[0] < decimal.Zero)
                                            {
                                                objColProp.Account2 = lstBody[i].Code;
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                            else
                                            {
                                                // A negative UNREALISEDLOSS row with a
                                                // reverse-charge tax type posts no VAT amount,
                                                // though the accounts are still chosen just below.
                                                if (m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS && lstBody[i].Amounts[0] < decimal.Zero)
                                                {
                                                    if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                                    {
                                                        dAmount = decimal.Zero;
                                                    }
                                                }
                                                // A negative row posts VAT to the input VAT
                                                // preference and any other row to the rounding
                                                // preference. The book side is the rounding
                                                // preference for UNREALISEDLOSS rows and the
                                                // purchase VAT preference for the rest.
                                                objColProp.Account1 = lstBody[i].Amounts[0] < decimal.Zero ?
                                                    GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT) :
                                                    GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                objColProp.Account2 = m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS ?
                                                    GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account) :
                                                    GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountPurchase);
                                            }
                                            if (lstBody[i].Amounts[0] < decimal.Zero)
                                            {
                                                dAmount *= -1;
                                            }
                                        }
                                        else if (m_lstCodeTypes[i] == AccountTypes.Debtors)
                                        {
                                            // Debtor rows with a reverse-charge tax type post
                                            // nothing. Other debtor rows use the row's code as the
                                            // book side and pick the code side by the sign of the
                                            // row.
                                            if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                                dAmount = decimal.Zero;
                                            else
                                            {
                                                objColProp.Account2 = lstBody[i].Code;
                                                if (lstBody[i].Amounts[0] < decimal.Zero)
                                                {
                                                    dAmount *= -1;
                                                    objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                }
                                                else
                                                {
                                                    objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                                }
                                            }
                                        }
                                        else if (m_lstCodeTypes[i] == AccountTypes.Creditors)
                                        {
                                            // Creditor rows always use the row's code as the book
                                            // side. A positive row posts to the rounding
                                            // preference; any other row posts to input VAT with
                                            // the amount negated.
                                            objColProp.Account2 = lstBody[i].Code;
                                            if (lstBody[i].Amounts[0] > decimal.Zero)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                            else
                                            {
                                                dAmount *= -1;
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                            }
                                        }
                                        else if (m_lstCodeTypes[i] != AccountTypes.UNREALISEDLOSS && m_lstCodeTypes[i] != AccountTypes.Creditors && m_lstCodeTypes[i] != AccountTypes.PDC)
                                        {
                                            // Other code types post nothing for reverse-charge tax
                                            // types. PDC rows match none of these branches and
                                            // keep both accounts at 0.
                                            if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                            {
                                                dAmount = decimal.Zero;
                                            }
                                            else
                                            {
                                                if (itype == (int)TaxType.RCM || itype == (int)TaxType.ReverseCharge)
                                                {
                                                    objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                    objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                                    objColProp.AddToNet = 0;
                                                }
                                                else
                                                {
                                                    // Otherwise the code side is input VAT for a
                                                    // negative row and the rounding preference for any
                                                    // other, and the book side is the row's own code.
                                                    objColProp.Account1 = lstBody[i].Amounts[0] < decimal.Zero ? 
                                                        GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT) :
                                                        GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                    objColProp.Account2 = lstBody[i].Code;
                                                }
                                                if (lstBody[i].Amounts[0] < decimal.Zero)
                                                {
                                                    dAmount *= -1;
                                                }
                                            }
                                        }
                                        if (itype == (int)Transactions.DataStructs.TaxType.InputExempt)
                                        {
                                            objColProp.Account1 = 0;
                                            objColProp.Account2 = 0;
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.SalesEntry)
                                    {
                                        // Sales entries start with no accounts. Reverse charge,
                                        // then the bcValidation flag, then RCM with a nonzero
                                        // value, and last the static_RowCount check each overwrite
                                        // what came before.
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        if (itype == (int)TaxType.ReverseCharge )
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        else if (bcValidation==true)
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            objColProp.Account2 = lstBody[i].Code;
                                        }
                                        // The RCM rule needs a readable tax code and a nonzero
                                        // ScreenData value at index j.
                                        if (lstBody[i].BodyExtra!=null && lstBody[i].BodyExtra.Length > iTaxCodeCol && lstBody[i].Sales.ScreenData[j].Value != decimal.Zero && iTaxCodeCol != -1)
                                        {
                                            if (itype == (int)TaxType.RCM)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                                // The book side is the row's own code when
                                                // bcValidation is set, and the sales VAT preference
                                                // otherwise.
                                                objColProp.Account2 = bcValidation ? lstBody[i].Code :GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                            }
                                        }
                                        // When static_RowCount is positive, the second row (i ==
                                        // 1) posts to the reverse-charge VAT account on the code
                                        // side only.
                                        if (static_RowCount > 0 && i == 1)
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_on_reverse_charge);
                                            objColProp.Account2 = 0;
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.SalesReturn)
                                    {
                                        // Sales returns start with no accounts. With a cash or
                                        // bank first row, debtor, creditor or expenditure book
                                        // types post nothing on the configured book account, and
                                        // reverse charge then moves both sides to preference
                                        // accounts.
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        // Sales and purchase returns choose accounts from the book
                                        // type of the first row, so the whole voucher follows that
                                        // row.
                                        if (m_lstBookTypes[0] == AccountTypes.Cash || m_lstBookTypes[0] == AccountTypes.Bank)
                                        {
                                            if (m_lstBookTypes[i] == AccountTypes.Debtors || m_lstBookTypes[i] == AccountTypes.Creditors || m_lstBookTypes[i] == AccountTypes.EXPENDITURE)
                                            {
                                                objColProp.Account2 = iVatConfig2AC;
                                                dAmount = decimal.Zero;
                                            }
                                            if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                            }
                                        }
                                        else if (m_lstBookTypes[0] == AccountTypes.UNREALISEDLOSS || m_lstBookTypes[0] == AccountTypes.Creditors)
                                        {
                                            // With an UNREALISEDLOSS or creditor first row, party
                                            // and expenditure code types post nothing on the
                                            // configured code account, and reverse charge posts
                                            // only the book side, to the sales VAT preference.
                                            if (m_lstCodeTypes[i] == AccountTypes.Debtors || m_lstCodeTypes[i] == AccountTypes.Creditors || m_lstCodeTypes[i] == AccountTypes.EXPENDITURE)
                                            {
                                                objColProp.Account1 = iVatConfig1AC;
                                                dAmount = decimal.Zero;
                                            }
                                            if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                            {
                                                objColProp.Account1 = 0;
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                            }
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.PurchaseReturn)
                                    {
                                        // Purchase returns clear the amount for cash and bank rows
                                        // when the first row's book type is UNREALISEDLOSS or a
                                        // creditor, and send reverse-charge rows to the input and
                                        // sales VAT preferences.
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        if (m_lstBookTypes[0] == AccountTypes.UNREALISEDLOSS || m_lstBookTypes[0] == AccountTypes.Creditors)
                                        {
                                            if (m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.Bank)
                                            {
                                                dAmount = decimal.Zero;
                                            }
                                        }
                                        if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                        {
                                            objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.InputVAT);
                                            objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.ProductionPlaning)
                                    {
                                        // Production planning picks accounts from the first row's
                                        // book type and the current row's code type. Each pair of
                                        // types maps to one fixed combination of preference
                                        // accounts, configured accounts or 0.
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        {
                                            if (m_lstBookTypes[0] == AccountTypes.Debtors ||
                                               m_lstBookTypes[0] == AccountTypes.Creditors)
                                            {
                                                if (m_lstCodeTypes[i] == AccountTypes.Debtors ||
                                                    m_lstCodeTypes[i] == AccountTypes.Creditors ||
                                                    m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg ||
                                                    m_lstCodeTypes[i] == AccountTypes.Cash ||
                                                    m_lstCodeTypes[i] == AccountTypes.Bank ||
                                                    m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN ||
                                                    m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS)
                                                {
                                                    objColProp.Account1 = 0;
                                                    objColProp.Account2 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VAT_Rounding_Account);
                                                }
                                                else if (m_lstCodeTypes[i] == AccountTypes.FixedAssets ||
                                                    m_lstCodeTypes[i] == AccountTypes.Stock_In_Hand)
                                                {
                                                    objColProp.Account1 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VAT_Rounding_Account);
                                                    objColProp.Account2 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VATonSalesAccountSales);
                                                }
                                            }
                                            else if (m_lstBookTypes[0] == AccountTypes.Cash ||
                                                     m_lstBookTypes[0] == AccountTypes.Bank ||
                                                     m_lstBookTypes[0] == AccountTypes.UNREALISEDGAIN)
                                            {
                                                if (m_lstCodeTypes[i] == AccountTypes.Debtors ||
                                                    m_lstCodeTypes[i] == AccountTypes.Creditors ||
                                                    m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg ||
                                                    m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN ||
                                                    m_lstCodeTypes[i] == AccountTypes.Cash ||
                                                    m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS ||
                                                    m_lstCodeTypes[i] == AccountTypes.Bank)
                                                {
                                                    objColProp.Account1 = 0;
                                                    objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences,
                                                                                              PreferenceCategories.Int_Financial,
                                                                                              (int)Financialvariable.VATonSalesAccountSales);
                                                }
                                                else if (m_lstCodeTypes[i] == AccountTypes.FixedAssets ||
                                                    m_lstCodeTypes[i] == AccountTypes.Stock_In_Hand)
                                                {
                                                    objColProp.Account1 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VATonSalesAccountSales);
                                                    objColProp.Account2 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VAT_Rounding_Account);
                                                }
                                            }
                                            else if (m_lstBookTypes[0] == AccountTypes.UNREALISEDLOSS ||
                                                     m_lstBookTypes[0] == AccountTypes.UNREALISEDGAIN)
                                            {
                                                if (m_lstCodeTypes[i] == AccountTypes.Debtors ||
                                                    m_lstCodeTypes[i] == AccountTypes.Creditors ||
                                                    m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg ||
                                                    m_lstCodeTypes[i] == AccountTypes.Cash ||
                                                    m_lstCodeTypes[i] == AccountTypes.Bank ||
                                                    m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN ||
                                                    m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS)
                                                {
                                                    // Here the configured code account is used and the
                                                    // book side stays on the row.
                                                    objColProp.Account1 = iVatConfig1AC;
                                                    objColProp.Account2 = 0;
                                                }
                                                else if (m_lstCodeTypes[i] == AccountTypes.FixedAssets)
                                                {
                                                    objColProp.Account1 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VAT_Rounding_Account);
                                                    objColProp.Account2 = iVatConfig2AC;
                                                }
                                                else if (m_lstCodeTypes[i] == AccountTypes.Stock_In_Hand)
                                                {
                                                    objColProp.Account1 = iVatConfig1AC;
                                                    objColProp.Account2 =
                                                        GlobalPref.GetValue(GlobalPref.Preferences,
                                                                            PreferenceCategories.Int_Financial,
                                                                            (int)Financialvariable.VAT_Rounding_Account);
                                                }
                                                // Reverse charge in this branch clears both
                                                // accounts, so the VAT stays on the row, and the
                                                // block after this branch also zeroes its amount.
                                                if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                                {
                                                    objColProp.Account1 = 0;
                                                    objColProp.Account2 = 0;
                                                }
                                            }
                                        }
                                        // In production planning, reverse-charge and RCM rows post
                                        // no VAT amount, whatever accounts were chosen above.
                                        if (iTaxCodeCol >= 0 && lstBody[i].BodyExtra != null && lstBody[i].BodyExtra.Length > iTaxCodeCol)
                                        {
                                            itype = Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag);
                                            if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                            {
                                                dAmount = decimal.Zero;
                                            }
                                        }
                                    }
                                    else if (enmVoucherType == VTTYPE.Journal)
                                    {
                                        // Journals pick accounts from the first row's book type
                                        // and the row's code type in the same way, using the
                                        // non-inventory sales VAT preference where production
                                        // planning uses the sales VAT preference.
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                        if (m_lstBookTypes[0] == AccountTypes.Debtors)
                                        {
                                            if (m_lstCodeTypes[i] == AccountTypes.Debtors)
                                            {
                                                objColProp.Account1 = 0;
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                            else if (m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.Bank)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.Vat_on_Non_Inventory_Sales);
                                            }
                                        }
                                        else if (m_lstBookTypes[0] == AccountTypes.Cash || m_lstBookTypes[0] == AccountTypes.Bank || m_lstBookTypes[0] == AccountTypes.UNREALISEDGAIN)
                                        {
                                            if (m_lstCodeTypes[i] == AccountTypes.Debtors || m_lstCodeTypes[i] == AccountTypes.Creditors || m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg ||
                                                m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN || m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS || m_lstCodeTypes[i] == AccountTypes.Bank)
                                            {
                                                objColProp.Account1 = 0;
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                            else if (m_lstCodeTypes[i] == AccountTypes.FixedAssets || m_lstCodeTypes[i] == AccountTypes.Stock_In_Hand)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.Vat_on_Non_Inventory_Sales);
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                        }
                                        else if (m_lstBookTypes[0] == AccountTypes.UNREALISEDLOSS || m_lstBookTypes[0] == AccountTypes.UNREALISEDGAIN)
                                        {
                                            if (m_lstCodeTypes[i] == AccountTypes.Debtors || m_lstCodeTypes[i] == AccountTypes.Creditors || m_lstCodeTypes[i] == AccountTypes.LiabilitiesClrg ||
                                                m_lstCodeTypes[i] == AccountTypes.UNREALISEDGAIN || m_lstCodeTypes[i] == AccountTypes.Cash || m_lstCodeTypes[i] == AccountTypes.UNREALISEDLOSS || m_lstCodeTypes[i] == AccountTypes.Bank)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.Vat_on_Non_Inventory_Sales);
                                                objColProp.Account2 = 0;
                                            }
                                            else if (m_lstCodeTypes[i] == AccountTypes.FixedAssets)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.Vat_on_Non_Inventory_Sales);
                                            }
                                            else if (m_lstCodeTypes[i] == AccountTypes.Stock_In_Hand)
                                            {
                                                objColProp.Account1 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.Vat_on_Non_Inventory_Sales);
                                                objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VAT_Rounding_Account);
                                            }
                                            // Reverse-charge rows in this branch keep both sides
                                            // on the row.
                                            if (itype == (int)TaxType.ReverseCharge || itype == (int)TaxType.RCM)
                                            {
                                                objColProp.Account1 = 0;
                                                objColProp.Account2 = 0;
                                            }
                                        }
                                    }

                                }
            #endregion

                                // Only sales-type vouchers add the amount into the row itself.
                                // Other vouchers carry it only on the extra AC row.
                                if (objColProp.Account1 <= 0 || objColProp.Account1 == lstBody[i].Code)
                                {
                                    // For non-sales vouchers the side is marked as kept on the row
                                    // without adding the amount, so nothing is posted for it.
                                    if (m_bSalesType)
                                    {
                                        lstBody[i].OriginalAmounts[0] += dAmount;
                                    }

                                    bCode = true;
                                }
                                if (objColProp.Account2 <= 0 || objColProp.Account2 == lstBody[i].Book)
                                {
                                    if (m_bSalesType)
                                    {
                                        lstBody[i].OriginalAmounts[1] += dAmount;
                                    }
                                    bBook = true;
                                }

                                if (!bCode || !bBook)
                                {
                                    TransBody objExtraBody = new TransBody();
                                    objExtraBody.RowType = _RowType.AC;
                                    // For non-sales detailed posting both sides get the amount
                                    // first. The side-specific assignments below then overwrite
                                    // them.
                                    if (m_bSalesType == false && m_objVoucherSettings.Misc.DetailedPosting)
                                    {
                                        // This is added for the Simple posting voucher issue
                                        objExtraBody.OriginalAmounts[0] = dAmount;
                                        objExtraBody.OriginalAmounts[1] = dAmount;
                                    }
                                    if (!bCode)
                                    {
                                        // A side with its own account takes the amount and the
                                        // column's account type. A kept side gets an amount only
                                        // from the non-sales pre-fill above; for sales types it
                                        // gets none, since the row already holds that amount.
                                        objExtraBody.Code = objColProp.Account1;
                                        objExtraBody.OriginalAmounts[0] = dAmount;
                                        lstExtraCodeTypes.Add(objColProp.Account1Type);
                                    }

                                    if (!bBook)
                                    {
                                        objExtraBody.Book = objColProp.Account2;
                                        objExtraBody.OriginalAmounts[1] = dAmount;
                                        lstExtraBookTypes.Add(objColProp.Account2Type);
                                    }
                                    if (objExtraBody.Code <= 0)
                                    {
                                        objExtraBody.Code = lstBody[i].Code;
                                        lstExtraCodeTypes.Add(m_lstCodeTypes[i]);
                                    }
                                    if (objExtraBody.Book <= 0)
                                    {
                                        objExtraBody.Book = lstBody[i].Book;
                                        lstExtraBookTypes.Add(m_lstBookTypes[i]);
                                    }

                                    objExtraBody.FATag = lstBody[i].FATag;
                                    objExtraBody.InvTag = lstBody[i].InvTag;
                                    objExtraBody.Tags = lstBody[i].Tags;
                                    objExtraBody.CurrencyId = lstBody[i].CurrencyId;
                                    objExtraBody.ExchangeRate = lstBody[i].ExchangeRate;
                                    // The exchange rate is copied before this multiplication, so
                                    // any base amount already on the new row is scaled by the
                                    // row's rate.
                                    objExtraBody.Amounts[0] *= objExtraBody.ExchangeRate;
                                    objExtraBody.Amounts[1] *= objExtraBody.ExchangeRate;
                                    lstExtraBody.Add(objExtraBody);
                                }

                                // The VAT column accounts are set back to the saved configuration
                                // so the next row starts from the same setup.
                                if (j == iVatCol2)
                                {
                                    objColProp.Account1 = iVatConfig1AC;
                                    objColProp.Account2 = iVatConfig2AC;
                                }

                                // Simple Posting
                            }
                        } //For Layout Col

                        // The extra rows go right after the source row, and the type lists are
                        // inserted at the same positions so they stay index-aligned with lstBody.
                        // Moving i past them keeps the outer loop from treating the new AC rows as
                        // source rows.
                        if (lstExtraBody.Count > 0)
                        {
                            // For example, a source row at index 2 with two AC rows puts them at 3
                            // and 4, puts their types at the same positions, and moves i to 4, so
                            // the next pass starts at the row that used to be at index 3.
                            lstBody.InsertRange(i + 1, lstExtraBody);
                            m_lstBookTypes.InsertRange(i + 1, lstExtraBookTypes);
                            m_lstCodeTypes.InsertRange(i + 1, lstExtraCodeTypes);

                            i += lstExtraBody.Count;
                        }
                    } //RowType of Details
                }
            }
            // Normal Posting here... 
            else
            {
                // In normal posting the extra rows are collected across the whole voucher and
                // merged by account pair and tags, then appended after all body rows.
                List<TransBody> lstExtraBody = new List<TransBody>();
                List<AccountTypes> lstExtraCodeTypes = new List<AccountTypes>();
                List<AccountTypes> lstExtraBookTypes = new List<AccountTypes>();

                // Normal posting does not filter by row type: every row is posted, and only the
                // layout step below skips AC rows.
                for (i = 0; i < lstBody.Count; i++)
                {
                    // Sales-type vouchers post every screen column of every row. The amounts go
                    // into lstBody, while accounts and values are read through BodyData, which
                    // holds the same row objects at this point.
                    if (m_bSalesType)
                    {
                        for (int j = 0; j < m_lstScreenColIndex.Count; j++)
                        {
                            objColProp = grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties;

                            bCode = false;
                            bBook = false;

                            // The base-currency flag is saved so it can be written back once the
                            // column is posted, as in detailed posting.
                            var bValueInBase = objColProp.ValueInBaseCurrency;

                            // Non-sales voucher types get the VAT column accounts reset here. The
                            // reset just below then applies them to every type.
                            switch (enmVoucherType)
                            {
                                case VTTYPE.Sales:
                                case VTTYPE.CreditNote:
                                case VTTYPE.Quotation:
                                case VTTYPE.SalesOrder:
                                case VTTYPE.DeliveryChallan:
                                case VTTYPE.Memo:
                                case VTTYPE.ProductionPlaning:
                                    break;
                                default:
                                    if (j == iVatCol2)
                                    {
                                        objColProp.Account1 = iVatConfig1AC;
                                        objColProp.Account2 = iVatConfig2AC;
                                        objColProp.AddToNet = bAdd;
                                    }
                                    break;
                            }

                            if (j == iVatCol2)
                            {
                                objColProp.Account1 = iVatConfig1AC;
                                objColProp.Account2 = iVatConfig2AC;
                                objColProp.AddToNet = bAdd;

                                // The purchase-side VAT overrides run only for a nonzero VAT value
                                // with a readable tax code.
                                if (lstBody[i].Sales.ScreenData[j].Value != decimal.Zero && iTaxCodeCol != -1 && lstBody[i].BodyExtra != null && lstBody[i].BodyExtra.Length > iTaxCodeCol)
                                {
                                    // The tax type is converted from the Tag wherever a check
                                    // needs it. The rules match the purchase case of detailed
                                    // posting, except that ProportionateInput leaves AddToNet as
                                    // it was.
                                    bool bVatPurchase = Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag) == (int)TaxType.ReverseCharge ||
                                                        Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag) == (int)TaxType.RCM;
                                    int iVATGroup = 0;
                                    if (m_iItemCol > 0)
                                    {
                                        // Here i is used as the grid record index. The detailed
                                        // branch uses its own counter instead.
                                        object objVATGroup = grdBody.GetMandatoryValues("Item", i, "TaxCategory");
                                        if (objVATGroup != null && !string.IsNullOrEmpty(Convert.ToString(objVATGroup)))
                                        {
                                            iVATGroup = Convert.ToInt32(objVATGroup);
                                        }
                                    }

                                    
                                    if (bVatPurchase)
                                    {
                                        objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                        objColProp.AddToNet = 0;
                                    }
                                    if (Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag) == (int)Transactions.DataStructs.TaxType.ProportionateInput)
                                    {
                                        objColProp.Account1 = GlobalPref.LocalPref.ProportionateExpenseAccount;
                                        objColProp.Account2 = GlobalPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Int_Financial, (int)Financialvariable.VATonSalesAccountSales);
                                    }
                                    if (iVATGroup == (int)TaxVATGroup.NonResidence)
                                    {
                                        int iVATExpenseAC = 0;
                                        object objVATExpenseAC = grdBody.GetMandatoryValues(m_iItemCol, "VATExpenseAccount");
                                        if (objVATExpenseAC != null && !string.IsNullOrEmpty(Convert.ToString(objVATExpenseAC)))
                                        {
                                            iVATExpenseAC = Convert.ToInt32(objVATExpenseAC);
                                        }
                                        objColProp.Account1 = iVATExpenseAC;
                                    }
                                    if (Convert.ToInt32(lstBody[i].BodyExtra[iTaxCodeCol].Tag) == (int)Transactions.DataStructs.TaxType.InputExempt)
                                    {
                                        objColProp.Account1 = 0;
                                        objColProp.Account2 = 0;
                                    }
                                }
                            }

                            // Same rules as detailed posting: AddToNet 0 adds, 1 subtracts, and
                            // any other value takes the value out to separate accounts. A side
                            // stays on the row when its account is unset or equals the row's own
                            // account.
                            switch (objColProp.AddToNet)
                            {
                                // The cases follow detailed posting but add the value without
                                // rounding, and a row without Sales data keeps the side without
                                // adding anything.
                                case 0:
                                    if (objColProp.Account1 <= 0 || objColProp.Account1 == m_objTrans.BodyData[i].Code)
                                    {
                                        // A row without Sales data keeps the side on the row but
                                        // adds no amount.
                                        if (m_objTrans.BodyData[i].Sales != null)
                                            lstBody[i].OriginalAmounts[0] +=
                                                m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                        bCode = true;
                                    }
                                    if (objColProp.Account2 <= 0 || objColProp.Account2 == m_objTrans.BodyData[i].Book)
                                    {
                                        if (m_objTrans.BodyData[i].Sales != null)
                                            lstBody[i].OriginalAmounts[1] +=
                                                m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                        bBook = true;
                                    }
                                    break;

                                case 1:
                                    if (objColProp.Account1 <= 0 || objColProp.Account1 == m_objTrans.BodyData[i].Code)
                                    {
                                        if (m_objTrans.BodyData[i].Sales != null)
                                            lstBody[i].OriginalAmounts[0] -=
                                                m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                        bCode = true;
                                    }
                                    if (objColProp.Account2 <= 0 || objColProp.Account2 == m_objTrans.BodyData[i].Book)
                                    {
                                        if (m_objTrans.BodyData[i].Sales != null)
                                            lstBody[i].OriginalAmounts[1] -=
                                                m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                        bBook = true;
                                    }
                                    break;

                                default:
                                    if (objColProp.Account1 > 0)
                                    {
                                        if (m_objTrans.BodyData[i].Sales != null)
                                            lstBody[i].OriginalAmounts[0] -=
                                                m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                        bCode = false;
                                    }
                                    else
                                        bCode = true;

                                    if (objColProp.Account2 > 0)
                                    {
                                        if (m_objTrans.BodyData[i].Sales != null)
                                            lstBody[i].OriginalAmounts[1] -=
                                                m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                        bBook = false;
                                    }
                                    else
                                        bBook = true;
                                    break;
                            }

                            // AC rows here are not inserted next to their source row; they collect
                            // in lstExtraBody, may merge with earlier ones, and are appended after
                            // every body row.
                            if (!bCode || !bBook)
                            {
                                TransBody objExtraBody = new TransBody();
                                objExtraBody.RowType = _RowType.AC;
                                if (!bCode)
                                {
                                    objExtraBody.Code = objColProp.Account1;
                                    // For example, a value of 30 with AddToNet 1 becomes -30 on
                                    // the AC row, the same sign it would have had as a deduction
                                    // on the row.
                                    objExtraBody.OriginalAmounts[0] = m_objTrans.BodyData[i].Sales.ScreenData[j].Value *
                                                                      (objColProp.AddToNet == 1 ? -1 : 1);
                                    if (bValueInBase)
                                    {
                                        objExtraBody.Amounts[0] = m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                    }
                                    lstExtraCodeTypes.Add(objColProp.Account1Type);
                                }
                                if (!bBook)
                                {
                                    objExtraBody.Book = objColProp.Account2;
                                    objExtraBody.OriginalAmounts[1] = m_objTrans.BodyData[i].Sales.ScreenData[j].Value *
                                                                      (objColProp.AddToNet == 1 ? -1 : 1);
                                    if (bValueInBase)
                                    {
                                        objExtraBody.Amounts[1] = m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                                    }
                                    lstExtraBookTypes.Add(objColProp.Account2Type);
                                }

                                if (objExtraBody.Code <= 0)
                                {
                                    objExtraBody.Code = m_objTrans.BodyData[i].Code;
                                    lstExtraCodeTypes.Add(m_lstCodeTypes[i]);
                                }
                                if (objExtraBody.Book <= 0)
                                {
                                    objExtraBody.Book = m_objTrans.BodyData[i].Book;
                                    lstExtraBookTypes.Add(m_lstBookTypes[i]);
                                }

                                objExtraBody.FATag = m_objTrans.BodyData[i].FATag;
                                objExtraBody.InvTag = m_objTrans.BodyData[i].InvTag;
                                objExtraBody.Tags = m_objTrans.BodyData[i].Tags;
                                // Only the rate is copied to the AC row here, not the CurrencyId.
                                objExtraBody.ExchangeRate = m_objTrans.BodyData[i].ExchangeRate;
                                objExtraBody.Flags.ScreenValueInBase = bValueInBase;

                                // An existing extra row is reused when Code, Book, FATag, InvTag
                                // and every tag ID and tag value match. On a match the amounts are
                                // added and the types just added for the new row are removed, so
                                // the type lists stay aligned. k equals the list count only when
                                // nothing matched.
                                int k = 0;
                                // For example, two rows whose column posts to the same account
                                // pair with the same tags produce a single AC row carrying both
                                // values.
                                for (; k < lstExtraBody.Count; k++)
                                {
                                    if (lstExtraBody[k].Code == objExtraBody.Code &&
                                        lstExtraBody[k].Book == objExtraBody.Book &&
                                        lstExtraBody[k].FATag == objExtraBody.FATag &&
                                        lstExtraBody[k].InvTag == objExtraBody.InvTag &&
                                        lstExtraBody[k].Tags.Length == objExtraBody.Tags.Length)
                                    {
                                        int l = 0;
                                        for (; l < lstExtraBody[k].Tags.Length; l++)
                                        {
                                            // Tag values are compared as whole numbers after
                                            // conversion, so tags whose values convert to the same
                                            // integer count as equal.
                                            if (lstExtraBody[k].Tags[l].ID != objExtraBody.Tags[l].ID ||
                                                Convert.ToInt32(lstExtraBody[k].Tags[l].Tag) !=
                                                Convert.ToInt32(objExtraBody.Tags[l].Tag))
                                                break;
                                        }

                                        if (l == lstExtraBody[k].Tags.Length)
                                        {
                                            lstExtraBody[k].OriginalAmounts[0] += objExtraBody.OriginalAmounts[0];
                                            lstExtraBody[k].OriginalAmounts[1] += objExtraBody.OriginalAmounts[1];

                                            lstExtraBody[k].Amounts[0] += objExtraBody.Amounts[0];
                                            lstExtraBody[k].Amounts[1] += objExtraBody.Amounts[1];
                                            lstExtraBookTypes.RemoveAt(lstExtraBookTypes.Count - 1);
                                            lstExtraCodeTypes.RemoveAt(lstExtraCodeTypes.Count - 1);
                                            break;
                                        }
                                    }
                                }
                                if (k == lstExtraBody.Count)
                                {
                                    lstExtraBody.Add(objExtraBody);
                                }
                            }

                            // The base-currency flag is written back, and non-sales voucher types
                            // get the VAT column's saved accounts back.
                            objColProp.ValueInBaseCurrency = bValueInBase;
                            switch (enmVoucherType)
                            {
                                case VTTYPE.Sales:
                                case VTTYPE.CreditNote:
                                case VTTYPE.Quotation:
                                case VTTYPE.SalesOrder:
                                case VTTYPE.DeliveryChallan:
                                case VTTYPE.Memo:
                                case VTTYPE.ProductionPlaning:
                                    break;
                                default:
                                    if (j == iVatCol2)
                                    {
                                        objColProp.Account1 = iVatConfig1AC;
                                        objColProp.Account2 = iVatConfig2AC;
                                        objColProp.AddToNet = bAdd;
                                    }
                                    break;
                            }
                        } // For ScreenCols

                        // Void rows are left out of the invoice total.
                        if (!m_objTrans.BodyData[i].Flags.Void)
                            dInvoiceTotal += m_objTrans.BodyData[i].OriginalAmounts[1];
                    } // If m_bSalesType - Inventory Col

                    // Layout columns in normal posting apply no VAT or tax rules: the amount is
                    // added to the row for every voucher type, and only sides with a different
                    // account go to an AC row.
                    for (int j = 0; j < m_lstLayoutColIndex.Count; j++)
                    {
                        objColProp = grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties;

                        if (objColProp.DataTypeId == 6 && lstBody[i].RowType != _RowType.AC && objColProp.PostToAccount)
                        {
                            bCode = false;
                            bBook = false;
                            decimal dAmount = decimal.Zero;

                            if (string.IsNullOrEmpty(objColProp.DefaultValue) ||
                                objColProp.DefaultValue == "0" || objColProp.DefaultValue == "0.00")
                            {
                                // As in detailed posting, the value comes from the first BodyExtra
                                // entry named after the field, and a null Tag counts as 0.
                                if (lstBody[i].BodyExtra != null)
                                {
                                    IdNamePair[] idBodyExtra =
                                        lstBody[i].BodyExtra.Where(p => p.Name == objColProp.FieldName).ToArray();
                                    if (idBodyExtra.Length != 0)
                                        dAmount = Convert.ToDecimal(idBodyExtra[0].Tag);
                                }
                            }
                            else
                            {
                                // In normal posting the body formula uses i as the record index.
                                dAmount = EvaluateBodyFormula(objColProp.DefaultValue, i);
                            }

                            if (objColProp.Account1 <= 0 || objColProp.Account1 == m_objTrans.BodyData[i].Code)
                            {
                                lstBody[i].OriginalAmounts[0] += dAmount;
                                bCode = true;
                            }

                            if (objColProp.Account2 <= 0 || objColProp.Account2 == m_objTrans.BodyData[i].Book)
                            {
                                lstBody[i].OriginalAmounts[1] += dAmount;
                                bBook = true;
                            }

                            if (!bCode || !bBook)
                            {
                                TransBody objExtraBody = new TransBody();
                                objExtraBody.RowType = _RowType.AC;

                                // ACType and BOType start as the zero value of AccountTypes and
                                // are always filled below, because each side either has its own
                                // account or falls back to the row.
                                AccountTypes ACType = 0, BOType = 0;
                                if (!bCode)
                                {
                                    objExtraBody.Code = objColProp.Account1;
                                    objExtraBody.OriginalAmounts[0] = dAmount;

                                    ACType = objColProp.Account1Type;
                                }
                                if (!bBook)
                                {
                                    objExtraBody.Book = objColProp.Account2;
                                    objExtraBody.OriginalAmounts[1] = dAmount;
                                    BOType = objColProp.Account2Type;
                                }
                                if (objExtraBody.Code <= 0)
                                {
                                    objExtraBody.Code = m_objTrans.BodyData[i].Code;
                                    ACType = m_lstCodeTypes[i];
                                }
                                if (objExtraBody.Book <= 0)
                                {
                                    objExtraBody.Book = m_objTrans.BodyData[i].Book;
                                    BOType = m_lstBookTypes[i];
                                }

                                objExtraBody.FATag = m_objTrans.BodyData[i].FATag;
                                objExtraBody.InvTag = m_objTrans.BodyData[i].InvTag;
                                objExtraBody.Tags = m_objTrans.BodyData[i].Tags;

                                // A matching extra row absorbs the amounts. The types are added
                                // only when a new row is appended, so the type lists stay aligned.
                                int k = 0;
                                for (; k < lstExtraBody.Count; k++)
                                {
                                    if (lstExtraBody[k].Code == objExtraBody.Code &&
                                        lstExtraBody[k].Book == objExtraBody.Book &&
                                        lstExtraBody[k].FATag == objExtraBody.FATag &&
                                        lstExtraBody[k].InvTag == objExtraBody.InvTag &&
                                        lstExtraBody[k].Tags.Length == objExtraBody.Tags.Length)
                                    {
                                        int l = 0;
                                        for (; l < lstExtraBody[k].Tags.Length; l++)
                                        {
                                            // Here the tag entries are compared with the !=
                                            // operator on the entries themselves, not by ID and
                                            // converted value as in the screen-column merge above.
                                            if (lstExtraBody[k].Tags[l] != objExtraBody.Tags[l])
                                                break;
                                        }

                                        if (l == lstExtraBody[k].Tags.Length)
                                        {
                                            lstExtraBody[k].OriginalAmounts[0] += objExtraBody.OriginalAmounts[0];
                                            lstExtraBody[k].OriginalAmounts[1] += objExtraBody.OriginalAmounts[1];
                                            break;
                                        }
                                    }
                                }
                                // The types are added only with a new AC row, so lstExtraCodeTypes
                                // and lstExtraBookTypes stay parallel to lstExtraBody.
                                if (k == lstExtraBody.Count)
                                {
                                    lstExtraBody.Add(objExtraBody);
                                    lstExtraCodeTypes.Add(ACType);
                                    lstExtraBookTypes.Add(BOType);
                                }
                            }
                        }
                    } //For Layout Col
                } // Simple Posting 
                // The walk goes backwards: each row is folded into the nearest earlier row with
                // the same accounts, FATag, InvTag and tag values, and its own amounts are set to
                // zero. For example, row 0 with 100 and row 3 with 50 on the same pair give 150 on
                // row 0 and 0 on row 3. Row 0 is never folded away because the loop stops at i >
                // 0. Zero rows are skipped later by the net calculation.
                if (bConsolidate)
                {
                    // Consolidation compares tag values by position after converting them to
                    // integers; tag IDs are not compared.
                    for (i = lstBody.Count-1; i > 0;i--)
                    {
                        for (int k = i - 1; k >=0; k--)
                        {
                            if (lstBody[i].Code == lstBody[k].Code &&
                                lstBody[i].Book == lstBody[k].Book &&
                                lstBody[i].FATag == lstBody[k].FATag &&
                                lstBody[i].InvTag == lstBody[k].InvTag &&
                                lstBody[i].Tags.Length == lstBody[k].Tags.Length)
                            {
                                int l = 0;
                                for (; l < lstBody[k].Tags.Length; l++)
                                {
                                    if (Convert.ToInt32(lstBody[i].Tags[l].Tag) !=
                                        Convert.ToInt32(lstBody[k].Tags[l].Tag))
                                        break;
                                }

                                if (l == lstBody[k].Tags.Length)
                                {
                                    lstBody[k].OriginalAmounts[0] += lstBody[i].OriginalAmounts[0];
                                    lstBody[i].OriginalAmounts[0] = 0;
                                    lstBody[k].OriginalAmounts[1] += lstBody[i].OriginalAmounts[1];
                                    lstBody[i].OriginalAmounts[1] = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The extra rows are added after consolidation, so they are never merged into body
                // rows.
                lstBody.AddRange(lstExtraBody);
                // The type lists grow by the same number of entries as lstBody, keeping index i
                // aligned across all three.
                m_lstBookTypes.AddRange(lstExtraBookTypes);
                m_lstCodeTypes.AddRange(lstExtraCodeTypes);
            } // Normal Posting

            // dTotalQuantity and dGrossTotal are the quantity and gross bases used by
            // percentage-of-total footers and by footer apportioning.
            decimal dTotalQuantity = 0;
            decimal dGrossTotal = 0;


            if (m_bSalesType)
            {
                // BodyData still holds only the rows that existed before posting, but they are the
                // same objects as in lstBody, so changes made during posting are visible.
                // Generated AC rows are not counted.
                for (i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    if (m_objTrans.BodyData[i].Sales != null)
                    {
                        if (m_objTrans.BodyData[i].Flags.Void == false)
                        {
                            // The gross total leaves out void rows and suspended rows that are
                            // still pending authorisation. The total quantity includes void rows.
                            if (!m_objTrans.BodyData[i].Flags.SuspendFA ||
                                m_objTrans.BodyData[i].AuthStatus != _AuthStatus.Pending)
                                dGrossTotal += Math.Abs(m_objTrans.BodyData[i].Sales.OrigGross);
                        }
                        dTotalQuantity += Math.Abs(m_objTrans.BodyData[i].Sales.Quantity);
                    }
                }
                //recalculation of invoice amount for discount calculation
                dInvoiceTotal = 0;

                // The invoice total is rebuilt from the book side of every row that shares the
                // first row's book and is not suspended. dTotal keeps the sign, while
                // dInvoiceTotal is the absolute value used for percentage footers.
                for (int j = 0; j < m_objTrans.BodyData.Length; j++)
                {                    
                    // For example, book sides of 500 and 300 on the first row's book give dTotal
                    // 800 and dInvoiceTotal 800; sides of -500 and -300 give dTotal -800 and
                    // dInvoiceTotal 800. Void rows are not left out here.
                    if (m_objTrans.BodyData[j].Book == m_objTrans.BodyData[0].Book &&
                        !m_objTrans.BodyData[j].Flags.SuspendFA)
                    {
                        dInvoiceTotal += m_objTrans.BodyData[j].OriginalAmounts[1];
                    }
                    
                }
                dTotal = dInvoiceTotal;
                dInvoiceTotal = Math.Abs(dInvoiceTotal);
            }

            #region Footer and Alloc of Footer

            // Footer values are worked out in order; m_objTrans.Footer[i] is read at the same
            // index as m_lstFooterFields[i], so both must list the footers in the same order.
            i = 0;
            while (m_objTrans.Footer != null && i < m_lstFooterFields.Count)
            {
                bool IsEvalCalling = false;

                // A preload starting with "&" is a formula. It is evaluated without the "&" for
                // record -1, rounded with the field's RoundOff + 1 as the RoundingType, and shown
                // in the footer text box. This is skipped while loading, so stored inputs are
                // kept.
                if (!m_bLoading && !string.IsNullOrEmpty(m_lstFooterFields[i].Preload) && m_lstFooterFields[i].Preload.StartsWith("&"))
                {
                    IsEvalCalling = true;
                    ((ScreenData)m_objTrans.Footer[i]).Input =
                                    Convert.ToDecimal(EvaluateBodyFormula(
                                                        m_lstFooterFields[i].Preload.Substring(1),
                                                        -1));
                    ((ScreenData)m_objTrans.Footer[i]).Input =
                        FConvert.RoundOff(
                                        ((ScreenData)m_objTrans.Footer[i]).Input,
                                        m_lstFooterFields[i].RoundOffTo,
                                        (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                    // The text box is set from the rounded input, so it shows the formula result
                    // after rounding.
                    m_lstFooterFields[i].TextControl.FText = ((ScreenData)m_objTrans.Footer[i]).Input.ToString();
                }

                // Behaviours 0, 1, 4 and 5 recompute Value only when a preload formula has just
                // run. Behaviours 2, 3 and 6 recompute on every pass.
                switch (m_lstFooterFields[i].FormulaBehaviour)
                {
                    #region Type 0 - Normal, Void Calculation

                    // Behaviour 0 takes the entered input as the value. When no preload formula
                    // ran, the stored Value is kept and still counts towards the totals below.
                    case 0:
                        // This is for Normal type.
                        if (IsEvalCalling)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value = ((ScreenData)m_objTrans.Footer[i]).Input;
                            // A value entered in base currency is divided by the first row's
                            // exchange rate to get the voucher currency. For example, 500 at a
                            // rate of 5 gives 100. A zero rate makes decimal division throw
                            // DivideByZeroException.
                            if (m_lstFooterFields[i].ValueInBaseCurrency)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;

                            }
                            // Base-currency values are divided by the rate but not rounded here.
                            // Other values are rounded only when ROUNDOFF is set, using the
                            // field's own round-off and rounding type.
                            if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value =
                                    FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                      m_lstFooterFields[i].RoundOffTo,
                                                      (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                            }
                        }
                        break;

                    #endregion

                    #region Type 1 - Percentage of Total, Void Calculation

                    // The value is a percentage of the gross total. For example, a gross of 2000
                    // with input 5 gives 100.
                    case 1:
                        // This is Added As Qty Based Footer should be % of Total Qty
                        if (IsEvalCalling)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value = (dGrossTotal *
                                    ((ScreenData)m_objTrans.Footer[i]).Input) / 100;

                            if (m_lstFooterFields[i].ValueInBaseCurrency)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;
                            }
                            if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value =
                                    FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                      m_lstFooterFields[i].RoundOffTo,
                                                      (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                            }
                        }
                        break;

                    #endregion

                    #region Type 2  - Percentage of net, usually based discount on bill. VOID based calculation

                    // The value is a percentage of the running invoice total. For example, 1000
                    // with input 10 gives 100.
                    case 2:
                        ((ScreenData)m_objTrans.Footer[i]).Value = (dInvoiceTotal *
                                    ((ScreenData)m_objTrans.Footer[i]).Input) / 100;

                        if (m_lstFooterFields[i].ValueInBaseCurrency)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;
                        }
                        if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value =
                                FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                    m_lstFooterFields[i].RoundOffTo,
                                                    (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                        }
                        
                        break;

                    #endregion

                    #region Type 3 - Bill Based Formula, don't consider footer while calculating

                    case 3:
                        // This is a Bill Based break up Screen, will not be calculated like
                        // normal because, it consider in calculation.

                        var lstOrigBody = m_objTrans.BodyData.ToList();
                        // BodyData is swapped for lstBody, including the generated rows, so the
                        // bill formula sees every posting row. It is swapped back after the
                        // formula runs. The rounding below changes lstBody for good, not just for
                        // the formula.
                        m_objTrans.BodyData = lstBody.ToArray();
                        // Original amounts are rounded with the voucher round-off; base amounts
                        // are then recomputed for non-AC rows and for AC rows still at zero, so
                        // base values set from screen values on AC rows are kept.
                        for (int k = 0; k < lstBody.Count; k++)
                        {
                            // For the field coded "tgr", the original amounts and derived base
                            // amounts are not recomputed. Only the existing base amounts are
                            // rounded.
                            if (m_lstFooterFields[i].VariableName != "tgr")
                            {
                                lstBody[k].OriginalAmounts[0] =
                            RoundOff(lstBody[k].OriginalAmounts[0], m_dGeneralRoundOff, m_iRoundingType);
                                lstBody[k].OriginalAmounts[1] =
                                    RoundOff(lstBody[k].OriginalAmounts[1], m_dGeneralRoundOff, m_iRoundingType);
                                //affecting HSN summery,
                                if (lstBody[k].RowType != _RowType.AC || (lstBody[k].RowType == _RowType.AC && lstBody[k].Amounts[0] == decimal.Zero))
                                    lstBody[k].Amounts[0] =
                                    RoundOff(lstBody[k].OriginalAmounts[0] * lstBody[k].ExchangeRate,
                                            GlobalPref.DefaultCurrency.GeneralRoundOff,
                                            GlobalPref.DefaultCurrency.RoundingType);
                                //affecting HSN summery,
                                if (lstBody[k].RowType != _RowType.AC || (lstBody[k].RowType == _RowType.AC && lstBody[k].Amounts[1] == decimal.Zero))
                                    lstBody[k].Amounts[1] =
                                        RoundOff(lstBody[k].OriginalAmounts[1] * lstBody[k].ExchangeRate,
                                        GlobalPref.DefaultCurrency.GeneralRoundOff,
                                        GlobalPref.DefaultCurrency.RoundingType);
                            }
                            
                            // Base amounts of every row are rounded to the default currency,
                            // including when the field is tgr and the original amounts were left
                            // alone.
                            lstBody[k].Amounts[0] =
                                    RoundOff(lstBody[k].Amounts[0],
                                    GlobalPref.DefaultCurrency.GeneralRoundOff,
                                    GlobalPref.DefaultCurrency.RoundingType);
                            lstBody[k].Amounts[1] =
                                    RoundOff(lstBody[k].Amounts[1],
                                    GlobalPref.DefaultCurrency.GeneralRoundOff,
                                    GlobalPref.DefaultCurrency.RoundingType);
                        }

                        // eval the formula
                        ((ScreenData)m_objTrans.Footer[i]).Value =
                                                        EvaluateBodyFormula(m_lstFooterFields[i].Formula, 0);
                        // doesn't mater to chequevalue because, in PDC footer no body data and Also Cheque
                        // doesn't have exchangerate. But in case of rateddiff, it will cause issue.
                        m_objTrans.BodyData = lstOrigBody.ToArray();
                        // The rate is read after BodyData has been swapped back, so it is the
                        // first original row's rate.
                        if (m_lstFooterFields[i].ValueInBaseCurrency)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;

                        }
                        if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value =
                                FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                    m_lstFooterFields[i].RoundOffTo,
                                                    (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                        }
                        break;

                    #endregion

                    #region Type 4 - Normal, Subtraction style, void calc

                    // Type 4 is the entered amount, negated.
                    case 4:
                        // For example, an input of 25 gives a value of -25.
                        if (IsEvalCalling)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value = (-1) * ((ScreenData)m_objTrans.Footer[i]).Input;
                            if (m_lstFooterFields[i].ValueInBaseCurrency)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;
                            }
                            if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value =
                                    FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                      m_lstFooterFields[i].RoundOffTo,
                                                      (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                            }
                        }

                        break;

                    #endregion

                    #region Type 5 - Percent of Total, Subtraction, Void Calc

                    // Type 5 is a percentage of the "tgr" formula result, negated. For example,
                    // 2000 with input 5 gives -100.
                    case 5:
                        if (IsEvalCalling)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value =
                                ((Convert.ToDecimal(EvaluateBodyFormula("tgr", 0)) *
                                 ((ScreenData)m_objTrans.Footer[i]).Input) / 100) * (-1);
                            if (m_lstFooterFields[i].ValueInBaseCurrency)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;
                            }
                            if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                            {
                                ((ScreenData)m_objTrans.Footer[i]).Value =
                                    FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                      m_lstFooterFields[i].RoundOffTo,
                                                      (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                            }
                        }
                        break;

                    #endregion

                    #region Type 6 - Percentage of net , Void calc, Subtract style..

                    // For example, an invoice total of 1000 with an input of 10 gives -100.
                    case 6:

                        // A positive ExtraCalc replaces the invoice total. The new total stays in
                        // place for the footers that follow.
                        if (ExtraCalc > 0)
                            dInvoiceTotal = ExtraCalc;

                        ((ScreenData)m_objTrans.Footer[i]).Value = (dInvoiceTotal *
                                    ((ScreenData)m_objTrans.Footer[i]).Input) / 100 * (-1);
                        if (m_lstFooterFields[i].ValueInBaseCurrency)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value /= m_objTrans.BodyData[0].ExchangeRate;
                        }
                        if (!m_lstFooterFields[i].ValueInBaseCurrency && ROUNDOFF)
                        {
                            ((ScreenData)m_objTrans.Footer[i]).Value =
                                FConvert.RoundOff(((ScreenData)m_objTrans.Footer[i]).Value,
                                                    m_lstFooterFields[i].RoundOffTo,
                                                    (RoundingType)(m_lstFooterFields[i].RoundOff + 1));
                        }
                        break;

                    #endregion
                }

                #region IsFooter Add or Sub

                // Every footer is added to or subtracted from the running totals, so later
                // percentage footers use a total that includes the earlier ones. For example, an
                // invoice of 1000 with a type 6 footer of 10 and AddToNet 0 leaves 900 for the
                // next footer. Other AddToNet values leave the totals unchanged.
                if (this.m_lstFooterFields[i].AddToNet == 0)
                {
                    dInvoiceTotal += ((ScreenData)m_objTrans.Footer[i]).Value;
                    dTotal += ((ScreenData)m_objTrans.Footer[i]).Value;
                }
                else if (this.m_lstFooterFields[i].AddToNet == 1)
                {
                    // AddToNet 1 subtracts the value, so a type 6 footer of -100 raises a total of
                    // 1000 to 1100.
                    dInvoiceTotal -= ((ScreenData)m_objTrans.Footer[i]).Value;
                    dTotal -= ((ScreenData)m_objTrans.Footer[i]).Value;
                }
                #endregion

                #region Footer Alloc

                // After each footer, every later bill-formula footer (behaviour 3) is evaluated
                // again so it reflects the current totals. The bCode and bBook flags set here are
                // not used in this loop.
                int j = i + 1;

                // Only footers after the current one are refreshed, so a bill-formula footer is
                // evaluated again once for every footer before it.
                while (j < m_objTrans.Footer.Length)
                {
                    FooterFieldProperties[] objFieldProp =
                        m_lstFooterFields.Where(FootCol => FootCol.FieldId == m_objTrans.Footer[j].FieldId).ToArray();
                    // Footer entries whose FieldId matches no footer field are skipped.
                    if (objFieldProp.Length != 0)
                    {
                        objColProp = objFieldProp[0];

                        bCode = false;
                        bBook = false;

                        if (m_objTrans.Footer[j].Account1 <= 0)
                            bCode = objColProp.Account1 > 0 ? true : false;
                        else
                            bCode = m_objTrans.Footer[j].Account1 > 0 ? true : false;
                        
                        if (m_objTrans.Footer[j].Account2 <= 0)
                            bBook = objColProp.Account2 > 0 ? true : false;
                        else
                            bBook = m_objTrans.Footer[j].Account2 > 0 ? true : false;

                        // m_lstFooterFields is indexed by j here, so the field list must be in the
                        // same order as Footer.
                        if (m_lstFooterFields[j].FormulaBehaviour == 3)
                        {
                            // As in type 3 above, BodyData is swapped for lstBody only while the
                            // formula runs, and the rounding of lstBody is permanent.
                            var lstOrigBody = m_objTrans.BodyData.ToList();
                            m_objTrans.BodyData = lstBody.ToArray();
                            for (int k = 0; k < lstBody.Count; k++)
                            {
                                // Unlike type 3 above, this pass always recomputes the original
                                // amounts, whatever the field's variable name, and multiplies by
                                // the rate before the two rounding steps that follow.
                                lstBody[k].OriginalAmounts[0] =
                                        RoundOff(lstBody[k].OriginalAmounts[0],
                                        m_dGeneralRoundOff, m_iRoundingType);
                                lstBody[k].OriginalAmounts[1] =
                                        RoundOff(lstBody[k].OriginalAmounts[1],
                                        m_dGeneralRoundOff, m_iRoundingType);
                                //affecting HSN summery asper the comment above.
                                if (lstBody[k].RowType != _RowType.AC || (lstBody[k].RowType == _RowType.AC && lstBody[k].Amounts[0] == decimal.Zero))
                                    lstBody[k].Amounts[0] =
                                        lstBody[k].OriginalAmounts[0] * lstBody[k].ExchangeRate;
                                //affecting HSN summery asper the comment above.
                                if (lstBody[k].RowType != _RowType.AC || (lstBody[k].RowType == _RowType.AC && lstBody[k].Amounts[1] == decimal.Zero))
                                    lstBody[k].Amounts[1] =
                                        lstBody[k].OriginalAmounts[1] * lstBody[k].ExchangeRate;
                                lstBody[k].Amounts[0] = RoundOff(lstBody[k].Amounts[0],
                                        GlobalPref.DefaultCurrency.GeneralRoundOff,
                                        GlobalPref.DefaultCurrency.RoundingType);
                                lstBody[k].Amounts[1] = RoundOff(lstBody[k].Amounts[1],
                                        GlobalPref.DefaultCurrency.GeneralRoundOff,
                                        GlobalPref.DefaultCurrency.RoundingType);
                            }

                            // eval the formula
                            ((ScreenData)m_objTrans.Footer[j]).Value =
                                                        EvaluateBodyFormula(m_lstFooterFields[j].Formula, 0);

                            m_objTrans.BodyData = lstOrigBody.ToArray();
                            if (m_lstFooterFields[j].ValueInBaseCurrency)
                            {
                                ((ScreenData)m_objTrans.Footer[j]).Value /= m_objTrans.BodyData[0].ExchangeRate;
                            }
                            if (!m_lstFooterFields[j].ValueInBaseCurrency && ROUNDOFF)
                            {
                                ((ScreenData)m_objTrans.Footer[j]).Value =
                                    FConvert.RoundOff(((ScreenData)m_objTrans.Footer[j]).Value,
                                                        m_lstFooterFields[j].RoundOffTo,
                                                        (RoundingType)(m_lstFooterFields[j].RoundOff + 1));
                            }
                        }
                    }
                    ++j;
                }

                // i moves on only after the later footers have been refreshed, so the next footer
                // sees totals that include this one.
                ++i;

                #endregion
            }
            #endregion

            #region Footer Apportion
            // Footer apportioning runs after all footer values are final. Each footer is spread
            // over the Details rows by its basis and then posted as a footer AC row.
            if (m_objTrans.Footer != null)
            {
                // dBasisValue is the current row's basis and dApportionValue the basis total; both
                // are set afresh for each footer.
                decimal dBasisValue = decimal.Zero;
                decimal dApportionValue = decimal.Zero;
                decimal dApportionTotal = decimal.Zero;
                // There is one residual slot per posting row. It holds that row's rounded share of
                // the current footer.
                decimal[] dResidual = new decimal[lstBody.Count];

                // iSign keeps the sign of a share while its absolute value is rounded.
                decimal iSign = 1;

                #region Apportion of Footers
                // Footer row types are collected here and appended to the shared type lists after
                // all footers, matching the footer rows added to lstBody in the same order.
                List<AccountTypes> lstExtraCodeTypes = new List<AccountTypes>();
                List<AccountTypes> lstExtraBookTypes = new List<AccountTypes>();
                i = 0;
                
                // This loop walks m_objTrans.Footer by position and finds each field by FieldId,
                // unlike the previous loop, which walked the field list.
                while (i < m_objTrans.Footer.Length)
                {
                    FooterFieldProperties[] objFieldProp =
                        m_lstFooterFields.Where(FootCol => FootCol.FieldId == m_objTrans.Footer[i].FieldId).ToArray();
                    if (objFieldProp.Length != 0)
                    {
                        dApportionTotal = decimal.Zero;

                        #region Header Footer
                        objColProp = objFieldProp[0];

                        bCode = false;
                        bBook = false;
                        // An account set on the footer entry takes priority over the field's
                        // configured account.
                        int code = (m_objTrans.Footer[i].Account1 > 0) ? m_objTrans.Footer[i].Account1 : objColProp.Account1;
                        int book = (m_objTrans.Footer[i].Account2 > 0) ? m_objTrans.Footer[i].Account2 : objColProp.Account2;

                        // ApportionOn 0 spreads by quantity, 1 by gross and 2 by net total. A
                        // larger value is a screen field id, matched on its low 24 bits, and the
                        // basis is the sum of that field's absolute values.
                        if (objColProp.ApportionOn <= 2)
                        {
                            // Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                            switch (objColProp.ApportionOn)
                            {
                                case 0:
                                    // dTotalQuantity is already a sum of absolute quantities, so
                                    // rows of 2, -3 and 5 give a basis of 10.
                                    dApportionValue = Math.Abs(dTotalQuantity);
                                    break;
                                case 1:
                                    dApportionValue = dGrossTotal;
                                    break;
                                case 2:
                                    // The net basis is the absolute value of the signed invoice
                                    // total, after earlier footers have been added to it.
                                    dApportionValue = Math.Abs(dTotal);
                                    break;
                            }
                        }
                        else
                            // set the contri factor for screen column based Apportion
                        {
                            // dApportionValue is reset here, so for field-based apportioning it
                            // holds only this footer's basis.
                            dApportionValue = decimal.Zero;
                            // For example, a field showing 40 on one row and -10 on another gives
                            // a basis of 50; a row without that field adds nothing.
                            for (int apportion = 0; apportion < m_objTrans.BodyData.Length; apportion++)
                            {
                                if (m_objTrans.BodyData[apportion].Sales != null && m_objTrans.BodyData[apportion].Sales.ScreenData != null)
                                {
                                    for (int k = 0; k < m_objTrans.BodyData[apportion].Sales.ScreenData.Length; k++)
                                    {
                                        // to identify the field in a screen collection. Stops when the footer field id is found.
                                        if ((m_objTrans.BodyData[apportion].Sales.ScreenData[k].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                        {
                                            dApportionValue += Math.Abs(m_objTrans.BodyData[apportion].Sales.ScreenData[k].Value);
                                            break;
                                        }
                                    }        
                                }
                            }
                        }
                                
                        #endregion

                        // bApportioned records that one side has already spread this footer over
                        // the rows.
                        bool bApportioned = false;
                        int nAptPos = -1;
                        // For transfer vouchers nAptPos becomes the BodyData index of the Details
                        // row that starts the second half. For example, with 4 detail rows it is
                        // the third one.
                        if (FConvert.IsItTransfer(m_iVoucherType))
                        {
                            int iHalfRecords = lstBody.Where(p => p.RowType == _RowType.Details).ToArray().Length / 2;
                            if (m_objTrans.BodyData != null)
                            {
                                for (int k = 0; k < m_objTrans.BodyData.Length; k++)
                                {
                                    if (m_objTrans.BodyData[k].RowType == _RowType.Details)
                                    {
                                        nAptPos++;
                                    }
                                    if (nAptPos == iHalfRecords)
                                    {
                                        nAptPos = k;
                                        break;
                                    }
                                }
                            }
                        }
                        // Debit adjustments
                        switch (objColProp.AddToNet)
                        {
                            case 0:
                                // Each row's share is footer / basis total × (row basis +
                                // Amount3). For example, a footer of 30, a basis total of 300 and
                                // a row basis of 100 give 10. The share is rounded on its absolute
                                // value and the sign is put back, so negative shares round the
                                // same way as positive ones. Whatever rounding leaves over goes to
                                // row 0. For example, 10 over three equal rows at 0.01 gives 3.33
                                // each and 0.01 more on row 0.
                                if (objColProp.Account2 <= 0 || objColProp.Account1 == m_objTrans.BodyData[0].Book)
                                {
                                    // A zero basis would divide by zero in the share formula, so
                                    // that case puts the whole footer on row 0 instead.
                                    if (dApportionValue != decimal.Zero)
                                    {
                                        // dApportionBalance starts at the footer value and loses
                                        // each rounded share, leaving only the rounding remainder
                                        // for row 0.
                                        decimal dApportionBalance = ((ScreenData)m_objTrans.Footer[i]).Value;
                                        for (int k = 0; k < lstBody.Count; k++)
                                        {
                                            // Only non-void Details rows take a share; generated
                                            // AC rows and earlier footer rows never do.
                                            if (lstBody[k].Flags.Void == false && lstBody[k].RowType == _RowType.Details)
                                            {
                                                // Suspended rows pending authorisation get no share,
                                                // matching how the gross total was built.
                                                if (!lstBody[k].Flags.SuspendFA || lstBody[k].AuthStatus != _AuthStatus.Pending)
                                                {
                                                    if (objColProp.ApportionOn <= 2)
                                                    { //-- Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                                                        switch (objColProp.ApportionOn)
                                                        {
                                                            case 0:
                                                                // Each row's basis is its absolute base quantity,
                                                                // its original gross, or its absolute book side,
                                                                // following the footer's ApportionOn.
                                                                dBasisValue = Math.Abs(lstBody[k].Sales.BaseQuantity);
                                                                break;
                                                            case 1:
                                                                dBasisValue = lstBody[k].Sales.OrigGross;
                                                                break;
                                                            case 2:
                                                                dBasisValue = Math.Abs(lstBody[k].OriginalAmounts[1]);
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    // set the contri factor for screen column based Apportion
                                                    {
                                                        if (lstBody[k].Sales != null && lstBody[k].Sales.ScreenData != null)
                                                        {
                                                            for (int l = 0; l < lstBody[k].Sales.ScreenData.Length; l++)
                                                            {
                                                                // to identify the field in a screen collection. Stops when the footer field id is found.
                                                                if ((lstBody[k].Sales.ScreenData[l].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                                                {
                                                                    dBasisValue = Math.Abs(lstBody[k].Sales.ScreenData[l].Value);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Amount3 carries the shares of earlier footers, so
                                                    // a row that took 10 from an earlier footer has 10
                                                    // more basis for this one.
                                                    dResidual[k] = (((ScreenData)m_objTrans.Footer[i]).Value / dApportionValue * (dBasisValue + lstBody[k].Amount3));
                                                    iSign = dResidual[k] < decimal.Zero ? -1 : 1;
                                                    if (ROUNDOFF)
                                                        dResidual[k] = FConvert.RoundOff(Math.Abs(dResidual[k]), GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)(int)GlobalPref.DefaultCurrency.RoundingType);
                                                    dResidual[k] *= iSign;
                                                    // Amount3 is used because the amounts can be overwritten to 0 while entering discount footer % and other footers alot.
                                                    lstBody[k].Amount3 += dResidual[k];

                                                    bApportioned = true;
                                                    dApportionBalance -= dResidual[k];
                                                }
                                            }
                                        }

                                        if (dApportionBalance != decimal.Zero)
                                            lstBody[0].Amount3 += dApportionBalance;
                                    }
                                    else
                                    {
                                        // With a zero basis the whole footer goes to row 0.
                                        lstBody[0].Amount3 += ((ScreenData)m_objTrans.Footer[i]).Value;
                                    }

                                    bBook = true;
                                }

                                // The code side qualifies when Account1 is unset or equals row 0's
                                // Code.
                                if (objColProp.Account1 <= 0 || objColProp.Account1 == m_objTrans.BodyData[0].Code)
                                {
                                    if (dApportionValue != decimal.Zero)
                                    {
                                        // bApportioned stops the footer being spread a second time
                                        // when both sides qualify.
                                        if (!bApportioned)
                                        {
                                            decimal dApportionBalance = ((ScreenData)m_objTrans.Footer[i]).Value;
                                            for (int k = 0; k < lstBody.Count; k++)
                                            {
                                                if (lstBody[k].Flags.Void == false && lstBody[k].RowType == _RowType.Details)
                                                {
                                                    if (!lstBody[k].Flags.SuspendFA || lstBody[k].AuthStatus != _AuthStatus.Pending)
                                                    {
                                                        if (objColProp.ApportionOn <= 2)
                                                        { //-- Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                                                            switch (objColProp.ApportionOn)
                                                            {
                                                                case 0:
                                                                    dBasisValue = Math.Abs(lstBody[k].Sales.BaseQuantity);
                                                                    break;
                                                                case 1:
                                                                    dBasisValue = lstBody[k].Sales.OrigGross;
                                                                    break;
                                                                case 2:
                                                                    dBasisValue = Math.Abs(lstBody[k].OriginalAmounts[1]);
                                                                    break;
                                                            }
                                                        }
                                                        else
                                                        // set the contri factor for screen column based Apportion
                                                        {
                                                            if (lstBody[k].Sales != null && lstBody[k].Sales.ScreenData != null)
                                                            {
                                                                for (int l = 0; l < lstBody[k].Sales.ScreenData.Length; l++)
                                                                {
                                                                    // to identify the field in a screen collection. Stops when the footer field id is found.
                                                                    if ((lstBody[k].Sales.ScreenData[l].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                                                    {
                                                                        dBasisValue = Math.Abs(lstBody[k].Sales.ScreenData[l].Value);
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        dResidual[k] = (((ScreenData)m_objTrans.Footer[i]).Value / dApportionValue * (dBasisValue + lstBody[k].Amount3));
                                                        iSign = dResidual[k] < decimal.Zero ? -1 : 1;
                                                        if (ROUNDOFF)
                                                            dResidual[k] = FConvert.RoundOff(Math.Abs(dResidual[k]), GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)(int)GlobalPref.DefaultCurrency.RoundingType);
                                                        dResidual[k] *= iSign;
                                                        lstBody[k].Amount3 += dResidual[k];
                                                        dApportionBalance -= dResidual[k];
                                                    }
                                                }
                                            }

                                            if (dApportionBalance != decimal.Zero)
                                                lstBody[0].Amount3 += dApportionBalance;
                                        }
                                    }
                                    else if (!bBook)
                                    {
                                            // With a zero basis the code side puts the footer on
                                            // row 0 only when the book side has not already done
                                            // so.
                                            lstBody[0].Amount3 += ((ScreenData)m_objTrans.Footer[i]).Value;
                                    }

                                    // bCode true marks the code side as handled on the rows; the
                                    // footer AC row below still carries both sides for AddToNet 0
                                    // and 1.
                                    bCode = true;
                                }
                            break;

                            
                            // Same as case 0, but the shares are subtracted from Amount3.
                            case 1:
                                if (objColProp.Account2 <= 0 || objColProp.Account1 == m_objTrans.BodyData[0].Book)
                                {
                                    if (dApportionValue != decimal.Zero)
                                    {
                                        decimal dApportionBalance = ((ScreenData)m_objTrans.Footer[i]).Value;
                                        for (int k = 0; k < lstBody.Count; k++)
                                        {
                                            if (lstBody[k].Flags.Void == false && lstBody[k].RowType == _RowType.Details)
                                            {
                                                if (!lstBody[k].Flags.SuspendFA || lstBody[k].AuthStatus != _AuthStatus.Pending)
                                                {
                                                    if (objColProp.ApportionOn <= 2)
                                                    { //-- Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                                                        switch (objColProp.ApportionOn)
                                                        {
                                                            case 0:
                                                                dBasisValue = Math.Abs(lstBody[k].Sales.BaseQuantity);
                                                                break;
                                                            case 1:
                                                                dBasisValue = lstBody[k].Sales.OrigGross;
                                                                break;
                                                            case 2:
                                                                dBasisValue = Math.Abs(lstBody[k].OriginalAmounts[1]);
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    // set the contri factor for screen column based Apportion
                                                    {
                                                        if (lstBody[k].Sales != null && lstBody[k].Sales.ScreenData != null)
                                                        {
                                                            for (int l = 0; l < lstBody[k].Sales.ScreenData.Length; l++)
                                                            {
                                                                // to identify the field in a screen collection. Stops when the footer field id is found.
                                                                if ((lstBody[k].Sales.ScreenData[l].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                                                {
                                                                    dBasisValue = Math.Abs(lstBody[k].Sales.ScreenData[l].Value);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    dResidual[k] = (((ScreenData)m_objTrans.Footer[i]).Value / dApportionValue * (dBasisValue + lstBody[k].Amount3));
                                                    iSign = dResidual[k] < decimal.Zero ? -1 : 1;
                                                    if (ROUNDOFF)
                                                        dResidual[k] = FConvert.RoundOff(Math.Abs(dResidual[k]), GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)(int)GlobalPref.DefaultCurrency.RoundingType);
                                                    dResidual[k] *= iSign;

                                                    // The share is subtracted, so a footer of 30 over a
                                                    // basis total of 300 takes 10 off the Amount3 of a
                                                    // row whose basis is 100.
                                                    lstBody[k].Amount3 -= dResidual[k];
                                                    bApportioned = true;
                                                    dApportionBalance -= dResidual[k];
                                                }
                                            }
                                        }

                                        if (dApportionBalance != decimal.Zero)
                                            lstBody[0].Amount3 -= dApportionBalance;
                                    }
                                    else
                                    {
                                        lstBody[0].Amount3 -= ((ScreenData)m_objTrans.Footer[i]).Value;
                                    }

                                    bBook = true;
                                }

                                if (objColProp.Account1 <= 0 || objColProp.Account1 == m_objTrans.BodyData[0].Code)
                                {
                                    if (dApportionValue != decimal.Zero)
                                    {
                                        if (!bApportioned)
                                        {
                                            decimal dApportionBalance = ((ScreenData)m_objTrans.Footer[i]).Value;
                                            for (int k = 0; k < lstBody.Count; k++)
                                            {
                                                if (lstBody[k].Flags.Void == false && lstBody[k].RowType == _RowType.Details)
                                                {
                                                    if (!lstBody[k].Flags.SuspendFA || lstBody[k].AuthStatus != _AuthStatus.Pending)
                                                    {
                                                        if (objColProp.ApportionOn <= 2)
                                                        { //-- Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                                                            switch (objColProp.ApportionOn)
                                                            {
                                                                case 0:
                                                                    dBasisValue = Math.Abs(lstBody[k].Sales.BaseQuantity);
                                                                    break;
                                                                case 1:
                                                                    dBasisValue = lstBody[k].Sales.OrigGross;
                                                                    break;
                                                                case 2:
                                                                    dBasisValue = Math.Abs(lstBody[k].OriginalAmounts[1]);
                                                                    break;
                                                            }
                                                        }
                                                        else
                                                        // set the contri factor for screen column based Apportion
                                                        {
                                                            if (lstBody[k].Sales != null && lstBody[k].Sales.ScreenData != null)
                                                            {
                                                                for (int l = 0; l < lstBody[k].Sales.ScreenData.Length; l++)
                                                                {
                                                                    // to identify the field in a screen collection. Stops when the footer field id is found.
                                                                    if ((lstBody[k].Sales.ScreenData[l].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                                                    {
                                                                        dBasisValue = Math.Abs(lstBody[k].Sales.ScreenData[l].Value);
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        dResidual[k] = (((ScreenData)m_objTrans.Footer[i]).Value / dApportionValue * (dBasisValue + lstBody[k].Amount3));
                                                        iSign = dResidual[k] < decimal.Zero ? -1 : 1;
                                                        if (ROUNDOFF)
                                                            dResidual[k] = FConvert.RoundOff(Math.Abs(dResidual[k]), GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)(int)GlobalPref.DefaultCurrency.RoundingType);
                                                        dResidual[k] *= iSign;
                                                        lstBody[k].Amount3 -= dResidual[k];
                                                        dApportionBalance -= dResidual[k];
                                                    }
                                                }
                                            }

                                            if (dApportionBalance != decimal.Zero)
                                                lstBody[0].Amount3 -= dApportionBalance;
                                        }
                                    }
                                    else if (!bBook)
                                    {
                                        lstBody[0].Amount3 -= ((ScreenData)m_objTrans.Footer[i]).Value;
                                    }

                                    bCode = true;
                                }
                            break;

                            // AddToNet 2 takes the shares straight out of the original amounts,
                            // without Amount3 in the basis. On the book side the balance keeps
                            // the footer's sign, so only the rounding remainder goes to row 0.
                            // The detail rows are reduced only when the
                            // footer's book account is the first row's book.
                            case 2:
                                // Case 2 tests only whether each side has its own account. A side
                                // with an account is spread and then marked false so the footer AC
                                // row carries it; a side without one is marked true and left out
                                // of the AC row.
                                if (objColProp.Account2 > 0)
                                {
                                    if (dApportionValue != decimal.Zero)
                                    {
                                        decimal dApportionBalance = ((ScreenData)m_objTrans.Footer[i]).Value;
                                        // for negative footers the balance keeps its sign, like the shares.
                                        for (int k = 0; k < lstBody.Count; k++)
                                        {
                                            if (lstBody[k].Flags.Void == false && lstBody[k].RowType == _RowType.Details)
                                            {
                                                if (!lstBody[k].Flags.SuspendFA || lstBody[k].AuthStatus != _AuthStatus.Pending)
                                                {
                                                    if (objColProp.ApportionOn <= 2)
                                                    { //-- Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                                                        switch (objColProp.ApportionOn)
                                                        {
                                                            case 0:
                                                                dBasisValue = Math.Abs(lstBody[k].Sales.BaseQuantity);
                                                                break;
                                                            case 1:
                                                                dBasisValue = lstBody[k].Sales.OrigGross;
                                                                break;
                                                            case 2:
                                                                dBasisValue = Math.Abs(lstBody[k].OriginalAmounts[1]);
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    // set the contri factor for screen column based Apportion
                                                    {
                                                        if (lstBody[k].Sales != null && lstBody[k].Sales.ScreenData != null)
                                                        {
                                                            for (int l = 0; l < lstBody[k].Sales.ScreenData.Length; l++)
                                                            {
                                                                // to identify the field in a screen collection. Stops when the footer field id is found.
                                                                if ((lstBody[k].Sales.ScreenData[l].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                                                {
                                                                    dBasisValue = Math.Abs(lstBody[k].Sales.ScreenData[l].Value);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    dResidual[k] = (((ScreenData)m_objTrans.Footer[i]).Value / dApportionValue * (dBasisValue));
                                                    iSign = dResidual[k] < decimal.Zero ? -1 : 1;
                                                    if (ROUNDOFF)
                                                        dResidual[k] = FConvert.RoundOff(Math.Abs(dResidual[k]), GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)(int)GlobalPref.DefaultCurrency.RoundingType);
                                                    dResidual[k] *= iSign;
                                                    // When the book account differs from row 0's Book,
                                                    // the shares are still computed and taken off the
                                                    // balance, but the rows are left unchanged.
                                                    if (objColProp.Account2 == m_objTrans.BodyData[0].Book)
                                                        lstBody[k].OriginalAmounts[1] -= dResidual[k];
                                                    bApportioned = true;
                                                    dApportionBalance -= dResidual[k];
                                                }
                                            }
                                        }

                                        if (dApportionBalance != decimal.Zero)
                                            lstBody[0].OriginalAmounts[1] -= dApportionBalance;
                                    }
                                    else
                                    {
                                        // With a zero basis the whole footer comes off row 0's
                                        // book side.
                                        lstBody[0].OriginalAmounts[1] -= ((ScreenData)m_objTrans.Footer[i]).Value;
                                    }

                                    bBook = false;
                                }
                                else
                                    bBook = true;
                                // The code side is spread only when the book side did not already
                                // spread the footer.
                                if (objColProp.Account1 > 0 )
                                {
                                    if (dApportionValue != decimal.Zero)
                                    {
                                        if (!bApportioned)
                                        {
                                            decimal dApportionBalance = ((ScreenData)m_objTrans.Footer[i]).Value;
                                            for (int k = 0; k < lstBody.Count; k++)
                                            {
                                                if (lstBody[k].Flags.Void == false && lstBody[k].RowType == _RowType.Details)
                                                {
                                                    if (!lstBody[k].Flags.SuspendFA || lstBody[k].AuthStatus != _AuthStatus.Pending)
                                                    {
                                                        if (objColProp.ApportionOn <= 2)
                                                        { //-- Default Apportion expenses based on Pcs, Gross Qty and Invoice...
                                                            switch (objColProp.ApportionOn)
                                                            {
                                                                case 0:
                                                                    dBasisValue = Math.Abs(lstBody[k].Sales.BaseQuantity);
                                                                    break;
                                                                case 1:
                                                                    dBasisValue = lstBody[k].Sales.OrigGross;
                                                                    break;
                                                                case 2:
                                                                    dBasisValue = Math.Abs(lstBody[k].OriginalAmounts[1]);
                                                                    break;
                                                            }
                                                        }
                                                        else
                                                        // set the contri factor for screen column based Apportion
                                                        {
                                                            if (lstBody[k].Sales != null && lstBody[k].Sales.ScreenData != null)
                                                            {
                                                                for (int l = 0; l < lstBody[k].Sales.ScreenData.Length; l++)
                                                                {
                                                                    // to identify the field in a screen collection. Stops when the footer field id is found.
                                                                    if ((lstBody[k].Sales.ScreenData[l].FieldId & 0xFFFFFF) == (objColProp.ApportionOn & 0xFFFFFF))
                                                                    {
                                                                        dBasisValue = Math.Abs(lstBody[k].Sales.ScreenData[l].Value);
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        dResidual[k] = (((ScreenData)m_objTrans.Footer[i]).Value / dApportionValue * (dBasisValue));
                                                        iSign = dResidual[k] < decimal.Zero ? -1 : 1;
                                                        if (ROUNDOFF)
                                                            dResidual[k] = FConvert.RoundOff(Math.Abs(dResidual[k]), GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)(int)GlobalPref.DefaultCurrency.RoundingType);
                                                        dResidual[k] *= iSign;
                                                        // On the code side the shares come off
                                                        // OriginalAmounts[0] of every eligible row, with no
                                                        // account comparison.
                                                        lstBody[k].OriginalAmounts[0] -= dResidual[k];
                                                        dApportionBalance -= dResidual[k];
                                                    }
                                                }
                                            }

                                            if (dApportionBalance != decimal.Zero)
                                                lstBody[0].OriginalAmounts[0] -= dApportionBalance;
                                        }
                                    }
                                    else
                                    {
                                        lstBody[0].OriginalAmounts[0] -= ((ScreenData)m_objTrans.Footer[i]).Value;
                                    }

                                    bCode = false;
                                }
                                else
                                    bCode = true;
                                break;
                        }

                        // A footer AC row is added unless the footer is AddToNet 2 with no
                        // accounts. AddToNet 1 negates the amount so the row mirrors the
                        // deduction.
                        if (objColProp.AddToNet != 2 || objColProp.Account1 > 0 || objColProp.Account2 > 0 )
                        {
                            // For example, a footer of 50 with AddToNet 1 and both accounts set
                            // becomes an AC row with -50 on each side, flagged as a footer row.
                            TransBody objBody = new TransBody();
                            objBody.RowType = _RowType.AC;
                            objBody.Flags.FooterRow = true;
                            // For AddToNet 0 and 1 both sides are always filled; for AddToNet 2
                            // only the sides marked false above, which are the sides with their
                            // own account.
                            if (objColProp.AddToNet != 2 || !bCode)
                            {
                                objBody.Code = code;
                                objBody.OriginalAmounts[0] = ((ScreenData)m_objTrans.Footer[i]).Value *
                                                         (objColProp.AddToNet == 1 ? -1 : 1);
                                // Sales to Price Difference Expense, fixed quantity is deducting...
                                if (objColProp.AddToNet == 1 && objColProp.VATType == 0 && objColProp.Account2 > 0
                                    && ((ScreenData)m_objTrans.Footer[i]).Value > decimal.Zero)
                                    objBody.Quantity = 0;
                                // A code account of 0 adds no type here; the fallback below adds
                                // the first row's type instead.
                                if (code > 0)
                                    lstExtraCodeTypes.Add(objColProp.Account1Type);
                            }
                            if (objColProp.AddToNet != 2 || !bBook)
                            {
                                objBody.Book = book;
                                objBody.OriginalAmounts[1] = ((ScreenData)m_objTrans.Footer[i]).Value *
                                                        (objColProp.AddToNet == 1 ? -1 : 1);
                                // With no book account, the book type is added below from the
                                // first row, so each footer row adds exactly one book type.
                                if (book > 0)
                                    lstExtraBookTypes.Add(objColProp.Account2Type);
                            }
                            if (objBody.Code <= 0)
                            {
                                objBody.Code = m_objTrans.BodyData[0].Code;
                                lstExtraCodeTypes.Add(m_lstCodeTypes[0]);
                            }
                            if (objBody.Book <= 0)
                            {
                                objBody.Book = m_objTrans.BodyData[0].Book;
                                lstExtraBookTypes.Add(m_lstBookTypes[0]);
                            }

                            // Footer rows take tags, currency and rate from the first body row.
                            objBody.FATag = m_objTrans.BodyData[0].FATag;
                            objBody.InvTag = m_objTrans.BodyData[0].InvTag;
                            objBody.CurrencyId = m_objTrans.BodyData[0].CurrencyId;
                            objBody.ExchangeRate = m_objTrans.BodyData[0].ExchangeRate;
                            objBody.Tags = m_objTrans.BodyData[0].Tags;
                            
                            // Footer AC rows are appended to lstBody only; BodyData receives them
                            // when it is reassigned from lstBody below.
                            lstBody.Add(objBody);
                        }
                    }
                    ++i;
                }
                // combined with  m_lstCodeTypes.AddRange(lstExtraCodeTypes); beflow main expense 
                // this is done because footer if not entered velue, but apportion ac go to added..
                m_lstBookTypes.AddRange(lstExtraBookTypes);
                // After this, lstBody and both type lists again have the same length.
                m_lstCodeTypes.AddRange(lstExtraCodeTypes);
                #endregion
            }
            #endregion

            #region Empty Footer Part to add the interest type

            // This is used to add the zero valued footer fields, which is used in our account posting
            // like footer interest, discount account.
            List<TransBody> lstTemp = new List<TransBody>();

            // To add the Footer ACs which doesn't affect UI, but affect posting

            i = 0;
            // Header fields with DataTypeId 6 that are flagged PostToAccount become AC rows. A
            // side without its own account falls back to the first row's account. Without a
            // default the amount is read from the control chosen by FieldBehaviour, and text that
            // is not a number makes Convert.ToDecimal throw.
            while (i < m_lstHeaderFields.Count)
            {
                // Only header fields with DataTypeId 6 and PostToAccount set create rows; other
                // header fields are passed over.
                if (m_lstHeaderFields[i].DataTypeId == 6 && m_lstHeaderFields[i].PostToAccount)
                {
                    decimal dAmount = 0;
                    if (string.IsNullOrEmpty(m_lstHeaderFields[i].DefaultValue))
                    {
                        if (m_lstHeaderFields[i].FieldBehaviour == 1)
                            dAmount = Convert.ToDecimal(((FPasswordBox)m_lstHeaderFields[i].Control).Text);
                        else if (m_lstHeaderFields[i].FieldBehaviour == 2)
                            dAmount = Convert.ToDecimal(((FOptionControl)m_lstHeaderFields[i].Control).Text);
                        else
                            dAmount = Convert.ToDecimal(((FTextBox)m_lstHeaderFields[i].Control).FText);
                    }
                    else
                    {
                        // A default value is evaluated as a formula for record 0.
                        dAmount = (EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, 0));
                    }
                    TransBody objBody = new TransBody();
                    objBody.Code = m_lstHeaderFields[i].Account1 > 0 ?
                                    m_lstHeaderFields[i].Account1 :
                                    m_objTrans.BodyData[0].Code;
                    AccountTypes enmCType1 = m_lstHeaderFields[i].Account1 > 0 ?
                                    m_lstHeaderFields[i].Account1Type : m_lstCodeTypes[0];
                    objBody.Book = m_lstHeaderFields[i].Account2 > 0 ?
                                    m_lstHeaderFields[i].Account2 :
                                    m_objTrans.BodyData[0].Book;
                    AccountTypes enmBType2 = m_lstHeaderFields[i].Account2 > 0 ?
                                    m_lstHeaderFields[i].Account2Type :
                                    m_lstBookTypes[0];

                    objBody.InvTag = m_objTrans.BodyData[0].InvTag;
                    objBody.FATag = m_objTrans.BodyData[0].FATag;
                    // The first row's tags are used only when they exist; otherwise the new row
                    // keeps its own Tags.
                    if (m_objTrans.BodyData[0].Tags != null)
                        objBody.Tags = m_objTrans.BodyData[0].Tags;
                    // Both sides carry the same amount, so a header amount of 75 puts 75 on the
                    // code side and 75 on the book side.
                    objBody.OriginalAmounts[1] = objBody.OriginalAmounts[0] = dAmount;
                    objBody.RowType = _RowType.AC;
                    // In detailed posting every header row is kept. Otherwise rows with the same
                    // accounts, tags and tag values are merged, and the types are added only for a
                    // new row.
                    if (m_objVoucherSettings.Misc.DetailedPosting)
                    {
                        lstBody.Add(objBody);
                        m_lstCodeTypes.Add(enmCType1);
                        m_lstBookTypes.Add(enmBType2);
                    }
                    else
                    {
                        // Rows are merged only with earlier header rows in lstTemp, never with
                        // body or footer rows.
                        int j = 0;
                        for (; j < lstTemp.Count; j++)
                        {
                            if (lstTemp[j].Code == objBody.Code &&
                                lstTemp[j].Book == objBody.Book &&
                                lstTemp[j].FATag == objBody.FATag &&
                                lstTemp[j].InvTag == objBody.InvTag &&
                                lstTemp[j].Tags.Length == objBody.Tags.Length)
                            {
                                int k = 0;
                                for (; k < lstTemp[j].Tags.Length; k++)
                                {
                                    if (lstTemp[j].Tags[k] != objBody.Tags[k])
                                        break;
                                }

                                if (k == lstTemp[j].Tags.Length)
                                {
                                    lstTemp[j].OriginalAmounts[0] += objBody.OriginalAmounts[0];
                                    lstTemp[j].OriginalAmounts[1] += objBody.OriginalAmounts[1];
                                    break;
                                }
                            }
                        }
                        if (j == lstTemp.Count)
                        {
                            lstTemp.Add(objBody);
                            m_lstCodeTypes.Add(enmCType1);
                            m_lstBookTypes.Add(enmBType2);
                        }
                    }
                }
                ++i;
            }

            lstBody.AddRange(lstTemp);
            // From here on, BodyData and lstBody hold the same row objects at the same indexes.
            m_objTrans.BodyData = lstBody.ToArray();
            #endregion

            decimal dExtraTotalCustomer = decimal.Zero;
            decimal dExtraTotalCreditor = decimal.Zero;

            #region Net Calculation
            dTotal = 0;
            decimal dFATotal = 0;
            // bodyExistArray lists the indexes already handled as part of an earlier row's group,
            // so each row is rounded and balanced once.
            List<int> bodyExistArray = new List<int>();
            // Rows are grouped by their Code and Book pair. The first row of each group is rounded
            // and later rows in the group are adjusted and rounded too. bodyExistArray records the
            // rows already handled so each one is processed once.
            for (i = 0; i < lstBody.Count; i++)
            {
                if (bodyExistArray.Contains(i))
                {
                    continue;
                }

                // Details rows, zero rows, transfer-to-P&L rows and sales journal rows are left
                // out.
                if (!(lstBody[i].Flags.TransferToPnL ||
                    lstBody[i].RowType == _RowType.TransferToPnL ||
                    lstBody[i].RowType == _RowType.SalesJournal ||
                    (lstBody[i].OriginalAmounts[0] == decimal.Zero &&
                    lstBody[i].OriginalAmounts[1] == decimal.Zero) ||
                    lstBody[i].RowType == _RowType.Details
                    ))
                {
                    dTotal = decimal.Zero;
                    dFATotal = dTotal;
                    if (!lstBody[i].Flags.TransferToPnL &&
                        lstBody[i].RowType != _RowType.TransferToPnL &&
                        lstBody[i].RowType != _RowType.SalesJournal)
                    {

                        if (lstBody[i].RowType == _RowType.Total &&
                        lstBody[i].SubTotalType == _SubTotalType.TotalFA)
                        {
                            dFATotal = dExtraTotalCustomer + dExtraTotalCreditor;
                            dTotal += dFATotal;
                        }

                        dTotal = lstBody[i].OriginalAmounts[0];
                        dTotal = lstBody[i].OriginalAmounts[1];
                    }

                    // BodyData and lstBody now hold the same objects at the same indexes, so flags
                    // read through one and amounts written through the other concern the same row.
                    if (!m_objTrans.BodyData[i].Flags.SuspendFA)
                    {
                        if (!lstBody[i].Flags.ScreenValueInBase)
                        {
                            // Rounding is done on the absolute value and the sign is put back, so
                            // -2.345 rounds the same way as 2.345. Rows entered in base currency
                            // are not rounded here.
                            lstBody[i].OriginalAmounts[0] = FRoundOff(
                                    Math.Abs(lstBody[i].OriginalAmounts[0]),
                                    m_dGeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[i].OriginalAmounts[0]);

                            lstBody[i].OriginalAmounts[1] = FRoundOff(
                                    Math.Abs(lstBody[i].OriginalAmounts[1]),
                                    m_dGeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[i].OriginalAmounts[1]);
                        }
                        if (!lstBody[i].Flags.TransferToPnL &&
                        lstBody[i].RowType != _RowType.TransferToPnL &&
                        lstBody[i].RowType != _RowType.SalesJournal)
                        {
                            dTotal -= lstBody[i].OriginalAmounts[0];
                            dTotal -= lstBody[i].OriginalAmounts[1];
                        }
                        bodyExistArray.Add(i);
                        // Rows after i with the same Code and Book form its group; each is handled
                        // here once and then skipped by the outer loop.
                        for (int j = i + 1; j < lstBody.Count; j++)
                        {
                            if (m_objTrans.BodyData[j].Code == m_objTrans.BodyData[i].Code
                                && m_objTrans.BodyData[j].Book == m_objTrans.BodyData[i].Book)
                            {
                                if (!(m_objTrans.BodyData[j].Flags.TransferToPnL ||
                                    m_objTrans.BodyData[j].RowType == _RowType.TransferToPnL ||
                                    m_objTrans.BodyData[j].RowType == _RowType.SalesJournal ||
                                    (m_objTrans.BodyData[j].OriginalAmounts[0] == decimal.Zero &&
                                    m_objTrans.BodyData[j].OriginalAmounts[1] == decimal.Zero) ||
                                    m_objTrans.BodyData[j].RowType == _RowType.Details
                                    ))
                                {
                                    // Because row j shares row i's Code, the choice below is the
                                    // same for the whole group: a group on row 0's code account
                                    // adds row i's rounded amounts, and any other group adds the
                                    // running dTotal.
                                    if (!m_objTrans.BodyData[i].Flags.TransferToPnL &&
                                        m_objTrans.BodyData[i].RowType != _RowType.TransferToPnL &&
                                        m_objTrans.BodyData[i].RowType != _RowType.SalesJournal)
                                    {
                                        // A later row on the first row's code account takes the
                                        // group's first amounts. Other rows take the running
                                        // dTotal.
                                        m_objTrans.BodyData[j].OriginalAmounts[0] +=
                                            m_objTrans.BodyData[j].Code == m_objTrans.BodyData[0].Code
                                            ? m_objTrans.BodyData[i].OriginalAmounts[0]
                                            : dTotal;
                                        m_objTrans.BodyData[j].OriginalAmounts[1] +=
                                            m_objTrans.BodyData[j].Code == m_objTrans.BodyData[0].Code
                                            ? m_objTrans.BodyData[i].OriginalAmounts[1]
                                            : dTotal;
                                    }

                                    if (!m_objTrans.BodyData[j].Flags.SuspendFA)
                                    {
                                        // The base-currency flag is read from the group's first
                                        // row, not from row j.
                                        if (!lstBody[i].Flags.ScreenValueInBase)
                                        {
                                            lstBody[j].OriginalAmounts[0] = FRoundOff(
                                                Math.Abs(lstBody[j].OriginalAmounts[0]),
                                                m_dGeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[j].OriginalAmounts[0]);

                                            lstBody[j].OriginalAmounts[1] = FRoundOff(
                                                Math.Abs(lstBody[j].OriginalAmounts[1]),
                                                m_dGeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[j].OriginalAmounts[1]);
                                        }
                                    }

                                    if (!m_objTrans.BodyData[i].Flags.TransferToPnL &&
                                        m_objTrans.BodyData[i].RowType != _RowType.TransferToPnL &&
                                        m_objTrans.BodyData[i].RowType != _RowType.SalesJournal)
                                    {
                                        // Row j's rounded sides are taken off the running dTotal
                                        // before the next row of the group reads it.
                                        dTotal -= lstBody[j].OriginalAmounts[0];
                                        dTotal -= lstBody[j].OriginalAmounts[1];
                                    }
                                    bodyExistArray.Add(j);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Rounding Difference
            if (m_bSalesType)
            {
                decimal dDTotal = decimal.Zero;
                decimal dCTotal = decimal.Zero;
                decimal dValue = decimal.Zero;
                decimal dValue1 = decimal.Zero;
                decimal diffValue = decimal.Zero;
                // Each side is signed by m_bNegative. Positive values add to dCTotal and negative
                // values to dDTotal. A nonzero sum is a rounding gap, and it is put on row 0's
                // code side. For example, dDTotal -100.01 and dCTotal 100 give a gap of 0.01, and
                // since 100.01 > 100 it is added.
                for (i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    // For example, with m_bNegative false, a row with code side 100 and book side
                    // 100 adds 100 to dCTotal and -100 to dDTotal.
                    dValue = m_objTrans.BodyData[i].OriginalAmounts[0];
                    dValue1 = m_objTrans.BodyData[i].OriginalAmounts[1];

                    if (m_bNegative)
                        dValue = -dValue;
                    else
                        dValue1 = -dValue1;
                    if (dValue > decimal.Zero)
                        dCTotal += dValue;

                    if (dValue1 > decimal.Zero)
                        dCTotal += dValue1;

                    if (dValue < decimal.Zero)
                        dDTotal += dValue;

                    if (dValue1 < decimal.Zero)
                        dDTotal += dValue1;
                }
                if (dDTotal != dCTotal)
                {
                    if (Math.Abs(dDTotal + dCTotal) != decimal.Zero)
                    {
                        diffValue = Math.Abs(dDTotal + dCTotal);
                        dValue = m_objTrans.BodyData[0].OriginalAmounts[0];
                        dValue1 = m_objTrans.BodyData[0].OriginalAmounts[1];
                        if (m_bNegative)
                            dValue = -dValue;
                        else
                            dValue1 = -dValue1;
                        // Otherwise the gap is subtracted, so dDTotal -99.99 and dCTotal 100 take
                        // 0.01 off row 0's code side.
                        if (-dDTotal > dCTotal)
                        {
                            if (dValue > decimal.Zero)
                                m_objTrans.BodyData[0].OriginalAmounts[0] += diffValue;
                            else
                                m_objTrans.BodyData[0].OriginalAmounts[0] += diffValue;
                        }
                        else
                        {
                            if (dValue > decimal.Zero)
                                m_objTrans.BodyData[0].OriginalAmounts[0] -= diffValue;
                            else
                                m_objTrans.BodyData[0].OriginalAmounts[0] -= diffValue;
                        }
                    }
                }
            }
            #endregion

            #region Invoice and Ex Amount

            // dTotal, dFATotal and bodyExistArray are reset so this pass groups the rows afresh.
            dTotal = 0;
            dFATotal = 0;
            bodyExistArray = new List<int>();
            // For the first row of each group, the original amounts are converted to base amounts
            // with the row's rate and rounded, then copied back into the original amounts. Later
            // rows in the group copy back only when their rate is 1.
            for (i = 0; i < lstBody.Count; i++)
            {
                if (bodyExistArray.Contains(i))
                {
                    continue;
                }
                // The same rows as in the net calculation are left out: transfer-to-P&L, sales
                // journal, Details and all-zero rows.
                if (!(lstBody[i].Flags.TransferToPnL ||
                    
                    lstBody[i].RowType == _RowType.TransferToPnL ||
                    lstBody[i].RowType == _RowType.SalesJournal ||
                    (lstBody[i].OriginalAmounts[0] == decimal.Zero &&
                    lstBody[i].OriginalAmounts[1] == decimal.Zero) ||
                    lstBody[i].RowType == _RowType.Details
                    ))
                {
                    dTotal = m_objTrans.BodyData[i].OriginalAmounts[1];
                    dTotal = m_objTrans.BodyData[i].OriginalAmounts[1];
                    dFATotal = dTotal;

                    if (!m_objTrans.BodyData[i].Flags.SuspendFA)
                    {
                        // Transaction centre amount for net adjustment
                        if (!lstBody[i].Flags.TransferToPnL &&
                        lstBody[i].RowType != _RowType.TransferToPnL &&
                        lstBody[i].RowType != _RowType.SalesJournal)
                        {
                            dTotal -= lstBody[i].OriginalAmounts[0] * lstBody[i].ExchangeRate;
                            dTotal -= lstBody[i].OriginalAmounts[1] * lstBody[i].ExchangeRate;
                        }
                        // vat amount for none inventory transactions.
                        if (!lstBody[i].Flags.TransferToPnL &&
                        lstBody[i].RowType != _RowType.TransferToPnL &&
                        lstBody[i].RowType != _RowType.SalesJournal)
                        {
                            // For example, a code side of 100 at a rate of 3.5 becomes 350 in base
                            // currency before rounding.
                            lstBody[i].Amounts[0] = FRoundOff(lstBody[i].OriginalAmounts[0] * lstBody[i].ExchangeRate, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);
                            dFATotal -= lstBody[i].Amounts[0];

                            lstBody[i].Amounts[1] = FRoundOff(lstBody[i].OriginalAmounts[1] * lstBody[i].ExchangeRate, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);
                            dFATotal -= lstBody[i].Amounts[1];
                        }
                        // The base amounts are then rounded on their absolute value with the sign
                        // put back, as in the net calculation.
                        lstBody[i].Amounts[0] = FRoundOff(
                                    Math.Abs(lstBody[i].Amounts[0]),
                                    GlobalPref.DefaultCurrency.GeneralRoundOff,
                                    GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[i].Amounts[0]);
                        lstBody[i].Amounts[1] = FRoundOff(
                                Math.Abs(lstBody[i].Amounts[1]),
                                GlobalPref.DefaultCurrency.GeneralRoundOff,
                                GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[i].Amounts[1]);
                            lstBody[i].OriginalAmounts[0] = lstBody[i].Amounts[0];
                            lstBody[i].OriginalAmounts[1] = lstBody[i].Amounts[1];

                        // Transfer-to-P&L and sales journal rows reset the running totals so they
                        // do not carry into the group.
                        if (
                            (lstBody[i].Flags.TransferToPnL ||
                            lstBody[i].RowType == _RowType.TransferToPnL ||
                            lstBody[i].RowType == _RowType.SalesJournal))
                        {
                            dFATotal = 0;
                            dTotal = 0;
                        }

                        bodyExistArray.Add(i);
                        if ((VTTYPE)((int)m_iVoucherType & 0xFF00) == VTTYPE.Sales &&
                            lstBody[i].RowType == _RowType.Total &&
                            lstBody[i].SubTotalType == _SubTotalType.TotalFA)
                        {
                            dFATotal = 0;
                        }
                        for (int j = i + 1; j < lstBody.Count; j++)
                        {
                            if ((m_objTrans.BodyData[j].Code == m_objTrans.BodyData[i].Code
                                && m_objTrans.BodyData[j].Book == m_objTrans.BodyData[i].Book))
                            {

                                if (!(m_objTrans.BodyData[j].Flags.TransferToPnL ||
                                    m_objTrans.BodyData[j].RowType == _RowType.TransferToPnL ||
                                    m_objTrans.BodyData[j].RowType == _RowType.SalesJournal ||
                                    (m_objTrans.BodyData[j].OriginalAmounts[0] == decimal.Zero &&
                                    m_objTrans.BodyData[j].OriginalAmounts[1] == decimal.Zero) ||
                                    m_objTrans.BodyData[j].RowType == _RowType.Details
                                    ))
                                {
                                    if (!m_objTrans.BodyData[i].Flags.TransferToPnL &&
                                        m_objTrans.BodyData[i].RowType != _RowType.TransferToPnL &&
                                        m_objTrans.BodyData[i].RowType != _RowType.SalesJournal)
                                    {

                                        // When row j is not suspended, the block below recomputes
                                        // Amounts from its own OriginalAmounts and replaces this
                                        // sum, so the sum stays only on suspended rows.
                                        m_objTrans.BodyData[j].Amounts[0] +=
                                            (m_objTrans.BodyData[j].Code != m_objTrans.BodyData[0].Code
                                            ? dTotal : m_objTrans.BodyData[i].OriginalAmounts[0]
                                           );
                                        m_objTrans.BodyData[j].Amounts[1] +=
                                            (m_objTrans.BodyData[j].Code != m_objTrans.BodyData[0].Code
                                            ? dTotal : m_objTrans.BodyData[i].OriginalAmounts[1]
                                            );
                                    }
                                    if (!m_objTrans.BodyData[j].Flags.SuspendFA)
                                    {
                                        lstBody[j].Amounts[0] = FRoundOff(
                                                lstBody[j].OriginalAmounts[0] * lstBody[j].ExchangeRate,
                                                GlobalPref.DefaultCurrency.GeneralRoundOff,
                                                GlobalPref.DefaultCurrency.RoundingType);
                                        lstBody[j].Amounts[1] = FRoundOff(
                                                lstBody[j].OriginalAmounts[1] * lstBody[j].ExchangeRate,
                                                GlobalPref.DefaultCurrency.GeneralRoundOff,
                                                GlobalPref.DefaultCurrency.RoundingType);
                                        lstBody[j].Amounts[0] = FRoundOff(
                                                Math.Abs(lstBody[j].Amounts[0]),
                                                GlobalPref.DefaultCurrency.GeneralRoundOff,
                                                GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[j].Amounts[0]);
                                        lstBody[j].Amounts[1] = FRoundOff(
                                                Math.Abs(lstBody[j].Amounts[1]),
                                                GlobalPref.DefaultCurrency.GeneralRoundOff,
                                                GlobalPref.DefaultCurrency.RoundingType) * Math.Sign(lstBody[j].Amounts[1]);
                                        // Only rows at a rate of exactly 1 copy the base amounts
                                        // back into the original amounts; rows at any other rate
                                        // keep their original amounts.
                                        if (m_objTrans.BodyData[j].ExchangeRate == 1)
                                        {
                                            lstBody[j].OriginalAmounts[0] = lstBody[j].Amounts[0];
                                            lstBody[j].OriginalAmounts[1] = lstBody[j].Amounts[1];
                                        }
                                        if (!m_objTrans.BodyData[i].Flags.TransferToPnL &&
                                            m_objTrans.BodyData[i].RowType != _RowType.TransferToPnL &&
                                            m_objTrans.BodyData[i].RowType != _RowType.SalesJournal)
                                        {
                                            dTotal -= lstBody[j].Amounts[0];
                                            dTotal -= lstBody[j].Amounts[1];
                                        }
                                        bodyExistArray.Add(j);
                                        if ((VTTYPE)((int)m_iVoucherType & 0xFF00) == VTTYPE.Sales &&
                                            lstBody[j].RowType != _RowType.Total &&
                                            lstBody[j].SubTotalType == _SubTotalType.TotalFA)
                                        {
                                            dFATotal = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Correct Body Order and Values

            // Outward documents flip the quantity signs. Inward, job-working and transfer vouchers
            // keep them. m_bNegative chooses which side's amounts are negated. For non-sales
            // vouchers only Details rows are flipped.
            for (i = 0; i < m_objTrans.BodyData.Length; i++)
            {
                if (m_bSalesType)
                {
                    if (m_objTrans.BodyData[i].Sales != null && !m_bInwardsDoc && (VTTYPE)((int)m_iVoucherType & 0xFF00) != VTTYPE.ProductionJobWorking && !FConvert.IsItTransfer(m_iVoucherType))
                    {
                        // For example, an outward sale of 5 units is stored with a quantity of -5.
                        m_objTrans.BodyData[i].Sales.BaseQuantity *= -1;
                        m_objTrans.BodyData[i].Sales.AlternateQuantity *= -1;
                        m_objTrans.BodyData[i].Sales.Quantity *= -1;
                    }
                    // For sales types every row is flipped, AC and footer rows included; with
                    // m_bNegative set the code side changes sign, otherwise the book side.
                    if (m_bNegative)
                    {
                        m_objTrans.BodyData[i].Amounts[0] *= -1;
                        m_objTrans.BodyData[i].OriginalAmounts[0] *= -1;
                    }
                    else
                    {
                        m_objTrans.BodyData[i].Amounts[1] *= -1;
                        m_objTrans.BodyData[i].OriginalAmounts[1] *= -1;
                    }
                }

                else if (m_objTrans.BodyData[i].RowType == _RowType.Details)
                {
                    if (m_bNegative)
                    {
                        m_objTrans.BodyData[i].Amounts[0] *= -1;
                        m_objTrans.BodyData[i].OriginalAmounts[0] *= -1;
                    }
                    else
                    {
                        m_objTrans.BodyData[i].Amounts[1] *= -1;
                        m_objTrans.BodyData[i].OriginalAmounts[1] *= -1;
                    }
                }
            }
            #endregion

            // This is for Header fields, which should be entered in the 0th row... Like shipping/discount type 
            // columns.
            decimal dExpense = decimal.Zero;

            #region Apportion header fields to the voucher body

            // Posted header layout columns that have a default formula and do not feed the footer
            // adjust row 0. The account types decide which side takes the amount. When both
            // accounts are parties, row 0 is left unchanged.
            foreach (FieldProperties objPair in m_lstLayoutCols)
            {
                // Columns that feed the footer are handled by the footer steps, so they are
                // skipped here, along with unposted columns and columns without a default formula.
                if (objPair.FooterContribution)
                    continue;
                if (!objPair.PostToAccount)
                    continue;
                if (string.IsNullOrEmpty(objPair.DefaultValue))
                    continue;

                if (objPair.AddToNet == 0)
                {
                    #region Expense Increase

                    // The formula is evaluated for record 0, and its result adjusts only row 0.
                    dExpense = EvaluateBodyFormula(objPair.DefaultValue, 0);

                    // When Account1 is a party or liability clearing account, or expenditure with
                    // a cash or bank first row, a party Account2 leaves row 0 as it is, a party
                    // Account1 raises the code side, and expenditure lowers the book side.
                    if (objPair.Account1Type == AccountTypes.Creditors ||
                        objPair.Account1Type == AccountTypes.Debtors || objPair.Account1Type == AccountTypes.LiabilitiesClrg ||
                        (objPair.Account1Type == AccountTypes.EXPENDITURE &&
                        m_lstBookTypes[0] == AccountTypes.Cash) ||
                        (objPair.Account1Type == AccountTypes.EXPENDITURE &&
                        m_lstBookTypes[0] == AccountTypes.Bank))
                    {
                        if (objPair.Account2Type == AccountTypes.Creditors ||
                            objPair.Account2Type == AccountTypes.Debtors)
                        {

                        }
                        else
                        {
                            if (objPair.Account1Type == AccountTypes.Creditors ||
                                objPair.Account1Type == AccountTypes.Debtors)
                            {
                                #region Debit adjustments

                                m_objTrans.BodyData[0].OriginalAmounts[0] += dExpense;
                            }
                            else
                            {
                                m_objTrans.BodyData[0].OriginalAmounts[1] -= dExpense;
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Otherwise a party Account2 lowers only the book side, and any other pair
                        // moves both sides, so an expense of 40 adds 40 to the code side and takes
                        // 40 off the book side.
                        if (objPair.Account2Type == AccountTypes.Creditors ||
                            objPair.Account2Type == AccountTypes.Debtors)
                        {
                            m_objTrans.BodyData[0].OriginalAmounts[1] -= dExpense;
                        }
                        else
                        {
                            m_objTrans.BodyData[0].OriginalAmounts[0] += dExpense;
                            m_objTrans.BodyData[0].OriginalAmounts[1] -= dExpense;
                        }
                    }

                    #endregion
                }
                else if (objPair.AddToNet == 1)
                {
                    #region Discount Case

                    // The discount case mirrors the expense case with INCOME in place of
                    // expenditure: a party Account1 lowers the book side and income raises the
                    // code side.
                    dExpense = EvaluateBodyFormula(objPair.DefaultValue, 0);

                    if (objPair.Account1Type == AccountTypes.Debtors ||
                        objPair.Account1Type == AccountTypes.Creditors || objPair.Account1Type == AccountTypes.LiabilitiesClrg ||
                        (objPair.Account1Type == AccountTypes.INCOME &&
                        m_lstBookTypes[0] == AccountTypes.Cash) ||
                        (objPair.Account1Type == AccountTypes.INCOME &&
                        m_lstBookTypes[0] == AccountTypes.Bank))
                    {
                        if (objPair.Account2Type == AccountTypes.Creditors ||
                            objPair.Account2Type == AccountTypes.Debtors)
                        {

                        }
                        else
                        {
                            if (objPair.Account1Type == AccountTypes.Creditors ||
                                objPair.Account1Type == AccountTypes.Debtors)
                            {
                                m_objTrans.BodyData[0].OriginalAmounts[1] -= dExpense;
                            }
                            else
                            {
                                m_objTrans.BodyData[0].OriginalAmounts[0] += dExpense;
                            }
                        }
                    }
                    else
                    {
                        if (objPair.Account2Type == AccountTypes.Creditors ||
                            objPair.Account2Type == AccountTypes.Debtors)
                        {
                            m_objTrans.BodyData[0].OriginalAmounts[0] += dExpense;
                        }
                        else
                        {
                            m_objTrans.BodyData[0].OriginalAmounts[0] += dExpense;
                            m_objTrans.BodyData[0].OriginalAmounts[1] -= dExpense;
                        }
                    }

                    #endregion
                }
                else
                {
                    #region Not Known where it goes to..
                    dExpense = EvaluateBodyFormula(objPair.DefaultValue, 0);
                    #endregion
                }
            }
            #endregion //Apportion header fields to the voucher body

            //Without this change , when change the currency to foreign, body activity amount is not changed...
            decimal dExchangeRate = m_objTrans.BodyData[0].ExchangeRate;
            // The final base amount rounds original × first-row rate to the exchange round-off,
            // then multiplies by the currency multiplier and rounds to it. Every row uses the
            // first row's rate here.
            decimal dMultiPrecision = GlobalPref.DefaultCurrency.Multiplier;
            // For example, a side of 100 with a first-row rate of 3.5 gives 350 before the two
            // rounding steps.
            for (int j = 0; j < m_objTrans.BodyData.Length; j++)
            {
                m_objTrans.BodyData[j].Amounts[0] =
                    FConvert.RoundOff(FConvert.RoundOff((m_objTrans.BodyData[j].OriginalAmounts[0] * dExchangeRate), m_dExchangeRoundOff, RoundingType.Normal) * dMultiPrecision, dMultiPrecision, RoundingType.Normal);

                m_objTrans.BodyData[j].Amounts[1] =
                    FConvert.RoundOff(FConvert.RoundOff((m_objTrans.BodyData[j].OriginalAmounts[1] * dExchangeRate), m_dExchangeRoundOff, RoundingType.Normal) * dMultiPrecision, dMultiPrecision, RoundingType.Normal);
            }
            // CalcNet returning 1 or 2 stops the save with a message and returns false. Any other
            // result continues.
            switch (CalcNet(m_objTrans))
            {
                // 0 lets the method go on to record the link values.
                case 0:
                    break;

                case 1:
                    MessageBox.Show("Exchange gain account not defined. Set it in preference to continue.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;

                case 2:
                    MessageBox.Show("Exchange loss account not defined. Set it in preference to continue.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
            }

            //For Qty Discount Preload for lastamount and nextamount Linkcolumns            
            if (m_lstLinkColumns.Count > 0)
            {
                // Each link column's Tag holds FieldProperties whose own Tag holds the
                // LinkDefinition.
                for (i = 0; i < m_lstLinkColumns.Count; i++)
                {                                        
                    FieldProperties field = m_lstLinkColumns[i].Tag as FieldProperties;
                    LinkDefinition linkDef = field.Tag as LinkDefinition;
                    int currentLinkId = linkDef.LinkId;
                    // The top byte of MasterLink chooses which value is recorded as used. For
                    // example, 0x03000000 >> 24 gives 3, which records the base quantity.
                    byte linkType = (byte)((field.MasterLink & 0xFF000000) >> 24);

                    // Only links that are not used for loading get UsedValue updated. Every value
                    // is stored as an absolute value, so the sign flips above do not affect it.
                    if (!linkDef.UseLinkForLoading)
                    {
                        // Every Details row with links is checked, and each link entry with this
                        // LinkId has its used value overwritten.
                        for (int j = 0; j < m_objTrans.BodyData.Length; j++)
                        {
                            if (m_objTrans.BodyData[j].RowType == _RowType.Details && m_objTrans.BodyData[j].Links != null)
                            {
                                for (int k = 0; k < m_objTrans.BodyData[j].Links.Length; k++)
                                {
                                    if (m_objTrans.BodyData[j].Links[k].LinkId == currentLinkId)
                                    {
                                        // Types 1, 3, 5 and 6 read the row's Sales data; a link
                                        // type above 6 records nothing.
                                        switch (linkType)
                                        {
                                            case 0: // all
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].Amounts[0]);
                                                break;
                                            case 1: // gross
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].Sales.Gross);
                                                break;
                                            case 2: // Value
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].Amounts[1]);
                                                break;
                                            case 3: // quantity
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].Sales.BaseQuantity);
                                                break;
                                            case 4: // original amount
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].OriginalAmounts[0]);
                                                break;
                                            case 5: // original gross
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].Sales.OrigGross);
                                                break;
                                            case 6: // alternate quantity
                                                m_objTrans.BodyData[j].Links[k].UsedValue = Math.Abs(m_objTrans.BodyData[j].Sales.AlternateQuantity);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reaching the end means BodyData holds the full set of posting rows, the type lists
            // match it, and the link values are recorded.
            return true;
        }

        #endregion
    }
}
