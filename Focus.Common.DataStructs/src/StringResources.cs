/*
 * Gives compile-checked names to message resource keys: a caller writes StringResources.Error
 * instead of a literal, so a misspelt name fails to build instead of failing at lookup time.
 */
namespace Focus.Common.DataStructs
{
    /// <summary>
    /// StringResources: the message keys 028's voucher entry screen looks up with GetResourceValueResx: each key is its own name.
    /// </summary>
    public static class StringResources
    {
        /// <summary>
        /// Being const, each value is copied into every calling assembly at build time, so after
        /// any value changes those callers must be rebuilt. Changing a string also requires the
        /// matching resource key to change, since the string is the exact key looked up.
        /// </summary>
        public const string CloseLink = "CloseLink";
        public const string ContentChanged = "ContentChanged";
        public const string DocDeleteConfirm = "DocDeleteConfirm";
        public const string Error = "Error";
        public const string ErrorDeletingVoucher = "ErrorDeletingVoucher";
        public const string OpenLink = "OpenLink";
        public const string Partial = "Partial";
        public const string VoucherDeletedSucessfully = "VoucherDeletedSucessfully";
        public const string VoucherLinked = "VoucherLinked";
        public const string VoucherLinkedDesc = "VoucherLinkedDesc";
        public const string VoucherNotDelARAP = "VoucherNotDelARAP";
        public const string VoucherNotFound = "VoucherNotFound";
        public const string VoucherNotFoundDesc = "VoucherNotFoundDesc";
        public const string Warning = "Warning";
        /// <summary>
        /// The msg-prefixed keys keep their lower-case prefix inside the string too, so the prefix
        /// is part of the key that the lookup must match.
        /// </summary>
        public const string msgApprLimitExhausted = "msgApprLimitExhausted";
        public const string msgBatchUsedInOther = "msgBatchUsedInOther";
        public const string msgBinUsedInOther = "msgBinUsedInOther";
        public const string msgCloseLink = "msgCloseLink";
        public const string msgConfirmRevision = "msgConfirmRevision";
        public const string msgExternalModNotDeleting = "msgExternalModNotDeleting";
        public const string msgLCDeletionError = "msgLCDeletionError";
        public const string msgLickClosed = "msgLickClosed";
        public const string msgLickNotClosed = "msgLickNotClosed";
        public const string msgLinkCloseQues = "msgLinkCloseQues";
        public const string msgNoSaveRights = "msgNoSaveRights";
        public const string msgPDCConverted = "msgPDCConverted";
        public const string msgPDCNotConverted = "msgPDCNotConverted";
        public const string msgRMAUsedInOther = "msgRMAUsedInOther";
        public const string msgReverseJV = "msgReverseJV";
        public const string msgSavingFailed = "msgSavingFailed";
    }
}
