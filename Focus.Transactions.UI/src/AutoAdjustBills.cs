/*
 * Allocates a voucher's amount, split by tag over its breakup rows, against a party's pending
 * bills. It turns the result into BillAdjustment rows for new references, on-account amounts,
 * installments, bill settlements and discounts. The constructor does all the work:
 * RefreshScreenData sets the totals and AR or AP tags, merges the breakup rows, loads pending
 * bills from the server and applies the voucher's earlier references. AdjustOnFIFO or PickNewRef
 * then allocates, and OK() writes AdjustedBills and the signed totals. m_lstPendingBills and
 * m_arrPendingBills share the same BillAdjustment objects, so a pick made through the list is what
 * OK() reads. Many methods catch exceptions and show the message in a box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    public class AutoAdjustBills
    {
        /// <summary>
        /// Stores the installment count that CalculeteInstalments splits the new-reference amount
        /// into. iTotalInstallments starts at 1, which gives a single installment holding the whole
        /// amount.
        /// </summary>
        public int NoOfInstallments
        {
            set { iTotalInstallments = value; }
        }
        /// <summary>
        /// The voucher total in base currency. CalculateAdjustmentAmount sums the breakup rows into
        /// it, and AssignARAPTag and the Both-type tag rule read its sign. At the end of OK() it is
        /// replaced by the transaction-currency adjusted total, carrying the voucher's sign.
        /// </summary>
        private decimal m_dAmount;
        /// <summary>
        /// Set only at the end of OK(), to the base-currency adjusted total carrying the voucher's
        /// sign.
        /// </summary>
        private decimal m_dBaseAmount;
        /// <summary>
        /// Sum of the current normal-row references of type 5, gathered in
        /// ClaculateNewReferenceAmount. AssignAdjustmentValues counts it as already adjusted, and
        /// PickNewRef takes it off the leftover before a new reference or on-account amount is set.
        /// </summary>
        private decimal m_dMisAdjAmount;
        /// <summary>
        /// The transaction-currency twin of m_dMisAdjAmount, built from those rows'
        /// mNativeCurrency. It is used when amounts are kept in invoice currency.
        /// </summary>
        private decimal m_dMisAdjAmountTranCurr;
        /// <summary>
        /// Kept from the constructor. The bill filter gets the same value for the pending-bill
        /// query.
        /// </summary>
        private long m_iInvoiceDate;
        /// <summary>
        /// Row index into m_lstPendingBills for PickAdjustments to allocate. CheckedChanged sets it
        /// just before that call, so the two must run in that order.
        /// </summary>
        private int m_iPickAmountControl;
        private int m_iColIndex;
        /// <summary>
        /// Set by CheckForOnlyBaseCurrency each time RefreshScreenData loads pending bills.
        /// </summary>
        private bool m_bBaseCurrencyOnly;
        /// <summary>
        /// Result rows from OK(), in this order: installments, or breakup rows or standalone rows
        /// for the new reference and on-account amount, then settled bills and their discount rows.
        /// The array is rebuilt in full on each OK() call.
        /// </summary>
        public BillAdjustment[] AdjustedBills
        {
            get { return m_arrAdjustedBills; }
        }

        /// <summary>
        /// Rounded through DecimalPrecisionVal on each read. After construction it is the adjusted
        /// total in transaction currency, carrying the voucher's sign.
        /// </summary>
        public decimal dAmount
        {
            get { return DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(m_dAmount); }
        }

        /// <summary>
        /// Rounded on each read like dAmount. After construction it is the adjusted total in base
        /// currency, carrying the voucher's sign.
        /// </summary>
        public decimal dBaseAmount
        {
            get { return DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(m_dBaseAmount); }
        }

        /// <summary>
        /// The query sent with GetPendingBills. The constructor fills party, dates, currency and
        /// rate from breakup row 0. CalculateAdjustmentAmount adds the tag, account and product
        /// filters, and GetPendingOrders sets the sign, flags and master type just before the call.
        /// Its dRate is also the voucher rate in every base-to-transaction division in this class.
        /// </summary>
        private BillFilter m_objBillFilter = new BillFilter();

        // Bill adjustment related
        private BillAdjustment[] m_arrPendingBills;
        /// <summary>
        /// The voucher rows to allocate. It starts as the caller's array and is replaced by the
        /// merged array in FormBreakupByTagData. Row 0 supplies the due date, rate, tag, account
        /// and product for new rows built later.
        /// </summary>
        private BillAdjustment[] m_arrBreakupByTag;
        /// <summary>
        /// References the voucher already held. Type 0 rows are new references, 1 on-account
        /// amounts, 2 allocations against a pending bill matched by iRef, and 5 rows summed into
        /// m_dMisAdjAmount. Several steps act only on rows flagged CurrentRow.
        /// RemoveChangedAgainstRefOnTagChange can replace this array with a shorter one.
        /// </summary>
        private BillAdjustment[] m_arrAdjustedReferences;
        /// <summary>
        /// Installment rows. GetInstallments copies them from earlier type-0 references when there
        /// are at least two, and CalculeteInstalments builds or rebuilds them. OK() outputs them
        /// for the Installment reference type.
        /// </summary>
        private BillAdjustment[] m_arrInstallments;
        private BillAdjustment[] m_arrAdjustedBills;
        /// <summary>
        /// May change from None to Against in AssignARAPTag. It selects the Against, Installment or
        /// None branch in RefreshScreenData and OK().
        /// </summary>
        private ReferenceType m_objReferenceType;
        /// <summary>
        /// Local currency id and exchange rate. It is replaced by the server result only when the
        /// local-currency preference is on and an FA tag id above 0 is passed.
        /// </summary>
        private LocalCurrency m_LocalCurrency = new LocalCurrency();
        /// <summary>
        /// AssignARAPTag sets both master type ids from the same transaction preference, so they
        /// hold the same value whenever it assigns them.
        /// </summary>
        private int m_iAgainstRefMasterTypeId;
        private int m_iNewRefMasterTypeId;
        /// <summary>
        /// When true, caps and leftovers are worked in the voucher's transaction currency instead
        /// of base currency, and output rows get the voucher currency id. AssignARAPTag reads it
        /// from the receivable or payable preference.
        /// </summary>
        private bool bMaintainInInvoiceCurrency = false;

        /// <summary>
        /// The account and product flags choose the grouping key in FormBreakupByTagData and the
        /// match in AdjustBreakUpByTagAmount. With both false, rows match on tag alone.
        /// </summary>
        private bool m_bAccountNewRef;
        private bool m_bProductNewRef;
        private bool m_bAccountAgainstRef;
        private bool m_bProductAgainstRef;
        /// <summary>
        /// Installment spacing. 1 steps due dates by 7 days, 2 by 15 days, and 3 or any other value
        /// by one month. CalculeteInstalments turns 0 into 3 before it builds anything.
        /// </summary>
        private int RecFrequencySelectedIndex = 3;
        private string m_strNewRefTagName;
        private string m_strAgainstRefTagName;

        /// <summary>
        /// The voucher's sign. It sets the ±1 in the bill filter, the sign on exchange differences,
        /// NegetiveAmount on the output rows and the sign of the final totals.
        /// </summary>
        private bool m_bPositiveAmount = false;
        private int m_iHeaderId = 0;
        /// <summary>
        /// A request to switch to the other pending-bill side. GetPendingOrders or
        /// ClaculateNewReferenceAmount sets it when the chosen side has no bills, and
        /// RefreshScreenData acts on it only while iChangeIndexCount is at most 1, so one voucher
        /// cannot flip back and forth.
        /// </summary>
        private bool bChangeIndex = false;
        private int iChangeIndexCount = 0;
        /// <summary>
        /// Together with bUseLocalCurrency, a value above 0 turns on every local-currency amount
        /// and local exchange difference in this class.
        /// </summary>
        private int m_iFATagId = 0;
        private bool bUseLocalCurrency = false;
        private int iLocalCurrencyId = 0;
        private int iFATag = 0;
        /// <summary>
        /// The voucher type and the account type choose the AR or AP tags and the receivable or
        /// payable preferences. For AccountTypes.Both, the sign of the amount and whether the
        /// voucher is a sales type decide.
        /// </summary>
        private VTTYPE m_iVTType;
        private AccountTypes m_iAccountTypes;
        private int iAdjustBillsPreviousIndex;

        List<Installments> m_lstInstallmentsRef = new List<Installments>();
        List<BillAdjustment> m_lstPendingBills = new List<BillAdjustment>();

        bool m_bInvType = false;
        /// <summary>
        /// The pending-bill side. 0 keeps iRefType 0 bills and records picks in the AAID fields. 1
        /// keeps iRefType 1 bills and records picks in the AAdID fields. The constructor sets the
        /// start value, and PickNewRef can reset it from the voucher's current references.
        /// </summary>
        int AdjustBillsSelectedIndex;
        int iTotalInstallments = 1;
        int iMinimumInstallments = 0;
        decimal m_dNewRefAmount = 0;
        decimal m_dNewRefAmountTranCurr = 0;
        decimal m_dOnAccountAmount = 0;
        decimal m_dOnAccountAmountTranCurr = 0;
        /// <summary>
        /// Running totals in base and transaction currency: the amount adjusted so far and the
        /// amount still to adjust. AssignAdjustmentValues recomputes them after each pick, and
        /// PickAdjustments caps each bill at the remaining figure.
        /// </summary>
        decimal txtblkAmountadjusted = 0;
        decimal txtblkAmountadjustedTranCurr = 0;
        decimal txtblkAmounttobeadjust = 0;
        decimal txtblkAmounttobeadjustTranCurr = 0;
        /// <summary>
        /// Voucher totals to adjust, rounded and made positive by CalculateAdjustmentAmount. A base
        /// total of 0 lets PickAdjustments take each bill's whole pending amount without a cap.
        /// </summary>
        decimal tbAmountToAdjustInBaseCurrencyValue = 0;
        decimal tbAmtToAdjInTransCurrencyValue = 0;
        decimal tbConversionRateValue = 0;
        string m_sNarration;
        /// <summary>
        /// What later vouchers have already adjusted against this voucher's new references, and the
        /// balance left. All four stay 0 unless GetAdjustedAmountAgainstNewRef gets rows back from
        /// the server.
        /// </summary>
        decimal tbNewRefAmountAdjValue = 0;
        decimal tbNewRefAmountAdjValueTranCurr = 0;
        decimal tbNewRefBalAmountValue = 0;
        decimal tbNewRefBalAmountValueTranCurr = 0;
        /// <summary>
        /// Stays true unless PickNewRef finds the new reference smaller than what has already been
        /// adjusted against it.
        /// </summary>
        public bool DialogResult = true;
        double m_dGeneralRoundOff = 0;
        byte m_iRoundingType = 0;

        /// <summary>
        /// Everything runs from the constructor: totals and tags are set up, pending bills are
        /// loaded and allocated, and OK() builds AdjustedBills, so the result can be read as soon
        /// as the object exists.
        /// </summary>
        public AutoAdjustBills(long iInvoiceDate,
                              BillAdjustment[] objBreakupByTag,
                              BillAdjustment[] objAdjustedReferences,
                              ReferenceType ReferenceType,
                              bool bInvType,
                              int iCustomerId,
                              bool bPositiveAmount,
                              int iHeaderId,
                              int iDate,
                              int iFATagId,
                              VTTYPE iVTType,
                              AccountTypes iAccountTypes,
                              CallingType CallingType,
                              string sNarration,
                              double dGeneralRoundOff,
                              byte iRoundingType
                             )
        {
            m_dGeneralRoundOff = dGeneralRoundOff;
            m_iRoundingType = iRoundingType;
            // Every breakup row is given the first row's due date, so any new reference or
            // installment built later starts from one date.
            int iDueDate = objBreakupByTag[0].dDueDate;
            // BillAdjustment is a class, since list elements are changed in place elsewhere, so
            // this loop writes into the caller's own objects. The caller sees the default currency
            // and the shared due date afterwards. An empty array throws IndexOutOfRangeException
            // earlier, at the read of row 0, and the constructor has no catch.
            for (int i = 0; i < objBreakupByTag.Length; i++)
            {
                // A currency id of 0 is replaced by the default currency before the filter takes
                // its currency from row 0.
                if (objBreakupByTag[i].iCurrencyId == 0)
                {
                    objBreakupByTag[i].iCurrencyId = GlobalPref.DefaultCurrency.CurrencyId;
                }
                objBreakupByTag[i].dDueDate = iDueDate;
            }

            m_sNarration = sNarration;
            m_iVTType = iVTType;
            m_bInvType = bInvType;
            m_iAccountTypes = iAccountTypes;
            m_iHeaderId = iHeaderId;
            m_bPositiveAmount = bPositiveAmount;
            // The party, body and header ids together with the two dates scope the server's
            // pending-bill query to this voucher's party.
            m_objBillFilter.iCustomerId = iCustomerId;
            m_objBillFilter.iHeaderId = m_iHeaderId;
            m_objBillFilter.DefaultCurrency = GlobalPref.DefaultCurrency;
            m_objBillFilter.iInvoiceDate = iInvoiceDate;
            m_objBillFilter.iDate = iDate;
            m_iInvoiceDate = iInvoiceDate;
            // The body, currency, rate and flag of row 0 stand for the whole voucher; this code
            // never checks that the other rows agree.
            m_objBillFilter.iBodyId = objBreakupByTag[0].iBodyId;
            m_objBillFilter.iCurrencyId = objBreakupByTag[0].iCurrencyId;
            m_objBillFilter.dRate = objBreakupByTag[0].mBAIDConversionRate;
            m_objBillFilter.iFlag = objBreakupByTag[0].iFlag;
       
            // Accounting preference 10 supplies the base currency id. CheckForOnlyBaseCurrency
            // reads the same preference, and CalculateAdjustmentAmount compares this id with the
            // voucher currency.
            m_objBillFilter.iBaseCurrencyId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Accounting, 10);
            m_objReferenceType = ReferenceType;
            m_arrBreakupByTag = objBreakupByTag;
            m_arrAdjustedReferences = objAdjustedReferences;

            // Sales, receipt, payment, sales-order and the listed VAT/CST/credit-note types start
            // on index 1, which FilterPendingOrders reads as iRefType 1 rows; every other type
            // starts on iRefType 0 rows.
            if (FConvert.IsItSales((int)m_iVTType) || (((int)m_iVTType & 0xFF00) == (int)(VTFAMILY.RECEIPT))
                || (((int)m_iVTType & 0xFF00) == (int)(VTFAMILY.PAYMENT))
                || (((int)m_iVTType & 0xFF00) == (int)(VTFAMILY.SALESORDER))
                || (m_iVTType == VTTYPE.SALESVAT)
                || (m_iVTType == VTTYPE.SALESCST)
                || (m_iVTType == VTTYPE.CreditNoteVATDr))
            {
                AdjustBillsSelectedIndex = 1;
                iAdjustBillsPreviousIndex = 1;
            }
            else
            {
                AdjustBillsSelectedIndex = 0;
                iAdjustBillsPreviousIndex = 0;
            }

            m_iFATagId = iFATagId;
            // Accounting preference 18 turns local-currency amounts on. They are computed only
            // when an FA tag id above 0 is also passed.
            bUseLocalCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Accounting, 18));

            // Local-currency values are fetched only when the preference is on and an FA tag is
            // given; otherwise m_LocalCurrency stays a fresh object and local amounts use its
            // default rate.
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                iLocalCurrencyId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Accounting, 24);
                iFATag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Miscellaneous, 0);
                // The server is asked for the local currency and its rate using the FA tag
                // setting, the tag id, the local currency id, row 0's currency and the invoice
                // date. Rows without a local currency id then get the one from the preference.
                Output objOut = GlobalPref.CallServeRequest(TransMethods.GetLocalCurrencyValues, iFATag, iFATagId, iLocalCurrencyId, objBreakupByTag[0].iCurrencyId, iInvoiceDate);
                for (int i = 0; i < objBreakupByTag.Length; i++)
                {
                    if (objBreakupByTag[i].iLocalCurrencyId == 0)
                    {
                        objBreakupByTag[i].iLocalCurrencyId = iLocalCurrencyId;
                    }
                }
                m_LocalCurrency = (LocalCurrency)objOut.ReturnData;
            }

            // Order matters: RefreshScreenData must fill the totals and pending bills before the
            // new-reference figures and the FIFO or pick step read them.
            RefreshScreenData();
            // Runs after RefreshScreenData because the balance it computes subtracts from
            // m_dNewRefAmount, which ClaculateNewReferenceAmount has just set. AdjustOnFIFO then
            // reads tbNewRefAmountAdjValue from it.
            GetAdjustedAmountAgainstNewRef();

            if (CallingType == CallingType.FIFO)
            {
                // FIFO marks bills oldest due first; whatever is left over becomes a new
                // reference.
                AdjustOnFIFO();
            }
            else if (CallingType == CallingType.Pick || CallingType == CallingType.Pick_Filtered)
            {
                // Neither calling type picks a bill. Pick puts the leftover into a new reference.
                // Pick_Filtered takes PickNewRef's other branch and makes the leftover an
                // on-account amount.
                PickNewRef(CallingType);
            }
            // OK() runs on every path, including when no bills were picked, so AdjustedBills is
            // always built.
            OK();
        }

        //Breakupby tag filter where same MasterType code in both the same Tag
        private void FormBreakupByTagData(BillAdjustment[] objBreakupByTag)
        {
            try
            {
                List<BillAdjustment> m_lstBillAdjustment = new List<BillAdjustment>();
                int iTag = 0, iAccount = 0, iProduct = 0;
                BillAdjustment objBillAdjustment = new BillAdjustment();

                // Sorting puts rows that share a key next to each other, so one forward pass can
                // merge each run into a single row. Example with both flags false: tags 4, 2, 4
                // sort to 2, 4, 4 and give two rows, the second holding the sum of both tag-4
                // rows.
                BillAdjustment[] m_arrBillAdjustment = (from c1 in objBreakupByTag
                                                        orderby c1.iTag ascending, ((!m_bAccountNewRef && m_bProductNewRef) ? 0 : c1.iAccount) ascending, c1.iProduct ascending
                                                        select c1).ToArray();

                // The first sorted row opens the first group. Because BillAdjustment is a class,
                // the group is that source object itself, and the sums are written into it.
                iTag = m_arrBillAdjustment[0].iTag;
                iAccount = m_arrBillAdjustment[0].iAccount;
                iProduct = m_arrBillAdjustment[0].iProduct;
                objBillAdjustment = m_arrBillAdjustment[0];
                // Amounts are made positive here; the sign is carried by m_bPositiveAmount and put
                // back in OK().
                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                // Bill-currency amount is base divided by the invoice rate: 140 at a rate of 3.5
                // gives 40. A zero rate throws, and the catch only shows the message.
                objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                objBillAdjustment.mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                // Local amount is the bill-currency amount times the local exchange rate.
                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate;

                for (int j = 1; j < m_arrBillAdjustment.Length; j++)
                {
                    // Each pass works out the open group's bill-currency amount again from its
                    // current base sum, so the group always carries base divided by its own
                    // invoice rate.
                    objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                    objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                    objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                    objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                    
                    // On the same tag, the flags decide whether account, product, both or neither
                    // must also match before row j is added to the open group.
                    if (iTag == m_arrBillAdjustment[j].iTag)
                    {
                        if (m_bAccountNewRef == true && m_bProductNewRef == true)
                        {
                            if (iAccount == m_arrBillAdjustment[j].iAccount && iProduct == m_arrBillAdjustment[j].iProduct)
                            {
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(m_arrBillAdjustment[j].mBAIDInvoiceCurrency);
                                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mBATDBaseCurrency);
                                objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mAAIDBaseCurrency);
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate;
                                objBillAdjustment.dDueDate = m_arrBillAdjustment[j].dDueDate;
                            }
                            else
                            {
                                // When the key changes, the finished group is stored and row j
                                // becomes the next group.
                                m_lstBillAdjustment.Add(objBillAdjustment);
                                objBillAdjustment = new BillAdjustment();
                                objBillAdjustment = m_arrBillAdjustment[j];
                                // Rows with zero base amount are skipped so they do not start an
                                // empty group.
                                if (Math.Abs(objBillAdjustment.mBATDBaseCurrency) == 0)
                                {
                                    j = j + 1;
                                    for (int k = j; k < m_arrBillAdjustment.Length; k++)
                                    {
                                        if (Math.Abs(objBillAdjustment.mBATDBaseCurrency) > 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            j = k;
                                            objBillAdjustment = m_arrBillAdjustment[j];
                                        }
                                    }
                                }
                                // The skip above can move j past the end, so the key is reset only
                                // while j still points at a row.
                                if (j < m_arrBillAdjustment.Length)
                                {
                                    iTag = m_arrBillAdjustment[j].iTag;
                                    iAccount = m_arrBillAdjustment[j].iAccount;
                                    iProduct = m_arrBillAdjustment[j].iProduct;
                                    objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                                    objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                                    objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                    objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                                    objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                    objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                    objBillAdjustment.dDueDate = m_arrBillAdjustment[j].dDueDate;
                                }
                            }
                        }
                        else if (m_bAccountNewRef == true && m_bProductNewRef == false)
                        {
                            if (iAccount == m_arrBillAdjustment[j].iAccount)
                            {
                                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mBATDBaseCurrency);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(m_arrBillAdjustment[j].mBAIDInvoiceCurrency);
                                objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mAAIDBaseCurrency);
                                objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.dDueDate = m_arrBillAdjustment[j].dDueDate;
                            }
                            else
                            {
                                m_lstBillAdjustment.Add(objBillAdjustment);

                                objBillAdjustment = new BillAdjustment();
                                objBillAdjustment = m_arrBillAdjustment[j];
                                iTag = m_arrBillAdjustment[j].iTag;
                                iAccount = m_arrBillAdjustment[j].iAccount;
                                iProduct = m_arrBillAdjustment[j].iProduct;
                                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                                objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            }
                        }
                        else if (m_bAccountNewRef == false && m_bProductNewRef == true)
                        {
                            if (iProduct == m_arrBillAdjustment[j].iProduct)
                            {
                                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mBATDBaseCurrency);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(m_arrBillAdjustment[j].mBAIDInvoiceCurrency);
                                objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mAAIDBaseCurrency);
                                objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.dDueDate = m_arrBillAdjustment[j].dDueDate;
                            }
                            else
                            {
                                m_lstBillAdjustment.Add(objBillAdjustment);

                                objBillAdjustment = new BillAdjustment();
                                objBillAdjustment = m_arrBillAdjustment[j];
                                iTag = m_arrBillAdjustment[j].iTag;
                                iAccount = m_arrBillAdjustment[j].iAccount;
                                iProduct = m_arrBillAdjustment[j].iProduct;
                                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                                objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            }
                        }
                        else
                        {
                            // With neither flag set, every row of the same tag is added into the
                            // open group, which takes the later row's due date.
                            objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mBATDBaseCurrency);
                            objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(m_arrBillAdjustment[j].mBAIDInvoiceCurrency);
                            objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(m_arrBillAdjustment[j].mAAIDBaseCurrency);
                            objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                            objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                            objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objBillAdjustment.dDueDate = m_arrBillAdjustment[j].dDueDate;
                            iTag = m_arrBillAdjustment[j].iTag;
                            iAccount = m_arrBillAdjustment[j].iAccount;
                            iProduct = m_arrBillAdjustment[j].iProduct;
                        }
                    }
                    else
                    {
                        // When the tag changes, the bill-currency amount is worked out again
                        // before the group is stored, because sums added after the last division
                        // are not yet in it.
                        objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                        objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                        m_lstBillAdjustment.Add(objBillAdjustment);
                        objBillAdjustment = new BillAdjustment();
                        objBillAdjustment = m_arrBillAdjustment[j];
                        objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                        objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                        objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                        objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                        objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        iTag = m_arrBillAdjustment[j].iTag;
                        iAccount = m_arrBillAdjustment[j].iAccount;
                        iProduct = m_arrBillAdjustment[j].iProduct;
                    }
                }
                // After the loop the open group is still unsaved. These lines make its amounts
                // positive and compute its bill-currency and local amounts again before it is
                // added.
                objBillAdjustment.mBATDBaseCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency);
                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                // With more than one source row, a last group that nets to zero is dropped; a
                // single row is always kept.
                if (m_arrBillAdjustment.Length > 1)
                {
                    if (Math.Abs(objBillAdjustment.mBATDBaseCurrency) > 0)
                    {
                        m_lstBillAdjustment.Add(objBillAdjustment);
                    }
                }
                else
                {
                    m_lstBillAdjustment.Add(objBillAdjustment);
                }
                // The merged rows replace the breakup array, and all later steps use this array.
                m_arrBreakupByTag = m_lstBillAdjustment.ToArray();
            }
            catch (Exception ex)
            {
                // If the merge throws, for example on a zero invoice rate, m_arrBreakupByTag keeps
                // the unmerged array, though some of its rows may already have been changed in
                // place.
                MessageBox.Show(ex.Message);
            }
        }

        // To Reduce the Finance amount(i.e. AAIDBaseCurrency amount from the Breakup by tag(BATDBaseCurrency)
        private void AdjustBreakUpByTagAmount()
        {
            try
            {
                // Each earlier reference goes to the first breakup row with the same key. A new
                // reference (type 0) passes its iRef to the row. Any other type adds its base
                // amount to the row's allocated amount.
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
                {
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                        {
                            if (m_bAccountNewRef == true && m_bProductNewRef == true)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag && m_arrBreakupByTag[i].iAccount == m_arrAdjustedReferences[j].iAccount && m_arrBreakupByTag[i].iProduct == m_arrAdjustedReferences[j].iProduct)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                    }
                                    break;
                                }
                            }
                            else if (m_bAccountNewRef == true && m_bProductNewRef == false)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag && m_arrBreakupByTag[i].iAccount == m_arrAdjustedReferences[j].iAccount)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                    }
                                    break;
                                }
                            }
                            else if (m_bAccountNewRef == false && m_bProductNewRef == true)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag && m_arrBreakupByTag[i].iProduct == m_arrAdjustedReferences[j].iProduct)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                    }
                                    break;
                                }
                            }
                            else if (m_bAccountNewRef == false && m_bProductNewRef == false)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                    }
                                    break;
                                }
                            }
                            // Reached on the last row only when no row matched; the
                            // reference's amount is then zeroed.
                            if (i == m_arrBreakupByTag.Length - 1)
                            {
                                m_arrAdjustedReferences[j].mBATDBaseCurrency = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Base-currency-only is true when no bills are pending, or when every pending bill has the
        /// same currency and that currency is the base currency (a currency id of 0 counts as
        /// base).
        /// </summary>
        private void CheckForOnlyBaseCurrency()
        {
            try
            {
                if (m_arrPendingBills == null || m_arrPendingBills.Length == 0)
                {
                    m_bBaseCurrencyOnly = true;
                    return;
                }
                // Example with base currency 1: bills in currencies 0, 0 and 1 give false, because
                // 0 and 1 differ even though both count as base.
                int iBillCurrency = m_arrPendingBills[0].iCurrencyId;
                m_bBaseCurrencyOnly = true;
                if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Accounting, 10) != iBillCurrency && iBillCurrency > 0)
                {
                    m_bBaseCurrencyOnly = false;
                    return;
                }
                for (int i = 0; i < m_arrPendingBills.Length; i++)
                {
                    if (iBillCurrency != m_arrPendingBills[i].iCurrencyId)
                    {
                        m_bBaseCurrencyOnly = false;
                        return;
                    }
                }
                m_bBaseCurrencyOnly = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To Calculate the dAmount and dBaseAmount
        private void CalculateAdjustmentAmount()
        {
            try
            {
                // One filter entry is made for each breakup row and filled alongside it, so the
                // tag, account and product filters line up with m_arrBreakupByTag by index.
                BreakUpFilter[] arrBreakupFilter = new BreakUpFilter[m_arrBreakupByTag.Length];
                decimal dInvoiceCurrencyAmount = 0;
                // m_dAmount is reset here, so each run of RefreshScreenData, including the second
                // run after a side flip, starts again from the breakup rows.
                m_dAmount = 0;
                for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                {
                    arrBreakupFilter[i] = new BreakUpFilter();

                    // To Get Base Currency Amount from BreakUP by Tag
                    if (m_arrBreakupByTag[i].mBATDBaseCurrency == 0)
                    {
                        // A row with no base amount uses invoice amount times rate: 50 at 3.5 adds
                        // 175.
                        m_dAmount = m_dAmount + (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                    }
                    else
                        m_dAmount += m_arrBreakupByTag[i].mBATDBaseCurrency;
                    // Both branches fill the base amount the same way, so later steps can rely on
                    // mBATDBaseCurrency being set.
                    if (m_objBillFilter.iBaseCurrencyId == m_objBillFilter.iCurrencyId)
                    {
                        if (m_arrBreakupByTag[i].mBATDBaseCurrency == 0)
                        {
                            m_arrBreakupByTag[i].mBATDBaseCurrency = (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                        }                        
                    }
                    else
                    {
                        if (m_arrBreakupByTag[i].mBATDBaseCurrency == 0)
                        {
                            m_arrBreakupByTag[i].mBATDBaseCurrency = (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                        }                       
                    }

                    
                    // The invoice-currency total is summed as signed values and made positive only
                    // at the end, so rows of opposite sign cancel out. Example: 300 and −100 give
                    // 200.
                    dInvoiceCurrencyAmount = dInvoiceCurrencyAmount + m_arrBreakupByTag[i].mBAIDInvoiceCurrency;

                    // Receivable or receipt-on-account uses the AR tag; payable or
                    // payment-on-account uses the AP tag.
                    if (m_iAccountTypes == AccountTypes.Receivable || (int)m_iVTType == (int)(VTTYPE.ReceiptOnAccount))
                    {
                        arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                        m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.Payable || (int)m_iVTType == (int)(VTTYPE.PaymentOnAccount))
                    {
                        arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                        m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.Both)
                    {
                        // With both account types, the side comes from the sign of the running
                        // total and whether the voucher is a sales type: positive sales or
                        // negative non-sales uses AP. A running total of 0 sets no tag.
                        if ((m_dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                        {
                            arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                            m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                        }
                        else if ((m_dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                        {
                            arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                            m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                        }
                    }
                    // Account and product go into the filter unchanged. The tag chosen above also
                    // replaced the row's own iTag, and FormBreakupByTagData groups by that tag.
                    arrBreakupFilter[i].iAccount = m_arrBreakupByTag[i].iAccount;
                    arrBreakupFilter[i].iProduct = m_arrBreakupByTag[i].iProduct;

                    // Every breakup row is stamped with the party id. New installments copy iCode
                    // from row 0.
                    m_arrBreakupByTag[i].iCode = m_objBillFilter.iCustomerId;
                }

                // These values are rounded and made positive, so the later "remaining" checks
                // compare magnitudes only.
                tbAmountToAdjustInBaseCurrencyValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dAmount)));

                tbAmtToAdjInTransCurrencyValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dInvoiceCurrencyAmount)));

                tbConversionRateValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_arrBreakupByTag[0].mBAIDConversionRate)));

                // The filter gets its tag list only here, so GetPendingOrders and
                // RemoveChangedAgainstRefOnTagChange see the tags chosen in this run.
                m_objBillFilter.BreakUpFilter = arrBreakupFilter;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        //To assign Tag values(Receivable and Payable) according tothe passed parameters
        private bool AssignARAPTag()
        {
            try
            {
                // Receivable vouchers read transaction preferences 0 and 11. Payable vouchers read
                // 3 and 12. The against and new master types come from the same preference.
                if (m_iAccountTypes == AccountTypes.Receivable || (int)m_iVTType == (int)(VTTYPE.ReceiptOnAccount))
                {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 0);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 0);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 11));
                }
                else if (m_iAccountTypes == AccountTypes.Payable || (int)m_iVTType == (int)(VTTYPE.PaymentOnAccount))
                {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 3);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 3);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 12));
                }
                else if (m_iAccountTypes == AccountTypes.Both)
                {
                    // Uses the same sign and sales rule as CalculateAdjustmentAmount, so the
                    // master type and the tags choose the same side.
                    if ((m_dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 3);
                        m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 3);
                        bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 12));
                    }
                    else if ((m_dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 0);
                        m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 0);
                        bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, 11));
                    }
                }

                // Against vouchers need a new-reference master type with a name. A false return
                // makes RefreshScreenData stop before the breakup rows are merged or pending bills
                // are loaded. The constructor does not check that result, so the later steps run
                // with no pending bills.
                if (m_iNewRefMasterTypeId > 0)
                {
                    // First() throws if the preference holds an id that is not in the masters
                    // list; the catch then shows the message and still returns true.
                    IdNamePair[] arrTransRef = (IdNamePair[])Application.Current.Properties["Masters"];
                    if (m_iNewRefMasterTypeId > 0)
                        m_strNewRefTagName = arrTransRef.Where(p => p.ID == m_iNewRefMasterTypeId).First().Name;

                    if (m_iAgainstRefMasterTypeId > 0)
                        m_strAgainstRefTagName = arrTransRef.Where(p => p.ID == m_iAgainstRefMasterTypeId).First().Name;

                    if ((m_objReferenceType == ReferenceType.Against) && m_strNewRefTagName == null)
                    {
                        return false;
                    }
                }
                else
                {
                    // With no master type at all, only Against stops here. Installment and None go
                    // on with both ids at 0, and GetPendingOrders then clears the filter tags.
                    if ((m_objReferenceType == ReferenceType.Against))
                    {
                        return false;
                    }
                }
                // A voucher with no reference type but with a master type set is treated as
                // Against only when bInvType is true.
                if ((m_objReferenceType == ReferenceType.None))
                {
                    if (m_iAgainstRefMasterTypeId > 0 || m_iNewRefMasterTypeId > 0)
                    {
                        if (m_bInvType == true)
                        {
                            m_objReferenceType = ReferenceType.Against;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Keeps only iRefType 5 rows from the earlier references and adds each row's adjusted base
        /// amount to m_dAmount as a side effect.
        /// </summary>
        private List<BillAdjustment> GetRefType5Rows()
        {
            // The list is a copy of the array, so removing the rows that are not type 5 leaves
            // m_arrAdjustedReferences as it is. The index steps back after each removal so that no
            // row is skipped.
            List<BillAdjustment> lstOnAccount = new List<BillAdjustment>();
            if (m_arrAdjustedReferences == null)
                return lstOnAccount;
            lstOnAccount.AddRange(m_arrAdjustedReferences);
            for (int i = 0; i < lstOnAccount.Count; i++)
            {
                if (lstOnAccount[i].iRefType != 5)
                {
                    lstOnAccount.RemoveAt(i);
                    i--;
                }
                else
                    m_dAmount = m_dAmount + lstOnAccount[i].mAAIDBaseCurrency;
            }
            return lstOnAccount;
        }

        /// <summary>
        /// Drops earlier against (2) or type 5 references whose tag no longer appears in the bill
        /// filter, so allocations made under an old tag are not carried over.
        /// </summary>
        private void RemoveChangedAgainstRefOnTagChange()
        {
            if (m_arrAdjustedReferences == null)
                return;

            List<BillAdjustment> lstAdj = new List<BillAdjustment>();
            lstAdj.AddRange(m_arrAdjustedReferences);

            // Rows of other types are kept, and so is every row when no filter tag is nonzero.
            // Example: with filter tags 12 and 15, an against reference tagged 9 under the
            // filter's master type is dropped, and one tagged 12 is kept.
            for (int iAdjustLoop = 0; iAdjustLoop < lstAdj.Count; iAdjustLoop++)
            {
                if (lstAdj[iAdjustLoop].iRefType == 2 || lstAdj[iAdjustLoop].iRefType == 5)
                {
                    if (m_objBillFilter.BreakUpFilter != null)
                    {
                        for (int i = 0; i < m_objBillFilter.BreakUpFilter.Length; i++)
                        {
                            if (m_objBillFilter.BreakUpFilter[i].iTag != 0 && lstAdj[iAdjustLoop].iMasterTypeId == m_objBillFilter.iMasterTypeId)
                            {
                                if (m_objBillFilter.BreakUpFilter.Where(p => p.iTag == lstAdj[iAdjustLoop].iTag).ToArray().Select(f => f.iTag).Distinct().Count() == 0)
                                {
                                    // Once the row is removed, the loop over filter entries
                                    // stops, so the next row is checked by the outer loop.
                                    lstAdj.RemoveAt(iAdjustLoop);
                                    iAdjustLoop--;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The shorter array replaces the field, so ClaculateNewReferenceAmount and OK() no
            // longer see the dropped rows.
            m_arrAdjustedReferences = lstAdj.ToArray();
        }

        //To Refresh Screen when this Data filling
        private bool RefreshScreenData()
        {
            try
            {
                // Order matters here. The amount must exist before AssignARAPTag reads its sign.
                // The AR or AP tags must be on the rows before FormBreakupByTagData groups by tag
                // and GetPendingOrders sends the tag filter.
                CalculateAdjustmentAmount();

                if (!AssignARAPTag())
                {
                    return false;
                }

                FormBreakupByTagData(m_arrBreakupByTag);
                GetPendingOrders();
                CheckForOnlyBaseCurrency();
                RemoveChangedAgainstRefOnTagChange();
                // Must follow the pending-bill load, because it marks the voucher's earlier
                // against references on those bills and rebuilds m_arrPendingBills from the
                // filtered list.
                ClaculateNewReferenceAmount();
                // When the chosen list came back empty, the invoice/payment side is flipped once
                // and the whole refresh runs again; iChangeIndexCount stops this from repeating.
                if (bChangeIndex && iChangeIndexCount <= 1)
                {
                    AdjustBillsSelectedIndex = AdjustBillsSelectedIndex == 0 ? 1 : 0;
                    bChangeIndex = false;
                    RefreshScreenData();
                    // The nested run recomputes everything on the flipped side, including the
                    // totals below. This outer call then returns false without touching those
                    // totals again.
                    return false;
                }

                txtblkAmountadjusted = 0;
                txtblkAmountadjustedTranCurr = 0;
                txtblkAmounttobeadjust = 0;
                txtblkAmounttobeadjustTranCurr = 0;
                if (m_objReferenceType == ReferenceType.Against)
                {
                    // For Against, the earlier new-reference advances are first added to the
                    // breakup rows. Then each pending bill's tag total is checked against the
                    // breakup amount for that tag.
                    GetBreakupByTag();
                    for (int i = 0; i < m_lstPendingBills.Count; i++)
                    {
                        CheckAdjustmentAmountWithBreakupAmount(i);
                    }

                }
                else if (m_objReferenceType == ReferenceType.Installment)
                {
                    GetInstallments();
                    CalculateMinimumNoofInstallments();
                    // A voucher with exactly one earlier reference gets fresh installments, since
                    // GetInstallments copies references only when there are at least two.
                    if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length == 1)
                    {
                        CalculeteInstalments();
                    }
                    else if (m_arrInstallments == null)
                    {
                        CalculeteInstalments();
                    }
                    else
                    {
                        // Installments already exist, so the frequency is worked out from the gap
                        // between the first two due dates (30 days when there is only one): 7–14
                        // days is weekly, 15–21 is fortnightly, more is monthly.
                        int iMinimumDatesBetweenInstallment = 0;
                        if (m_arrInstallments.Length > 1)
                        {
                            Date objDateTwo = new Date(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                            Date objDateOne = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                            iMinimumDatesBetweenInstallment = objDateTwo - objDateOne;
                        }
                        else
                        {
                            iMinimumDatesBetweenInstallment = 30;
                        }
                        if (iMinimumDatesBetweenInstallment >= 7 && iMinimumDatesBetweenInstallment <= 14)
                        {
                            RecFrequencySelectedIndex = 1;
                        }
                        else if (iMinimumDatesBetweenInstallment >= 15 && iMinimumDatesBetweenInstallment <= 21)
                        {
                            RecFrequencySelectedIndex = 2;
                        }
                        else if (iMinimumDatesBetweenInstallment >= 21)
                        {
                            RecFrequencySelectedIndex = 3;
                        }
                        // With installments already in place, their count becomes the minimum and
                        // replaces the server value read just above. A gap under 7 days leaves
                        // RecFrequencySelectedIndex unchanged, which is 3 unless it was set
                        // before.
                        iMinimumInstallments = m_arrInstallments.Length;
                    }
                }

                // Adjusted total is the bills already picked plus the new-reference and on-account
                // amounts; the remaining amount is the voucher total minus that.
                txtblkAmountadjusted = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(GetAdjustmentsmAAIDBaseCurrency() + m_dNewRefAmount + m_dOnAccountAmount));
                // The on-account part is added in base currency even in this invoice-currency
                // total.
                txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(GetAdjustmentsmAAIDTranCurrency() + m_dNewRefAmountTranCurr + m_dOnAccountAmount));
                // Example: a total of 1000, picks of 600, a new reference of 300 and no on-account
                // amount give 900 adjusted and 100 still to adjust.
                txtblkAmounttobeadjust = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((tbAmountToAdjustInBaseCurrencyValue) - txtblkAmountadjusted));
                txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((tbAmtToAdjInTransCurrencyValue) - txtblkAmountadjustedTranCurr));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// These sums treat a null pending-bill array as 0. The "AAID" sums hold amounts allocated
        /// against bills; the "AAdID" sums hold advance allocations against a new reference.
        /// </summary>
        private decimal GetAdjustmentsmAAIDBaseCurrency()
        {
            decimal dmAAIDBaseCurrency = 0;
            if (m_arrPendingBills != null)
                for (int i = 0; i < m_arrPendingBills.Length; i++)
                {
                    dmAAIDBaseCurrency = dmAAIDBaseCurrency + m_arrPendingBills[i].mAAIDBaseCurrency;
                }
            return dmAAIDBaseCurrency;
        }
        private decimal GetAdjustmentsmAAIDTranCurrency()
        {
            decimal dmAAIDTranCurrency = 0;
            if (m_arrPendingBills != null)
                for (int i = 0; i < m_arrPendingBills.Length; i++)
                {
                    dmAAIDTranCurrency = dmAAIDTranCurrency + m_arrPendingBills[i].mAAIDInvoiceCurrency;
                }
            return dmAAIDTranCurrency;
        }

        private decimal GetAdjustmentsmAAdIDBaseCurrency()
        {
            decimal dmAAdIDBaseCurrency = 0;
            if (m_arrPendingBills != null)
                for (int i = 0; i < m_arrPendingBills.Length; i++)
                {
                    dmAAdIDBaseCurrency = dmAAdIDBaseCurrency + m_arrPendingBills[i].mAAdIDBaseCurrency;
                }
            return dmAAdIDBaseCurrency;
        }

        private decimal GetAdjustmentsmAAdIDTranCurrency()
        {
            decimal dmAAdIDTranCurrency = 0;
            if (m_arrPendingBills != null)
                for (int i = 0; i < m_arrPendingBills.Length; i++)
                {
                    dmAAdIDTranCurrency = dmAAdIDTranCurrency + m_arrPendingBills[i].mAAdIDInvoiceCurrency;
                }
            return dmAAdIDTranCurrency;
        }

        /// <summary>
        /// The first sum is of allocations made against installments.
        /// GetInstallmentsmBATDBaseCurrency sums the installment amounts themselves, and
        /// CheckAdjustments compares that sum with the new-reference amount.
        /// </summary>
        private decimal GetInstallmentsmAAIDBaseCurrency()
        {
            decimal dmAAIDBaseCurrency = 0;
            if (m_arrInstallments != null)
                for (int i = 0; i < m_arrInstallments.Length; i++)
                {
                    dmAAIDBaseCurrency = dmAAIDBaseCurrency + m_arrInstallments[i].mAAIDBaseCurrency;
                }
            return dmAAIDBaseCurrency;
        }

        private decimal GetInstallmentsmBATDBaseCurrency()
        {
            decimal dmAAIDBaseCurrency = 0;
            if (m_arrInstallments != null)
                for (int i = 0; i < m_arrInstallments.Length; i++)
                {
                    dmAAIDBaseCurrency = dmAAIDBaseCurrency + m_arrInstallments[i].mBATDBaseCurrency;
                }
            return dmAAIDBaseCurrency;
        }

        /// <summary>
        /// The minimum number of installments comes from the server for the voucher body.
        /// </summary>
        private void CalculateMinimumNoofInstallments()
        {
            //To Find iMinimumInstallments
            Output outDatesBetweenInstallment = GlobalPref.CallServeRequest(TransMethods.GetBodyDatesBetweenInstallment, m_objBillFilter.iBodyId);
            // Convert.ToInt32 returns 0 for a null ReturnData.
            iMinimumInstallments = Convert.ToInt32(outDatesBetweenInstallment.ReturnData);
        }

        /// <summary>
        /// Splits m_dNewRefAmount evenly over iTotalInstallments, and the last installment takes
        /// the rounding remainder. Example: 100 over 3 gives 33.33, 33.33 and 33.34. If
        /// iTotalInstallments is 0 the division throws and the catch shows the message.
        /// </summary>
        private void CalculeteInstalments()
        {
            try
            {
                // Index 0 has no spacing, so it falls back to monthly.
                if (RecFrequencySelectedIndex == 0)
                {
                    RecFrequencySelectedIndex = 3;
                }
                BillAdjustment objInstallment;
                decimal dBalanceToBeAdjusted = 0;
                decimal dInstallmentAmount = 0;
                dBalanceToBeAdjusted = m_dNewRefAmount;
                // The divisor is iTotalInstallments itself, since the double and ceiling steps do
                // not change a whole number. Example: 100 over 4 gives 25.
                dInstallmentAmount = dBalanceToBeAdjusted / Convert.ToInt32(Math.Ceiling(Convert.ToDouble(iTotalInstallments)));
                dBalanceToBeAdjusted = m_dNewRefAmount;

                // Due dates count from breakup row 0, whose date the constructor copied to every
                // row.
                Date dTemp = new Date(m_arrBreakupByTag[0].dDueDate, GlobalPref.CalType);
                List<BillAdjustment> lstBillAdjust = new List<BillAdjustment>();

                int iInstallment = iTotalInstallments;
                int iLoop = 0;

                // For existing installments, their spacing is measured the same way
                // RefreshScreenData measures it, with a single installment counting as 30 days.
                if (m_arrInstallments != null)
                {
                    int iDatesBetweenInstallment = 0;
                    if (m_arrInstallments.Length > 1)
                    {
                        Date objDateTwo = new Date(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                        Date objDateOne = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                        iDatesBetweenInstallment = objDateTwo - objDateOne;
                    }
                    else
                    {
                        iDatesBetweenInstallment = 30;
                    }

                    int iSelectedIndex = 0;
                    if (iDatesBetweenInstallment >= 7 && iDatesBetweenInstallment <= 14)
                    {
                        iSelectedIndex = 1;
                    }
                    else if (iDatesBetweenInstallment >= 15 && iDatesBetweenInstallment <= 21)
                    {
                        iSelectedIndex = 2;
                    }
                    else if (iDatesBetweenInstallment >= 21)
                    {
                        iSelectedIndex = 3;
                    }

                    // If the frequency has changed and there are enough existing installments,
                    // their due dates are reset from the first breakup date.
                    if (iSelectedIndex != RecFrequencySelectedIndex && iInstallment <= m_arrInstallments.Length)
                    {
                        // The dates are rewritten in place and the amounts are kept. Example:
                        // three monthly installments from the 1st switched to index 1 become due
                        // on the 1st, 8th and 15th.
                        for (iLoop = 0; iLoop < iInstallment; iLoop++)
                        {
                            m_arrInstallments[iLoop].dDueDate = dTemp.Value;
                            if (RecFrequencySelectedIndex == 1)
                            {
                                dTemp = dTemp.Add(7, DateAdd.Days);
                            }
                            else if (RecFrequencySelectedIndex == 2)
                            {
                                dTemp = dTemp.Add(15, DateAdd.Days);
                            }
                            else if (RecFrequencySelectedIndex == 3)
                            {
                                dTemp = dTemp.Add(1, DateAdd.Month);
                            }
                            else
                            {
                                dTemp = dTemp.Add(1, DateAdd.Month);
                            }
                        }
                    }
                }


                decimal TotAdjusAmt = 0;
                if (m_arrInstallments != null )
                {
                    for (int i = 0; i < m_arrInstallments.Length; i++)
                    {
                        // This keeps only the last installment's amount rather than adding them
                        // up, so it matches the new-reference amount only in that case.
                        TotAdjusAmt = m_arrInstallments[i].mAAIDBaseCurrency;
                    }
                }
                // Installments are rebuilt when there are none, when the count has changed, or
                // when the amount differs.
                if (m_arrInstallments == null || Convert.ToInt32(iTotalInstallments) != m_arrInstallments.Length || (TotAdjusAmt != dBalanceToBeAdjusted))
                {
                    // Every installment is rebuilt from the first breakup date.
                    dTemp = new Date(m_arrBreakupByTag[0].dDueDate, GlobalPref.CalType);
                    // Example: a new reference of 100 in 3 installments, monthly from the 10th,
                    // gives 33.33 due on the 10th, 33.33 a month later and 33.34 two months later.
                    for (iLoop = 0; iLoop < iInstallment; iLoop++)
                    {
                        objInstallment = new BillAdjustment();
                        objInstallment.sReference = "";
                        objInstallment.iBodyId = 0;
                        objInstallment.iRefType = 0;
                        // New installments take row 0's reference id with iRefType 0 and no body
                        // id. OK() later sets the final reference from the voucher's earlier
                        // references.
                        objInstallment.iRef = m_arrBreakupByTag[0].iRef;
                        objInstallment.iCurrencyId =  m_arrBreakupByTag[0].iCurrencyId;

                        if (iLoop < Convert.ToInt32(iTotalInstallments) - 1)
                        {
                            objInstallment.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallmentAmount));
                            objInstallment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallmentAmount)) / Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                            dBalanceToBeAdjusted = dBalanceToBeAdjusted - Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallmentAmount));
                        }
                        else
                        {
                            objInstallment.mBATDBaseCurrency = dBalanceToBeAdjusted;
                            objInstallment.mBATDBillCurrency = dBalanceToBeAdjusted /  Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                            dBalanceToBeAdjusted = 0;
                        }
                        objInstallment.dDueDate = dTemp.Value;
                        objInstallment.iTag = m_arrBreakupByTag[0].iTag;
                        objInstallment.iAccount = m_arrBreakupByTag[0].iAccount;
                        objInstallment.iProduct = m_arrBreakupByTag[0].iProduct;
                        objInstallment.iCode = m_arrBreakupByTag[0].iCode;
                        // The bill-currency amounts above divide by row 0's invoice rate. A zero
                        // rate throws before m_arrInstallments is replaced, so the old
                        // installments stay, including any due dates already reset above.
                        objInstallment.mBATDConversionRate = Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                        objInstallment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        objInstallment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        objInstallment.mBATDLocalCurrency = objInstallment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        objInstallment.sNarration = "";

                        lstBillAdjust.Add(objInstallment);
                        if (RecFrequencySelectedIndex == 1)
                        {
                            dTemp = dTemp.Add(7, DateAdd.Days);
                        }
                        else if (RecFrequencySelectedIndex == 2)
                        {
                            dTemp = dTemp.Add(15, DateAdd.Days);
                        }
                        else if (RecFrequencySelectedIndex == 3)
                        {
                            dTemp = dTemp.Add(1, DateAdd.Month);
                        }
                        else
                        {
                            dTemp = dTemp.Add(1, DateAdd.Month);
                        }
                    }

                    // An empty list leaves the old installments in place.
                    if (lstBillAdjust.ToArray().Length > 0)
                    {
                        m_arrInstallments = lstBillAdjust.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To Filter the all the Rows according to the Selected Tag As well as Filter
        private void GetPendingOrders()
        {
            try
            {
                // The filter carries only the sign, +1 or −1, not the amount.
                // GetARAPNewRefTagValue later reads that sign.
                if (m_bPositiveAmount)
                    m_objBillFilter.dAmount = 1;
                else
                    m_objBillFilter.dAmount = -1;
                m_objBillFilter.iShowBills = 0;
                m_objBillFilter.bPendingInvoice = true;

                m_objBillFilter.bMaintainInInvoiceCurrency = bMaintainInInvoiceCurrency;
                // With no master types, the tags are cleared in the filter entries only. The
                // breakup rows keep their own tags.
                if (m_iAgainstRefMasterTypeId == 0 && m_iNewRefMasterTypeId == 0)
                {
                    if (m_objBillFilter.BreakUpFilter != null)
                    for (int i = 0; i <= m_objBillFilter.BreakUpFilter.Length - 1; i++)
                    {
                        m_objBillFilter.BreakUpFilter[i].iTag = 0;
                        m_objBillFilter.iMasterTypeId = 0;
                    }
                }
                else
                {
                    m_objBillFilter.iMasterTypeId = m_iAgainstRefMasterTypeId;
                }
                // The server returns bills for both sides. FilterPendingOrders then keeps one side
                // in m_lstPendingBills, while m_arrPendingBills holds the full result until
                // ClaculateNewReferenceAmount replaces it.
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetPendingBills, m_objBillFilter);
                m_arrPendingBills = (BillAdjustment[])objOutput.ReturnData;
                FilterPendingOrders();

                if (m_arrPendingBills != null)
                {
                    if (m_arrPendingBills.Length != 0)
                    {
                        // Bills exist but none are on the current side, so the side is flipped
                        // once and the list is filtered again.
                        if (m_lstPendingBills.Count == 0)
                        {
                            bChangeIndex = true;
                            iChangeIndexCount++;

                            if (bChangeIndex && iChangeIndexCount <= 1)
                            {
                                // iChangeIndexCount goes from 0 to 2 in this block, once before
                                // the check and once inside it. RefreshScreenData's own flip check
                                // needs a count of at most 1, so it does not flip this voucher
                                // again.
                                iChangeIndexCount++;
                                AdjustBillsSelectedIndex = Convert.ToInt16(AdjustBillsSelectedIndex) == 0 ? 1 : 0;

                                if (AdjustBillsSelectedIndex == 0 || AdjustBillsSelectedIndex == 1)
                                {
                                    FilterPendingOrders();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        //To Retrive BreakupByTag for the selected Tags which have Against Ref
        private void GetBreakupByTag()
        {
            try
            {
                Date dToday = new Date();
                dToday.GetToday(GlobalPref.CalType);
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
                {
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        // Each earlier new-reference row adds its advance amount (AAdID) to the
                        // first breakup row with the same tag. Null entries are skipped.
                        if (m_arrAdjustedReferences[j] != null && m_arrAdjustedReferences[j].iRefType == 0)
                            for (int iLoop = 0; iLoop < m_arrBreakupByTag.Length; iLoop++)
                            {
                                if (m_arrBreakupByTag[iLoop].iTag == m_arrAdjustedReferences[j].iTag)
                                {
                                    m_arrBreakupByTag[iLoop].mAAdIDBaseCurrency = m_arrBreakupByTag[iLoop].mAAdIDBaseCurrency + m_arrAdjustedReferences[j].mAAdIDBaseCurrency;
                                    break;
                                    
                                }
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To Get Installments which have Data in Against Ref
        private void GetInstallments()
        {
            try
            {
                Date dToday = new Date();
                dToday.GetToday(GlobalPref.CalType);

                List<BillAdjustment> lstBillAdjust = new List<BillAdjustment>();
                // Only type-0 rows become installments, and each keeps its own reference, due
                // date, allocation and narration.
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 1)
                {
                    BillAdjustment objBillAdjustment;
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        if (m_arrAdjustedReferences[j].iRefType == 0)
                        {
                            objBillAdjustment = new BillAdjustment();
                            objBillAdjustment.sReference = m_arrAdjustedReferences[j].sReference;
                            objBillAdjustment.iBodyId = m_arrAdjustedReferences[j].iBodyId;
                            objBillAdjustment.iRefType = m_arrAdjustedReferences[j].iRefType;
                            objBillAdjustment.iRef = m_arrAdjustedReferences[j].iRef;
                            objBillAdjustment.mBATDBaseCurrency = m_arrAdjustedReferences[j].mBATDBaseCurrency;
                            objBillAdjustment.dDueDate = m_arrAdjustedReferences[j].dDueDate;
                            objBillAdjustment.iTag = m_arrAdjustedReferences[j].iTag;
                            objBillAdjustment.iAccount = m_arrAdjustedReferences[j].iAccount;
                            objBillAdjustment.iProduct = m_arrAdjustedReferences[j].iProduct;
                            objBillAdjustment.iCode = m_arrAdjustedReferences[j].iCode;
                            objBillAdjustment.mBATDConversionRate = m_arrAdjustedReferences[j].mBATDConversionRate;
                            // Here the bill-currency amount is divided by the invoice rate.
                            objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[j].mBATDBaseCurrency)) / Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                            objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);

                            objBillAdjustment.mAAIDBaseCurrency = m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                            objBillAdjustment.sNarration = m_arrAdjustedReferences[j].sNarration;
                            objBillAdjustment.NegetiveAmount = m_arrAdjustedReferences[j].NegetiveAmount;

                            lstBillAdjust.Add(objBillAdjustment);
                        }
                    }

                }

                // If no type-0 row was found, the earlier m_arrInstallments stays as it was.
                if (lstBillAdjust.ToArray().Length > 0)
                {
                    m_arrInstallments = lstBillAdjust.ToArray();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To calculate New Reference Amount
        private void ClaculateNewReferenceAmount()
        {
            try
            {
                // Only the new-reference totals are reset here. The on-account amounts are set by
                // assignment from a matching row, and the type 5 totals are added to.
                m_dNewRefAmount = 0;
                m_dNewRefAmountTranCurr = 0;


                //To Calculate New Ref Amount
                if (m_arrAdjustedReferences != null)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i] != null)
                        {
                            // A row belongs to this voucher when its body matches the filter's
                            // body, or the filter has none, and its party matches. Such rows are
                            // handled by type here and then skipped by the continue below.
                            if ((m_objBillFilter.iBodyId == m_arrAdjustedReferences[i].iBodyId || m_objBillFilter.iBodyId == 0))
                            {
                                if ((m_objBillFilter.iCustomerId == m_arrAdjustedReferences[i].iCode))
                                {
                                    if (m_arrAdjustedReferences[i].iRefType == 0)
                                    {
                                        if (m_arrAdjustedReferences[i].CurrentRow == true)
                                        {
                                            // Several current new-reference rows add up. Example:
                                            // 200 and 300 give 500.
                                            m_dNewRefAmount = m_dNewRefAmount + m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                            m_dNewRefAmountTranCurr = m_dNewRefAmountTranCurr + m_arrAdjustedReferences[i].mBATDBillCurrency;
                                        }
                                    }
                                    else if (m_arrAdjustedReferences[i].iRefType == 1)
                                    {
                                        // This is an assignment, not a sum, so when there are
                                        // several on-account rows the last one wins. CurrentRow is
                                        // not checked for this type.
                                        m_dOnAccountAmount = m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                        m_dOnAccountAmountTranCurr = m_arrAdjustedReferences[i].mBATDBillCurrency;
                                    }
                                    else if (m_arrAdjustedReferences[i].iRefType == 2)
                                    {
                                        // An against reference with no pending bill on this side
                                        // asks RefreshScreenData to flip the side.
                                        if (m_lstPendingBills.Count == 0)
                                        {
                                            if (bChangeIndex == false)
                                            {
                                                iChangeIndexCount++;
                                            }
                                            bChangeIndex = true;
                                        }
                                        else
                                        {
                                            bChangeIndex = false;
                                        }
                                        for (int j = 0; j < m_lstPendingBills.Count; j++)
                                        {
                                            if (m_lstPendingBills[j].iRef == m_arrAdjustedReferences[i].iRef)
                                            {
                                                // A current normal row is an allocation the voucher
                                                // already made. The bill is marked as picked, and
                                                // the earlier amounts are added to whatever it
                                                // already holds.
                                                if (m_arrAdjustedReferences[i].CurrentRow == true && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.NormalRow)
                                                {
                                                    m_lstPendingBills[j].Select = true;
                                                    m_lstPendingBills[j].mAAIDBaseCurrency = m_lstPendingBills[j].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mAAIDBaseCurrency;
                                                    m_lstPendingBills[j].mAAIDInvoiceCurrency = m_lstPendingBills[j].mAAIDInvoiceCurrency + m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[j].mAAIDLocalCurrency = m_lstPendingBills[j].mAAIDLocalCurrency + m_arrAdjustedReferences[i].mAAIDLocalCurrency;
                                                    // mNativeCurrency takes only this reference's amount
                                                    // over the voucher rate. Example: 700 at 3.5 gives
                                                    // 200.
                                                    m_lstPendingBills[j].mNativeCurrency = m_arrAdjustedReferences[i].mAAIDBaseCurrency / m_objBillFilter.dRate;
                                                    m_lstPendingBills[j].mExchangeDifference = m_arrAdjustedReferences[i].mExchangeDifference;
                                                    m_lstPendingBills[j].mLocalExchangeDiff = m_arrAdjustedReferences[i].mLocalExchangeDiff;
                                                    m_lstPendingBills[j].sNarration = m_arrAdjustedReferences[i].sNarration;
                                                    m_lstPendingBills[j].SavedRecord = m_arrAdjustedReferences[i].SavedRecord;
                                                }
                                                else if (m_arrAdjustedReferences[i].CurrentRow == true && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.DiscountRow)
                                                {
                                                    // A current discount row puts its amount back on the
                                                    // bill as the discount. A discount row that is not
                                                    // current clears both the discount and the actual
                                                    // discount, so a later full settlement in
                                                    // PickAdjustments copies no discount.
                                                    m_lstPendingBills[j].dDiscountAmount = m_arrAdjustedReferences[i].mAAIDBaseCurrency;
                                                    m_lstPendingBills[j].dDiscountAmountTC = m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                                }
                                                else if (m_arrAdjustedReferences[i].CurrentRow == false && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.DiscountRow)
                                                {
                                                    m_lstPendingBills[j].dActualDiscountAmount = 0;
                                                    m_lstPendingBills[j].dActualDiscountAmountTC = 0;
                                                    m_lstPendingBills[j].dDiscountAmount = 0;
                                                    m_lstPendingBills[j].dDiscountAmountTC = 0;
                                                }
                                                else
                                                {
                                                    // A saved adjustment that is not current lowers what
                                                    // is still pending on the bill and adds to its
                                                    // previously adjusted total, so it is not allocated
                                                    // twice.
                                                    m_lstPendingBills[j].mBATDBillCurrency = m_lstPendingBills[j].mBATDBillCurrency - m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                                    // The bill's remaining bill-currency amount drops by
                                                    // what this adjustment took, and the base and
                                                    // invoice figures are worked out again from it at
                                                    // the bill's own rates. Example: 500 pending less
                                                    // 200 taken, at a rate of 3.5, leaves 300 and 1050
                                                    // in base.
                                                    m_lstPendingBills[j].mBATDBaseCurrency = m_lstPendingBills[j].mBATDBillCurrency * m_lstPendingBills[j].mBATDConversionRate;
                                                    m_lstPendingBills[j].mBATDLocalCurrency = m_lstPendingBills[j].mBATDLocalCurrency - m_arrAdjustedReferences[i].mAAIDLocalCurrency;
                                                    m_lstPendingBills[j].mBAIDInvoiceCurrency = m_lstPendingBills[j].mBATDBillCurrency * m_lstPendingBills[j].mBAIDConversionRate;
                                                    m_lstPendingBills[j].mBAIDLocalCurrency = m_lstPendingBills[j].mBAIDLocalCurrency - m_arrAdjustedReferences[i].mAAIDLocalCurrency;
                                                    // The earlier base adjustment, with its exchange
                                                    // difference, goes into dPreviousAdjustedAmount.
                                                    // PickAdjustments uses that figure for the
                                                    // full-settlement exchange calculation.
                                                    m_lstPendingBills[j].dPreviousAdjustedAmount = m_lstPendingBills[j].dPreviousAdjustedAmount + m_arrAdjustedReferences[i].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mExchangeDifference;
                                                    m_lstPendingBills[j].dPreviousAdjustedAmountTC = m_lstPendingBills[j].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                                }
                                            }
                                        }
                                    }
                                    else if (m_arrAdjustedReferences[i].iRefType == 5)
                                    {
                                        // Type 5 rows count only when they are current normal
                                        // rows. They add to the two type 5 totals and do not touch
                                        // any bill.
                                        if (m_arrAdjustedReferences[i].CurrentRow == true && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.NormalRow)
                                        {
                                            m_dMisAdjAmount = m_dMisAdjAmount + m_arrAdjustedReferences[i].mAAIDBaseCurrency;
                                            m_dMisAdjAmountTranCurr = m_dMisAdjAmountTranCurr + m_arrAdjustedReferences[i].mNativeCurrency;
                                        }
                                    }
                                    // Rows for the voucher's own customer stop here; only rows
                                    // from another body or customer fall through to the general
                                    // matching below.
                                    continue;
                                }
                            }
                            // References for another body or party still mark bills by reference
                            // id. Here the invoice and local allocations are worked out again from
                            // the bill's rates instead of being copied.
                            for (int j = 0; j < m_lstPendingBills.Count; j++)
                            {
                                if (m_lstPendingBills[j].iRef == m_arrAdjustedReferences[i].iRef)
                                {
                                    if (m_arrAdjustedReferences[i].CurrentRow == true && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.NormalRow)
                                    {
                                        m_lstPendingBills[j].Select = true;
                                        m_lstPendingBills[j].mAAIDBaseCurrency = m_lstPendingBills[j].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mAAIDBaseCurrency;
                                        m_lstPendingBills[j].mAAIDInvoiceCurrency = m_lstPendingBills[j].mAAIDBaseCurrency / m_lstPendingBills[j].mBAIDConversionRate;
                                        m_lstPendingBills[j].mAAIDLocalCurrency = m_lstPendingBills[j].mAAIDInvoiceCurrency * m_lstPendingBills[j].mBAIDLocalConversionRate;
                                        m_lstPendingBills[j].mExchangeDifference = m_arrAdjustedReferences[i].mExchangeDifference;
                                        m_lstPendingBills[j].mNativeCurrency = m_arrAdjustedReferences[i].mAAIDBaseCurrency / m_objBillFilter.dRate;
                                        m_lstPendingBills[j].mLocalExchangeDiff = m_arrAdjustedReferences[i].mLocalExchangeDiff;
                                        m_lstPendingBills[j].sNarration = m_arrAdjustedReferences[i].sNarration;
                                        m_lstPendingBills[j].SavedRecord = m_arrAdjustedReferences[i].SavedRecord;

                                    }
                                    else if (m_arrAdjustedReferences[i].CurrentRow == true && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.DiscountRow)
                                    {
                                        m_lstPendingBills[j].dDiscountAmount = m_arrAdjustedReferences[i].mAAIDBaseCurrency;
                                        m_lstPendingBills[j].dDiscountAmountTC = m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                    }
                                    else if (m_arrAdjustedReferences[i].CurrentRow == false && m_arrAdjustedReferences[i].iFlag == AdjustmentFlag.DiscountRow)
                                    {
                                        m_lstPendingBills[j].dActualDiscountAmount = 0;
                                        m_lstPendingBills[j].dDiscountAmount = 0;
                                        m_lstPendingBills[j].dActualDiscountAmountTC = 0;
                                        m_lstPendingBills[j].dDiscountAmountTC = 0;
                                    }
                                    else 
                                    {
                                        m_lstPendingBills[j].mBATDBillCurrency = m_lstPendingBills[j].mBATDBillCurrency - m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                        m_lstPendingBills[j].mBATDBaseCurrency = m_lstPendingBills[j].mBATDBillCurrency * m_lstPendingBills[j].mBATDConversionRate;
                                        m_lstPendingBills[j].mBAIDInvoiceCurrency = m_lstPendingBills[j].mBATDBillCurrency * m_lstPendingBills[j].mBAIDConversionRate;
                                        m_lstPendingBills[j].mBAIDLocalCurrency = m_lstPendingBills[j].mBAIDLocalCurrency - m_arrAdjustedReferences[i].mAAIDLocalCurrency;
                                        m_lstPendingBills[j].dPreviousAdjustedAmount = m_lstPendingBills[j].dPreviousAdjustedAmount + m_arrAdjustedReferences[i].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mExchangeDifference;
                                        m_lstPendingBills[j].dPreviousAdjustedAmountTC = m_lstPendingBills[j].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                    }
                                }
                            }
                        }
                    }

                }

                // Bills whose remaining amount rounds to zero in bill currency or in base currency
                // are dropped, so FIFO never picks a settled bill.
                for (int i = 0; i < m_lstPendingBills.Count; i++)
                {
                    if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_lstPendingBills[i].mBATDBillCurrency))) == 0)
                    {
                        m_lstPendingBills.RemoveAt(i);
                        i--;
                    }
                }

                for (int i = 0; i < m_lstPendingBills.Count; i++)
                {
                    if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_lstPendingBills[i].mBATDBaseCurrency))) == 0)
                    {
                        m_lstPendingBills.RemoveAt(i);
                        i--;
                    }
                }
                // m_arrPendingBills now holds only this side's open bills, in due-date order and
                // as the same objects as the list. CheckAdjustmentAmountWithBreakupAmount,
                // AdjustFIFO and OK() index into this array.
                m_arrPendingBills = m_lstPendingBills.ToArray();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To Sort the Pending bills according to the selected Radio button Invoice/Payment
        private void FilterPendingOrders()
        {
            try
            {
                if (m_arrPendingBills != null)
                {
                    Date dToday = new Date();
                    dToday.GetToday(GlobalPref.CalType);
                    m_lstPendingBills.Clear();
                    for (int iBillLoop = 0; iBillLoop < m_arrPendingBills.Length; iBillLoop++)
                    {
                        // Rows with an iRefType above 1 are never listed on either side.
                        if (m_arrPendingBills[iBillLoop].iRefType <= 1)
                        {
                            if (AdjustBillsSelectedIndex == 0 && m_arrPendingBills[iBillLoop].iRefType == 0)
                            {
                                FillPendingOrders(iBillLoop);
                            }
                            else if (AdjustBillsSelectedIndex == 1 && m_arrPendingBills[iBillLoop].iRefType == 1)
                            {
                                FillPendingOrders(iBillLoop);
                            }
                        }
                    }
                    // The sort is by due date only. LINQ's OrderBy is stable, so bills with the
                    // same date keep their server order, and FIFO takes the earliest due first.
                    m_lstPendingBills = (from x in m_lstPendingBills
                                         orderby x.dDueDate ascending
                                         select x).ToList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To Fill Pending Orders
        private void FillPendingOrders(int iBillLoop)
        {
            try
            {
                BillAdjustment objPendingBills = new BillAdjustment();

                // The list gets the very object from the server array, so picks written through
                // the list also change m_arrPendingBills.
                objPendingBills = m_arrPendingBills[iBillLoop];
                m_lstPendingBills.Add(objPendingBills);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To check whether Adjustment amount exceeds Breakup by Tag amount i.e. Base Amount
        private bool CheckAdjustmentAmountWithBreakupAmount(int iRowIndex)
        {
            try
            {
                //To get Tag from Data
                int iTag = m_arrPendingBills[iRowIndex].iTag;
                // For the bill's tag, this compares the breakup total with what pending bills of
                // that tag hold as against allocations plus advances. The outcome is written onto
                // the first breakup row with that tag.
                decimal mBreakupAmount = 0;
                decimal mAAIDAmount = 0;

                //To Calculate Breakup Amount
                for (int j = 0; j < m_arrBreakupByTag.Length; j++)
                {
                    if (m_arrBreakupByTag[j].iTag == iTag)
                    {
                        mBreakupAmount = mBreakupAmount + m_arrBreakupByTag[j].mBATDBaseCurrency;
                    }
                }

                //To caluclate Adjustment Amount
                for (int j = 0; j < m_arrPendingBills.Length; j++)
                {
                    if (m_arrPendingBills[j].iTag == iTag)
                    {
                        mAAIDAmount = mAAIDAmount + m_arrPendingBills[j].mAAIDBaseCurrency + m_arrPendingBills[j].mAAdIDBaseCurrency;
                    }
                }

                //To check whether it is greater than breakup amount
                if (mBreakupAmount >= mAAIDAmount)
                {
                    // Example: tag 7 has a breakup of 500 and bills holding 200 and 100. 300 fits,
                    // so the first tag-7 row gets 300 and the method returns true.
                    for (int j = 0; j < m_arrBreakupByTag.Length; j++)
                    {
                        if (m_arrBreakupByTag[j].iTag == iTag)
                        {
                            m_arrBreakupByTag[j].mAAIDBaseCurrency = mAAIDAmount;
                            m_arrBreakupByTag[j].mAAIDInvoiceCurrency = mAAIDAmount * m_arrBreakupByTag[j].mBATDConversionRate;
                            m_arrBreakupByTag[j].mAAIDLocalCurrency = m_arrBreakupByTag[j].mAAIDInvoiceCurrency * m_arrBreakupByTag[j].mBATDLocalConversionRate;
                            break;
                        }
                    }
                    return true;
                }
                else
                {
                    //If Adjustment Amount > Breakup Amount
                    mAAIDAmount = 0;
                    for (int j = 0; j < m_arrPendingBills.Length; j++)
                    {
                        // When over the limit, every other bill with the same tag is counted.
                        if (m_arrPendingBills[j].iTag == iTag && iRowIndex != j)
                        {
                            mAAIDAmount = mAAIDAmount + m_arrPendingBills[j].mAAIDBaseCurrency + m_arrPendingBills[j].mAAdIDBaseCurrency;
                        }
                    }

                    // Example: bills hold 300 and 250 against a breakup of 500, checked on the 250
                    // row. 550 is over, so only 300 is written and false is returned.
                    for (int j = 0; j < m_arrBreakupByTag.Length; j++)
                    {
                        if (m_arrBreakupByTag[j].iTag == iTag)
                        {
                            m_arrBreakupByTag[j].mAAIDBaseCurrency = mAAIDAmount;
                            m_arrBreakupByTag[j].mAAIDInvoiceCurrency = mAAIDAmount * m_arrBreakupByTag[j].mBATDConversionRate;
                            m_arrBreakupByTag[j].mAAIDLocalCurrency = m_arrBreakupByTag[j].mAAIDInvoiceCurrency * m_arrBreakupByTag[j].mBATDLocalConversionRate;
                            break;
                        }
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return true;
        }

        //Automacticly Adjust Bill for enterd amount
        private void AdjustOnFIFO()
        {
            // Each breakup row starts from its own amount less what later vouchers have already
            // adjusted against the new reference.
            for (int i = 0; i < m_arrBreakupByTag.Length; i++)
            {
                txtblkAmounttobeadjust = 0;
                txtblkAmounttobeadjustTranCurr = 0;
                txtblkAmounttobeadjust = Math.Abs(m_arrBreakupByTag[i].mBATDBaseCurrency) - tbNewRefAmountAdjValue;
                txtblkAmounttobeadjustTranCurr = Math.Abs(m_arrBreakupByTag[i].mBATDBillCurrency) - tbNewRefAmountAdjValueTranCurr;

                // All picks are cleared first. Each CheckedChanged call also runs
                // AssignAdjustmentValues, which recomputes the remaining amount from the voucher
                // totals, so the pick loop below works against that figure.
                for (int j = 0; j < m_lstPendingBills.Count; j++)
                {
                    CheckedChanged("colSelect", j, false);
                }

                // Bills are taken in due-date order until nothing is left, and PickAdjustments
                // caps the last one. Example at rate 1 with nothing else allocated: 1000 against
                // bills of 400, 500 and 300 takes 400, then 500, then 100.
                for (int j = 0; j < m_lstPendingBills.Count; j++)
                {
                    if (txtblkAmounttobeadjust <= 0)
                    {
                        break;
                    }
                    CheckedChanged("colSelect", j, true);
                }
            }

            // The amount already adjusted is added back before the check, so PickNewRef sees the
            // full leftover.
            txtblkAmounttobeadjust = txtblkAmounttobeadjust + tbNewRefAmountAdjValue;
            txtblkAmounttobeadjustTranCurr = txtblkAmounttobeadjustTranCurr + tbNewRefAmountAdjValueTranCurr;
            if (txtblkAmounttobeadjust > 0)
            {
                PickNewRef(CallingType.Pick);
            }
            // On the payment side with no new-reference amount set, the first breakup row's full
            // amount becomes the new reference.
            if(Convert.ToInt16(AdjustBillsSelectedIndex) == 1 && m_dNewRefAmountTranCurr == 0)
            {
                m_dNewRefAmountTranCurr = Math.Abs(m_arrBreakupByTag[0].mBATDBillCurrency);
                m_dNewRefAmount = Math.Abs(m_arrBreakupByTag[0].mBATDBaseCurrency);
            }
        }

        //for pending bills checked column
        private void CheckedChanged(string ColumnName, int RowIndex, bool Checked)
        {
            // Unchecking clears every allocation, advance, discount and exchange field on the row.
            // Both paths end by recomputing the totals.
            m_iPickAmountControl = RowIndex;
            if (Checked)
            {
                PickAdjustments();
            }
            else
            {
                m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;
                m_lstPendingBills[RowIndex].mAAdIDBaseCurrency = 0;
                m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = 0;
                m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = 0;
                m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                m_lstPendingBills[RowIndex].Select = false;
            }
            AssignAdjustmentValues();
        }

        /// <summary>
        /// Works out the adjusted and remaining totals in base and transaction currency. With
        /// keep-in-invoice-currency on, the transaction figures add the native amounts; otherwise
        /// base amounts are divided by the voucher rate.
        /// </summary>
        private void AssignAdjustmentValues()
        {
            txtblkAmounttobeadjust = 0;
            txtblkAmounttobeadjustTranCurr = 0;
            // Transaction-currency picks are summed from mNativeCurrency, which PickAdjustments
            // fills for each picked bill.
            decimal dAAIDBaseCurrency = m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency);
            decimal dAAIDTranCurrency = m_lstPendingBills.Sum(p => p.mNativeCurrency);

            txtblkAmountadjusted = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((dAAIDBaseCurrency) + Convert.ToDecimal(m_dNewRefAmount) + Convert.ToDecimal(m_dOnAccountAmount) + m_dMisAdjAmount)));
            // Example: a total of 1000 and picks of 600 with nothing else give 600 adjusted and
            // 400 left. With keep-in-invoice-currency off and a voucher rate of 4, the transaction
            // adjusted figure is 150.
            txtblkAmounttobeadjust = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - Convert.ToDecimal(txtblkAmountadjusted)) - tbNewRefAmountAdjValue));

            if (Convert.ToInt16(AdjustBillsSelectedIndex) == 0)
            {
                if (bMaintainInInvoiceCurrency == true)
                {
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((dAAIDTranCurrency) + Convert.ToDecimal(m_dNewRefAmountTranCurr) + Convert.ToDecimal(m_dOnAccountAmountTranCurr) + m_dMisAdjAmountTranCurr));
                }
                else
                {
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((dAAIDBaseCurrency) + Convert.ToDecimal(m_dNewRefAmount) + Convert.ToDecimal(m_dOnAccountAmount) + m_dMisAdjAmount) / m_objBillFilter.dRate));
                }
            }
            else
            {
                // On index 1 the transaction-currency figure is built from the new-reference,
                // on-account and type 5 amounts only. The pick sum is left out.
                if (bMaintainInInvoiceCurrency == true)
                {
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_dNewRefAmountTranCurr) + Convert.ToDecimal(m_dOnAccountAmountTranCurr) + m_dMisAdjAmountTranCurr));
                }
                else
                {
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(m_dNewRefAmount) + Convert.ToDecimal(m_dOnAccountAmount) + m_dMisAdjAmount) / m_objBillFilter.dRate));
                }
            }
            // Both remaining figures also subtract what later vouchers have already adjusted
            // against the new reference.
            txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) - Convert.ToDecimal(txtblkAmountadjustedTranCurr)) - tbNewRefAmountAdjValueTranCurr));
        }

        /// <summary>
        /// Allocates the row at m_iPickAmountControl: starts from the bill's pending amount and
        /// caps it at what the voucher still has to adjust. The amount is stored in the AAID fields
        /// on index 0 or the AAdID fields on index 1, the remaining total goes down, and discount
        /// and exchange difference are set.
        /// </summary>
        private void PickAdjustments()
        {
            decimal dBaseCurrencyAdjustmentAmount = 0;
            decimal dInvoiceCurrencyAmount = 0;
            decimal dAAIDAmount = 0;
            decimal dHeaderInvoiceTransactionConversionRate = 1;
            decimal dHeaderConversionRate = 1;
            decimal dAAIDTranCurrency = 0;
            decimal dDiscountAmount = 0;
            decimal dDiscountAmountTranCurr = 0;
            // Despite the Header prefix, these are the currency and rates of the bill being
            // picked. They are taken from its row in m_lstPendingBills.
            int iHeaderCurrencyId = m_lstPendingBills[m_iPickAmountControl].iCurrencyId;
            dHeaderInvoiceTransactionConversionRate = m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate;
            dHeaderConversionRate = m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate;
            decimal dHeaderLocalConversionRate = m_lstPendingBills[m_iPickAmountControl].mBATDLocalConversionRate;

            // The bill is in the voucher's currency, so the bill-currency amount is taken as it
            // is, rounded with the bill's own round-off rule.
            if (m_objBillFilter.iCurrencyId == iHeaderCurrencyId)
            {
                dBaseCurrencyAdjustmentAmount = m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency;
                dInvoiceCurrencyAmount = Convert.ToDecimal(GetDecimalStringValueWithNoOfDecimal((double)m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency, (double)m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, m_lstPendingBills[m_iPickAmountControl].iRoundingType));
                dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount));
            }
            else
            {
                // For a bill in another currency, the starting amount is still the bill's pending
                // base amount. The bill-currency figure is that amount over the bill's BATD rate,
                // rounded by the bill's rule. Only the transaction value differs: the base amount
                // over the voucher rate when amounts are kept in invoice currency, otherwise the
                // base amount itself.
                if (bMaintainInInvoiceCurrency == true)
                {
                    dBaseCurrencyAdjustmentAmount = m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency;
                    dInvoiceCurrencyAmount = Convert.ToDecimal(GetDecimalStringValueWithNoOfDecimal((double)(dBaseCurrencyAdjustmentAmount / dHeaderInvoiceTransactionConversionRate), (double)m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, m_lstPendingBills[m_iPickAmountControl].iRoundingType));

                    dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / m_objBillFilter.dRate));
                }
                else
                {
                    dBaseCurrencyAdjustmentAmount = m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency;
                    dInvoiceCurrencyAmount = Convert.ToDecimal(GetDecimalStringValueWithNoOfDecimal((double)(dBaseCurrencyAdjustmentAmount / dHeaderInvoiceTransactionConversionRate), (double)m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, m_lstPendingBills[m_iPickAmountControl].iRoundingType));

                    dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount));
                }
            }

            // With a voucher total of 0 no cap applies, and the bill's whole pending amount is
            // taken.
            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) != 0)
            {
                if (m_objBillFilter.iCurrencyId == iHeaderCurrencyId)
                {
                    if (AdjustBillsSelectedIndex == 0)
                    {
                        if (bMaintainInInvoiceCurrency == true)
                        {
                            dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                            // The amount is capped at what is still to adjust plus what this bill
                            // already holds, so picking the bill again does not count twice.
                            // Example: 80 to adjust plus 20 held, on a bill of 150, gives 100.
                            if (dInvoiceCurrencyAmount >= Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + dAAIDAmount)
                            {
                                dInvoiceCurrencyAmount = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + dAAIDAmount;
                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                            }
                            else
                            {
                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                            }

                            dAAIDTranCurrency = dInvoiceCurrencyAmount;
                        }

                        else
                        {
                            // The cap here is in base currency. Example: with 300 left, nothing
                            // held and a bill of 500 at rate 1, the bill takes 300. Below the cap,
                            // the base amount is worked out again from the bill-currency amount at
                            // the BAID rate.
                            dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                            if (dBaseCurrencyAdjustmentAmount >= Convert.ToDecimal(txtblkAmounttobeadjust) + dAAIDAmount)
                            {
                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + dAAIDAmount;
                                dInvoiceCurrencyAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / dHeaderConversionRate));
                            }
                            else
                            {
                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                            }

                            dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount));
                        }
                    }
                    else
                    {
                        // Example: a new reference of 500 in transaction currency with 200 already
                        // adjusted against it, and nothing held on this bill. A bill of 400 is
                        // then capped at 300.
                        dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency;
                        // On index 1 the cap is the unused part of the new reference.
                        if (dInvoiceCurrencyAmount >= (m_dNewRefAmountTranCurr - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr)) + dAAIDAmount)
                        {
                            dInvoiceCurrencyAmount = Convert.ToDecimal(m_dNewRefAmountTranCurr - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr)) + dAAIDAmount;
                            dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                        }
                        else
                        {
                            dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                        }

                        dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / m_objBillFilter.dRate));
                    }
                }
                else
                {
                    if (Convert.ToInt16(AdjustBillsSelectedIndex) == 0)
                    {
                        // This is a bill in another currency on index 0. Without
                        // keep-in-invoice-currency it is capped in base currency in the same way
                        // as a bill in the voucher's currency.
                        dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                        if (bMaintainInInvoiceCurrency == true)
                        {
                            if (m_objBillFilter.iCurrencyId == iHeaderCurrencyId)
                            {
                                dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                if (dInvoiceCurrencyAmount >= Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) + dAAIDAmount)
                                {
                                    dInvoiceCurrencyAmount = Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) + dAAIDAmount;
                                    dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                                }
                                else
                                {
                                    dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                                }

                                dAAIDTranCurrency = dInvoiceCurrencyAmount;
                            }
                            else
                            {
                                dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                if (dBaseCurrencyAdjustmentAmount >= Convert.ToDecimal(txtblkAmounttobeadjust) + dAAIDAmount)
                                {
                                    if (m_arrBreakupByTag[0].iCurrencyId == m_objBillFilter.iCurrencyId)
                                    {
                                        if (m_objBillFilter.iCurrencyId != iHeaderCurrencyId)
                                        {
                                            // Example: 700 left in base, nothing held and a bill
                                            // rate of 3.5. The bill takes 700 in base and 200 in
                                            // its own currency, and because 700 equals what was
                                            // left, its transaction figure is the whole remaining
                                            // transaction amount.
                                            dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                            dInvoiceCurrencyAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / dHeaderConversionRate));
                                            if (Convert.ToDecimal(txtblkAmounttobeadjust) == dBaseCurrencyAdjustmentAmount)
                                            {
                                                dAAIDTranCurrency = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr);
                                            }
                                            else
                                            {
                                                dAAIDTranCurrency = dBaseCurrencyAdjustmentAmount / m_objBillFilter.dRate;
                                            }
                                        }
                                        else
                                        {
                                            if (Convert.ToDecimal(txtblkAmounttobeadjust) > 0)
                                            {
                                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                                dInvoiceCurrencyAmount =  dBaseCurrencyAdjustmentAmount / dHeaderConversionRate;
                                                dAAIDTranCurrency = dBaseCurrencyAdjustmentAmount;
                                            }
                                            else
                                            {
                                                dInvoiceCurrencyAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                                dBaseCurrencyAdjustmentAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                                dAAIDTranCurrency = dBaseCurrencyAdjustmentAmount;

                                            }
                                        }
                                        
                                    }
                                    else
                                    {
                                        // When breakup row 0 is in a currency other than the
                                        // voucher's, the cap is taken in transaction terms and
                                        // turned into base at the bill's BAID rate.
                                        dInvoiceCurrencyAmount = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + dAAIDAmount;
                                        dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));

                                        dAAIDTranCurrency = dInvoiceCurrencyAmount;
                                    }
                                }
                                else
                                {
                                    // Below the base cap, the bill's transaction value is still
                                    // checked. If it passes what is left in transaction currency,
                                    // the bill-currency amount is cut to the base remainder at the
                                    // bill rate plus what the bill holds. Example: 350 left in
                                    // base at rate 3.5 with nothing held gives 100.
                                    dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                                    dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / m_objBillFilter.dRate));

                                    if (dAAIDTranCurrency > Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + dAAIDAmount)
                                    {
                                        dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                        if (dInvoiceCurrencyAmount >= Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + dAAIDAmount)
                                        {
                                            dInvoiceCurrencyAmount = Convert.ToDecimal(txtblkAmounttobeadjust) / dHeaderConversionRate + dAAIDAmount;
                                            dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                                        }
                                        else
                                        {
                                            dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                                        }

                                        dAAIDTranCurrency = dBaseCurrencyAdjustmentAmount / m_objBillFilter.dRate;
                                    } 
                                }
                            }
                        }
                        else
                        {
                            // Without keep-in-invoice-currency, the cap works in base currency as
                            // it does for a bill in the voucher's currency. The bill-currency
                            // amount is the capped base amount over the BAID rate.
                            dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                            if (dBaseCurrencyAdjustmentAmount >= Convert.ToDecimal(txtblkAmounttobeadjust) + dAAIDAmount)
                            {
                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + dAAIDAmount;
                                dInvoiceCurrencyAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / dHeaderConversionRate));
                            }
                            else
                            {
                                dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInvoiceCurrencyAmount * dHeaderConversionRate));
                            }

                            dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount));
                        }
                    }
                    else
                    {
                        // Example: a balance of 400 and advances of 150 on other bills, with none
                        // on this one. A bill of 300 is capped at 250.
                        dAAIDAmount = m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency;
                        // The advance cap is the new-reference balance less all advances already
                        // placed, plus this bill's own.
                        if (dBaseCurrencyAdjustmentAmount >= Convert.ToDecimal(tbNewRefBalAmountValue) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency) + dAAIDAmount)
                        {
                            dBaseCurrencyAdjustmentAmount = Convert.ToDecimal(tbNewRefBalAmountValue) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency) + dAAIDAmount;
                            dAAIDTranCurrency = dBaseCurrencyAdjustmentAmount;
                            dInvoiceCurrencyAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / dHeaderConversionRate));
                        }
                    }

                    // If no bill-currency amount came out, it is worked out from the base amount
                    // and the bill rate.
                    if (dInvoiceCurrencyAmount == 0)
                    {
                        dInvoiceCurrencyAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / dHeaderConversionRate));
                        dAAIDTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBaseCurrencyAdjustmentAmount / m_objBillFilter.dRate));
                    }
                }
            }

            // Despite its name, this is the local-currency amount: bill-currency amount times the
            // bill's local rate, or times 1 when that rate is 0.
            dDiscountAmount = dInvoiceCurrencyAmount * (dHeaderLocalConversionRate == 0 ? 1 : dHeaderLocalConversionRate);

            if (Convert.ToInt16(AdjustBillsSelectedIndex) == 0)
            {
                // Index 0 stores the pick as an against allocation, which OK() writes as type 2.
                // Index 1 stores it as an advance, which OK() writes as type 3.
                m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency = dBaseCurrencyAdjustmentAmount;
                m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency = dInvoiceCurrencyAmount;

                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = dDiscountAmount;
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency = dBaseCurrencyAdjustmentAmount;
                m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency = dInvoiceCurrencyAmount;

                m_lstPendingBills[m_iPickAmountControl].mAAdIDLocalCurrency = dDiscountAmount;
            }

            // CheckedChanged runs AssignAdjustmentValues straight after this method, and that
            // replaces these two decremented totals.
            txtblkAmounttobeadjustTranCurr = txtblkAmounttobeadjustTranCurr - dInvoiceCurrencyAmount;
            txtblkAmounttobeadjust = txtblkAmounttobeadjust - dBaseCurrencyAdjustmentAmount;

            // mNativeCurrency is the figure AssignAdjustmentValues sums as picked in transaction
            // currency.
            m_lstPendingBills[m_iPickAmountControl].mNativeCurrency = dAAIDTranCurrency;
            // The bill's actual discount applies only when the bill is settled in full; a part
            // payment carries no discount.
            if (m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency == dInvoiceCurrencyAmount)
            {
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmount;
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmountTC;
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = 0;
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = 0;
            }

            decimal dExchangeDiff = 0;
            // A bill settled in full at an unchanged rate takes the rounding gap against its
            // original amount, including earlier adjustments and the discount, into the adjusted
            // amount itself, and records no exchange difference.
            if (m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency == m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency)
            {
                
                if (m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate == 0)
                {
                    dExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dPreviousAdjustedAmount)) + 
                        Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].OriginalAmount + m_lstPendingBills[m_iPickAmountControl].dDiscountAmount));
                    decimal mAAIDBaseCurrency = Convert.ToDecimal(m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency);
                    mAAIDBaseCurrency += Math.Abs(dExchangeDiff);
                     m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(mAAIDBaseCurrency));
                     dExchangeDiff = 0;
                }
                else
                {
                    // Otherwise the exchange difference is the rate change times the bill-currency
                    // amount: (3.6 − 3.5) × 100 = 10.
                    dExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((dHeaderConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency));
                }
            }
            else
            {
                // For a part settlement, the exchange difference is always the rate change times
                // the bill-currency allocation.
                dExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((dHeaderConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency));
            }
            // Exchange differences take the voucher's sign.
            m_lstPendingBills[m_iPickAmountControl].mExchangeDifference = dExchangeDiff * (m_bPositiveAmount ? 1 : -1);

            // The local figures are built again from the bill's invoice-currency allocation. The
            // local amount uses the bill's BAID local rate, and the local exchange difference is
            // the gap between its BAID and BATD local rates times that amount. Example: rates of
            // 1.2 and 1.1 on 100 give 10, or −10 for a negative voucher.
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                decimal dInvCurrAmt = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                decimal dLocalConversionRate = m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate;
                
                decimal dAddedMulVal = dInvCurrAmt * m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate;
                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = dAddedMulVal;

                decimal dRetLocalEx = (m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDLocalConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff = dRetLocalEx * (m_bPositiveAmount ? 1 : -1);
            }


            // Select follows the base amount. A pick that comes out at 0 or below is shown as not
            // picked, although its amounts stay on the row.
            if (dBaseCurrencyAdjustmentAmount > 0)
            {
                m_lstPendingBills[m_iPickAmountControl].Select = true;
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].Select = false;
            }
        }

        // To Automatically Adjust Bills when Adjustment cannot be found for particular Breakup by tag
        private void AdjustFIFO()
        {
            try
            {
                // With nothing pending, the whole amount goes straight to a new reference.
                if (m_arrPendingBills == null || m_arrPendingBills.Length == 0)
                {
                    PickNewRef(CallingType.Pick);
                    return;
                }
                m_dNewRefAmount = 0;
                decimal dFirst = 0;

                int iTag = 0;
                for (int j = 0; j < m_arrBreakupByTag.Length; j++)
                {
                    iTag = m_arrBreakupByTag[j].iTag;
                    // Each breakup row spends its base amount over bills of the same tag in array
                    // order, which is due-date order after ClaculateNewReferenceAmount. Example:
                    // 1000 over bills of 600 and 700 settles the first in full and puts 400 on the
                    // second.
                    dFirst = Math.Abs(m_arrBreakupByTag[j].mBATDBaseCurrency);

                    for (int i = 0; i < m_arrPendingBills.Length; i++)
                    {
                        if (dFirst == 0)
                            break;
                        if (iTag == m_arrPendingBills[i].iTag)
                        {
                            // Compares the base balance with the bill's invoice-currency amount as
                            // if they were the same unit.
                            if (dFirst >= m_arrPendingBills[i].mBAIDInvoiceCurrency)
                            {
                                m_arrPendingBills[i].mAAIDBaseCurrency = m_arrPendingBills[i].mBAIDInvoiceCurrency;
                                m_arrPendingBills[i].mAAIDInvoiceCurrency = m_arrPendingBills[i].mBAIDInvoiceCurrency /  m_arrPendingBills[i].mBAIDConversionRate;
                                m_arrPendingBills[i].mAAIDLocalCurrency = m_arrPendingBills[i].mAAIDInvoiceCurrency * m_arrPendingBills[i].mBAIDLocalConversionRate;
                                m_arrPendingBills[i].dDiscountAmount = m_arrPendingBills[i].dActualDiscountAmount;
                                dFirst -= m_arrPendingBills[i].mBAIDInvoiceCurrency;
                            }
                            else
                            {
                                // A part allocation takes what is left only when the voucher total
                                // is positive. Otherwise the bill's whole invoice amount is set.
                                if (tbAmountToAdjustInBaseCurrencyValue > 0)
                                {
                                    m_arrPendingBills[i].mAAIDBaseCurrency = dFirst;
                                    m_arrPendingBills[i].mAAIDInvoiceCurrency = dFirst / m_arrPendingBills[i].mBAIDConversionRate;
                                    m_arrPendingBills[i].mAAIDLocalCurrency = m_arrPendingBills[i].mAAIDInvoiceCurrency * m_arrPendingBills[i].mBAIDLocalConversionRate;
                                    m_arrPendingBills[i].dDiscountAmount = 0;
                                    dFirst = 0;
                                }
                                else
                                {
                                    m_arrPendingBills[i].mAAIDBaseCurrency = m_arrPendingBills[i].mBAIDInvoiceCurrency;
                                    m_arrPendingBills[i].mAAIDInvoiceCurrency = m_arrPendingBills[i].mBAIDInvoiceCurrency / m_arrPendingBills[i].mBAIDConversionRate;
                                    m_arrPendingBills[i].mAAIDLocalCurrency = m_arrPendingBills[i].mAAIDInvoiceCurrency * m_arrPendingBills[i].mBAIDLocalConversionRate;
                                    m_arrPendingBills[i].dDiscountAmount = 0;
                                    dFirst = 0;
                                }

                            }
                        }
                        // This runs for every bill visited, even one whose tag did not match, so
                        // its exchange fields are overwritten.
                        decimal dExchange = 0;
                        if (Convert.ToDecimal(m_arrPendingBills[i].mAAIDBaseCurrency) == Convert.ToDecimal(m_arrPendingBills[i].mBAIDInvoiceCurrency))
                        {
                            dExchange = m_arrPendingBills[i].dPreviousAdjustedAmount + m_arrPendingBills[i].mAAIDBaseCurrency - m_arrPendingBills[i].OriginalAmount + m_arrPendingBills[i].dDiscountAmount;
                        }
                        else
                        {
                            dExchange = (Convert.ToDecimal(m_arrPendingBills[i].mBAIDConversionRate) - Convert.ToDecimal(m_arrPendingBills[i].mBATDConversionRate)) * Convert.ToDecimal(m_arrPendingBills[i].mAAIDInvoiceCurrency);
                        }
                        m_arrPendingBills[i].mExchangeDifference = dExchange * (m_bPositiveAmount ? 1 : -1);
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            decimal dLocalConversionRate = 0;

                            dLocalConversionRate = Convert.ToDecimal(m_arrPendingBills[i].mBAIDLocalConversionRate) - Convert.ToDecimal(m_arrPendingBills[i].mBATDLocalConversionRate);
                            decimal dRet = Convert.ToDecimal(dLocalConversionRate) * Convert.ToDecimal(m_arrPendingBills[i].mAAIDInvoiceCurrency);

                            m_arrPendingBills[i].mLocalExchangeDiff = dRet * (m_bPositiveAmount ? 1 : -1);
                        }
                    }
                }

                // dFirst holds only the last breakup row's leftover at this point, so only that
                // row's leftover decides whether a new reference is made.
                if (dFirst > 0)
                {
                    PickNewRef(CallingType.Pick);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Puts the leftover amount into a new reference (Pick) or an on-account amount (other
        /// calls), in base or invoice currency according to the preference. A negative leftover
        /// changes nothing.
        /// </summary>
        private void PickNewRef(CallingType CallingType)
        {
            try
            {
                // Picks are summed from the list, which holds only the current side's bills.
                decimal dMiscellaneousAmount = m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency);
                decimal dMiscellaneousTranCurrency = m_lstPendingBills.Sum(p => p.mNativeCurrency);

                if (m_arrAdjustedReferences != null)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        // An earlier current new-reference row forces index 1; an on-account row
                        // forces index 0.
                        if (m_arrAdjustedReferences[i].CurrentRow == true)
                        {
                            if (m_arrAdjustedReferences[i].iRefType == 0)
                            {
                                AdjustBillsSelectedIndex = 1;
                            }
                            else if (m_arrAdjustedReferences[i].iRefType == 1)
                            {
                                AdjustBillsSelectedIndex = 0;
                            }
                        }
                    }
                }

                {
                    if (bMaintainInInvoiceCurrency == false)
                    {
                        if (CallingType == CallingType.Pick)
                        {
                                // Example: a total of 1000 and picks of 900, with no on-account or
                                // type 5 amount, give a new reference of 100. At a voucher rate of
                                // 2 that is 50 in transaction currency.
                                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) >= 0)
                                {
                                    if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - dMiscellaneousAmount - Convert.ToDecimal(m_dOnAccountAmount) - m_dMisAdjAmount)) >= 0)
                                    {
                                        m_dNewRefAmount = tbAmountToAdjustInBaseCurrencyValue - dMiscellaneousAmount - m_dOnAccountAmount - m_dMisAdjAmount;
                                        m_dNewRefAmountTranCurr = m_dNewRefAmount / m_objBillFilter.dRate;
                                        if (m_objReferenceType == ReferenceType.Installment)
                                        {
                                            CalculeteInstalments();
                                        }
                                    }
                                }
                        }
                        else
                        {
                                // A calling type other than Pick puts the leftover into the
                                // on-account amount instead, after the existing new reference is
                                // taken off.
                                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) >= 0 && Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - dMiscellaneousAmount - Convert.ToDecimal(m_dNewRefAmount) - m_dMisAdjAmount)) >= 0)
                                {
                                    m_dOnAccountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - dMiscellaneousAmount - Convert.ToDecimal(m_dNewRefAmount) - m_dMisAdjAmount));
                                    m_dOnAccountAmountTranCurr = m_dOnAccountAmount / m_objBillFilter.dRate;
                                }
                        }
                    }
                    else
                    {
                        if (CallingType == CallingType.Pick)
                        {
                            // In invoice-currency mode, the Pick path starts from the remaining
                            // transaction amount rather than the total, and takes off the
                            // on-account and type 5 amounts. The base new reference is worked out
                            // from the remaining base amount in the same way.
                            if (txtblkAmounttobeadjustTranCurr >= 0)
                            {
                                if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(txtblkAmounttobeadjustTranCurr - Convert.ToDecimal(m_dOnAccountAmountTranCurr) - m_dMisAdjAmountTranCurr)) >= 0)
                                    {
                                        m_dNewRefAmountTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) - Convert.ToDecimal(m_dOnAccountAmountTranCurr) - Convert.ToDecimal(m_dMisAdjAmountTranCurr)));
                                        m_dNewRefAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjust) - Convert.ToDecimal(m_dOnAccountAmount) - m_dMisAdjAmount));
                                        if (m_objReferenceType == ReferenceType.Installment)
                                        {
                                            CalculeteInstalments();
                                        }
                                    }
                                }
                        }
                        else
                        {
                            if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) >= 0 && Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) - dMiscellaneousTranCurrency - Convert.ToDecimal(m_dNewRefAmountTranCurr) - m_dMisAdjAmountTranCurr)) >= 0)
                            {
                                m_dOnAccountAmountTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) - dMiscellaneousTranCurrency - Convert.ToDecimal(m_dNewRefAmountTranCurr) - m_dMisAdjAmountTranCurr));
                                m_dOnAccountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - dMiscellaneousAmount - Convert.ToDecimal(m_dNewRefAmount) - m_dMisAdjAmount));
                            }
                        }
                    }


                    // The new reference cannot be smaller than what has already been adjusted
                    // against it; otherwise the dialog result is set to false.
                    if (Convert.ToInt16(AdjustBillsSelectedIndex) == 1 && tbNewRefAmountAdjValue > 0)
                    {
                        if (tbNewRefAmountAdjValue > m_dNewRefAmount)
                        {
                            FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), "Auto Adjust Bills", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            DialogResult = false;
                        }
                    }
                    // The totals are recomputed even when nothing was assigned above.
                    AssignAdjustmentValues();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads, for the current new-reference and on-account references, how much later vouchers
        /// have already adjusted against them. The figures are stored as absolute values, and the
        /// balance is what remains.
        /// </summary>
        private void GetAdjustedAmountAgainstNewRef()
        {
            AdjustedVouchers[] arrAdjustedVouchers = null;
            decimal mAdjustedAmount = 0;
            decimal mAmount = 0;
            List<long> RefList = new List<long>();
            // Only current rows of type 0 or 1 are looked up, by reference id. With none, no
            // server call is made and the four figures keep their earlier values.
            if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
            {
                for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                {
                    if (m_arrAdjustedReferences[i].iRefType == 0 || m_arrAdjustedReferences[i].iRefType == 1)
                    {
                        if (m_arrAdjustedReferences[i].CurrentRow == true)
                        {
                            RefList.Add(m_arrAdjustedReferences[i].iRef);
                        }
                    }
                }
            }
            if (RefList.Count > 0)
            {
                Output objOut = GlobalPref.CallServeRequest(TransMethods.GetAdjustedFromNewRef, RefList.ToArray(), 0);
                arrAdjustedVouchers = (AdjustedVouchers[])objOut.ReturnData;
            }
            if (arrAdjustedVouchers != null && arrAdjustedVouchers.Length > 0)
            {
                for (int i = 0; i < arrAdjustedVouchers.Length; i++)
                {
                    // Amounts are netted before Math.Abs. Example: −300 and 100 give 200, and with
                    // a new reference of 500 the balance is 300.
                    mAdjustedAmount += arrAdjustedVouchers[i].AdjustedAmount;
                    mAmount += arrAdjustedVouchers[i].Amount;
                }
                tbNewRefAmountAdjValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(mAdjustedAmount)));
                tbNewRefAmountAdjValueTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(mAmount)));
                tbNewRefBalAmountValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_dNewRefAmount) - Math.Abs(mAdjustedAmount)));
                tbNewRefBalAmountValueTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_dNewRefAmountTranCurr) - Math.Abs(mAmount)));
            }
        }

        /// <summary>
        /// If advances go over the new-reference amount, every allocated bill amount is cleared.
        /// </summary>
        private void AdvanceAdjustments()
        {
            try
            {
                // Only the base-currency allocation field is zeroed, and the invoice and local
                // fields keep their values. Example: advances of 600 against a new reference of
                // 500 trigger the clearing.
                if (GetAdjustmentsmAAdIDBaseCurrency() > m_dNewRefAmount)
                {
                    for (int i = 0; i < m_arrPendingBills.Length; i++)
                    {
                        m_arrPendingBills[i].mAAIDBaseCurrency = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //To Check Whether Adjustment has been made
        private bool CheckAdjustments()
        {
            try
            {
                // A total of 0 or below passes without any check. Example: 1000 less picks of 700,
                // no on-account amount and a new reference of 300 leaves 0, so it passes. For
                // Installment, the installment amounts must also add up to the new reference.
                if (tbAmountToAdjustInBaseCurrencyValue > 0)
                {
                    if (tbAmountToAdjustInBaseCurrencyValue - Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(GetAdjustmentsmAAIDBaseCurrency()))
                        - m_dOnAccountAmount - m_dNewRefAmount != 0)
                    {
                        return false;
                    }
                    if (m_objReferenceType == ReferenceType.Installment)
                    {
                        if (m_dNewRefAmount != GetInstallmentsmBATDBaseCurrency())
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the sign of the bill filter, which comes from m_bPositiveAmount;
        /// GetARAPAgainstRefTagValue uses the sign of m_dAmount instead. Returns 0 when no rule
        /// matches.
        /// </summary>
        private int GetARAPNewRefTagValue(int iARTag, int iAPTag)
        {
            try
            {
                if (m_iAccountTypes == AccountTypes.Receivable || (int)m_iVTType == (int)(VTTYPE.ReceiptOnAccount))
                {
                    return iARTag;
                }
                else if (m_iAccountTypes == AccountTypes.Payable || (int)m_iVTType == (int)(VTTYPE.PaymentOnAccount))
                {
                    return iAPTag;
                }
                else if (m_iAccountTypes == AccountTypes.Both)
                {
                    if ((m_objBillFilter.dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_objBillFilter.dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        return iAPTag;
                    }
                    else if ((m_objBillFilter.dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_objBillFilter.dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        return iARTag;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return 0;
        }

        private int GetARAPAgainstRefTagValue(int iARTag, int iAPTag)
        {
            try
            {
                if (m_iAccountTypes == AccountTypes.Receivable || (int)m_iVTType == (int)(VTTYPE.ReceiptOnAccount))
                {
                    return iARTag;
                }
                else if (m_iAccountTypes == AccountTypes.Payable || (int)m_iVTType == (int)(VTTYPE.PaymentOnAccount))
                {
                    return iAPTag;
                }
                else if (m_iAccountTypes == AccountTypes.Both)
                {
                    if ((m_dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        return iAPTag;
                    }
                    else if ((m_dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        return iARTag;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Builds the result rows: installments, or breakup rows for the new or on-account
        /// reference, or standalone new and on-account rows; then the picked bills with their
        /// discount rows. Finally it sets the signed totals.
        /// </summary>
        private void OK()
        {
            try
            {
                List<BillAdjustment> lstBillAdjustment = new List<BillAdjustment>();
                decimal dMiscAdjustment = 0;

                BillAdjustment[] arrInstallments = null;
                // The last current row of each type supplies the reference id. 0 means no such row
                // was found.
                long iNewsRef = 0, iOnAccountRef =0L;
                int iHeaderId = 0;
                // Despite its name, iHeaderId holds the breakup body id from the filter here. It
                // is written to the standalone new-reference and on-account rows.
                iHeaderId = m_objBillFilter.iBodyId;
                if (m_arrAdjustedReferences != null)
                {
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        if (m_arrAdjustedReferences[j].CurrentRow == true)
                        {
                            if (m_arrAdjustedReferences[j].iRefType == 0)
                            {
                                iNewsRef = m_arrAdjustedReferences[j].iRef;
                            }
                            else if (m_arrAdjustedReferences[j].iRefType == 1)
                            {
                                iOnAccountRef = m_arrAdjustedReferences[j].iRef;
                            }
                        }
                    }
                }

                if (m_objReferenceType == ReferenceType.Installment)
                {
                    // Installments are output only when a new-reference or on-account amount is
                    // positive. The array is used as it is, so these edits land on
                    // m_arrInstallments itself.
                    if ((m_dNewRefAmount > 0 || m_dOnAccountAmount > 0) && m_arrInstallments != null)
                    {
                        arrInstallments = m_arrInstallments;
                        for (int i = 0; i < arrInstallments.Length; i++)
                        {
                            // Installment i takes the reference at position i in the earlier
                            // references; an on-account reference (1) is stored as type 2.
                            if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > i)
                            {
                                if (m_arrAdjustedReferences[i].iRefType == 0)
                                {
                                    arrInstallments[i].iRef = m_arrAdjustedReferences[i].iRef;
                                    arrInstallments[i].iRefType = 0;
                                }
                                else if (m_arrAdjustedReferences[i].iRefType == 1)
                                {
                                    arrInstallments[i].iRef = m_arrAdjustedReferences[i].iRef;
                                    arrInstallments[i].iRefType = 2;
                                }
                            }
                            else
                            {
                                // Installments with no earlier reference at their position get
                                // iRef 0: type 0 when there is a new reference, otherwise type 1.
                                if (iNewsRef > 0 || m_dNewRefAmount > 0)
                                {
                                    arrInstallments[i].iRef = 0;
                                    arrInstallments[i].iRefType = 0;
                                }
                                else
                                {
                                    arrInstallments[i].iRef = 0;
                                    arrInstallments[i].iRefType = 1;
                                }
                            }
                            arrInstallments[i].iCode = m_objBillFilter.iCustomerId;
                            // The bill-currency amount is the base amount over the voucher rate.
                            // mNativeCurrency keeps the base amount, and the rows take the
                            // new-reference master type and breakup row 0's account and product.
                            arrInstallments[i].mBATDBillCurrency = arrInstallments[i].mBATDBaseCurrency / m_objBillFilter.dRate;
                            arrInstallments[i].mNativeCurrency = arrInstallments[i].mBATDBaseCurrency;
                            arrInstallments[i].iMasterTypeId = m_iNewRefMasterTypeId;
                            arrInstallments[i].mBATDConversionRate = m_objBillFilter.dRate;
                            arrInstallments[i].iAccount = m_arrBreakupByTag[0].iAccount;
                            arrInstallments[i].iProduct = m_arrBreakupByTag[0].iProduct;
                            arrInstallments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                            arrInstallments[i].NegetiveAmount = !m_bPositiveAmount;
                            arrInstallments[i].sNarration = m_sNarration;
                            arrInstallments[i].iBodyId = 0;
                            if (tbAmountToAdjustInBaseCurrencyValue == 0)
                            {
                                m_dAmount = m_dAmount + arrInstallments[i].mBATDBaseCurrency;
                            }
                            lstBillAdjustment.Add(arrInstallments[i]);
                        }
                    }
                }
                else if (m_objReferenceType == ReferenceType.Against)
                {
                    // arrBreakupByTag is the field's own array, so these edits change
                    // m_arrBreakupByTag.
                    BillAdjustment[] arrBreakupByTag = m_arrBreakupByTag;
                    // The new-reference plus on-account amount is spread over the breakup rows in
                    // order, each row capped at its own amount.
                    decimal dOnAccountFont = m_dNewRefAmount + m_dOnAccountAmount;
                    // Example: 300 to spread over rows of 200 and 500 gives 200 and 100.
                    for (int iLoop = 0; iLoop < arrBreakupByTag.Length; iLoop++)
                    {
                        if (iNewsRef > 0 || m_dNewRefAmount > 0 || iOnAccountRef >0 || m_dOnAccountAmount >0)
                        {
                            // A row is skipped only when both its own amount and the adjusted
                            // total are 0.
                            if (arrBreakupByTag[iLoop].mBATDBaseCurrency != 0 || txtblkAmountadjusted !=0)
                            {
                                // Rows take the new-reference tag and master type, and their
                                // allocated amount is cleared before the amount is spread over
                                // them.
                                arrBreakupByTag[iLoop].iTag = GetARAPNewRefTagValue(arrBreakupByTag[iLoop].iARTag, arrBreakupByTag[iLoop].iAPTag);
                                arrBreakupByTag[iLoop].iMasterTypeId = m_iNewRefMasterTypeId;
                                arrBreakupByTag[iLoop].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                arrBreakupByTag[iLoop].mAAIDBaseCurrency = 0;
                                arrBreakupByTag[iLoop].NegetiveAmount = !m_bPositiveAmount;
                                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) != 0)
                                {
                                    // Larger than the row: the row keeps its amount and the rest
                                    // goes on to the next row.
                                    if (dOnAccountFont > arrBreakupByTag[iLoop].mBATDBaseCurrency)
                                    {
                                        arrBreakupByTag[iLoop].mBATDBaseCurrency = arrBreakupByTag[iLoop].mBATDBaseCurrency;
                                        arrBreakupByTag[iLoop].mBATDBillCurrency = arrBreakupByTag[iLoop].mBATDBaseCurrency / m_objBillFilter.dRate;
                                    }
                                    else
                                    {
                                        arrBreakupByTag[iLoop].mBATDBaseCurrency = dOnAccountFont;
                                        arrBreakupByTag[iLoop].mBATDBillCurrency = dOnAccountFont / m_objBillFilter.dRate;
                                    }
                                    dOnAccountFont = dOnAccountFont - arrBreakupByTag[iLoop].mBATDBaseCurrency;
                                }
                                else
                                {
                                    // With a voucher total of 0, the first row takes the whole
                                    // amount, and every later row gets 0 but is still output.
                                    arrBreakupByTag[iLoop].mBATDBaseCurrency = dOnAccountFont;
                                    arrBreakupByTag[iLoop].mBATDBillCurrency = dOnAccountFont / m_objBillFilter.dRate;
                                    dOnAccountFont = 0;
                                }

                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    arrBreakupByTag[iLoop].iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    arrBreakupByTag[iLoop].mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                                    arrBreakupByTag[iLoop].mBATDLocalCurrency = arrBreakupByTag[iLoop].mBATDBillCurrency * m_LocalCurrency.ExchangeRate;
                                }

                                m_dAmount = m_dAmount + arrBreakupByTag[iLoop].mBATDBaseCurrency - arrBreakupByTag[iLoop].mAAIDBaseCurrency;
                                arrBreakupByTag[iLoop].mNativeCurrency = arrBreakupByTag[iLoop].mBATDBillCurrency;
                                arrBreakupByTag[iLoop].mBATDConversionRate = m_objBillFilter.dRate;

                                bool bFoundFlag = false;
                                bool bFoundOnAccountFlag = false;
                                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
                                {
                                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                                    {
                                        if (m_arrAdjustedReferences[i].CurrentRow == true)
                                        {
                                            // A current new-reference row must match tag, account
                                            // and product. Any current on-account row matches. A
                                            // later match replaces an earlier one.
                                            if (m_arrAdjustedReferences[i].iRefType == 0 && m_arrAdjustedReferences[i].iTag == arrBreakupByTag[iLoop].iTag
                                                && m_arrAdjustedReferences[i].iAccount == arrBreakupByTag[iLoop].iAccount && m_arrAdjustedReferences[i].iProduct == arrBreakupByTag[iLoop].iProduct)
                                            {
                                                arrBreakupByTag[iLoop].iRef = m_arrAdjustedReferences[i].iRef;
                                                arrBreakupByTag[iLoop].iRefType = 0;
                                                bFoundFlag = true;
                                            }
                                            else if (m_arrAdjustedReferences[i].iRefType == 1)
                                            {
                                                arrBreakupByTag[iLoop].iRef = m_arrAdjustedReferences[i].iRef;
                                                arrBreakupByTag[iLoop].iRefType = 1;
                                                bFoundOnAccountFlag = true;
                                            }

                                        }
                                    }
                                }
                                // Without a matching row, iRef stays 0, with type 0 when there is
                                // a new reference and type 1 for an on-account amount.
                                if ((iNewsRef > 0 || m_dNewRefAmount > 0) && bFoundFlag == false)
                                {
                                    arrBreakupByTag[iLoop].iRef = 0;
                                    arrBreakupByTag[iLoop].iRefType = 0;
                                }
                                else if (iOnAccountRef > 0 || Convert.ToDecimal(m_dOnAccountAmount) > 0)
                                {
                                    if (bFoundOnAccountFlag == false)
                                    {
                                        arrBreakupByTag[iLoop].iRef = 0;
                                        arrBreakupByTag[iLoop].iRefType = 1;
                                    }
                                }
                                // Rows are stored in invoice currency when that preference is on,
                                // otherwise in base currency.
                                arrBreakupByTag[iLoop].iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                arrBreakupByTag[iLoop].sNarration = m_sNarration;
                                    lstBillAdjustment.Add(arrBreakupByTag[iLoop]);
                            }
                        }                        
                    }
                    if (m_arrAdjustedReferences != null)
                    {
                        for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                        {
                            // Earlier current reference rows with no amount left are passed
                            // through with the against master type so that they are saved as they
                            // are.
                            if (m_arrAdjustedReferences[i].CurrentRow == true && m_arrAdjustedReferences[i].mBATDBaseCurrency == 0)
                            {
                                if (m_arrAdjustedReferences[i].iRefType == 0 || m_arrAdjustedReferences[i].iRefType == 1)
                                {
                                    if (m_arrAdjustedReferences[i].iRef > 0)
                                    {
                                        m_arrAdjustedReferences[i].iMasterTypeId = m_iAgainstRefMasterTypeId; 
                                        lstBillAdjustment.Add(m_arrAdjustedReferences[i]);
                                                                              
                                    }
                                }
                            }

                        }
                    }
               }
                else if (m_objReferenceType == ReferenceType.None)
                {
                    // For None, one row is built for the new reference and one for the on-account
                    // amount, each only when its reference id or amount is above 0.
                    if (iNewsRef > 0 || m_dNewRefAmount > 0)
                    {
                        BillAdjustment objBillAdjustment = new BillAdjustment();
                        objBillAdjustment.sReference = "";
                        objBillAdjustment.iBodyId = iHeaderId;
                        objBillAdjustment.iRefType = 0;
                        objBillAdjustment.iRef = Convert.ToInt64(iNewsRef);
                        objBillAdjustment.iCode = m_objBillFilter.iCustomerId;
                        objBillAdjustment.mBATDBaseCurrency = m_dNewRefAmount;
                        objBillAdjustment.mBATDBillCurrency = m_dNewRefAmountTranCurr;
                            // The conversion rate is the voucher rate when amounts are kept in
                            // invoice currency. Otherwise it is 1, matching the base currency id
                            // the row gets below.
                            objBillAdjustment.mBATDConversionRate = bMaintainInInvoiceCurrency ? m_objBillFilter.dRate : 1;
                        objBillAdjustment.mNativeCurrency = objBillAdjustment.mBATDBillCurrency;
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            objBillAdjustment.mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                            objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate;
                        }

                        objBillAdjustment.iMasterTypeId = m_iNewRefMasterTypeId;
                        if (m_arrBreakupByTag.Length > 0)
                        {
                            objBillAdjustment.dDueDate = m_arrBreakupByTag[0].dDueDate;
                            objBillAdjustment.iTag = m_arrBreakupByTag[0].iTag;
                            objBillAdjustment.iAccount = m_arrBreakupByTag[0].iAccount;
                            objBillAdjustment.iProduct = m_arrBreakupByTag[0].iProduct;
                            objBillAdjustment.sNarration = m_sNarration;
                            objBillAdjustment.NegetiveAmount = !m_bPositiveAmount;
                        }
                        else
                        {
                            if(m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length>0)
                            objBillAdjustment.dDueDate = m_arrAdjustedReferences[0].dDueDate;
                            objBillAdjustment.iTag = m_objBillFilter.BreakUpFilter[0].iTag;
                            objBillAdjustment.iAccount = m_objBillFilter.BreakUpFilter[0].iAccount;
                            objBillAdjustment.iProduct = m_objBillFilter.BreakUpFilter[0].iProduct;
                            objBillAdjustment.mBATDConversionRate =0.0M;
                            objBillAdjustment.sNarration = m_sNarration;
                            objBillAdjustment.NegetiveAmount = !m_bPositiveAmount;
                           }
                        objBillAdjustment.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                        objBillAdjustment.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                        lstBillAdjustment.Add(objBillAdjustment);
                    }
                    if (iOnAccountRef > 0 || m_dOnAccountAmount > 0)
                    {
                        BillAdjustment objBillAdjustment = new BillAdjustment();
                        objBillAdjustment.sReference = "";
                        objBillAdjustment.iBodyId = iHeaderId;
                        // The on-account row follows the new-reference one, with type 1, the
                        // voucher rate and row 0's due date and key.
                        objBillAdjustment.iRefType = 1;
                        objBillAdjustment.iRef = Convert.ToInt64(iOnAccountRef);
                        objBillAdjustment.iCode = m_objBillFilter.iCustomerId;
                            // dMiscAdjustment is still 0 here, because it is only added to in the
                            // pending-bill loop further down.
                            objBillAdjustment.mBATDBaseCurrency = m_dOnAccountAmount - dMiscAdjustment;
                            objBillAdjustment.mBATDBillCurrency = (m_dOnAccountAmount - dMiscAdjustment) / m_objBillFilter.dRate;
                            objBillAdjustment.mBATDConversionRate = m_objBillFilter.dRate;
                        objBillAdjustment.mNativeCurrency = objBillAdjustment.mBATDBillCurrency;
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        }
                        objBillAdjustment.dDueDate = m_arrBreakupByTag[0].dDueDate;
                        objBillAdjustment.iMasterTypeId = m_iNewRefMasterTypeId;
                        objBillAdjustment.iTag = m_arrBreakupByTag[0].iTag;
                        objBillAdjustment.iAccount = m_arrBreakupByTag[0].iAccount;
                        objBillAdjustment.iProduct = m_arrBreakupByTag[0].iProduct;
                        objBillAdjustment.sNarration = m_sNarration;
                        objBillAdjustment.NegetiveAmount = !m_bPositiveAmount;
                        objBillAdjustment.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                        objBillAdjustment.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                        lstBillAdjustment.Add(objBillAdjustment);
                    }
                }

                if (m_arrPendingBills != null)
                {
                    for (int i = 0; i < m_arrPendingBills.Length; i++)
                    {
                        // Only bills with something allocated are output: an against allocation as
                        // type 2, an advance as type 3.
                        if (m_arrPendingBills[i].mAAIDBaseCurrency + m_arrPendingBills[i].mAAdIDBaseCurrency > 0)
                        {
                            dMiscAdjustment += m_arrPendingBills[i].mAAdIDBaseCurrency;
                            if (m_arrPendingBills[i].mAAIDBaseCurrency > 0)
                            {
                                    m_arrPendingBills[i].iRefType = 2;
                                m_arrPendingBills[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                // Example: 700 allocated at a bill rate of 3.5 is 200 in bill
                                // currency. At a voucher rate of 3.5, mNativeCurrency is also 200.
                                m_arrPendingBills[i].mAAIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_arrPendingBills[i].mAAIDBaseCurrency)/ Convert.ToDecimal(m_arrPendingBills[i].mBAIDConversionRate)));
                                m_arrPendingBills[i].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_arrPendingBills[i].mAAIDBaseCurrency) / Convert.ToDecimal(m_objBillFilter.dRate)));
                                // Settled bills take breakup row 0's due date in the output.
                                m_arrPendingBills[i].dDueDate = m_arrBreakupByTag[0].dDueDate; 
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    m_arrPendingBills[i].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_arrPendingBills[i].mAAIDInvoiceCurrency) * Convert.ToDecimal(m_arrPendingBills[i].mBAIDLocalConversionRate)));
                                    decimal dLocalExchangeDiff = (Convert.ToDecimal(m_arrPendingBills[i].mBAIDLocalConversionRate) - Convert.ToDecimal(m_arrPendingBills[i].mBATDLocalConversionRate)) * Convert.ToDecimal(m_arrPendingBills[i].mAAIDInvoiceCurrency);
                                    m_arrPendingBills[i].mLocalExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dLocalExchangeDiff * (m_bPositiveAmount ? 1 : -1)));
                                }
                            }
                            else if (m_arrPendingBills[i].mAAdIDBaseCurrency > 0)
                            {
                                m_arrPendingBills[i].iRefType = 3;   
                                m_arrPendingBills[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                m_arrPendingBills[i].mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_arrPendingBills[i].mAAdIDBaseCurrency)/ Convert.ToDecimal(m_arrPendingBills[i].mBAIDConversionRate)));
                                m_arrPendingBills[i].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_arrPendingBills[i].mAAdIDBaseCurrency) / Convert.ToDecimal(m_objBillFilter.dRate)));
                                decimal dExchange=0;
                                // An advance that covers the bill's invoice amount records the gap
                                // to the original amount. Otherwise the exchange difference is the
                                // rate change times the advance's bill-currency amount. Example:
                                // (4.2 − 4.0) × 50 = 10.
                                if (Convert.ToDecimal(m_arrPendingBills[i].mAAdIDBaseCurrency) == Convert.ToDecimal(m_arrPendingBills[i].mBAIDInvoiceCurrency))
                                {
                                    dExchange = m_arrPendingBills[i].dPreviousAdjustedAmount + m_arrPendingBills[i].mAAdIDBaseCurrency - m_arrPendingBills[i].OriginalAmount;
                                }
                                else
                                {
                                    dExchange = (Convert.ToDecimal(m_arrPendingBills[i].mBAIDConversionRate) - Convert.ToDecimal(m_arrPendingBills[i].mBATDConversionRate)) * Convert.ToDecimal(m_arrPendingBills[i].mAAdIDInvoiceCurrency);
                                }
                                m_arrPendingBills[i].mExchangeDifference = dExchange* (m_bPositiveAmount ? 1 : -1);
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    m_arrPendingBills[i].mAAdIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_arrPendingBills[i].mAAdIDInvoiceCurrency) * Convert.ToDecimal(m_arrPendingBills[i].mBAIDLocalConversionRate)));
                                    decimal dExchangeDiff = (Convert.ToDecimal(m_arrPendingBills[i].mBAIDLocalConversionRate) - Convert.ToDecimal(m_arrPendingBills[i].mBATDLocalConversionRate)) * Convert.ToDecimal(m_arrPendingBills[i].mAAdIDInvoiceCurrency);
                                    m_arrPendingBills[i].mLocalExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dExchangeDiff* (m_bPositiveAmount ? 1 : -1)));
                                }
                            }
                            m_arrPendingBills[i].NegetiveAmount = !m_bPositiveAmount;
                            lstBillAdjustment.Add(m_arrPendingBills[i]);
                            // A picked bill with a discount gets a second, copied row flagged
                            // DiscountRow, valued at the bill rate and with no exchange
                            // difference.
                            BillAdjustment objExtraDetails = new BillAdjustment(m_arrPendingBills[i]);
                            if ((m_arrPendingBills[i].mAAIDBaseCurrency > 0) && (objExtraDetails.dDiscountAmount) != 0)
                            {
                                objExtraDetails.mBAIDConversionRate = objExtraDetails.mBATDConversionRate;
                                objExtraDetails.mBAIDLocalConversionRate = objExtraDetails.mBATDLocalConversionRate;
                                objExtraDetails.mAAIDBaseCurrency = objExtraDetails.dDiscountAmount;
                                // Example: a discount of 35 at a BATD rate of 3.5 is 10 in bill
                                // currency. The discount row also takes the BATD rates as its BAID
                                // rates, so it shows no exchange gain or loss.
                                objExtraDetails.mAAIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objExtraDetails.mAAIDBaseCurrency) / Convert.ToDecimal(objExtraDetails.mBATDConversionRate)));
                                objExtraDetails.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objExtraDetails.mAAIDBaseCurrency) / Convert.ToDecimal(m_objBillFilter.dRate)));
                                objExtraDetails.mExchangeDifference = 0;
                                objExtraDetails.dDueDate = m_arrBreakupByTag[0].dDueDate; 
                                    objExtraDetails.dDiscountAmount = 0;
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    objExtraDetails.mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objExtraDetails.mAAIDInvoiceCurrency) * Convert.ToDecimal(objExtraDetails.mBATDLocalConversionRate)));
                                    objExtraDetails.mLocalExchangeDiff = 0;
                                }
                                else
                                {
                                    objExtraDetails.mAAIDLocalCurrency = 0;
                                    objExtraDetails.mLocalExchangeDiff = 0;
                                }
                                objExtraDetails.iFlag = AdjustmentFlag.DiscountRow;
                                lstBillAdjustment.Add(objExtraDetails);
                            }
                            else if ((m_arrPendingBills[i].mAAdIDBaseCurrency > 0) && (objExtraDetails.dDiscountAmount) != 0)
                            {
                                objExtraDetails.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                objExtraDetails.mBAIDConversionRate = objExtraDetails.mBATDConversionRate;
                                objExtraDetails.mBAIDLocalConversionRate = objExtraDetails.mBATDLocalConversionRate;
                                objExtraDetails.mAAdIDBaseCurrency = objExtraDetails.dDiscountAmount;
                                objExtraDetails.mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objExtraDetails.mAAdIDBaseCurrency) / Convert.ToDecimal(objExtraDetails.mBATDConversionRate)));
                                objExtraDetails.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objExtraDetails.mAAdIDBaseCurrency) / Convert.ToDecimal(m_objBillFilter.dRate)));
                                objExtraDetails.mExchangeDifference = 0;
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    objExtraDetails.mAAdIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objExtraDetails.mAAdIDInvoiceCurrency) * Convert.ToDecimal(objExtraDetails.mBATDLocalConversionRate)));
                                    objExtraDetails.mLocalExchangeDiff = 0;
                                }
                                objExtraDetails.dDiscountAmount = 0;
                                objExtraDetails.iFlag = AdjustmentFlag.DiscountRow;
                                lstBillAdjustment.Add(objExtraDetails);
                            }
                        }
                    }
                }

                m_dAmount = 0;
                m_dBaseAmount = 0;
                // AdjustedBills is taken before the type 5 rows are appended, so those rows are
                // not part of it.
                m_arrAdjustedBills = lstBillAdjustment.ToArray();

                lstBillAdjustment.AddRange(GetRefType5Rows());
                    // The totals are the screen figures from the last AssignAdjustmentValues run,
                    // not sums of the rows built above.
                    m_dAmount = Convert.ToDecimal(txtblkAmountadjustedTranCurr);
                    m_dBaseAmount = Convert.ToDecimal(txtblkAmountadjusted);
                    if (m_arrBreakupByTag != null || m_arrBreakupByTag.Length > 0)
                    {
                            // The totals come from the adjusted figures on screen and take the
                            // voucher's sign.
                            m_dAmount = (Math.Abs(m_dAmount) * (m_bPositiveAmount == true ? 1 : -1));
                            m_dBaseAmount = (Math.Abs(m_dBaseAmount) * (m_bPositiveAmount == true ? 1 : -1));
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Rounds through FConvert using the bill's own round-off value and rounding type, not the
        /// global precision.
        /// </summary>
        public string GetDecimalStringValueWithNoOfDecimal(double dValue, double dGeneralRoundOff, byte bRoundingType)
        {
            return FConvert.RoundOff(dValue, dGeneralRoundOff, (RoundingType)bRoundingType).ToString();
        }
    }
}
