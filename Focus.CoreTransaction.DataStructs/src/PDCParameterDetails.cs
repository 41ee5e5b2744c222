/*
 * Parameter bag for PDC posting calls. It holds user, log and language ids, reverse-posting
 * options with a bank id, an optional post-on date, a post-all flag, an as-on date, a filter
 * string, sort and validate switches, and a list of removed entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;


namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class PDCParameterDetails
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int LogId { get; set; }

        [DataMember]
        public Boolean ReversePosting { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        /// <summary>
        /// The flag and PostOnDate below are separate members, and nothing in this class ties one
        /// to the other.
        /// </summary>
        [DataMember]
        public Boolean IsPostOnDateChecked { get; set; }

        [DataMember]
        public int PostOnDate { get; set; }

        [DataMember]
        public Boolean bChkVNo { get; set; }

        [DataMember]
        public int iBankIdForReversePosting { get; set; }

        [DataMember]
        public Boolean IsPostAll { get; set; }

        [DataMember]
        public int AsonDate { get; set; }

        /// <summary>
        /// The filter is a free-form string, passed through unchanged.
        /// </summary>
        [DataMember]
        public string FilterQuery { get; set; }

        /// <summary>
        /// No initializer, so this is null unless the caller sets it.
        /// </summary>
        [DataMember]
        public List<string> RemovedListFromConvertAll { get; set; }

        [DataMember]
        public Boolean Validate { get; set; }

        [DataMember]
        public int SortBy { get; set; }

    }
}
