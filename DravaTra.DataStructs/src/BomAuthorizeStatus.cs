namespace DravaTra.DataStructs
{
    /// <summary>
    /// What the BOM authorization does with the chosen variants: approve them (the variant's
    /// stored status becomes <see cref="BOMProposeStatus.Approved"/>, 1), reject them, or re-link
    /// the approved ones after a rejection; a status other than these is written as it is. Only
    /// the approval's number follows from the code: the others are numbered on.
    /// </summary>
    public enum BomAuthorizeStatus
    {
        Update = BOMProposeStatus.Approved,
        Reject = 2,
        RejectUpdate = 3
    }
}
