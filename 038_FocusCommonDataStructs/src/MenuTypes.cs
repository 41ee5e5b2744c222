using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The module a log entry or menu belongs to.
    /// </summary>
    public enum MenuTypes
    {
        CreditManagement
    }
}
