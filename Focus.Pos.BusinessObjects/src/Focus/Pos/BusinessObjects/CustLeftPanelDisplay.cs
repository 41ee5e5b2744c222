/*
 * A flat, serializable record of display data: identity and ordering numbers, a module function id
 * and name, a hot key and character, three captions, style and colour values, an optional
 * background image, grid layout values and paging counts. Most properties wrap a private field,
 * and their setters raise PropertyChanged with the property's own name through OnPropertyChanged,
 * so a bound view refreshes one property at a time. The two colour integers are auto-properties
 * and raise nothing. Every public property carries DataMember, so a DataContractSerializer round
 * trip keeps all of them, while the Serializable attribute lets binary formatters copy the private
 * fields directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustLeftPanelDisplay : INotifyPropertyChanged
    {

        /// <summary>
        /// The event args are built before the null check, so they are allocated even when nothing
        /// listens; with no subscriber the call simply returns. Every notifying setter in this
        /// class goes through here, so a derived type that overrides it sees each change, and the
        /// sender passed is always this instance.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            if (this.PropertyChanged != null)
                this.PropertyChanged((Object)this, e);
        }

        /// <summary>
        /// The field: target applies NonSerialized to the compiler-generated delegate field, so
        /// binary serialization leaves subscribers out of the copied graph and a deserialized
        /// object starts with no listeners; DataContractSerializer ignores the event because it has
        /// no DataMember.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// DebuggerBrowsable Never hides the backing field in debugger windows so only the property
        /// shows; the same attribute repeats on every backing field below.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iID;
        /// <summary>
        /// DataContractSerializer reads and writes through this property, so on deserialization the
        /// setter runs and raises PropertyChanged, which does nothing then because no handler has
        /// been attached yet.
        /// </summary>
        [DataMember()]
        public int ID
        {
            get { return _iID; }
            // The setter assigns and raises unconditionally, as every notifying setter here does:
            // assigning the value it already holds still raises PropertyChanged.
            set
            {
                _iID = value;
                OnPropertyChanged("ID");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iSerialNumber;
        [DataMember()]
        public int SerialNumber
        {
            get { return _iSerialNumber; }
            set
            {
                _iSerialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iModuleFunctionID;
        [DataMember()]
        public int ModuleFunctionID
        {
            get { return _iModuleFunctionID; }
            set
            {
                _iModuleFunctionID = value;
                OnPropertyChanged("ModuleFunctionID");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sModuleFunctionName;
        [DataMember()]
        public string ModuleFunctionName
        {
            get { return _sModuleFunctionName; }
            set
            {
                _sModuleFunctionName = value;
                OnPropertyChanged("ModuleFunctionName");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sHotKeyName;
        [DataMember()]
        public string HotKeyName
        {
            get { return _sHotKeyName; }
            set
            {
                _sHotKeyName = value;
                OnPropertyChanged("HotKeyName");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sCharacter;
        [DataMember()]
        public string Character
        {
            get { return _sCharacter; }
            set
            {
                _sCharacter = value;
                OnPropertyChanged("Character");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sCaption1;
        [DataMember()]
        public string Caption1
        {
            get { return _sCaption1; }
            set
            {
                _sCaption1 = value;
                OnPropertyChanged("Caption1");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sCaption2;
        [DataMember()]
        public string Caption2
        {
            get { return _sCaption2; }
            set
            {
                _sCaption2 = value;
                OnPropertyChanged("Caption2");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sCaption3;
        [DataMember()]
        public string Caption3
        {
            get { return _sCaption3; }
            set
            {
                _sCaption3 = value;
                OnPropertyChanged("Caption3");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sFontStyle;
        [DataMember()]
        public string FontStyle
        {
            get { return _sFontStyle; }
            set
            {
                _sFontStyle = value;
                OnPropertyChanged("FontStyle");
            }
        }

        /// <summary>
        /// BackgroundColorVal and ForeColor are auto-properties, so changing them raises no
        /// PropertyChanged and a bound view does not refresh on its own. BackgroundColorVal is
        /// stored separately from the string BackgroundColor below, and nothing here keeps the two
        /// in step.
        /// </summary>
        [DataMember()]
        public int BackgroundColorVal { get; set; }

        [DataMember()]
        public int ForeColor { get; set; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _sBackgroundColor;
        [DataMember()]
        public string BackgroundColor
        {
            get { return _sBackgroundColor; }
            set
            {
                _sBackgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// The array is stored by reference, not copied: changing its bytes after assigning it
        /// alters this object's image without raising PropertyChanged.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        byte[] _BackGroundImage;
        [DataMember()]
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
        /// LayoutType is backed by _iType, so the field and property names differ; bindings match
        /// the property name passed to OnPropertyChanged, not the field name.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iType;
        [DataMember()]
        public int LayoutType
        {
            get { return _iType; }
            set
            {
                _iType = value;
                OnPropertyChanged("LayoutType");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iColumns;
        [DataMember()]
        public int LayoutColumns
        {
            get { return _iColumns; }
            set
            {
                _iColumns = value;
                OnPropertyChanged("LayoutColumns");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iRows;
        [DataMember()]
        public int LayoutRows
        {
            get { return _iRows; }
            set
            {
                _iRows = value;
                OnPropertyChanged("LayoutRows");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iRowID;
        /// <summary>
        /// RowID, RowCount and TotalRecCount are stored as given, with no range check; nothing here
        /// keeps RowID within RowCount or RowCount at or below TotalRecCount.
        /// </summary>
        [DataMember()]
        public int RowID
        {
            get { return _iRowID; }
            set
            {
                _iRowID = value;
                OnPropertyChanged("RowID");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iRowCount;
        [DataMember()]
        public int RowCount
        {
            get { return _iRowCount; }
            set
            {
                _iRowCount = value;
                OnPropertyChanged("RowCount");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        int _iTotalRecCount;
        [DataMember()]
        public int TotalRecCount
        {
            get { return _iTotalRecCount; }
            set
            {
                _iTotalRecCount = value;
                OnPropertyChanged("TotalRecCount");
            }
        }
    }
}
