namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FieldNames: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order; the header fields VTFIELDID numbers (document number 1, account 3, currency 10, LC 29, payment term 32) carry its numbers.
    /// </summary>
    public static class FieldNames
    {
        public const int DetailsOfJobs = 6;
        public const int DocNo = 1;
        public const int LinkName = 2;
        public const int LocationTag = 3;
        public const int RequiredQty = 4;
        public const int Superseded = 5;
        public enum Header
        {
            Code = 3,
            Currency = 10,
            Customer = 1001,
            DueDate = 1002,
            LetterOfCredit = 29,
            PmtTerm = 32,
            ProdOrdNo = 1003,
            ProductionName = 1004,
            Warehouse2 = 1005,
        }
        public enum Body
        {
            AccountGroup = 1,
        }
    }
}
