using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The mail server and the account mails are sent from.
    /// </summary>
    [Serializable, DataContract]
    public class SMTPSettings
    {
        [DataMember]
        public int SettingsType { get; set; }

        [DataMember]
        public string SMTPAdress { get; set; }

        [DataMember]
        public int Port { get; set; }

        [DataMember]
        public int SSLPort { get; set; }

        [DataMember]
        public int AuthenticationType { get; set; }

        [DataMember]
        public string FromUserName { get; set; }

        [DataMember]
        public string FromPassword { get; set; }

        [DataMember]
        public bool FullEmailId { get; set; }

        [DataMember]
        public bool MailServerRequires { get; set; }

        [DataMember]
        public bool SecurePassword { get; set; }

        [DataMember]
        public int SecureConnection { get; set; }

        [DataMember]
        public bool EnableSecureConnection { get; set; }

        /// <summary>
        /// The mail's image attachments (the printed pages) are shown in its body as well.
        /// </summary>
        [DataMember]
        public bool SendAsBody { get; set; }
    }
}
