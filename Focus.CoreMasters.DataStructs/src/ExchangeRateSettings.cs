/*
 * Defines the data contracts for exchange rates: headers with their rate rows, history and table
 * data for charts or grids, import from files with field mapping and a download schedule,
 * previews, audit rows and a trail of effective and modified dates. A header such as
 * ExchangeRateHeader owns an array of ExchangeRateBody rows, one for each currency. ExchangeRateDs
 * carries the same rows as a List. Dates are stored as int in some classes and long in others, so
 * moving a value from long to int needs an explicit conversion. No class validates its values.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class ExchangeRateDs
    {
        [DataMember]
        public int ExchangeRateId { get; set; }
        [DataMember]
        public int BasicCurrencyId { get; set; }
        [DataMember]
        public int EffectiveDate { get; set; }
        /// <summary>
        /// This list holds ExchangeRateBody rows, not ExchangeRateDefinitionDs, and is null until
        /// assigned.
        /// </summary>
        [DataMember]
        public List<ExchangeRateBody> listExchangeRateDefinition { get; set; }
    }
    /// <summary>
    /// isNew, IsEdited and IsDeleted are independent flags, so a caller decides which one wins if
    /// several are set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EXRateDtls
    {
        [DataMember]
        public bool isNew { get; set; }
        [DataMember]
        public bool IsEdited { get; set; }
        [DataMember]
        public bool IsDeleted { get; set; }
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public long EffectiveDate { get; set; }
        [DataMember]
        public int MaxId { get; set; }
        [DataMember]
        public int LocationId { get; set; }
    }
    /// <summary>
    /// ExchangeRateDefinitionDs has the same fields as ExchangeRateBody, except that it carries
    /// DefinedCurrencyId where the body has DefinedCurrencyName.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExchangeRateDefinitionDs
    {
        [DataMember]
        public int ExchangeRateId { get; set; }
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public string CurrencyName { get; set; }
        [DataMember]
        public int DefinedAs { get; set; }
        [DataMember]
        public int DefinedCurrencyId { get; set; }
        /// <summary>
        /// Rate is decimal, so values like 0.1 are stored exactly in base ten instead of being
        /// rounded as a binary double would be.
        /// </summary>
        [DataMember]
        public decimal Rate { get; set; }
    }
    /// <summary>
    /// lstFileds maps each file column to a database column. A single recurrence and a list of
    /// recurrences are carried side by side, and either can be null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExchangeRateDownloadStruct
    {
        [DataMember]
        public string FileFieldValue { get; set; }
        [DataMember]
        public int ExRateDownloadId { get; set; }
        [DataMember]
        public string SchemaName { get; set; }
        [DataMember]
        public bool Type { get; set; }
        [DataMember]
        public string Path { get; set; }
        [DataMember]
        public List<FileAndDbFields> lstFileds { get; set; }
        [DataMember]
        public ExRateDwnldRecurrenceStruct objExRateRecurrence { get; set; }
        [DataMember]
        public List<ExRateDwnldRecurrenceStruct> lstExRateRecurrence { get; set; }

    }
    [Serializable]
    [DataContract]
    public class FileAndDbFields
    {
        [DataMember]
        public string FileFieldName { get; set; }
        [DataMember]
        public string DbFieldName { get; set; }
    }
    [Serializable]
    [DataContract]
    public class ExRateDbFieldStruct
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string FileFieldName { get; set; }
        [DataMember]
        public string DbFieldName { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string PropertyName { get; set; }

    }
    /// <summary>
    /// Rate is a string here, unlike the decimal elsewhere, so turning it back into a number
    /// requires parsing and depends on the culture's number format.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExRatePreviewtruct
    {
        [DataMember]
        public int BaseCurrencyId { get; set; }
        [DataMember]
        public int ForeignCurrencyId { get; set; }
        [DataMember]
        public string BaseCurrency { get; set; }
        [DataMember]
        public string ForeignCurrency { get; set; }
        [DataMember]
        public string Rate { get; set; }
    }

    /// <summary>
    /// Groups a MaxId value with the array of headers it travels with.
    /// </summary>
    public class ExchangeRate
    {
        [DataMember]
        public int MaxId { get; set; }
        [DataMember]
        public ExchangeRateHeader[] ExchangeRateHeaders { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ExchangeRateHeader
    {
        [DataMember]
        public int ExchangeRateId { get; set; }
        [DataMember]
        public int BaseCurrency { get; set; }
        [DataMember]
        public string BaseCurrencyName { get; set; }
        [DataMember]
        public long EffectiveDate { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public bool Deleted { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }//LOCAL OR ORIGIN NODE FLAG
        [DataMember]
        public int LocationId { get; set; }// FOR THE ORIGIN LOCATION
        [DataMember]
        public int EditingLocationId { get; set; }// FOR THE CURRENTLY OPENED LOCATION
        /// <summary>
        /// SyncRecDate is stored as long, like the other dates on the header.
        /// </summary>
        [DataMember]
        public long SyncRecDate { get; set; }

        /// <summary>
        /// ExRateDef has no DataMember, so DataContractSerializer leaves it out, while
        /// [Serializable] binary serialization still includes it.
        /// </summary>
        public ExchangeRateBody[] ExRateDef { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ExchangeRateBody
    {
        [DataMember]
        public int ExchangeRateId { get; set; }
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public string CurrencyName { get; set; }
        [DataMember]
        public int DefinedAs { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public string DefinedCurrencyName { get; set; }
    }
    /// <summary>
    /// The three ids and the date describe which history is meant, and Records holds the dated
    /// rates that belong to it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExchangeRateHistory
    {
        [DataMember]
        public int BaseCurrencyId { get; set; }
        [DataMember]
        public int SelectedCurrencyId { get; set; }
        [DataMember]
        public int DefinedCurrencyId { get; set; }
        [DataMember]
        public long ExchangeRateDate { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
          [DataMember]
        public ExchangeRateHistoryRecords[] Records { get; set; }
    }
    /// <summary>
    /// Each instance is one row keyed by RecordDate. Its ColumnData records each carry their own
    /// SelectedCurrency, so one row can hold several currencies.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExchangeRateTableData
    {
        
        [DataMember]
        public long RecordDate { get; set; }
        [DataMember]
        public ExchangeRateHistoryRecords[] ColumnData { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ExchangeRateHistoryRecords
    {
        [DataMember]
        public long ExchangeRateDate { get; set; }
        [DataMember]
        public decimal fRate { get; set; }
        [DataMember]
        public int SelectedCurrency { get; set; }
    }
    /// <summary>
    /// ExchangeRateDownloadStruct uses this schedule as a single object and as a list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExRateDwnldRecurrenceStruct
    {
        [DataMember]
        public string RecurrenceCaption { get; set; }
        [DataMember]
        public int StartingDate { get; set; }
        [DataMember]
        public int StartingTime { get; set; }
        [DataMember]
        public byte RecurrenceEnd { get; set; }
        [DataMember]
        public int RecurrenceEndValue { get; set; }
        [DataMember]
        public int RecurrenceEndTime { get; set; }
        [DataMember]
        public short RecurrencePattern { get; set; }
        [DataMember]
        public int RecurrenceValue { get; set; }
        [DataMember]
        public bool RepeatAfterDay { get; set; }
        [DataMember]
        public short WeekDay { get; set; }
        [DataMember]
        public bool YearMonthSelection { get; set; }
        [DataMember]
        public short Criteria { get; set; }
        [DataMember]
        public short Day { get; set; }
        [DataMember]
        public short Month { get; set; }
    }

    /// <summary>
    /// DefinedAs is a string here but an int in ExchangeRateBody, so filling an audit row from a
    /// body requires a conversion.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExchangeRateDetails_Audit
    {
        [DataMember]
        public string CurrencyName { get; set; }
        [DataMember]
        public string DefinedAs { get; set; }
        [DataMember]
        public decimal Rate { get; set; }

    }

    /// <summary>
    /// Only [Serializable] is applied, with no DataContract, and each date is kept both as a long
    /// and as a string. Nothing keeps the two forms in step.
    /// </summary>
    [Serializable]
    public class ExchangeTrailDefinition
    {
        public int CurrencyId { get; set; }
        public int ExchangeRateId { get; set; }
        public long iEffectiveDate { get; set; }
        public string sEffectiveDate { get; set; }
        public long iModifiedDate { get; set; }
        public string sModifiedDate { get; set; }
    }
}
