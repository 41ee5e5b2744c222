namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// The POS service's answer to a request; a reply that was not filled in counts as a failure.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="AcknowledgeType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public enum AcknowledgeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 1,
    }
}
