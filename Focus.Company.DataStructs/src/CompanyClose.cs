/*
 * Carries the options chosen when a company's year is closed: company, closing date and year,
 * which items carry forward, which products and accounts retire, whether next-year entries are
 * copied, and two arrays of master type ids.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The year-end closing settings saved for a company, as the closing window shows them again.
    /// </summary>
    [Serializable, DataContract]
    public class CompanyClose
    {
        [DataMember]
        public int iCloseCompanyId { get; set; }

        /// <summary>
        /// The closing date is an int, so it travels in an encoded numeric form rather than as a
        /// DateTime.
        /// </summary>
        [DataMember]
        public int iClosingDate { get; set; }

        [DataMember]
        public int iYearId { get; set; }

        /// <summary>
        /// The carry-forward, retire and copy options are bool?, so null (never set) stays distinct
        /// from an explicit false when the settings are shown again.
        /// </summary>
        [DataMember]
        public bool? bCFrwdUnReconcileVouchers { get; set; }

        [DataMember]
        public bool? bCFrwStockAgeOnWtAvg { get; set; }

        [DataMember]
        public bool? bCFrwStockByBatch { get; set; }

        [DataMember]
        public bool? bCFrwStockByBin { get; set; }

        [DataMember]
        public bool? RetireProdWithZero { get; set; }

        [DataMember]
        public bool? RetireAccWithZero { get; set; }

        [DataMember]
        public bool? bRetireProdNotInTrans { get; set; }

        [DataMember]
        public bool? bRetireActNotInTrans { get; set; }

        [DataMember]
        public bool? bCopyNewTransBelongsToNextyear { get; set; }

        /// <summary>
        /// Both arrays are null until assigned; an empty array and a null array are not the same
        /// value.
        /// </summary>
        [DataMember]
        public int[] arrStockMatserTypeId { get; set; }

        [DataMember]
        public int[] arrFinMatserTypeId { get; set; }
    }
}
