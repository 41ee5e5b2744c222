using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A mail to send: sender, receivers (to, copy, blind copy), subject and text (HTML or
    /// plain), attachments.
    /// </summary>
    [Serializable, DataContract]
    public class FMailMesseges
    {
        [DataMember]
        public string FromEmail { get; set; }

        [DataMember]
        public string[] TO { get; set; }

        [DataMember]
        public string[] CC { get; set; }

        [DataMember]
        public string[] BCC { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Messege { get; set; }

        [DataMember]
        public bool IsNonAsync { get; set; }

        [DataMember]
        public bool IsBodyHtml { get; set; }

        [DataMember]
        public FMailAttachments[] MailAttachments { get; set; }

        /// <summary>
        /// The sending company's name (028's voucher print sets it on the mails it sends).
        /// </summary>
        [DataMember]
        public string CompanyInfo { get; set; }
    }
}
