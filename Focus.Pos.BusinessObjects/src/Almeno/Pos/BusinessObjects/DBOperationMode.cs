/*
 * Serializable database operation kinds, numbered from zero with Get as the default.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum DbOperationMode
    {
        Get,
        Save,
        Update,
        Delete
    }
}
