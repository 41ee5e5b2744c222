/*
 * Declares serializable message types for a rate-refresh operation. The input is a date range with
 * log and user ids. The result is a status with a per-voucher update outcome list.
 * Production-order data groups voucher references into three arrays. Every member is an
 * auto-property with no logic, and no constructor creates the list or the arrays, so they stay
 * null until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using Focus.Common;
using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Has only an empty constructor and no state. Unlike the other classes in this file, it is
    /// neither Serializable nor a data contract.
    /// </summary>
    public class RefreshRates
    {
        public RefreshRates()
        {

        }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class RefreshRatesData
    {


        /// <summary>
        /// Held as a plain int with no link to iEndDate; nothing here checks that the start comes
        /// before the end.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iStartDate
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iEndDate
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iLogId
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iUserId
        {
            get;
            set;
        }


    }
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class RefreshStatus
    {


        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool bStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Null by default. A producer must create the list before adding VoucherRefreshDetails
        /// entries, and a reader should test for null when the sender left it unset.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<VoucherRefreshDetails> lstUpdateStaus
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sError
        {
            get;
            set;
        }
    }
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class VoucherRefreshDetails
    {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iType
        {
            get;
            set;
        }



        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sVoucherNumber
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool bUpdateStatus
        {
            get;
            set;
        }






    }
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class RefreshPOData
    {


        [System.Runtime.Serialization.DataMemberAttribute()]
        public long iProductionOrderId
        {
            get;
            set;
        }



        [System.Runtime.Serialization.DataMemberAttribute()]
        public String sProductionOrderNo
        {
            get;
            set;
        }



        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal dProductionQty
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public RefreshVoucherType Type
        {
            get;
            set;
        }


        /// <summary>
        /// This and the two following arrays default to null, not empty, so code iterating over
        /// them needs a null check.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RefRateVoucherDetails[] arrISPVoucherDetails
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public RefRateVoucherDetails[] arrRFPVoucherDetails
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public RefRateVoucherDetails[] arrRFShopFloorVoucherDetails
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iLevel
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iProduct
        {
            get;
            set;
        }



    }

    /// <summary>
    /// One voucher reference, identified by type, number and iYear together. The same shape fills
    /// all three arrays of RefreshPOData.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class RefRateVoucherDetails
    {


        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iVoucherType
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sVoucherNumber
        {
            get;
            set;
        }



        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iYear
        {
            get;
            set;
        }




    }
}
