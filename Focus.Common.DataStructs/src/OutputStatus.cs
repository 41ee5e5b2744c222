namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An Output's Status when the service did what was asked (010's budget planning import
    /// checks it). No source gives its number: 0, as ReturnStatus.Successfull.
    /// </summary>
    public enum OutputStatus
    {
        SuccessfulOperation = 0
    }
}
