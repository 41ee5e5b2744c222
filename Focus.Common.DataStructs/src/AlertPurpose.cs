namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Why an alert was sent; stored as a byte (iPurposeId) and read back by cast.
    /// </summary>
    public enum AlertPurpose : byte
    {
        None,
        Normal,
        Alert,
        Message,
        message,
        Information,
        Informational,
        ForYourInformation,
        ForYourApproval,
        ApprovalRequest,
        Acknowledgement,
        Add,
        Update,
        Post,
        Task,
        Requisition,
        Authorisation,
        Authorization,
        AuthorizationRequest,
        AuthorizationReceived,
        QualityControlApproval
    }
}
