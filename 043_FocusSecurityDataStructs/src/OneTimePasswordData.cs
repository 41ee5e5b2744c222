using System;

namespace Focus.Security.DataStructs
{
    [Serializable]
    public class OneTimePasswordData
    {
    }
}
