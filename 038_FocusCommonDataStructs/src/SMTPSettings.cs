using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class SMTPSettings
    {
    }
}
