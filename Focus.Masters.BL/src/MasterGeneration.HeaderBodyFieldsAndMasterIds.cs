using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// MasterGeneration's members that callers outside 018 use and no piece holds: a master type's
    /// header and body fields (the GST e-invoice mappings of 013, 016 and 032), the ids the masters
    /// of a masters XML have in this company (006's price book import) and the company's master
    /// types (006's settings export, the masters service).
    /// </summary>
    public partial class MasterGeneration
    {
        /// <summary>
        /// The fields of a master type (vmuCore_MasterFields): its header fields, then (unless
        /// bHeaderOnly; every caller passes false) its body fields, each with id, name, caption
        /// and data type. Null with the error in strError when they can't be read.
        /// </summary>
        public Focus.Masters.DataStructs.FieldProperties[] GetMasterHeaderBodyFields(int iMasterTypeId, bool bHeaderOnly, int iCompanyId, ref string strError)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select iFieldId, sFieldName, isnull(sCaption, sFieldName) sCaption, iDataTypeId from vmuCore_MasterFields With (ReadUncommitted)
                                where iMasterId = @p0 and (@p1 = 0 or isnull(bTableType,0) = 0) order by isnull(bTableType,0), iFieldId", iMasterTypeId, bHeaderOnly);
                return dt.Rows.Cast<DataRow>().Select(dr => new Focus.Masters.DataStructs.FieldProperties
                {
                    FieldId = Convert.ToInt32(dr["iFieldId"]),
                    FieldName = Convert.ToString(dr["sFieldName"]),
                    FieldCaption = Convert.ToString(dr["sCaption"]),
                    DataTypeId = ParameterizedSql.ToInt(dr["iDataTypeId"])
                }).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterHeaderBodyFields", ex);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The ids the records of a masters XML (FXMLReader's format) have in this company: per
        /// master type, each record's id in the file mapped to the id of the master with its code
        /// here; a record whose code this company lacks is not mapped. Nothing is written. Both
        /// callers pass false for the last flag, which is not read; the sending location is not
        /// needed to map by code. Empty when the file can't be read.
        /// </summary>
        public MasterIdCollection[] GetNewMasterIds(string strXML, int iSourceLocationId, int iCompanyId, bool bImport)
        {
            List<MasterIdCollection> lstCollections = new List<MasterIdCollection>();
            try
            {
                EnsureGenerationDb(iCompanyId);
                string strError = "";
                List<MDIE> lstMasters = new FXMLReader().FDataImport("", strXML, ref strError);
                if (strError.Length > 0)
                {
                    FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetNewMasterIds", strError));
                    return lstCollections.ToArray();
                }
                foreach (MDIE objMaster in lstMasters)
                {
                    string strMain = string.Format("m{0}_{1}", objMaster.ModuleName, objMaster.MasterName);
                    MasterIdCollection objCollection = new MasterIdCollection { MasterTypeId = objMaster.MasterTypeId };
                    foreach (KeyValuePair<int, string> objRecord in RecordIdsAndCodes(objMaster, strMain))
                    {
                        object objNewId = ParameterizedSql.Scalar(m_db, null, string.Format("select iMasterId from {0} With (ReadUncommitted) where sCode = @p0", QuoteTableName(strMain)), objRecord.Value);
                        if (objNewId != null && objNewId != DBNull.Value)
                        {
                            objCollection.MasterIDs.Add(new MasterIdMapping { OldMasterId = objRecord.Key, NewMasterId = Convert.ToInt32(objNewId) });
                        }
                    }
                    lstCollections.Add(objCollection);
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("GetNewMasterIds", ex);
            }
            return lstCollections.ToArray();
        }

        /// <summary>
        /// Each record's id and code as the file's main-table row of the master holds them
        /// (iMasterId, sCode); records with no main row or no code are left out.
        /// </summary>
        internal static List<KeyValuePair<int, string>> RecordIdsAndCodes(MDIE objMaster, string strMainTable)
        {
            List<KeyValuePair<int, string>> lstRecords = new List<KeyValuePair<int, string>>();
            foreach (MDIERecord objRecord in objMaster.MDIERecord ?? new MDIERecord[0])
            {
                MDIETableData objMainData = (objRecord.MDIETableData ?? new MDIETableData[0]).FirstOrDefault(t => string.Equals(t.TableName, strMainTable, StringComparison.OrdinalIgnoreCase));
                if (objMainData == null || objMainData.MDIEFieldDataRow == null || objMainData.MDIEFieldDataRow.Length == 0)
                {
                    continue;
                }
                MDIEFieldNameValue[] arrRow = objMainData.MDIEFieldDataRow[0].MDIEFieldNameValue ?? new MDIEFieldNameValue[0];
                MDIEFieldNameValue objId = arrRow.FirstOrDefault(f => f.FieldName == "iMasterId");
                MDIEFieldNameValue objCode = arrRow.FirstOrDefault(f => f.FieldName == "sCode");
                if (objCode != null)
                {
                    lstRecords.Add(new KeyValuePair<int, string>(objId == null ? 0 : Convert.ToInt32(objId.Value), objCode.Value));
                }
            }
            return lstRecords;
        }

        /// <summary>
        /// The company's master types (cCore_MasterDef): id and name, by id. Empty with the error
        /// in strError when they can't be read.
        /// </summary>
        public List<IdNamePair> GetAllMastersList(int iCompanyId, ref string strError)
        {
            try
            {
                EnsureGenerationDb(iCompanyId);
                return ParameterizedSql.Table(m_db, null, "select iMasterTypeId, sMasterName from cCore_MasterDef With (ReadUncommitted) order by iMasterTypeId")
                    .Rows.Cast<DataRow>().Select(dr => new IdNamePair { ID = Convert.ToInt32(dr["iMasterTypeId"]), Name = Convert.ToString(dr["sMasterName"]) }).ToList();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetAllMastersList", ex);
                strError = ex.Message;
                return new List<IdNamePair>();
            }
        }
    }
}
