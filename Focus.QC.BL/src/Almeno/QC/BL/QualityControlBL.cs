/*
 * Reads quality-control metadata and record values from the company database chosen by
 * DatabaseWrapper.GetDatabase(iCompanyId, -1, false). Each method builds its own SQL text, runs
 * it, and maps the rows into strings, IdNamePair, QCExtraFieldsData or a tuple. GetExtraFieldsData
 * combines the others: GetTableName gives the extra-field table and its key column for a screen,
 * LoadExtraFieldData gives the field definitions, and these two build the column list and the
 * filter for the value query. Company-specific table names take a suffix from GetSuffix, which is
 * applied per company id. No state is shared between calls apart from the log file name.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using System.Collections.Generic;
using Focus.QC.DataStructs;
using System.Linq;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;
using System.Data;
using Focus.Common.BL;
using Focus.DatabaseFactory;
namespace Focus.QC.BL
{
    public partial class QualityControlBL
    {
        /// <summary>
        /// The log file name is fixed when the instance is built. Day 5 and month 3 give "QC0503"
        /// followed by the full year, because the d2 format pads to two digits but never shortens,
        /// then ".txt".
        /// </summary>
        private string strLogFile = string.Format("QC{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
        /// <summary>
        /// Returns up to two strings: the master name from cCore_MasterDef, then the visible field
        /// name for iFieldId under that master. iMasterTypeid is used both as iMasterTypeId and as
        /// MTB.iMasterId. If the first result set has no row, the field name lands at index 0
        /// instead of 1. A missing row leaves the array shorter.
        /// </summary>
        public string[] GetQCTagAndFieldName(int iMasterTypeid, int iFieldId, int iCompanyId)
        {
            List<string> Tags = new List<string>();

            Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            IDataReader objReader;
            // The two SELECTs run as one batch, so the reader holds two result sets in order.
            // NextResult moves from the first set to the second.
            String strQuery = String.Format(@"select sMasterName from cCore_MasterDef where iMasterTypeId={0}

                                                Select sFieldName From cCore_MasterFields MF
                                                Join cCore_Fields F On F.iFieldId = MF.iFieldId
                                                Join cCore_MasterTables MT On MT.iTableId = MF.iTableId
                                                Join cCore_MasterTabs MTB On MTB.iTabId = MT.iTabId
                                                Where MTB.iMasterId = {1} And bHidden = 0 and F.iFieldId={2}
                                                ", iMasterTypeid, iMasterTypeid, iFieldId);
            objReader = objDatabase.ExecuteReader(CommandType.Text, strQuery);
            if (objReader.Read())
            {
                Tags.Add(Convert.ToString(objReader[0]));
            }
            if (objReader.NextResult())
            {
                if (objReader.Read())
                {
                    Tags.Add(Convert.ToString(objReader[0]));
                }
            }
            objReader.Close();
            return Tags.ToArray();
        }

        /// <summary>
        /// Looks up the document type and transaction id of a requisition header. On no row, or on
        /// any exception, it returns an IdNamePair with default values. If the exception comes
        /// after ID is set, the pair is only partly filled.
        /// </summary>
        public IdNamePair GetDocTypeandTransactionId(int iRequisitionHeaderId, int iCompanyId)
        {
            Database objDatabase;
            System.Data.Common.DbCommand objCommand = null;
            IdNamePair objIdName = new IdNamePair();
            objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                string strQuery = string.Empty;
                // The first TOP 1 row is used. The table name ends with the company suffix, so
                // each company reads its own requisition header table.
                strQuery = string.Format("select top 1 iDocType,iTransactionId from tQC_RequisitionHeader{1} where iReqHeaderId={0}", iRequisitionHeaderId, GetSuffix(iCompanyId));
                objCommand = objDatabase.GetSqlStringCommand(strQuery);
                // A CommandTimeout of 0 makes ADO.NET wait without limit for the query.
                objCommand.CommandTimeout = 0;
                IDataReader dr = objDatabase.ExecuteReader(objCommand);
                if (dr.Read())
                {
                    objIdName.ID = Convert.ToInt32(dr["iDocType"]);
                    // The transaction id is read as Int64 into Tag, while the doc type goes into
                    // the int ID.
                    objIdName.Tag = Convert.ToInt64(dr["iTransactionId"]);
                }
                dr.Close();
                return objIdName;
            }
            catch (Exception)
            {
                return objIdName;
            }
        }

        /// <summary>
        /// Maps a QC screen and a header/body choice to five names. Item1 is the extra-field table,
        /// Item2 its alias, Item3 the key column, Item4 the transaction table, and Item5 the key's
        /// SQL type. For example, Requisition with bHeader true gives tQC_RequisitionExtraHeader
        /// plus the suffix, ReqH, iReqHeaderId, tQC_RequisitionHeader plus the suffix, and int. An
        /// unknown screen id returns five empty strings. Callers must handle that case, or they end
        /// up with SQL that has no table name.
        /// </summary>
        public Tuple<string, string, string, string, string> GetTableName(int iScreenId, bool bHeader, int iCompanyId)
        {
            string sExtraTable = string.Empty;
            string sExtraTableAlias = string.Empty;
            string sTransactionIdField = string.Empty;
            string sTransactionTable = string.Empty;
            string sTransactionIdType = string.Empty;

            switch (iScreenId)
            {
                // BOM and TestDefinition tables take no company suffix. The Requisition, Sample,
                // TotalTest, QuantityBreakup and ModifyResults tables all do.
                case (int)QCScreenId.BOM:
                    {
                        sExtraTable = bHeader ? "mMRP_BomExtraHeader" : "mMRP_BomExtraBody";
                        sExtraTableAlias = bHeader ? "BOMH" : "BOMB";
                        sTransactionIdField = bHeader ? "iBomId" : "iBomBodyId";
                        sTransactionTable = bHeader ? "mMRP_BomHeader" : "mMRP_BOMBody";
                        sTransactionIdType = bHeader ? "int" : "int";
                        break;
                    }
                case (int)QCScreenId.TestDefinition:
                    {
                        sExtraTable = bHeader ? "mQC_TestDefExtraHeader" : "mQC_TestDefExtraBody";
                        sExtraTableAlias = bHeader ? "TestDefH" : "TestDefB";
                        sTransactionIdField = bHeader ? "iTestDefHeaderId" : "iTestDefBodyId";
                        sTransactionTable = bHeader ? "mQC_TestDefinitionHeader" : "mQC_TestDefinitionBody";
                        sTransactionIdType = bHeader ? "int" : "int";
                        break;
                    }
                case (int)QCScreenId.Requisition:
                    {
                        sExtraTable = bHeader ? "tQC_RequisitionExtraHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_RequisitionExtraBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sExtraTableAlias = bHeader ? "ReqH" : "ReqB";
                        sTransactionIdField = bHeader ? "iReqHeaderId" : "iReqBodyId";
                        sTransactionTable = bHeader ? "tQC_RequisitionHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_RequisitionBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sTransactionIdType = bHeader ? "int" : "int";
                        break;
                    }
                case (int)QCScreenId.Sample:
                    {
                        sExtraTable = bHeader ? "tQC_TestingExtraHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_TestingExtraBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sExtraTableAlias = bHeader ? "SampleH" : "SampleB";
                        sTransactionIdField = bHeader ? "iTestHeaderId" : "iTestBodyId";
                        sTransactionTable = bHeader ? "tQC_TestingHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_TestingBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sTransactionIdType = bHeader ? "int" : "int";
                        break;
                    }
                case (int)QCScreenId.TotalTest:
                    {
                        sExtraTable = bHeader ? "tQC_TotalTestExtraHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_TotalTestExtraBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sExtraTableAlias = bHeader ? "TotalH" : "TotalB";
                        sTransactionIdField = bHeader ? "iTotalTestHeaderId" : "iBodyId";
                        sTransactionTable = bHeader ? "tQC_TotalTestHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_TotalTestBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        // TotalTest and QuantityBreakup use bigint keys. Their body tables share
                        // the key column name iBodyId.
                        sTransactionIdType = bHeader ? "bigint" : "bigint";
                        break;
                    }
                case (int)QCScreenId.QuantityBreakup:
                    {
                        sExtraTable = bHeader ? "tQC_QuantityBreakupExtraHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_QuantityBreakupExtraBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sExtraTableAlias = bHeader ? "QuantH" : "QuantB";
                        sTransactionIdField = bHeader ? "iBreakUpId" : "iBodyId";
                        sTransactionTable = bHeader ? "tQC_QuantityBreakupHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId) : "tQC_QuantityBreakupBody" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sTransactionIdType = bHeader ? "bigint" : "bigint";
                        break;
                    }
                // ModifyResults has a single table pair and ignores bHeader, so header and body
                // requests give the same names.
                case (int)QCScreenId.ModifyResults:
                    {
                        sExtraTable = "tQC_ModifyResultExtraHeader" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sExtraTableAlias = "ModifyH";
                        sTransactionIdField = "id";
                        sTransactionTable = "tQC_ModifyResult" + Focus.Common.DataStructs.FConvert.GetSuffix(iCompanyId);
                        sTransactionIdType = "int";
                        break;

                    }
                default:
                    {
                        sExtraTable = string.Empty;
                        sExtraTableAlias = string.Empty;
                        sTransactionIdField = string.Empty;
                        sTransactionTable = string.Empty;
                        sTransactionIdType = string.Empty;
                        break;
                    }
            }

            return new Tuple<string, string, string, string, string>(sExtraTable, sExtraTableAlias, sTransactionIdField, sTransactionTable, sTransactionIdType);
        }

        /// <summary>
        /// Loads the extra-field definitions for one screen, or for all ids in iScreenIds when that
        /// array is non-empty. A non-empty iScreenIds overrides iScreenId. arrMasterList is neither
        /// read nor set here. An empty query result returns an empty array.
        /// </summary>
        public QCExtraFieldsData[] LoadExtraFieldData(int iScreenId, ref IdNamePair[] arrMasterList, int iCompanyId, int[] iScreenIds = null)
        {
            List<QCExtraFieldsData> lstExtraField = new List<QCExtraFieldsData>();
            Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            IDataReader dr = null;
            string sScreenId = string.Empty;
            if (iScreenIds != null && iScreenIds.Length > 0)
            {
                // Ids are joined into an IN list: for example {3, 5} becomes "3,5", giving
                // "iScreenId in (3,5)".
                sScreenId = string.Join(",", iScreenIds);
            }
            else
            {
                sScreenId = iScreenId.ToString();
            }
            if (sScreenId.Length > 0)
            {
                // RowId is zero-based and follows sGroup, then Id, so the first field of the first
                // group gets 0. For an empty default, types 0 and 8 get an empty string, and types
                // below 0 or above 8 get '0'. Types 1 to 7 keep the stored value, and NULL reads
                // back as an empty string. A NULL bMappingQCStockTransfer becomes 0, and a NULL
                // bVoucherHeader becomes -1.
                string strQuery = string.Format(@"Select (-1 + ROW_NUMBER() OVER(ORDER BY sGroup,Id  ))RowId,Id, bHeader, sName,  iFieldType, iFieldSize, iScreenId,
                                           Case When (iFieldType = 0 or iFieldType = 8)   and (sDefValue IS NULL or sDefValue ='') then 
                                           '' when  (iFieldType <0 or iFieldType > 8)   and (sDefValue IS NULL or sDefValue ='')  then
                                           '0' else sDefValue end sDefValue,
				            sValues, sFormula, iMasterId,IsMandatory,(case when  sCaption is null then '' else  sCaption  end ) as Caption,sVariableName,
                            isnull(bMappingQCStockTransfer,0) bMappingQCStockTransfer,isnull(bVoucherHeader,-1) bVoucherHeader,sGroup from mMRP_ExtraFields Where iScreenId in ({0}) ", sScreenId);
                dr = objDatabase.ExecuteReader(CommandType.Text, strQuery);
                while (dr.Read())
                {
                    QCExtraFieldsData objExtraField = new QCExtraFieldsData();
                    objExtraField.RowId = Convert.ToInt32(dr["RowId"]);
                    objExtraField.FieldId = Convert.ToInt32(dr["Id"]);
                    objExtraField.FieldName = dr["sName"].ToString();
                    objExtraField.FieldType = Convert.ToByte(dr["iFieldType"]);
                    objExtraField.FieldSize = Convert.ToInt32(dr["iFieldSize"]);
                    objExtraField.IsHeader = Convert.ToBoolean(dr["bHeader"]);
                    objExtraField.Formula = dr["sFormula"].ToString();
                    objExtraField.MasterId = Convert.ToInt32(dr["iMasterId"]);
                    objExtraField.ScreenId = Convert.ToInt32(dr["iScreenId"]);
                    objExtraField.StringValues = dr["sValues"].ToString();
                    objExtraField.DefValue = dr["sDefValue"].ToString();
                    // RecordId and FieldId both come from the same Id column.
                    objExtraField.RecordId = Convert.ToInt32(dr["id"].ToString());
                    objExtraField.IsMandatory = Convert.ToBoolean(dr["IsMandatory"].ToString());
                    objExtraField.Caption = dr["Caption"].ToString();
                    objExtraField.VariableName = dr["sVariableName"].ToString();
                    objExtraField.bMappingQCStockTransfer = Convert.ToBoolean(dr["bMappingQCStockTransfer"].ToString());
                    objExtraField.bVoucherHeader = Convert.ToInt32(dr["bVoucherHeader"]);
                    objExtraField.Group = Convert.ToString(dr["sGroup"]);
                    lstExtraField.Add(objExtraField);

                }
                if (dr != null)
                {
                    dr.Close();
                }
            }
            return lstExtraField.ToArray();
        }

        /// <summary>
        /// Returns one record's extra-field values as strings, in the same order as that screen's
        /// header or body field definitions. The record is the row whose key column, from
        /// GetTableName, equals Id. It returns an empty list when there are no fields or no
        /// matching row. Any exception, such as an unknown screen whose table name is empty, is
        /// written to strLogFile and also gives an empty list.
        /// </summary>
        public List<string> GetExtraFieldsData(int iScreenId, Int64 Id, bool bHeader, int iCompanyId)
        {
            try
            {
                Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                IDataReader dr = null;
                IdNamePair[] MasterList = new IdNamePair[] { };
                List<string> lstValues = new List<string>();
                var Table = GetTableName(iScreenId, bHeader, iCompanyId);
                QCExtraFieldsData[] arrExtraField = LoadExtraFieldData(iScreenId, ref MasterList, iCompanyId);
                if (arrExtraField != null && arrExtraField.Length > 0)
                {
                    // Only fields whose IsHeader matches bHeader are kept, so header and body
                    // values come from their own tables.
                    arrExtraField = arrExtraField.Where(p => p.IsHeader == bHeader).ToArray();
                    string strFields = string.Join(",", arrExtraField.Select(p => p.FieldName));
                    // The column list is the field names joined by commas. Id is written into the
                    // SQL as a literal, and only the first matching row is read.
                    string strQuery = string.Format(string.Format(@"select {0} from  {1} where {2} = {3} "
                        , strFields, Table.Item1, Table.Item3, Id), new object[] { });
                    dr = objDatabase.ExecuteReader(CommandType.Text, strQuery);
                    if (dr.Read() && arrExtraField != null)
                    {
                        for (int i = 0; i < arrExtraField.Length; i++)
                        {
                            // Values are read by column name. A NULL becomes an empty string
                            // through Convert.ToString.
                            lstValues.Add(Convert.ToString(dr[arrExtraField[i].FieldName]));
                        }
                    }
                    dr.Close();
                }
                return lstValues;
            }
            catch (Exception crEx)
            {
                Focus.Common.DataStructs.FConvert.LogFile(strLogFile, crEx.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the iLinkId of the user with iUserType 1. When no user matches, ExecuteScalar
        /// returns null and Convert.ToInt32 turns that into 0.
        /// </summary>
        public int GetEmployeeId(int iUserId, int iCompanyId)
        {
            Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strQuery = string.Format(string.Format(@"select iLinkId EmployeeId from mSec_Users where iUserId={0} and iUserType=1", iUserId), new object[] { });
            return Convert.ToInt32(objDatabase.ExecuteScalar(CommandType.Text, strQuery));
        }

        public decimal GetSampleSizeQuantityFromExternalMethod(int iProductId, decimal dquantity, int iVendor)
        {
            return 2;
        }

        /// <summary>
        /// Returns a two-element array holding the name and code of one master record. Both
        /// elements stay null if no row is found.
        /// </summary>
        public string[] GetMasterNameAndCode(int iMasterTypeId, int iMasterId, int iCompanyId)
        {
            string[] strNameCode = new string[2];
            Database objDatabase = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            // The table name is built at run time as 'm' + sModule + '_' + sMasterName from
            // cCore_MasterDef, and the lookup then runs through exec. Only the result set of that
            // inner SELECT reaches the reader.
            string strQuery = string.Format(string.Format(@"declare @mastername nvarchar(100)
                                                declare @query nvarchar(max)
                                                select @mastername='m'+sModule+'_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}
                                                set @query='select sName,sCode from '+ @mastername + ' where iMasterId='+CONVERT(nvarchar,{1})
                                                exec(@query)", iMasterTypeId, iMasterId), new object[] { });
            IDataReader dr = objDatabase.ExecuteReader(CommandType.Text, strQuery);
            if (dr.Read())
            {
                strNameCode[0] = Convert.ToString(dr[0]);
                strNameCode[1] = Convert.ToString(dr[1]);
            }
            dr.Close();
            return strNameCode;
        }
    }
}
