/*
 * Serializable data record for how a restaurant menu button looks: font, colours, text and image
 * placement and ordering, along with audit, location, sync and tax fields. It derives from
 * NotifyPropertyChangedBase, but only Name raises a change notification. Setting any other
 * property updates silently, so bound views see only Name edits live.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// DataMember on every property makes all of them part of the DataContractSerializer contract,
    /// and Serializable lets field-based serializers copy the private name field as well.
    /// </summary>
    [DataContract]
    [Serializable]
    public class RestMenuFormat:NotifyPropertyChangedBase
    {
        [DataMember]
        public int MenuFormatId { get; set; }

        /// <summary>
        /// Backing field exists only so the Name setter can call OnPropertyChanged after storing
        /// the value.
        /// </summary>
        string name;
        [DataMember]
        public string Name { get => name; set { name = value; OnPropertyChanged("Name"); } }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public int FontFamily { get; set; }

        [DataMember]
        public short FontStyle { get; set; }

        [DataMember]
        public short FontSize { get; set; }

        [DataMember]
        public int ForeColor { get; set; }

        [DataMember]
        public int BackgroundColor { get; set; }

        [DataMember]
        public bool WordWrap { get; set; }

        [DataMember]
        public bool ShowText { get; set; }

        [DataMember]
        public short TextAlignment { get; set; }

        [DataMember]
        public bool ShowImage { get; set; }

        /// <summary>
        /// The image can be held as raw bytes here or as text in ButtonImageString, and this class
        /// does nothing to keep the two in step.
        /// </summary>
        [DataMember]
        public byte[] ButtonImage { get; set; }

        [DataMember]
        public string ButtonImageString { get; set; }

        [DataMember]
        public short ImageAlignment { get; set; }

        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public int SourceId { get; set; }

        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public short Status { get; set; }
        [DataMember]
        public int VATTaxCategory { get; set; }
        [DataMember]
        public double SubCategoryWidth { get; set; }
    }
}
