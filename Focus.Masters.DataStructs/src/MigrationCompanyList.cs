using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A company of the older program picked for migration; its code names it to the migration
    /// checks (duplicate abbreviations, currencies) and their corrections.
    /// </summary>
    [Serializable, DataContract]
    public class MigrationCompanyList
    {
        [DataMember]
        public string CompanyCode { get; set; }

        /// <summary>
        /// The company's calendar, accounting date (its start) and first day of the week.
        /// </summary>
        [DataMember]
        public CalendarType CalType { get; set; }

        [DataMember]
        public int AccountingDate { get; set; }

        [DataMember]
        public short iDayOfWeek { get; set; }

        /// <summary>
        /// The names of the company's currencies.
        /// </summary>
        [DataMember]
        public string[] Currencies { get; set; }

        /// <summary>
        /// The masters (tags) to create: Name the master's name, Tag its alias.
        /// </summary>
        [DataMember]
        public IdNamePair[] MasterName { get; set; }

        [DataMember]
        public int DefaultLang { get; set; }

        [DataMember]
        public int AlternateLang { get; set; }

        [DataMember]
        public bool bMaintainInForeign { get; set; }
    }
}
