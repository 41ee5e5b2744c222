using System;

namespace Focus.Security.DataStructs
{
    public enum DeleteUserandGroupStatus
    {
    }
}
