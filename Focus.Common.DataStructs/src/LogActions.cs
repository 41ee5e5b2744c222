using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The action a log entry records.
    /// </summary>
    public enum LogActions
    {
        CommonActions,
        View,
        ViewVouchers,
        ViewTemplates,
        DeleteReminder,
        ProcessStarted,
        ProcessEnded,
        FetchContrainerDetails,
        DeleteGridDetails,
        PostInterestView,
        PostInterest,
        // The authorization screens' actions (018's Authorization): numbered on, no source gives them.
        Add,
        kctbtnEdit,
        kctbtnDelete,
        AuthUpdate,
        RejectUpdate,
        StopUpdate,
        // The masters' delete and API save (MasterGeneration): numbered on.
        Delete,
        ImportMaster,
        // 011's reminders: no action (the entry's start or end only), a view's end; numbered on.
        None,
        ViewEnd,
        // 011's letters of credit: a record or list viewed; numbered on.
        ViewList,
        // 011's credit management: the outstandings reviewed, payment terms viewed and updated, the
        // credit limit by category opened, the credit profile screen opened; Unknown for the
        // approval of a request. Numbered on.
        AccountWiseOutstandingsReviewed,
        PaymentTermsView,
        Updating,
        OpenCreditLimitByCategory,
        CreditProfileScreenAccess,
        Unknown,
        // 018's customer portal administration: the screen's entry and the customers' details
        // saved; numbered on.
        CustomerAdmin,
        InsertDetails,
        // 023's screen-wise approval details viewed; numbered on
        GetScreenWiseApproveDetails,
        // The price books' actions (006's PriceBook): numbered on.
        Save,
        Update,
        Select,
        Export,
        Approve,
        Reject,
        Clarification,
        SYNC_DATA,
        MANUAL_IMPORT,
        // 008's budgets; numbered on.
        Authorization,
        DefineBudgetRevision,
        DefineBudgetSaveDefineBudget,
        GET_BUDGET_APPROVE_DETAILS,
        InitialLoad,
        List,
        OpenPreview,
        Rejection,
        ViewRecord,
        // 008's stock reconciliation; numbered on.
        GetStockDetails,
        PostStockReconciliation,
        // 008's PDC conversion; numbered on.
        PDCToVoucherConversion,
        History,
        General,
        Create,
        VocuherPost,
        VoucherPostFinish,
        // 008's allocations: a deletion (Modify) and a screen viewed; numbered on.
        Modify,
        ViewScreen
    }
}
