using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Rules = Focus.Masters.DataStructs.Rules;

namespace Focus.TranSettings.BL
{
    /// <summary>
    /// The voucher wizard's members that its callers (the wizard's own pieces, the preferences,
    /// the transaction service and the settings export) use and no piece holds.
    /// </summary>
    public partial class VoucherWiz
    {
        /// <summary>
        /// The voucher's fields (header first, then body, each in field order) with their
        /// captions; Tag holds the field's column name. strLogin is not needed for the list.
        /// </summary>
        public IdNamePair[] GetVoucherFields(int iVoucherType, string strLogin, int iComp)
        {
            List<IdNamePair> lstFields = new List<IdNamePair>();
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iComp);
                DbCommand cmd = db.GetSqlStringCommand(string.Format(@"SELECT a.iFieldId, b.sCaption, a.sFieldName FROM cCore_VoucherFields{0} a with (ReadUncommitted)
                    JOIN cCore_Fields b with (ReadUncommitted) ON a.iUniqueId = b.iFieldId WHERE a.iVoucherType = @iVoucherType ORDER BY a.bHeader DESC, a.iFieldOrder", GetSuffix(iComp)));
                db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, iVoucherType);
                using (IDataReader dr = db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                        lstFields.Add(new IdNamePair(Convert.ToInt32(dr["iFieldId"]), Convert.ToString(dr["sCaption"]), Convert.ToString(dr["sFieldName"])));
                }
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
                return null;
            }
            return lstFields.ToArray();
        }

        /// <summary>
        /// Saves the reports a voucher type opens from its master fields (cCore_VoucherReports: the
        /// master type, the field, the report and its two filters), in place of the type's saved
        /// ones. Empty on success, else the error.
        /// </summary>
        public string SaveVoucherReport(VoucherReport[] arrVWReport, int iVoucherType, int iComp)
        {
            Database db = DatabaseWrapper.GetDatabase(iComp);
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                DbTransaction trans = con.BeginTransaction();
                try
                {
                    DbCommand cmd = db.GetSqlStringCommand(string.Format("DELETE FROM cCore_VoucherReports{0} WHERE iVoucherType = @iVoucherType", GetSuffix(iComp)));
                    db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, iVoucherType);
                    db.ExecuteNonQuery(cmd, trans);
                    foreach (VoucherReport objReport in arrVWReport ?? new VoucherReport[0])
                    {
                        cmd = db.GetSqlStringCommand(string.Format("INSERT INTO cCore_VoucherReports{0} (iVoucherType, iMasterId, iFieldId, iReportId, iFilter1, iFilter2) VALUES (@iVoucherType, @iMasterId, @iFieldId, @iReportId, @iFilter1, @iFilter2)", GetSuffix(iComp)));
                        db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, iVoucherType);
                        db.AddInParameter(cmd, "@iMasterId", DbType.Int32, objReport.iMasterId);
                        db.AddInParameter(cmd, "@iFieldId", DbType.Int32, objReport.iFieldId);
                        db.AddInParameter(cmd, "@iReportId", DbType.Int32, objReport.iReportId);
                        db.AddInParameter(cmd, "@iFilter1", DbType.Int32, objReport.iFilter1);
                        db.AddInParameter(cmd, "@iFilter2", DbType.Int32, objReport.iFilter2);
                        db.ExecuteNonQuery(cmd, trans);
                    }
                    trans.Commit();
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    return ex.Message;
                }
            }
        }

        /// <summary>The reports the voucher type opens from its master fields (see SaveVoucherReport).</summary>
        public VoucherReport[] LoadVoucherReport(int iVoucherType, int iComp)
        {
            List<VoucherReport> lstReports = new List<VoucherReport>();
            Database db = DatabaseWrapper.GetDatabase(iComp);
            DbCommand cmd = db.GetSqlStringCommand(string.Format("SELECT iMasterId, iFieldId, iReportId, iFilter1, iFilter2 FROM cCore_VoucherReports{0} with (ReadUncommitted) WHERE iVoucherType = @iVoucherType", GetSuffix(iComp)));
            db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, iVoucherType);
            using (IDataReader dr = db.ExecuteReader(cmd))
            {
                while (dr.Read())
                    lstReports.Add(new VoucherReport { iMasterId = Convert.ToInt32(dr["iMasterId"]), iFieldId = Convert.ToInt32(dr["iFieldId"]), iReportId = Convert.ToInt32(dr["iReportId"]), iFilter1 = Convert.ToInt32(dr["iFilter1"]), iFilter2 = Convert.ToInt32(dr["iFilter2"]) });
            }
            return lstReports.ToArray();
        }

        /// <summary>
        /// Deletes a rule of a voucher (with its conditions) through the masters' rules.
        /// </summary>
        public int DeleteVoucherRule(int iRuleId, int iComp)
        {
            string strError = string.Empty;
            int iRet = new MasterCustomization().DeleteRule(iRuleId, iComp, ref strError);
            if (!string.IsNullOrEmpty(strError))
                m_strCatchException = strError;
            return iRet;
        }

        /// <summary>
        /// Replaces the grid customizations of a screen (as LoadGridCustomizationOnScreenId reads
        /// them): the screen's headers and their details are deleted and the given ones written,
        /// all in one transaction. False (message in m_strCatchException) when it fails.
        /// </summary>
        public bool SaveGridCustmozation(GridCustomizationHeader[] arrGridCustomizationHeader, int iScreenId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string sSuffix = GetSuffix(iCompanyId);
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                DbTransaction trans = con.BeginTransaction();
                try
                {
                    DbCommand cmd = db.GetSqlStringCommand(string.Format(@"DELETE FROM tCore_GridCustomizationDetails{0} WHERE iCustomizationId IN (SELECT iCustomizationId FROM tCore_GridCustomizationHeader{0} WHERE iScreenId = @iScreenId);
                        DELETE FROM tCore_GridCustomizationHeader{0} WHERE iScreenId = @iScreenId", sSuffix));
                    db.AddInParameter(cmd, "@iScreenId", DbType.Int32, iScreenId);
                    db.ExecuteNonQuery(cmd, trans);
                    if (arrGridCustomizationHeader != null)
                    {
                        foreach (GridCustomizationHeader objHeader in arrGridCustomizationHeader)
                        {
                            if (objHeader == null)
                                continue;
                            cmd = db.GetSqlStringCommand(string.Format("INSERT INTO tCore_GridCustomizationHeader{0} (iScreenId, sScreenName, iGridId) VALUES (@iScreenId, @sScreenName, @iGridId); SELECT @@IDENTITY", sSuffix));
                            db.AddInParameter(cmd, "@iScreenId", DbType.Int32, iScreenId);
                            db.AddInParameter(cmd, "@sScreenName", DbType.String, objHeader.ScreenName ?? string.Empty);
                            db.AddInParameter(cmd, "@iGridId", DbType.Int32, objHeader.GridId);
                            objHeader.CustomizationId = Convert.ToInt32(db.ExecuteScalar(cmd, trans));
                            objHeader.ScreenId = iScreenId;
                            if (objHeader.CustomizationDetails == null)
                                continue;
                            foreach (GridCustomizationDetails objDetail in objHeader.CustomizationDetails)
                            {
                                if (objDetail == null)
                                    continue;
                                cmd = db.GetSqlStringCommand(string.Format("INSERT INTO tCore_GridCustomizationDetails{0} (iCustomizationId, sFieldName, sFieldCaption, iAlignment, iPosition, iWidth) VALUES (@iCustomizationId, @sFieldName, @sFieldCaption, @iAlignment, @iPosition, @iWidth)", sSuffix));
                                db.AddInParameter(cmd, "@iCustomizationId", DbType.Int32, objHeader.CustomizationId);
                                db.AddInParameter(cmd, "@sFieldName", DbType.String, objDetail.FieldName ?? string.Empty);
                                db.AddInParameter(cmd, "@sFieldCaption", DbType.String, objDetail.FieldCaption ?? string.Empty);
                                db.AddInParameter(cmd, "@iAlignment", DbType.Int32, (int)objDetail.Alignment);
                                db.AddInParameter(cmd, "@iPosition", DbType.Int32, (int)objDetail.Position);
                                db.AddInParameter(cmd, "@iWidth", DbType.Int32, objDetail.Width);
                                db.ExecuteNonQuery(cmd, trans);
                            }
                        }
                    }
                    trans.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    m_strCatchException = ex.Message;
                    FConvert.LogFile("VoucherWizard.txt", "Save grid customization:\t" + DateTime.Now + "\t" + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// The export image of the chosen voucher types, as ImportVoucherWizardData reads it: the
        /// settings (with their tree entry, screen and layout fields) of the types marked
        /// IsDocuments and the views of the types marked IsView. Null (message in
        /// m_strCatchException) when a load fails.
        /// </summary>
        public ExportVoucherWizard ExportVoucherWizardData(ExportVoucherSettings[] arrExportVoucherSettings, int iCompanyId, int iLoginId, bool bFromCloseCompany)
        {
            List<VWVoucherSettings> lstSettings = new List<VWVoucherSettings>();
            List<VWVoucherViews> lstViews = new List<VWVoucherViews>();
            string sError = string.Empty;
            try
            {
                if (arrExportVoucherSettings != null)
                {
                    foreach (ExportVoucherSettings objExport in arrExportVoucherSettings)
                    {
                        if (objExport == null)
                            continue;
                        if (objExport.IsDocuments)
                        {
                            VWVoucherSettings objSettings = LoadVoucherSettings(objExport.VoucherType, iCompanyId, ref sError);
                            if (objSettings != null)
                                lstSettings.Add(objSettings);
                        }
                        if (objExport.IsView)
                        {
                            VWViews[] arrViews = LoadViewForExport(objExport.VoucherType, iCompanyId);
                            if (arrViews != null)
                                lstViews.Add(new VWVoucherViews { VoucherType = objExport.VoucherType, ArrViews = arrViews });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
                FConvert.LogFile("Export.txt", "Export voucher wizard:\t" + DateTime.Now + "\t" + ex.Message);
                return null;
            }
            return new ExportVoucherWizard { ArrVoucherSettings = lstSettings.ToArray(), ArrVoucherViews = lstViews.ToArray() };
        }

        /// <summary>
        /// Numbers the voucher's layout fields (bIsLayout) or screen fields in the order of the
        /// array, from 1. Returns the number of fields renumbered, -1 when it fails.
        /// </summary>
        public int UpdateFieldsOrder(IdNamePair[] m_VoucherFlds, int iVoucherType, bool bIsLayout, int iComp)
        {
            int iUpdated = 0;
            if (m_VoucherFlds == null)
                return 0;
            Database db = DatabaseWrapper.GetDatabase(iComp, -1, false);
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                DbTransaction trans = con.BeginTransaction();
                try
                {
                    string sSql = string.Format("UPDATE {0}{1} SET iFieldOrder = @iFieldOrder WHERE iFieldId = @iFieldId AND iVoucherType = @iVoucherType",
                        bIsLayout ? "cCore_VoucherFields" : "cCore_VoucherScreenFields", GetSuffix(iComp));
                    for (int i = 0; i < m_VoucherFlds.Length; i++)
                    {
                        if (m_VoucherFlds[i] == null)
                            continue;
                        DbCommand cmd = db.GetSqlStringCommand(sSql);
                        db.AddInParameter(cmd, "@iFieldOrder", DbType.Int32, i + 1);
                        db.AddInParameter(cmd, "@iFieldId", DbType.Int32, m_VoucherFlds[i].ID);
                        db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, iVoucherType);
                        iUpdated += db.ExecuteNonQuery(cmd, trans);
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    m_strCatchException = ex.Message;
                    return -1;
                }
            }
            return iUpdated;
        }

        /// <summary>
        /// Adds a field to a voucher from code (module set-ups: restaurant, MRP, WMS, gate pass…):
        /// the same save as the wizard's (SaveVoucherFields), which leaves a field of that name
        /// already on the voucher as it is. Gives the failed save's message, empty when it saved.
        /// </summary>
        public string SaveVoucherExtraFields(VWVoucherFields objField, int iComp)
        {
            m_strCatchException = string.Empty;
            SaveVoucherFields(objField, iComp);
            return m_strCatchException ?? string.Empty;
        }

        /// <summary>
        /// Adds masters (tags) to vouchers from code: each master a voucher does not have yet is
        /// appended after its others (cCore_VoucherMasters, as SaveVoucherSettings writes them)
        /// and gets its tag column in the voucher tags table.
        /// </summary>
        public void SaveVoucherMasterTags(VWVoucherMasters[] arrMasters, int iComp)
        {
            if (arrMasters == null)
                return;
            Database db = DatabaseWrapper.GetDatabase(iComp, -1, false);
            string sSuffix = GetSuffix(iComp);
            foreach (VWVoucherMasters objMaster in arrMasters)
            {
                if (objMaster == null)
                    continue;
                DbCommand cmd = db.GetSqlStringCommand(string.Format(@"IF NOT EXISTS (SELECT 1 FROM cCore_VoucherMasters{0} WHERE iVoucherType = @iVoucherType AND iMasterType = @iMasterType)
                    INSERT INTO cCore_VoucherMasters{0} (iVoucherType, iSeq, iMasterType, iPos, iDependentMaster, sFieldName, sGroupName, bMandatory)
                    SELECT @iVoucherType, ISNULL(MAX(iSeq), 0) + 1, @iMasterType, @iPos, @iDependentMaster, @sFieldName, @sGroupName, @bMandatory FROM cCore_VoucherMasters{0} WHERE iVoucherType = @iVoucherType", sSuffix));
                db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, objMaster.VoucherType);
                db.AddInParameter(cmd, "@iMasterType", DbType.Int32, objMaster.MasterType);
                db.AddInParameter(cmd, "@iPos", DbType.Int32, (int)objMaster.Position);
                db.AddInParameter(cmd, "@iDependentMaster", DbType.Int32, objMaster.DependentMaster);
                db.AddInParameter(cmd, "@sFieldName", DbType.String, objMaster.FieldName ?? string.Empty);
                db.AddInParameter(cmd, "@sGroupName", DbType.String, objMaster.Group ?? string.Empty);
                db.AddInParameter(cmd, "@bMandatory", DbType.Boolean, objMaster.IsMandatorySelection);
                db.ExecuteNonQuery(cmd);
                if (objMaster.MasterType > (int)VoucherTypes.DOCUMENT_MASTERS)
                    db.ExecuteNonQuery(CommandType.Text, FConvert.AlterTableToAddColumnQuery("tCore_Data_Tags" + sSuffix, "iTag" + objMaster.MasterType, "int", false));
            }
        }

        /// <summary>
        /// Saves the rules of a field (its ArrRules, linked to the field id) or the given rules
        /// (linked to iLinkTypeId: the voucher type or the view) through the masters' rules. Each
        /// rule carries its own link type.
        /// </summary>
        private void SaveMasterRules(VWVoucherFields objField, Rules[] arrRules, int iLinkTypeId, int iComp)
        {
            if (objField != null)
            {
                arrRules = objField.ArrRules;
                iLinkTypeId = objField.iFieldId;
            }
            if (arrRules == null || arrRules.Length == 0)
                return;
            string strError = string.Empty;
            if (!new MasterCustomization().SaveRules(arrRules, iLinkTypeId, iComp, 0, ref strError))
                m_strCatchException = strError;
        }

        /// <summary>
        /// The rules of one link type (RowTypeId) and link id; null when there are none.
        /// </summary>
        private Rules[] LoadMasterRules(int iLinkType, int iLinkTypeId, int iComp)
        {
            string strError = string.Empty;
            Rules[] arrRules = new MasterCustomization().GetRules(iLinkType, iLinkTypeId, ref strError, iComp);
            if (!string.IsNullOrEmpty(strError))
                m_strCatchException = strError;
            return arrRules;
        }

        /// <summary>
        /// Stores a field's caption in another language (cCore_FieldsLanguage, keyed by the
        /// field's cCore_Fields id as the loads join it); an empty alias removes it.
        /// </summary>
        private void SaveFieldLanguage(int iUniqueId, int iLanguageId, string sAlias, Database db, int iComp)
        {
            DbCommand cmd = db.GetSqlStringCommand(string.Format(@"DELETE FROM cCore_FieldsLanguage{0} WHERE iFieldId = @iFieldId AND iLanguageId = @iLanguageId;
                IF LEN(@sAlias) > 0 INSERT INTO cCore_FieldsLanguage{0} (iFieldId, iLanguageId, sAlias) VALUES (@iFieldId, @iLanguageId, @sAlias)", GetSuffix(iComp)));
            db.AddInParameter(cmd, "@iFieldId", DbType.Int32, iUniqueId);
            db.AddInParameter(cmd, "@iLanguageId", DbType.Int32, iLanguageId);
            db.AddInParameter(cmd, "@sAlias", DbType.String, sAlias ?? string.Empty);
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Removes the captions in other languages of a voucher's layout field or (bScreenField)
        /// screen field, before the field itself is deleted.
        /// </summary>
        private void DeleteFieldLanguage(int iFieldId, bool bScreenField, int iComp)
        {
            Database db = DatabaseWrapper.GetDatabase(iComp);
            DbCommand cmd = db.GetSqlStringCommand(string.Format("DELETE FROM cCore_FieldsLanguage{0} WHERE iFieldId IN (SELECT iUniqueId FROM {1}{0} WHERE iFieldId = @iFieldId)",
                GetSuffix(iComp), bScreenField ? "cCore_VoucherScreenFields" : "cCore_VoucherFields"));
            db.AddInParameter(cmd, "@iFieldId", DbType.Int32, iFieldId);
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Stores the voucher's name in another language (cCore_VouchersLanguage) within the
        /// settings' save transaction; an empty alias removes it.
        /// </summary>
        private void SaveVoucherLanguage(int iVoucherType, int iLanguageId, string sAlias, DbCommand cmd, Database db, DbTransaction trans, int iComp)
        {
            if (iLanguageId <= 0)
                return;
            cmd = db.GetSqlStringCommand(string.Format(@"DELETE FROM cCore_VouchersLanguage{0} WHERE iVoucherId = @iVoucherId AND iLanguageId = @iLanguageId;
                IF LEN(@sVoucherName) > 0 INSERT INTO cCore_VouchersLanguage{0} (iVoucherId, iLanguageId, sVoucherName) VALUES (@iVoucherId, @iLanguageId, @sVoucherName)", GetSuffix(iComp)));
            db.AddInParameter(cmd, "@iVoucherId", DbType.Int32, iVoucherType);
            db.AddInParameter(cmd, "@iLanguageId", DbType.Int32, iLanguageId);
            db.AddInParameter(cmd, "@sVoucherName", DbType.String, sAlias ?? string.Empty);
            db.ExecuteNonQuery(cmd, trans);
        }

        /// <summary>
        /// Reads the voucher's name in another language into the settings' documents (the first
        /// language other than the base one, 0, that holds a name).
        /// </summary>
        private void LoadVoucherLanguage(IDataReader objReader, Database objDB, VWVoucherSettings objVoucherSettings, int iComp)
        {
            if (objVoucherSettings == null || objVoucherSettings.Documents == null)
                return;
            DbCommand cmd = objDB.GetSqlStringCommand(string.Format("SELECT TOP 1 iLanguageId, sVoucherName FROM cCore_VouchersLanguage{0} with (ReadUncommitted) WHERE iVoucherId = @iVoucherId AND iLanguageId > 0 ORDER BY iLanguageId", GetSuffix(iComp)));
            objDB.AddInParameter(cmd, "@iVoucherId", DbType.Int32, objVoucherSettings.VoucherType);
            using (objReader = objDB.ExecuteReader(cmd))
            {
                if (objReader.Read())
                {
                    objVoucherSettings.Documents.AltLanguageId = Convert.ToInt32(objReader["iLanguageId"]);
                    objVoucherSettings.Documents.Alias = Convert.ToString(objReader["sVoucherName"]);
                }
            }
        }

        /// <summary>
        /// The next field order in each of the views (one value a view, in the same order), for
        /// a field being added to all of them.
        /// </summary>
        private int[] GetFieldOrderId(int[] arrViewIds, int iComp)
        {
            Database db = DatabaseWrapper.GetDatabase(iComp);
            int[] arrOrders = new int[arrViewIds.Length];
            for (int i = 0; i < arrViewIds.Length; i++)
            {
                DbCommand cmd = db.GetSqlStringCommand(string.Format("SELECT ISNULL(MAX(iFieldOrder), 0) + 1 FROM cCore_VoucherViewFields{0} with (ReadUncommitted) WHERE iViewId = @iViewId", GetSuffix(iComp)));
                db.AddInParameter(cmd, "@iViewId", DbType.Int32, arrViewIds[i]);
                arrOrders[i] = Convert.ToInt32(db.ExecuteScalar(cmd));
            }
            return arrOrders;
        }

        /// <summary>
        /// The SQL constant a voucher without the field gives in its place in a union of vouchers:
        /// '' for text columns, NULL for binary or unknown ones, 0 for the others (the column
        /// types GetDataType gives).
        /// </summary>
        private string GetDefaultValue(int iDataTypeId)
        {
            string sType = GetDataType(iDataTypeId, 0);
            if (sType.StartsWith("nvarchar", StringComparison.OrdinalIgnoreCase))
                return "''";
            if (sType.Length == 0 || sType.StartsWith("varbinary", StringComparison.OrdinalIgnoreCase))
                return "NULL";
            return "0";
        }

        /// <summary>
        /// Makes sure the voucher type's own data tables exist (tCore_Data{type} for the body,
        /// keyed by iBodyId; tCore_HeaderData{type} for the header, keyed by iHeaderId) and hold a
        /// column for each of its fields (those copied from a base type).
        /// </summary>
        private void CreateExtraTable(int iVoucherType, int iComp)
        {
            Database db = DatabaseWrapper.GetDatabase(iComp, -1);
            string sSuffix = GetSuffix(iComp);
            string sBody = string.Format("tCore_Data{0}{1}", iVoucherType, sSuffix);
            string sHeader = string.Format("tCore_HeaderData{0}{1}", iVoucherType, sSuffix);
            db.ExecuteNonQuery(CommandType.Text, string.Format("IF OBJECT_ID(N'{0}', N'U') IS NULL CREATE TABLE {0} (iBodyId int NOT NULL)", sBody));
            db.ExecuteNonQuery(CommandType.Text, string.Format("IF OBJECT_ID(N'{0}', N'U') IS NULL CREATE TABLE {0} (iHeaderId int NOT NULL)", sHeader));
            List<string> lstColumns = new List<string>();
            DbCommand cmd = db.GetSqlStringCommand(string.Format(@"SELECT a.sFieldName, a.bHeader, a.iMaxSize, b.iDataTypeId FROM cCore_VoucherFields{0} a with (ReadUncommitted)
                JOIN cCore_Fields b with (ReadUncommitted) ON a.iUniqueId = b.iFieldId WHERE a.iVoucherType = @iVoucherType", sSuffix));
            db.AddInParameter(cmd, "@iVoucherType", DbType.Int32, iVoucherType);
            using (IDataReader dr = db.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    string sType = GetDataType(Convert.ToInt32(dr["iDataTypeId"]), Convert.ToInt32(dr["iMaxSize"]));
                    if (sType.Length > 0)
                        lstColumns.Add(FConvert.AlterTableToAddColumnQuery(Convert.ToBoolean(dr["bHeader"]) ? sHeader : sBody, Convert.ToString(dr["sFieldName"]), sType, false));
                }
            }
            foreach (string sAlter in lstColumns)
                db.ExecuteNonQuery(CommandType.Text, sAlter);
        }

        /// <summary>
        /// Drops and recreates vCore_FooterScreenData for the company, the footer counterpart of
        /// vCore_ScreenData: one row for each tCore_Header document, and for each footer screen
        /// field its input value (named after the caption) and computed value (caption + "Val"),
        /// both 0 when missing.
        /// </summary>
        private void CreateFooterDataView(Database objDB, int iCompId)
        {
            List<IdNamePair> lstFields = new List<IdNamePair>();
            string strSql = string.Format(@"select distinct iColMap, sCaption from cCore_VoucherScreenFields{0} a with (ReadUncommitted)
                join cCore_Fields b with (ReadUncommitted) on a.iUniqueId = b.iFieldId where bFooter = 1", GetSuffix(iCompId));
            using (IDataReader objRd = objDB.ExecuteReader(CommandType.Text, strSql))
            {
                while (objRd.Read())
                    lstFields.Add(new IdNamePair(Convert.ToInt32(objRd["iColMap"]), objRd["sCaption"].ToString()));
            }
            System.Text.StringBuilder sBuild = new System.Text.StringBuilder();
            foreach (IdNamePair objField in lstFields)
            {
                string strColName = (objField.Name ?? string.Empty).Replace("]", "]]");
                sBuild.Append(string.Format(", ISNULL(mInput{0}, 0)[{1}], ISNULL(mVal{0}, 0)[{1}Val]", objField.ID, strColName));
            }
            objDB.ExecuteNonQuery(CommandType.Text, string.Format("IF EXISTS (SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'vCore_FooterScreenData{0}')) DROP VIEW vCore_FooterScreenData{0}", GetSuffix(iCompId)));
            objDB.ExecuteNonQuery(CommandType.Text, string.Format(@"create view vCore_FooterScreenData{1} as select b.iHeaderId {0}
                from tCore_IndtaFooterScreenData{1} a with (ReadUncommitted) right join tCore_Header{1} b on a.iHeaderId = b.iHeaderId", sBuild.ToString(), GetSuffix(iCompId)));
        }

        /// <summary>
        /// A voucher that reads its barcodes from a field of its own (BarcodeField above 1) gets
        /// that body field, "Barcode" (text of 100), unless it has it already.
        /// </summary>
        private void CreateBarcodeField(int iVoucherType, int iComp)
        {
            SaveVoucherFields(new VWVoucherFields
            {
                iVoucherType = iVoucherType,
                bBody = true,
                sFieldName = "sBarcode",
                sCaption = "Barcode",
                iDataTypeId = (byte)MasterDataType.STRING,
                iMaxSize = 100
            }, iComp);
        }
    }
}
