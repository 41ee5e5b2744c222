/*
 * Carries the header of a POS voucher: voucher number, member, counter, outlet, table, guest,
 * currency, employees, order and delivery types, dates and times as ints, narrations and flags. It
 * nests POS configuration as a PosAccountsResPos, header extras as VHeaderExtrasPos, and layout
 * and table lists of IdNamePair. Almost every member is an auto-property, so unset values fall
 * back to type defaults. iFoodCourtOrderType is the exception: it is backed by a field that starts
 * at -1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Pos.BusinessObjects;
namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VHeaderPos
    {
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public int iMemberId { get; set; }
        [DataMember]
        public int iBilledById { get; set; }
        [DataMember]
        public string sBilledBy { get; set; }
        [DataMember]
        public int iSchemeEmployeeId { get; set; }
        /// <summary>
        /// sSchemeEmployeeId is a string and iSchemeEmployeeId is an int, and nothing here keeps
        /// the two in step.
        /// </summary>
        [DataMember]
        public string sSchemeEmployeeId { get; set; }
        [DataMember]
        public int iCounterId { get; set; }
        [DataMember]
        public int iOutletId { get; set; }
        [DataMember]
        public int iTableId { get; set; }
        [DataMember]
        public int iGuestId { get; set; }
        [DataMember]
        public int iCurrencyId { get; set; }
        [DataMember]
        public decimal dExchangeRate { get; set; }
        [DataMember]
        public int iDiscApprBy { get; set; }
        /// <summary>
        /// Created and modified dates and times are plain ints. Nothing here fixes their encoding,
        /// so read them in whatever format the sender used.
        /// </summary>
        [DataMember]
        public int iCreatedDate { get; set; }
        [DataMember]
        public int iCreatedTime { get; set; }
        [DataMember]
        public int iModifiedDate { get; set; }
        [DataMember]
        public int iModifiedTime { get; set; }
        [DataMember]
        public string sMemberName { get; set; }
        [DataMember]
        public string sMemberCode { get; set; }
        [DataMember]
        public string sCounterName { get; set; }
        [DataMember]
        public string sOutletName { get; set; }
        [DataMember]
        public string sTableName { get; set; }
        [DataMember]
        public string sGuestName { get; set; }
        [DataMember]
        public string sCreatedByEmp { get; set; }
        [DataMember]
        public string sCurrentOwnerEmp { get; set; }
        [DataMember]
        public string sSetelledByEmp { get; set; }
        [DataMember]
        public int iShfit { get; set; }
        [DataMember]
        public int iPax { get; set; }
        [DataMember]
        public int iStatus { get; set; }
        [DataMember]
        public int iOrderType { get; set; }
        [DataMember]
        public int iCreatedByEmp { get; set; }
        [DataMember]
        public int iCurrentOwnerEmp { get; set; }
        [DataMember]
        public int iSetelledByEmp { get; set; }
        [DataMember]
        public string sPreOrder { get; set; }
        [DataMember]
        public string sNarration { get; set; }
        [DataMember]
        public string sDiscountRemarks { get; set; }
        [DataMember]
        public int iDeliveryBy { get; set; }
        [DataMember]
        public string sCustomerName { get; set; }
        [DataMember]
        public bool bIsSchemeItemsSplitted { get; set; }
        [DataMember]
        public List<VHeaderExtrasPos> arrExtras { get; set; }
        /// <summary>
        /// The field and the iFoodCourtOrderType property both carry DataMember, so the value is
        /// written under two member names. The -1 start applies only to objects built with new.
        /// DataContractSerializer skips field initializers, so a deserialized object that lacks
        /// both members holds 0.
        /// </summary>
        [DataMember]
        private int _iFoodCourtOrderType = -1;

        [DataMember]
        public int iFoodCourtOrderType
        {
            get
            {
                return _iFoodCourtOrderType;
            }
            set
            {
                _iFoodCourtOrderType = value;
            }
        }
        [DataMember]
        public bool bRePrint { get; set; }
        [DataMember]
        public string sTokenNumber { get; set; }
        [DataMember]
        public string sMessageGreeting { get; set; }
        [DataMember]
        public string sSpecialInstruction { get; set; }
        [DataMember]
        public int iProductionOutlet { get; set; }
        [DataMember]
        public int iDeliveryType { get; set; }
        [DataMember]
        public int iDynamicOrderType { get; set; }
        /// <summary>
        /// Nullable, so readers must treat null as a third state distinct from false.
        /// </summary>
        [DataMember]
        public bool? bIsVATEnabled { get; set; }
        /// <summary>
        /// Reference to the configuration object, null unless assigned or sent.
        /// </summary>
        [DataMember]
        public PosAccountsResPos objPosAc { get; set; }
        [DataMember]
        public List<Focus.Common.DataStructs.IdNamePair> lstHeaderLayout { get; set; }
        [DataMember]
        public List<Focus.Common.DataStructs.IdNamePair> lstBodyLayout { get; set; }
        [DataMember]
        public bool bIsCheckNegativeStock { get; set; }
        /// <summary>
        /// An array, unlike the List-typed layout members, with no initializer, so it is null until
        /// set.
        /// </summary>
        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] arrTables { get; set; }
    }
}
