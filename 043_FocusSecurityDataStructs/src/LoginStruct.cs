using System;

namespace Focus.Security.DataStructs
{
    [Serializable]
    public class LoginStruct
    {
        public LoginStatus Status { get; set; }
        public string SessionId { get; set; }
    }
}
