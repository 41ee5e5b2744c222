/*
 * Reads master, voucher and product records from a company database and hands them back as names,
 * ids, codes and id/name lists. Most methods build a SQL string, pass it with the company id to
 * objBLreg.GetData, then read either the first row or every row of the first table. When nothing
 * matches they return an empty string, 0 or an empty list. The query methods catch exceptions, log
 * them, and most report the message through a ref string, some also returning null. Voucher tables
 * carry a year suffix, taken from GetiYearID.iYearID, FConvert.GetYearId or a passed year; text
 * placed inside quoted literals goes through QuoteSqlValue and comma-separated type lists through
 * ToSqlIdList.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data;
using System.Text;
using System.Windows.Media.Imaging;
using System.IO;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null input comes back as null, which string concatenation then treats
        /// as empty text.
        /// </summary>
        private static string QuoteSqlValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds a comma-separated id list from parsed integers, e.g. " 5, 12" becomes "5,12".
        /// Each piece must parse as an int, so an empty string, a trailing comma or non-numeric
        /// text throws FormatException, and a null list throws. The callers catch that and return
        /// null.
        /// </summary>
        private static string ToSqlIdList(string sIds)
        {
            return string.Join(",", sIds.Split(',').Select(s => int.Parse(s.Trim()).ToString()));
        }

        #region Voucher Information
        /// <summary>
        /// Deletes through a service request rather than SQL, passing the voucher type, the voucher
        /// number and the LogId held in Application.Current.Properties. strError is set on success
        /// as well as on failure, so callers should decide by the bool result and not by whether
        /// strError is empty.
        /// </summary>
        public bool DeleteVoucher(int iVoucherType, string sVoucherNo, ref string strError)
        {
            try
            {
                object objResponse = Focus.Conn.Connection.CallServeRequest(ServiceType.LocalService, TransMethods.VoucherDelete, iVoucherType, sVoucherNo, Convert.ToInt32(Application.Current.Properties["LogId"]));
                // ReturnData is cast with "as". If the reply carries anything other than a
                // VoucherDeleteStatus, the null result makes this line throw, and the catch block
                // returns false with the exception message.
                if ((((Output)objResponse).ReturnData as VoucherDeleteStatus).Deleted)
                {
                    strError = "Voucher deleted successfully.";
                    return true;
                }
                else
                {
                    strError = "Voucher deletion failed.";
                    return false;
                }

            }
            catch (Exception ex)
            {
                strError = ex.Message.ToString();
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] DeleteVoucher : " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Master Name Info
        /// <summary>
        /// Returns the sName of one non-group master whose iStatus is neither 1 nor 5, or an empty
        /// string when no row matches or the query fails. sTableName is inserted as written, so it
        /// must be a real master view name such as one returned by GetMasterTableName.
        /// </summary>
        public string GetMasterName(int iCompId, string sTableName, int iMasterId, ref string sError)
        {
            string sMasterName = "";
            try
            {
                string strSql = string.Format("SELECT iMasterId,sName FROM {0} WHERE bGroup=0 and iStatus not in (1, 5) and iMasterId = {1} ", sTableName, iMasterId);
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        sMasterName = Convert.ToString(dsMasterData.Tables[0].Rows[0]["sName"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterName : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterName : " + ex.Message);
                sError = ex.Message;
            }
            return sMasterName;
        }
        #endregion

        #region State Master Code From Id and vice versa

        /// <summary>
        /// Works like GetMasterName but reads the sCode column. The local is still named
        /// sMasterName, yet it holds the code; the result is empty when nothing matches.
        /// </summary>
        public string GetMasterCode(int iCompId, string sTableName, int iMasterId, ref string sError)
        {
            string sMasterName = "";
            try
            {
                string strSql = string.Format("SELECT iMasterId,sCode FROM {0} WHERE bGroup=0 and iStatus not in (1, 5) and iMasterId = {1} ", sTableName, iMasterId);
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        sMasterName = Convert.ToString(dsMasterData.Tables[0].Rows[0]["sCode"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterCode : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterCode : " + ex.Message);
                sError = ex.Message;
            }
            return sMasterName;
        }
        #endregion

        #region Master Id Info & Name info
        /// <summary>
        /// Looks up a master id by exact name, keeping only non-group rows at iTreeId 0 whose
        /// iStatus is not 1 or 5. If several rows share the name, the first one returned wins; 0
        /// means no match or an error.
        /// </summary>
        public int GetMasterId(int iCompId, string sTableName, string sName, ref string sError)
        {
            int iMasterId = 0;
            try
            {
                string strSql = string.Format("SELECT iMasterId,sName FROM {0} WHERE sName = '{1}' AND (iStatus <> 1 and iStatus <> 5) AND bGroup=0 and iTreeId = 0 ", sTableName, QuoteSqlValue(sName));
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        iMasterId = Convert.ToInt32(dsMasterData.Tables[0].Rows[0]["iMasterId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterId : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterId : " + ex.Message);
                sError = ex.Message;
                return 0;
            }
            return iMasterId;
        }

        /// <summary>
        /// Counts the columns named StateCode or TIN on vmCore_State in INFORMATION_SCHEMA. The
        /// result is true only when that count is exactly 2, so a table with just one of the two
        /// columns yields false. A failed query or an exception also yields false, without touching
        /// any ref error.
        /// </summary>
        public bool GetStatesFieldsareExist(int iCompId)
        {
            bool isStatesFieldsExists = false;

            try
            {
                string strSql = "SELECT count(*) RCount FROM INFORMATION_SCHEMA.COLUMNS WHERE (COLUMN_NAME = 'StateCode' or COLUMN_NAME = 'TIN')  and  TABLE_NAME = 'vmCore_State'";
                DataSet dsStates = objBLreg.GetData(strSql, ref error, iCompId);
                if (dsStates != null)
                {
                    if (dsStates.Tables[0].Rows.Count > 0)
                    {
                        isStatesFieldsExists = (Convert.ToInt32(dsStates.Tables[0].Rows[0][0]) == 2) ? true : false;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetStatesExist : GetData -  " + error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetStatesExist : " + ex.Message);
                return false;
            }
            return isStatesFieldsExists;
        }

        /// <summary>
        /// Same lookup as GetMasterId but matches on sCode. It returns 0 when no row matches; the
        /// catch sets sError but falls through to return the default 0 rather than returning early.
        /// </summary>
        public int GetMasterIdByCode(int iCompId, string sTableName, string sCode, ref string sError)
        {
            int iMasterId = 0;
            try
            {
                string strSql = string.Format("SELECT iMasterId,sCode FROM {0} WHERE sCode = '{1}' AND (iStatus <> 1 and iStatus <> 5) AND bGroup=0 and iTreeId = 0 ", sTableName, QuoteSqlValue(sCode));
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        iMasterId = Convert.ToInt32(dsMasterData.Tables[0].Rows[0]["iMasterId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByCode : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByCode : " + error);
                sError = ex.Message;
            }
            return iMasterId;
        }
        #endregion

        #region Master Info

        /// <summary>
        /// Builds the master view name from cCore_MasterDef as 'vm' + sModule + '_' + sMasterName.
        /// For example, module Core with master Product gives vmCore_Product. It returns an empty
        /// string when the master type id is unknown.
        /// </summary>
        public string GetMasterTableName(int iCompId, int iMasterTypeId, ref string sError)
        {
            string sTableName = "";
            try
            {
                string strSql = "select 'vm'+sModule+'_'+sMasterName Tablename from  cCore_MasterDef where iMasterTypeId= " + iMasterTypeId.ToString();
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        sTableName = Convert.ToString(dsMasterData.Tables[0].Rows[0]["Tablename"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : " + error);
                sError = ex.Message;
            }
            return sTableName;
        }

        /// <summary>
        /// Resolves a voucher field to its master view in one query. The subquery reads the field's
        /// iMasterLink from the current year's cCore_VoucherFields table, and that value is used as
        /// iMasterTypeId in cCore_MasterDef.
        /// </summary>
        public string GetMasterTableName(int iCompId, string sFieldName, ref string sError)
        {
            string sTableName = "";
            try
            {
                // The subquery sits in a scalar "=" comparison, so SQL Server raises an error if
                // more than one field row has this name; that error is then logged and the method
                // returns an empty string.
                string strSql = "select 'vm'+sModule+'_'+sMasterName Tablename from cCore_MasterDef where iMasterTypeId = (select iMasterLink from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " where sFieldName = '" + QuoteSqlValue(sFieldName) + "')";
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        sTableName = Convert.ToString(dsMasterData.Tables[0].Rows[0]["Tablename"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : " + error);
                sError = ex.Message;
            }
            return sTableName;
        }

        /// <summary>
        /// Returns the master type id that a voucher field links to, read from the current year's
        /// cCore_VoucherFields table. The result is 0 when the field is not found.
        /// </summary>
        public int GetFieldMasterLink(int iCompId, string sFieldName, ref string sError)
        {
            int iMasterId = 0;
            try
            {
                string strSql = "select iMasterLink from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " where sFieldName = '" + QuoteSqlValue(sFieldName) + "'";
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        iMasterId = Convert.ToInt32(dsMasterData.Tables[0].Rows[0]["iMasterLink"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetFieldMasterLink : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetFieldMasterLink : " + error);
                sError = ex.Message;
            }
            return iMasterId;
        }

        /// <summary>
        /// Finds the link master of a field on a master's own form by walking tabs, then tables,
        /// then fields. The join chain is cCore_MasterTabs to cCore_MasterTables on iTabId, then to
        /// cCore_MasterFields on iTableId.
        /// </summary>
        public int GetMasterFieldMasterLink(int iCompId, int iMasterTypeId, string sFieldName, ref string sError)
        {
            int iMasterId = 0;
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                // ISNULL turns a field without a link into 0, so 0 means both "field not linked"
                // and "field not found".
                sbSQL.AppendFormat("SELECT ISNULL(mfld.iLinkMasterId, 0) iMasterLink");
                sbSQL.AppendFormat(" FROM cCore_MasterTabs mtab");
                sbSQL.AppendFormat(" JOIN cCore_MasterTables mtable ON mtable.iTabId = mtab.iTabId");
                sbSQL.AppendFormat(" JOIN cCore_MasterFields mfld ON mfld.iTableId = mtable.iTableId");
                sbSQL.AppendFormat(" WHERE mtab.iMasterId = {0} AND mfld.sFieldName = '{1}'", iMasterTypeId, QuoteSqlValue(sFieldName));
                string strSql = sbSQL.ToString();
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        iMasterId = Convert.ToInt32(dsMasterData.Tables[0].Rows[0]["iMasterLink"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterFieldMasterLink : GetData " + error);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterFieldMasterLink : " + error);
                sError = ex.Message;
            }
            return iMasterId;
        }
        #endregion

        #region Get Voucher Numbers Between Dates Functions
        /// <summary>
        /// Despite the name, iVoucherType is a comma-separated list of type ids, normalised by
        /// ToSqlIdList. iFromDate and iToDate are integer dates compared inclusively by BETWEEN, so
        /// they must use the same encoding as h.iDate, for example the output of getStrDateToInt.
        /// </summary>
        public List<IdNamePair> GetVoucherNosBetweenDates(int iCompId, string iVoucherType, int iFromDate, int iToDate, ref string strError)
        {
            List<IdNamePair> lstVouher = new List<IdNamePair>();
            try
            {
                // The join with tCore_Data has no DISTINCT, so a voucher appears once for each of
                // its data rows. A header with no data rows does not appear at all.
                string strSql = string.Format("select h.iVoucherType, h.sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " h join tCore_Data_" + GetiYearID.iYearID.ToString() + " d on h.iHeaderId=d.iHeaderId where h.iVoucherType in ( {0} ) and  h.idate between {1} and {2}", ToSqlIdList(iVoucherType), iFromDate, iToDate);
                // GetData writes its message into the error member rather than strError, and the
                // else branch then copies it across to strError.
                DataSet dsMasterData = objBLreg.GetData(strSql, ref error, iCompId);

                if (dsMasterData != null)
                {

                    foreach (DataRow dr in dsMasterData.Tables[0].Rows)
                        lstVouher.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iVoucherType"]), Name = Convert.ToString(dr["sVoucherNo"]) });

                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNosBetweenDates : GetData " + error);
                    strError = error;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNosBetweenDates : " + error);
                strError = ex.Message;
                return null;
            }

            return lstVouher;
        }

        /// <summary>
        /// Lists every master definition that has a view entry: ID is iMasterTypeId, Name is the
        /// display caption, and Tag is the internal sMasterName. If GetData returns null, the
        /// result is an empty list and strError is left unchanged.
        /// </summary>
        public List<IdNameTag> GetMastersInfo(int iCompanyId, ref string strError)
        {
            List<IdNameTag> lstMastersInfo = new List<IdNameTag>();
            try
            {
                string strSql = "select md.iMasterTypeId,md.sMasterName,mv.sCaption from cCore_MasterDef md JOIN cCore_MasterView mv ON mv.iMasterId = md.iMasterTypeId";
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompanyId);
                if (dsMasterData != null)
                {
                    for (int i = 0; i < dsMasterData.Tables[0].Rows.Count; i++)
                    {
                        IdNameTag idnametag = new IdNameTag();
                        System.Data.DataRow dr = dsMasterData.Tables[0].Rows[i];
                        idnametag.ID = Convert.ToInt32(dr["iMasterTypeId"]);
                        idnametag.Name = Convert.ToString(dr["sCaption"]);
                        idnametag.Tag = Convert.ToString(dr["sMasterName"]);
                        lstMastersInfo.Add(idnametag);
                    }

                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMastersInfo : " + error);
                strError = ex.Message;
                return null;
            }

            return lstMastersInfo;
        }

        /// <summary>
        /// the parameter with the voucher types in comma separated format.
        /// </summary>
        public List<IdNamePair> GetVoucherNosByVoucherTypes(int iCompId, string sVoucherType, ref string strError)
        {
            // Returns one pair per voucher header of the listed types in the current year, with ID
            // as the voucher type and Name as the voucher number. No date filter and no join with
            // data rows are applied here, unlike GetVoucherNosBetweenDates.
            List<IdNamePair> lstVouher = new List<IdNamePair>();
            try
            {
                string strSql = string.Format("select iVoucherType, sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType in ( {0} )", ToSqlIdList(sVoucherType));

                DataSet dsMasterData = objBLreg.GetData(strSql, ref error, iCompId);

                if (dsMasterData != null)
                {

                    foreach (DataRow dr in dsMasterData.Tables[0].Rows)
                        lstVouher.Add(new IdNamePair() { ID = Convert.ToInt32(dr["iVoucherType"]), Name = Convert.ToString(dr["sVoucherNo"]) });

                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNosByVoucherTypes : GetData " + error);
                    strError = error;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNosByVoucherTypes : " + error);
                strError = ex.Message;
                return null;
            }
            return lstVouher;
        }
        #endregion

        /// <summary>
        /// Takes the year id from FConvert.GetYearId for the given company instead of the shared
        /// GetiYearID value. It returns the voucher number only for a header with bVersion 0 that
        /// has a data row of iType 0 and a matching cCore_vouchers entry.
        /// </summary>
        public string GetVoucherNoByHeaderId(int iCompId, int iVoucherType, int iHeaderId, ref string strError)
        {
            string strVoucherNo = string.Empty;
            try
            {
                int iYearId = FConvert.GetYearId(iCompId);

                string sSql = "select h.sVoucherNo from tCore_Header_" + iYearId + " h join tCore_Data_" + iYearId + " d on h.iHeaderId = d.iHeaderId join cCore_vouchers_" + iYearId + " v on h.iVoucherType = v.iVoucherType where h.iVoucherType = " + iVoucherType + " and h.bVersion=0 and d.iType = 0 and h.iHeaderId = " + iHeaderId;
                DataSet dsData = objBLreg.GetData(sSql, ref sError, iCompId);
                // Every level is checked in turn: the dataset, then a first table, then a first
                // row. A missing level leaves the empty string, while an exception returns null,
                // so callers have to handle both outcomes.
                if (dsData != null)
                {
                    if (dsData.Tables.Count > 0)
                    {
                        DataTable dt = dsData.Tables[0];
                        if (dt != null)
                        {
                            if (dt.Rows.Count > 0)
                            {
                                strVoucherNo = Convert.ToString(dt.Rows[0]["sVoucherNo"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNoByHeaderId : " + error);
                strError = ex.Message;
                return null;
            }

            return strVoucherNo;
        }


        /// <summary>
        /// Converts a date string to the integer date form used in iDate columns by delegating to a
        /// new BL_DateTime instance on each call.
        /// </summary>
        public static int getStrDateToInt(string dDate)
        {
            BL_DateTime blDateTime = new BL_DateTime();
            return blDateTime.StringToIntDate(dDate);
        }

        #region String Functions
        /// <summary>
        /// Throws ArgumentOutOfRangeException when length is negative or larger than param.Length,
        /// and NullReferenceException when param is null; nothing here clips the length.
        /// </summary>
        public static string Left(string param, int length)
        {
            //substring starts at a specified character position and has a specified length
            string left = param.Substring(0, length);
            return left;
        }

        /// <summary>
        /// Example: Right("ABCDE", 2) calls Substring(3, 2) and gives "DE". A length greater than
        /// the string's length makes the start index negative and throws.
        /// </summary>
        public static string Right(string param, int length)
        {
            //start at the index based on the lenght of the sting minus
            //the specified lenght and assign it a variable
            string right = param.Substring(param.Length - length, length);
            return right;
        }
        #endregion

        /// <summary>
        /// Reads a flat list of alternating id and name values, so "3,Red,7,Blue" becomes the pairs
        /// (3, Red) and (7, Blue). Every even position must parse as an int.
        /// </summary>
        public List<IdNamePair> GetCommaSplitData(string sValue, ref string sError)
        {
            List<IdNamePair> lstMasterData = new List<IdNamePair>();
            try
            {
                string[] Result = sValue.Split(new string[] { "," }, StringSplitOptions.None);
                List<string> values = new List<string>(Result);

                // Each pass consumes two items, because the loop's own i++ and the extra i++ below
                // together advance i by 2. With an odd item count, the last id has no partner and
                // values[i + 1] throws; the catch then returns null and discards any pairs already
                // built.
                for (int i = 0; i < values.Count(); i++)
                {
                    lstMasterData.Add(new IdNamePair { ID = Convert.ToInt32(values[i]), Name = Convert.ToString(values[i + 1]) });
                    i++;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetCommaSplitData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return lstMasterData;
        }

        /// <summary>
        /// Encodes the bitmap as a single JPEG frame into an in-memory stream and returns the
        /// bytes. The JPEG encoding is lossy, so re-encoding the same image repeatedly can change
        /// the bytes each time.
        /// </summary>
        public static byte[] GetStreamFromImageControl(BitmapImage bitImage)
        {
            MemoryStream memStream = new MemoryStream();
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitImage));
            encoder.Save(memStream);
            return memStream.ToArray();

        }

        /// <summary>
        /// Returns the iLinkPathId of the first link row whose BaseVoucherId matches, read from the
        /// current year's vmCore_Links table. The result is 0 when there is no row, when GetData
        /// fails, or when an exception occurs.
        /// </summary>
        public int GetLinkPathId(int iCompId, int BaseVoucherId, ref string sError)
        {
            int iLinkPathId = 0;
            string sSql = "";

            try
            {

                sSql = string.Format("select iLinkPathId from vmCore_Links_" + GetiYearID.iYearID.ToString() + " where BaseVoucherId=" + BaseVoucherId.ToString());
                DataSet dsData = objBLreg.GetData(sSql, ref sError, iCompId);
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        iLinkPathId = Convert.ToInt32(dsData.Tables[0].Rows[0]["iLinkPathId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetLinkPathId : GetData -  " + error);
                    error = sError;
                }


            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetLinkPathId : " + error);
                sError = ex.Message;
                return 0;
            }

            return iLinkPathId;
        }


        /// <summary>
        /// Looks up a return voucher in two steps. First it finds the return voucher that
        /// tBio_SplitReturn records for a nomination split number and its base voucher (type plus
        /// number). Then it reads that voucher's header date. ID holds the return voucher type,
        /// Name holds its number, and Tag holds the date.
        /// </summary>
        public IdNamePair GetReturnsData(int iCompId, int iBaseVType, string sMRNNo, string strNomSplitVoucherNo, bool bFromScr, ref string sError)
        {
            try
            {
                IdNamePair idName = new IdNamePair();
                string sSql = "select iReturnVoucherType,sReturnVoucherNo from tBio_SplitReturn_" + GetiYearID.iYearID.ToString() + " where   sNominationsplitNo='" + QuoteSqlValue(strNomSplitVoucherNo) + "' and iReturnBaseVoucherType=" + iBaseVType.ToString() + " and sReturnBaseVoucherNo='" + QuoteSqlValue(sMRNNo) + "'";
                DataSet ds = objBLreg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    // When no split-return row exists, an IdNamePair with default members is
                    // returned instead of null. Callers can tell this case apart only by its empty
                    // Name.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        int iRetId = Convert.ToInt32(ds.Tables[0].Rows[0]["iReturnVoucherType"]);
                        string sRetVno = Convert.ToString(ds.Tables[0].Rows[0]["sReturnVoucherNo"]);
                        idName.ID = iRetId;
                        idName.Name = sRetVno;
                        // CONVERT style 110 formats the date as mm-dd-yyyy, and an iDate of 0
                        // gives an empty string instead. The raw integer date is also selected so
                        // that callers can choose either form.
                        sSql = "SELECT CASE WHEN tCore_Header_" + GetiYearID.iYearID.ToString() + ".iDate = 0 THEN '' ELSE CONVERT(VARCHAR,CONVERT(DATE, dbo.fGST_IntToDate(tCore_Header_" + GetiYearID.iYearID.ToString() + ".iDate),103),110) END sMRNRetDate,iDate iMRNRetDate from tCore_Header_" + GetiYearID.iYearID.ToString() + " where sVoucherNo = '" + QuoteSqlValue(sRetVno) + "' and iVoucherType = " + iRetId.ToString() + " ";
                        DataSet ds1 = objBLreg.GetData(sSql, ref sError, iCompId);
                        if (ds1 != null)
                        {
                            if (ds1.Tables[0].Rows.Count > 0)
                            {
                                // bFromScr picks the form of Tag: false stores the formatted date
                                // string, true stores the integer date. If the header row is
                                // missing, Tag keeps its default value.
                                if (!bFromScr)
                                {
                                    idName.Tag = Convert.ToString(ds1.Tables[0].Rows[0]["sMRNRetDate"]);
                                }
                                else
                                {
                                    idName.Tag = Convert.ToInt32(ds1.Tables[0].Rows[0]["iMRNRetDate"]);
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetReturnsData : GetData -  " + sError);
                            return null;
                        }
                    }
                    return idName;
                }

                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetReturnsData : GetData -  " + sError);
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetReturnsData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the below Document Product List
        /// </summary>
        public List<IdNamePair> GetInvoiceProductsLst(int iCompId, int iVType, string sVNo, int iYearid)
        {
            // Collects the distinct products on the inventory lines of one voucher, identified by
            // type and number in the tables for year iYearid. Errors are only logged, so an empty
            // list can mean "no lines" as well as "query failed".
            List<IdNamePair> lstInvProducts = new List<IdNamePair>();

            string sError = string.Empty;
            try
            {
                string sSql = string.Format("select DISTINCT iMasterId,sName from mCore_Product where iMasterId in (select tInd.iProduct from tCore_Header_{0} th Join tCore_Data_{0} td on th.iHeaderId=td.iHeaderId Join tCore_Indta_{0} tInd on td.iBodyId=tInd.iBodyId where th.iVoucherType={1} and th.sVoucherNo='{2}')", iYearid, iVType, QuoteSqlValue(sVNo));
                DataSet dsData = objBLreg.GetData(sSql, ref sError, iCompId);
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                        {
                            IdNamePair inProd = new IdNamePair();
                            inProd.ID = Convert.ToInt32(dsData.Tables[0].Rows[i]["iMasterId"]);
                            inProd.Name = Convert.ToString(dsData.Tables[0].Rows[i]["sName"]);
                            lstInvProducts.Add(inProd);
                        }
                    }
                    else
                    {
                        // If the voucher has no product lines in year iYearid and iYearid is above
                        // 0, the same query is run once against the previous year's tables. For
                        // example, iYearid 5 falls back to tCore_Header_4 and related tables;
                        // there is no further step back.
                        if (iYearid > 0)
                        {
                            sSql = string.Format("select DISTINCT iMasterId,sName from mCore_Product where iMasterId in (select tInd.iProduct from tCore_Header_{0} th Join tCore_Data_{0} td on th.iHeaderId=td.iHeaderId Join tCore_Indta_{0} tInd on td.iBodyId=tInd.iBodyId where th.iVoucherType={1} and th.sVoucherNo='{2}')", iYearid - 1, iVType, QuoteSqlValue(sVNo));
                            dsData = objBLreg.GetData(sSql, ref sError, iCompId);
                            if (dsData != null)
                            {
                                if (dsData.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                    {
                                        IdNamePair inProd = new IdNamePair();
                                        inProd.ID = Convert.ToInt32(dsData.Tables[0].Rows[i]["iMasterId"]);
                                        inProd.Name = Convert.ToString(dsData.Tables[0].Rows[i]["sName"]);
                                        lstInvProducts.Add(inProd);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] InvoiceProducts : " + ex.Message);
            }
            return lstInvProducts;
        }

        /// <summary>
        /// Returns one entry per inventory line, ordered by iBodyId, with the product's default
        /// base unit id and name. Unlike GetInvoiceProductsLst, there is no DISTINCT, so a product
        /// used on two lines appears twice. Products whose iTreeId is not null or 0 are left out.
        /// </summary>
        public List<ItemUnit> GetInvoiceProductsUnits(int iCompId, int iVType, string sVNo, int iYearid)
        {
            List<ItemUnit> lstInvProducts = new List<ItemUnit>();

            // This shared year id, not the iYearid parameter, decides whether the fallback below
            // runs, while the fallback's table suffix is derived from iYearid.
            int iYear = GetiYearID.iYearID;
            string sError = string.Empty;
            try
            {
                string sSql = string.Format("SELECT pr.iMasterId,pr.sName,pr.iDefaultBaseUnit,pr.iDefaultBaseUnitName,tInd.iProduct FROM tCore_Header_{0} th JOIN tCore_Data_{0} td on th.iHeaderId=td.iHeaderId JOIN tCore_Indta_{0} tInd on td.iBodyId=tInd.iBodyId JOIN vmCore_Product pr on pr.iMasterId=tInd.iProduct WHERE th.iVoucherType={1} AND th.sVoucherNo='{2}' AND (ISNULL(pr.iTreeId, 0) = 0) order by td.iBodyId", iYearid, iVType, QuoteSqlValue(sVNo));
                DataSet dsData = objBLreg.GetData(sSql, ref sError, iCompId);
                if (dsData != null)
                {
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                        {
                            ItemUnit inProd = new ItemUnit();
                            inProd.ID = Convert.ToInt32(dsData.Tables[0].Rows[i]["iMasterId"]);
                            inProd.Name = Convert.ToString(dsData.Tables[0].Rows[i]["sName"]);
                            inProd.UnitId = Convert.ToInt32(dsData.Tables[0].Rows[i]["iDefaultBaseUnit"]);
                            inProd.UnitName = Convert.ToString(dsData.Tables[0].Rows[i]["iDefaultBaseUnitName"]);
                            lstInvProducts.Add(inProd);
                        }
                    }
                    else
                    {
                        if (iYear > 0)
                        {
                            // The previous-year fallback differs from the main query: it uses
                            // DISTINCT, has no ORDER BY, and has no iTreeId filter. The list shape
                            // can therefore change depending on which year answered.
                            sSql = string.Format("select DISTINCT iMasterId,sName,iDefaultBaseUnit,iDefaultBaseUnitName from vmCore_Product where iMasterId in (select tInd.iProduct from tCore_Header_{0} th Join tCore_Data_{0} td on th.iHeaderId=td.iHeaderId Join tCore_Indta_{0} tInd on td.iBodyId=tInd.iBodyId where th.iVoucherType={1} and th.sVoucherNo='{2}')", iYearid - 1, iVType, QuoteSqlValue(sVNo));
                            dsData = objBLreg.GetData(sSql, ref sError, iCompId);
                            if (dsData != null)
                            {
                                if (dsData.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                                    {
                                        ItemUnit inProd = new ItemUnit();
                                        inProd.ID = Convert.ToInt32(dsData.Tables[0].Rows[i]["iMasterId"]);
                                        inProd.Name = Convert.ToString(dsData.Tables[0].Rows[i]["sName"]);
                                        inProd.UnitId = Convert.ToInt32(dsData.Tables[0].Rows[i]["iDefaultBaseUnit"]);
                                        inProd.UnitName = Convert.ToString(dsData.Tables[0].Rows[i]["iDefaultBaseUnitName"]);
                                        lstInvProducts.Add(inProd);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] InvoiceProducts : " + ex.Message);
            }
            return lstInvProducts;
        }

        /// <summary>
        /// Finds a master type id by module and master name together, which identifies a single
        /// definition where one name exists in more than one module. The result is 0 when no
        /// definition matches.
        /// </summary>
        public int GetMasterTypeId(int iCompId, string sMasterName, string sModule, ref string sError)
        {
            int iMasterid = 0;
            try
            {
                string strSql = "select iMasterTypeId,sMasterName Tablename from  cCore_MasterDef where sModule='" + QuoteSqlValue(sModule) + "' and sMasterName= '" + QuoteSqlValue(sMasterName) + "'";
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        iMasterid = Convert.ToInt32(dsMasterData.Tables[0].Rows[0]["iMasterTypeId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTypeId : GetData -  " + sError);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTypeId : " + ex.Message);
                sError = ex.Message;
            }
            return iMasterid;
        }
        /// <summary>
        /// Used to get Master Type Id
        /// </summary>
        /// <param name="sMasterName">Eg: MasterType</param>
        public int GetMasterTypeId(int iCompId, string sMasterName, ref string sError)
        {
            // Matches on the master name alone, without a module. If the same name is defined in
            // several modules, whichever row comes back first decides the id.
            int iMasterid = 0;
            try
            {
                string strSql = "select iMasterTypeId,sMasterName Tablename from  cCore_MasterDef where sMasterName= '" + QuoteSqlValue(sMasterName) + "'";
                DataSet dsMasterData = objBLreg.GetData(strSql, ref sError, iCompId);
                if (dsMasterData != null)
                {
                    if (dsMasterData.Tables[0].Rows.Count > 0)
                    {
                        iMasterid = Convert.ToInt32(dsMasterData.Tables[0].Rows[0]["iMasterTypeId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTypeId1 : GetData -  " + sError);
                    error = sError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterTypeId1 : " + ex.Message);
                sError = ex.Message;
            }
            return iMasterid;
        }
    }
}
