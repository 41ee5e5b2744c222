/*
 * Carries one credit sale record between layers and the UI: POS sale and credit note identifiers,
 * customer and account, amounts, audit fields and nested adjustment bodies. It derives from
 * NotifyPropertyChangedBase, but only Select, IsBillSelected and PaidAmount raise change
 * notifications, so a bound view refreshes only for those three; every other property is a plain
 * auto-property. Every public property is a DataMember, so all of them travel when the object goes
 * through the data contract serializer, while the private backing fields do not.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class CreditSaleHeader : NotifyPropertyChangedBase
    {
        [DataMember()]
        public int SerialNo { get; set; }

        /// <summary>
        /// Hidden from debugger variable windows so that only the Select property shows; the field
        /// itself is written and read through the property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _Select;
        [DataMember()]
        public bool Select
        {
            get
            {
                return _Select;
            }
            set
            {
                _Select = value;
                // The string must match the property name exactly, or bound views stop seeing
                // changes after a rename; the call runs on every assignment, even when the value
                // is unchanged.
                OnPropertyChanged("Select");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _IsBillSelected;
        [DataMember()]
        public bool IsBillSelected
        {
            get
            {
                return _IsBillSelected;
            }
            set
            {
                _IsBillSelected = value;
                // Same pattern as Select: the name string has to stay in step with the property
                // name.
                OnPropertyChanged("IsBillSelected");
            }
        }

        [DataMember()]
        public int Id { get; set; }

        [DataMember()]
        public string PosSaleVoucherNo { get; set; }

        [DataMember()]
        public string PosVoucherNoWithAmount { get; set; }

        [DataMember()]
        public long PosSaleTransId { get; set; }

        [DataMember()]
        public string CrNoteVoucherNo { get; set; }

        [DataMember()]
        public long CrNoteTransId { get; set; }

        [DataMember()]
        public decimal Amount { get; set; }

        [DataMember()]
        public decimal AdjustedAmount { get; set; }

        [DataMember()]
        public decimal CrSaleAmount { get; set; }

        [DataMember()]
        public decimal AmountToBePaid { get; set; }

        [DataMember()]
        public string CustomerName { get; set; }

        [DataMember()]
        public string CustomerCode { get; set; }
       
        [DataMember()]
        public AccountDetails AccountDetail { get; set; }

        [DataMember()]
        public int CustomerAccountId { get; set; }
        [DataMember()]
        public int HeaderId { get; set; }
        [DataMember()]
        public string HeaderIds { get; set; }
        [DataMember()]
        public int BodyId { get; set; }
        [DataMember()]
        public string BodyIds { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _PaidAmount;
        [DataMember()]
        public decimal PaidAmount
        {
            get
            {
                return _PaidAmount;
            }
            set
            {
                _PaidAmount = value;
                // A view bound to PaidAmount updates as soon as it is assigned, whereas Amount,
                // AdjustedAmount and AmountToBePaid raise no notice when they change.
                OnPropertyChanged("PaidAmount");
            }
        }

        [DataMember()]
        public bool Closed { get; set; }

        [DataMember()]
        public short CreditSaleStatus { get; set; }

        /// <summary>
        /// CrSaleBody holds a single body and CrSaleBodyList holds many; the class does not keep
        /// the two in step, and the list stays null until assigned.
        /// </summary>
        [DataMember()]
        public CreditSaleBody CrSaleBody { get; set; }

        [DataMember()]
        public List<CreditSaleBody> CrSaleBodyList { get; set; }

        /// <summary>
        /// The property shares its type's name, so inside this class the bare identifier refers to
        /// the property, and C# reads it as the type only where a type is expected.
        /// </summary>
        [DataMember()]
        public CreditSaleAdjustedPOSVouchers CreditSaleAdjustedPOSVouchers { get; set; }

        [DataMember()]
        public short Status { get; set; }

        [DataMember()]
        public int CreatedBy { get; set; }

        [DataMember()]
        public int ModifiedBy { get; set; }

        [DataMember()]
        public int LocationId { get; set; }

        [DataMember()]
        public int EditingLocation { get; set; }

        /// <summary>
        /// Dates are held as long values rather than DateTime; their encoding is fixed by the code
        /// that fills them.
        /// </summary>
        [DataMember()]
        public long CreatedDate { get; set; }

        [DataMember()]
        public long ModifiedDate { get; set; }

        [DataMember()]
        public bool EditedFrom { get; set; }

        [DataMember()]
        public int SourceId { get; set; }

        [DataMember()]
        public long SyncreceiveDate { get; set; }

        [DataMember()]
        public bool IsFromCompanyClosing { get; set; }

        [DataMember()]
        public DbOperationMode DbMode { get; set; }

        [DataMember()]
        public decimal CreditPending { get; set; }

        [DataMember()]
        public decimal CreditSalePendingAdjustment { get; set; }

        [DataMember()]
        public decimal CreditSaleToAdjustSaleInvoice { get; set; }

        [DataMember()]
        public CreditSaleType CreditSaleType { get; set; }
        /// <summary>
        /// This list is also named after its element type, and it is null until a caller assigns
        /// it.
        /// </summary>
        [DataMember()]
        public List<CreditSaleMultipleBillAdjustment> CreditSaleMultipleBillAdjustment { get; set; }

        [DataMember()]
        public int JobId { get; set; }

        [DataMember()]
        public string JobName { get; set; }
        [DataMember()]
        public int TaxCode { get; set; }
    }
}
