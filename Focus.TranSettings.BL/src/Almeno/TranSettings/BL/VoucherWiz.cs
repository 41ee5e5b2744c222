using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.DataLayer;
using Focus.TranSettings.DataStructs;
using FilterCriteria = Focus.Masters.DataStructs.FilterCriteria;
using Focus.Common.BL;
using Focus.Pronghorn.BL;
 
namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        #region LoadGeneralSettings
        /// <summary>
        /// Reads iARAPBillAdj and iARAPOptions of one voucher type from the company's
        /// cCore_Vouchers table. When no row matches, the object comes back with the values set by
        /// its constructor. On any exception it returns null and leaves the message in
        /// m_strCatchException, so callers must test for null before using the result.
        /// </summary>
        public GeneralVoucherSettings LoadGeneralSettings(int iVoucherType, int iCompId)
        {
            IDataReader oReader = null;
            DbCommand cmdLoadGeneralSettings = null;
            string strSql = null;

            // Created before the query so that a voucher type with no row still yields a usable
            // object rather than null.
            GeneralVoucherSettings settings = new GeneralVoucherSettings();

            try
            {
                Database objDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                
                // GetSuffix(iCompId) appends the company suffix to the table name, so each company
                // reads its own copy of cCore_Vouchers. The ReadUncommitted hint lets SQL Server
                // read without waiting on locks held by other writers.
                strSql = string.Format("select iARAPBillAdj, iARAPOptions from cCore_Vouchers{0}  with (ReadUncommitted) where iVoucherType = {1}", GetSuffix(iCompId), iVoucherType);

                cmdLoadGeneralSettings = objDatabase.GetSqlStringCommand(strSql);
                oReader = objDatabase.ExecuteReader(cmdLoadGeneralSettings);

                // Only the first row is used. If several rows share the voucher type, the rest are
                // ignored.
                if (oReader.Read())
                {
                    // Convert.ToInt32 throws InvalidCastException on a DBNull column. That
                    // exception is caught below and turns the whole call into a null result.
                    settings.ARAPBillAdj = Convert.ToInt32(oReader["iARAPBillAdj"]);
                    settings.ARAPOptions = Convert.ToInt32(oReader["iARAPOptions"]);
                }
            }
            catch (Exception ex)
            {
                // The message is kept on the instance because the null return carries no detail of
                // its own.
                this.m_strCatchException = ex.Message;
                return null;
            }
            finally
            {
                // Runs on both the success and the failure path, so the reader is closed even when
                // the mapping throws.
                if (oReader != null && !oReader.IsClosed)
                    oReader.Close();
            }
            return settings;
        }
        #endregion

        #region LoadMaster
        /// <summary>
        /// Runs the stored procedure pCore_GetMastersFieldId with no parameters and maps each row
        /// to an IdNamePair. On failure the result is a one-element array with ID -1 and the
        /// exception message as Name, so callers tell an error from data by that first entry.
        /// </summary>
        public IdNamePair[] LoadMaster(int iCompanyId)
        {
            List<IdNamePair> alFields = new List<IdNamePair>();
            DbCommand cmd_FillAllMastersFields = null;
            try
            {
                Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // The procedure name is passed as command text. Setting CommandType to
                // StoredProcedure on the next line makes the provider execute it as a procedure
                // call rather than as an ad hoc statement.
                cmd_FillAllMastersFields = objDatabase.GetSqlStringCommand("pCore_GetMastersFieldId");
                cmd_FillAllMastersFields.CommandType = CommandType.StoredProcedure;
                IDataReader oDataReader = objDatabase.ExecuteReader(cmd_FillAllMastersFields);

                while (oDataReader.Read())
                {
                    IdNamePair idnu = new IdNamePair();
                    // Columns are read by position, so the procedure must return the integer id
                    // first and the name second.
                    idnu.ID = Convert.ToInt32(oDataReader[0]);
                    idnu.Name = Convert.ToString(oDataReader[1]);
                    alFields.Add(idnu);
                }
                oDataReader.Close();
            }
            catch (Exception ex)
            {
                // Discards any rows read before the failure, so the caller receives only the error
                // marker and never a partial list.
                alFields.Clear();
                IdNamePair idnu = new IdNamePair();
                idnu.ID = -1;
                idnu.Name = ex.Message;
                alFields.Add(idnu);
            }
            finally
            {
                // Closes the command's connection when it is still open after the reader has
                // finished.
                if (cmd_FillAllMastersFields.Connection.State != ConnectionState.Closed)
                    cmd_FillAllMastersFields.Connection.Close();
            }
            return alFields.ToArray();
        }
        #endregion

        #region LoadVoucherSeries
        /// <summary>
        /// Reads the numbering-series parts of a voucher type in iSeq order. It has no try/catch,
        /// so any database or conversion exception reaches the caller.
        /// </summary>
        public VWVoucherSeries[] LoadVoucherSeries(int iVoucherType, int iCompId)
        {
            // The stored iSeq is used only for ordering; the objects are renumbered from this
            // counter in read order. For example, rows stored with iSeq 3, 7 and 9 arrive as
            // sequences 0, 1 and 2.
            byte seq = 0;
            List<VWVoucherSeries> seriesList = new List<VWVoucherSeries>();
            Database objDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            string strQry = string.Format(@"select iType, sField, iStartPos, iNumChars from cCore_VoucherSeries{0} with (ReadUncommitted) 
                                            where iVoucherType = {1} order by iSeq",GetSuffix(iCompId), iVoucherType);
            DbCommand cmd = objDatabase.GetSqlStringCommand(strQry);
            IDataReader reader = objDatabase.ExecuteReader(cmd);

            while (reader.Read())
            {
                // Constructor arguments are, in order: sequence, part type, field text, start
                // position and character count. Columns are read by position, matching the select
                // list.
                seriesList.Add(new VWVoucherSeries(seq++,  //iSeq
                                                Convert.ToInt16(reader.GetValue(0)), //Type                                
                                                reader.GetValue(1).ToString(),  //field
                                                Convert.ToInt16(reader.GetValue(2)),  //startpos                                
                                                Convert.ToInt16(reader.GetValue(3))));  //numchars  
            }
            reader.Close();
            // The reader is closed first; the connection is then closed only if it is still open.
            if (cmd.Connection.State == ConnectionState.Open)
                cmd.Connection.Close();

            return seriesList.ToArray();
        }
        #endregion

        #region LoadExtraFields
        /// <summary>
        /// Returns caption and field id pairs for one voucher type. bLayout selects the table: true
        /// reads cCore_VoucherFields filtered on bHeader, and false reads cCore_VoucherScreenFields
        /// ordered by iFieldOrder. On error it returns a single pair with ID -1 and the exception
        /// message, as LoadMaster does.
        /// </summary>
        public IdNamePair[] LoadExtraFields(int iVoucherType, bool bHeader, bool bLayout, int iCompId)
        {
            List<IdNamePair> fieldList = new List<IdNamePair>();
            DbCommand cmd = null;
            IDataReader oDataReader = null;
            IdNamePair idnu = null;
            string strQry = null;
            try
            {
                Database objDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                
                // Convert.ToByte turns the flag into 1 or 0 for comparison with the bit column.
                // The layout query has no ORDER BY, so its rows come in whatever order the server
                // returns. In the screen-field branch the same bHeader value is compared with
                // bFooter, so passing true there selects footer rows.
                if (bLayout)
                    strQry = string.Format(@"select sCaption,cCore_VoucherFields{0}.iFieldId from cCore_VoucherFields{0}  with (ReadUncommitted) join cCore_Fields  with (ReadUncommitted) on cCore_Fields.iFieldId = cCore_VoucherFields{0}.iUniqueId 
                            where iVoucherType = {1} and bHeader = {2}", GetSuffix(iCompId), iVoucherType, Convert.ToByte(bHeader));
                else
                    strQry = string.Format(@"select sCaption, cCore_VoucherScreenFields{0}.iFieldId from cCore_VoucherScreenFields{0}  with (ReadUncommitted) 
                            join cCore_Fields  with (ReadUncommitted) on cCore_Fields.iFieldId = cCore_VoucherScreenFields{0}.iUniqueId 
                            where iVoucherType = {1} and bFooter = {2} order by iFieldOrder", GetSuffix(iCompId), iVoucherType, Convert.ToByte(bHeader));

                cmd = objDatabase.GetSqlStringCommand(strQry);
                oDataReader = objDatabase.ExecuteReader(cmd);

                while (oDataReader.Read())
                {
                    idnu = new IdNamePair();
                    // The id comes from the voucher table's own iFieldId, not from cCore_Fields;
                    // the caption comes from the joined cCore_Fields row. The column positions are
                    // the reverse of LoadMaster's.
                    idnu.ID = Convert.ToInt32(oDataReader[1]);
                    idnu.Name = oDataReader[0].ToString();

                    fieldList.Add(idnu);
                }
                oDataReader.Close();

                return fieldList.ToArray();
            }
            catch (Exception ex)
            {
                return new IdNamePair[] { new IdNamePair { ID = -1, Name = ex.Message} };
            }
            finally
            {
                // Closes the connection in both the success and the error case before the method
                // returns.
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }
        #endregion

        #region LoadVoucherFields
        /// <summary>
        /// Builds a VWVoucherSettings holding every layout field of one voucher type on one side,
        /// header or body, together with each field's filter criteria, external modules and
        /// increment series. A failure while reading sets VoucherType to -1 and puts the message in
        /// RateFormula. Any fields already read stay in the object. CopyFieldDetails runs outside
        /// the try, so its exceptions propagate.
        /// </summary>
        public VWVoucherSettings LoadVoucherFields(IdNamePair[] arrFields, int iVoucherType, bool bHeader, int iComp)
        {
            string strUniqeSQL = string.Empty;
            int iItem = 0;
            int iItem2 = 0;
            string strFieldList = string.Empty;
            string strQry = string.Empty;
            // The suffix is computed once here and reused for every company-specific table name in
            // this method.
            string sSuffix = FConvert.GetSuffix(iComp);
            IDataReader dataReader = null;
            Database objDatabase = null;
            DbCommand cmd = null;
            // One scratch list serves every stage. It is replaced or cleared between stages, and
            // each stage copies its contents out with ToArray before it is reused.
            ArrayList AL = new ArrayList();
            VWVoucherSettings vwvSettings = new VWVoucherSettings();

            #region CopyFieldDetails

            // Builds a comma-separated id list. For ids 5, 9 and 12 the loop produces "5,9,12,",
            // and the Remove below trims it to "5,9,12".
            while (iItem < arrFields.Length)
            {
                strFieldList = strFieldList + arrFields[iItem].ID + ",";
                iItem++;
            }
            //Copy the Fields, if they do not exist under the vouchers
            if (strFieldList.Length > 0)
            {
                // Trims the trailing comma. The length check above skips the copy entirely when
                // arrFields is empty.
                strFieldList = strFieldList.Remove(strFieldList.Length - 1, 1);
                CopyFieldDetails(arrFields, iVoucherType, strFieldList, iComp);
            }
            #endregion

            #region Read Field Details
            try
            {
                objDatabase = DatabaseWrapper.GetDatabase(iComp, -1, false);
                //Fields
                strQry =
                    string.Format(@"SELECT a.iFieldId,bHeader,sFieldName,sCaption,iDataTypeId,iMaxSize,
                                           sDefaultValue,iDisplayControlType,iCalenderType,iNoDecimal,bDefault,dMinimumValue,
                                           dMaximumValue,iMasterLink,sGroupName,sEntryValidation,sValidationMessage,sToolTip,iDebitAccount,iCreditAccount,
                                           sBannerText,sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,
                                           sExternalDisplayMember,sFilterCondition,sMandatoryFields,sVariableName,iFieldOrder,
                                           bHidden,bReadOnly,bMandatory,bClearDate, bInformationField,bSpellCheck,bAuditTrial,
                                           bNotAvailableForReports,bMergeField,bMassUpdate,bCannotBeExported,bCannotBeImported,
                                           iBehaviour,bWordWrap,iScrollBar,iColSpan,iRowSpan,iCharacterCasing,iTextAlign," + FDataLayer.SQL_ISNULL("biFont","0x0") + @"biFont,
                                           iBackColor,bExternalModuleAttached,bRuleAttached,iIntervalValue, ISNULL(iUnique, 0) iUnique
                                           FROM cCore_VoucherFields{0} a  with (ReadUncommitted) JOIN cCore_Fields b  with (ReadUncommitted) ON a.iUniqueId=b.iFieldId
                                           WHERE iVoucherType={1} and bHeader={2} order by iFieldOrder",
                                                                        sSuffix, iVoucherType, Convert.ToByte(bHeader));
                
                // The query joins a.iUniqueId to cCore_Fields.iFieldId and orders by iFieldOrder.
                // SQL_ISNULL replaces a NULL biFont with 0x0, so the byte[] cast below always
                // receives an array, and ISNULL gives iUnique 0 when it is NULL.
                cmd = objDatabase.GetSqlStringCommand(strQry);
                dataReader = objDatabase.ExecuteReader(cmd);
                while (dataReader.Read())
                {
                    VWVoucherFields voucherFields = new VWVoucherFields();

                    voucherFields.iFieldId = Convert.ToInt32(dataReader["iFieldId"]);
                    voucherFields.iVoucherType = iVoucherType;
                    // The database stores a header flag, but the object stores the opposite, a
                    // body flag, so the value is inverted here.
                    voucherFields.bBody = !Convert.ToBoolean(dataReader["bHeader"]);
                    voucherFields.sFieldName = Convert.ToString(dataReader["sFieldName"]);
                    voucherFields.sCaption = Convert.ToString(dataReader["sCaption"]);
                    voucherFields.iDataTypeId = Convert.ToByte(dataReader["iDataTypeId"]);
                    voucherFields.iMaxSize = Convert.ToInt32(dataReader["iMaxSize"]);
                    voucherFields.sDefaultValue = Convert.ToString(dataReader["sDefaultValue"]);
                    voucherFields.iDisplayControlType = Convert.ToByte(dataReader["iDisplayControlType"]);
                    voucherFields.iCalenderType = Convert.ToByte(dataReader["iCalenderType"]);
                    voucherFields.iNoDecimal = Convert.ToByte(dataReader["iNoDecimal"]);
                    voucherFields.bDefault = Convert.ToBoolean(dataReader["bDefault"]);
                    voucherFields.dMinimumValue = Convert.ToDouble(dataReader["dMinimumValue"]);
                    voucherFields.dMaximumValue = Convert.ToDouble(dataReader["dMaximumValue"]);
                    voucherFields.iMasterLink = Convert.ToInt32(dataReader["iMasterLink"]);
                    voucherFields.sGroupName = Convert.ToString(dataReader["sGroupName"]);
                    voucherFields.sEntryValidation = Convert.ToString(dataReader["sEntryValidation"]);
                    voucherFields.sValidationMessage = Convert.ToString(dataReader["sValidationMessage"]);
                    voucherFields.iCreditAccount = Convert.ToInt32(dataReader["iCreditAccount"]);
                    voucherFields.iDebitAccount = Convert.ToInt32(dataReader["iDebitAccount"]);
                    voucherFields.sToolTip = Convert.ToString(dataReader["sToolTip"]);
                    voucherFields.sBannerText = Convert.ToString(dataReader["sBannerText"]);
                    voucherFields.sRegularExpression = Convert.ToString(dataReader["sRegularExpression"]);
                    voucherFields.sErrorMessage = Convert.ToString(dataReader["sErrorMessage"]);
                    voucherFields.sExternalTableName = Convert.ToString(dataReader["sExternalTableName"]);
                    voucherFields.sExternalValueMember = Convert.ToString(dataReader["sExternalValueMember"]);
                    voucherFields.sExternalDisplayMember = Convert.ToString(dataReader["sExternalDisplayMember"]);
                    voucherFields.sFilterCondition = Convert.ToString(dataReader["sFilterCondition"]);
                    voucherFields.sMandatoryFields = Convert.ToString(dataReader["sMandatoryFields"]);
                    voucherFields.sVariableName = Convert.ToString(dataReader["sVariableName"]);
                    voucherFields.iFieldOrder = Convert.ToInt16(dataReader["iFieldOrder"]);
                    voucherFields.bHidden = Convert.ToBoolean(dataReader["bHidden"]);
                    voucherFields.bReadOnly = Convert.ToBoolean(dataReader["bReadOnly"]);
                    voucherFields.bMandatory = Convert.ToBoolean(dataReader["bMandatory"]);
                    // Only bClearDate is checked for DBNull. The other Convert calls to numeric or
                    // boolean types throw on DBNull, which ends in the catch block.
                    // Convert.ToString maps DBNull to an empty string.
                    voucherFields.bClearDate = dataReader["bClearDate"] == DBNull.Value ? false : Convert.ToBoolean(dataReader["bClearDate"]);
                    voucherFields.bInformationField = Convert.ToBoolean(dataReader["bInformationField"]);
                    voucherFields.bSpellCheck = Convert.ToBoolean(dataReader["bSpellCheck"]);
                    voucherFields.bAuditTrial = Convert.ToBoolean(dataReader["bAuditTrial"]);
                    voucherFields.bNotAvailableForReports = Convert.ToBoolean(dataReader["bNotAvailableForReports"]);
                    voucherFields.bMergeField = Convert.ToBoolean(dataReader["bMergeField"]);
                    voucherFields.bMassUpdate = Convert.ToBoolean(dataReader["bMassUpdate"]);
                    voucherFields.bCannotBeExported = Convert.ToBoolean(dataReader["bCannotBeExported"]);
                    voucherFields.bCannotBeImported = Convert.ToBoolean(dataReader["bCannotBeImported"]);
                    voucherFields.iBehaviour = Convert.ToByte(dataReader["iBehaviour"]);
                    voucherFields.bWordWrap = Convert.ToBoolean(dataReader["bWordWrap"]);
                    voucherFields.iScrollBar = Convert.ToByte(dataReader["iScrollBar"]);
                    voucherFields.iColSpan = Convert.ToByte(dataReader["iColSpan"]);
                    voucherFields.iRowSpan = Convert.ToByte(dataReader["iRowSpan"]);
                    voucherFields.iCharacterCasing = Convert.ToByte(dataReader["iCharacterCasing"]);
                    voucherFields.iTextAlign = Convert.ToByte(dataReader["iTextAlign"]);
                    // A direct cast, which succeeds only because the query never returns NULL for
                    // biFont.
                    voucherFields.biFont = (byte[])dataReader["biFont"];
                    voucherFields.iBackColor = Convert.ToInt32(dataReader["iBackColor"]);
                    voucherFields.bExternalModuleAttached = Convert.ToBoolean(dataReader["bExternalModuleAttached"]);
                    voucherFields.bRuleAttached = Convert.ToBoolean(dataReader["bRuleAttached"]);
                    voucherFields.iIntervalValue = Convert.ToInt32(dataReader["iIntervalValue"]);
                    voucherFields.iUnique = Convert.ToByte(dataReader["iUnique"]);
                    AL.Add(voucherFields);
                }

                // When no rows match, VoucherFields is left unassigned, and both later stages test
                // it for null and empty before looping.
                if (AL.Count > 0)
                    vwvSettings.VoucherFields = (VWVoucherFields[])AL.ToArray(typeof(VWVoucherFields));

                dataReader.Close();

                #region Read Filter Criteria
                //Filter Criteria
                if (vwvSettings.VoucherFields != null && vwvSettings.VoucherFields.Length != 0)
                {
                    AL = new ArrayList();
                    iItem = 0;
                    for (; iItem < vwvSettings.VoucherFields.Length; iItem++)
                    {
                        // Each call returns a fresh list of criteria for one field id. strUniqeSQL
                        // is passed by reference across every call, so its value carries from one
                        // field to the next.
                        AL = ReadLayoutFieldFilterCriteria(sSuffix, vwvSettings.VoucherFields[iItem].iFieldId, objDatabase, ref strUniqeSQL,
                                                            iComp);

                        if (AL.Count > 0)
                            vwvSettings.VoucherFields[iItem].ArrFilterCriteria =
                                (FilterCriteria[])AL.ToArray(typeof(FilterCriteria));
                    }
                }
                #endregion

                #region Read External Modules and Increment
                if (vwvSettings.VoucherFields != null && vwvSettings.VoucherFields.Length != 0)
                {
                    iItem = 0;
                    for (; iItem < vwvSettings.VoucherFields.Length; iItem++)
                    {
                        // Fields with id 0 get no external modules and no increment series.
                        if (vwvSettings.VoucherFields[iItem].iFieldId != 0)
                        {
                            #region External Modules

                            // Clearing is harmless to the criteria stored above, because ToArray
                            // copied them into their own array.
                            AL.Clear();

                            // Modules come from ProngHorn.LoadExternalModule only when USESOCKET
                            // is true and VoucherWizardEnabled is set for the company. Otherwise
                            // they are read directly from cCore_ExternalModule. In both cases the
                            // result lands in AL as ExternalModules objects.
                            if (ProngHorn.USESOCKET(iComp) && ProngHorn.GetInitFlags(iComp).VoucherWizardEnabled)
                            {
                              ExternalModulesRec[] ExternalModules = ProngHorn.LoadExternalModule(
                                  (int)ExternalModuleType.Voucher,vwvSettings.VoucherFields[iItem].iFieldId, iComp);

                                // A null result simply leaves the list empty, so the field gets no
                                // modules.
                                if(ExternalModules!=null)
                                {
                                    for (iItem2 = 0; iItem2 < ExternalModules.Length; iItem2++)
                                        AL.Add(new ExternalModules(ExternalModules[iItem2]));
                                }
                            }
                            else
                            {
                                // cCore_ExternalModule carries no company suffix, unlike the other
                                // tables here. The query filters on link type 7 and the field id,
                                // and ISNULL makes a missing iAvailableIn read as 0.
                                strQry =
                                    string.Format(@"SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder," + FDataLayer.SQL_ISNULL("iAvailableIn","0") + @"iAvailableIn FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=7 AND iLinkTypeId={0})",
                                                  vwvSettings.VoucherFields[iItem].iFieldId);
                                
                                cmd = objDatabase.GetSqlStringCommand(strQry);
                                dataReader = objDatabase.ExecuteReader(cmd);
                                while (dataReader.Read())
                                {
                                    AL.Add(new ExternalModules
                                            {
                                                OnEvent = Convert.ToInt32(dataReader["iOnEvent"]),
                                                ButtonCaption = Convert.ToString(dataReader["sButton"]),
                                                ModuleType = Convert.ToInt32(dataReader["iModuleType"]),
                                                ModuleName = Convert.ToString(dataReader["sModuleName"]),
                                                ClassName = Convert.ToString(dataReader["sClassName"]),
                                                FunctionName = Convert.ToString(dataReader["sFunctionName"]),
                                                CallingOrder = Convert.ToInt32(dataReader["iCallingOrder"]),
                                                AvailableIn = Convert.ToInt32(dataReader["iAvailableIn"]),
                                            });
                                }
                                dataReader.Close();
                            }

                            // ArrExternalModules is assigned only when something was found;
                            // otherwise it keeps its prior value.
                            if (AL.Count > 0)
                                vwvSettings.VoucherFields[iItem].ArrExternalModules =
                                    (ExternalModules[])AL.ToArray(typeof(ExternalModules));

                            #endregion

                            #region Increment
                            AL.Clear();

                            // Unlike LoadVoucherSeries, the stored iSeq is kept as Sequence rather
                            // than renumbered, and no ORDER BY is applied to the increment rows.
                            strQry =
                                string.Format(@"SELECT iSeq,iType,sField,iStartPos,iNumChars FROM cCore_VoucherFieldIncrement{0}  with (ReadUncommitted) WHERE iFieldId={1}",
                                              sSuffix, vwvSettings.VoucherFields[iItem].iFieldId);
                            
                            cmd = objDatabase.GetSqlStringCommand(strQry);
                            dataReader = objDatabase.ExecuteReader(cmd);

                            while (dataReader.Read())
                            {
                                AL.Add(new VWVoucherSeries
                                            {
                                                Sequence = Convert.ToByte(dataReader["iSeq"]),
                                                Type = Convert.ToInt16(dataReader["iType"]),
                                                FieldValue = dataReader["sField"].ToString(),
                                                NumberOfChars = Convert.ToInt16(dataReader["iNumChars"]),
                                                StartPosition = Convert.ToInt16(dataReader["iStartPos"]),
                                            });
                            }

                            if (AL.Count > 0)
                                vwvSettings.VoucherFields[iItem].IncrementalSeries =
                                    (VWVoucherSeries[])AL.ToArray(typeof(VWVoucherSeries));

                            dataReader.Close();
                            // Leaves the scratch list empty for the next field's module lookup.
                            AL.Clear();
                            #endregion
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The error is signalled in band. A VoucherType of -1 marks the failure, and
                // RateFormula carries the message, so callers must check VoucherType before
                // trusting the fields.
                vwvSettings.VoucherType = -1;
                vwvSettings.RateFormula = ex.Message;
            }
            #endregion
           

            return vwvSettings;
        }
        #endregion

        #region LoadGridCustomizationOnScreenId
        /// <summary>
        /// Reads every grid customization header for a screen, then the detail rows of each header
        /// by its CustomizationId. On error it returns a single header with ScreenId -1 and the
        /// exception message as ScreenName.
        /// </summary>
        public GridCustomizationHeader[] LoadGridCustomizationOnScreenId(int iScreenId, int iCompanyId)
        {
            int iItem = 0;
            string strQry = string.Empty;
            IDataReader dataReader = null;
            Database objDatabase = null;
            DbCommand cmd = null;
            GridCustomizationHeader gridCustomizationHeader = null;
            GridCustomizationDetails gridCustomizationDetails = null;
            List<GridCustomizationHeader> gridCustomizationHeaders = new List<GridCustomizationHeader>();
            List<GridCustomizationDetails> gridCustomizationDetailList = new List<GridCustomizationDetails>();

            try
            {
                objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                strQry = string.Format(@"select iCustomizationId,iScreenId,sScreenName,iGridId from tCore_GridCustomizationHeader{0}  with (ReadUncommitted) where iScreenId = {1}", GetSuffix(iCompanyId), iScreenId);
                cmd = objDatabase.GetSqlStringCommand(strQry);
                dataReader = objDatabase.ExecuteReader(cmd);

                while (dataReader.Read())
                {
                    gridCustomizationHeader = new GridCustomizationHeader();
                    // The direct casts need the exact column types. A DBNull or a different
                    // integer type throws InvalidCastException, which lands in the catch block.
                    gridCustomizationHeader.CustomizationId = (int)dataReader["iCustomizationId"];
                    gridCustomizationHeader.ScreenName = (string)dataReader["sScreenName"];
                    gridCustomizationHeader.ScreenId = (int)dataReader["iScreenId"];
                    gridCustomizationHeader.GridId = (int)dataReader["iGridId"];

                    gridCustomizationHeaders.Add(gridCustomizationHeader);
                }
                dataReader.Close();

                if (gridCustomizationHeaders != null && gridCustomizationHeaders.Count > 0)
                {
                    for (iItem = 0; iItem < gridCustomizationHeaders.Count; iItem++)
                    {
                        // One detail list is reused for every header. This works because ToArray
                        // below gives each header its own copy before the list is cleared.
                        gridCustomizationDetailList.Clear();
                        strQry = string.Format(@"select sFieldName,sFieldCaption,iAlignment,iPosition,iWidth from tCore_GridCustomizationDetails{0}  with (ReadUncommitted) where iCustomizationId = {1}", GetSuffix(iCompanyId), gridCustomizationHeaders[iItem].CustomizationId);
                        cmd = objDatabase.GetSqlStringCommand(strQry);
                        dataReader = objDatabase.ExecuteReader(cmd);

                        while (dataReader.Read())
                        {
                            gridCustomizationDetails = new GridCustomizationDetails();
                            gridCustomizationDetails.FieldName = dataReader["sFieldName"].ToString();
                            gridCustomizationDetails.FieldCaption = dataReader["sFieldCaption"].ToString();
                            gridCustomizationDetails.Position = Convert.ToByte(dataReader["iPosition"]);
                            gridCustomizationDetails.Width = Convert.ToInt32(dataReader["iWidth"]);

                            gridCustomizationDetailList.Add(gridCustomizationDetails);
                        }
                        gridCustomizationHeaders[iItem].CustomizationDetails = gridCustomizationDetailList.ToArray();
                        dataReader.Close();
                    }
                }
                // When no header matches, the loop above does nothing and an empty array is
                // returned.
                return gridCustomizationHeaders.ToArray();
            }
            catch (Exception ex)
            {
                // Drops any headers already read, so the caller sees only the error entry.
                gridCustomizationHeaders.Clear();

                gridCustomizationHeader = new GridCustomizationHeader();
                gridCustomizationHeader.ScreenId = -1;
                gridCustomizationHeader.ScreenName = ex.Message;
                gridCustomizationHeaders.Add(gridCustomizationHeader);

                return gridCustomizationHeaders.ToArray();
            }
            finally
            {
                // Closes the connection after either return path.
                if (cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
        }
        #endregion

        #region LoadLinkedVouchers
        /// <summary>
        /// Collects every voucher type reachable from iVoucherType through the link tables, both
        /// upstream and downstream, and returns each one with iReserveStock in Tag; Name is not
        /// set. The result is an empty array when the voucher has no links, and null on error with
        /// the message in m_strCatchException.
        /// </summary>
        public IdNamePair[] LoadLinkedVouchers(int iVoucherType, int iCompId)
        {
            DbCommand cmd = null;
            IDataReader dataReader;
            IdNamePair idnu;
            List<IdNamePair> alResult = new List<IdNamePair>();
                        
            List<int> alVoucherList = new List<int>();
            int iVoucher = 0;
            try
            {
                // The link tables use the fixed _0 name, while cCore_Vouchers below uses the
                // company suffix.
                Database objDatabase = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                //Base
                string strQry = string.Format(@"with RecursionCTE (LinkVoucherId, BaseVoucherId)  
                        as  
                        (  
                            select LinkVoucherId, BaseVoucherId
                            from 
                            (
                                Select BaseVoucher.iVoucherType BaseVoucherId, LinkVoucher.iVoucherType LinkVoucherId
                                from mCore_LinkPath_0 with (ReadUncommitted) 
                                inner join mCore_LinkNodes_0 BaseVoucher  with (ReadUncommitted) on BaseVoucher.iLinkId= mCore_LinkPath_0.iFromLinkId
                                inner join mCore_LinkNodes_0 LinkVoucher  with (ReadUncommitted) on LinkVoucher.iLinkId= mCore_LinkPath_0.iToLinkId
                            ) Links
                            where LinkVoucherId = {0}
                            union all  
                            select R1.LinkVoucherId, R1.BaseVoucherId
                            from 
                            (                                                
                                Select BaseVoucher.iVoucherType BaseVoucherId, LinkVoucher.iVoucherType LinkVoucherId
                                from mCore_LinkPath_0 with (ReadUncommitted) 
                                inner join mCore_LinkNodes_0 BaseVoucher  with (ReadUncommitted) on BaseVoucher.iLinkId= mCore_LinkPath_0.iFromLinkId
                                inner join mCore_LinkNodes_0 LinkVoucher  with (ReadUncommitted) on LinkVoucher.iLinkId= mCore_LinkPath_0.iToLinkId

                            )  R1
                            join RecursionCTE as R2 on R1.LinkVoucherId = R2.BaseVoucherId
                        )
                        select BaseVoucherId from RecursionCTE", iVoucherType);

                // The first recursive CTE starts from pairs whose link voucher is iVoucherType and
                // repeatedly follows the base of each found pair. With paths 1→2 and 2→3 and
                // iVoucherType 3, the anchor finds base 2, the recursion then finds base 1, and
                // the query returns 2 and 1.
                cmd = objDatabase.GetSqlStringCommand(strQry);
                dataReader = objDatabase.ExecuteReader(cmd);

                while (dataReader.Read())
                {
                    iVoucher = Convert.ToInt32(dataReader[0]);
                    // The same voucher can be reached by more than one path, so duplicates are
                    // skipped with a linear Contains check.
                    if (!alVoucherList.Contains(iVoucher))
                        alVoucherList.Add(iVoucher);
                }
                dataReader.Close();

                //Child
                strQry = string.Format(@"with RecursionCTE2 (LinkVoucherId, BaseVoucherId)  
                            as  
                            (  
                                select LinkVoucherId, BaseVoucherId
                                from 
                                (
	                                Select BaseVoucher.iVoucherType BaseVoucherId, LinkVoucher.iVoucherType LinkVoucherId
	                                from mCore_LinkPath_0 with (ReadUncommitted) 
	                                inner join mCore_LinkNodes_0 BaseVoucher  with (ReadUncommitted) on BaseVoucher.iLinkId= mCore_LinkPath_0.iFromLinkId
	                                inner join mCore_LinkNodes_0 LinkVoucher  with (ReadUncommitted) on LinkVoucher.iLinkId= mCore_LinkPath_0.iToLinkId
                                ) Links
                                where BaseVoucherId = {0}
                                union all  
                                select R1.LinkVoucherId, R1.BaseVoucherId
                                from 
                                (                                
	                                Select BaseVoucher.iVoucherType BaseVoucherId, LinkVoucher.iVoucherType LinkVoucherId
	                                from mCore_LinkPath_0
	                                inner join mCore_LinkNodes_0 BaseVoucher with (ReadUncommitted) on BaseVoucher.iLinkId= mCore_LinkPath_0.iFromLinkId
	                                inner join mCore_LinkNodes_0 LinkVoucher with (ReadUncommitted) on LinkVoucher.iLinkId= mCore_LinkPath_0.iToLinkId

                                )  R1
                                join RecursionCTE2 as R2 on R1.BaseVoucherId = R2.LinkVoucherId
                            )
                            select LinkVoucherId from RecursionCTE2", iVoucherType);

                // The second CTE walks the other way: it starts from pairs whose base is
                // iVoucherType and follows each link voucher as the next base. With the same paths
                // and iVoucherType 1, it returns 2 and then 3.
                cmd = objDatabase.GetSqlStringCommand(strQry);
                dataReader = objDatabase.ExecuteReader(cmd);

                while (dataReader.Read())
                {
                    iVoucher = Convert.ToInt32(dataReader[0]);
                    if (!alVoucherList.Contains(iVoucher))
                        alVoucherList.Add(iVoucher);
                }
                dataReader.Close();
                //To add the parent voucher to the list
                if (alVoucherList.Count > 0)
                    alVoucherList.Add(iVoucherType);
                //Get Voucher Name and its ReserveStk property
                if (alVoucherList.Count > 0)
                {
                    // iVoucherType itself is appended only when at least one linked voucher was
                    // found, so the list is never empty here. The loop then builds an IN list: for
                    // 2, 1 and 3 it produces "(2,1,3)".
                    StringBuilder sbQry = new StringBuilder();
                    sbQry.Append(string.Format("({0}",alVoucherList[0]));
                    for (int iVouch = 1; iVouch < alVoucherList.Count; iVouch++)
                    {
                        sbQry.Append(string.Format(",{0}", alVoucherList[iVouch]));
                    }
                    sbQry.Append(")");

                    strQry = string.Format("select iVoucherType, iReserveStock from cCore_Vouchers{0} with (ReadUncommitted)  where iVoucherType in {1}", GetSuffix(iCompId), sbQry.ToString());
                    cmd = objDatabase.GetSqlStringCommand(strQry);
                    dataReader = objDatabase.ExecuteReader(cmd);

                    while (dataReader.Read())
                    {
                        idnu = new IdNamePair();
                        idnu.ID = Convert.ToInt32(dataReader[0]);
                        // The ID holds the voucher type and the Tag holds the reserve-stock value.
                        // The rows come back in server order, not in list order.
                        idnu.Tag = Convert.ToInt32(dataReader[1]);
                        alResult.Add(idnu);
                    }
                    dataReader.Close();
                }
                return alResult.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure in either walk or in the lookup loses the partial result and returns
                // null.
                this.m_strCatchException = ex.Message;
                return null;
            }
        }
        #endregion
    }
}
