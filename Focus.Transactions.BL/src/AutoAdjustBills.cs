/*
 * Holds the running state of one automatic bill adjustment for a transaction and picks the path
 * the adjustment takes. The AdjustBills overload that takes payment-term amounts stores those
 * amounts. It then resolves and caches the company's sub-ledger flag and derives a calling type
 * from the voucher type. After that it hands off to the main AdjustBills. The main AdjustBills
 * loads two voucher preferences and sends sales vouchers and categories 0x0F00 and 0x1000 to
 * AutoAdjustBillsOnSave. Every other voucher goes to AutoAdjustBillsLineWise, once per row whose
 * RowType is 0. The amount fields persist across calls, so InetVariables clears them before a new
 * adjustment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.DataLayer;
using Focus.Security.BL;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.BL;
using Focus.Masters.BL;
using Focus.CoreMasters.BL;
using Focus.QC.BL;
using Focus.Common.BL;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common;
using System.ServiceModel;
using Focus.Pos.BusinessObjects;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CreditManagement.BL;
using Focus.Synchronization.DataStructs;
using Focus.DatabaseFactory;
namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Passed by reference to GetPreferenceValue in the main AdjustBills; the adjustment work
        /// itself uses the m_db parameter, not this field.
        /// </summary>
        private Database objDb;
        private byte iYearId;
        private int m_iCompanyId;
        private int m_iLoginId;

        #region Global Variables

        /// <summary>
        /// Unrounded amounts; callers read them through dAmount and dBaseAmount, which round them
        /// to the relevant currency settings.
        /// </summary>
        private decimal m_dAmount = 0;
        private decimal m_dBaseAmount = 0;
        private decimal m_dTransactionCurrencyAmount = 0;
        private bool m_bTagChanged = false;
        private bool bSubLedger;
        private decimal m_dMisAdjAmount = 0;
        private decimal m_dMisAdjAmountTranCurr = 0;
        private long m_iInvoiceDate;
        private int m_iPickAmountControl;
        private int m_iColIndex;
        private bool m_bBaseCurrencyOnly = false;
        private Focus.Transactions.DataStructs.BillAdjustment[] m_arrPendingBills;
        private Focus.Transactions.DataStructs.BillAdjustment[] m_arrBreakupByTag;
        private Focus.Transactions.DataStructs.BillAdjustment[] m_arrAdjustedReferences;
        private Focus.Transactions.DataStructs.BillAdjustment[] m_arrInstallments;
        private Focus.Transactions.DataStructs.BillAdjustment[] m_arrAdjustedBills;
        private Focus.Transactions.DataStructs.ReferenceType m_objReferenceType;
        private int m_iAgainstRefMasterTypeId = 0;
        private int m_iNewRefMasterTypeId = 0;
        BillFilter m_objBillFilter = new BillFilter();
        private bool bMaintainInInvoiceCurrency = false;
        private bool m_bAccountNewRef;
        private bool m_bProductNewRef;
        private bool m_bAccountAgainstRef;
        private bool m_bProductAgainstRef;
        private string m_strNewRefTagName;
        private string m_strAgainstRefTagName;
        private bool m_bPositiveAmount;
        private int m_iHeaderId;
        private bool bChangeIndex = false;
        private int iChangeIndexCount = 0;
        private int m_iFATagId = 0;
        private bool bUseLocalCurrency = false;
        LocalCurrency m_LocalCurrency = new LocalCurrency();
        LocalCurrency m_TransactionCurrency = new LocalCurrency();
        private int iLocalCurrencyId = 0;
        private int iFATag = 0;
        private VTTYPE m_iVTType;
        private List<Installments> m_lstInstallmentsRef = new List<Installments>();
        public CalendarType m_objCalType;
        private List<BillAdjustment> m_lstPendingBills = new List<BillAdjustment>();

        private AccountTypes m_iAccountTypes;
        private int iAdjustBillsPreviousIndex = 0;
        private bool m_bInvType = false;
        private int RecFrequencySelectedIndex = 3;
        private int AdjustBillsSelectedIndex = 0;
        /// <summary>
        /// Written only through the NoOfInstallments property; starts at one installment.
        /// </summary>
        private int iTotalInstallments = 1;
        private int iMinimumInstallments = 0;
        public bool DialogResult = true;

        private decimal m_dNewRefAmount;
        private decimal m_dNewRefAmountTranCurr;
        private decimal m_dOnAccountAmount;
        private decimal m_dOnAccountAmountTranCurr;
        private decimal txtblkAmountadjusted;
        private decimal txtblkAmountadjustedTranCurr;
        private decimal txtblkAmounttobeadjust;
        private decimal txtblkAmounttobeadjustTranCurr;
        private decimal tbAmountToAdjustInBaseCurrencyValue;
        private decimal tbAmtToAdjInTransCurrencyValue;
        private decimal tbConversionRateValue;
        private string m_sNarration;
        private decimal tbNewRefAmountAdjValue;
        private decimal tbNewRefAmountAdjValueTranCurr;
        private decimal tbNewRefBalAmountValue;
        private decimal tbNewRefBalAmountValueTranCurr;
        public bool m_bBillBaseInfo;

        #endregion

        #region Properties

        public decimal dAmount
        {
            get
            {

                // Formats m_dAmount with the transaction currency's round-off, rounding type and
                // number of decimals, then converts the string back, so the value carries exactly
                // that currency's precision.
                return Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_dAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
            }
        }
        public decimal dBaseAmount
        {
            get
            {
                // Rounds like dAmount but with the filter's default currency settings, since this
                // is the base-currency figure.
                return Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_dBaseAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
            }
        }
        public int NoOfInstallments
        {
            set
            {
                iTotalInstallments = value;
            }
        }
        public bool TagChanged
        {
            get
            {
                return m_bTagChanged;
            }
        }
        public bool MaintainInInvoiceCurrency
        {
            get
            {
                return bMaintainInInvoiceCurrency;
            }
        }
        decimal m_mApplyPTOnAmt;
        decimal m_mApplyPTOnAmtTC;
        /// <summary>
        /// Both flags are reassigned on every call to the main AdjustBills, so values from a
        /// previous call do not carry over.
        /// </summary>
        private bool bDirectConversion = false;
        private bool m_bExchRateChanged = false;
        #endregion
        #region Variables
        private string m_strPaymentTermFormulae = "";
        VoucherPopups objVoucherPopups;
        private bool bApplyDiscountForPartialPayment = true;

        #endregion

        #region IsSubLedger

        /// <summary>
        /// Returns a per-company flag cached in m_lstSubLedger, so only the first call for a
        /// company queries the database. Assigning objDB here does not change the caller's
        /// variable.
        /// </summary>
        private bool IsSubLedger(int iCompId, Database objDB)
        {
            IdNamePair[] objIds = m_lstSubLedger.Where(p => p.ID == iCompId).ToArray();

            if (objIds.Length > 0)
            {
                // The cached Tag holds the boolean stored below; if the ID appears more than once,
                // the first entry wins.
                return Convert.ToBoolean(objIds[0].Tag);
            }
            else
            {
                if (objDB == null)
                {
                    objDB = DatabaseWrapper.GetDatabase(iCompId);
                }

                // Tests a single bit (524288 is 2^19) of the company's iModulesImplemented value
                // for the year returned by FConvert.GetYearId; any nonzero result after the AND
                // means true.
                bool bIsSubLedger = (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = " + FConvert.GetYearId(iCompId))) & 524288) > 0;

                // Caching here lets later calls for the same company skip the query.
                m_lstSubLedger.Add(new IdNamePair { ID = iCompId, Tag = bIsSubLedger });

                return bIsSubLedger;

            }
        }
        #endregion

        #region Adjustments On Save

        public Focus.Transactions.DataStructs.BillAdjustment[] AdjustedBills { get { return m_arrAdjustedBills; } }

        #region Make Variables Null before every adjust bills

        /// <summary>
        /// Clears only the amounts and displayed totals; flags, bill arrays, installment lists,
        /// filter and currency settings keep their values between runs.
        /// </summary>
        public void InetVariables()
        {

            m_dAmount = 0;
            m_dBaseAmount = 0;
            m_dMisAdjAmount = 0;
            m_dMisAdjAmountTranCurr = 0;
            m_dTransactionCurrencyAmount = 0;
            m_dNewRefAmount = 0;
            m_dNewRefAmountTranCurr = 0;
            m_dOnAccountAmount = 0;
            m_dOnAccountAmountTranCurr = 0;
            txtblkAmountadjusted = 0;
            txtblkAmountadjustedTranCurr = 0;
            txtblkAmounttobeadjust = 0;
            txtblkAmounttobeadjustTranCurr = 0;
            tbAmountToAdjustInBaseCurrencyValue = 0;
            tbAmtToAdjInTransCurrencyValue = 0;
            tbConversionRateValue = 0;
            tbNewRefAmountAdjValue = 0;
            tbNewRefAmountAdjValueTranCurr = 0;
            tbNewRefBalAmountValue = 0;
            tbNewRefBalAmountValueTranCurr = 0;
        }
        #endregion

        #region Adjust Bills / Invoice / Expense

        /// <summary>
        /// Stores the payment-term amounts for the later adjustment, sets bSubLedger, derives the
        /// calling type from the voucher type, then delegates to the overload that takes a
        /// CallingType.
        /// </summary>
        public void AdjustBills(Transaction objTrans, bool bComprehensive, int iNarrationFieldId, decimal mApplyPTOnAmt, decimal mApplyPTOnAmtTC, int iCompanyId, Database m_db = null)
        {
            bSubLedger = IsSubLedger(iCompanyId, m_db);
            m_mApplyPTOnAmt = mApplyPTOnAmt;
            m_mApplyPTOnAmtTC = mApplyPTOnAmtTC;
            DateTime time = DateTime.Now;
            CallingType CallingType = GetCallingType(objTrans.Header.VoucherType, iCompanyId);


            AdjustBills(objTrans, bComprehensive, CallingType, iNarrationFieldId, iCompanyId, m_db);


        }
        /// <summary>
        /// Returns the Tag of the first extra field whose low 24 bits equal iNarrationFieldId, as a
        /// string. For example, an ID of 0x01000007 matches field 7. An empty string comes back
        /// when nothing matches or the matching tags are null.
        /// </summary>
        private string GetNarration(Transaction objTrans, int iNarrationFieldId, int iRow, bool bNarrationHeader)
        {
            if (bNarrationHeader)
            {
                if (objTrans.HeaderExtra != null && objTrans.HeaderExtra.Length > 0)
                {
                    for (int i = 0; i < objTrans.HeaderExtra.Length; i++)
                    {
                        if (((objTrans.HeaderExtra[i].ID & 0x00FFFFFF) == iNarrationFieldId) && objTrans.HeaderExtra[i].Tag != null)
                        {
                            return Convert.ToString(objTrans.HeaderExtra[i].Tag);
                        }
                    }
                }
            }
            else
            {
                // The body lookup requires a positive field id and reads the extras of row iRow,
                // so iRow must be a valid index into BodyData.
                if (iNarrationFieldId > 0 && objTrans.BodyData[iRow].BodyExtra != null && objTrans.BodyData[iRow].BodyExtra.Length > 0)
                {
                    for (int i = 0; i < objTrans.BodyData[iRow].BodyExtra.Length; i++)
                    {
                        if (((objTrans.BodyData[iRow].BodyExtra[i].ID & 0x00FFFFFF) == iNarrationFieldId) && objTrans.BodyData[iRow].BodyExtra[i].Tag != null)
                        {
                            return Convert.ToString(objTrans.BodyData[iRow].BodyExtra[i].Tag);
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Each call reloads the direct-conversion and partial-payment-discount preferences and
        /// records whether the exchange rate changed, before either adjustment path runs.
        /// </summary>
        public void AdjustBills(Transaction objTrans, bool bComprehensive, CallingType CallingType, int iNarrationFieldId, int iCompanyId, Database m_db = null, bool bExchRateChanged = false)
        {
            // Direct conversion of transaction currency to base currency
            this.m_bExchRateChanged = bExchRateChanged;
            // This local shadows the objVoucherPopups field, so the field is left untouched.
            VoucherPopups objVoucherPopups = new VoucherPopups();
            bDirectConversion = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 26, ref objDb, iYearId, iCompanyId));
            bApplyDiscountForPartialPayment = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 25, ref objDb, iYearId, iCompanyId));
            // Keeps bits 8 to 15 of the voucher type as its category; for example, 0x0F12 gives
            // 0x0F00, which matches the check below.
            VTTYPE VTCategory = (VTTYPE)(objTrans.Header.VoucherType & 0xFF00);

            // Resolving the database here means both adjustment paths receive a non-null one.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            // Sales vouchers and the two listed categories are adjusted as a whole by
            // AutoAdjustBillsOnSave; the return skips the per-line loop.
            if (FConvert.IsItSales(objTrans.Header.VoucherType) || (int)VTCategory == 0x0F00 || (int)VTCategory == 0x1000)
            {
                AutoAdjustBillsOnSave(objTrans, bComprehensive, CallingType, iNarrationFieldId, iCompanyId, m_db);
                return;
            }

            // Only rows with RowType 0 are counted. The loop passes each row's position within
            // this filtered set, not its index in BodyData. With rows of types 0, 1 and 0, the
            // calls receive 0 and 1.
            var uniqueLines = objTrans.BodyData.Where(p => p.RowType == 0).ToArray();
            for (int i = 0; i < uniqueLines.Length; i++)
            {
                AutoAdjustBillsLineWise(objTrans, bComprehensive, CallingType, i, iNarrationFieldId, iCompanyId, m_db);
            }
        }

        #endregion
        #endregion
    }
}
