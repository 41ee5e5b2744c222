using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A mapping row of the bank statement import (010's wndBRSImport): the program's field
    /// (FocusFieldId) and the statement's column it is read from (IdentifierId; -1 not mapped).
    /// </summary>
    [Serializable]
    public class Identifier
    {
        public int FocusFieldId { get; set; }

        public int IdentifierId { get; set; }
    }
}
