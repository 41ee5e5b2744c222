/*
 * Describes one row of a left-panel definition: a header id, a product id and a parent id held as
 * strings, a serial number, the module function and hot key it refers to, a character, three
 * captions, a font style and a background image. CustDefLeftPanel holds rows of this type in its
 * CustDefLeftPanelBodyDetails list. Setters store the field and then raise PropertyChanged with
 * the property name; TreeId and BackGroundImgStr are the exceptions. The three constructors fill
 * the function, hot key and display values, or only the image, or nothing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Marked for field-based serialization and for DataContractSerializer; for the latter, only
    /// [DataMember] members are written.
    /// </summary>
    [Serializable, DataContract]
    public class CustDefLeftPanelBody : INotifyPropertyChanged
    {
        #region Private Variables

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iBodyID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iLeftPanelHeaderID;
        /// <summary>
        /// Despite the _i prefix, the product and parent ids are strings, so they start as null
        /// rather than 0 and compare as text, which makes "10" and "010" different ids.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iProductID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _iParentID;
        /// <summary>
        /// SerialNumber is a plain int; nothing in this class checks that it is unique or in
        /// sequence.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSerialNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iModuleFunctionID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sModuleFunctionName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iHotKeyID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sHotKeyName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCharacter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCaption1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCaption2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sCaption3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sFontStyle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] _BackGroundImage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTreeId;

        #endregion Private Variables

        #region Methods

        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached; with no
        /// subscribers the call does nothing.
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


        #region Properties
        /// <summary>
        /// BackGroundImgStr is an auto-property: it raises no PropertyChanged and is never derived
        /// from BackGroundImage or written back to it.
        /// </summary>
        [DataMember]
        public string BackGroundImgStr { get; set; }
        #endregion
        #region Events

        /// <summary>
        /// Event to register for receiveing notifications when values of the properties of this entity are changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Public Properties

        [DataMember]
        public int BodyID
        {
            get { return _iBodyID; }
            set
            {
                _iBodyID = value;
                OnPropertyChanged("BodyID");
            }
        }

        /// <summary>
        /// No constructor sets LeftPanelHeaderID, so it stays 0 until assigned; the same is true of
        /// BodyID, ProductID, ParentID, SerialNumber and TreeId.
        /// </summary>
        [DataMember]
        public int LeftPanelHeaderID
        {
            get { return _iLeftPanelHeaderID; }
            set
            {
                _iLeftPanelHeaderID = value;
                OnPropertyChanged("LeftPanelHeaderID");
            }
        }

        [DataMember]
        public string ProductID
        {
            get { return _iProductID; }
            set
            {
                _iProductID = value;
                OnPropertyChanged("ProductID");
            }
        }

        [DataMember]
        public string ParentID
        {
            get { return _iParentID; }
            set
            {
                _iParentID = value;
                OnPropertyChanged("ParentID");
            }
        }

        [DataMember]
        public int SerialNumber
        {
            get { return _iSerialNumber; }
            set
            {
                _iSerialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        [DataMember]
        public int ModuleFunctionID
        {
            get { return _iModuleFunctionID; }
            set
            {
                _iModuleFunctionID = value;
                OnPropertyChanged("ModuleFunctionID");
            }
        }

        [DataMember]
        public string ModuleFunctionName
        {
            get { return _sModuleFunctionName; }
            set
            {
                _sModuleFunctionName = value;
                OnPropertyChanged("ModuleFunctionName");
            }
        }

        [DataMember]
        public int HotKeyID
        {
            get { return _iHotKeyID; }
            set
            {
                _iHotKeyID = value;
                OnPropertyChanged("HotKeyID");
            }
        }

        [DataMember]
        public string HotKeyName
        {
            get { return _sHotKeyName; }
            set
            {
                _sHotKeyName = value;
                OnPropertyChanged("HotKeyName");
            }
        }

        [DataMember]
        public string Character
        {
            get { return _sCharacter; }
            set
            {
                _sCharacter = value;
                OnPropertyChanged("Character");
            }
        }

        /// <summary>
        /// The three captions are stored independently, and any of them may be null.
        /// </summary>
        [DataMember]
        public string Caption1
        {
            get { return _sCaption1; }
            set
            {
                _sCaption1 = value;
                OnPropertyChanged("Caption1");
            }
        }

        [DataMember]
        public string Caption2
        {
            get { return _sCaption2; }
            set
            {
                _sCaption2 = value;
                OnPropertyChanged("Caption2");
            }
        }

        [DataMember]
        public string Caption3
        {
            get { return _sCaption3; }
            set
            {
                _sCaption3 = value;
                OnPropertyChanged("Caption3");
            }
        }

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
        /// This setter stores the value without notification, so a binding on TreeId will not
        /// refresh when it changes.
        /// </summary>
        [DataMember]
        public int TreeId
        {
            get { return _iTreeId; }
            set
            {
                _iTreeId = value;
            }
        }

        #endregion Public Properties
        #region Constructor
        /// <summary>
        /// Writes the function, hot key, character, caption, font and image fields directly, so no
        /// PropertyChanged fires. Example: new CustDefLeftPanelBody(5, "Pay", 0, null, "P", "Cash",
        /// null, null, "Bold", null) gives ModuleFunctionID 5, Caption1 "Cash", null Caption2 and
        /// Caption3, and a null BackGroundImage, while BodyID and LeftPanelHeaderID remain 0.
        /// </summary>
        public CustDefLeftPanelBody(int iModuleFunctionID,
                                    string sModuleFunctionName,
                                    int iHotKeyID,
                                    string sHotKeyName,
                                    string sCharacter,
                                    string sCaption1,
                                    string sCaption2,
                                    string sCaption3,
                                    string sFontStyle,
                                    byte[] BgImage
            )
        {
            this._iModuleFunctionID = iModuleFunctionID;
            this._sModuleFunctionName = sModuleFunctionName;
            this._iHotKeyID = iHotKeyID;
            this._sHotKeyName = sHotKeyName;
            this._sCharacter = sCharacter;
            this._sCaption1 = sCaption1;
            this._sCaption2 = sCaption2;
            this._sCaption3 = sCaption3;
            this._sFontStyle = sFontStyle;
            this._BackGroundImage = BgImage;
        }

        /// <summary>
        /// Sets only the background image, keeping the caller's array reference itself; every other
        /// field stays at its default.
        /// </summary>
        public CustDefLeftPanelBody(byte[] Image)
        {
            this._BackGroundImage = Image;
        }

        /// <summary>
        /// Creates an empty row so a caller can fill it through the setters.
        /// </summary>
        public CustDefLeftPanelBody()
        {

        }
        #endregion
    }


}
