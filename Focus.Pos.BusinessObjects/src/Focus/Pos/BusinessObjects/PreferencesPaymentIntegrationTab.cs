/*
 * Serializable shape of the payment integration preferences. A top-level tab object holds the
 * enable flags, an int provider key, a counter list and one settings object per provider. Each
 * provider object carries its endpoint URLs, and four of the five also carry a list of per-outlet
 * or per-counter records with merchant credentials or terminal connection settings. Two more
 * classes hold a card terminal's reply and the arguments gathered for one sale. Apart from
 * property-change calls in the per-counter device record, every member is a plain property with no
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Root of the tab. All provider objects and lists start null, and the int provider key does
    /// not stop several provider objects from being filled at once.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesPaymentIntegrationTab
    {
        /// <summary>
        /// Payment Integration enable flag. 
        /// </summary>
        [DataMember]
        public bool IsPaymentIntegrationEnable { get; set; }

        /// <summary>
        /// Payment Integration Provider Key. 
        /// </summary>
        [DataMember]
        public int PaymentIntegrationProvider { get; set; }

        /// <summary>
        /// Independent of the list with the same name on a provider class below, which also has a
        /// separate string id and text pair.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> PaymentIntegrationNotAllowedCounter { get; set; }

        [DataMember]
        public PineLabsIntegration PineLabIntegration { get; set; }

        [DataMember]
        public InnovitiIntegration InnovitiIntegration { get; set; }

        [DataMember]
        public STCPayIntegration STCPayIntegration { get; set; }

        [DataMember]
        public MPesaIntegration MPesaIntegration { get; set; }

        [DataMember]
        public MADAIntegration MADAIntegration { get; set; }

        [DataMember]
        public bool IsCardPaymentIntegrationEnable { get; set; }

        [DataMember]
        public bool IsWalletIntegrationEnable { get; set; }

    }

    /// <summary>
    /// Provider settings with an integration type held as name and id strings, one API URL, and the
    /// not-allowed counters in two forms: a string id/text pair and a list. Nothing here keeps the
    /// two forms in step.
    /// </summary>
    [Serializable]
    [DataContract]
    public class InnovitiIntegration
    {
        [DataMember]
        public string PaymentIntegrationType { get; set; }

        [DataMember]
        public string PaymentIntegrationTypeId { get; set; }

        [DataMember]
        public string PaymentIntegrationAPIUrl { get; set; }

        [DataMember]
        public string PaymentIntegrationNotAllowedCounterId { get; set; }

        [DataMember]
        public string PaymentIntegrationNotAllowedCounterText { get; set; }

        [DataMember]
        public List<IdNamePairPos> PaymentIntegrationNotAllowedCounter { get; set; }
    }

    /// <summary>
    /// Provider with three endpoint URLs (upload, status and cancel) and a list of per-counter
    /// device records.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PineLabsIntegration
    {
        [DataMember]
        public string PineLabsUploadTransactionAPIUrl { get; set; }


        [DataMember]
        public string PineLabsGetStatusAPIUrl { get; set; }

        [DataMember]
        public string PineLabsCancelAPIUrl { get; set; }

        [DataMember]
        public List<PineLabsIntegrationIMEI> PineLabsCounterIMEI { get; set; }
    }

    /// <summary>
    /// Per-counter device and merchant credential record. Each setter assigns its backing field and
    /// then calls OnPropertyChanged with the property name as a literal string, so renaming a
    /// property means changing that string too.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PineLabsIntegrationIMEI: NotifyPropertyChangedBase
    {
        private int sPineLabsMerchantCounterId;
        private string sPineLabsMerchantCounterName;
        private string sPineLabsMerchantIMEI;
        private string sPineLabsMerchantStorePosCode;
        private string sPineLabsMerchantId;
        private string sPineLabsSecurityToken;

        /// <summary>
        /// PineLabs Counter Id
        /// </summary>
        [DataMember]
        public int PineLabsMerchantCounterId
        {
            get { return sPineLabsMerchantCounterId; }
            set { sPineLabsMerchantCounterId = value; OnPropertyChanged("PineLabsMerchantCounterId"); }
        }

        /// <summary>
        /// PineLabs Counter Name
        /// </summary>
        [DataMember]
        public string PineLabsMerchantCounterName
        {
            get { return sPineLabsMerchantCounterName; }
            set { sPineLabsMerchantCounterName = value; OnPropertyChanged("PineLabsMerchantCounterName"); }

        }

        /// <summary>
        /// PineLabs MerchantImei
        /// </summary>
        [DataMember]
        public string PineLabsMerchantIMEI
        {
            get { return sPineLabsMerchantIMEI; }
            set { sPineLabsMerchantIMEI = value; OnPropertyChanged("PineLabsMerchantIMEI"); }
        }

        /// <summary>
        /// PineLabs Merchant Store Pos Code
        /// </summary>
        [DataMember]
        public string PineLabsMerchantStorePosCode
        {
            get { return sPineLabsMerchantStorePosCode; }
            set { sPineLabsMerchantStorePosCode = value; OnPropertyChanged("PineLabsMerchantStorePosCode"); }
        }

        /// <summary>
        /// PineLabs Merchant Id
        /// </summary>
        [DataMember]
        public string PineLabsMerchantId
        {
            get { return sPineLabsMerchantId; }
            set { sPineLabsMerchantId = value; OnPropertyChanged("PineLabsMerchantId"); }
        }

        /// <summary>
        /// PineLabs Security Token
        /// </summary>
        [DataMember]
        public string PineLabsSecurityToken
        {
            get { return sPineLabsSecurityToken; }
            set { sPineLabsSecurityToken = value; OnPropertyChanged("PineLabsSecurityToken"); }
        }
    }

    /// <summary>
    /// Provider with two endpoint URLs and a list of per-outlet records.
    /// </summary>
    [Serializable]
    [DataContract]
    public class STCPayIntegration
    {
        [DataMember]
        public string STCPayDirectPaymentAuthorizeServiceAPIUrl { get; set; }

        [DataMember]
        public string STCPayPaymentInquiryServiceAPIUrl { get; set; }

        /// <summary>
        /// Per-outlet merchant records; null until assigned.
        /// </summary>
        [DataMember]
        public List<STCPayOutletWiseRecord> STCPayOutletWiseRecord { get; set; }
    }

    /// <summary>
    /// One outlet's merchant, branch, teller and device ids plus a client code, user name and
    /// password, all strings except the int outlet id.
    /// </summary>
    [Serializable]
    [DataContract]
    public class STCPayOutletWiseRecord
    {
        [DataMember]
        public int STCPayOutletId { get; set; }
        [DataMember]
        public string STCPayOutletName { get; set; }
        [DataMember]
        public string STCPayMerchantId { get; set; }
        [DataMember]
        public string STCPayMerchantBranchId { get; set; }
        [DataMember]
        public string STCPayMerchantTellerId { get; set; }
        [DataMember]
        public string STCPayMerchantDeviceId { get; set; }
        [DataMember]
        public string STCPayXClientCode { get; set; }
        [DataMember]
        public string STCPayXUserName { get; set; }
        [DataMember]
        public string STCPayXPassword { get; set; }
    }

    /// <summary>
    /// Provider with authentication, payment request and payment query URLs, a callback URL, an int
    /// transaction type and a per-outlet list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MPesaIntegration
    {
        [DataMember]
        public string MPesaAuthenticationServiceAPIUrl { get; set; }
        [DataMember]
        public string MPesaPaymentRequestServiceAPIUrl { get; set; }
        [DataMember]
        public string MPesaPaymentRequestServiceQueryAPIUrl { get; set; }
        [DataMember]
        public string MPesaCallBackUrl { get; set; }

        /// <summary>
        /// An int code stored as given; no range is enforced here.
        /// </summary>
        [DataMember]
        public int MPesaTransactionType { get; set; }

        [DataMember]
        public List<MPesaOutletWiseRecord> MPesaOutletWiseRecord { get; set; }
    }

    /// <summary>
    /// Derives from the notifying base but uses auto-properties, so its setters raise no change
    /// notification, unlike the per-counter device record above.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MPesaOutletWiseRecord: NotifyPropertyChangedBase
    { 
        [DataMember]
        public int MPesaOutletId { get; set; }
        [DataMember]
        public string MPesaOutletName { get; set; }
        [DataMember]
        public string MPesaCustomerKey { get; set; }
        [DataMember]
        public string MPesaCustomerSecret { get; set; }
        [DataMember]
        public string MPesaInitiatorName { get; set; }
        [DataMember]
        public string MPesaSecurityCredential { get; set; }
        [DataMember]
        public string MPesaShortcode { get; set; }
        [DataMember]
        public string MPesaPassCode { get; set; }
        [DataMember]
        public string MPesaPartyB { get; set; }
    }
    /// <summary>
    /// Card terminal settings: a receipt print flag and per-outlet, per-counter connection records.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MADAIntegration
    {
        [DataMember]
        public bool EnableReceiptPrint { get; set; }
        [DataMember]
        public List<MADAOutletWiseRecord> MADAOutletWiseRecord { get; set; }
    }
    /// <summary>
    /// One counter's terminal connection: an int calling type id with its name, a TCP/IP address
    /// and port, and serial COM port settings (port, baud rate, parity, data bits, stop bits). All
    /// port and line settings are strings, so numeric parsing happens outside this class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MADAOutletWiseRecord
    {
        [DataMember]
        public int MADAOutletId { get; set; }
        [DataMember]
        public string MADAOutletName { get; set; }
        [DataMember]
        public int MADACounterId { get; set; }
        [DataMember]
        public string MADACounterName { get; set; }
        [DataMember]
        public int MADAAPICallingTypeId { get; set; }
        [DataMember]
        public string MADAAPICallingTypeName { get; set; }
        [DataMember]
        public string MADATCPIPUrl { get; set; }
        [DataMember]
        public string MADATCPIPPort { get; set; }
        [DataMember]
        public string MADACOMPort { get; set; }
        [DataMember]
        public string MADACOMBaudRate { get; set; }
        [DataMember]
        public string MADACOMParity { get; set; }
        [DataMember]
        public string MADACOMDataBits { get; set; }
        [DataMember]
        public string MADACOMStopBits { get; set; }
    }
    /// <summary>
    /// Reply fields from the card terminal, all kept as strings, including the amounts, the expiry
    /// date and the date-time value; no parsing or checks happen here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MADAResponse
        {
        public string PanNo { get; set; }
        public string PurchaseAmount { get; set; }
        public string StanNo { get; set; }
        public string ExpiryDate { get; set; }
        public string AdditionalAmount { get; set; }
        public string Version { get; set; }
        public string OutResponse { get; set; }
        public string OutResponseLength { get; set; }
        public string AuthenticationCode { get; set; }
        public string TransactionRRNNumber { get; set; }
        public string TerminalId { get; set; }
        public string SchemeId { get; set; }
        public string MerchantId { get; set; }
        public string DateTime { get; set; }
        public string ResponseCode { get; set; }
        public string ECRReferenceNumber { get; set; }
        public string TransactionReference { get; set; }
    }

    /// <summary>
    /// Plain holder, with no serialization attributes, that bundles a sale amount, an ECR
    /// reference, the receipt print flag, one outlet's connection record and the terminal reply
    /// object.
    /// </summary>
    public class MADAIntegrationArgs
    {
        public decimal SaleInvoiceAmount { get; set; }
        public string ECRReferenceNumber { get; set; }
        public bool EnableReceiptPrinting { get; set; }
        public MADAOutletWiseRecord MADAOutletWiseRecord { get; set; }
        public MADAResponse MADAResponse { get; set; }
    }
}
