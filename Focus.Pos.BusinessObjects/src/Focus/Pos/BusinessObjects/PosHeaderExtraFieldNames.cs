/*
 * Defines string constants for extra header-level fields on POS documents, code-and-label strings
 * for several of them, and a list of header names per document type. The lists cover retail and
 * restaurant sales, pre-orders, credit notes, sales returns and one journal. They are static
 * arrays built from the constants when the class is first used, and none of them reads another, so
 * their order of declaration does not matter. Some names here have the same values as body names
 * in PosBodyExtraFieldNames, and two constants here share one value.
 */
namespace Focus.Pos.BusinessObjects
{
    public static class PosHeaderExtraFieldNames
    {
        public const string bApplyCollDateScheme = "bApplyCollDateScheme";
        public const string bApplyCollDatePrice = "bApplyCollDatePrice";
        public const string sSchemesApplied = "sSchemesApplied";
        public const string sNonMemberName = "sNonMemberName";
        public const string sPhoneNumber = "sPhoneNumber";
        public const string sNarration = "sNarration";
        public const string dTotalSaving="dTotalSaving";
        public const string PlaceofSupply = "PlaceofSupply";
        public const string iOrderDate = "iOrderDate";
        public const string iOrderOutlet = "iOrderOutlet";
        public const string iStatus = "iStatus";
        public const string iCollectionDate = "iCollectionDate";
        public const string iCollectionTime = "iCollectionTime";
        public const string iCollectionOutlet = "iCollectionOutlet";
        public const string fDeposit = "fDeposit";
        public const string iPrePaymentOutlet = "iPrePaymentOutlet";
        public const string iFinalPaymentOutlet = "iFinalPaymentOutlet";
        public const string sMessageGreeting = "sMessageGreeting";
        public const string sSpecialInstruction = "sSpecialInstruction";
        public const string sCollectedBy = "sCollectedBy";
        public const string sContactNumber = "sContactNumber";
        public const string sRemarks = "sRemarks";
        public const string iProductionOutlet = "iProductionOutlet";
        public const string sPreOrderBillReferenceNo = "sPreOrderBillReferenceNo";
        public const string iShift = "iShift";
        public const string iPax = "iPax";
        public const string iOrderType = "iOrderType";
        /// <summary>
        /// Holds the same string as iStatus, so both constants refer to one field name. The two
        /// status code strings, iStatus_PreOrderDefVal and iStatus_ResPosDefVal, give different
        /// labels to the same codes. For example, code 2 reads as Deposit in one and as Settlement
        /// in the other.
        /// </summary>
        public const string iStatus_ResPos = "iStatus";
        /// <summary>
        /// The restaurant sales list records the creator under iCreatedBy. The retail sales,
        /// pre-order, credit note, sales return and journal lists use iCreatedUser instead.
        /// </summary>
        public const string iCreatedBy = "iCreatedBy";
        public const string iSettledBy = "iSettledBy";
        public const string iSelectedEmployee = "iSelectedEmployee";
        public const string iBilledBy = "iBilledBy";
        public const string sDiscountRemarks = "sDiscountRemarks";
        public const string iDeliveryBy = "iDeliveryBy";
        public const string sTokenNumber = "sTokenNumber";
        public const string iReturnRemarks = "iReturnRemarks";
        public const string sCustomerAddress = "sCustomerAddress";
        public const string iDynamicOrderType = "iDynamicOrderType";
        public const string iOrderSouce = "iOrderSouce";
        public const string iPreOrderPaymentType = "iPreOrderPaymentType";

        /// <summary>
        /// The identifier and the value differ: the name this yields is sBillReferenceNo. That name
        /// leads the credit note and journal lists and is second in the sales return list.
        /// </summary>
        public const string SRBillRefNoFldName = "sBillReferenceNo";
        public const string iSecondaryMember = "iSecondaryMember";
        public const string iCurrentOwner="iCurrentOwner"; 
        public const string iCreatedUser = "iCreatedUser";
        public const string iFoodCourtOrderType = "iFoodCourtOrderType";
        public const string sCustomerName = "sCustomerName";
        /// <summary>
        /// iPosYearId and iYearId are different names. The sales return list uses iPosYearId, while
        /// every other header list here uses iYearId.
        /// </summary>
        public const string iPosYearId="iPosYearId";
        public const string iTransactionType = "iTransactionType";
        /// <summary>
        /// iKotStatus, iServePriority, iTaxCode and iPaymentType carry the same strings as the
        /// like-named constants in PosBodyExtraFieldNames. GetDataType there returns INT for each
        /// of them, whichever class the caller took the name from.
        /// </summary>
        public const string iKotStatus = "iKotStatus";
        public const string iServePriority = "iServePriority";
        public const string iEmployee= "iEmployee";
        public const string fAccumulatedPoints= "fAccumulatedPoints";
        public const string iDiscApprdBy= "iDiscApprdBy";
        public const string dActDiscAllwd= "dActDiscAllwd";
        public const string dAddlDiscGiven= "dAddlDiscGiven";
        public const string fCashPaid= "fCashPaid";
        public const string dExchGain= "dExchGain";
        public const string dExchAmt= "dExchAmt";
        public const string dSpoilageAmt= "dSpoilageAmt";
        public const string fPreviousPoints = "fPreviousPoints";
        public const string fCreditSaleAmount = "fCreditSaleAmount";
        public const string fRevertedPoints = "fRevertedPoints";
        public const string iYearId = "iYearId";

        public const string sBillRefNoCrSlFifo = "sBillRefNoCrSlFifo";
        public const string bIsSchemeItemsSplitted = "bIsSchemeItemsSplitted";
        public const string bIsKOTRaised = "bIsKOTRaised";
        public const string iDeliveryType = "iDeliveryType";
        public const string iTaxCodeFooter = "iTaxCodeFooter";
        public const string iTaxCode = "iTaxCode";
        public const string sExempted = "sExempted";
        public const string inum = "inum";
        public const string idt="idt";
        public const string val = "val";
        public const string iPosReturnType = "iPosReturnType";//"0,Return,1,Exchange";
        public const string iPaymentType = "iPaymentType";
        public const string iDeliveryTimeInterval = "iDeliveryTimeInterval";
        public const string iDeliveryTime = "iDeliveryTime";
        public const string sPosOrderTypeName = "sPosOrderTypeName";
        public const string iPosMemberPointsDefId = "iPosMemberPointsDefId";

        public const string sVATQrCode = "sVATQrCode";

        /// <summary>
        /// These group names are static fields, not constants, so callers read them at run time
        /// instead of embedding them at compile time, and any code can assign new text to them.
        /// </summary>
        public static string PreOrderGroupName = "Pre order details";
        public static string RestaurantGroupName = "Restaurant";
        public static string HomeDeliveryGroupName = "home delivery";
        /// <summary>
        /// Each _DefVal string alternates a numeric code and its label, separated by commas, so
        /// iKotStatus_DefVal pairs 0 with New, 1 with Order, 2 with Prepared and 3 with Served.
        /// Codes are written out rather than implied by position, and they are not always
        /// contiguous, so a label cannot be found by index. Here code 1 is absent, giving PosSales
        /// 0, HomeDelivery 2, PreOrder 3 and Void 7. Unlike the other strings, this one has a space
        /// after each code's comma.
        /// </summary>
        public const string iTransactionType_DefVal = "0, PosSales,2, HomeDelivery,3, PreOrder,7, Void";
        /// <summary>
        /// Built from two literals joined with +, which the compiler folds into one constant. The
        /// first part ends in a comma, which keeps 9,CashReturn and 10,CreditSale apart; without it
        /// the two pairs would run together. Codes run from 1 to 22 with 20 left out, so
        /// 19,PrePaidTopup is followed by 21,Wallet.
        /// </summary>
        public const string iPaymentType_DefVal = "1,Cash,2,CreditCard,3,DebitCard,4,Cheque,5,Coupons,6,CreditNote,7,PointsRedemption,8,DiscountVoucher,9,CashReturn,"
                                                  + "10,CreditSale,11,CreditCardCharges,12,DebitCardCharges,13,TotalDiscount,14,EPayment,15,EPaymentCharges,16,CashExchange,17,CouponExchange,18,CreditNoteExchange,19,PrePaidTopup,21,Wallet,22,Sodexo";
        public const string iProductType_DefVal = "0,Normal,1,Item exchange,2,Spoilage,3,Complimentary";
        public const string iStatus_PreOrderDefVal ="1,New,2,Deposit,3,FinalPayment,4,Collected,5,Cancelled";
        public const string iServePriority_DefVal = "0,None,1,Starter,2,Main course,3,Dessert";
        public const string iKotStatus_DefVal = "0,New,1,Order,2,Prepared,3,Served";
        /// <summary>
        /// Code 8 is absent, so FoodCourt 7 is followed by PreOrder 9 and Dynamic 10.
        /// </summary>
        public const string iOrderType_DefVal = "0,DineIn,1,TakeAway,2,HomeDelivery,3,DriveThrough,4,PhoneOrdering,5,WebOrdering,6,TableOrdering,7,FoodCourt,9,PreOrder,10,Dynamic";
        /// <summary>
        /// The only string here with a negative code: -1 is labelled None, ahead of DineIn 0 and
        /// TakeAway 1.
        /// </summary>
        public const string iFoodCourtOrderType_DefVal = "-1,None,0,DineIn,1,TakeAway";
        public const string iStatus_ResPosDefVal = "0,None,1,Bill,2,Settlement,3,Void,4,Merge";
        public const string iDeliveryType_DefVal =  "0,None,1,HomeDelivery,2,PickUp";
        public const string iPosReturnType_DefVal = "0,Return,1,Exchange";

        /// <summary>
        /// Twenty names for retail sales headers. Unlike the restaurant list, it includes
        /// iTransactionType and iSecondaryMember and records the creator as iCreatedUser.
        /// </summary>
        public static string[] RetailPosHeaderFields = { sPreOrderBillReferenceNo,
                                                         iShift, 
                                                         sNarration, 
                                                         iTransactionType, 
                                                         iSecondaryMember,
                                                         iSelectedEmployee,
                                                         iCreatedUser,
                                                         iOrderType,
                                                         iYearId,
                                                         bIsSchemeItemsSplitted,
                                                         sMessageGreeting,
                                                         sSpecialInstruction,
                                                         sTokenNumber,
                                                         iProductionOutlet,
                                                         iDeliveryType,
                                                         sPhoneNumber,
                                                         dTotalSaving,
                            sCustomerAddress,
                            sPosOrderTypeName,
                            iPosMemberPointsDefId
                                                       };

        /// <summary>
        /// Thirty-five names for restaurant sales headers. It adds names such as iPax, iSettledBy,
        /// iBilledBy, iCurrentOwner, iFoodCourtOrderType and iDynamicOrderType. It is the only list
        /// here with iDeliveryTimeInterval and iDeliveryTime.
        /// </summary>
        public static string[] RestaurantPosHeaderFields = { sPreOrderBillReferenceNo, 
                                                             iShift, 
                                                             iPax,
                                                             iOrderType,
                                                             iStatus,
                                                             iCreatedBy,
                                                             iSettledBy,
                                                             sNarration,
                                                             iSelectedEmployee,
                                                             iBilledBy,
                                                             sDiscountRemarks,
                                                             iDeliveryBy,
                                                             sTokenNumber,
                                                             iCurrentOwner,
                                                             iFoodCourtOrderType,
                                                             sCustomerName,
                                                             iYearId,
                                                             bIsSchemeItemsSplitted,
                                                             sMessageGreeting,
                                                             sSpecialInstruction,
                                                             iProductionOutlet,
                                                             iDeliveryType,
                                                             iCollectionOutlet,
                                                             sPhoneNumber,
                                                             dTotalSaving,
                            sCustomerAddress,
                            iDynamicOrderType,
                            iOrderOutlet,
                            iDeliveryTimeInterval,
                            iDeliveryTime,
                            sRemarks,
                            iOrderSouce,
                            iPreOrderPaymentType,
                            sPosOrderTypeName,
                            iPosMemberPointsDefId
                                                          };


        /// <summary>
        /// Thirty-four names for pre-order headers. It includes collection, deposit and payment
        /// outlet names that the sales lists lack, such as iCollectionDate, iCollectionTime,
        /// fDeposit, iPrePaymentOutlet and iFinalPaymentOutlet, and it is the only list with
        /// bIsKOTRaised. Its iStatus entry is the same string as the restaurant list's.
        /// </summary>
        public static string[] PreOrderHeaderFields = { bApplyCollDateScheme,
                                                        bApplyCollDatePrice,
                                                        sSchemesApplied,
                                                        sNonMemberName,
                                                        sPhoneNumber,
                                                        sNarration,
                                                        iSelectedEmployee,
                                                        iCreatedUser,
                                                        iOrderDate,
                                                        iOrderOutlet,
                                                        iStatus,
                                                        iCollectionDate,
                                                        iCollectionTime,
                                                        iCollectionOutlet,
                                                        fDeposit,
                                                        iPrePaymentOutlet,
                                                        iFinalPaymentOutlet,
                                                        sMessageGreeting,
                                                        sSpecialInstruction,
                                                        sCollectedBy,
                            sContactNumber,
                            sRemarks,
                                                        iYearId,
                                                        bIsSchemeItemsSplitted,
                                                        bIsKOTRaised,
                                                        iProductionOutlet,
                                                        iDeliveryType,
                            iReturnRemarks,
                            dTotalSaving,
                            sCustomerAddress,
                            iOrderSouce,
                                                        iPreOrderPaymentType,
                            sPosOrderTypeName,
                            iPosMemberPointsDefId
                                                      };

        /// <summary>
        /// Fifteen names for retail credit note headers, led by sBillReferenceNo and ending with
        /// sBillRefNoCrSlFifo, with points, discount, cash, exchange and spoilage amount names
        /// between them.
        /// </summary>
        public static string[] RetailCreditNoteHeaderFields = {SRBillRefNoFldName,
                                                        iEmployee,
                                                        iShift,
                                                        fAccumulatedPoints,
                                                        fPreviousPoints,
                                                        iDiscApprdBy,
                                                        dActDiscAllwd,
                                                        dAddlDiscGiven,
                                                        fCashPaid,
                                                        dExchGain,
                                                        dExchAmt,
                                                        dSpoilageAmt,
                                                        iCreatedUser,
                                                        iYearId,
                                                        sBillRefNoCrSlFifo
                                                         };
        /// <summary>
        /// A body-field list kept in the header class; it holds only iPaymentType.
        /// </summary>
        public static string[] RetailCreditNoteBodyFields = { iPaymentType };

        /// <summary>
        /// Holds exactly the same fifteen names in the same order as the retail credit note list,
        /// but as its own array, so editing one at run time leaves the other unchanged.
        /// </summary>
        public static string[] RestaurantCreditNoteHeaderFields = {SRBillRefNoFldName,
                                                        iEmployee,
                                                        iShift,
                                                        fAccumulatedPoints,
                                                        fPreviousPoints,
                                                        iDiscApprdBy,
                                                        dActDiscAllwd,
                                                        dAddlDiscGiven,
                                                        fCashPaid,
                                                        dExchGain,
                                                        dExchAmt,
                                                        dSpoilageAmt,
                                                        iCreatedUser,
                                                        iYearId,
                                                        sBillRefNoCrSlFifo
                                                         };
        /// <summary>
        /// Twelve names for sales return headers. It is the only list here with fRevertedPoints,
        /// inum, idt, val and iPosReturnType.
        /// </summary>
        public static string[] SalesReturnHeaderFields = {
                            sNarration,
                            SRBillRefNoFldName,
                            iReturnRemarks,
                            iSelectedEmployee,
                            iCreatedUser,
                            iPosYearId,
                            fPreviousPoints,
                            fRevertedPoints,
                            inum,
                            idt,
                            val,
                            iPosReturnType//"0,Return,1,Exchange";
                                                           };
        /// <summary>
        /// Eleven header names for this journal. It keeps the credit note names for cash, exchange
        /// and spoilage amounts but leaves out the points, discount and sBillRefNoCrSlFifo names,
        /// and it adds sCustomerName and sPhoneNumber.
        /// </summary>
        public static string[] RetailItemExcSpoilJournalHeaderFields = { 
                                                        SRBillRefNoFldName,
                                                        iEmployee,
                                                        iShift,
                                                        fCashPaid,
                                                        dExchGain,
                                                        dExchAmt,
                                                        dSpoilageAmt,
                                                        iCreatedUser,
                                                        sCustomerName,
                                                        sPhoneNumber,
                                                        iYearId
                                                         };
    }
}
