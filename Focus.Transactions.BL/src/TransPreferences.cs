/*
 * Holds transaction preferences as public fields: on/off switches, byte and int action codes, and
 * tag, account and currency ids. After construction every bool is false and every number zero,
 * either assigned explicitly or taken from the language defaults. The only other values the
 * constructor sets are a new DefaultCurrency and AvgRateType.
 */
using Focus.Common.DataStructs;
namespace Focus.Transactions.BL
{
    /// <summary>
    /// Nothing in the class reads or checks these values. Whoever loads the preferences writes the
    /// fields directly.
    /// </summary>
    public class TransPreferences
    {
        public bool bCheckNegCash;
        public bool bCheckNegCashByTag;
        /// <summary>
        /// The byte-typed action codes here and below hold values from 0 to 255 and start at 0.
        /// </summary>
        public byte iCheckNegCashAction;
        public bool bCheckNegativeStock;
        public byte iCheckNegativeStockAction;
        public bool bPrefixVoucherNoInRMA;
        public bool bEnableRMA;
        public byte iCheckNegCashByTagAction;
        /// <summary>
        /// Tag and account ids start at 0 until they are assigned.
        /// </summary>
        public int iInvTagId;
        public int iFaTagId;
        public int iBudgetTagId;
        public int iBudgetTag1Id;
        public int iBudgetTag2Id;
        public int iBuyingRate;
        public int iSellingRate;
        public int iDeptAppropTag;
        public int iForexGainAccount;
        public int iForexLossAccount;

        public byte iCreditLimitAction;
        public bool bIncludeSOInCreditLimitCheck;
        public bool bEnableCreditLimitCheck;

        public int iCashAccount;
        public bool bDontRepeatInvBatches;

        public byte iBudgetGroup;
        public bool bCheckBudget;
        public byte iCheckBudgetFrequency;
        public byte iBudgetExceededAction;

        public bool bPostCOGS;
        public bool bWarehousewiseCOGS;

        /// <summary>
        /// The only property in the class. Code that reflects over properties sees just this
        /// member, while everything else is a field.
        /// </summary>
        public bool bDontConvertBatchToUpper { get; set; }

        /// <summary>
        /// A new object is created for each instance, so changing one preferences object's currency
        /// settings does not affect another.
        /// </summary>
        public DefaultCurrency objDefCurrency;
        public bool bCheckReorder;
        public byte iCheckReorderAction;
        public bool bUseLocalCurrency;
        public bool bNoDates;
        public bool bEnableBatches;
        public bool bDontBalanceStockTr;

        public bool bCheckCreditLimitInOrders;
        public bool bCreditDaysInsteadOfDueDate;
        public bool bUpdateMRNThruPurch;
        public bool bRMACantReUse;
        public bool bRMAUnique;
        public bool bAllowNegBatch;

        public int iLocalCurrency;
        public bool bCheckDrCrRequired;
        public bool bCheckOverdueBills;

        public bool bCreditLimitByFaTag;
        /// <summary>
        /// Declared as int, unlike the byte action codes, so it accepts values above 255.
        /// </summary>
        public int iCheckOverdueBillsAction;
        public int iARTag;
        public int iAPTag;

        public bool bEnableBins;
        public bool ConsolidateByBatchNo;
        public bool DontClubBatchWithDiffDate;
        public bool AutoSuggestBatchNo;

        public AverageRateType AvgRateType;
        public bool DonotUseRealTimeRate;

        public int VATAccount;
        public int VATOutputAccount;
        public int VATAdvAccount;
        public int VATAdvPurAccount;

        public bool bIssRctProcessWise;
        public bool bIncludeReservedStockInStockCheck;
        public int Reservation;

        public bool ReservationByBatch;
        public bool ReservationByBin;
        public bool ReservationByRMA;

        public bool bDontUseAdvBudget;
        public bool bIncludePendingSOQuantityInnegativeStockCheck;
        public bool bIncludePendingPOToCheckNegativeStock;
        public bool bCheckStockInOrders;
        public bool bUseOldMethod;
        /// <summary>
        /// Not assigned in the constructor, so it starts at 0 from the int default.
        /// </summary>
        public int DecimalsInQty;
        public bool bPostSeparately;
        public bool bRoundOff;
        public bool bConsolidateIfRatesDiffer;

        public bool bDontRoundOffVAT;
        public int VATPaidAtCustoms;
        public bool MaintainAltQty;

        /// <summary>
        /// Several fields are not listed here, such as bEnableBatches, iARTag, iAPTag,
        /// bCheckStockInOrders and DecimalsInQty. They keep the language defaults of false and 0.
        /// </summary>
        public TransPreferences()
        {
            bCheckNegCash = false;
            bCheckNegCashByTag = false;
            iCheckNegCashAction = 0;
            bCheckNegativeStock = false;
            iCheckNegativeStockAction = 0;
            bPrefixVoucherNoInRMA = false;
            bEnableRMA = false;
            iCheckNegCashByTagAction = 0;
            iInvTagId = 0;
            iFaTagId = 0;
            iBuyingRate = 0;
            iSellingRate = 0;
            iDeptAppropTag = 0;
            iBudgetTagId = 0;
            iBudgetTag1Id = 0;
            iBudgetTag2Id = 0;
            iForexGainAccount = 0;
            iForexLossAccount = 0;

            iCreditLimitAction = 0;
            bIncludeSOInCreditLimitCheck = false;
            bEnableCreditLimitCheck = false;

            iCashAccount = 0;
            bDontRepeatInvBatches = false;

            iBudgetGroup = 0;
            bCheckBudget = false;
            iCheckBudgetFrequency = 0;
            iBudgetExceededAction = 0;

            bPostCOGS = false;
            bWarehousewiseCOGS = false;

            // A round-off step of 0.01 fits 2 decimals, since 10 to the power -2 is 0.01.
            // CurrencyId and RoundingType are given as literal codes.
            objDefCurrency = new DefaultCurrency();
            objDefCurrency.CurrencyId = 53;
            objDefCurrency.GeneralRoundOff = 0.01M;
            objDefCurrency.NoofDecimals = 2;
            objDefCurrency.RoundingType = 1;

            bCheckReorder = false;
            iCheckReorderAction = 0;
            bUseLocalCurrency = false;
            bNoDates = false;

            bDontBalanceStockTr = false;

            bUpdateMRNThruPurch = false;
            bRMACantReUse = false;
            bRMAUnique = false;
            bAllowNegBatch = false;
            bCheckDrCrRequired = false;
            iLocalCurrency = 0;
            bCreditDaysInsteadOfDueDate = false;
            bCheckOverdueBills = false;
            iCheckOverdueBillsAction = 0;
            bEnableBins = false;
            ConsolidateByBatchNo = false;
            DontClubBatchWithDiffDate = false;
            AutoSuggestBatchNo = false;
            // Set explicitly instead of being left at the enum's default value.
            AvgRateType = AverageRateType.Transaction;
            DonotUseRealTimeRate = false;
            VATOutputAccount = 0;
            VATAccount = 0;
            VATAdvAccount = 0;
            VATAdvPurAccount = 0;

            bIssRctProcessWise = false;
            bIncludeReservedStockInStockCheck = false;
            Reservation = 0;
            ReservationByBatch = false;
            ReservationByBin = false;
            ReservationByRMA = false;

            bDontUseAdvBudget = false;
            bUseOldMethod = false;
            bPostSeparately = false;
            bRoundOff = false;
            bDontConvertBatchToUpper = false;
            bConsolidateIfRatesDiffer = false;

            bDontRoundOffVAT = false;
            VATPaidAtCustoms = 0;
            MaintainAltQty = false;

        }


    }
}
