/*
 * Describes a POS template as a serializable data-contract object: identity, name, shift, grid
 * size, display and weighing-scale settings, plus POS mobile data such as the default left panel
 * and counter employee. It declares its own PropertyChanged event and raiser instead of inheriting
 * one. Only ID, Name and ShiftID raise that event, and every auto-property only stores its value.
 * Derives from SyncBase.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustTemplate : SyncBase
    {
        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Builds the event arguments and invokes the handlers only when something has subscribed;
        /// with no subscribers a set does nothing beyond storing the value. Virtual, so a subclass
        /// can change how notifications go out.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Not a DataMember, so subscribers are not part of the data contract and an instance
        /// rebuilt by the data-contract serializer starts with none.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Public Constructor
        /// <summary>
        /// Assigns the backing field directly, so no change notification is raised for the initial
        /// name.
        /// </summary>
        public CustTemplate(string sName)
        {
            _sName = sName;
        }
        public CustTemplate()
        {
        }
        #endregion

        #region Public Properties
        [DataMember]
        public int ID
        {
            get
            {
                return _iID;
            }
            set
            {
                _iID = value;
                OnPropertyChanged("ID");
            }

        }

        [DataMember]
        public string Name
        {
            get
            {
                return _sName;
            }
            set
            {
                _sName = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember]
        public int ShiftID
        {
            get
            {
                return ishift;
            }
            set
            {
                ishift = value;
                OnPropertyChanged("ShiftID");
            }
        }
        #endregion
        [DataMember]
        public bool IsCounterPoleDisplay
        {
            get;
            set;
        }
        #region POS Mobile

        [DataMember]
        public CustDefLeftPanel PosSyncDefaultLeftPanel
        {
            get;
            set;
        }

        [DataMember]
        public EmployeeRecord CounterEmployee
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an unset module type (null) stays distinct from zero.
        /// </summary>
        [DataMember]
        public Nullable<short> ModuleType
        {
            get;
            set;
        }
        /// <summary>
        /// Column and row counts are plain ints with no range check, and both default to zero.
        /// </summary>
        [DataMember]
        public int ColumnsInTemplate
        {
            get;
            set;
        }
        [DataMember]
        public int RowsInTemplate
        {
            get;
            set;
        }

        [DataMember]
        public bool ShowAllProducts
        {
            get;
            set;
        }

        [DataMember]
        public bool CheckTaxCodeExist
        {
            get;
            set;
        }

        [DataMember]
        public bool CheckCanotChangeUnitExist
        {
            get;
            set;
        }
        #endregion

        [DataMember]
        public string Caption
        {
            get;
            set;
        }
        /// <summary>
        /// Raw image bytes, null unless a caller assigns them.
        /// </summary>
        [DataMember]
        public byte[] BackGroundImage
        {
            get;
            set;
        }

        [DataMember]
        public bool DisplayName
        {
            get;
            set;
        }

        [DataMember]
        public GroupHeaderPanelDisplay GroupHeaderDisplayType
        {
            get;
            set;
        }
        [DataMember]
        public bool WeighingScaleEnabled
        {
            get;
            set;
        }
        [DataMember]
        public WeighingScaleSettings WeighingScaleSettings
        {
            get;
            set;
        }
        #region Member Variables
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int ishift;
        #endregion
    }
}
