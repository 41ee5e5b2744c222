/*
 * A serializable description of one form taken as a whole. It holds the form's identity (FormId,
 * FormTypeId, Name, Alias), the acting company, user and language ids, and revision and import
 * flags. Its data is split into HeaderData, BodyData and FooterData. HeaderData and FooterData are
 * both typed MAPIHeaderData, so they share one shape, while BodyData has its own type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormAPI
    {
        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool AllowRevision { get; set; }

        [DataMember]
        public int AlternateLanguageId { get; set; }

        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public bool CreateNewRevision { get; set; }

        [DataMember]
        public int FormId { get; set; }

        [DataMember]
        public string FormName { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }

        [DataMember]
        public bool Importing { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public int ModifiedUserId { get; set; }

        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// RevisionDate is an int rather than a DateTime, so the code that fills it sets how the
        /// date is encoded.
        /// </summary>
        [DataMember]
        public int RevisionDate { get; set; }

        [DataMember]
        public int SequenceNo { get; set; }

        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public MAPIHeaderData HeaderData { get; set; }

        [DataMember]
        public MAPIBodyData BodyData { get; set; }

        [DataMember]
        public MAPIHeaderData FooterData { get; set; }
    }
}
