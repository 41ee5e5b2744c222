/*
 * Describes one link's settings as a data contract: an id, two int load options, ten bool switches
 * and an array of id-name mappings.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The link a voucher field stands for; carried in the field's Tag.
    /// </summary>
    [Serializable, DataContract]
    public class LinkDefinition
    {
        [DataMember]
        public int LinkId { get; set; }

        [DataMember]
        public int LoadPendingDoc { get; set; }

        [DataMember]
        public int LoadField { get; set; }

        [DataMember]
        public bool RaiseLinkDoc { get; set; }

        [DataMember]
        public bool LinkCannotExceedBaseValue { get; set; }

        [DataMember]
        public bool UseLinkForLoading { get; set; }

        [DataMember]
        public bool LoadBaseDocDtlsAtLinking { get; set; }

        [DataMember]
        public bool IsLinkOptional { get; set; }

        [DataMember]
        public bool IsDontSelectPartial { get; set; }

        [DataMember]
        public bool IsCheckStock { get; set; }

        [DataMember]
        public bool IsAllowBackDatedLinking { get; set; }

        /// <summary>
        /// bConsolidateOnDoc and bAddToBase keep their prefix letter in the serialized name,
        /// because data members are named after the property exactly as written.
        /// </summary>
        [DataMember]
        public bool bConsolidateOnDoc { get; set; }

        [DataMember]
        public bool bAddToBase { get; set; }

        /// <summary>
        /// Null when the sender omitted it or wrote it as nil, so readers must check it before
        /// iterating; any bool above that is missing reads back as false.
        /// </summary>
        [DataMember]
        public IdNamePair[] Mappings { get; set; }
    }
}
