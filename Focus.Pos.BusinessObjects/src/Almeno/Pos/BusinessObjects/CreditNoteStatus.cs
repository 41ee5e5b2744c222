/*
 * Serializable usage state of a credit note; Unused holds zero, the default.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum CreditNoteStatus
    {
        Unused,
        PartialUsed,
        Used
    }
}
