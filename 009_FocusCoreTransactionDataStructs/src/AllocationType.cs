namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Implicit values 0 to 14; the order is the contract.
    /// </summary>
    public enum AllocationType
    {
        ASN,
        SalesReturn,
        PickList,
        Replinishment,
        PutAway,
        Move,
        DispatchRequest,
        RTS,
        PickConf,
        PutAwayConf,
        ReplinishmentConf,
        MoveConf,
        DispatchConf,
        CycleCountRequest,
        DisposalRequest,
        // the sales, purchase, production and stock-transfer allocations 010's allocation
        // screens (and 008's clsAssignedUsers) tell apart; numbered on (no source gives them)
        Inward,
        Outward,
        OutwardPickList,
        Sales,
        Sales_Request_Order,
        IssueAllocation,
        PreOrder,
        PickListAllocation,
        Indent,
        WorkOrderAllocation,
        WorkOrderIssueAllocation,
        WorkOrderInwardAllocation,
        TransferAllocation,
        // the warehouse and production allocations of 010's quantity-wise allocation
        Gate,
        CWP,
        CWPControl,
        PLD,
        QCControl,
        MachinePacking,
        IPD,
        BreakingControl,
        BinChange
    }

   /// <summary>
   /// Starts at 11 and counts up, so DisposalRequest is 19; its values never line up with
   /// AllocationType for the same name.
   /// </summary>
   public enum AllocationTypeBody
   {
       ASN=11,
       SalesReturn,
       PickList,
       Replinishment,
       PutAway,
       Move,
       DispatchRequest,
       CycleCountRequest,
       DisposalRequest
   }
}
