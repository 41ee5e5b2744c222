namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A letter of credit's type (LetterOfCreditStruct.LCType): opened for a purchase or for a sale (whose
    /// release vouchers are dated today); numbered in order.
    /// </summary>
    public enum DefaultLetterOfCredit
    {
        Purchase,
        Sales
    }
}
