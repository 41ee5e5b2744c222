namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The screens a security log entry names (SecurityLog.ScreenId): the authorization flows'
    /// add/edit/view screens. No source gives the ids: numbered in order from 1.
    /// </summary>
    public enum LogScreens
    {
        krcbtnAuthorizationBycountbtnAddEditViewTran = 1,
        krcbtnAuthorizationBycountbtnAddEditViewMaster,
        krcbtnAuthorizationByWorkflowbtnAddEditViewTran,
        krcbtnAuthorizationByBudgetflowbtnAddEditViewTran,
        btnPriceMatrixAuthorizationAddEditView
    }
}
