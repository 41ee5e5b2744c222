/*
 * A data-only record keyed by SerialNo and TransactionNo. It carries member, shift, voucher,
 * outlet, counter, date, product count, remarks, employee and net amount, and can also carry a
 * whole PosTransaction. It has no logic: each value goes in and out through a property backed by a
 * private field or by auto-property storage. [Serializable] binary serialization copies every
 * field, DataContractSerializer moves only the [DataMember] properties, and XmlSerializer writes
 * each public read/write property.
 */
using System;




using System.Xml.Serialization;

using System.Diagnostics;

using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
	/// <summary>

	/// Summary description for HoldRecallVoid.

	/// </summary>

	[Serializable]

	[DataContract]

	[XmlRoot]

	public class HoldRecallVoid

	{

		/// <summary>
		/// The backing fields are hidden from the debugger's variable view, so inspect the public
		/// properties instead; binary serialization still includes them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _SerialNo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private Int64 _TransactionNo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _MemberId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _MemberName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int _ShiftId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private String _VoucherNo;

		[DataMember]

		[XmlElement]

		public int SerialNo

		{

			get

			{

				return _SerialNo;

			}

			set

			{

				_SerialNo = value;

			}

		}

		[DataMember]

		[XmlElement]

		public Int64 TransactionNo

		{

			get

			{

				return _TransactionNo;

			}

			set

			{

				_TransactionNo = value;

			}

		}

		[DataMember]

		[XmlElement]

		public int MemberId

		{

			get

			{

				return _MemberId;

			}

			set

			{

				_MemberId = value;

			}

		}

		[DataMember]

		[XmlElement]

		public string MemberName

		{

			get

			{

				return _MemberName;

			}

			set

			{

				_MemberName = value;

			}

		}

		/// <summary>
		/// Unlike the four properties above, ShiftId and VoucherNo lack [XmlElement], but
		/// XmlSerializer still writes them as elements because they are public read/write
		/// properties.
		/// </summary>
		[DataMember]

		public int ShiftId

		{

			get

			{

				return _ShiftId;

			}

			set

			{

				_ShiftId = value;

			}

		}
		[DataMember]

		public String VoucherNo

		{

			get

			{

				return _VoucherNo;

			}

			set

			{

				_VoucherNo = value;

			}

		}

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public string OutletName { get; set; }

        [DataMember]
        public int CounterId { get; set; }

        [DataMember]
        public string CounterName { get; set; }

        /// <summary>
        /// DateInt and DateTimeString are stored independently, and nothing here keeps one in step
        /// with the other.
        /// </summary>
        [DataMember]
        public Int64 DateInt { get; set; }

        [DataMember]
        public string DateTimeString { get; set; }

        [DataMember]
        public bool IsNew { get; set; }

        [DataMember]
        public int ProductCount { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        public string EmployeeName { get; set; }

        [DataMember]
        public decimal NetAmount { get; set; }

        /// <summary>
        /// Serializing this record also serializes the nested Transaction, so that type must be
        /// serializable by whichever serializer is used.
        /// </summary>
        [DataMember]
        public Transactions.DataStructs.Transaction PosTransaction { get; set; }
				
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances; adding only
		/// parameterised constructors would remove it and break XML deserialization.
		/// </summary>
		public HoldRecallVoid()

    {

    }

    }

}
