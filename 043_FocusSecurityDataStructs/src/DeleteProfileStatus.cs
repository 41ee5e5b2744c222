using System;

namespace Focus.Security.DataStructs
{
    public enum DeleteProfileStatus
    {
    }
}
