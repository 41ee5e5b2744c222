/*
 * Holds plain settings for sending one mail: the server address and port, sender, recipient,
 * subject, message body, a file path and a password, plus a SendEmail flag. OutgoingPort stays 0
 * until it is set.
 */
using System.Data.SqlClient;

namespace Focus.Pos.BusinessObjects
{
    public class PosMailSettings
    {
        public string SMTPAddress
        {
            get;
            set;
        }

        public int OutgoingPort { get; set; }

        public string EmailFrom
        {
            get;
            set;
        }

        public string EmailTo
        {
            get;
            set;
        }

        public string EmailMessage
        {
            get;
            set;
        }

        /// <summary>
        /// EmailSubject and Subject are two independent properties, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public string EmailSubject
        {
            get;
            set;
        }

        public string FilePath
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public bool SendEmail
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }
    }
}
