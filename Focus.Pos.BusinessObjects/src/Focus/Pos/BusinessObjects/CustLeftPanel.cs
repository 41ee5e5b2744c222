/*
 * Holds the settings of one panel item: ids, captions, hotkey, font style, colours, background
 * image and order-type exclusions. It is exchanged through data-contract and binary serialization
 * and observed by views through INotifyPropertyChanged. Most setters store the value and then
 * raise PropertyChanged with the property's name. BackgroundColorVal, ForeColor and
 * DonotDisplayInOrderType change silently. The full constructor fills the fields directly without
 * events. Views learn only of changes made after they subscribe.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace Focus.Pos.BusinessObjects
{
 /// <summary>
 /// Main properties of Left panel.
 /// </summary>
 [Serializable]
 [DataContract]
 public class CustLeftPanel : INotifyPropertyChanged
 {
     #region Variable declarations

     /// <summary>
     /// Each backing field is hidden from debugger windows so that only its property shows. The
     /// field names play no part in data-contract output, because [DataMember] sits on the
     /// properties.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iTemplateID;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iBottomPanelID;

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
     private int _iBackgroundColorVal;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sBackgroundColor;

     /// <summary>
     /// Holds raw image bytes as an array reference, so the array can be shared with whoever set or
     /// read it.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private byte[] _BackGroundImage;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _BackgroundImageStr;

     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _DonotDisplayInOrderTypes;

     #endregion
     #region Event
     /// <summary>
     /// Does nothing when no view has subscribed. The name passed must equal the property name for
     /// bindings to refresh.
     /// </summary>
     protected virtual void OnPropertyChanged(string propertyName)
     {
         // The event arguments are allocated on every call, even when nothing has subscribed and
         // they are then dropped.
         System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
         if (PropertyChanged != null)
             PropertyChanged(this, e);
     }
     /// <summary>
     /// Applies [NonSerialized] to the compiler-made backing field of the event. Binary
     /// serialization then skips subscribers, so views and other listeners are not pulled into the
     /// serialized graph. After binary deserialization the event starts with no subscribers.
     /// </summary>
     [field: NonSerialized]
     public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
     #endregion
     #region Public properties

     /// <summary>
     /// Because [DataMember] is on the property, DataContractSerializer writes through this setter
     /// when reading a stream. On a freshly deserialized object PropertyChanged has no subscribers
     /// yet, so those assignments raise nothing.
     /// </summary>
     [DataMember]
    public int ID
    {
        // No equality check guards the notification. Assigning the same value, such as setting ID
        // to 5 twice, raises PropertyChanged both times, and bound views refresh each time.
        set
        {
            _iID = value;
            OnPropertyChanged("ID");
        }
        get
        {
            return _iID;
        }
    }

     [DataMember]
    public int TemplateID
    {
        set
        {
            _iTemplateID = value;
            OnPropertyChanged("TemplateID");
        }
        get
        {
            return _iTemplateID;
        }
    }

     [DataMember]
    public int BottomPanelID
    {
        set
        {
            _iBottomPanelID = value;
            OnPropertyChanged("BottomPanelID");
        }
        get
        {
            return _iBottomPanelID;
        }
    }

     [DataMember]
    public int SerialNumber
    {
        set
        {
            _iSerialNumber = value;
            OnPropertyChanged("SerialNumber");
        }
        get
        {
            return _iSerialNumber;
        }
    }

     [DataMember]
    public int ModuleFunctionID
    {
        set
        {
            _iModuleFunctionID = value;
            OnPropertyChanged("ModuleFunctionID");
        }
        get
        {
            return _iModuleFunctionID;
        }
    }

     /// <summary>
     /// Stored independently of ModuleFunctionID. Setting the id does not look up or change this
     /// name, and setting the name does not change the id.
     /// </summary>
     [DataMember]
    public string ModuleFunctionName
    {
        set
        {
            _sModuleFunctionName = value;
            OnPropertyChanged("ModuleFunctionName");
        }
        get
        {
            return _sModuleFunctionName;
        }
    }

     /// <summary>
     /// HotKeyID and HotKeyName are kept as separate members, like the module function pair. No
     /// code here resolves one from the other, so callers must set both to keep them matching.
     /// </summary>
     [DataMember]
    public int HotKeyID
    {
        set
        {
            _iHotKeyID = value;
            OnPropertyChanged("HotKeyID");
        }
        get
        {
            return _iHotKeyID;
        }
    }

     [DataMember]
    public string HotKeyName
    {
        set
        {
            _sHotKeyName = value;
            OnPropertyChanged("HotKeyName");
        }
        get
        {
            return _sHotKeyName;
        }
    }

     [DataMember]
    public string Character
    {
        set
        {
            _sCharacter = value;
            OnPropertyChanged("Character");
        }
        get
        {
            return _sCharacter;
        }
    }

    /// <summary>
    /// Caption1 to Caption3 are three independent strings with identical setter logic. Each raises
    /// a notification under its own name only, so changing Caption2 does not refresh bindings on
    /// Caption1 or Caption3.
    /// </summary>
    [DataMember]
    public string Caption1
    {
        set
        {
            _sCaption1 = value;
            OnPropertyChanged("Caption1");
        }
        get
        {
            return _sCaption1;
        }
    }

     [DataMember]
    public string Caption2
    {
        set
        {
            _sCaption2 = value;
            OnPropertyChanged("Caption2");
        }
        get
        {
            return _sCaption2;
        }
    }

    [DataMember]
    public string Caption3
    {
        set
        {
            _sCaption3 = value;
            OnPropertyChanged("Caption3");
        }
        get
        {
            return _sCaption3;
        }
    }

     /// <summary>
     /// The style is kept as a plain string. Nothing in this class parses or checks it, so any
     /// text, null included, is accepted and passed on as is.
     /// </summary>
     [DataMember]
    public string FontStyle
    {
        set
        {
            _sFontStyle = value;
            OnPropertyChanged("FontStyle");
        }
        get
        {
            return _sFontStyle;
        }
    }

     /// <summary>
     /// This setter raises no PropertyChanged, unlike BackgroundColor below. The number and the
     /// string are stored separately, and nothing here keeps the two colour members in agreement.
     /// </summary>
     [DataMember]
    public int BackgroundColorVal
    {
        set
        {
            _iBackgroundColorVal = value;
        }
        get
        {
            return _iBackgroundColorVal;
        }
    }
    
     /// <summary>
     /// The colour as a string. Setting it raises PropertyChanged("BackgroundColor") only. Views
     /// bound to BackgroundColorVal are not told.
     /// </summary>
     [DataMember]
    public string BackgroundColor
    {
        set
        {
            _sBackgroundColor = value;
            OnPropertyChanged("BackgroundColor");
        }
        get
        {
            return _sBackgroundColor;
        }
    }

     /// <summary>
     /// The setter stores the given reference, not a copy. Assigning a new array raises
     /// PropertyChanged, but changing bytes inside the current array raises nothing.
     /// </summary>
     [DataMember]
    public byte[] BackGroundImage
    {
        set
        {
            _BackGroundImage = value;
            OnPropertyChanged("BackGroundImage");
        }
        // Returns the stored array itself. A caller that edits the returned bytes changes this
        // panel's image directly, with no notification.
        get
        {
            return _BackGroundImage;
        }
    }


    /// <summary>
    /// Stored apart from BackGroundImage. Setting one neither updates nor clears the other.
    /// </summary>
    [DataMember]
    public string BackgroundImageStr
    {
        set
        {
            _BackgroundImageStr = value;
            OnPropertyChanged("BackgroundImageStr");
        }
        get
        {
            return _BackgroundImageStr;
        }
    }

    /// <summary>
    /// ForeColor and DonotDisplayInOrderType are auto-properties and raise no PropertyChanged.
    /// </summary>
    [DataMember]
    public int ForeColor { get; set; }

    [DataMember]
    public int DonotDisplayInOrderType { get; set; }

    /// <summary>
    /// Independent of the integer DonotDisplayInOrderType above, and nothing here keeps the two
    /// consistent.
    /// </summary>
    [DataMember]
    public string DonotDisplayInOrderTypes
    {
        set
        {
            _DonotDisplayInOrderTypes = value;
            OnPropertyChanged("DonotDisplayInOrderTypes");
        }
        get
        {
            return _DonotDisplayInOrderTypes;
        }
    }

  
     /// <summary>
     /// Constructor.
     /// </summary>
    public CustLeftPanel(int iTemplateID, int iBottomPanelID, int iModuleFunctionID, string sModuleFunctionName, int iHotKeyID, string sHotKeyName, string sCharacter, string sCaption1, string sCaption2, string sCaption3, string sFontStyle, int iColorVal, string sBackgroundColor, byte[] BgImage)
    {
        // Fields are assigned directly, so no PropertyChanged is raised. ID, SerialNumber and
        // ForeColor stay 0, and BackgroundImageStr and DonotDisplayInOrderTypes stay null until
        // set. iColorVal goes to BackgroundColorVal.
        _iTemplateID = iTemplateID;
        // The constructor parameter order differs from the property declaration order only in its
        // names. For example, iColorVal fills BackgroundColorVal and BgImage fills
        // BackGroundImage, so mismatched positional arguments of the same type would be silently
        // accepted.
        _iBottomPanelID = iBottomPanelID;
        _iModuleFunctionID = iModuleFunctionID;
        _sModuleFunctionName = sModuleFunctionName;
        _iHotKeyID = iHotKeyID;
        _sHotKeyName = sHotKeyName;
        _sCharacter = sCharacter;
        _sCaption1 = sCaption1;
        _sCaption2 = sCaption2;
        _sCaption3 = sCaption3;
        _sFontStyle = sFontStyle;
        _iBackgroundColorVal = iColorVal;
        _sBackgroundColor = sBackgroundColor;
        // Keeps the caller's array reference, so later edits to that array show up in this panel.
        _BackGroundImage = BgImage;
    }

    /// <summary>
    /// Leaves every member at its default. DataContractSerializer skips constructors, so
    /// deserialized panels also start from defaults for any member missing from the stream.
    /// </summary>
    public CustLeftPanel()
    {
    }
     #endregion
 }
}
