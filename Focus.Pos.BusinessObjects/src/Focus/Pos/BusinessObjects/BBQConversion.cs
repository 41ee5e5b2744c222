/*
 * BBQConversion holds a document header (id, document number, date and time) and a list of
 * BBQConversionBody lines. Each line pairs an input product with an output product and carries
 * quantities, wastage and shortage. Both classes only carry data and are marked for binary and
 * data-contract serialization; in the data contract only the [DataMember] properties travel. The
 * body class raises property-change notifications for most of its editable fields, while its id
 * fields change silently. Neither class validates, converts or keeps any two of its values in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.Extensions;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class BBQConversion
    {
        /// <summary>
        /// Backing fields are hidden from the debugger's variable view so only the properties show.
        /// Binary serialization under [Serializable] still writes these fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iId = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _sDocumentNumber;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime _dtDate = DateTime.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime _dtTime = DateTime.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iTimeInt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iDateInt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<BBQConversionBody> _lstBBQBody;

        [DataMember]
        public int Id { get { return _iId; } set { _iId = value; } }

        [DataMember]
        public string DocumentNumber { get { return _sDocumentNumber; } set { _sDocumentNumber = value; } }

        /// <summary>
        /// DateInt and Date, like TimeInt and Time below, are stored independently and setting one
        /// never updates the other. Code that fills a header must set every form it later reads.
        /// </summary>
        [DataMember]
        public int DateInt { get { return _iDateInt; } set { _iDateInt = value; } }

        [DataMember]
        public DateTime Date { get { return _dtDate; } set { _dtDate = value; } }

        [DataMember]
        public int TimeInt { get { return _iTimeInt; } set { _iTimeInt = value; } }

        [DataMember]
        public DateTime Time { get { return _dtTime; } set { _dtTime = value; } }

        /// <summary>
        /// Null until assigned, because the class never creates a list, so readers must check for
        /// null before iterating.
        /// </summary>
        [DataMember]
        public List<BBQConversionBody> BBQBodyList { get { return _lstBBQBody; } set { _lstBBQBody = value; } }
    }

    /// <summary>
    /// Every setter except those of Id, iBBQHeaderId, ProductBodyId, OutputProductBodyId and
    /// SSBodyId calls OnPropertyChanged after storing the value. It does this without comparing the
    /// old and new value, so a bound view refreshes on each assignment, even a repeated one.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BBQConversionBody: NotifyPropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iBBQHeaderId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iProductId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _sProductName;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iOutputProductId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _sOutputProductname;

        /// <summary>
        /// This field is a decimal, like Wastage and ShortageQty, whereas Quantity and
        /// OutputQuantity hold whole numbers only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _iConvertedQuantity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iOutputQuantity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iQuantity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _dWastage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iOutputProductBodyId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iProductBodyId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _ProductPostingType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _sProductAlias;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _sOutputProductAlias;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _dShortageQty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _SSBodyId;


        [DataMember]
        public int Id { get { return _iId; } set { _iId = value; } }
        /// <summary>
        /// A plain int with no notification; nothing in these classes copies BBQConversion.Id into
        /// it.
        /// </summary>
        [DataMember]
        public int iBBQHeaderId { get { return _iBBQHeaderId; } set { _iBBQHeaderId = value; } }

        /// <summary>
        /// The string passed to OnPropertyChanged must match the property name exactly, including
        /// the lowercase n in OutputProductname. Renaming a property therefore means changing its
        /// string as well, or listeners stop seeing the change.
        /// </summary>
        [DataMember]
        public int ProductId { get { return _iProductId; } set { _iProductId = value; OnPropertyChanged("ProductId"); } }

        [DataMember]
        public string ProductName { get { return _sProductName; } set { _sProductName = value; OnPropertyChanged("ProductName"); } }

        [DataMember]
        public int OutputProductId { get { return _iOutputProductId; } set { _iOutputProductId = value; OnPropertyChanged("OutputProductId"); } }

        [DataMember]
        public string OutputProductname { get { return _sOutputProductname; } set { _sOutputProductname = value; OnPropertyChanged("OutputProductname"); } }

        [DataMember]
        public int Quantity { get { return _iQuantity; } set { _iQuantity = value; OnPropertyChanged("Quantity"); } }

        [DataMember]
        public decimal ConvertedQuantity { get { return _iConvertedQuantity; } set { _iConvertedQuantity = value; OnPropertyChanged("ConvertedQuantity"); } }

        [DataMember]
        public int OutputQuantity { get { return _iOutputQuantity; } set { _iOutputQuantity = value; OnPropertyChanged("OutputQuantity"); } }

        [DataMember]
        public decimal Wastage { get { return _dWastage; } set { _dWastage = value; OnPropertyChanged("Wastage"); } }

        [DataMember]
        public bool ProductPostingType { get { return _ProductPostingType; } set { _ProductPostingType = value; OnPropertyChanged("ProductPostingType"); } }

        [DataMember]
        public int ProductBodyId { get { return _iProductBodyId; } set { _iProductBodyId = value; } }

        [DataMember]
        public int OutputProductBodyId { get { return _iOutputProductBodyId; } set { _iOutputProductBodyId = value; } }

        [DataMember]
        public string ProductAlias { get { return _sProductAlias; } set { _sProductAlias = value; OnPropertyChanged("ProductAlias"); } }
        [DataMember]
        public string OutputProductAlias { get { return _sOutputProductAlias; } set { _sOutputProductAlias = value; OnPropertyChanged("OutputProductAlias"); } }

        [DataMember]
        public decimal ShortageQty { get { return _dShortageQty; } set { _dShortageQty = value; OnPropertyChanged("ShortageQty"); } }

        [DataMember]
        public int SSBodyId { get { return _SSBodyId; } set { _SSBodyId = value; } }

    }
}
