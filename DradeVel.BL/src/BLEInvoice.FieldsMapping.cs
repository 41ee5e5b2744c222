/*
 * Reads and writes the mapping between e-invoice fields and the fields of a voucher type, its
 * masters and the company preferences. SaveEInvoiceFieldsMappingData gets a section id for the
 * voucher type from SaveEInvoiceVoucherMapping. It then replaces that section's rows in a details
 * table whose name ends in the year id, and GetEInvoiceSectionDetails reads those rows back joined
 * to the sections table. GetVoucherFields, GetMasterFields and GetPreferenceMasterFields build
 * candidate source fields as GSTFieldsMapping entries, each tagged with an iHBSFM code from 0 to 5
 * and the table, key and join table its value sits in. Errors go to Focus8GSTBL.log and, where the
 * method has one, to strError, with -1 or null as the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Conn;
using Focus.Masters.BL;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        #region "EInvoice"

        /// <summary>
        /// Save EInvoice field Mapping data from Specific Format wise
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="eInvoice"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public int SaveEInvoiceFieldsMappingData(int iCompanyId, EInvoice eInvoice, ref string strError)
        {
            // Stays 0 when the mapping list is empty, so an empty list still clears the old detail
            // rows and the method returns 0.
            int result = 0;
            try
            {
                string strsql = string.Empty;
                string passErr = string.Empty;
                int iEInvoiceSId = 0;
                int iDetailId = 0;
                // The year id becomes the suffix of both table names used below, so the delete,
                // the id lookup and the inserts all work on the same year's tables.
                int yearId = FConvert.GetYearId(iCompanyId);

                // Every detail row below is stored under this section id. A value of 0 or less
                // counts as failure, and the helper's message is handed back unchanged.
                iEInvoiceSId = SaveEInvoiceVoucherMapping(iCompanyId, eInvoice.iVoucherType, ref passErr);

                if (iEInvoiceSId <= 0)
                {
                    strError = passErr;
                    return -1;
                }

                // Existing detail rows for the section are removed before inserting, so a save
                // replaces the whole mapping instead of adding duplicate rows beside the old ones.
                strsql = "delete from cGST_EInvoiceSectiondetails_" + yearId + " where iEInvoiceSId = " + iEInvoiceSId + "";
                _BLReg.GetExecute(strsql, ref passErr, iCompanyId);

                List<EInvoiceMapping> eMapping = eInvoice.EInvoiceMapping;
                for (int i = 0; i < eMapping.Count; i++)
                {
                    // Only the first row asks the table for an id; each later row adds one. If the
                    // lookup returns 41, three mappings get ids 41, 42 and 43.
                    if (i == 0)
                        iDetailId = _BLGen.get_max_id(iCompanyId, "iEInvoiceSDId", "cGST_EInvoiceSectiondetails_" + yearId, ref passErr);
                    else
                        iDetailId = iDetailId + 1;

                    //Save EInvoice Section Details
                    strsql = "INSERT INTO cGST_EInvoiceSectiondetails_" + yearId + " " +
                    "(iEInvoiceSDId,iEInvoiceSId,sEInvoiceName,sEInvoiceColumn,sFocusFieldName,sColumn,sFocusMasterFieldName,sMasterColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM,iBDSIPRE,iDataType,iMasterLink,iMasterDataType,sDefaultValue) " +
                    "VALUES (" + iDetailId + "," + iEInvoiceSId + ",'" + SqlText(eMapping[i].sEInvoiceName) + "','" + SqlText(eMapping[i].sEInvoiceColumn) + "','" + SqlText(eMapping[i].sFocusFieldName) + "','" + SqlText(eMapping[i].sColumn) + "','" + SqlText(eMapping[i].sFocusMasterFieldName) + "','" + SqlText(eMapping[i].sMasterColumn) + "','" + SqlText(eMapping[i].sTableName) + "','" + SqlText(eMapping[i].sTablePkey) + "','" + SqlText(eMapping[i].sJoinTableName) + "','" + SqlText(eMapping[i].sJoinPKey) + "'," + eMapping[i].iHBSFM + "," + eMapping[i].iBDSIPRE + "," + eMapping[i].iDataType + "," + eMapping[i].iMasterLink + "," + eMapping[i].iMasterDataType + ",'" + SqlText(eMapping[i].sDefaultValue) + "')";
                    // Text values pass through SqlText and are wrapped in single quotes, while the
                    // integer fields are written bare into the VALUES list. The value returned
                    // here also becomes the method's result on success.
                    result = _BLReg.GetExecute(strsql, ref passErr, iCompanyId);

                    // A result of 0 or less from an insert deletes the section row for
                    // iEInvoiceSId from the sections table and returns -1. passErr has then passed
                    // through both the insert and that delete, so strError gets whatever it holds
                    // after the two calls.
                    if (result <= 0)
                    {
                        strsql = "delete from cGST_EInvoiceSections_" + yearId + " where iEInvoiceSId = " + iEInvoiceSId + "";
                        result = _BLReg.GetExecute(strsql, ref passErr, iCompanyId);
                        strError = passErr;
                        return -1;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside the helpers, is logged with a
                // timestamp and returned as -1 with its message in strError.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLEInvoice] SaveEInvoiceFieldsMappingData : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            // On success this holds the value from the last insert, or 0 when there were no
            // mappings.
            return result;
        }

        /// <summary>
        /// Get Section wise eInvoice details
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="sFilterCondition"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public List<EInvoiceMapping> GetEInvoiceSectionDetails(int iCompanyId, int iVoucherType, string sFilterCondition, ref string strError)
        {
            List<EInvoiceMapping> eInvoiceMappings = new List<EInvoiceMapping>();
            // Only a starting value: a fresh instance is created for every row, so no two list
            // entries share one object.
            EInvoiceMapping eInvoice = new EInvoiceMapping();
            try
            {
                string passErr = string.Empty;
                int yearId = FConvert.GetYearId(iCompanyId);

                // Joins sections to their details and keeps only sections of the given voucher
                // type. sd.iEInvoiceSId is qualified because both tables have that column, and
                // ISNULL turns a missing default value into an empty string.
                string sql = "SELECT iEInvoiceSDId,sd.iEInvoiceSId,sEInvoiceName,sEInvoiceColumn,sFocusFieldName,sColumn,sFocusMasterFieldName,sMasterColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM," +
                              "iBDSIPRE, iDataType,iMasterLink,iMasterDataType,ISNULL(sDefaultValue,'') sDefaultValue " +
                              "FROM cGST_EInvoiceSections_" + yearId + " s " +
                              "JOIN cGST_EInvoiceSectiondetails_" + yearId + " sd on s.iEInvoiceSId = sd.iEInvoiceSId " +
                              "WHERE s.iVoucherType = " + iVoucherType + "";
                // The filter is appended verbatim after the WHERE clause, so it must bring its own
                // connector, for example "AND sd.iDataType = 1", or be an ORDER BY.
                if (!string.IsNullOrEmpty(sFilterCondition))
                {
                    sql = sql + " " + sFilterCondition + "";
                }

                // A null data set or one without tables yields an empty list, not null; null comes
                // only from the catch below.
                DataSet invData = _BLReg.GetData(sql, ref passErr, iCompanyId);
                if (invData != null)
                {
                    if (invData.Tables.Count > 0)
                    {
                        for (int count = 0; count < invData.Tables[0].Rows.Count; count++)
                        {
                            DataRow dr = invData.Tables[0].Rows[count];

                            eInvoice = new EInvoiceMapping();
                            #region Assign Invoice
                            eInvoice.iEInvoiceSDId = Convert.ToInt32(dr["iEInvoiceSDId"]);
                            eInvoice.iEInvoiceSId = Convert.ToInt32(dr["iEInvoiceSId"]);
                            eInvoice.sEInvoiceName = Convert.ToString(dr["sEInvoiceName"]);
                            eInvoice.sEInvoiceColumn = Convert.ToString(dr["sEInvoiceColumn"]);
                            eInvoice.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                            eInvoice.sColumn = Convert.ToString(dr["sColumn"]);
                            eInvoice.sFocusMasterFieldName = Convert.ToString(dr["sFocusMasterFieldName"]);
                            eInvoice.sMasterColumn = Convert.ToString(dr["sMasterColumn"]);
                            eInvoice.sTableName = Convert.ToString(dr["sTableName"]);
                            eInvoice.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                            eInvoice.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                            eInvoice.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                            // Convert.ToString turns DBNull into an empty string, so a NULL in
                            // iHBSFM or iBDSIPRE becomes 0. The other integer columns have no such
                            // check: a NULL there makes Convert.ToInt32 throw, which leads to the
                            // catch and a null result.
                            eInvoice.iHBSFM = Convert.ToString(dr["iHBSFM"]) == "" ? 0 : Convert.ToInt32(dr["iHBSFM"]);
                            eInvoice.iBDSIPRE = Convert.ToString(dr["iBDSIPRE"]) == "" ? 0 : Convert.ToInt32(dr["iBDSIPRE"]);
                            eInvoice.iDataType = Convert.ToInt32(dr["iDataType"]);
                            eInvoice.iMasterLink = Convert.ToInt32(dr["iMasterLink"]);
                            eInvoice.iMasterDataType = Convert.ToInt32(dr["iMasterDataType"]);
                            eInvoice.sDefaultValue = Convert.ToString(dr["sDefaultValue"]);

                            eInvoiceMappings.Add(eInvoice);

                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows already read are discarded: a failure at any row returns null rather than a
                // partial list.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceSectionDetails : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return eInvoiceMappings;
        }

        /// <summary>
        /// Get voucher type wise fields from screen, body, footer and masterlinks
        /// </summary>
        /// <param name="iCompId"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public List<GSTFieldsMapping> GetVoucherFields(int iCompId, int iVoucherType, ref string strError)
        {
            // Returned empty when the query finds no rows.
            List<GSTFieldsMapping> gstFields = new List<GSTFieldsMapping>();
            try
            {
                string passErr = string.Empty;

                // Unions three sources into one row shape. Screen fields use iColMap as their id
                // and get position 2 when bFooter is 0, otherwise 3. Voucher fields get 1 when
                // bHeader is 0, otherwise 0. Core masters other than Bins get 80. Sorting by
                // position, then id, puts header fields first and masters last. The year suffix
                // here comes from GetiYearID.iYearID rather than FConvert.GetYearId.
                string stSql = "SELECT iFieldId,sFieldName,sCaption,iFieldPosition,iDataTypeId,iMasterLink,sDefaultValue FROM " +
                               "(select b.iColMap iFieldId,sCaption as sFieldName, sCaption,case when bFooter = 0 then 2 else 3 end iFieldPosition,30 as iDataTypeId,-1 as iMasterLink,'' as sDefaultValue " +
                               "from cCore_Fields a  join cCore_VoucherScreenFields_" + GetiYearID.iYearID + " b on a.iFieldId = b.iUniqueId " +
                               "where iVoucherType = " + iVoucherType + "  " +
                               "union all " +
                               "select v.iFieldId iFieldId,v.sFieldName, f.sCaption, case when v.bHeader = 0 then 1 else 0 end iFieldPosition,iDataTypeId,v.iMasterLink,ISNULL(v.sDefaultValue,'') sDefaultValue " +
                               "from cCore_VoucherFields_" + GetiYearID.iYearID + " v inner join cCore_Fields f on v.iUniqueId = f.iFieldId where iVoucherType = " + iVoucherType + " " +
                               "union all " +
	                           "select iMasterTypeId iFieldId,sMasterName as sFieldName,sMasterName as sCaption,80 iFieldPosition,5 iDataTypeId,-1 as iMasterLink,'' as sDefaultValue " +
	                           "from cCore_MasterDef where sModule='Core' and (sMasterName <> 'Bins'))t " +                             
                               "order by iFieldPosition, iFieldId";

                DataSet dsData = _BLReg.GetData(stSql, ref passErr, iCompId);

                // A null data set counts as a failed query and returns null with the GetData
                // message. A table that exists but has no rows returns the empty list.
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        var vtab = dsData.Tables[0];
                        foreach (DataRow drow in vtab.Rows)
                        {
                            // Position 0, a header voucher field: read by its field name from the
                            // header data table, joined to the header on iHeaderId, tagged iHBSFM
                            // 1.
                            if (Convert.ToInt32(drow["iFieldPosition"]) == 0)
                            {
                                gstFields.Add(new GSTFieldsMapping
                                {
                                    sFocusFieldName = Convert.ToString(drow["sCaption"]),
                                    sColumn = Convert.ToString(drow["sFieldName"]),
                                    sTableName = "tCore_HeaderData-_",
                                    sTablePkey = "iHeaderId",
                                    sJoinTableName = "tCore_Header_",
                                    sJoinPKey = "iHeaderId",
                                    iHBSFM = 1,
                                    iDataType = Convert.ToInt32(drow["iDataTypeId"]),
                                    iMasterLink = Convert.ToInt32(drow["iMasterLink"]),
                                    sDefaultValue = Convert.ToString(drow["sDefaultValue"]),
                                    iFieldPosition = Convert.ToInt32(drow["iFieldPosition"])
                                });
                            }
                            else if (Convert.ToInt32(drow["iFieldPosition"]) == 1)
                            {
                                // Position 1, a body voucher field: read by field name, keyed and
                                // joined on iBodyId, tagged iHBSFM 2.
                                gstFields.Add(new GSTFieldsMapping
                                {
                                    sFocusFieldName = Convert.ToString(drow["sCaption"]),
                                    sColumn = Convert.ToString(drow["sFieldName"]),
                                    sTableName = "tCore_Data-_",
                                    sTablePkey = "iBodyId",
                                    sJoinTableName = "tCore_Data_",
                                    sJoinPKey = "iBodyId",
                                    iHBSFM = 2,
                                    iDataType = Convert.ToInt32(drow["iDataTypeId"]),
                                    iMasterLink = Convert.ToInt32(drow["iMasterLink"]),
                                    sDefaultValue = Convert.ToString(drow["sDefaultValue"]),
                                    iFieldPosition = Convert.ToInt32(drow["iFieldPosition"])
                                });
                            }
                            else if (Convert.ToInt32(drow["iFieldPosition"]) == 2)
                            {
                                // Position 2, a body screen field: its column name is built from
                                // its id rather than taken from sFieldName, so iColMap 12 becomes
                                // mInput12 in the body screen data table, joined on iBodyId.
                                gstFields.Add(new GSTFieldsMapping
                                {
                                    sFocusFieldName = Convert.ToString(drow["sCaption"]),
                                    sColumn = "mInput" + Convert.ToString(drow["iFieldId"]),
                                    sTableName = "tCore_IndtaBodyScreenData_",
                                    sTablePkey = "iBodyId",
                                    sJoinTableName = "tCore_Data_",
                                    sJoinPKey = "iBodyId",
                                    iHBSFM = 3,
                                    iDataType = Convert.ToInt32(drow["iDataTypeId"]),
                                    iMasterLink = Convert.ToInt32(drow["iMasterLink"]),
                                    sDefaultValue = Convert.ToString(drow["sDefaultValue"]),
                                    iFieldPosition = Convert.ToInt32(drow["iFieldPosition"])
                                });
                            }
                            else if (Convert.ToInt32(drow["iFieldPosition"]) == 3)
                            {
                                // Position 3, a footer screen field: same pattern with the fmInput
                                // prefix, so iColMap 12 becomes fmInput12. These rows link to the
                                // header on iHeaderId rather than to the body.
                                gstFields.Add(new GSTFieldsMapping
                                {
                                    sFocusFieldName = Convert.ToString(drow["sCaption"]),
                                    sColumn = "fmInput" + Convert.ToString(drow["iFieldId"]),
                                    sTableName = "tCore_IndtaFooterScreenData_",
                                    sTablePkey = "iHeaderId",
                                    sJoinTableName = "tCore_Header_",
                                    sJoinPKey = "iHeaderId",
                                    iHBSFM = 4,
                                    iDataType = Convert.ToInt32(drow["iDataTypeId"]),
                                    iMasterLink = Convert.ToInt32(drow["iMasterLink"]),
                                    sDefaultValue = Convert.ToString(drow["sDefaultValue"]),
                                    iFieldPosition = Convert.ToInt32(drow["iFieldPosition"])
                                });
                            }
                            else if (Convert.ToInt32(drow["iFieldPosition"]) == 80)
                            {
                                // Position 80, a master: the column holds the master type id as
                                // text and the table is vmCore_ followed by the master name, keyed
                                // by iMasterId with no join. A master named X with type id 7 gives
                                // table vmCore_X and column 7.
                                gstFields.Add(new GSTFieldsMapping
                                {
                                    sFocusFieldName = Convert.ToString(drow["sCaption"]),
                                    sColumn = Convert.ToString(drow["iFieldId"]),
                                    sTableName = "vmCore_" + Convert.ToString(drow["sCaption"]),
                                    sTablePkey = "iMasterId",
                                    sJoinTableName = "",
                                    sJoinPKey = "",
                                    iHBSFM = 5,
                                    iDataType = Convert.ToInt32(drow["iDataTypeId"]),
                                    iMasterLink = Convert.ToInt32(drow["iMasterLink"]),
                                    sDefaultValue = Convert.ToString(drow["sDefaultValue"]),
                                    iFieldPosition = Convert.ToInt32(drow["iFieldPosition"])
                                });
                            }
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLEInvoice] GetVoucherFields : GetData - " + passErr);
                    strError = passErr;
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including one from reading Tables[0] of a data set with no tables,
                // end here with null and the exception message.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLEInvoice] GetVoucherFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return gstFields;
        }

        /// <summary>
        /// Get Master field for mapping
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iMasterType"></param>
        /// <returns></returns>
        public List<GSTFieldsMapping> GetMasterFields(int iCompanyId, int iMasterType)
        {
            List<GSTFieldsMapping> gstFields = new List<GSTFieldsMapping>();          
            // A blank entry with iHBSFM 0 always comes first, ahead of the master's real fields,
            // whenever field properties are found.
            gstFields.Add(new GSTFieldsMapping
            {
                sFocusFieldName = "",
                sColumn = "",
                sTableName = "",
                sTablePkey = "",
                sJoinTableName = "",
                sJoinPKey = "",
                iHBSFM = 0
            });

            string passErr = string.Empty;

            FieldProperties[] fldProperty = null;
            // HttpRuntime.AppDomainAppId is set only inside an ASP.NET application. Web hosting
            // therefore calls MasterGeneration directly, while other hosts ask the Masters service
            // through Connection.CallServeRequest with the same arguments.
            if (System.Web.HttpRuntime.AppDomainAppId != null)
            {
                //For web only
                MasterGeneration _MasterGeneration = new MasterGeneration(iCompanyId);
                // A message left in passErr is not passed on; this method has no error parameter,
                // so callers see only the returned list.
                fldProperty = _MasterGeneration.GetMasterHeaderBodyFields(iMasterType, false, iCompanyId, ref passErr);
            }
            else
            {
                //for windows
                Output _Output = Connection.CallServeRequest(ServiceType.Masters, new object[]
                    {
                        Focus.Common.DataStructs.MastersMethods.GetMasterHeaderBodyFields, iMasterType, false, iCompanyId
                    });
                // ReturnData is cast only when the call left no message and returned data;
                // otherwise fldProperty stays null.
                if (_Output.Message == string.Empty)
                    if (_Output.ReturnData != null)
                        fldProperty = (Focus.Masters.DataStructs.FieldProperties[])_Output.ReturnData;
            }

            // Null properties give an empty list with the blank entry dropped, while an empty
            // array leaves only the blank entry. Callers can tell the two cases apart by a count
            // of 0 versus 1.
            if (fldProperty != null)
            {
                if (fldProperty.Count() > 0)
                {
                    FieldProperties[] tabFld = fldProperty;
                    foreach (FieldProperties fProp in tabFld)
                    {
                        // Master entries set only caption, field name, data type and field id;
                        // table, key and iHBSFM are not set here.
                        gstFields.Add(new GSTFieldsMapping()
                        {
                            sFocusFieldName = fProp.FieldCaption,
                            sColumn = fProp.FieldName,
                            iMasterDataType = Convert.ToInt32(fProp.DataTypeId),
                            iFieldId = Convert.ToInt32(fProp.FieldId)
                        });
                    }
                }
            }
            else
            {
                gstFields = new List<GSTFieldsMapping>();
            }

            return gstFields;
        }

        /// <summary>
        /// Get Preferences related master fields
        /// </summary>
        /// <returns></returns>
        public List<GSTFieldsMapping> GetPreferenceMasterFields()
        {
            // Builds a fixed list of ten company fields anew on each call, so a caller may change
            // it freely. Each entry is tagged iHBSFM 5 and keyed by iCDId. sJoinTableName holds
            // text such as Pincode or Phone Number rather than a table name, and sJoinPKey is
            // empty.
            List<GSTFieldsMapping> gstFields = new List<GSTFieldsMapping>
            {
                new GSTFieldsMapping
                {
                    // GSTIN, name, PIN and state are read from cGST_Preferences; address, second
                    // address line, city, district, mobile and e-mail from cGST_Integration. State
                    // Name uses the column sStateCode and City uses iCity.
                    sFocusFieldName = "GSTIN",
                    sColumn = "sGSTIN",
                    sTableName = "cGST_Preferences",
                    sTablePkey = "iCDId",
                    sJoinTableName = "GSTIN",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "Name",
                    sColumn = "sCompanyName",
                    sTableName = "cGST_Preferences",
                    sTablePkey = "iCDId",
                    sJoinTableName = "Name",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "Address",
                    sColumn = "sAddress",
                    sTableName = "cGST_Integration",
                    sTablePkey = "iCDId",
                    sJoinTableName = "Address",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "Address1",
                    sColumn = "sAddress1",
                    sTableName = "cGST_Integration",
                    sTablePkey = "iCDId",
                    sJoinTableName = "Address1",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "City",
                    sColumn = "iCity",
                    sTableName = "cGST_Integration",
                    sTablePkey = "iCDId",
                    sJoinTableName = "City",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "District",
                    sColumn = "sDistrict",
                    sTableName = "cGST_Integration",
                    sTablePkey = "iCDId",
                    sJoinTableName = "District",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "PIN",
                    sColumn = "sPIN",
                    sTableName = "cGST_Preferences",
                    sTablePkey = "iCDId",
                    sJoinTableName = "Pincode",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "State Name",
                    sColumn = "sStateCode",
                    sTableName = "cGST_Preferences",
                    sTablePkey = "iCDId",
                    sJoinTableName = "State",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "Mobile No",
                    sColumn = "sMobileNo",
                    sTableName = "cGST_Integration",
                    sTablePkey = "iCDId",
                    sJoinTableName = "Phone Number",
                    sJoinPKey = "",
                    iHBSFM = 5
                },
                new GSTFieldsMapping
                {
                    sFocusFieldName = "EMail",
                    sColumn = "sEmail",
                    sTableName = "cGST_Integration",
                    sTablePkey = "iCDId",
                    sJoinTableName = "EMail ID",
                    sJoinPKey = "",
                    iHBSFM = 5
                }
            };

            return gstFields;
        }

        #endregion "EInvoice"
    }
}
