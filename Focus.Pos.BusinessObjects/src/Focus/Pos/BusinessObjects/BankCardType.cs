/*
 * Extends IdNamePairPos with a payment type id and a list of banks, each itself an IdNamePairPos;
 * it adds stored values only, no logic.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class BankCardType : IdNamePairPos
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int paymentTypeId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> banks;

        [DataMember]
        public int PaymentTypeId
        {
            get { return paymentTypeId; }
            set { paymentTypeId = value; }
        }

        [DataMember]
        public List<IdNamePairPos> Banks
        {
            // Null until assigned, since nothing here creates the list.
            get { return banks; }
            set { banks = value; }
        }
    }
}
