using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Request Class for all Pos Commands
    /// </summary>
    [Serializable]
    [DataContract]
    public class PosBaseRequest
    {
        /// <summary>
        /// access token to access focus modules
        /// </summary>
        [DataMember]
        public string AccessToken { get; set; }
        /// <summary>
        /// Company id
        /// </summary>
        [DataMember]
        public int CompanyID { get; set; }
        /// <summary>
        /// Language id
        /// </summary>
        [DataMember]
        public int LanguageID { get; set; }
        /// <summary>
        /// Alternative Language id
        /// </summary>
        [DataMember]
        public int AlternativeLanguageID { get; set; }
        /// <summary>
        /// Sessionid
        /// </summary>
        [DataMember]
        public string SessionId { get; set; }
        /// <summary>
        /// User Id
        /// </summary>
        [DataMember]
        public int UserId { get; set; }
        /// <summary>
        /// Log Id
        /// </summary>
        [DataMember]
        public int LogId { get; set; }

        /// <summary>
        /// Caltype
        /// </summary>
        public CalendarType CalType { get; set; }

        /// <summary>
        /// Infrastructure
        /// </summary>
        public CDID Inf { get; set; }

        /// <summary>
        /// CheckTaxCodeExist
        /// </summary>
        [DataMember]
        public bool? CheckTaxCodeExist { get; set; }
        /// <summary>
        /// CheckCanotChangeUnitExist
        /// </summary>
        [DataMember]
        public bool? CheckCanotChangeUnitExist { get; set; }

        /// <summary>
        /// Columns Needed
        /// </summary>
        [DataMember]
        public ColumnsNeeded Columns { get; set; }

        /// <summary>
        /// Account Tag
        /// </summary>
        [DataMember]
        public int AccountTag { get; set; }

        /// <summary>
        /// Write Pos Log
        /// </summary>
		[DataMember]
		public bool WritePosLog22 { get; set; }

        /// <summary>
        /// Detailed log
        /// </summary>
        [DataMember]
        public bool DetailedLog { get; set; }

        /// <summary>
        /// Resourcekey of Error msg
        /// </summary>
        [DataMember]
        public string ErrorMsgResource { get; set; }

        /// <summary>
        /// OutletId
        /// </summary>
        [DataMember]
        public int OutletId { get; set; }
        /// <summary>
        /// CounterId
        /// </summary>
        [DataMember]
        public int CounterId { get; set; }

		/// <summary>
		///   Enable Token Printing Retail
		///</summary>
		[DataMember]
		public bool EnableTokenPrintingRetail { get; set; }

          /// <summary>
        /// PosCalling Type
        /// </summary>
        [DataMember]
        public PosCalling PosCallingFrom { get; set; }

        /// <summary>
        /// bank Cardtype User rights for cards accepted in the location (user)
        /// </summary>
        [DataMember]
        public string BankCardTypeUserRights { get; set; }

        /// <summary>
        /// EPayment user rights for payment modes accepted in the location (user)
        /// </summary>
        [DataMember]
        public string EPaymentUserRights { get; set; }
        /// <summary>
        /// item user rights for items (Mandatory incl,Excl and Different )  accepted in the location (user)
        /// </summary>
        [DataMember]
        public string ItemUserRights { get; set; }
        /// <summary>
        /// Lists only the user, outlet, counter, logging and account tag fields, so the access
        /// token and session id stay out of any log built from this string.
        /// </summary>
        public override string ToString()
        {
            // Placeholders {0} to {5} follow the argument order, so adding a field means adding
            // both a placeholder and an argument in the same position.
            return string.Format("UserId:{0}::EnableTokenPrintingRetail:{1}::OutletId:{2}::CounterId:{3}::WritePosLog22:{4}::AccountTag:{5}::", UserId, EnableTokenPrintingRetail, OutletId, CounterId, WritePosLog22, AccountTag);
        }
    }
}
