using System;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The computed customer figures a questionnaire question or a credit check can ask
    /// (MasterCustomization.GetVariableValue); a question not tied to a master field stores the
    /// figure's value as its iFieldId. Nothing gives the values: numbered in order.
    /// </summary>
    public enum VariableName
    {
        SalesItemVolume,
        PurchaseItemVolume,
        PurchaseItemValue,
        NoOfTimeCustomerDefaulter,
        AverageDueDaysForDefaulters,
        AverageDueDaysForNonDefaulters,
        NumberofsalesTransaction,
        Chequebouncetimes,
        AverageSalesSize,
        AveragePurchaseSize,
        Totalsalereturn,
        NumberOfinvoices,
        Averagemonthlysalesreturn,
        LatePaymentRatio,
        AccountReceivableValueofCustomer,
        Averagemonthlycollection,
        AveragemonthlySales,
        Averagevaluespersales,
        DaySalesOutstanding,
        NoOfTimeCustomerDefault,
        AverageTimeTakenToClearBill,
        AverageDeviationFromDueDate,
        SalesTurnOverAmtInMonth,
        NoOfTimeChequeBounced,
        AverageCashBalance,
        AverageCreditBalance
    }
}
