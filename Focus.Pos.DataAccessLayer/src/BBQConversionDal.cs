using Focus.Common.DataStructs;
using Focus.Pos.BusinessObjects;

namespace Focus.Pos.DataAccessLayer
{
    /// <summary>
    /// The POS product mapping (BBQ conversion) as the settings export and import take it. No
    /// source names its table or its file (ProductMapping.xml), so nothing is exported and an
    /// archive's mapping is not saved (the status says so, with the reason).
    /// </summary>
    public class BBQConversionDal
    {
        private const string NotInstalled = "The POS product mapping's tables are not part of this installation.";

        private readonly int m_iCompanyId;

        public BBQConversionDal(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
        }

        /// <summary>
        /// Writes the company's product mapping into the export folder: it can't be (see the
        /// class); the status is not done.
        /// </summary>
        public ProductMappingImpExp ExportProductMapping(ProductMappingImpExp objMapping, ref string strErrorMsg)
        {
            strErrorMsg = NotInstalled;
            return NotDone(objMapping);
        }

        /// <summary>
        /// Saves the product mapping of the archive folder objMapping.ImportExportFilePath: it
        /// can't be (see the class); the status is not done.
        /// </summary>
        public ProductMappingImpExp ImportProductMapping(ProductMappingImpExp objMapping, ref string strErrorMsg)
        {
            strErrorMsg = NotInstalled;
            return NotDone(objMapping);
        }

        private static ProductMappingImpExp NotDone(ProductMappingImpExp objMapping)
        {
            if (objMapping.SynchronizationStatus == null)
                objMapping.SynchronizationStatus = new SyncStatus();
            objMapping.SynchronizationStatus.arrSyncStatusDetails = new SyncStatusDetails[] { new SyncStatusDetails { bStatus = false } };
            return objMapping;
        }
    }
}
