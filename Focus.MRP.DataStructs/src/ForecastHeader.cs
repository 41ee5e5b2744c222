/*
 * Carries forecast records across a data-contract boundary: a ForecastHeader with its own fields
 * and a list of ForecastBody lines in lstData, plus a smaller ForecastSearchData with the fields
 * used to list forecasts. The classes hold values only and run no logic. Any rule tying a header
 * to its lines, such as matching ForecastId values, depends on the code that fills them. Each type
 * is marked both Serializable and DataContract. Data contract serialization writes only the
 * DataMember members, under their property names, while field-based serialization writes every
 * field.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace Focus.MRP.DataStructs
{
	/// <summary>
	/// Structure for Forecast Head
	/// </summary>
    [Serializable]
    [DataContract]
    public class ForecastHeader
    {
        /// <summary>
        /// The property names are the data contract member names, so renaming a property changes
        /// what peers must send and expect.
        /// </summary>
        [DataMember]
        public Int32 ForecastId { get; set; }

        [DataMember]
        public string ForecastNo { get; set; }

        [DataMember]
        public Int32 ForecastType { get; set; }

        /// <summary>
        /// StartDate and EndDate are integers, while CreatedDate and ModifiedDate below are
        /// DateTime values, so neither pair can be compared with or copied into the other without a
        /// conversion.
        /// </summary>
        private Int32 iStartDate;
        [DataMember]
        public Int32 StartDate { get { return this.iStartDate; } set { this.iStartDate = value; } }

        private Int32 iEndDate;
        [DataMember]
        public Int32 EndDate { get { return this.iEndDate; } set { this.iEndDate = value; } }

        private Int32 iInvTag;
        [DataMember]
        public Int32 InvTag { get { return this.iInvTag; } set { this.iInvTag = value; } }

        private Int16 iStartDay;
        [DataMember]
        public Int16 StartDay { get { return this.iStartDay; } set { this.iStartDay = value; } }

        [DataMember]
        public Int32 FATag { get; set; }

        /// <summary>
        /// Holds the document bytes and is null unless set. Data contract XML writes a byte array
        /// as base64 text, so an attachment grows by about a third on the wire, for example 3000
        /// bytes becoming 4000 characters. The wire name is biDocument, not the field name.
        /// </summary>
        private byte[] bDocument;
        [DataMember]
        public byte[] biDocument { get { return this.bDocument; } set { this.bDocument = value; } }

        private string sDocumentName;
        [DataMember]
        public string DocumentName { get { return this.sDocumentName; } set { this.sDocumentName = value; } }

        private DateTime dtCreatedDate;
        [DataMember]
        public DateTime CreatedDate { get { return this.dtCreatedDate; } set { this.dtCreatedDate = value; } }

        private DateTime dtModifiedDate;
        [DataMember]
        public DateTime ModifiedDate { get { return this.dtModifiedDate; } set { this.dtModifiedDate = value; } }

        private bool bMarkDeleted;
        [DataMember]
        public bool MarkDeleted { get { return this.bMarkDeleted; } set { this.bMarkDeleted = value; } }

        private bool bEditedFrom;
        [DataMember]
        public bool EditedFrom { get { return this.bEditedFrom; } set { this.bEditedFrom = value; } }

        private Int32 iLocationId;
        [DataMember]
        public Int32 LocationId { get { return this.iLocationId; } set { this.iLocationId = value; } }

        private Int32 iEditingLocation;
        [DataMember]
        public Int32 EditingLocation { get { return this.iEditingLocation; } set { this.iEditingLocation = value; } }

        private Int32 iCreatedBy;
        [DataMember]
        public Int32 CreatedBy { get { return this.iCreatedBy; } set { this.iCreatedBy = value; } }
        private Int32 iModifiedBy;
        [DataMember]
        public Int32 ModifiedBy { get { return this.iModifiedBy; } set { this.iModifiedBy = value; } }

        /// <summary>
        /// Int64 here, while ForecastBody declares SyncReceivedDate as Int32, so copying the header
        /// value onto its lines needs an explicit cast, and any value above 2147483647 does not
        /// fit.
        /// </summary>
        private Int64 iSyncReceivedDate;
        [DataMember]
        public Int64 SyncReceivedDate { get { return this.iSyncReceivedDate; } set { this.iSyncReceivedDate = value; } }

        /// <summary>
        /// Holds the lines of this forecast and is null until assigned, so code that iterates it
        /// must allow for null. Data contract serialization writes a null list as a nil element and
        /// an empty list as an empty element, and a receiver gets back whichever one was sent.
        /// </summary>
        [DataMember]
        public List<ForecastBody> lstData { get; set; }
    }
	/// <summary>
	/// Body Strucute for Forecast
	/// </summary>
    [Serializable]
    [DataContract]
    public class ForecastBody
    {
        /// <summary>
        /// The wire name is the property name ForeecastBodyId exactly as spelled, so a peer must
        /// use that spelling to match the member.
        /// </summary>
        private Int32 iForeecastBodyId;

        [DataMember]
        public Int32 ForeecastBodyId { get { return this.iForeecastBodyId; } set { this.iForeecastBodyId = value; } }

        /// <summary>
        /// A line carries a forecast id of its own; this class does not link it to the owning
        /// header's ForecastId, so any match between them rests with the caller.
        /// </summary>
        private Int32 iForecastId;
        [DataMember]
        public Int32 ForecastId { get { return this.iForecastId; } set { this.iForecastId = value; } }

        private Int32 iProductId;
        [DataMember]
        public Int32 ProductId { get { return this.iProductId; } set { this.iProductId = value; } }

        private Int32 iSequenceId;
        [DataMember]
        public Int32 SequenceId { get { return this.iSequenceId; } set { this.iSequenceId = value; } }

        private System.DateTime dtForecastDate;
        [DataMember]
        public System.DateTime ForecastDate { get { return this.dtForecastDate; } set { this.dtForecastDate = value; } }

        /// <summary>
        /// Quantity is a double, so a fraction such as 0.1 is held as a binary approximation,
        /// unlike the decimal quantities used by the production classes.
        /// </summary>
        private double dQuantity;
        [DataMember]
        public double Quantity { get { return this.dQuantity; } set { this.dQuantity = value; } }

        private DateTime dtCreatedDate;
        [DataMember]
        public DateTime CreatedDate { get { return this.dtCreatedDate; } set { this.dtCreatedDate = value; } }

        private DateTime dtModifiedDate;
        [DataMember]
        public DateTime ModifiedDate { get { return this.dtModifiedDate; } set { this.dtModifiedDate = value; } }

        private bool bMarkDeleted;
        [DataMember]
        public bool MarkDeleted { get { return this.bMarkDeleted; } set { this.bMarkDeleted = value; } }

        private bool bEditedFrom;
        [DataMember]
        public bool EditedFrom { get { return this.bEditedFrom; } set { this.bEditedFrom = value; } }

        private Int32 iLocationId;
        [DataMember]
        public Int32 LocationId { get { return this.iLocationId; } set { this.iLocationId = value; } }

        private Int32 iEditingLocation;
        [DataMember]
        public Int32 EditingLocation { get { return this.iEditingLocation; } set { this.iEditingLocation = value; } }

        private Int32 iCreatedBy;
        [DataMember]
        public Int32 CreatedBy { get { return this.iCreatedBy; } set { this.iCreatedBy = value; } }
        private Int32 iModifiedBy;
        [DataMember]
        public Int32 ModifiedBy { get { return this.iModifiedBy; } set { this.iModifiedBy = value; } }

        private Int32 iSyncReceivedDate;
        [DataMember]
        public Int32 SyncReceivedDate { get { return this.iSyncReceivedDate; } set { this.iSyncReceivedDate = value; } }
    }
	/// <summary>
	/// Structure for the forecast search
	/// </summary>
    [Serializable]
    [DataContract]
    public class ForecastSearchData
    {
        [DataMember]
        public Int32 ForecastId { get; set; }

        [DataMember]
        public string ForecastNo { get; set; }

        /// <summary>
        /// The search structure keeps StartDate and EndDate as strings, not as the integers
        /// ForecastHeader uses, and this class does not say what text format they take.
        /// </summary>
        [DataMember]
        public string StartDate { get; set; }

        [DataMember]
        public string EndDate { get; set; }

        [DataMember]
        public string DocumentName { get; set; }
    }
}
