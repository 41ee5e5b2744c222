/*
 * A serializable data contract for a named layout that holds a type code and a column and row
 * count. Each property setter stores its value and then raises PropertyChanged through
 * OnPropertyChanged, and every property is a DataMember.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
 /// <summary>
 /// Main properties of Layout.
 /// </summary>
 [Serializable]
 [DataContract]
 public class CustLayout : INotifyPropertyChanged
 {
     #region Variable declarations
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iID;
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private string _sName;
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iType;
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iColumns;
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     private int _iRows;
     #endregion

     #region Event

     /// <summary>
     /// Invokes any subscribed handlers synchronously with the given name. If there are no
     /// subscribers, nothing happens beyond creating the arguments.
     /// </summary>
     protected virtual void OnPropertyChanged(string propertyName)
     {
         System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
         if (PropertyChanged != null)
             PropertyChanged(this, e);
     }
     public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
     #endregion
     #region Public properties

     [DataMember]
    public int ID
    {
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
    public string Name
    {
        set
        {
            _sName = value;
            OnPropertyChanged("Name");
        }
        get
        {
            return _sName;
        }
    }

     [DataMember]
    public int Type
    {
        set
        {
            _iType = value;
            OnPropertyChanged("Type");
        }
        get
        {
            return _iType;
        }
    }

     [DataMember]
    public int Columns
    {
        set
        {
            _iColumns = value;
            OnPropertyChanged("Columns");
        }
        get
        {
            return _iColumns;
        }
    }

     [DataMember]
    public int Rows
    {
        set
        {
            _iRows = value;
            OnPropertyChanged("Rows");
        }
        get
        {
            return _iRows;
        }
    }

     /// <summary>
     /// Writes the backing fields directly, so no PropertyChanged is raised during construction,
     /// and ID stays 0 until it is set.
     /// </summary>
     public CustLayout(string sName, int iType, int iColumns, int iRows)
     {
         _sName = sName;
         _iType = iType;
         _iColumns = iColumns;
         _iRows = iRows;
     }

     /// <summary>
     /// Leaves Name null and ID, Type, Columns and Rows at 0.
     /// </summary>
     public CustLayout()
     {
     }
     #endregion
 }

}
