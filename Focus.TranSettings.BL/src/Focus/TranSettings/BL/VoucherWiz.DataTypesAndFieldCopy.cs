/*
 * Copies a set of voucher field definitions, with their filter criteria, external modules and
 * incremental series, so they are saved against a given voucher type. CopyFieldDetails reads the
 * field rows for a comma-separated list of ids from the company's suffixed voucher-field table
 * joined to cCore_Fields. Each row becomes a VWVoucherFields whose SQL column type text comes from
 * GetDataType. The method then fills in every field in place, first with filter criteria, then
 * with external modules and incremental-series parts, and only after all reads passes each field
 * to SaveVoucherFields. Any exception ends the whole run and leaves its message in
 * m_strCatchException instead of propagating.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Focus.Common.DataStructs;
using Focus.DataLayer;
using System.Data.Common;
using Focus.TranSettings.DataStructs;
using FilterCriteria = Focus.Masters.DataStructs.FilterCriteria;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Pronghorn.BL;
namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Maps a master data type id to the SQL column type text stored as sColumnToType. For
        /// example, FLOAT gives "decimal(28,10)" and STRING with iMaxSize 50 gives "nvarchar(50)".
        /// Several ids share one result, so the text cannot be mapped back to a single type.
        /// </summary>
        private string GetDataType(int iDataTypeId, int iMaxSize)
        {
            // The int is cast straight to the enum, so an id with no matching member is not
            // rejected here and falls through to default.
            switch ((MasterDataType)iDataTypeId)
            {
                case MasterDataType.SMALLINT:
                    return "smallint";
                case MasterDataType.TINYINT:
                    return "tinyint";
                case MasterDataType.INT:
                case MasterDataType.INCREMENTAL:
                case MasterDataType.OBJSELECT:
                case MasterDataType.CURRENCY:
                case MasterDataType.EXCHANGERATE:
                case MasterDataType.ACCLIST:
                    return "int";
                case MasterDataType.STRING:
                case MasterDataType.ENCRYPT:
                    // Only STRING and ENCRYPT use iMaxSize. CopyFieldDetails passes the field's
                    // own iMaxSize here for sColumnToType.
                    return string.Format("nvarchar({0})", iMaxSize);
                case MasterDataType.BOOLEAN:
                    return "bit";
                case MasterDataType.FLOAT:
                    return "decimal(28,10)";
                case MasterDataType.INT64:
                    return "bigint";
                case MasterDataType.IMAGE:
                case MasterDataType.BIGSTRING:
                    return "varbinary(max)";
                // Folder paths get a fixed width whatever iMaxSize holds.
                case MasterDataType.FOLDERPATH:
                    return "nvarchar(512)";
                // Unmapped types yield an empty string rather than throwing, so callers receive ""
                // as the column type.
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Copy special vouchers field names
        /// </summary>
        private void CopyFieldDetails(IdNamePair[] arrFields, int iVoucherType
            , string strVoucherId, int iCompanyId)
        {
            string strSQLCommand = string.Empty;
            ArrayList arrTemp = new ArrayList();
            IDataReader reader = null;
            Database db = null;
            DbCommand dbCommand = null;
            // Stays null when the query returns no rows; every later stage checks for null, so an
            // empty result saves nothing.
            VWVoucherFields[] arrVoucherFields = null;
            string strSuffix = string.Empty;
            int index = 0;
            int i = 0;
            try
            {
                //Get database object
                db = DatabaseWrapper.GetDatabase(iCompanyId);
                // Ids arrive as one comma-separated string; empty entries are dropped and a null
                // string is treated as empty. For "12, 15,,20" this gives "12", " 15" and "20",
                // which are trimmed at binding time to 12, 15 and 20.
                string[] arrVoucherIds = (strVoucherId ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] arrParamNames = new string[arrVoucherIds.Length];
                for (int k = 0; k < arrVoucherIds.Length; k++)
                {
                    // One named parameter per id (@VoucherId0, @VoucherId1, ...) lets the IN list
                    // be bound as values instead of being built from the input text. The same
                    // names are reused by index when the values are added below.
                    arrParamNames[k] = "@VoucherId" + k;
                }
                // {0} is the company-specific table suffix and {1} the parameter list, e.g.
                // "@VoucherId0,@VoucherId1,@VoucherId2". The join matches a.iUniqueId to
                // b.iFieldId, so the incoming ids are iUniqueId values, while the returned
                // iFieldId is what every later lookup and the save use. biFont goes through
                // SQL_ISNULL with a 0x0 fallback because the row mapping casts it directly to
                // byte[].
                strSuffix = string.Format("SELECT a.iFieldId,bHeader,sFieldName,sCaption,iDataTypeId,iMaxSize,\r\n                                           sDefaultValue,iDisplayControlType,iCalenderType,iNoDecimal,bDefault,dMinimumValue,\r\n                                           dMaximumValue,iMasterLink,sGroupName,sEntryValidation,sValidationMessage,sToolTip,iDebitAccount,iCreditAccount,\r\n                                           sBannerText,sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,\r\n                                           sExternalDisplayMember,sFilterCondition,sMandatoryFields,sVariableName,iFieldOrder,\r\n                                           bHidden,bReadOnly,bMandatory,bInformationField,bSpellCheck,bAuditTrial,\r\n                                           bNotAvailableForReports,bMergeField,bMassUpdate,bCannotBeExported,bCannotBeImported,\r\n                                           iBehaviour,bWordWrap,iScrollBar,iColSpan,iRowSpan,iCharacterCasing,iTextAlign," + FDataLayer.SQL_ISNULL("biFont", "0x0") + "biFont,\r\n                                           iBackColor,bExternalModuleAttached,bRuleAttached,iIntervalValue,iDataTypeId\r\n                                           FROM cCore_VoucherFields{0} a  with (ReadUncommitted) JOIN cCore_Fields b  with (ReadUncommitted) ON a.iUniqueId=b.iFieldId\r\n                                           WHERE iUniqueId in ({1})",
                                          this.GetSuffix(iCompanyId), string.Join(",", arrParamNames));
                //Create Command Wrapper
                dbCommand = db.GetSqlStringCommand(strSuffix);
                for (int k = 0; k < arrVoucherIds.Length; k++)
                {
                    // Each entry must parse as an Int32. A non-numeric entry throws
                    // FormatException, which the catch turns into m_strCatchException before any
                    // field is saved.
                    db.AddInParameter(dbCommand, arrParamNames[k], DbType.Int32, Convert.ToInt32(arrVoucherIds[k].Trim()));
                }
                //Get data reader
                reader = db.ExecuteReader(dbCommand);
                while (reader.Read())
                {
                    // Each row becomes one field tagged with the caller's iVoucherType rather than
                    // the source's. bBody is the inverse of bHeader, and sColumnToType is derived
                    // from the same row's iDataTypeId and iMaxSize through GetDataType.
                    // Convert.ToString returns an empty string for DBNull, but the numeric and
                    // boolean conversions throw on it and abort the copy.
                    arrTemp.Add(new VWVoucherFields()
                    {
                        iFieldId = Convert.ToInt32(reader["iFieldId"]),
                        iVoucherType = iVoucherType,
                        bBody = !Convert.ToBoolean(reader["bHeader"]),
                        sFieldName = Convert.ToString(reader["sFieldName"]),
                        sCaption = Convert.ToString(reader["sCaption"]),
                        iDataTypeId = Convert.ToByte(reader["iDataTypeId"]),
                        iMaxSize = Convert.ToInt32(reader["iMaxSize"]),
                        sDefaultValue = Convert.ToString(reader["sDefaultValue"]),
                        iDisplayControlType =Convert.ToByte(reader["iDisplayControlType"]),
                        iCalenderType = Convert.ToByte(reader["iCalenderType"]),
                        iNoDecimal = Convert.ToByte(reader["iNoDecimal"]),
                        bDefault = Convert.ToBoolean(reader["bDefault"]),
                        dMinimumValue = Convert.ToDouble(reader["dMinimumValue"]),
                        dMaximumValue = Convert.ToDouble(reader["dMaximumValue"]),
                        iMasterLink = Convert.ToInt32(reader["iMasterLink"]),
                        sGroupName = Convert.ToString(reader["sGroupName"]),
                        sEntryValidation = Convert.ToString(reader["sEntryValidation"]),
                        sValidationMessage = Convert.ToString(reader["sValidationMessage"]),
                        iCreditAccount = Convert.ToInt32(reader["iCreditAccount"]),
                        iDebitAccount = Convert.ToInt32(reader["iDebitAccount"]),
                        sToolTip = Convert.ToString(reader["sToolTip"]),
                        sBannerText = Convert.ToString(reader["sBannerText"]),
                        sRegularExpression = Convert.ToString(reader["sRegularExpression"]),
                        sErrorMessage = Convert.ToString(reader["sErrorMessage"]),
                        sExternalTableName = Convert.ToString(reader["sExternalTableName"]),
                        sExternalValueMember = Convert.ToString(reader["sExternalValueMember"]),
                        sExternalDisplayMember = Convert.ToString(reader["sExternalDisplayMember"]),
                        sFilterCondition = Convert.ToString(reader["sFilterCondition"]),
                        sMandatoryFields = Convert.ToString(reader["sMandatoryFields"]),
                        sVariableName = Convert.ToString(reader["sVariableName"]),
                        iFieldOrder = Convert.ToInt16(reader["iFieldOrder"]),
                        bHidden = Convert.ToBoolean(reader["bHidden"]),
                        bReadOnly = Convert.ToBoolean(reader["bReadOnly"]),
                        bMandatory = Convert.ToBoolean(reader["bMandatory"]),
                        bInformationField = Convert.ToBoolean(reader["bInformationField"]),
                        bSpellCheck = Convert.ToBoolean(reader["bSpellCheck"]),
                        bAuditTrial = Convert.ToBoolean(reader["bAuditTrial"]),
                        bNotAvailableForReports = Convert.ToBoolean(reader["bNotAvailableForReports"]),
                        bMergeField = Convert.ToBoolean(reader["bMergeField"]),
                        bMassUpdate = Convert.ToBoolean(reader["bMassUpdate"]),
                        bCannotBeExported = Convert.ToBoolean(reader["bCannotBeExported"]),
                        bCannotBeImported = Convert.ToBoolean(reader["bCannotBeImported"]),
                        iBehaviour = Convert.ToByte(reader["iBehaviour"]),
                        bWordWrap=Convert.ToBoolean(reader["bWordWrap"]),
                        iScrollBar = Convert.ToByte(reader["iScrollBar"]),
                        iColSpan=Convert.ToByte(reader["iColSpan"]),
                        iRowSpan=Convert.ToByte(reader["iRowSpan"]),
                        iCharacterCasing=Convert.ToByte(reader["iCharacterCasing"]),
                        iTextAlign = Convert.ToByte(reader["iTextAlign"]),
                        biFont = (byte[])reader["biFont"],
                        iBackColor = Convert.ToInt32(reader["iBackColor"]),
                        bExternalModuleAttached = Convert.ToBoolean(reader["bExternalModuleAttached"]),
                        bRuleAttached = Convert.ToBoolean(reader["bRuleAttached"]),
                        iIntervalValue=Convert.ToInt32(reader["iIntervalValue"]),
                        sColumnToType=GetDataType(Convert.ToInt32(reader["iDataTypeId"]),Convert.ToInt32(reader["iMaxSize"]))
                    });
                }
                //Update array
                if (arrTemp.Count > 0)
                {
                    // Converting to a typed array lets the later stages write into each element by
                    // index.
                    arrVoucherFields = (VWVoucherFields[])arrTemp.ToArray(typeof(VWVoucherFields));
                }
                //Close without checking anything
                reader.Close();
                //Update condition fields
                if (arrVoucherFields != null)
                {
                    if (arrVoucherFields.Length > 0)
                    {
                        arrTemp = new ArrayList();
                        for (i = 0; i < arrVoucherFields.Length; i++)
                        {
                            // Filter criteria are read with a separate lookup per field.
                            // ReadLayoutFieldFilterCriteria receives strSQLCommand by ref and
                            // returns a list that replaces arrTemp on each pass.
                            arrTemp = ReadLayoutFieldFilterCriteria(this.GetSuffix(iCompanyId), arrVoucherFields[i].iFieldId, db, ref strSQLCommand, iCompanyId);
                            if (arrTemp.Count > 0)
                            {
                                // The array is assigned only when criteria exist, so a field
                                // without any keeps whatever ArrFilterCriteria the new object
                                // started with.
                                arrVoucherFields[i].ArrFilterCriteria = (FilterCriteria[])arrTemp.ToArray(typeof(FilterCriteria));
                            }
                        }
                    }
                }
                //Copy external modules
                if (arrVoucherFields != null)
                {
                    if (arrVoucherFields.Length > 0)
                    {
                        for (index = 0; index < arrVoucherFields.Length; index++)
                        {
                            // Fields with iFieldId 0 skip both the external-module and the
                            // incremental-series reads, but they are still saved below.
                            if (arrVoucherFields[index].iFieldId != 0)
                            {
                                //Read module
                                arrTemp.Clear();
                                // External modules come from the ProngHorn service when the
                                // company uses sockets and has the voucher wizard flag set;
                                // otherwise they are read directly from cCore_ExternalModule. Both
                                // paths use link type 7 with the field id, and both fill arrTemp
                                // with ExternalModules objects.
                                if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetInitFlags(iCompanyId).VoucherWizardEnabled)
                                {
                                    ExternalModulesRec[] arrModules=ProngHorn.LoadExternalModule(7, arrVoucherFields[index].iFieldId, iCompanyId);
                                    if (arrModules != null)
                                    {
                                        for (int j = 0; j < arrModules.Length; j++)
                                        {
                                            arrTemp.Add(new ExternalModules(arrModules[j]));
                                        }
                                    }
                                }
                                else
                                {
                                    // The field id is an int formatted into the SQL text.
                                    // iAvailableIn passes through SQL_ISNULL with a 0 fallback
                                    // before Convert.ToInt32 reads it.
                                    strSQLCommand = string.Format("SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder," + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + "iAvailableIn FROM cCore_ExternalModule with (ReadUncommitted)  WHERE (iLinkType=7 AND iLinkTypeId={0})", arrVoucherFields[index].iFieldId);
                                    dbCommand = db.GetSqlStringCommand(strSQLCommand);
                                    reader = db.ExecuteReader(dbCommand);
                                    while (reader.Read())
                                    {
                                        arrTemp.Add(new ExternalModules()
                                        {
                                            OnEvent = Convert.ToInt32(reader["iOnEvent"]),
                                            ButtonCaption = Convert.ToString(reader["sButton"]),
                                            ModuleType = Convert.ToInt32(reader["iModuleType"]),
                                            ModuleName = Convert.ToString(reader["sModuleName"]),
                                            ClassName = Convert.ToString(reader["sClassName"]),
                                            FunctionName = Convert.ToString(reader["sFunctionName"]),
                                            CallingOrder = Convert.ToInt32(reader["iCallingOrder"]),
                                            AvailableIn = Convert.ToInt32(reader["iAvailableIn"])
                                        });
                                    }
                                    // This reader is closed inside this branch because only this
                                    // branch opens one; the series query below opens another.
                                    reader.Close();
                                }
                                // The assignment follows both branches, so whichever source filled
                                // arrTemp sets ArrExternalModules; when there are no modules it is
                                // left unset.
                                if (arrTemp.Count > 0)
                                {
                                    arrVoucherFields[index].ArrExternalModules = (ExternalModules[])arrTemp.ToArray(typeof(ExternalModules));
                                }
                                //Read incremental series
                                arrTemp.Clear();
                                // Incremental-series parts for the field are read from the
                                // company's suffixed increment table. Each row maps to a
                                // VWVoucherSeries, with iSeq narrowed to a byte and iType,
                                // iStartPos and iNumChars to Int16, so a value outside those
                                // ranges throws OverflowException.
                                strSQLCommand = string.Format("SELECT iSeq,iType,sField,iStartPos,iNumChars FROM cCore_VoucherFieldIncrement{0} with (ReadUncommitted)  WHERE iFieldId={1}", this.GetSuffix(iCompanyId), arrVoucherFields[index].iFieldId);
                                dbCommand = db.GetSqlStringCommand(strSQLCommand);
                                reader = db.ExecuteReader(dbCommand);
                                while (reader.Read())
                                {
                                    arrTemp.Add(new VWVoucherSeries()
                                    {
                                        Sequence = Convert.ToByte(reader["iSeq"]),
                                        Type = Convert.ToInt16(reader["iType"]),
                                        FieldValue = reader["sField"].ToString(),
                                        NumberOfChars = Convert.ToInt16(reader["iNumChars"]),
                                        StartPosition = Convert.ToInt16(reader["iStartPos"])

                                    });
                                }
                                // As with the modules, the series array is set only when at least
                                // one row exists.
                                if (arrTemp.Count > 0)
                                {
                                    arrVoucherFields[index].IncrementalSeries = (VWVoucherSeries[])arrTemp.ToArray(typeof(VWVoucherSeries));
                                }
                                reader.Close();


                            }
                        }
                    }
                }
                //Save now
                if (arrVoucherFields != null)
                for (i = 0; i < arrVoucherFields.Length; i++)
                {
                    // Caption and target voucher type are written to Fields.log before each save,
                    // so the log shows which field was being saved if a save throws.
                    FConvert.LogFile("Fields.log", string.Format("Copy Fields Field: {0}, VoucherType: {1}", arrVoucherFields[i].sCaption, arrVoucherFields[i].iVoucherType));
                    // Saves happen one field at a time, after all reads are done. If one save
                    // throws, the fields before it stay saved and the rest are skipped.
                    this.SaveVoucherFields(arrVoucherFields[i], iCompanyId);
                }
            }
            catch (Exception ex)
            {
                // Every failure ends the method here, whether it comes from parsing, conversion, a
                // query or a save. The caller learns of it only through m_strCatchException, since
                // nothing is rethrown or returned.
                m_strCatchException = ex.Message;
            }
        }

       
   }
}
