/*
 * Serves voucher field metadata for a company and language, and resolves field ids into
 * table-qualified column names for building queries. GetAllDocFields fills the list
 * m_lstAllDocFlds on the first request for a company and language. Before that it creates the
 * stock adjustment and stock revaluation vouchers if the year table lacks them, then loads fields
 * through GetDocFields for every voucher type. UpdateCache later replaces one voucher type's
 * fields inside that cached list. GetFieldNames picks a table from flag bits in each id, while
 * GetExtraFieldNames and GetExtraFieldName pick one from id ranges. Cache lookups use the first
 * matching entry, so the order entries are added decides which one is served.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.DataLayer;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.TranSettings.BL
{
    using FCommon = Focus.Common.DataStructs.FBase;    

    public partial class VoucherWiz : FCommon, IVoucherWiz
    {       
        #region GetVWDocFields

        /// <summary>
        /// Gives the fields of one voucher type for the registration-and-report view.
        /// GetAllDocFields calls this for every voucher type while filling its cache, and a null
        /// result from it stops that fill.
        /// </summary>
        public VWVoucherFields[] GetDocFields(int iVoucherType, int iCompId, int iLoginId, int iLanguageId)
        {
            return GetDocFieldsInernal(iVoucherType, iCompId, DocFieldsType.registration_and_report, iLoginId, iLanguageId);
        }

        /// <summary>
        /// Replaces or adds the fields of one voucher type inside the cached list of a company and
        /// language. Example: if the entry for company 3 and language "1" holds voucher types 10
        /// and 20, then iVoucherType 20 gets arrFields put on its pair, and iVoucherType 30 is
        /// appended as a new pair. GetAllDocFields must already have built the entry for that
        /// company and language, or the call has no effect.
        /// </summary>
        public void UpdateCache(VWVoucherFields[] arrFields, int iVoucherType, int iLangId, int iComp)
        {
            // i is declared outside the inner loop so that after it ends, i equal to lst.Count
            // means the search ran to the end without a break, that is, no pair exists for this
            // voucher type.
            int i = 0;
            for (int j = 0; j < m_lstAllDocFlds.Count; j++)
            {
                // Matches on company and language, as GetAllDocFields keys its cache entries.
                if (m_lstAllDocFlds[j].ID == iComp && m_lstAllDocFlds[j].Name == iLangId.ToString())
                {
                    // The Tag is the same list object that GetAllDocFields returned to its
                    // callers. It is changed in place, so anyone already holding that list sees
                    // the new fields.
                    List<IdNamePair> lst = m_lstAllDocFlds[j].Tag as List<IdNamePair>;
                        for (i = 0; i < lst.Count; i++)
                        {
                            if (lst[i].ID == iVoucherType)
                            {
                                lst[i].Tag = arrFields;
                                break;
                            }
                        }
                        if (i == lst.Count)
                        {
                            lst.Add(new IdNamePair() { ID = iVoucherType, Tag = arrFields });
                        }
                        // Only the first entry of the company and language is touched. If there
                        // is no such cache entry, nothing happens.
                        return;
                    
                    
                }
            }
        }

        /// <summary>
        /// Returns one pair per voucher type, with the voucher type as ID and its field array as
        /// Tag, built once and then served from m_lstAllDocFlds. The cache key is the company id
        /// plus the language id as text. iLoginId is only passed on to GetDocFields, so the list
        /// built on the first call for a company and language is returned to later callers whatever
        /// login they pass. Returns null, and caches nothing, when any voucher type yields null
        /// fields.
        /// </summary>
        public List<IdNamePair> GetAllDocFields(int iCompId, int iLoginId, int iLanguageId)
        {
            // Duplicate entries for one company and language are possible in principle, but only
            // the first match is used.
            IdNamePair[] lstdoc = m_lstAllDocFlds.Where(p => p.ID == iCompId && p.Name == iLanguageId.ToString()).ToArray();
            if (lstdoc.Length > 0)
            {
                // The cached list object itself is returned, not a copy, so a caller that changes
                // it changes the cache.
                return lstdoc[0].Tag as List<IdNamePair>;
            }
            Database dbData = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            string sSql = string.Empty;

            #region Code for opening setting screen first time
            // The year id selects the year-specific tables cCore_Vouchers_{year} and
            // cCore_PreferenceVal_{year}. Other queries here use the GetSuffix form of the table
            // name instead.
            int iYear = FConvert.GetYearId(iCompId);
            // Counts vouchers with type code 0x3FF in the year table. A count of zero is treated
            // as the first opening, and the block then creates the stock adjustment voucher with
            // its extra and screen fields. The check runs on every cache miss, so once that row
            // exists the block is skipped.
            sSql = string.Format("select count(iVoucherType) from cCore_Vouchers_{0} WITH (READUNCOMMITTED) where iVoucherType = 0x3FF", iYear);
            if (Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, sSql)) == 0)
            {//first time open
                // The largest existing voucher order is passed to CreateVoucher unchanged.
                int iVoucherOrder = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, string.Format("select max(iVoucherOrder) from cCore_Vouchers{0} WITH (READUNCOMMITTED)", GetSuffix(iCompId))));
                // When no preference row exists, ExecuteScalar returns null and Convert.ToInt32
                // turns null into 0. So iValue is 0 when the batch item preference is not stored.
                int iValue = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} WITH (READUNCOMMITTED) where iCategory = {1} and iFieldId = {2}", iYear, (int)Preference.transaction, (int)pref.use_batch_item)));
                // ISNULL makes the query return 2000 when no menu id lies between 2001 and 2999,
                // so iMenuId + 1 below becomes 2001. If the highest id in that range is 2015, the
                // new voucher gets 2016.
                int iMenuId = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, string.Format("select ISNULL(max(iMenuId),2000) from mCore_Menu WITH (READUNCOMMITTED) where iMenuId between 2001 and 2999")));
                // The language passed to CreateVoucher comes from cCore_LanguageSupported, not
                // from the requested iLanguageId.
                int iLang = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, "select top 1 iLanguageId from cCore_LanguageSupported"));

                CreateVoucher((int)AccInternalType.StockAdjustment, "Stock adjustment", "StkAd", iVoucherOrder, true, true, true, iMenuId + 1, 2033, 6, iLang, dbData, iYear, iValue);
                // After creation, every row of type code 0x3FF in the year table gets iInvFlag
                // 256, overwriting whatever CreateVoucher stored there.
                dbData.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE cCore_Vouchers_{0} set iInvFlag = 256 where iVoucherType = 0x3FF", iYear));

                VoucherWiz wiz = new VoucherWiz();
                // Two header extra fields follow, with field orders 0 and 1. The first is a data
                // type 9 field whose choices sit in sDefaultValue. The second is a numeric(28,10)
                // field shown with 2 decimals and rounded to 0.01.
                VWVoucherFields fld = new VWVoucherFields()
                {
                    iVoucherType = (int)AccInternalType.StockAdjustment,
                    bBody = false,
                    iFieldOrder = 0,
                    bDefault = true,
                    sGroupName = "",
                    sFieldName = "AppropriateOn",
                    sCaption = "Appropriate based on",
                    iDataTypeId = 9,
                    sColumnToType = "int",
                    sDefaultValue = "0,Quantity,1,Gross,2,Net vaue"
                };
                wiz.SaveVoucherExtraFields(fld, iCompId);

                fld = new VWVoucherFields()
                {
                    iVoucherType = (int)AccInternalType.StockAdjustment,
                    bBody = false,
                    iFieldOrder = 1,
                    bDefault = true,
                    sGroupName = "",
                    sFieldName = "AdditionalValue",
                    sCaption = "Additional value",
                    iDataTypeId = 6,
                    sColumnToType = "numeric(28,10)",
                    iNoDecimal = 2,
                    fRoundOffTo = Convert.ToDecimal(0.01)
                };
                wiz.SaveVoucherExtraFields(fld, iCompId);

                // iOrder is passed by ref, so SaveVoucherScreenFields may write back into it. It
                // is reset to 0 before each of the four body screen fields so that every call
                // starts from the same value.
                int iOrder = 0;
                // The four body screen fields are all read-only, with 2 decimals and rounding to
                // 0.01. Only the first sits at position 2, and only the second and third carry a
                // preload code.
                fld = new VWVoucherFields()
                {
                    iVoucherType = (int)AccInternalType.StockAdjustment,
                    bBody = true,
                    sCaption = "MRN Qty",
                    iDataTypeId = 6,
                    iPosition = 2,
                    iNoDecimal = 2,
                    fRoundOffTo = Convert.ToDecimal(0.01),
                    FormulaBehaviour = 0,
                    bReadOnly = true,
                    iAddToNet = 2,
                    iAddToStock = 2
                };
                wiz.SaveVoucherScreenFields(fld, ref iOrder, iCompId);

                iOrder = 0;
                fld = new VWVoucherFields()
                {
                    iVoucherType = (int)AccInternalType.StockAdjustment,
                    bBody = true,
                    sCaption = "Qty balance",
                    iDataTypeId = 6,
                    iPosition = 3,
                    sPreload = "&stkq",
                    iNoDecimal = 2,
                    fRoundOffTo = Convert.ToDecimal(0.01),
                    FormulaBehaviour = 0,
                    bReadOnly = true,
                    iAddToNet = 2,
                    iAddToStock = 2
                };
                wiz.SaveVoucherScreenFields(fld, ref iOrder, iCompId);

                iOrder = 0;
                fld = new VWVoucherFields()
                {
                    iVoucherType = (int)AccInternalType.StockAdjustment,
                    bBody = true,
                    sCaption = "Average rate",
                    iDataTypeId = 6,
                    iPosition = 3,
                    sPreload = "&rtstk",
                    iNoDecimal = 2,
                    fRoundOffTo = Convert.ToDecimal(0.01),
                    FormulaBehaviour = 0,
                    bReadOnly = true,
                    iAddToNet = 2,
                    iAddToStock = 2
                };
                wiz.SaveVoucherScreenFields(fld, ref iOrder, iCompId);

                iOrder = 0;
                fld = new VWVoucherFields()
                {
                    iVoucherType = (int)AccInternalType.StockAdjustment,
                    bBody = true,
                    sCaption = "Add Value",
                    iDataTypeId = 6,
                    iPosition = 3,
                    iNoDecimal = 2,
                    fRoundOffTo = Convert.ToDecimal(0.01),
                    FormulaBehaviour = 0,
                    bReadOnly = true
                };
                wiz.SaveVoucherScreenFields(fld, ref iOrder, iCompId);
            }

            // Same first-opening check for type code 0x3FE, which creates the stock revaluation
            // voucher. The two checks are independent, so either voucher is created on its own
            // when only that one is missing.
            sSql = string.Format("select count(iVoucherType) from cCore_Vouchers_{0} WITH (READUNCOMMITTED) where iVoucherType = 0x3FE", iYear);
            if (Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, sSql)) == 0)
            {//first time open
                int iVoucherOrder = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, string.Format("select max(iVoucherOrder) from cCore_Vouchers{0} WITH (READUNCOMMITTED)", GetSuffix(iCompId))));
                int iValue = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, string.Format("select iValue from cCore_PreferenceVal_{0} WITH (READUNCOMMITTED) where iCategory = {1} and iFieldId = {2}", iYear, (int)Preference.transaction, (int)pref.use_batch_item)));
                int iMenuId = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, string.Format("select ISNULL(max(iMenuId),2000) from mCore_Menu WITH (READUNCOMMITTED) where iMenuId between 2001 and 2999")));
                int iLang = Convert.ToInt32(dbData.ExecuteScalar(CommandType.Text, "select top 1 iLanguageId from cCore_LanguageSupported"));

                // Arguments match the stock adjustment call except the voucher type, name and
                // abbreviation, with menu id and order read afresh after the first creation.
                CreateVoucher((int)AccInternalType.StockRevaluation, "Stock revaluation", "StkRev", iVoucherOrder, true, true, true, iMenuId + 1, 2033, 6, iLang, dbData, iYear, iValue);
                dbData.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE cCore_Vouchers_{0} set iInvFlag = 256 where iVoucherType = 0x3FE", iYear));
                // A positive value of the final balance display order preference becomes the
                // master type of a cCore_VoucherMasters row for the new voucher, at sequence 0 and
                // position 0. A value of 0 or less adds no row.
                int iGroups = GetPreferenceValue((int)Preference.transaction, (int)pref.final_balance_display_order, dbData, iCompId);
                if (iGroups > 0)
                {
                    sSql = string.Format("INSERT INTO cCore_VoucherMasters_{0}(iVoucherType,iSeq,iMasterType,iPos) VALUES ({1},{2},{3},{4});", FConvert.GetYearId(iCompId), (int)AccInternalType.StockRevaluation, 0, iGroups, 0);
                    dbData.ExecuteNonQuery(CommandType.Text, sSql);
                }
            }
            #endregion
            #region Loading all the fields cache
            // Lists every voucher type of the company. Each type gets its own GetDocFields call
            // below.
            sSql = string.Format("select iVoucherType from cCore_Vouchers{0} WITH (READUNCOMMITTED)", GetSuffix(iCompId));
            IDataReader dRecords = dbData.ExecuteReader(CommandType.Text, sSql);
            List<int> vtypes=new List<int>();
            while (dRecords.Read())
            {
                vtypes.Add(Convert.ToInt32(dRecords[0]));
            }
            // The reader is drained into vtypes and closed before any GetDocFields call. The
            // nested loads therefore run while this reader is no longer open.
            dRecords.Close();
            List<IdNamePair> lstlang = new List<IdNamePair>();
            bool bErr = false;
            // A null field array for any voucher type stops the loop. The partial list is dropped
            // and null is returned, with no cache entry added, so the next call retries the whole
            // load, first-opening checks included.
            for (int k = 0; k < vtypes.Count; k++)
            {
                VWVoucherFields[] list = GetDocFields(vtypes[k], iCompId, iLoginId, iLanguageId);
                if (list == null)
                {
                    bErr = true;
                    break;
                }
                lstlang.Add(new IdNamePair() { ID = vtypes[k], Tag = list });
            }
            if (!bErr)
            {
                // Only a complete list is cached. The same object is returned below and later
                // changed in place by UpdateCache.
                m_lstAllDocFlds.Add(new IdNamePair() { ID = iCompId, Name = iLanguageId.ToString(), Tag = lstlang });
            }
            else
            {
                lstlang = null;
            }
            #endregion
            return lstlang;
        }

        /// <summary>
        /// Loads the settings of every voucher type of a company once, then serves later calls from
        /// m_lstAllDocSettings. The key is the company alone, and iLoginId is not used. Unlike
        /// GetAllDocFields there is no failure check, so whatever LoadVoucherSettings returns is
        /// cached.
        /// </summary>
        public List<IdNamePair> GetAllVoucherSettings(int iCompId, int iLoginId)
        {
            string sSetFields = string.Empty;
            // Only the first entry for the company is used. Its Tag is returned as the same list
            // object, not a copy.
            IdNamePair[] lstsettings = m_lstAllDocSettings.Where(p => p.ID == iCompId).ToArray();
            if (lstsettings.Length > 0)
            {
                return lstsettings[0].Tag as List<IdNamePair>;
            }
            Database dbData = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            string sSql = string.Format("select iVoucherType from cCore_Vouchers{0} with(readuncommitted)", GetSuffix(iCompId));
            IDataReader dRecords = dbData.ExecuteReader(CommandType.Text, sSql);
            List<int> vtypes = new List<int>();
            while (dRecords.Read())
            {
                vtypes.Add(Convert.ToInt32(dRecords[0]));
            }
            dRecords.Close();
            List<IdNamePair> lstlang = new List<IdNamePair>();
            for (int k = 0; k < vtypes.Count; k++)
            {
                // One sSetFields string is passed by ref to every LoadVoucherSettings call, so
                // whatever one call leaves in it is what the next call starts with. The same
                // dbData is reused for all of them.
                lstlang.Add(new IdNamePair() { ID = vtypes[k], Tag = LoadVoucherSettings(vtypes[k], iCompId, dbData, ref sSetFields) });
            }
            // The entry is added even when the company has no voucher types, so an empty list is
            // cached and returned from then on.
            m_lstAllDocSettings.Add( new IdNamePair() { ID = iCompId, Tag = lstlang });
            return lstlang;
        }
        
        /// <summary>
        /// Same load as GetDocFields, but for the filter view of the voucher type.
        /// </summary>
        public VWVoucherFields[] GetDocFieldsForFilter(int iVoucherType, int iCompId, int iLoginId, int iLanguageId)
        {
            return GetDocFieldsInernal(iVoucherType, iCompId, DocFieldsType.filter, iLoginId, iLanguageId);
        }

        /// <summary>
        /// Same load as GetDocFields, but for the dashboard view of the voucher type.
        /// </summary>
        public VWVoucherFields[] GetDocFieldsForHome(int iVoucherType, int iCompId, int iLoginId, int iLanguageId)
        {
            return GetDocFieldsInernal(iVoucherType, iCompId, DocFieldsType.dashboard, iLoginId, iLanguageId);
        }

        /// <summary>
        /// Returns all Fields, as VWVoucherFields[].
        /// </summary>
        /// <returns></returns>
        private VWVoucherFields[] GetAllDocFields(int iCompId)
        {
            IDataReader dRecords = null;
            DbCommand cmd = null;
            List<VWVoucherFields> lstFields = null;
            string strSql = null;

            try
            {
                // Reads every field that is not an internal standard field. The left join keeps
                // fields with no master field row, and ISNULL gives those master type 0.
                strSql = @"SELECT cCore_Fields.iFieldId, cCore_Fields.sCaption, cCore_Fields.iDataTypeId, ISNULL(vmuCore_MasterFields.iDataTypeId, 0)[iMasterTypeId]
                            FROM cCore_Fields LEFT JOIN vmuCore_MasterFields ON cCore_Fields.iFieldId = vmuCore_MasterFields.iFieldId WHERE bInternalStdField = 0";

                Database dBase = DatabaseWrapper.GetDatabase(iCompId, -1, false);

                cmd = dBase.GetSqlStringCommand(strSql);
                dRecords = dBase.ExecuteReader(cmd);

                lstFields = new List<VWVoucherFields>();

                while (dRecords.Read())
                {
                    // Each row becomes a header field (bBody false) with an empty filter
                    // condition, and the caption is stored as its sFieldName.
                    lstFields.Add(new VWVoucherFields()
                    {
                        iFieldId = Convert.ToInt32(dRecords["iFieldId"]),
                        sFieldName = Convert.ToString(dRecords["sCaption"]),
                        iDataTypeId = Convert.ToByte(dRecords["iDataTypeId"]),
                        iMasterTypeId = Convert.ToInt32(dRecords["iMasterTypeId"]),
                        bBody = false,
                        sFilterCondition = String.Empty
                    });
                }

                dRecords.Close();

            }
            catch (Exception e)
            {
                // On any failure an array is still returned. It holds the rows read so far, then
                // one entry with iFieldId -1 whose name is the exception message. Callers
                // therefore check for -1 rather than catching an exception.
                if (lstFields == null)
                    lstFields = new List<VWVoucherFields>();
                lstFields.Add(new VWVoucherFields()
                {
                    iFieldId = -1,
                    sFieldName = e.Message
                });
            }
            finally
            {
                // Whether reading succeeded or failed, the finally block closes the command's
                // connection if one is attached and not already closed.
                if (cmd != null && cmd.Connection != null && cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
            }
            return lstFields.ToArray();
        }

        #endregion


        #region FieldNames

        /// <summary>
        /// Maps each field id to a table-qualified column name at the same index in the result.
        /// Null or empty input returns null. If the database cannot be obtained, an empty array is
        /// returned and the message is kept in m_strCatchException. An id whose kind or standard id
        /// matches no case leaves null at its index.
        /// </summary>
        public string[] GetFieldNames(int[] arrFldId, int iVoucherType, int iLogin, int iComp)
        {
            if (arrFldId == null) return null;
            if (arrFldId.Length == 0) return null;

            Database dBase = null;
            IDataReader dRecords = null;
            string strSql = null;
            try
            {
                dBase = DatabaseWrapper.GetDatabase(iComp, -1, false);
            }
            catch (Exception ex)
            {
                m_strCatchException = ex.Message;
                return new string[0];
            }

            string sTable = string.Empty;
            int i = 0;
            uint uiFldId = 0;
            string[] arrFldName = new string[arrFldId.Length];

            for (i = 0; i < arrFldId.Length; i++)
            {
                VTFIELDFLAG FlagFldId;

                uiFldId = (uint)arrFldId[i];
                // Masking with 0x7F7F0000 keeps only the kind bits. The custom branches take the
                // field number from the low 24 bits with 0x00FFFFFF.
                FlagFldId = (VTFIELDFLAG)(uiFldId & 0x7F7F0000);
                switch (FlagFldId)
                {
                    case VTFIELDFLAG.VTFLD_STD:
                        #region std captions
                        // Standard ids are matched on their full value. Each case builds the table
                        // name, the company suffix and the column.
                        switch ((VTFIELDID)arrFldId[i])
                        {
                            case VTFIELDID.VTFLD_BOOK:
                                arrFldName[i] = string.Format("tCore_Header_2{0}.iBookNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_BATCH:
                                arrFldName[i] = string.Format("tCore_Batch{0}.sBatchNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_NO:
                                arrFldName[i] = string.Format("tCore_Header{0}.sVoucherNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_DATE:
                                arrFldName[i] = string.Format("tCore_Header{0}.iDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_REFERENCE:
                                arrFldName[i] = string.Format("tCore_Header{0}.sReferenceNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_REFDATE:
                                arrFldName[i] = string.Format("tCore_Header{0}.dtReferenceDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_REMARK:
                                arrFldName[i] = string.Format("tCore_Data{0}.sRemarks", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_REFNO:
                                arrFldName[i] = string.Format("tCore_Data{0}.iRefNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_FATAG: //Fixed Asset Tag
                                arrFldName[i] = string.Format("tCore_Data{0}.iFaTag", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_ITAG: //inventory tag
                                arrFldName[i] = string.Format("tCore_Data{0}.iInvTag", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_CODE: //Default Code data field.
                                arrFldName[i] = string.Format("tCore_Data{0}.iCode", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_BILLTYPE:
                                arrFldName[i] = string.Format("tCore_Data{0}.iBillType", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_PRODUCT:
                                arrFldName[i] = string.Format("tCore_Indta{0}.iProduct", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_QTY:
                                arrFldName[i] = string.Format("tCore_Indta{0}.fQuantity", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_AMT1:
                                arrFldName[i] = string.Format("tCore_Data{0}.mAmount1", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_AMT2:
                                arrFldName[i] = string.Format("tCore_Data{0}.mAmount2", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_GROSS:
                                arrFldName[i] = string.Format("tCore_Indta{0}.mGross", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_RATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.mRate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_BATCHBALANCE:
                                arrFldName[i] = string.Format("tCore_Batch{0}.fBalance", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_EXCHANGERATE:
                                arrFldName[i] = string.Format("tCore_Data_FX{0}.fExchangeRate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_CURRENCY:
                                arrFldName[i] = string.Format("tCore_Data_FX{0}.iCurrencyId", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_PAYMENTTERMS:
                                arrFldName[i] = string.Format("tCore_Header_2{0}.iPaymentTerms", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_DUEDATE:
                                arrFldName[i] = string.Format("tCore_Data{0}.iDueDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_HEADER_USER_REF_NO_1:
                                arrFldName[i] = string.Format("tCore_HEADER_2_DATA{0}.sUserRefNo1", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_HEADER_USER_REF_NO_2:
                                arrFldName[i] = string.Format("tCore_HEADER_2_DATA{0}.sUserRefNo2", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_HEADER_USER_REF_NO_3:
                                arrFldName[i] = string.Format("tCore_Data_Varchar{0}.sUserRefNo1", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_GROUPSERIALNO:
                                arrFldName[i] = string.Format("tCore_Indta_Serial{0}.iGrpSlNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_CREATEDTIME:
                                arrFldName[i] = string.Format("tCore_Header{0}.iCreatedTime", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_MFD:
                                arrFldName[i] = string.Format("tCore_Batch{0}.iMfDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_EXPIRY:
                                arrFldName[i] = string.Format("tCore_Batch{0}.iExpiryDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_RMANO:
                                arrFldName[i] = string.Format("tCore_Rma{0}.sRmaNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_UNIT:
                                arrFldName[i] = string.Format("tCore_Indta{0}.iUnit", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_CUSTOMERPURCHASEORDERNRO:
                                arrFldName[i] = string.Format("tCore_Data{0}.sCustomerPurchaseOrderNo", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_EARLIESTDESIREDOUTPUTDATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtEarliestDesiredOutputDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_LATESTDESIREDOUTPUTDATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtLatestDesiredOutputDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_OUTPUTWHTCUSTOMERSHOULDORDERFROMUS:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtOutputWhtCustomerShouldOrderFromUs", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_OUTPUTWHTWESHOULDORDERFROMOTHERSUPPLIER:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtOutputWhtWeShouldOrderFromOtherSupplier", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_OUTPUTWHTWESHOULDORDERFROMOURSUPPLIER:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtOutputWhtWeShouldOrderFromOurSupplierXX", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_WORKORDERALLOCATIONSTARTDATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtWorkOrderAllocationStartDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_WORKORDERALLOCATIONENDDATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtWorkOrderAllocationEndDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_EARLIESTDESIREDSTARTDATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtEarliestDesiredStartDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_LATESTDESIREDCOMPLETIONDATE:
                                arrFldName[i] = string.Format("tCore_Indta{0}.dtLatestDesiredCompletionDate", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_FROMTIME:
                                arrFldName[i] = string.Format("tCore_FromToTime{0}.dtFromTime", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_TOTIME:
                                arrFldName[i] = string.Format("tCore_FromToTime{0}.dtToTime", GetSuffix(iComp));
                                break;
                            case VTFIELDID.VTFLD_TAXRULE:
                                arrFldName[i] = string.Format("tCore_Header_2{0}.iTaxRuleId", GetSuffix(iComp));
                                break;
                            default:
                                // continue moves on to the next id, leaving null at this index.
                                // The break after the region ends the standard case for matched
                                // ids.
                                continue;
                        }
                        #endregion
                        break;
                    case VTFIELDFLAG.VTFLD_CUSTOM:
                        #region Custom Captions
                        // Custom data fields live in a per-voucher-type table whose name
                        // GetTableName resolves from "tCore_Data" plus the voucher type, for the
                        // company's year. The column is the sFieldName stored for the field number
                        // in the low 24 bits.
                        sTable = GetTableName(string.Format("tCore_Data{0}", iVoucherType), FConvert.GetYearId(iComp));
                        strSql = string.Format(@"SELECT sFieldName FROM cCore_VoucherFields{0} Where iFieldId = {1}", GetSuffix(iComp), uiFldId & 0x00FFFFFF);
                        arrFldName[i] = string.Format("{0}.{1}", sTable, dBase.ExecuteScalar(CommandType.Text, strSql).ToString());
                        break;
                        #endregion
                    case VTFIELDFLAG.VTFLD_SCR_CUSTOM:
                        #region Custom Screen Fields
                        strSql = string.Format(@"SELECT iColMap FROM cCore_VoucherScreenFields{0} WHERE iFieldId = {1}", GetSuffix(iComp), uiFldId & 0x00FFFFFF);
                        // Screen fields map to mInput columns in groups of three iColMap values.
                        // iColMap 1 to 3 give mInput0, 4 to 6 give mInput1, and 7 gives (7 - 1) /
                        // 3 = 2, which is mInput2.
                        arrFldName[i] = string.Format("tCore_IndtaBodyScreenData{0}.mInput{1}", GetSuffix(iComp), (Convert.ToInt32(dBase.ExecuteScalar(CommandType.Text, strSql)) - 1) / 3);
                        break;
                        #endregion
                    case VTFIELDFLAG.VTFLD_HEADER_CUSTOM:
                        #region Header Custom Fields
                        // Same lookup as the custom data case, but in the per-voucher-type header
                        // table built from "tCore_HeaderData".
                        sTable = GetTableName(string.Format("tCore_HeaderData{0}", iVoucherType), FConvert.GetYearId(iComp));
                        strSql = string.Format(@"SELECT sFieldName FROM cCore_VoucherFields{0} Where iFieldId = {1}", GetSuffix(iComp), uiFldId & 0x00FFFFFF);
                        arrFldName[i] = string.Format("{0}.{1}", sTable, dBase.ExecuteScalar(CommandType.Text, strSql).ToString());
                        break;
                        #endregion
                    case VTFIELDFLAG.VTFLD_HEADER_SCR_CUSTOM:
                        #region Header Custom Screen Fields
                        strSql = string.Format(@"SELECT iColMap FROM cCore_VoucherScreenFields{0} WHERE iFieldId={1}", GetSuffix(iComp), uiFldId & 0x00FFFFFF);
                        // Same iColMap grouping as body screen fields, but in the footer screen
                        // data table.
                        arrFldName[i] = string.Format("tCore_IndtaFooterScreenData{0}.mInput{1}", GetSuffix(iComp), (Convert.ToInt32(dBase.ExecuteScalar(CommandType.Text, strSql)) - 1) / 3);
                        break;
                        #endregion
                    default: //Looks for master fields
                        // Any other id is treated as a master field when its X or Y flag bit is
                        // set. Its low 24 bits are the master id, and the column named iMasterId
                        // is taken from the first of that master's tables by iTableId. If neither
                        // bit is set, or no row is found, the index stays null.
                        if ((uiFldId & ((uint)VTFIELDFLAG.VTFLD_X)) > 0 || (uiFldId & ((uint)VTFIELDFLAG.VTFLD_Y)) > 0)
                        {
                            uiFldId = uiFldId & 0x00FFFFFF;
                            strSql = string.Format(@"SELECT cCore_MasterTables.sTableName+'.'+cCore_MasterFields.sFieldName 
                                                            FROM cCore_MasterFields JOIN cCore_MasterTables ON cCore_MasterTables.iTableId = cCore_MasterFields.iTableId
                                                            JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                                                            WHERE cCore_MasterTabs.iMasterId = {0} AND cCore_MasterFields.sFieldName LIKE 'iMasterId' 
                                                            ORDER BY cCore_MasterTables.iTableId", uiFldId);

                            dRecords = dBase.ExecuteReader(CommandType.Text, strSql);
                            if (dRecords.Read())
                            {
                                arrFldName[i] = Convert.ToString(dRecords[0]);
                            }
                            dRecords.Close();
                        }
                        break;
                }
            }
            return arrFldName;
        }

        /// <summary>
        /// Returns the names of all fields, in order.
        /// </summary>
        /// <param name="arrFieldId"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="iComp"></param>
        /// <returns></returns>
        public string[] GetExtraFieldNames(int[] arrFieldId, int iVoucherType, int iComp)
        {
            uint i = 0;
            uint j = 0;

            string strSql = string.Empty;

            string[] arrSingle = null;
            List<string> lstText = new List<string>();

            if (arrFieldId != null)
            {
                for (i = 0; i < arrFieldId.Length; i++)
                {
                    // One id's name can hold several pieces, each ending in a newline. Splitting
                    // on '\n' and dropping empty pieces turns "tCore_Data5" + suffix + ".sName\n"
                    // into one entry. The result therefore need not line up with arrFieldId by
                    // index. An error text from GetExtraFieldName, starting with "!.", is added
                    // like any other name, and a null arrFieldId gives an empty array.
                    arrSingle = GetExtraFieldName(arrFieldId[i], iVoucherType, iComp).Split(new char[] { '\n' });

                    for (j = 0; j < arrSingle.Length; j++)
                    {
                        if (arrSingle[j].Length > 0)
                        {
                            lstText.Add(arrSingle[j]);
                        }
                    }
                }
            }

            return lstText.ToArray();
        }

        /// <summary>
        /// Returns the name of a field by its Id, sFieldName.
        /// </summary>
        /// <param name="FieldId"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="iComp"></param>
        /// <returns></returns>
        public string GetExtraFieldName(int FieldId, int iVoucherType, int iComp)
        {
            // Set once the voucher field table supplies a name. The screen field lookup then runs
            // only when it stayed false.
            bool bIsTable2 = false;
            Database dBase = null;
            DbCommand cmd = null;
            IDataReader dRecords = null;
            string strSql = string.Empty;
            string strFldName = string.Empty;

            try
            {
                dBase = DatabaseWrapper.GetDatabase(iComp, -1, false);

                // The id range picks the source. Ids below 5000 go through
                // VoucherFields.GetTableName, and 5001 to 299999 go to the master field tables.
                // Everything else, exactly 5000 included, is looked up among the voucher's own
                // fields.
                if (FieldId < 5000)
                {
                    VoucherFields oVF = new VoucherFields();
                    strFldName = oVF.GetTableName(FieldId, iComp);
                }
                else if (FieldId > 5000 && FieldId < 300000)
                {
                    // The master query matches on iFieldId alone and uses the first row returned.
                    // With no row, the name stays empty.
                    strSql = string.Format(@"SELECT cCore_MasterTables.sTableName+'.'+cCore_MasterFields.sFieldName 
                        FROM cCore_MasterFields JOIN cCore_MasterTables ON cCore_MasterTables.iTableId = cCore_MasterFields.iTableId
                        JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                        WHERE iFieldId = {0}", FieldId);
                    cmd = dBase.GetSqlStringCommand(strSql);
                    dRecords = dBase.ExecuteReader(cmd);
                    if (dRecords.Read())
                    {
                        strFldName = Convert.ToString(dRecords[0]);
                    }
                    dRecords.Close();
                }
                else
                {
                    // The name is built in SQL. Header fields go to tCore_HeaderData and the
                    // others to tCore_Data, followed by the voucher type, the company suffix, a
                    // dot and the column. For example, voucher type 5 with bHeader 0 gives
                    // "tCore_Data5" + suffix + "." + sFieldName. The row is chosen by the low 24
                    // bits of the id and the voucher type, and a newline is appended to the
                    // result.
                    strSql = string.Format(@"SELECT case when bHeader = 0 then 'tCore_Data' else 'tCore_HeaderData' end + 
                        CAST(iVoucherType as varchar(5))+'{0}.'+sFieldName 
                        FROM cCore_VoucherFields{0} 
                        WHERE iFieldId = {1} AND iVoucherType = {2}", GetSuffix(iComp), FieldId & 0x00FFFFFF, iVoucherType);
                   
                    cmd = dBase.GetSqlStringCommand(strSql);
                    dRecords = dBase.ExecuteReader(cmd);
                    if (dRecords.Read())
                    {
                        strFldName += Convert.ToString(dRecords[0]);
                        strFldName += "\n";
                        bIsTable2 = true;
                    }
                    dRecords.Close();

                    if (!bIsTable2)
                    {
                        // Here iColMap is appended to mInput as it is, so iColMap 7 gives mInput7.
                        // This differs from the grouping by three in GetFieldNames.
                        strSql = string.Format(@"SELECT case when bFooter = 0 then 'tCore_IndtaBodyScreenData' else  'tCore_IndtaFooterScreenData' 
                        end + '{0}.'+'mInput'+CAST(iColMap as varchar(5)) FROM cCore_VoucherScreenFields{0} 
                        WHERE iFieldId = {1} AND iVoucherType = {2}", GetSuffix(iComp), FieldId & 0x00FFFFFF, iVoucherType);
                        cmd = dBase.GetSqlStringCommand(strSql);
                        dRecords = dBase.ExecuteReader(cmd);
                        if (dRecords.Read())
                        {
                            strFldName += Convert.ToString(dRecords[0]);
                            strFldName += "\n";
                        }
                        dRecords.Close();
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception becomes the return value "!." followed by its message, replacing
                // any partial name. Callers receive the error as a name, not as an exception.
                strFldName = "!." + e.Message;
            }
            return strFldName;
        }
        #endregion        
    }
}
