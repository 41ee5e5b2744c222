/*
 * Copies voucher wizard configuration out of and into a company database. For export,
 * LoadViewForExport reads the views of one voucher type and nests under each view its user ids and
 * fields, and under each field its external modules. For import, ImportVoucherWizardData works in
 * two phases over an ExportVoucherWizard package. It first creates any voucher type that is not
 * there, saves its settings and merges its screen and voucher fields with what the target already
 * holds. It then maps view users to the target by login name, refreshes view fields from the
 * target's document fields and saves each view. Failures are logged, the message goes to
 * m_strCatchException, and the caller gets null or false.
 */
using System;
using System.Collections;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

using Focus.Common.DataStructs;

using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory; //To be added to decide for database.
using Focus.DataLayer;

#region Inventory V2.0 Blob Conversion
#endregion

using System.Collections.Generic;
using System.Linq;

using System.Text;

namespace Focus.TranSettings.BL
{
    #region VoucherWizard
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        #region Methods

        #region Export Data of VoucherWizard

        /// <summary>
        /// Builds the export tree for one voucher type in four levels of queries: views, then for
        /// each view its users and fields, then for each field with a nonzero iFieldId its external
        /// modules. A view with no user rows or no field rows never has ArrUsers or ArrFields
        /// assigned here. With no view rows, or on any exception, the method returns null, so
        /// callers cannot tell "nothing to export" from a failure.
        /// </summary>
        private Focus.TranSettings.DataStructs.VWViews[] LoadViewForExport(int iVoucherType, int iCompanyId)
        {
            // One untyped ArrayList serves as the scratch buffer for every query. Each stage
            // clears it before reading, so rows from one query never end up in the next array.
            ArrayList arrViews = new ArrayList();
            System.Data.IDataReader objReader = null;
            Database db = null;
            DbConnection conn = null;
            string strSql = null;
            Focus.TranSettings.DataStructs.VWViews[] arrRetViews = null;

            try
            {
                // The connection is closed in the finally block on both success and error paths.
                // The queries below run through db, not through conn.
                db = DatabaseWrapper.GetDatabase(iCompanyId); conn = db.CreateConnection(); conn.Open();

                //Vouchers Views
                arrViews.Clear();
                // The table name is the base name followed by GetSuffix(iCompanyId). WITH
                // (ReadUncommitted) is the SQL Server hint that reads without waiting on locks, so
                // rows from uncommitted transactions can appear.
                strSql = String.Format("SELECT iViewId,sViewName,iOption,bAllowEntryManually,iLoadDocFrom FROM cCore_VoucherViews{0} " +
                                   "WITH (ReadUncommitted) WHERE iVoucherType = {1}", GetSuffix(iCompanyId), iVoucherType);

                // The using block disposes the reader even when mapping a row throws.
                using (objReader = objReader = db.ExecuteReader(CommandType.Text, strSql))
                {
                    // Convert.ToString turns a NULL text column into an empty string.
                    // Convert.ToInt32, ToByte and ToBoolean throw on DBNull, so a NULL in one of
                    // those columns ends in the catch block and a null result.
                    while (objReader.Read())
                        arrViews.Add(new Focus.TranSettings.DataStructs.VWViews()
                        {
                            iViewId = Convert.ToInt32(objReader["iViewId"]),
                            sViewName = Convert.ToString(objReader["sViewName"]),
                            iOption = Convert.ToByte(objReader["iOption"]),
                            bAllowEntryManually = Convert.ToBoolean(objReader["bAllowEntryManually"]),
                            iLoadDocFrom = Convert.ToByte(objReader["iLoadDocFrom"])
                        });

                    // ArrayList.ToArray(Type) returns a typed VWViews[]. With zero rows
                    // arrRetViews stays null and the per-view loop below is skipped.
                    if (arrViews.Count > 0)
                        arrRetViews = (Focus.TranSettings.DataStructs.VWViews[])arrViews.ToArray(typeof(Focus.TranSettings.DataStructs.VWViews));

                    objReader.Close();
                }
                //cCore_VoucherViews

                if (arrRetViews != null && arrRetViews.Length > 0)
                {
                    // Each view index drives three queries keyed by its iViewId: users, fields,
                    // then external modules per field.
                    for (int i = 0; i < arrRetViews.Length; i++)
                    {
                        //Voucher View Users
                        arrViews.Clear();
                        // iViewId is the integer just read from the database, formatted straight
                        // into the SQL text.
                        strSql = String.Format("SELECT iUserId FROM cCore_VoucherViewUsers{0} WITH (ReadUncommitted) " + 
                                               "WHERE iViewId={1}", GetSuffix(iCompanyId), arrRetViews[i].iViewId);

                        using (objReader = objReader = db.ExecuteReader(CommandType.Text, strSql))
                        {
                            while (objReader.Read())
                                arrViews.Add(Convert.ToInt32(objReader["iUserId"]));

                            // The cast to int[] holds because only boxed ints were added and
                            // ToArray(typeof(int)) builds an int[].
                            if (arrViews.Count > 0)
                                arrRetViews[i].ArrUsers = (int[])arrViews.ToArray(typeof(int));

                            objReader.Close();
                        }
                        //cCore_VoucherViewUsers

                        //Voucher View Fields
                        arrViews.Clear();
                        // The field query does not return the voucher type. Each mapped field is
                        // stamped with the iVoucherType argument instead, and import later uses
                        // that value to fetch the target's document fields.
                        strSql = String.Format("SELECT iViewFieldId,iViewId,iFieldOrder,iFieldId,sCaption,iFieldBehaviour," + 
                                          "iDataTypeId,iMaxSize,sDefaultValue,iDisplayControlType,iCalenderType,iNoDecimal," + 
                                          "bDefault,dMinimumValue,dMaximumValue,iMasterTypeId,sPreload," + 
                                          "sRestrictFormula,iRoundOff,sRestrictMessage,iApportion,sGroupName,sEntryValidation," + 
                                          "sValidationMessage,sToolTip,sBannerText,sRegularExpression,sErrorMessage," + 
                                          "iColSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,iBackColor," + 
                                          "bExternalModuleAttached,bRuleAttached FROM cCore_VoucherViewFields{0} " +
                                                "WITH (ReadUncommitted) WHERE iViewId={1}", GetSuffix(iCompanyId), arrRetViews[i].iViewId);

                        using (objReader = objReader = db.ExecuteReader(CommandType.Text, strSql))
                        {
                            // biFont is the only column checked for DBNull, and NULL becomes an
                            // empty byte array rather than null. All other numeric and bit columns
                            // must be non-NULL or the Convert calls throw.
                            while (objReader.Read())
                                arrViews.Add(new Focus.TranSettings.DataStructs.VWVoucherFields()
                                {
                                    iViewFieldId = Convert.ToInt32(objReader["iViewFieldId"]),
                                    iFieldOrder = Convert.ToInt16(objReader["iFieldOrder"]),
                                    iFieldId = Convert.ToInt32(objReader["iFieldId"]),
                                    sCaption = Convert.ToString(objReader["sCaption"]),
                                    iFieldBehaviour = Convert.ToByte(objReader["iFieldBehaviour"]),
                                    iDataTypeId = Convert.ToByte(objReader["iDataTypeId"]),
                                    iMaxSize = Convert.ToInt32(objReader["iMaxSize"]),
                                    sDefaultValue = Convert.ToString(objReader["sDefaultValue"]),
                                    iDisplayControlType = Convert.ToByte(objReader["iDisplayControlType"]),
                                    iCalenderType = Convert.ToByte(objReader["iCalenderType"]),
                                    iNoDecimal = Convert.ToByte(objReader["iNoDecimal"]),
                                    bDefault = Convert.ToBoolean(objReader["bDefault"]),
                                    dMinimumValue = Convert.ToDouble(objReader["dMinimumValue"]),
                                    dMaximumValue = Convert.ToDouble(objReader["dMaximumValue"]),
                                    iMasterTypeId = Convert.ToInt32(objReader["iMasterTypeId"]),
                                    sPreload = Convert.ToString(objReader["sPreload"]),
                                    sRestrictFormula = Convert.ToString(objReader["sRestrictFormula"]),
                                    iRoundOff = Convert.ToByte(objReader["iRoundOff"]),
                                    sRestrictMessage = Convert.ToString(objReader["sRestrictMessage"]),
                                    iApportion = Convert.ToInt32(objReader["iApportion"]),
                                    sGroupName = Convert.ToString(objReader["sGroupName"]),
                                    sEntryValidation = Convert.ToString(objReader["sEntryValidation"]),
                                    sValidationMessage = Convert.ToString(objReader["sValidationMessage"]),
                                    sToolTip = Convert.ToString(objReader["sToolTip"]),
                                    sBannerText = Convert.ToString(objReader["sBannerText"]),
                                    sRegularExpression = Convert.ToString(objReader["sRegularExpression"]),
                                    sErrorMessage = Convert.ToString(objReader["sErrorMessage"]),
                                    iColSpan = Convert.ToByte(objReader["iColSpan"]),
                                    iRowSpan = Convert.ToByte(objReader["iRowSpan"]),
                                    iCharacterCasing = Convert.ToByte(objReader["iCharacterCasing"]),
                                    iTextAlign = Convert.ToByte(objReader["iTextAlign"]),
                                    biFont = objReader["biFont"] == DBNull.Value ? new byte[0] : (byte[])objReader["biFont"],
                                    iBackColor = Convert.ToInt32(objReader["iBackColor"]),
                                    bExternalModuleAttached = Convert.ToBoolean(objReader["bExternalModuleAttached"]),
                                    bRuleAttached = Convert.ToBoolean(objReader["bRuleAttached"]),
                                    iVoucherType = iVoucherType
                                });

                            // A view whose field query returns nothing keeps ArrFields unassigned,
                            // which makes the external-module block below skip it.
                            if (arrViews.Count > 0)
                                arrRetViews[i].ArrFields = (Focus.TranSettings.DataStructs.VWVoucherFields[])arrViews.ToArray(typeof(Focus.TranSettings.DataStructs.VWVoucherFields));
                            objReader.Close();
                        }
                        //cCore_VoucherViewFields

                        if (arrRetViews[i].ArrFields != null && arrRetViews[i].ArrFields.Length != 0)
                        {
                            // Fields with iFieldId 0 get no external-module lookup and keep
                            // ArrExternalModules unassigned.
                            for (int j = 0; j < arrRetViews[i].ArrFields.Length; j++)
                            {
                                //External Modules
                                if (arrRetViews[i].ArrFields[j].iFieldId != 0)
                                {
                                    arrViews.Clear();
                                    // Modules are matched by iLinkType=8 and iLinkTypeId equal to
                                    // the field id. The expression that FDataLayer.SQL_ISNULL
                                    // builds for iAvailableIn with default "0" is followed by the
                                    // text iAvailableIn, the column name the reader reads below,
                                    // so Convert.ToInt32 gets a number instead of DBNull.
                                    strSql = String.Format("SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, "+
                                                           FDataLayer.SQL_ISNULL("iAvailableIn","0") + "iAvailableIn FROM cCore_ExternalModule " +
                                                           "WITH (ReadUncommitted) WHERE (iLinkType=8 AND iLinkTypeId={0})", arrRetViews[i].ArrFields[j].iFieldId);

                                    using (objReader = objReader = db.ExecuteReader(CommandType.Text, strSql))
                                    {
                                        // Each row maps onto an ExternalModules object, with
                                        // column names differing from property names (sButton to
                                        // ButtonCaption and so on).
                                        while (objReader.Read())
                                            arrViews.Add(new Focus.TranSettings.DataStructs.ExternalModules()
                                            {
                                                OnEvent = Convert.ToInt32(objReader["iOnEvent"]),
                                                ButtonCaption = Convert.ToString(objReader["sButton"]),
                                                ModuleType = Convert.ToInt32(objReader["iModuleType"]),
                                                ModuleName = Convert.ToString(objReader["sModuleName"]),
                                                ClassName = Convert.ToString(objReader["sClassName"]),
                                                FunctionName = Convert.ToString(objReader["sFunctionName"]),
                                                CallingOrder = Convert.ToInt32(objReader["iCallingOrder"]),
                                                AvailableIn = Convert.ToInt32(objReader["iAvailableIn"])
                                            });

                                        // The explicit ExternalModules[] cast is needed because
                                        // ToArray(Type) returns a plain Array.
                                        if (arrViews.Count > 0)
                                            arrRetViews[i].ArrFields[j].ArrExternalModules = (ExternalModules[])arrViews.ToArray(typeof(Focus.TranSettings.DataStructs.ExternalModules));

                                        objReader.Close();
                                    }
                                    // Clearing after each field as well as before it leaves the
                                    // buffer empty for the next field and for the next view.
                                    arrViews.Clear();
                                }
                                //cCore_ExternalModule
                            }
                        }
                        //End of Voucher Fields
                    }

                    arrViews.Clear();
                }

                // Returns the view array, or null when the voucher type had no views.
                return arrRetViews;
            }
            catch (Exception ex)
            {
                // The message is kept in m_strCatchException so callers can read why null came
                // back.
                m_strCatchException = ex.Message;
                // The log entry is labelled "LoadViewFromExport", not the method's own name, which
                // matters when searching VoucherWizard.txt.
                FConvert.LogFile("VoucherWizard.txt", "LoadViewFromExport:\t" + DateTime.Now + "\t" + ex.Message);
                return null;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }

        #endregion

        #region Import Data of voucher wizard

        /// <summary>
        /// Applies an exported package to company iCompanyId and returns true once both phases
        /// finish, or false on any exception. Voucher settings and fields are saved first; views
        /// come afterwards, so GetDocFields in the second phase runs after the first phase's saves.
        /// The package is changed in place as it goes: WorkFlowVoucher, field orders,
        /// sColumnToType, field names, view users, view field properties and bNew.
        /// </summary>
        public bool ImportVoucherWizardData(Focus.TranSettings.DataStructs.ExportVoucherWizard objExportData, int iCompanyId, int iLoginId)
        {
            Database db = null;
            DbCommand dbCmd = null;
            System.Data.IDataReader objReader = null;
            // Rebuilt for each view in the second phase; it holds the "(id,id,...)" list of
            // exported user ids.
            StringBuilder sbView = new StringBuilder();
            // Imported voucher fields of the current settings entry, worked on as a List.
            List<Focus.TranSettings.DataStructs.VWVoucherFields> arrVWVoucherFields = new List<Focus.TranSettings.DataStructs.VWVoucherFields>();
            // Imported screen fields of the current settings entry, worked on as a List.
            List<Focus.TranSettings.DataStructs.VWVoucherFields> arrVWScreenFields = new List<Focus.TranSettings.DataStructs.VWVoucherFields>();
            // Login names read from mSec_Users in the target. It is filled in the view loop but
            // cleared nowhere in this method.
            List<String> lstExistUsers = new List<string>();
            // Target login names for the exported user ids of the current view.
            List<String> lstDocUsers = new List<string>();
            // Target user ids resolved from lstDocUsers, which become the view's new ArrUsers.
            List<int> lstIntUsers = new List<int>();
            // Set when a document login name is found in lstExistUsers. Nothing in this method
            // sets it back to false.
            bool bVal = false;
            // iScreenFieldOrder is also passed by ref to SaveVoucherScreenFields, so that call may
            // change it between screen fields.
            int iFVCount = 0, iSCount = 0, iVFCount = 0, iMasterType = 0, iScreenFieldOrder = 0; short iFieldOrder = 0;
            string strSql = string.Empty, strVewName=string.Empty;
            int iViewCounter = 0;
            // The target's settings for the current voucher type as they were before this import
            // saved over them.
            Focus.TranSettings.DataStructs.VWVoucherSettings objSettings = null;

            try
            {
                // m_bCallingFromImporting is set to true before any save helper runs, and this
                // method never resets it.
                m_bCallingFromImporting = true;
                ///Check whether Voucher Types Exists and Create New ones.

                db = DatabaseWrapper.GetDatabase(iCompanyId); db.CreateConnection().Open();
                
                // i indexes existing voucher fields in the first phase and views in the second. j
                // indexes document users, and iVCreated indexes settings entries.
                int i,j,iVCreated;

                // A null package, or one with no settings entries, skips straight to the view
                // phase.
                if (objExportData != null && objExportData.ArrVoucherSettings != null && objExportData.ArrVoucherSettings.Length > 0)
                {
                    // Each settings entry is handled independently. An entry whose current
                    // settings cannot be loaded is skipped after any voucher creation, without
                    // saving.
                    for (iVCreated = 0; iVCreated < objExportData.ArrVoucherSettings.Length; iVCreated++)
                    {
                        //check whether the vouchertype exists or not.
                        strVewName = string.Format("select count(*) from cCore_Vouchers{0} WITH (ReadUncommitted) " +
                                                   " where iVoucherType = {1}", GetSuffix(iCompanyId), objExportData.ArrVoucherSettings[iVCreated].VoucherType);
                        // strVewName holds the count query despite its name. The (int) cast relies
                        // on COUNT(*) coming back as a boxed int. When the count is 0 the voucher
                        // type is first built from the entry's VTree.
                        dbCmd = db.GetSqlStringCommand(strVewName);

                        if ((int)(db.ExecuteScalar(dbCmd)) == 0)
                            CreateNewVoucher(objExportData.ArrVoucherSettings[iVCreated].VTree, iCompanyId, true);

                        //Load the Old Voucher wizard Settings
                        objSettings = LoadVoucherSettings(objExportData.ArrVoucherSettings[iVCreated].VoucherType, iCompanyId, ref strSql);

                        // objSettings is loaded before SaveVoucherSettings runs, so it reflects
                        // the target's fields before this import. It is used below to carry over
                        // column positions and to detect field-name clashes.
                        if (objExportData.ArrVoucherSettings[iVCreated] != null && objSettings != null)
                        {
                            // A WorkFlowVoucher of 0 is replaced by the voucher type itself before
                            // saving. For example, VoucherType 5 with WorkFlowVoucher 0 saves 5,
                            // while WorkFlowVoucher 7 stays 7.
                            objExportData.ArrVoucherSettings[iVCreated].Documents.WorkFlowVoucher = (objExportData.ArrVoucherSettings[iVCreated].Documents.WorkFlowVoucher == 0)
                                                                                                  ? objExportData.ArrVoucherSettings[iVCreated].VoucherType : objExportData.ArrVoucherSettings[iVCreated].Documents.WorkFlowVoucher;
                            //Save Voucher Settings
                            SaveVoucherSettings(objExportData.ArrVoucherSettings[iVCreated], objExportData.ArrVoucherSettings[iVCreated].VoucherType, iCompanyId, 0);

                            // Screen-field properties are assigned through the List indexer, which
                            // C# only allows for reference types. The list therefore holds the
                            // same objects as the package, and every edit also shows in
                            // objExportData.
                            if (objExportData.ArrVoucherSettings[iVCreated].ScreenFields != null)
                            {
                                arrVWScreenFields = objExportData.ArrVoucherSettings[iVCreated].ScreenFields.ToList<VWVoucherFields>();

                                // Without existing screen fields, nothing is carried over and only
                                // the fresh field orders below apply.
                                if (objSettings.ScreenFields != null )
                                {
                                    // Compares every existing screen field with every imported one
                                    // by caption.
                                    for (iSCount = 0; iSCount < objSettings.ScreenFields.Length; iSCount++)
                                    {
                                        for (iVFCount = 0; iVFCount < arrVWScreenFields.Count; iVFCount++)
                                        {
                                                // These two locals are overwritten on every inner
                                                // pass whether or not captions match. After the
                                                // loops iScreenFieldOrder holds the iColMap of the
                                                // last existing field, which is the value first
                                                // passed by ref to SaveVoucherScreenFields.
                                                iScreenFieldOrder = objSettings.ScreenFields[iSCount].iColMap;
                                                iFieldOrder = objSettings.ScreenFields[iSCount].iFieldOrder;

                                                // Caption equality is exact and case-sensitive. An
                                                // imported field with no caption match keeps the
                                                // iColMap it was exported with.
                                                if (arrVWScreenFields[iVFCount].sCaption == objSettings.ScreenFields[iSCount].sCaption)
                                                {
                                                    // For example, existing captions A (iColMap 3) and B
                                                    // (iColMap 4) give an imported B the iColMap 4.
                                                    arrVWScreenFields[iVFCount].iColMap = iScreenFieldOrder;
                                                    // The iFieldOrder copied here is replaced just below
                                                    // by the table's maximum order plus one.
                                                    arrVWScreenFields[iVFCount].iFieldOrder = iFieldOrder;
                                                }
                                        }
                                    }
                                }
                                // Every imported screen field gets a new iFieldOrder, including
                                // those that are skipped for an empty caption.
                                for (iSCount = 0; iSCount < arrVWScreenFields.Count; iSCount++)
                                {
                                    // ISNULL(MAX(iFieldOrder),0) yields 0 for a voucher type with
                                    // no screen fields, so the first field gets order 1. The
                                    // voucher type used is the field's own iVoucherType, not the
                                    // settings entry's.
                                    strSql = string.Format("select ISNULL(MAX(iFieldOrder),0) from cCore_VoucherScreenFields{0} WITH (ReadUncommitted)" +
                                                            " where iVoucherType = {1}", GetSuffix(iCompanyId), (int)(arrVWScreenFields[iSCount].iVoucherType));
                                    dbCmd = db.GetSqlStringCommand(strSql);
                                    int iOrder = Convert.ToInt32(db.ExecuteScalar(dbCmd));

                                    // If the table's maximum is 6, this field gets 7. The query
                                    // runs again for each field, so a row added by the previous
                                    // save is counted for the next one.
                                    arrVWScreenFields[iSCount].iFieldOrder = (short)(iOrder + 1);
                                        // Fields with a null or empty caption are not saved.
                                        if(arrVWScreenFields[iSCount].sCaption !=null  && arrVWScreenFields[iSCount].sCaption.Length > 0 )
                                            SaveVoucherScreenFields(arrVWScreenFields[iSCount], ref iScreenFieldOrder, iCompanyId);
                                }
                            }

                            // Voucher fields get a SQL column type in sColumnToType and may be
                            // renamed before saving.
                            if (objExportData.ArrVoucherSettings[iVCreated].VoucherFields != null)
                            {
                                arrVWVoucherFields = objExportData.ArrVoucherSettings[iVCreated].VoucherFields.ToList<VWVoucherFields>();

                                // With existing voucher fields present, the column type comes from
                                // a matching target field when one exists. Otherwise it comes from
                                // the imported data type.
                                if (objSettings.VoucherFields != null)
                                {
                                    for (i = 0; i < objSettings.VoucherFields.Length; i++)
                                    {
                                        // The type query below depends only on iVFCount, not on i,
                                        // so each imported field gets the same sColumnToType on
                                        // every pass of the outer loop.
                                        for (iVFCount = 0; iVFCount < arrVWVoucherFields.Count; iVFCount++)
                                        {
                                            // iCount is declared inside this loop and starts at 0
                                            // each time, so a rename below always appends "_0".
                                            int iCount = 0;
                                                // Looks for a target field with the same caption
                                                // among the fields attached to the imported field's
                                                // voucher type. LIKE treats % or _ in a caption as
                                                // wildcards. The caption is passed as a parameter,
                                                // and null is sent as an empty string.
                                                strSql = string.Format(@"select iDataTypeId from cCore_Fields WITH (ReadUncommitted)  where iFieldId in 
                                                (select iUniqueId from cCore_VoucherFields{0}  WITH (ReadUncommitted) where iVoucherType = {1}) 
                                                and sCaption like @sCaption", GetSuffix(iCompanyId), objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].iVoucherType);
                                                dbCmd = db.GetSqlStringCommand(strSql);
                                                db.AddInParameter(dbCmd, "@sCaption", DbType.String, objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sCaption ?? string.Empty);
                                                // This reader is not in a using block; it is closed
                                                // explicitly after the type has been chosen.
                                                objReader = db.ExecuteReader(dbCmd);

                                                // Only the first matching row counts. When nothing
                                                // matches, the else branch takes the type from
                                                // GetDataType with the imported iDataTypeId and
                                                // iMaxSize.
                                                if (objReader.Read())
                                                {
                                                    // iMasterType actually holds the matched field's
                                                    // iDataTypeId, read by ordinal.
                                                    iMasterType = Convert.ToInt32(objReader[0]);

                                                    // Each data type maps to a SQL column type string
                                                    // with a leading space. Text and formula become
                                                    // nvarchar of iMaxSize, or nvarchar(60) when
                                                    // iMaxSize is 0; for example, 0 gives "
                                                    // nvarchar(60)" and 100 gives " nvarchar(100)".
                                                    // Unlisted types give an empty string.
                                                    switch ((Focus.Common.DataStructs.MasterDataType)iMasterType)
                                                    {
                                                        case Focus.Common.DataStructs.MasterDataType.TYPETEXT:
                                                        case Focus.Common.DataStructs.MasterDataType.TYPEFORMULA:
                                                            // This writes to the package field, which is the
                                                            // same object as arrVWVoucherFields[iVFCount].
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = string.Format(" nvarchar({0})", 
                                                                ((objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].iMaxSize == 0) ? 60 : objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].iMaxSize));
                                                            break;
                                                        case MasterDataType.TYPEBOOL:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = " bit";
                                                            break;
                                                        case MasterDataType.TYPEDATE:
                                                        case MasterDataType.TYPEINT:
                                                        case MasterDataType.TYPESYNCNO:
                                                        case MasterDataType.TYPEMASTER:
                                                        case MasterDataType.TYPECHILD:
                                                        case MasterDataType.TYPERELATION:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = " int";
                                                            break;
                                                        case MasterDataType.TYPEDOUBLE:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = " decimal(28,10)";
                                                            break;
                                                        case MasterDataType.TYPELONG:
                                                        case MasterDataType.TYPEUNIQUEIDENTIFIER:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = " bigint";
                                                            break;
                                                        case MasterDataType.TYPEFILE:
                                                        case MasterDataType.TYPEIMAGE:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = " varbinary(MAX)";
                                                            break;
                                                        case MasterDataType.TYPETIMESTAMP:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = " timestamp";
                                                            break;
                                                        default:
                                                            objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = "";
                                                            break;
                                                    }
                                                }
                                                else
                                                    objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sColumnToType = GetDataType(arrVWVoucherFields[iVFCount].iDataTypeId,
                                                        objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].iMaxSize);
                                            // The reader must be closed before the next pass
                                            // issues another command.
                                            objReader.Close();
                                            // A clash is the same sFieldName as an existing field
                                            // under a different caption. Such a field is renamed
                                            // to name_0, so an imported "Rate" clashing with an
                                            // existing "Rate" becomes "Rate_0".
                                            if (arrVWVoucherFields[iVFCount].sFieldName == objSettings.VoucherFields[i].sFieldName
                                                && arrVWVoucherFields[iVFCount].sCaption != objSettings.VoucherFields[i].sCaption)
                                            {
                                                arrVWVoucherFields[iVFCount].sFieldName = string.Format("{0}_{1}", objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].sFieldName, iCount);
                                                iCount++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no existing voucher fields, each imported field's
                                    // column type comes straight from its own iDataTypeId, using
                                    // the same mapping as above.
                                    for (iVFCount = 0; iVFCount < arrVWVoucherFields.Count; iVFCount++)
                                    {
                                        switch ((Focus.Common.DataStructs.MasterDataType)arrVWVoucherFields[iVFCount].iDataTypeId)
                                        {
                                            case Focus.Common.DataStructs.MasterDataType.TYPETEXT:
                                            case Focus.Common.DataStructs.MasterDataType.TYPEFORMULA:
                                                // iMaxSize is read from the package entry at the
                                                // same index, which is the same object as the list
                                                // element.
                                                arrVWVoucherFields[iVFCount].sColumnToType = string.Format(" nvarchar({0})", ((objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].iMaxSize == 0) ? 60 : objExportData.ArrVoucherSettings[iVCreated].VoucherFields[iVFCount].iMaxSize));
                                                break;
                                            case MasterDataType.TYPEBOOL:
                                                arrVWVoucherFields[iVFCount].sColumnToType = " bit";
                                                break;
                                            case MasterDataType.TYPEDATE:
                                            case MasterDataType.TYPEINT:
                                            case MasterDataType.TYPESYNCNO:
                                            case MasterDataType.TYPEMASTER:
                                            case MasterDataType.TYPECHILD:
                                            case MasterDataType.TYPERELATION:
                                                arrVWVoucherFields[iVFCount].sColumnToType = " int";
                                                break;
                                            case MasterDataType.TYPEDOUBLE:
                                                arrVWVoucherFields[iVFCount].sColumnToType = " decimal(28,10)";
                                                break;
                                            case MasterDataType.TYPELONG:
                                            case MasterDataType.TYPEUNIQUEIDENTIFIER:
                                                arrVWVoucherFields[iVFCount].sColumnToType = " bigint";
                                                break;
                                            case MasterDataType.TYPEFILE:
                                            case MasterDataType.TYPEIMAGE:
                                                arrVWVoucherFields[iVFCount].sColumnToType = " varbinary(MAX)";
                                                break;
                                            case MasterDataType.TYPETIMESTAMP:
                                                arrVWVoucherFields[iVFCount].sColumnToType = " timestamp";
                                                break;
                                            default:
                                                arrVWVoucherFields[iVFCount].sColumnToType = "";
                                                break;
                                        }
                                    }
                                }
                                // Only fields with a non-empty caption are saved. Each save is
                                // first written to Fields.log with its caption and voucher type.
                                for (iFVCount = 0; iFVCount < arrVWVoucherFields.Count; iFVCount++)
                                {
                                    if (arrVWVoucherFields[iFVCount].sCaption != null && arrVWVoucherFields[iFVCount].sCaption.Length > 0)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Fields.log", string.Format("IMport VW Field: {0}, VoucherType: {1}", arrVWVoucherFields[iFVCount].sCaption, arrVWVoucherFields[iFVCount].iVoucherType));
                                        SaveVoucherFields(arrVWVoucherFields[iFVCount], iCompanyId);
                                    }
                                }
                            }   
                        }
                    }

                }

                // The second phase runs even when the package has no settings entries.
                if (objExportData != null && objExportData.ArrVoucherViews != null && objExportData.ArrVoucherViews.Length > 0)
                {
                    //Start Voucher settings
                    for (iViewCounter = 0; iViewCounter < objExportData.ArrVoucherViews.Length; iViewCounter++)
                    {
                        // A view-group entry with null or empty ArrViews is skipped entirely.
                        if (objExportData.ArrVoucherViews[iViewCounter].ArrViews != null && objExportData.ArrVoucherViews[iViewCounter].ArrViews.Length > 0)
                        {
                            for (i = 0; i < objExportData.ArrVoucherViews[iViewCounter].ArrViews.Length; i++)
                            {
                                // A fresh builder per view, so user lists from the previous view
                                // never carry over.
                                sbView = new StringBuilder();

                                // Views without exported users skip the user mapping and keep
                                // ArrUsers as exported.
                                if (objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers != null && objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers.Length > 0)
                                {
                                    if (objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers.Length > 0)
                                    {
                                        // Builds an SQL IN list from the user ids; ArrUsers
                                        // {2,5,9} becomes "(2,5,9)".
                                        sbView.Append("(" + objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers[0]);

                                        for (iFVCount = 1; iFVCount < objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers.Length; iFVCount++)
                                            sbView.Append("," + objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers[iFVCount]);

                                        sbView.Append(")");
                                    }

                                    // Users are matched across databases by login name. The ids
                                    // give the login names found in mSec_Users, and each name
                                    // present in lstExistUsers is resolved back to an iUserId.
                                    if (sbView.Length > 0)
                                    {
                                        lstDocUsers.Clear();
                                        lstIntUsers.Clear();

                                        // The id list is formatted directly into the SQL, and
                                        // mSec_Users has no company suffix.
                                        strSql = string.Format("select sLoginName from mSec_Users WITH (ReadUncommitted) where iUserId in {0}", sbView);
                                        dbCmd = db.GetSqlStringCommand(strSql);
                                        objReader = db.ExecuteReader(dbCmd);

                                        while (objReader.Read())
                                            lstDocUsers.Add(Convert.ToString(objReader["sLoginName"]));

                                        objReader.Close();

                                        // Reads all login names in mSec_Users and appends them to
                                        // lstExistUsers.
                                        strSql = string.Format("select sLoginName from mSec_Users WITH (ReadUncommitted) ");
                                        dbCmd = db.GetSqlStringCommand(strSql);
                                        objReader = db.ExecuteReader(dbCmd);

                                        while (objReader.Read())
                                        {
                                            lstExistUsers.Add(Convert.ToString(objReader["sLoginName"]));
                                        }

                                        objReader.Close();

                                        // If none of the exported ids exist in mSec_Users,
                                        // ArrUsers is left holding the original ids.
                                        if (lstDocUsers.Count > 0)
                                        {
                                            for (j = 0; j < lstDocUsers.Count; j++)
                                            {
                                                for (iSCount = 0; iSCount < lstExistUsers.Count; iSCount++)
                                                {
                                                    // Login names are compared with ==, an exact
                                                    // case-sensitive string match.
                                                    if (lstDocUsers[j] == lstExistUsers[iSCount])
                                                    {
                                                        bVal = true;
                                                        break;
                                                    }
                                                }
                                                if (bVal)
                                                {
                                                    strSql = "select iUserId from mSec_Users WITH (ReadUncommitted) where sLoginName = @sLoginName";
                                                    dbCmd = db.GetSqlStringCommand(strSql);
                                                    db.AddInParameter(dbCmd, "@sLoginName", DbType.String, lstDocUsers[j] ?? string.Empty);
                                                    // The login name goes in as a parameter.
                                                    // Convert.ToInt32 turns a null scalar into 0, and
                                                    // the check below drops that result.
                                                    int iUserId = Convert.ToInt32(db.ExecuteScalar(dbCmd));

                                                    if (iUserId > 0)
                                                        lstIntUsers.Add(iUserId);
                                                }
                                            }
                                            // For example, ArrUsers {2,5} where only 2 has a row
                                            // with a matching login name becomes {2}.
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrUsers = lstIntUsers.ToArray();
                                        }
                                    }
                                }
                                //End Voucher View Users

                                //start voucher view fields

                                if (objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields != null && objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields.Length > 0)
                                {
                                    // Each view field is refreshed from the target's document
                                    // fields of the voucher type stamped on it at export.
                                    for (iVFCount = 0; iVFCount < objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields.Length; iVFCount++)
                                    {
                                        // GetDocFields is called once per view field and filtered
                                        // by iFieldId. ToArray runs the filter at once, so the
                                        // captured loop variables are read while they still hold
                                        // the current indexes.
                                        VWVoucherFields[] arrFields = GetDocFields(objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].iVoucherType, iCompanyId, iLoginId, 0)
                                               .Where(X => X.iFieldId == objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].iFieldId).ToArray();

                                        // A view field whose iFieldId is not among the target's
                                        // document fields keeps all its exported properties.
                                        if (arrFields.Length > 0)
                                        {
                                            // Field name, filter, mandatory flag, column mapping,
                                            // formula settings, net and stock flags and field
                                            // order are taken from the target's document field.
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].sFieldName = arrFields[0].sFieldName;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].sFilterCondition = arrFields[0].sFilterCondition;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].bMandatory = arrFields[0].bMandatory;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].iColMap = arrFields[0].iColMap;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].FormulaBehaviour = arrFields[0].FormulaBehaviour;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].iAddToNet = arrFields[0].iAddToNet;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].iAddToStock = arrFields[0].iAddToStock;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].sFormula = arrFields[0].sFormula;
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].ArrFields[iVFCount].iFieldOrder = arrFields[0].iFieldOrder;
                                            // The bNew set here is replaced after this loop by the
                                            // check on view name.
                                            objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].bNew = true;
                                        }
                                    }
                                }

                                //end voucher view fields
                                strSql = string.Format("SELECT COUNT(*) FROM cCore_VoucherViews{0} WITH (ReadUncommitted) " + 
                                                       "WHERE iVoucherType = {1} AND sViewName = @sViewName", 
                                                       GetSuffix(iCompanyId), objExportData.ArrVoucherViews[iViewCounter].VoucherType);
                                // bNew is true only when the voucher type has no view with this
                                // name, and SaveVoucherViewFields receives the view with that
                                // value. The name is passed as a parameter; null becomes an empty
                                // string.
                                dbCmd = db.GetSqlStringCommand(strSql);
                                db.AddInParameter(dbCmd, "@sViewName", DbType.String, objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].sViewName ?? string.Empty);
                                objExportData.ArrVoucherViews[iViewCounter].ArrViews[i].bNew = (int)(db.ExecuteScalar(dbCmd)) > 0 ? false : true; 
                                SaveVoucherViewFields(objExportData.ArrVoucherViews[iViewCounter].ArrViews[i], objExportData.ArrVoucherViews[iViewCounter].VoucherType, iCompanyId);
                            }
                        }
                    }
                }

                // True even if some settings entries were skipped because their current settings
                // could not be loaded.
                return true;
            }
            catch (Exception ex)
            {
                // The exception message goes to Import.txt and m_strCatchException before false is
                // returned.
                Focus.Common.DataStructs.FConvert.LogFile("Import.txt", "EXCEPTION Import:\t" + DateTime.Now + "\t" + ex.Message);
                m_strCatchException = ex.Message;
                return false;
            }
            finally
            {
                // Only the most recent command's connection is checked. If it has no connection or
                // it is not open, nothing is closed here.
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns true when no matching row exists, so true means the name is not yet used for
        /// that voucher type. With bVoucherField set, it checks voucher fields by sFieldName;
        /// otherwise it checks screen fields by sCaption. Nothing is caught, so a query failure
        /// reaches the caller.
        /// </summary>
        private bool CheckFieldExists(string strFieldName, int iVoucherType, int iCompId, bool bVoucherField )
        {
            Database db = DatabaseWrapper.GetDatabase(iCompId);
            string strSql = string.Empty;
            DbCommand dbCmd = null;
            if (bVoucherField)
            {
                // Joins cCore_Fields to the suffixed voucher-field table on iFieldId = iUniqueId,
                // limited to the voucher type.
                strSql = string.Format(@"select COUNT(*) from cCore_Fields  WITH (ReadUncommitted) 
                    join cCore_VoucherFields{0} WITH (ReadUncommitted) on cCore_Fields.iFieldId = cCore_VoucherFields{0}.iUniqueId
                    where iVoucherType = {1} and sFieldName = @sName", GetSuffix(iCompId), iVoucherType);
            }
            else
            {
                // Same join against the suffixed screen-field table, but matched on caption.
                strSql = string.Format(@"select COUNT(*) from cCore_Fields  WITH (ReadUncommitted) 
                    join cCore_VoucherScreenFields{0} WITH (ReadUncommitted) on cCore_Fields.iFieldId = cCore_VoucherScreenFields{0}.iUniqueId
                    where iVoucherType = {1} and sCaption = @sName", GetSuffix(iCompId), iVoucherType);
            }

            dbCmd = db.GetSqlStringCommand(strSql);
            // A null name is sent as an empty string, so it matches only fields whose name or
            // caption is empty.
            db.AddInParameter(dbCmd, "@sName", DbType.String, strFieldName ?? string.Empty);

            // Convert.ToInt32 accepts whatever integer type the driver boxes for COUNT(*), and
            // zero is the only case that returns true.
            if (Convert.ToInt32(db.ExecuteScalar(dbCmd)) == 0)
                return true;

            return false;
        }
        #endregion

        #endregion
    }
    #endregion
}
