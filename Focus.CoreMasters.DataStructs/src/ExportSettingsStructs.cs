/*
 * Declares the data contracts used to choose what an export includes: voucher types and masters,
 * each with view and authorization-flow flags, a set of flags for the category of settings to
 * export, and the price book header. ExportSettingsStructs itself has no members. All other
 * classes are plain property bags, and each member is serialized under its property name.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    public class ExportSettingsStructs
    {
    }

    /// <summary>
    /// Each voucher type carries its own flags, and nothing here makes them depend on each other.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VoucherTypes
    {
        [DataMember]
        public int VoucherTypeID { get; set; }
        [DataMember]
        public string VoucherTypeName { get; set; }
        [DataMember]
        public bool IsDocument { get; set; }
        [DataMember]
        public bool IsView { get; set; }
        [DataMember]
        public bool IsAuthorizationFlow { get; set; }
    }

    /// <summary>
    /// Masters mirrors VoucherTypes, using IsMasterSettings where VoucherTypes has IsDocument.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Masters
    {
        [DataMember]
        public int MasterID { get; set; }
        [DataMember]
        public string MasterName { get; set; }
        [DataMember]
        public bool IsMasterSettings { get; set; }
        [DataMember]
        public bool IsView { get; set; }
        [DataMember]
        public bool IsAuthorizationFlow { get; set; }
    }

    /// <summary>
    /// The ten flags are independent, so any combination, including none at all, is a valid
    /// instance.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExportSettingTypes
    {
        [DataMember]
        public bool IsDocuments { get; set; }
        [DataMember]
        public bool IsMaster { get; set; }
        [DataMember]
        public bool IsSecurity { get; set; }
        [DataMember]
        public bool IsReports { get; set; }
        [DataMember]
        public bool IsDesktop { get; set; }
        [DataMember]
        public bool IsPreference { get; set; }
        [DataMember]
        public bool IsPOSPreference { get; set; }
        [DataMember]
        public bool IsBillPrint { get; set; }
        [DataMember]
        public bool IsMainTemplate { get; set; }
        [DataMember]
        public bool IsBBQ { get; set; }
    }

    /// <summary>
    /// Dates are stored as long. MarkDeleted flags the book rather than removing it, and PBDetails
    /// is null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PriceBookHeader
    {
        [DataMember]
        public int PriceBookId { get; set; }
        [DataMember]
        public string PriceBookName { get; set; }
        [DataMember]
        public bool Active { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public short CustomizeDisplay { get; set; }
        [DataMember]
        public string PriceBookType { get; set; }
        [DataMember]
        public string sAbbr { get; set; }
        [DataMember]
        public bool MarkDeleted { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public PriceBookDetails[] PBDetails { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        /// <summary>
        /// EditingLocation and LocationId are separate fields, so the location being edited can
        /// differ from the one that owns the price book.
        /// </summary>
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }//LOCAL OR ORIGIN NODE FLAG 
        [DataMember]
        public int iUserId { get; set; }
    }
}
