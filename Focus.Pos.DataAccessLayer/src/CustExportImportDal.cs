using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Pos.BusinessObjects;

namespace Focus.Pos.DataAccessLayer
{
    /// <summary>
    /// The POS templates and their header extra fields as the settings export and import take
    /// them. The sources name the templates (cPos_Templates: iId, sName), their body panels
    /// (cPos_BodyPanel) and menu templates only by the few columns their look-ups read: what a
    /// template or a header extra field is made of, and the file the two sides share, can't be
    /// worked out, so nothing is exported and an archive's templates are not saved (the status
    /// says so, with the reason).
    /// </summary>
    public class CustExportImportDal
    {
        private const string NotInstalled = "The POS templates' tables are not part of this installation.";

        private readonly int m_iCompanyId;

        public CustExportImportDal(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
        }

        /// <summary>
        /// Writes the company's POS templates to objSync.ImportExportFilePath: none can be
        /// (see the class), so no file is written; the status is not done.
        /// </summary>
        public CustSyncExportImport ExportPosTemplatesSync(CustSyncExportImport objSync, ref string strErrorMsg)
        {
            strErrorMsg = NotInstalled;
            return NotDone(objSync);
        }

        /// <summary>
        /// Saves the POS templates of the archive folder objSync.ImportExportFilePath into the
        /// company: none can be (see the class); the status is not done.
        /// </summary>
        public CustSyncExportImport ImportPosTemplatesSync(CustSyncExportImport objSync, ref string strErrorMsg)
        {
            strErrorMsg = NotInstalled;
            return NotDone(objSync);
        }

        /// <summary>
        /// The templates' header extra fields: none can be read (see the class), so the list is
        /// empty and the export writes no TemplatesHeaderExtraFields.xml.
        /// </summary>
        public CustSyncExportImport ExportHeaderExtraFields(CustSyncExportImport objSync)
        {
            objSync.HeaderExtraFields = new List<VHeaderExtrasPos>();
            return NotDone(objSync);
        }

        /// <summary>
        /// Saves an archive's header extra fields: none can be (see the class); the status is not
        /// done.
        /// </summary>
        public CustSyncExportImport ImportHeaderExtraFields(CustSyncExportImport objSync)
        {
            return NotDone(objSync);
        }

        private static CustSyncExportImport NotDone(CustSyncExportImport objSync)
        {
            if (objSync.SynchronizationStatus == null)
                objSync.SynchronizationStatus = new SyncStatus();
            objSync.SynchronizationStatus.arrSyncStatusDetails = new SyncStatusDetails[] { new SyncStatusDetails { bStatus = false } };
            return objSync;
        }
    }
}
