/*
 * Serializable summary of one bill: date, amount, invoice number, and member id and name, each
 * stored exactly as given with no validation.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
	[Serializable]
	[DataContract]
    public class PosTransaction
    {
		private int _iBillDate;
		private decimal _dBillAmt;
		private string _sInvoiceNumber;
		private int _iMemberId;
		private string _sMemberName;

		[DataMember]
		public int BillDate
		{
			get { return _iBillDate; }
			set { _iBillDate = value;  }
		}
		[DataMember]
		public decimal BillAmt
        {
			get { return _dBillAmt; }
			set { _dBillAmt = value;  }
        }
		/// <summary>
		/// An auto-property next to BillDate; nothing in the class converts between the int date
		/// and this string, so setting one leaves the other unchanged.
		/// </summary>
		[DataMember]
		public string BillDateString { get; set; }


		[DataMember]
		public string InvoiceNumber
		{
			get { return _sInvoiceNumber; }
			set { _sInvoiceNumber = value;  }
		}
		[DataMember]
		public int MemberId
        {
			get { return _iMemberId; }
			set { _iMemberId = value;  }
        }

        [DataMember]
        public string MemberName
        {
            get { return _sMemberName; }
            set { _sMemberName = value; }
        }
    }
}
