/*
 * Holds one line of a sales return as a bindable data contract: product and set ids, names,
 * quantities, rate, five DefaultValue slots, gross and batch details. Backing fields are hidden
 * from the debugger, so debugger windows show the properties instead. Only ReturnedQuantity, Rate,
 * DefaultValue6 to DefaultValue10, BatchNo and BatchData raise change notification through
 * OnPropertyChanged; the other setters store silently, so bound views see those changes only when
 * they reread. No property is computed from another, and Gross is not derived from Rate and the
 * quantities here, so callers set each one.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Xml.Serialization;
using Focus.Transactions.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SalesReturnDetails: NotifyPropertyChangedBase
    {

        #region variables
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ProductId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SetId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ProductName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ProductCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _ActualQuantity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _ReturnedQuantity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _IndividualProdQuantity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _SetQuantity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _Rate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue6;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue7;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue8;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue9;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _iDefaultValue10;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _Gross;
        #endregion

        #region Properties
        [DataMember]
        public int ProductId
        {
            get { return _ProductId; }
            set { _ProductId = value; }
        }

        /// <summary>
        /// SetId and SetQuantity sit alongside ProductId and IndividualProdQuantity, with no rule
        /// here tying them together.
        /// </summary>
        [DataMember]
        public int SetId
        {
            get { return _SetId; }
            set { _SetId = value; }
        }

        [DataMember]
        public string ProductName
        {
            get { return _ProductName; }
            set { _ProductName = value; }
        }

        [DataMember]
        public string ProductCode
        {
            get { return _ProductCode; }
            set { _ProductCode = value; }
        }

        /// <summary>
        /// Nothing here limits ReturnedQuantity by ActualQuantity, and neither setter rejects
        /// negative values.
        /// </summary>
        [DataMember]
        public double ActualQuantity
        {
            get { return _ActualQuantity; }
            set { _ActualQuantity = value; }
        }
        [DataMember]
        public double ReturnedQuantity
        {
            get { return _ReturnedQuantity; }
            // Notification names are literal strings, so renaming a property needs the matching
            // string changed too, or bindings stop updating.
            set { _ReturnedQuantity = value; OnPropertyChanged("ReturnedQuantity"); }
        }
        [DataMember]
        public double IndividualProdQuantity
        {
            get { return _IndividualProdQuantity; }
            set { _IndividualProdQuantity = value; }
        }
        [DataMember]
        public double SetQuantity
        {
            get { return _SetQuantity; }
            set { _SetQuantity = value; }
        }
        [DataMember]
        public double Rate
        {
            get { return _Rate; }
            set { _Rate = value; OnPropertyChanged("Rate"); }
        }

        /// <summary>
        /// Besides the data contract, the XmlElement attribute makes XmlSerializer write this
        /// property as an element of type double; the same pairing repeats on DefaultValue7 to
        /// DefaultValue10.
        /// </summary>
        [DataMember]
        [System.Xml.Serialization.XmlElement(Type = typeof(double))]
        public double DefaultValue6
        {
            get { return _iDefaultValue6; }
            set { _iDefaultValue6 = value; OnPropertyChanged("DefaultValue6"); }
        }

        [DataMember]
        [System.Xml.Serialization.XmlElement(Type = typeof(double))]
        public double DefaultValue7
        {
            get { return _iDefaultValue7; }
            set { _iDefaultValue7 = value; OnPropertyChanged("DefaultValue7"); }
        }

        [DataMember]
        [System.Xml.Serialization.XmlElement(Type = typeof(double))]
        public double DefaultValue8
        {
            get { return _iDefaultValue8; }
            set { _iDefaultValue8 = value; OnPropertyChanged("DefaultValue8"); }
        }

        [DataMember]
        [System.Xml.Serialization.XmlElement(Type = typeof(double))]
        public double DefaultValue9
        {
            get { return _iDefaultValue9; }
            set { _iDefaultValue9 = value; OnPropertyChanged("DefaultValue9"); }
        }

        [DataMember]
        [System.Xml.Serialization.XmlElement(Type = typeof(double))]
        public double DefaultValue10
        {
            get { return _iDefaultValue10; }
            set { _iDefaultValue10 = value; OnPropertyChanged("DefaultValue10"); }
        }

        /// <summary>
        /// Setting Gross raises no notification, unlike Rate, so a view bound to it needs another
        /// trigger to refresh.
        /// </summary>
        [DataMember]
        public double Gross
        {
            get { return _Gross; }
            set { _Gross = value; }
        }

        /// <summary>
        /// BatchNo and BatchData carry no DataMember attribute, so DataContractSerializer leaves
        /// them out and they exist only on the local instance.
        /// </summary>
        public string BatchNo
        {
            get { return _BatchNo; }
            set { _BatchNo = value; OnPropertyChanged("BatchNo"); }
        }

        public BatchData BatchData
        {
            get { return _BatchData; }
            set { _BatchData = value; OnPropertyChanged("BatchData"); }
        }


        #endregion

        /// <summary>
        /// The empty-string initializer runs only when a constructor runs; DataContractSerializer
        /// creates instances without one, so after deserialization BatchNo starts as null.
        /// </summary>
        string _BatchNo = string.Empty;
        /// <summary>
        /// BatchData is null until a caller assigns it.
        /// </summary>
        BatchData _BatchData;
    }
}
