/*
 * Plain data types describe how a bill of materials is split into processes. A BOMProcess groups
 * its process rows (BOMProcessData) and the paths between them (BOMProcessPath), and each process
 * row holds arrays of input and output product lines. BOMProcessPrint keeps the same header fields
 * but pairs the process rows with product rows and flat input and output lists instead of paths.
 * Every class here is marked both [DataContract] and [Serializable], so data-contract
 * serialization sends only the [DataMember] properties, while binary serialization uses the
 * backing fields. No type has logic or a constructor, so lists and arrays stay null and numbers
 * stay zero until a caller sets them.
 */
#region Using Directives
using System;
using System.Runtime.Serialization;

#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents a single row of data for the BOMProcessHeader table.
    /// </summary>
    [DataContract]
    [Serializable]

    public class BOMProcessData
    {
        #region Fields

        /// <summary>
        /// iProcessId and iNodeId are repeated on the input and output lines below, and nothing in
        /// these types keeps those copies in step with this row.
        /// </summary>
        [DataMember]
        public int iProcessId
        {
            get;
            set;
        }
        [DataMember]
        public int iNodeId
        {
            get;
            set;
        }
        [DataMember]
        public int iHeaderId
        {
            get;
            set;
        }
        [DataMember]
        public string sProcessName
        {
            get;
            set;
        }
        /// <summary>
        /// iProcessFrom and iProcessTo are plain ints with no check that they name an existing
        /// process, and an unset value reads as 0, the same as an explicit 0.
        /// </summary>
        [DataMember]
        public int iProcessFrom
        {
            get;
            set;
        }
        [DataMember]
        public int iProcessTo
        {
            get;
            set;
        }
        [DataMember]
        public int iProcessSeq
        {
            get;
            set;
        }
        /// <summary>
        /// These are arrays rather than lists, so their length is fixed once assigned; a row built
        /// without inputs or outputs leaves them null, not empty.
        /// </summary>
        [DataMember]
        public BOMInputProcessData[] arrBOMInputProcessData
        {
            get;
            set;
        }
        [DataMember]
        public BOMOutputProcessData[] arrBOMOutputProcessData
        {
            get;
            set;
        }


        #endregion
    }

    /// <summary>
    /// Groups one BOM's process rows and the paths between them under iBomId and iHeaderId; nothing
    /// in the class checks that the iHeaderId on each contained row or path matches this one.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BOMProcess
    {
        #region Construction

        #endregion
        [DataMember]
        public int iProcessIndex
        {
            get;
            set;
        }
        [DataMember]
        public int iHeaderId
        {
            get;
            set;
        }
        [DataMember]
        public int iProcessWorkCenter
        {
            get;
            set;
        }
        [DataMember]
        public string sProcessCode
        {
            get;
            set;
        }
        /// <summary>
        /// A List, so callers can add rows after building the object, but the property itself
        /// starts null and must be assigned before Add is called.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<BOMProcessData> lstProcessData
        {
            get;
            set;
        }
        [DataMember]
        public System.Collections.Generic.List<BOMProcessPath> lstProcessPath
        {
            get;
            set;
        }
        [DataMember]
        public int iBomId
        {
            get;
            set;
        }
        /// <summary>
        /// bSetAsDefault defaults to false, so a process is only flagged as default when the sender
        /// sets it.
        /// </summary>
        [DataMember]
        public bool bSetAsDefault
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Counterpart of BOMProcess with the same index, header, work-center, code, BOM id and default
    /// fields, but lstProcessPath is replaced by product rows and by flat input and output lists.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BOMProcessPrint
    {
        #region Construction

        #endregion
        [DataMember]
        public int iProcessIndex
        {
            get;
            set;
        }
        [DataMember]
        public int iHeaderId
        {
            get;
            set;
        }
        [DataMember]
        public int iProcessWorkCenter
        {
            get;
            set;
        }
        [DataMember]
        public string sProcessCode
        {
            get;
            set;
        }
        [DataMember]
        public System.Collections.Generic.List<BOMProcessData> lstProcessData
        {
            get;
            set;
        }
        [DataMember]
        public System.Collections.Generic.List<BomProduct> lstBomProduct
        {
            get;
            set;
        }

        /// <summary>
        /// These flat lists use the same element types as the arrays on each BOMProcessData, so one
        /// line can appear both here and under its process row; these types do not link the two
        /// copies.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<BOMInputProcessData> lstBOMInputProcessData
        {
            get;
            set;
        }

        [DataMember]
        public System.Collections.Generic.List<BOMOutputProcessData> lstBOMOutputProcessData
        {
            get;
            set;
        }

        [DataMember]
        public int iBomId
        {
            get;
            set;
        }
        [DataMember]
        public bool bSetAsDefault
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each instance is one input line of a process row, and it carries its own iProcessId and
    /// iNodeId so that it can be read apart from its parent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BOMInputProcessData
    {
        #region Construction

        #endregion
        [DataMember]
        public int Id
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
        public string sProductName
        {
            get;
            set;
        }
        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }
        /// <summary>
        /// The three quantities are decimal, so sums and differences are exact in base ten; no
        /// relation among actual, remaining and process quantity is enforced here.
        /// </summary>
        [DataMember]
        public decimal dActualQuantity
        {
            get;
            set;
        }
        [DataMember]
        public decimal dRemainingQuantity
        {
            get;
            set;
        }

        [DataMember]
        public decimal dProcessQuantity
        {
            get;
            set;
        }

        [DataMember]
        public int iProcessId
        {
            get;
            set;
        }
        [DataMember]
        public int iNodeId
        {
            get;
            set;
        }
        [DataMember]
        public bool bBiProduct
        {
            get;
            set;
        }
        [DataMember]
        public int iAlternateOf
        {
            get;
            set;
        }
        [DataMember]
        public int iUnit
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each instance is one output line. It holds two flags (bMainProduct and bMainOutput) and two
    /// costing values (dCostigValue and dCostPercentage), with bPercentageEdited beside them; none
    /// of these is derived from another here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BOMOutputProcessData
    {
        #region Construction

        #endregion
        [DataMember]
        public int Id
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
        public decimal dQuantity
        {
            get;
            set;
        }
        [DataMember]
        public decimal dTotalQuantity
        {
            get;
            set;
        }
        [DataMember]
        public decimal dTotalTrailQuantity
        {
            get;
            set;
        }
        [DataMember]
        public bool bMainProduct
        {
            get;
            set;
        }
        [DataMember]
        public int iProcessId
        {
            get;
            set;
        }

        [DataMember]
        public int iUnit
        {
            get;
            set;
        }
        [DataMember]
        public string sDescription
        {
            get;
            set;
        }
        [DataMember]
        public bool bMainOutput
        {
            get;
            set;
        }

        [DataMember]
        public string sProductName
        {
            get;
            set;
        }
        [DataMember]
        public decimal dCostigValue
        {
            get;
            set;
        }
        [DataMember]
        public int iCostingType
        {
            get;
            set;
        }
        [DataMember]
        public int iNodeId
        {
            get;
            set;
        }
        [DataMember]
        public bool bPercentageEdited
        {
            get;
            set;
        }
        [DataMember]
        public decimal dCostPercentage
        {
            get;
            set;
        }

        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each instance is one path record between two ints, iFrom and iTo, with a decimal dQtyAfter.
    /// These types do not validate that either end exists.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BOMProcessPath
    {
        #region Construction

        #endregion
        [DataMember]
        public decimal dQtyAfter
        {
            get;
            set;
        }
        [DataMember]
        public int iFrom
        {
            get;
            set;
        }
        [DataMember]
        public int iTo
        {
            get;
            set;
        }
        [DataMember]
        public int iHeaderId
        {
            get;
            set;
        }
        [DataMember]
        public int Id
        {
            get;
            set;
        }
    }
}
