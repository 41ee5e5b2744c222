namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A letter of credit's status (mCore_LetterOfCredit.iStatusID): 0 created (what deleting its release
    /// voucher sets back), 5 deleted (what the delete sets and every list leaves out); the others have no
    /// source and are numbered between.
    /// </summary>
    public enum LCStatus
    {
        Created = 0,
        Amended = 1,
        Accepted = 2,
        Released = 3,
        Closed = 4,
        Deleted = 5
    }
}
