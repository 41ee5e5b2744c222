/*
 * Carries a voucher's number, deposit, date, serial number and accumulated points as data-contract
 * members with no logic.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VoucherData
    {
        [DataMember]
        public string VoucherNumber
        {
            get { return _VoucherNumber; }
            set { _VoucherNumber = value; }
        }

        /// <summary>
        /// Deposit and AccumulatedPoints use decimal, so amounts keep exact decimal digits.
        /// </summary>
        [DataMember]
        public decimal Deposit
        {
            get { return _Deposit; }
            set { _Deposit = value; }
        }
        /// <summary>
        /// VoucherDate is an int, not a DateTime, and nothing here converts or checks it.
        /// </summary>
        [DataMember]
        public int VoucherDate { get; set; }
        [DataMember]
        public int SerialNo { get; set; }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _VoucherNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _Deposit;

        /// <summary>
        /// This prop is being used for Loyalty Points Voucher
        /// </summary>
        [DataMember]
        public decimal AccumulatedPoints { get; set; }
    }
}
