namespace Focus.QC.BL
{
    public partial class QCSeries
    {
        /// <summary>
        /// The QC series' module (mQC_DocumentNumberSeries.iScrenId): 3, quality control, as the
        /// requisition's series fields give it.
        /// </summary>
        public const int ModuleIdOfQualityControl = 3;

        // The kinds of a QC number series' segments (mQC_DocumentNumberSeries.iType): a constant
        // or voucher field, a repeated character, a date/time part, a separator, the running
        // number, a product or warehouse field, and the number of a QC test definition, QC
        // document, total test or requisition. No source gives the stored numbers: numbered in
        // the order the series builder names them.
        public const int Constant = 0;
        public const int Variable = 1;
        public const int DateTime = 2;
        public const int Separator = 3;
        public const int SeriesNo = 4;
        public const int ProductFieldValues = 5;
        public const int WarehouseValues = 6;
        public const int QCTestDefinitionNo = 7;
        public const int QCDocNo = 8;
        public const int QCTotalTestNo = 9;
        public const int Requisition_No = 10;
    }
}
