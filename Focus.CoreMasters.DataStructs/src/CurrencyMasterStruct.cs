/*
 * Defines data-contract types for a currency and its denominations, plus a voucher header record
 * made entirely of Int32 ids, dates and status. CurrencyMasterStruct owns a list of
 * DenominationDetailsStruct entries, each repeating its parent's CurrencyId, and nothing here
 * keeps the two in step. As with the other contract types, only [DataMember] members pass through
 * DataContractSerializer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [DataContract]
    [Serializable]
    public class CurrencyMasterStruct
    {
        #region CurrencyMasterStructFields

        [DataMember]
        public byte NumericSeperator { get; set; }

        [DataMember]
        public Int32 CurrencyId { get; set; }

        [DataMember]
        public string ISOCurrencyCode { get; set; }

        [DataMember]
        public string CurrencyName { get; set; }

        [DataMember]
        public string CoinsName { get; set; }

        [DataMember]
        public string Symbol { get; set; }

        [DataMember]
        public int NoOfDecimals { get; set; }

        /// <summary>
        /// Kept apart from NoOfDecimals, as PrevGeneralRoundOff is from GeneralRoundOff; nothing
        /// here copies one value into the other, so a sender fills both.
        /// </summary>
        [DataMember]
        public int PrevNoOfDecimals { get; set; }

        [DataMember]
        public decimal GeneralRoundOff { get; set; }

        [DataMember]
        public decimal PrevGeneralRoundOff { get; set; }

        [DataMember]
        public byte RoundingType { get; set; }

        [DataMember]
        public string CurrencyUnit { get; set; }

        [DataMember]
        public string Connector { get; set; }

        [DataMember]
        public string CurrencySubUnit { get; set; }

        [DataMember]
        public List<DenominationDetailsStruct> listDenominationDet { get; set; }

        /// <summary>
        /// DBSymbols has no [DataMember], so DataContractSerializer skips it and it comes back null
        /// after a round trip. Field-based formatters that honour [Serializable] still include its
        /// backing field.
        /// </summary>
        public List<string> DBSymbols { get; set; }
        #endregion

        #region Features

        #region Alias Fields
        [DataMember]
        public string CurrencyUnitAlias { get; set; }

        [DataMember]
        public string ConnectorAlias { get; set; }

        [DataMember]
        public string CurrencySubUnitAlias { get; set; }
        #endregion
        #endregion
    }

    [DataContract]
    [Serializable]
    public class DenominationDetailsStruct
    {
        #region DenominationDetails

        [DataMember]
        public Int32 DenominationId { get; set; }
        [DataMember]
        public Int32 CurrencyId { get; set; }
        [DataMember]
        public string DenominationCode { get; set; }
        [DataMember]
        public decimal DenominationValue { get; set; }
        #endregion
    }

    [DataContract]
    [Serializable]
    public class IOVoucherHeader
    {
        #region VoucherHeaderFields

        [DataMember]
        public Int32 InboxOutboxId { get; set; }

        [DataMember]
        public Int32 CompanyId { get; set; }

        [DataMember]
        public Int32 CurrentVchrHeaderId { get; set; }

        [DataMember]
        public Int32 VoucherTypeId { get; set; }

        [DataMember]
        public Int32 MapVchrHeaderId { get; set; }

        /// <summary>
        /// CreatedDate, ModifiedDate and ModifiedTime are Int32, unlike the long audit dates of the
        /// BOM types.
        /// </summary>
        [DataMember]
        public Int32 CreatedDate { get; set; }


        [DataMember]
        public Int32 Status { get; set; }


        [DataMember]
        public Int32 ModifiedDate { get; set; }


        [DataMember]
        public Int32 ModifiedTime { get; set; }


        #endregion
    }

}
