/*
 * Holds one bottom-panel button entry: template, layout and button identifiers, caption text, font
 * style, colours and a background image, exchanged as a data contract. Most properties store a
 * private field and then call OnPropertyChanged with their own name, so bound views see each
 * change. The parameterized constructor writes the fields directly and so raises no events.
 * ToString builds a multi-line text dump of selected values.
 */
namespace Focus.Pos.BusinessObjects
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Text;
    using Focus.Common.DataStructs;

    /// <summary>
    /// With both attributes the class can go through field-based serialization and
    /// DataContractSerializer; for the latter, only members marked [DataMember] are written.
    /// </summary>
    [Serializable, DataContract]
    public class CustBottomPanel : INotifyPropertyChanged
    {
        #region Private Variables

        /// <summary>
        /// DebuggerBrowsable Never hides each backing field from debugger windows, leaving the
        /// public properties as the visible view of the state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTemplateID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iLayoutID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sLayoutName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iButtonID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sButton;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sButtonName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sFontStyle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] _BackGroundImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iButtonTypeId;

        #endregion

        #region Constructor

        /// <summary>
        /// Copies the eight arguments straight into the backing fields, bypassing the setters, so
        /// no PropertyChanged fires during construction. ID, ButtonTypeId and the auto-properties
        /// keep their defaults (0 or null). BgImage is stored as the same array reference, so later
        /// changes to that array show through BackGroundImage.
        /// </summary>
        public CustBottomPanel(
            int iTemplateID,
            int iLayoutID,
            string sLayoutName,
            int iButtonID,
            string sButton,
            string sButtonName,
            string sFontStyle,
            byte[] BgImage
            )
        {
            this._iTemplateID = iTemplateID;
            this._iLayoutID = iLayoutID;
            this._sLayoutName = sLayoutName;
            this._iButtonID = iButtonID;
            this._sButton = sButton;
            this._sButtonName = sButtonName;
            this._sFontStyle = sFontStyle;
            this._BackGroundImage = BgImage;

        }

        /// <summary>
        /// Leaves every field at its default so a caller can fill the instance through the property
        /// setters.
        /// </summary>
        public CustBottomPanel()
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached;
        /// with none the call does nothing. It is virtual so a derived class can extend or replace
        /// notification.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each backed property below stores the value and then notifies with its own name as a
        /// string literal, so renaming a property means changing that literal to match, or
        /// listeners will keep watching the old name.
        /// </summary>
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
        public string LayoutName
        {
            get { return _sLayoutName; }
            set
            {
                _sLayoutName = value;
                OnPropertyChanged("LayoutName");
            }
        }

        [DataMember]
        public int ButtonID
        {
            get { return _iButtonID; }
            set
            {
                _iButtonID = value;
                OnPropertyChanged("ButtonID");
            }
        }

        [DataMember]
        public string Button
        {
            get { return _sButton; }
            set
            {
                _sButton = value;
                OnPropertyChanged("Button");
            }
        }

        [DataMember]
        public string ButtonName
        {
            get { return _sButtonName; }
            set
            {
                _sButtonName = value;
                OnPropertyChanged("ButtonName");
            }
        }

        /// <summary>
        /// Character is an auto-property, so setting it raises no PropertyChanged; the same holds
        /// for BackgroundColorVal, BackgroundColor, ForeColor and BackgroundImageStr below.
        /// </summary>
        [DataMember]
        public string Character { get; set; }

        [DataMember]
        public string FontStyle
        {
            get { return _sFontStyle; }
            set
            {
                _sFontStyle = value;
                OnPropertyChanged("FontStyle");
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

        /// <summary>
        /// This setter only stores the value and does not call OnPropertyChanged, so listeners are
        /// not told when ButtonTypeId changes.
        /// </summary>
        [DataMember]
        public int ButtonTypeId
        {
            get { return _iButtonTypeId; }
            set
            {
                _iButtonTypeId = value;
            }
        }

        /// <summary>
        /// BackgroundColorVal (int) and BackgroundColor (string) are separate values; nothing in
        /// this class keeps them in step.
        /// </summary>
        [DataMember]
        public int BackgroundColorVal { get; set; }

        [DataMember]
        public string BackgroundColor { get; set; }

        [DataMember]
        public int ForeColor { get; set; }

        [DataMember]
        public string BackgroundImageStr { get; set; }
        
        #endregion
        /// <summary>
        /// Writes one line per value in the form "Name :: value", e.g. "LayoutID :: 3". A null
        /// string concatenates as empty text, and the byte array prints as its type name
        /// "System.Byte[]" rather than its contents, or as empty text when null. ID, TemplateID,
        /// LayoutName, Button, BackgroundColor, ForeColor and BackgroundImageStr are not written.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("LayoutID :: " + this.LayoutID);
            builder.AppendLine("ButtonID :: " + this.ButtonID);
            builder.AppendLine("ButtonName :: " + this.ButtonName);
            builder.AppendLine("FontStyle :: " + this.FontStyle);
            builder.AppendLine("BackGroundImage :: " + this.BackGroundImage);
            builder.AppendLine("ButtonTypeId :: " + this.ButtonTypeId);
            builder.AppendLine("BackgroundColorVal :: " + this.BackgroundColorVal);
            builder.AppendLine("Character :: " + this.Character);
            return builder.ToString();
        }

    }  
}
