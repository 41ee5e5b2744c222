using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// With [DataContract] and no [DataMember] on any member, DataContractSerializer writes none of
    /// this class's properties. [Serializable] still lets formatters that honour it write the
    /// backing fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RetailTransFooterUI : NotifyPropertyChangedBase
    {
        public IList<CustBodyPanel> BodyPanelExtraFields { get; set; }
        public List<CustBodyPanel> FooterFieldsList { get; set; }
        public ObservableCollection<DynamicLineWiseFields> DynamicFooterFields { get; set; }
        public ObservableCollection<DynamicLineWiseFields> DynamicSubTotalFooterFields { get; set; }
        private double userWiseGross;
        public double UserWiseGross
        {
            get
            {
                return userWiseGross;
            }
            set
            {
                // Only UserWiseGross, UserWiseSubTotal, UserWiseNet and TotalItems raise change
                // notifications. The other totals here are set without telling bound views.
                userWiseGross = value;
                OnPropertyChanged("UserWiseGross");
            }
        }


        private double userWiseSubTotal;
        public double UserWiseSubTotal
        {
            get
            {
                return userWiseSubTotal;
            }
            set
            {
                userWiseSubTotal = value;
                OnPropertyChanged("UserWiseSubTotal");
            }
        }

        private decimal userWiseNet;
        /// <summary>
        /// Net is kept as decimal while gross and subtotal are double, so combining them needs an
        /// explicit conversion.
        /// </summary>
        public decimal UserWiseNet
        {
            get
            {
                return userWiseNet;
            }
            set
            {
                userWiseNet = value;
                OnPropertyChanged("UserWiseNet");
            }
        }

        public List<ActionsApproved> ActionsApprovedBy { get; set; }
        public double UserWiseSchemeDiscount { get; set; }
        public double UserWiseDiscount { get; set; }
        public double FooterScreenFieldsTotalValue { get; set; }


        private int _TotalItems;
        /// <summary>
        /// Total number of items bought at the billing time.
        /// </summary>
        public int TotalItems
        {
            get { return _TotalItems; }
            set { _TotalItems = value; OnPropertyChanged("TotalItems"); }
        }

        /// <summary>
        /// Total Discount given to a transaction.
        /// </summary>
        public double TotalTransactionDiscount { get; set; }
        public string TransactionUniqueSeriesNo { get; set; }
        public int TransactionCounter { get; set; }
        public long LastTransactionId { get; set; }
        public TransactionInfo TransInfo { get; set; }

        /// <summary>
        /// The base64 string value to be used to print the transaction qr code
        /// </summary>
        public string VATQrCodeBase64 { get; set; }

        /// <summary>
        /// The Standard Vat QR Code definition list used for preinted qr code generation
        /// </summary>
        public List<POSQRCodeDefinitionHeader> POSQRCodeDefinition { get; set; }

        /// <summary>
        /// The employee gross sales for the current day for discount restriction
        /// </summary>
        public double EmployeeGrossSaleForDiscountRestriction { get; set; }

        /// <summary>
        /// The amount of discount given to the employee on the day
        /// </summary>
        public double EmployeeDiscountGivenForDiscountRestriction { get; set; }
    }
}
