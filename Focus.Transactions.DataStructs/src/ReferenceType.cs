namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// A bill-wise reference's type as BillAdjustment.iRefType stores it (0 new reference,
    /// 1 on account, 2 against a reference, 3 miscellaneous adjustment, 5 advance, as the bill
    /// adjustment screens compare and set it), and the kinds of new reference a voucher type makes.
    /// </summary>
    public enum ReferenceType
    {
        New = 0,
        NewRef = 0,
        NEW = 0,
        NewReference = 0,
        OnAccount = 1,
        On_Acc_Ref = 1,
        Against = 2,
        AgstRef = 2,
        OldRef = 2,
        AgainstRef = 2,
        AgainstReference = 2,
        MisAdj = 3,
        MiscAdj = 3,
        Advance = 5,
        REFTYPE_NEWREF = 10,
        REFTYPE_MASTERTAGGROUP,
        REFTYPE_INSTALLMENT,
        Instalment,
        Installments,
        CombineAsOne,
        CombineAsNewRef,
        ByInvoice,
        ByVoucher,
        InGrossValue,
        // 006's PriceBook: the tags' preference category (as PreferenceCategories.Tags, 0).
        Tag = 0,
        // 028's bill adjustment: an installment reference (REFTYPE_INSTALLMENT, as a bill's ref
        // type and as the window's mode), and the window's other modes (the voucher's ARAP
        // options); no source gives their numbers: numbered on
        Installment = REFTYPE_INSTALLMENT,
        Instalments = Instalment,
        None = 20,
        Bill,
        BreakupBy,
        ByBreakUpTag,
        ByHeader,
        ByInstallments,
        EXISTING,
        IL,
        InstRef,
        InstallmentName,
        NewInstallments,
        NonTrackable,
        OnInstallments,
        Reference,
        TagAgainstReference,
        AGAINSTBILLNOBREAKUP,
        AGAINSTBILLNORMAL,
        BILLAGAINSTINSTALLMENTS,
        AccountsOnly,
    }
}
