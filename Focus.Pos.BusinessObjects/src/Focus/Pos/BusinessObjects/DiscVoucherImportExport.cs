#region USING DIRECTIVES
using Focus.Pos.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
#endregion

namespace Focus.Pos.BusinessObjects
{
    /// <summary>	
    /// Class to Store data related to Import/Export of Discount Vouchers in POS
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiscVoucherImportExport : ImportExportBase
    {
        /// <summary>	
        /// Stores Discount Voucher Data in List format
        /// </summary>
        [DataMember]
        public List<DiscountVoucherReg> DiscountVouchersList
        {
            // The list can be null, because nothing initialises the field and the setter stores
            // whatever it is given, including null from a message that omitted the member. Callers
            // must null-check before enumerating.
            get { return _DiscVoucherList; }
            set
            {
                _DiscVoucherList = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DiscountVoucherReg> _DiscVoucherList;

        /// <summary>	
        /// Stores Discount Voucher Ids in List format
        /// </summary>
        [DataMember]
        public List<int> DVIdsList
        {
            // Nothing here ties these ids to DiscountVouchersList. The two lists are set
            // independently and may differ in length or content.
            get { return _DVIdsList; }
            set
            {
                _DVIdsList = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> _DVIdsList;

        /// <summary>	
        /// Stores Transfered Discount Voucher Data in List format
        /// </summary>
        [DataMember]
        public List<DiscountVoucherReg> TransferredDiscVoucherList
        {
            // Kept separate from DiscountVouchersList, so the same voucher may appear in both
            // lists. This class does not deduplicate them.
            get { return _TransferredDiscVoucherList; }
            set
            {
                _TransferredDiscVoucherList = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DiscountVoucherReg> _TransferredDiscVoucherList;
    }
}
