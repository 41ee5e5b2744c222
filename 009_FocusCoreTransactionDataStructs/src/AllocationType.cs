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
        DisposalRequest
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
