/*
 * Serializable data contracts that carry document workflows between layers. A WorkFlowInfo holds
 * an array of LinkNodes, each with a LinkId, a voucher type and an X/Y position, and an array of
 * LinkPath, each naming a FromLinkId and ToLinkId and carrying linking options plus its LinkFields
 * and MapLinkFields. MigrateWorkflow bundles a list of WorkFlowInfo under one company code.
 * Linkflows grouped in a LinkChain give a from/to view by voucher name, and WFReturnMessege
 * returns a value, error text, ID and Saved flag. The pieces refer to each other only by id
 * values; no type holds its parent or checks that the ids match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// An id with two name strings and an int Tag; Reverse nests more IdNamePair1 items, so
    /// instances form a tree, and Reverse stays null until it is assigned. Keep it a tree: by
    /// default, DataContractSerializer does not preserve references and throws on a cycle.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class IdNamePair1
    {
        [System.Runtime.Serialization.DataMember]
        public int ID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string FName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string TName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int Tag { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<IdNamePair1> Reverse { get; set; }

    }


    #region LinkFlow
    /// <summary>
    /// One from/to step of a LinkChain, given both as int values and as the two voucher names;
    /// nothing here keeps the ints and the names consistent.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class Linkflows
    {
        [System.Runtime.Serialization.DataMember]
        public int FlowSeq { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int Sequence { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ToLink { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ToFrom { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string FromVoucherName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ToVoucherName { get; set; }
    }
    #endregion
    #region Link Chain


    /// <summary>
    /// A sequence number with its Flows array; Flows is null until it is assigned.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class LinkChain
    {
        [System.Runtime.Serialization.DataMember]
        public int Sequence { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Linkflows[] Flows { get; set; }
    }


    #endregion
    #region MigrateWorkFlow INfo
    /// <summary>
    /// Every workflow of one company, keyed only by CompanyCode.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class MigrateWorkflow
    {
        [System.Runtime.Serialization.DataMember]
        public string CompanyCode { get; set; }
        /// <summary>
        /// This list serializes under the name Wrokflows as written, so renaming the property
        /// changes the contract.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<WorkFlowInfo> Wrokflows { get; set; }
    }


    #endregion
    /// <summary>
    /// The contract for WorkFlowInfo. The WorkFlow used to link multiple documents..Like Quote->Order->Invocie etc
    /// </summary>
    #region WorkFlow Contract
    [System.Runtime.Serialization.DataContract, Serializable]
    public class WorkFlowInfo
    {

        /// <summary>
        /// Backing fields for the wrapped properties; the arrays start null, so a new workflow has
        /// a null LinkInfo and LinkPath, not empty arrays.
        /// </summary>
        private int iFlowId;
        private string strFlowName;
        private LinkNodes[] objLinkInfo;
        private LinkPath[] objLinkPath;


        [System.Runtime.Serialization.DataMember]
        public LinkNodes[] LinkInfo
        {
            get { return objLinkInfo; }
            set { objLinkInfo = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public string WorkFlowName
        {
            get { return strFlowName; }
            set { strFlowName = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int WorkFlowId
        {
            get { return iFlowId; }
            set { iFlowId = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public LinkPath[] LinkPath
        {
            get { return objLinkPath; }
            set { objLinkPath = value; }
        }
        /// <summary>
        /// ErrorMessege and MaxWorkflowCount are auto-properties, unlike the wrapped members above,
        /// but they serialize the same way.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ErrorMessege { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int MaxWorkflowCount { get; set; }
    }
    #endregion

    #region Link Node Contract

    /// <summary>
    /// A workflow node: its LinkId, its NodeSeq order, its X/Y position and the voucher type,
    /// abbreviation and name it stands for, with a SearchDone flag that is serialized along with
    /// it.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class LinkNodes
    {

        /// <summary>
        /// Backing fields for the wrapped properties; each starts at zero.
        /// </summary>
        private int iLinkId;
        private int iXPos;
        private int iYPos;
        private int iNodeSeq;
        private int iVoucherType;
        [System.Runtime.Serialization.DataMember]
        public int NodeSeq
        {
            get { return iNodeSeq; }
            set { iNodeSeq = value; }
        }



        [System.Runtime.Serialization.DataMember]
        public int YPOS
        {
            get { return iYPos; }
            set { iYPos = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int XPOS
        {
            get { return iXPos; }
            set { iXPos = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int LinkId
        {
            get { return iLinkId; }
            set { iLinkId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public int VoucherType
        {
            get { return iVoucherType; }
            set { iVoucherType = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public bool SearchDone { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Abbr { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string VoucherName { get; set; }



    }

    #endregion
    #region LinkPath Contract

    /// <summary>
    /// One path of a workflow from FromLinkId to ToLinkId, repeating its WorkFlowId by value,
    /// together with the linking options that apply to that path.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class LinkPath
    {

        /// <summary>
        /// Backing fields; LinkValue and LoadPendingDoc are bytes, so they hold only 0 to 255.
        /// </summary>
        private int iLinkPathId;
        private int iWorkFlowId;
        private int iFromLinkId;
        private int iToLinkId;
        private byte iLinkValue;
        private byte iLoadPendingDoc;
        private int iLoadField;
        private int iRelatesTo;
        private LinkFields[] objLinkFields;


        /// <summary>
        /// The fields of this path; each LinkFields item repeats the LinkPathId, and that value is
        /// the only tie between them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public LinkFields[] LinkFields
        {
            get { return objLinkFields; }
            set { objLinkFields = value; }
        }
        //Mapping of Fields from Base to Linked
        [System.Runtime.Serialization.DataMember]
        public MapLinkFields[] MapLinkFields { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int LinkPathId
        {
            get { return iLinkPathId; }
            set { iLinkPathId = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int WorkFlowId
        {
            get { return iWorkFlowId; }
            set { iWorkFlowId = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int FromLinkId
        {
            get { return iFromLinkId; }
            set { iFromLinkId = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int ToLinkId
        {
            get { return iToLinkId; }
            set { iToLinkId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public byte LinkValue
        {
            get { return iLinkValue; }
            set { iLinkValue = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public byte LoadPendingDoc
        {
            get { return iLoadPendingDoc; }
            set { iLoadPendingDoc = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int LoadField
        {
            get { return iLoadField; }
            set { iLoadField = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public int RelatesTo
        {
            get { return iRelatesTo; }
            set { iRelatesTo = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public byte MaintainLink { get; set; }
        /// <summary>
        /// Two decimal bounds that travel with the byte ToleranceType; nothing here checks their
        /// sign or range.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal NegativeTolerance { get; set; }
        [System.Runtime.Serialization.DataMember]
        public decimal PositiveTolerance { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte ToleranceType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int AutoClose { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int Actions { get; set; }
        /// <summary>
        /// From here on the options are typed short or bool; a short can hold any value from -32768
        /// to 32767, and nothing here limits one to 0 or 1.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public short RaiseLinkDoc { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool UseItemWisetolerance { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short LinkCannotExceedBase { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short BaseDocCannotEdited { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Checkstockwhilelinking { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Consolidateondocument { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short UseLinkForLoading { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short LoadBaseDocDtlsAtLinking { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short CloseLinkAfterDueDt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short LinkIsMandatory { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short LinkIsOptional { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short DoNotClubCommonBase { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short DoNotAllowSelection { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short RecheckBeforeSaving { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Allowbackdatedlinking { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short DonotupdatelinkunlessQCisdone { get; set; }
        /// <summary>
        /// FVoucher and TVoucher are two more int values beside FromLinkId and ToLinkId; nothing
        /// here keeps them in step.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int FVoucher { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int TVoucher { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int TransCount { get; set; }
    }


    #region Link Fields

    /// <summary>
    /// A field id tied to its path only by the LinkPathId value.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class LinkFields
    {
        private int iLinkPathId;

        private int iFieldId;


        [System.Runtime.Serialization.DataMember]
        public int LinkPathId
        {
            get { return iLinkPathId; }
            set { iLinkPathId = value; }
        }


        [System.Runtime.Serialization.DataMember]
        public int FieldId
        {
            get { return iFieldId; }
            set { iFieldId = value; }
        }
    }

    #endregion
    #region MapLinkFields

    /// <summary>
    /// One pair of field ids for a path, with the base voucher type.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class MapLinkFields
    {
        private int iLinkPathId;
        private int _BaseFieldId;
        private int _LinkFieldId;

        [System.Runtime.Serialization.DataMember]
        public int LinkPathId
        {
            get { return iLinkPathId; }
            set { iLinkPathId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public int BaseFieldId
        {
            get { return _BaseFieldId; }
            set { _BaseFieldId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public int LinkFieldId
        {
            get { return _LinkFieldId; }
            set { _LinkFieldId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public int BaseVoucherTypeId { get; set; }
        /// <summary>
        /// The two captions are not DataMembers, so after a data-contract round trip they come back
        /// null.
        /// </summary>
        public string BaseFieldCaption { get; set; }
        public string LinkFieldCaption { get; set; }
    }
    #endregion
    #region workflow return data
    /// <summary>
    /// Result of a workflow call; nothing here ties Saved to ErrorMessege being empty or set.
    /// </summary>
    [System.Runtime.Serialization.DataContract, Serializable]
    public class WFReturnMessege
    {
        [System.Runtime.Serialization.DataMember]
        public string Value { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ErrorMessege { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int ID { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Saved { get; set; }

    }
    #endregion
    #endregion
}
