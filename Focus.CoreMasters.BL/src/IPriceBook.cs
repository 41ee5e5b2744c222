/*
 * Declares the price book operations: saving headers, reading, updating and deleting detail rows,
 * looking up rates, moving price books in and out as objects, XML and Excel data, and keeping
 * import column mappings. Every member takes a company id and a ref string error message, and many
 * also take a ref int error number, so a caller checks these after each call. PriceBooks is both
 * what ExportPriceBook returns and what ImportPriceBook takes, and the ImportExternalFile list
 * that GetPricebookMapping returns is the same type SavePriceBook_Excel takes as its column map.
 */
using System.Collections.Generic;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CoreMasters.BL
{
    public interface IPriceBook
    {
        void SavePriceBook(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, PriceBookHeader objPriceBookHeader, bool bFlag);

        /// <summary>
        /// The filters are a price book, product, account, location, currency and a start and end
        /// date, with both dates passed as plain ints.
        /// </summary>
        PriceBookDetails[] GetPriceBookDetails(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, 
            int iPriceBookId, int iProductId, int iAccountId, int iLocationId, int iStartDate, int iEndDate, 
            int iCurrencyId, bool bActive, bool bFlag, int iInvTag, int iStartRowIndex, int iLaguageId, int iUserId, bool bLoadGroupData);

        /// <summary>
        /// A filter PriceBookDetails and a find-update PriceBookDetails are passed together with
        /// product rate rows, an append-or-override switch and a decimal amount.
        /// </summary>
        void UpdatePriceBookDetails(int iCompanyId, int iPriceBookId, string sPriceBookName, int iLocationId,
                 int iUpdateUsingPriceBookId, PriceBookDetails objDet_Filter, PriceBookDetails objDet_FindUpdate, ProductRates[] arrProdRates, bool bAppendOrOverride, int iAction,
                 int iPriceType, bool bActionType, decimal dAmt, ref int iErrorNo, ref string strErrorMsg, bool bFlag, int iEntryLocatoinId, int iUserId);

        string[] GetRateColumnNames(int iCompanyId, bool bFlag, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Rates come back as a decimal array for one customer, product, date, currency, unit and
        /// quantity. The lookup is also narrowed by a RateType and a price book abbreviation
        /// string, and only an error message is passed back.
        /// </summary>
        decimal[] GetRates(int iCustomerId, int iProductId, int iTag, int iDate, int iCurrency, 
            int iUnit, decimal dQty, int[] iValue, bool bPriceBookType, ref string strErrorMsg, int iCompanyId, RateType iRateType, string sPBAbbr);

        int[] GetProductsFromPriceBookDetails(int iCompanyId, PriceBookDetails objDet_Filter, bool bFlag, ref string strErrorMsg);


        /// <summary>
        /// The bIsTotalPriceBookDelete flag is passed beside the array of detail rows.
        /// </summary>
        void DeletePriceBookDetails(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, int iPriceBookId, PriceBookDetails[] arrPriceBookDetails, bool bIsTotalPriceBookDelete, bool bFlag, int iUserId);

        PriceBooks ExportPriceBook(int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        SyncStatus ExportPriceBookDataToXML(int iCompanyId, SyncStatus objSyncStatus, PriceBookType PBType, AdvanceFilterQuery[] arrAdvanceFilterQuery, 
            int iToLocationId, long iStartDateTime, long iLastSentDateTime, string strExportPath, ref int iErrorNo, ref string strErrorMsg);

        void ImportPriceBook(PriceBooks arrPriceBook, int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// lstMasterIdCollection is passed by ref, so the callee can replace the caller's list
        /// object and not only change its contents.
        /// </summary>
        void ImportPriceBookFromXML(string strPriceBookXML, PriceBookType PBType, string strImportPath, int iCompanyId,
            ref List<MasterIdCollection> lstMasterIdCollection, ref int iErrorNo, ref string strErrorMsg, bool bIsServer);

        void UpdatePriceBookLocations(int iLocationId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        string SavePriceBook_Excel(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, PriceBookHeaderImportExport objPriceBookHeader, bool bScreenIdentificationFlag, int iEntryLocationId, int iInvTag, int iLangId, List<ImportExternalFile> lstColMap, bool IsOverride);

        PriceBookDetailsImportExport[] GetPriceBookDetails_Excel(int iPriceBookId, int iInvTag, bool bPriceBookType, int iLanguageId, ref string strErrorMsg, int iCompanyId);

        bool UpdateViewPriceBookDetail(PriceBookDetailsForIntegration[] lstPriceBookDet, bool bFlag, int iEntryLocationId, int iDefltCurrencyId, ref int iErrorNo, ref string strErrorMsg, int iUserId, int iCompanyId);

        List<IdNamePair> GetPriceBookNames(int iCompanyId, PriceBookType ePricebook, ref string strErrorMsg);

        List<ProductRateInPriceBook> GetProductRatesInPriceBook(int iCompanyId, int iPricebookId, PriceBookType ePriceBookType, int iPageNo,
                                                int iRecordsPerPage, string strSearchText, SearchBy strSearchBy, ref string strErrorMsg);

        ProductValues GetProductValues(int iCompanyId, int iPriceBookId, int iPricebookDtlId, PriceBookType ePriceBookType, ref string strErrorMsg);

        List<string> GetProductValueNames(int iCompanyId, PriceBookType ePbType, ref string strErrorMsg);

        List<ImportExternalFile> GetPricebookMapping(int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Takes the same ImportExternalFile list type that GetPricebookMapping returns.
        /// </summary>
        bool SavePriceBookMapping(int iCompanyId, List<ImportExternalFile> lstPbImportMapping, ref int iErrorNo, ref string strErrorMsg);

        List<HeaderGroup> GetProductRateHistory(int iCompanyId, int iProductId, bool bFlag, int iInvTag, ref int iErrorNo, ref string strErrorMsg);
    }
}
