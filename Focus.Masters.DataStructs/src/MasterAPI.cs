/*
 * Holds one master record as a single serializable data contract, together with the user, company
 * and language it is handled under, import and revision flags, nested header and body data,
 * product and asset settings, and escalation data. The class has no constructor and no logic.
 * Every string, array, list and nested object therefore starts as null, and every number or flag
 * starts as 0 or false, until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class MasterAPI
    {

        /// <summary>
        /// No member gives a Name in its DataMember attribute, so each is serialized under its own
        /// property name, and renaming a property changes the contract the other side must match.
        /// </summary>
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public AccountType AccountType { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int TreeId { get; set; }

        /// <summary>
        /// Null unless set, so readers must check for null before they iterate it, and must not
        /// assume an empty array was sent.
        /// </summary>
        [DataMember]
        public int[] MasterIdsToGroup { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public int AlternateLanguageId { get; set; }

        [DataMember]
        public bool Importing { get; set; }

        [DataMember]
        public bool IdSuppliedForMasters { get; set; }

        [DataMember]
        public bool CreateNewRevision { get; set; }

        [DataMember]
        public int RevisionDate { get; set; }

        [DataMember]
        public MAPIHeaderData HeaderData { get; set; }

        [DataMember]
        public MAPIBodyData BodyData { get; set; }

        [DataMember]
        public bool IsAttribute { get; set; }

        [DataMember]
        public ProdAttributeReturn ProductAttributes { get; set; }

        [DataMember]
        public int ProductMake { get; set; }

        [DataMember]
        public ProductType ProductType { get; set; }

        [DataMember]
        public bool CreateDiffAssetsForEachQty { get; set; }

        [DataMember]
        public int iNoOfAssets { get; set; }

        [DataMember]
        public double CreditLimit { get; set; }

        [DataMember]
        public List<AuthEsclationData> EsclationData { get; set; }
    }
}
