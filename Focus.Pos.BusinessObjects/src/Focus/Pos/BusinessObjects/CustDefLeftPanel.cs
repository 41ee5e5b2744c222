/*
 * Describes a left-panel header definition: caption, layout and template identifiers, button and
 * item types, display flags, a background image, and the CustDefLeftPanelBody rows that belong to
 * it. It also carries a list of CustLayout values under the name LayoutExportImport and a group
 * header display choice. As in the other panel classes, most setters store a field and then raise
 * PropertyChanged with the property name. TreeID, LayoutExportImport and the auto-properties store
 * silently. Every member marked [DataMember] travels in the data contract, so the header and its
 * rows serialize together as one object graph.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Marked for field-based serialization and for DataContractSerializer; the body list and
    /// layout list are data members, so they are written along with the header.
    /// </summary>
    [Serializable, DataContract]
    public class CustDefLeftPanel : INotifyPropertyChanged
    {
        #region Private Variables

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCaption;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iLayoutID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTemplateID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] _BackGroundImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iButtonType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iItemType;
        /// <summary>
        /// The display flags use different types: DisplayImage, DisplayRate and DisplayQuantity are
        /// bool, while DisplayName is a short and so holds a number rather than a yes/no value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _iDisplayImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _iDisplayName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _iDisplayRate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _iDisplayQuantity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTreeID;
        /// <summary>
        /// Both lists start as null, and nothing in this class creates them, so a caller must
        /// assign a list before adding items, and readers must allow for null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CustDefLeftPanelBody> _lCustDefLeftPanelBodyDetails;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CustLayout> _lCustLayout;

        #endregion Private Variables
        #region Constructor
        /// <summary>
        /// Leaves every field at its default: zeros and false for the value fields, null for the
        /// caption, the image and both lists.
        /// </summary>
        public CustDefLeftPanel()
        {

        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached; it is
        /// virtual so a subclass can change how notification happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        #endregion Methods
        #region Events

        /// <summary>
        /// Event to register for receiveing notifications when values of the properties of this entity are changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events
        #region Public Properties
        /// <summary>
        /// BackGroundStr is an auto-property, separate from BackGroundImage; setting either one
        /// leaves the other unchanged, and setting this one raises no change event.
        /// </summary>
        [DataMember]
        public string BackGroundStr { get; set; }

        [DataMember]
        public int ID
        {
            get { return _iID; }
            set
            {
                _iID = value;
                OnPropertyChanged("ID");
            }
        }

        [DataMember]
        public string Caption
        {
            get { return _sCaption; }
            set
            {
                _sCaption = value;
                OnPropertyChanged("Caption");
            }
        }

        [DataMember]
        public int LayoutID
        {
            get { return _iLayoutID; }
            set
            {
                _iLayoutID = value;
                OnPropertyChanged("LayoutID");
            }
        }

        [DataMember]
        public int TemplateID
        {
            get { return _iTemplateID; }
            set
            {
                _iTemplateID = value;
                OnPropertyChanged("TemplateID");
            }
        }

        [DataMember]
        public byte[] BackGroundImage
        {
            get { return _BackGroundImage; }
            set
            {
                _BackGroundImage = value;
                OnPropertyChanged("BackGroundImage");
            }
        }

        [DataMember]
        public int ButtonType
        {
            get { return _iButtonType; }
            set
            {
                _iButtonType = value;
                OnPropertyChanged("ButtonType");
            }
        }

        [DataMember]
        public int ItemType
        {
            get { return _iItemType; }
            set
            {
                _iItemType = value;
                OnPropertyChanged("ItemType");
            }
        }

        [DataMember]
        public bool DisplayImage
        {
            get { return _iDisplayImage; }
            set
            {
                _iDisplayImage = value;
                OnPropertyChanged("DisplayImage");
            }
        }

        /// <summary>
        /// Because DisplayName is a short, an int must be cast explicitly before it is assigned
        /// here, and only values from -32768 to 32767 fit.
        /// </summary>
        [DataMember]
        public short DisplayName
        {
            get { return _iDisplayName; }
            set
            {
                _iDisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        [DataMember]
        public bool DisplayRate
        {
            get { return _iDisplayRate; }
            set
            {
                _iDisplayRate = value;
                OnPropertyChanged("DisplayRate");
            }
        }

        [DataMember]
        public bool DisplayQuantity
        {
            get { return _iDisplayQuantity; }
            set
            {
                _iDisplayQuantity = value;
                OnPropertyChanged("DisplayQuantity");
            }
        }

        /// <summary>
        /// Unlike the setters above it, this one raises no PropertyChanged.
        /// </summary>
        [DataMember]
        public int TreeID
        {
            get { return _iTreeID; }
            set
            {
                _iTreeID = value;
            }
        }

        /// <summary>
        /// Assigning a new list raises PropertyChanged, but adding items to or removing them from
        /// the current List&lt;T&gt; does not, because List&lt;T&gt; sends no change notification.
        /// </summary>
        [DataMember]
        public List<CustDefLeftPanelBody> CustDefLeftPanelBodyDetails
        {
            get { return _lCustDefLeftPanelBodyDetails; }
            set
            {
                _lCustDefLeftPanelBodyDetails = value;
                OnPropertyChanged("CustDefLeftPanelBodyDetails");
            }
        }

        /// <summary>
        /// The member is serialized as LayoutExportImport even though its backing field is
        /// _lCustLayout; the setter raises no PropertyChanged.
        /// </summary>
        [DataMember]
        public List<CustLayout> LayoutExportImport
        {
            get { return _lCustLayout; }
            set
            {
                _lCustLayout = value;
            }
        }

        /// <summary>
        /// These are auto-properties with no change notification; ShowAllProducts starts as false.
        /// </summary>
        [DataMember]
        public bool ShowAllProducts { get; set; }
        [DataMember]
        public GroupHeaderPanelDisplay GroupHeaderDisplayType { get; set; }

        #endregion Public Properties

    }
}
