/*
 * Defines four data contracts that carry batch data between layers, none with any logic. Batches
 * pairs a GridHeaderDetails array describing columns with a jagged object array of row values and
 * an array of DocumentField. BatchParameters gathers the inputs for a batch lookup, RMASearchData
 * is one result row, and GridHeaderDetails describes one column. Each class has both Serializable
 * and DataContract. Because DataContract is present, DataContractSerializer uses only the
 * DataMember properties, while formatters that follow Serializable would write the
 * compiler-generated backing fields of the auto-properties.
 */
using System;
using System.Runtime.Serialization;
using Focus.RD.DataStructs;

namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [DataContract]
    public class Batches
    {
        [DataMember]
        public GridHeaderDetails[] ColumnsHeaders
        {
            get;
            set;
        }

        /// <summary>
        /// Each inner array is one row. Nothing here ties its length or order to ColumnsHeaders, so
        /// matching a value to a column by position holds only if the producer builds both alike.
        /// Non-primitive cell values must be known to the serializer.
        /// </summary>
        [DataMember]
        public object[][] BatchData
        {
            get;
            set;
        }

        [DataMember]
        public DocumentField[] VoucherFields
        {
            get;
            set;
        }

        /// <summary>
        /// A bool member missing from the incoming data arrives as false.
        /// </summary>
        [DataMember]
        public bool DontUseReservationId
        {
            get;
            set;
        }
    }

    [Serializable]
    [DataContract]
    public class BatchParameters
    {
        [DataMember]
        public int iBodyId
        {
            get;
            set;
        }

        [DataMember]
        public int iProductId
        {
            get;
            set;
        }

        [DataMember]
        public bool bFromRefresh
        {
            get;
            set;
        }

        [DataMember]
        public int iNumExpiry
        {
            get;
            set;
        }

        [DataMember]
        public int iExpUnit
        {
            get;
            set;
        }

        [DataMember]
        public int iTagId
        {
            get;
            set;
        }

        [DataMember]
        public bool bAllowExpiredBatchs
        {
            get;
            set;
        }

        /// <summary>
        /// Declared short, so values are limited to -32768 to 32767.
        /// </summary>
        [DataMember]
        public short iBatchPick
        {
            get;
            set;
        }

        [DataMember]
        public int iVoucherDate
        {
            get;
            set;
        }

        /// <summary>
        /// Int64, unlike the int identifiers around it, so assigning it to an int needs an explicit
        /// cast.
        /// </summary>
        [DataMember]
        public Int64 iReserveTransId
        {
            get;
            set;
        }

        [DataMember]
        public string sOtherRowBodyId
        {
            get;
            set;
        }

        /// <summary>
        /// Unset arrays stay null, not empty; a consumer must treat null and a zero-length array
        /// the same way or check for both.
        /// </summary>
        [DataMember]
        public int[] arrBins
        {
            get;
            set;
        }

        /// <summary>
        /// The element type BatchData has the same name as the BatchData property of Batches, but
        /// they are unrelated members; the property there is an object[][].
        /// </summary>
        [DataMember]
        public BatchData[] AdjustedBatch
        {
            get;
            set;
        }

        [DataMember]
        public bool IncludeSuspendedVouchers
        {
            get;
            set;
        }

        [DataMember]
        public int iAllocationTag
        {
            get;
            set;
        }

        [DataMember]
        public int[] ExcludeReserveBodyId
        {
            get;
            set;
        }
        
        [DataMember]
        public int iRowNo
        {
            get;
            set;
        }

        /// <summary>
        /// Decimal, so fractional quantities survive serialization exactly.
        /// </summary>
        [DataMember]
        public decimal dQuantity
        {
            get;
            set;
        }

        [DataMember]
        public bool bPickFromBatchTable
        {
            get;
            set;
        }

    }

    [Serializable]
    [DataContract]
    public class RMASearchData
    {
        [DataMember]
        public bool Select
        {
            get;
            set;
        }

        [DataMember]
        public string SerialNo
        {
            get;
            set;
        }

        [DataMember]
        public string DocumentNo
        {
            get;
            set;
        }

        /// <summary>
        /// Held as a string, so no date format is imposed or checked here.
        /// </summary>
        [DataMember]
        public string dDate
        {
            get;
            set;
        }

        [DataMember]
        public Int64 iBatchId
        {
            get;
            set;
        }

        [DataMember]
        public bool bReserved
        {
            get;
            set;
        }

        [DataMember]
        public string sDetails
        {
            get;
            set;
        }
    }

    [Serializable]
    [DataContract]
    public class GridHeaderDetails
    {
        /// <summary>
        /// Sequence is a plain int; nothing sorts headers by it or checks for duplicates.
        /// </summary>
        [DataMember]
        public int Sequence
        {
            get;
            set;
        }

        [DataMember]
        public string FieldName
        {
            get;
            set;
        }

        [DataMember]
        public string FieldCaption
        {
            get;
            set;
        }

        [DataMember]
        public bool IsHidden
        {
            get;
            set;
        }

        [DataMember]
        public bool IsDefault
        {
            get;
            set;
        }

        [DataMember]
        public bool IsInternalStdField
        {
            get;
            set;
        }

        /// <summary>
        /// Only an int code is stored; the class does not map it to any type.
        /// </summary>
        [DataMember]
        public int iDataType
        {
            get;
            set;
        }
    }
}
