/*
 * Serializable button modes numbered from one to eleven, so a default zero value matches no named
 * member.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum ButtonMode
    {
        Search = 1,
        Save = 2,
        Pay = 3,
        Close = 4,
        Edit = 5,
        Clear = 6,
        Delete = 7,
        Feedback = 8,
        Cancel = 9,
        Ok = 10,
        Load = 11
    }

}
