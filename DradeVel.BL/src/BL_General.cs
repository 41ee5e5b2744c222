/*
 * Helpers that read from a company database through objBLreg.GetData, using table names suffixed
 * with the financial year id from GetiYearID.iYearID or FConvert.GetYearId. They turn DataSet rows
 * into id/name lists, look up voucher types, field ids, header ids and status flags, load vouchers
 * through the transaction service and produce the next voucher number. The code treats a null
 * DataSet as a failed query and reads the reason from a shared error string. Most methods catch
 * exceptions, write a timestamped line to a log file and return a fallback value (0, 1, false, an
 * empty list, "Normal" or null). GetNextVNo calls IsVoucherNoExists to step past numbers that are
 * already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using FControls;
using Focus.Common.DataStructs;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Builds one IdNamePair per row of the first table, with column 0 as the ID and column 1
        /// as the name. An empty table gives an empty list. A null DataSet or a non-numeric or null
        /// ID raises an exception, which is shown to the user in an error box, and null is
        /// returned, so callers must check for null.
        /// </summary>
        public List<IdNamePair> DsToLstIDNamePair(DataSet ds)
        {
            try
            {
                // Sized to the row count so the list does not grow while it is filled.
                List<IdNamePair> Lst = new List<IdNamePair>(ds.Tables[0].Rows.Count);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // A DBNull ID turns into "" through ToString, and Convert.ToInt32("") throws a
                    // FormatException, which ends the whole conversion. A DBNull name becomes "".
                    IdNamePair IDNamePair = new IdNamePair() { ID = Convert.ToInt32(ds.Tables[0].Rows[i][0].ToString()), Name = ds.Tables[0].Rows[i][1].ToString() };
                    Lst.Add(IDNamePair);
                }
                return Lst;
            }
            catch (Exception ex)
            {
                // The caption of the error box is read from the application's resources under the
                // key "msgErrorHead".
                FMessageBox.Show(ex.Message, Application.Current.FindResource("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Same conversion as DsToLstIDNamePair, except that every item also gets Tag set to 0 and
        /// the name is read with Convert.ToString. It has the same null-on-error contract and the
        /// same error box.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNamePair> DsToLstIdNameTag(DataSet ds)
        {
            try
            {
                List<Focus.Common.DataStructs.IdNamePair> Lst = new List<Focus.Common.DataStructs.IdNamePair>(ds.Tables[0].Rows.Count);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    Focus.Common.DataStructs.IdNamePair objIdNameTag = new Focus.Common.DataStructs.IdNamePair()
                    { ID = Convert.ToInt32(ds.Tables[0].Rows[i][0].ToString()), Name = Convert.ToString(ds.Tables[0].Rows[i][1]), Tag = 0 };
                    Lst.Add(objIdNameTag);
                }
                return Lst;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, Application.Current.FindResource("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Returns the next id for a table as MAX(fld) + 1. For example, a stored maximum of 41
        /// gives 42. Both fld and table are pasted into the SQL unquoted, so they must be plain
        /// column and table names. An empty table, a failed query or any exception all give 1, so
        /// this overload cannot report failure.
        /// </summary>
        public int get_max_id(int iCompanyId, string fld, string table)
        {
            try
            {
                // The query uses the shared error string, so a message left by an earlier call can
                // still be there when the check below runs.
                DataSet ds = objBLreg.GetData("select max(" + fld + ") as maxid from " + table + " ", ref error, iCompanyId);
                // A reported error is only logged. If GetData also returned null, the ds.Tables
                // access below throws and the catch returns 1.
                if (!String.IsNullOrEmpty(error))
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] get_max_id : GetData - " + error);
                }
                DataTable dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // MAX over no rows still returns one row holding NULL, and its ToString is "",
                    // so an empty table takes this path and starts numbering at 1.
                    if (dt.Rows[0][0].ToString() != "")
                    {
                        return (Convert.ToInt32(dt.Rows[0][0].ToString()) + 1);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] get_max_id : " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Works like the other overload, but it returns 0 on failure and copies the reason into
        /// strError. A caller can then tell a failure (0) from an empty table (1). strError is left
        /// unchanged when the call succeeds.
        /// </summary>
        public int get_max_id(int iCompanyId, string fld, string table, ref string strError)
        {
            try
            {
                DataSet ds = objBLreg.GetData("select max(" + fld + ") as maxid from " + table + " ", ref error, iCompanyId);
                // The null check lets a failed query return 0 with its message instead of falling
                // into the catch.
                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        if (dt.Rows[0][0].ToString() != "")
                        {
                            return (Convert.ToInt32(dt.Rows[0][0].ToString()) + 1);
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    // The log tag "get_max_id1" tells this overload's entries apart from those of
                    // the first overload.
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] get_max_id1 : GetData - " + error);
                    strError = error;
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] get_max_id1 : " + ex.Message);
                // On an exception the caller gets the exception text and 0.
                strError = ex.Message.ToString();
                return 0;
            }
        }

        /// <summary>
        /// Copies the characters of strPlain into a char array and passes it to Encryption.Encrypt,
        /// returning its result. There is no try block, so a null input throws a
        /// NullReferenceException when Length is read.
        /// </summary>
        public static string EncryptString(string strPlain)
        {
            int i = 0;
            string strCipher = string.Empty;
            List<char> chrPlain = new List<char>();

            // Each character is copied in order, so the array handed to Encrypt matches the input
            // string exactly.
            for (i = 0; i < strPlain.Length; i++)
            {
                chrPlain.Add(strPlain[i]);
            }

            strCipher = Focus.Common.DataStructs.Encryption.Encrypt(chrPlain.ToArray());
            return strCipher;
        }

        /// <summary>
        /// Returns the plain text from Encryption.Decrypt, or "" if decryption throws for any
        /// reason. A caller therefore cannot tell a failed decryption from an empty plain text.
        /// </summary>
        public static string Decrypt(String encString)
        {
            string strUncrypt;
            try
            {
                strUncrypt = Focus.Common.DataStructs.Encryption.Decrypt(encString);
            }
            catch (Exception)
            {
                // Every exception is swallowed here and nothing is logged.
                strUncrypt = "";
            }

            return strUncrypt;
        }

        /// <summary>
        /// Looks up the id of one voucher field by voucher type, field name and header flag
        /// (bHeader is compared as a number, for example 1 or 0). It returns the first match, or 0
        /// when nothing matches, when the query fails or when an exception occurs. Only a null
        /// DataSet is logged with the GetData error. Other failures are logged from the catch.
        /// </summary>
        public int getFieldId(int iCompId, int iVoucherType, string sFieldName, int bHeader)
        {
            int iFieldId = 0;
            try
            {
                // The IN subquery keeps the field only if the voucher type is also present in the
                // year's voucher table, so an unknown type returns no rows and 0. Quotes in the
                // field name are doubled so it stays one SQL literal.
                string strSQL = "select iFieldId from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " where iVoucherType in " +
                "(select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType = " + iVoucherType.ToString() + ") and sFieldName = '" + (sFieldName ?? "").Replace("'", "''") +
                "' and bHeader = " + bHeader.ToString();
                DataSet ds = objBLreg.GetData(strSQL, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read. A DBNull id makes Convert.ToInt32 throw, and
                        // the catch returns 0.
                        iFieldId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] getFieldId : GetData - " + error);
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] getFieldId : " + ex.Message);
            }
            return iFieldId;
        }

        /// <summary>
        /// Resolves several voucher fields at once. sFieldNames is a comma-separated list that goes
        /// through QuoteSqlList, and each match is joined to cCore_Fields by iUniqueId to get its
        /// caption. Each result has Id = field id, Name = caption and Tag = field name. No matches
        /// or a failed query give an empty list, but an exception gives null.
        /// </summary>
        public List<DradeVel.DataStructs.IDNameTag> GetFieldsId(int iCompId, int iVoucherType, string sFieldNames, int bHeader)
        {
            List<DradeVel.DataStructs.IDNameTag> lstIdNameTag = new List<DradeVel.DataStructs.IDNameTag>();
            try
            {
                // The voucher type is compared with "=" against the subquery rather than IN, so
                // the subquery must return at most one row.
                string sSQLGetFieldId = "select cv.iFieldId,cv.sFieldName,cf.sCaption from cCore_VoucherFields_" + GetiYearID.iYearID.ToString() + " cv JOIN cCore_Fields cf ON cf.iFieldId = cv.iUniqueId " +
                "where cv.iVoucherType = (select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType = " + iVoucherType.ToString() + ") and cv.sFieldName IN (" + QuoteSqlList(sFieldNames) +
                ") and cv.bHeader = " + bHeader.ToString();

                DataSet ds = objBLreg.GetData(sSQLGetFieldId, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // A field whose iUniqueId has no row in cCore_Fields is dropped by the
                            // inner join and does not appear in the list.
                            lstIdNameTag.Add(new DradeVel.DataStructs.IDNameTag() { Id = Convert.ToInt32(ds.Tables[0].Rows[i]["iFieldId"]), Name = Convert.ToString(ds.Tables[0].Rows[i]["sCaption"]), Tag = Convert.ToString(ds.Tables[0].Rows[i]["sFieldName"]) });
                        }
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] getFieldId : GetData - " + error);
                }
                // This empty list is also returned when the query failed, so callers cannot tell
                // failure from no match.
                return lstIdNameTag;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] getFieldId : " + ex.Message);
                // Unlike the failed-query path, an exception yields null rather than an empty
                // list.
                return null;
            }
        }

        /// <summary>
        /// Parses a flat "id,name,id,name" string into pairs. For example, "5,Cash,7,Bank" gives
        /// (5, Cash) and (7, Bank). A trailing id with no name, as in "5,Cash,7", is dropped. Null
        /// or "" gives an empty list. A non-numeric id throws, and the method returns null. Names
        /// cannot contain commas, because every comma splits.
        /// </summary>
        public List<IdNamePair> ReturnIDNameFromStrinArray(string strValue)
        {
            List<IdNamePair> lstIdName = new List<IdNamePair>();
            try
            {
                if (!String.IsNullOrEmpty(strValue))
                {
                    // StringSplitOptions.None keeps empty pieces, so ",," still shifts the id/name
                    // positions. An empty piece in an id position throws on conversion.
                    string[] sValues = strValue.Split(new string[] { "," }, StringSplitOptions.None);
                    int idValue = 0;
                    string nameValue = "";
                    for (int j = 0; j < sValues.Length; j++)
                    {
                        // Even positions hold ids and odd positions hold names.
                        if (j % 2 == 0)
                        {
                            idValue = Convert.ToInt32(sValues[j]);
                        }
                        else
                        {
                            nameValue = Convert.ToString(sValues[j]);
                        }
                        // A pair is added only after its name has been read, which is why an
                        // unpaired trailing id never reaches the list.
                        if (j % 2 == 1)
                        {
                            lstIdName.Add(new IdNamePair { ID = idValue, Name = nameValue });
                        }
                    }
                }
                return lstIdName;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] ReturnIDNameFromStrinArray : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the index of the first character that is either one of the listed punctuation
        /// marks or an ASCII letter, or -1 if there is none. Digits, spaces and other characters
        /// are never matched. For example, "12A-3" has '-' at 3 and 'A' at 2, so it returns 2.
        /// "123" returns -1. A null input throws.
        /// </summary>
        public static int GetSpecialCharIndex(string sInputString)
        {
            // The backslash and the double quote are escaped inside the literal, so each is one
            // character in the set.
            string sSpecials = "%!@#$%^&*()?/>.<,:;'\\|}]{[_~`+=-\"";
            char[] specialChar = sSpecials.ToCharArray();
            int idx = sInputString.IndexOfAny(specialChar);
            // The same variable is reused for the second character set, the ASCII letters.
            sSpecials = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            specialChar = sSpecials.ToCharArray();
            int idxLetter = sInputString.IndexOfAny(specialChar);
            if (idxLetter > -1)
            {
                // The smaller of the two indices wins, and a found letter replaces a -1 from the
                // first search.
                if (idx == -1 || idxLetter < idx)
                {
                    idx = idxLetter;
                }
            }
            return idx;
        }

        /// <summary>
        /// Writes the next voucher number into sVno. The prefix is "RCM-M-" when bRCMReverseCharge
        /// is true and "RCM-D-" when it is false, with sVoucherPrifix appended if it is not blank.
        /// With a non-empty sVoucherPrifix, the number is computed from the database by counting
        /// and probing. Otherwise it comes from the transaction numbering series. On an exception,
        /// sVno keeps whatever it held when the error was raised, which may be the caller's
        /// original value.
        /// </summary>
        public void GetNextVNo(int iCompId, int m_iVoucherType, ref string sVno, bool bRCMReverseCharge = false, DradeVel.DataStructs.TransVoucherW objTrVoucherW = null, string sVoucherPrifix = "")
        {
            try
            {
                // This request is only used by the series path below. Its tag value carries the
                // same prefix that is built here.
                Focus.TranSettings.DataStructs.SeriesValues recordNo = new Focus.TranSettings.DataStructs.SeriesValues();
                recordNo.VoucherDate = objDateTime.GetTodayDate();
                string sRCMPrefix = string.Empty;
                // sRCMPrefix holds the same text as the tag and is used as the search pattern in
                // the count query.
                if (bRCMReverseCharge)
                {
                    if (!string.IsNullOrWhiteSpace(sVoucherPrifix))
                    {
                        recordNo.TagValues = new Focus.Common.DataStructs.IdNamePair[]{new Focus.Common.DataStructs.IdNamePair
                    { ID = 0, Name = "RCM-M-" + sVoucherPrifix, Tag = ("RCM-M-" + sVoucherPrifix) }};
                        sRCMPrefix = "RCM-M-" + sVoucherPrifix;
                    }
                    else
                    {
                        recordNo.TagValues = new Focus.Common.DataStructs.IdNamePair[]{new Focus.Common.DataStructs.IdNamePair
                    { ID = 0, Name = "RCM-M-", Tag = "RCM-M-" }};
                        sRCMPrefix = "RCM-M-";
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(sVoucherPrifix))
                    {
                        recordNo.TagValues = new Focus.Common.DataStructs.IdNamePair[]{new Focus.Common.DataStructs.IdNamePair
                    { ID = 0, Name = "RCM-D-" + sVoucherPrifix, Tag = ("RCM-D-" + sVoucherPrifix) }};
                        sRCMPrefix = "RCM-D-" + sVoucherPrifix;
                    }
                    else
                    {
                        recordNo.TagValues = new Focus.Common.DataStructs.IdNamePair[]{new Focus.Common.DataStructs.IdNamePair
                    { ID = 0, Name = "RCM-D-", Tag = "RCM-D-" }};
                        sRCMPrefix = "RCM-D-";
                    }
                }

                // A whitespace-only sVoucherPrifix also enters this branch. It then gets the fixed
                // numbers "RCM-M-1" or "RCM-D-1" further down.
                if (!string.IsNullOrEmpty(sVoucherPrifix))
                {
                    int iMaxVoucherNoSaved = 0;

                    System.Text.StringBuilder sbGetLastRecNo = new System.Text.StringBuilder();
                    // Counts the stored numbers of this voucher type that contain sRCMPrefix
                    // anywhere, because of the surrounding % signs. Quotes in the prefix are
                    // doubled for the SQL literal.
                    sbGetLastRecNo.AppendFormat("select ISNULL(COUNT(sVoucherNo),0) iCount from tCore_Header_{0} where iVoucherType={1} and sVoucherNo like '%{2}%'",
                        GetiYearID.iYearID, m_iVoucherType, sRCMPrefix.Replace("'", "''"));

                    DataSet ds = new DataSet();
                    // If the query fails, ds is null and the count stays 0, so the first candidate
                    // is 1.
                    ds = objBLreg.GetData(sbGetLastRecNo.ToString(), ref sError, iCompId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            iMaxVoucherNoSaved = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                        }
                    }
                    // The candidate is count + 1. For example, prefix "A" with the flag false and
                    // three matching rows gives "RCM-D-A4". Because the code counts rows instead
                    // of reading the highest number, this can already be taken after deletions.
                    iMaxVoucherNoSaved++;
                    sVno = Convert.ToString(iMaxVoucherNoSaved);
                    if (bRCMReverseCharge)
                    {
                        if (!string.IsNullOrWhiteSpace(sVoucherPrifix))
                        {
                            sVno = "RCM-M-" + sVoucherPrifix + sVno;
                            // Steps the number up until IsVoucherNoExists reports it free. With
                            // RCM-M-A4 and RCM-M-A5 both taken, the result is RCM-M-A6. A failed
                            // lookup also returns false and so ends the loop.
                            while (IsVoucherNoExists(iCompId, m_iVoucherType, sVno, ref sError))
                            {
                                iMaxVoucherNoSaved++;
                                sVno = Convert.ToString(iMaxVoucherNoSaved);
                                sVno = "RCM-M-" + sVoucherPrifix + sVno;
                            }
                        }
                        else
                        {
                            // Reached only when the prefix is whitespace. The number is then
                            // fixed, regardless of the count.
                            sVno = "RCM-M-1";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(sVoucherPrifix))
                        {
                            sVno = "RCM-D-" + sVoucherPrifix + sVno;
                            while (IsVoucherNoExists(iCompId, m_iVoucherType, sVno, ref sError))
                            {
                                iMaxVoucherNoSaved++;
                                sVno = Convert.ToString(iMaxVoucherNoSaved);
                                sVno = "RCM-D-" + sVoucherPrifix + sVno;
                            }
                        }
                        else
                        {
                            sVno = "RCM-D-1";
                        }
                    }
                }
                else
                {
                    // AppDomainAppId is non-null when the code runs inside an ASP.NET host. There
                    // the transaction BL is called in-process. Otherwise the request goes to the
                    // server through CallServeRequest.
                    if (System.Web.HttpRuntime.AppDomainAppId != null)
                    {
                        Focus.Transactions.BL.Transactions objBLTran = new Focus.Transactions.BL.Transactions();
                        // In this path objTrVoucherW must be supplied, because its company and
                        // login ids are read.
                        sVno = objBLTran.GetNewVoucherNo(m_iVoucherType, recordNo, objTrVoucherW.iCompId, objTrVoucherW.iLoginId);
                    }
                    else
                    {
                        Focus.Common.DataStructs.Output outVoucher = Focus.Conn.Connection.CallServeRequest(Focus.Common.DataStructs.ServiceType.Transaction,
                                                                       Focus.Common.DataStructs.TransMethods.GetNewVoucherNo, m_iVoucherType, recordNo);
                        // If the server returns no data, sVno keeps the value the caller passed
                        // in.
                        if (outVoucher.ReturnData != null) sVno = outVoucher.ReturnData.ToString();
                    }
                    // Only a first number of "1" from the series is rewritten with the prefix. Any
                    // other returned number is kept unchanged.
                    if (sVno == "1")
                    {
                        if (bRCMReverseCharge)
                        {
                            if (!string.IsNullOrWhiteSpace(sVoucherPrifix))
                            {
                                sVno = "RCM-M-" + sVoucherPrifix + "1";
                            }
                            else
                            {
                                sVno = "RCM-M-1";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(sVoucherPrifix))
                            {
                                sVno = "RCM-D-" + sVoucherPrifix + "1";
                            }
                            else
                            {
                                sVno = "RCM-D-1";
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged. The caller sees no error flag, only whatever sVno holds.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetNextVNo : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when a header of this voucher type has exactly this voucher number in the
        /// current year's table. It returns false when there is no such row, when the query fails
        /// (strErr is then set) or on an exception (strErr untouched). A false result alone
        /// therefore does not prove the number is free.
        /// </summary>
        public bool IsVoucherNoExists(int iCompId, int iVoucherType, string sVoucherNo, ref string strErr)
        {
            try
            {
                // Quotes in the number are doubled, and null is treated as "", which matches no
                // stored number.
                string sQ = @"select sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType = "
                                    + iVoucherType.ToString() + " and sVoucherNo='" + (sVoucherNo ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(sQ, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // The GetData failure is both logged and copied to strErr before false is
                    // returned.
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsVoucherNoExists : GetData - " + error);
                    strErr = error;
                    return false;
                }

            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsVoucherNoExists : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads a full transaction by header id through the server's LoadTransaction method. It
        /// uses the company from GlobalPref.CompId and the login from the application property
        /// "LogId". Returns null when the server returns no data or on any exception. A server
        /// message is only logged, and any data that comes back is still returned.
        /// </summary>
        public Focus.Transactions.DataStructs.Transaction LoadVoucher(int iVType, int iHeaderId)
        {
            Focus.Transactions.DataStructs.Transaction objloadVoucher = new Focus.Transactions.DataStructs.Transaction();
            try
            {
                // Convert.ToInt32 of a missing "LogId" property (null) gives 0, so the request is
                // then sent with login 0.
                Focus.Common.DataStructs.Output objLoadV = Focus.Conn.Connection.CallServeRequest(Focus.Common.DataStructs.ServiceType.Transaction, Focus.Common.DataStructs.TransMethods.LoadTransaction,
                 iVType, Convert.ToInt64(iHeaderId), Focus.Transactions.DataStructs.LoadTransactionBy.Id, Focus.Conn.GlobalPref.CompId,
                    Convert.ToInt32(System.Windows.Application.Current.Properties["LogId"]));
                // A message does not stop the call. It is written to the log, and the data, if
                // any, is still used.
                if (objLoadV.Message != null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] LoadVoucher : " + objLoadV.Message);
                }
                // If ReturnData is not a Transaction, the cast throws and the catch returns null.
                objloadVoucher = objLoadV.ReturnData != null ? (Focus.Transactions.DataStructs.Transaction)objLoadV.ReturnData : null;
                return objloadVoucher;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] LoadVoucher : " + ex.Message);
                objloadVoucher = null;
                return null;
            }
        }

        /// <summary>
        /// Loads a transaction by its posted voucher number. Inside an ASP.NET host it calls the
        /// transaction BL directly, using the company and login ids from objTrVoucherW, which must
        /// then be non-null. Otherwise it asks the server with the company from the application
        /// property "CompId". Returns null on any exception.
        /// </summary>
        public Focus.Transactions.DataStructs.Transaction LoadVoucherByVoucherNo(int iVType, string sPostedVoucherNo, DradeVel.DataStructs.TransVoucherW objTrVoucherW = null)
        {
            Focus.Transactions.DataStructs.Transaction objloadVoucher = new Focus.Transactions.DataStructs.Transaction();
            try
            {
                // The same host test as in GetNextVNo chooses between the in-process call and the
                // server round trip.
                if (System.Web.HttpRuntime.AppDomainAppId != null)
                {
                    Focus.Transactions.BL.Transactions objBLTran = new Focus.Transactions.BL.Transactions();
                    objloadVoucher = objBLTran.LoadVoucher(iVType, sPostedVoucherNo, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, false);
                }
                else
                {
                    // This server request carries no login id, unlike LoadVoucher.
                    Focus.Common.DataStructs.Output objLoadV = Focus.Conn.Connection.CallServeRequest(Focus.Common.DataStructs.ServiceType.Transaction, Focus.Common.DataStructs.TransMethods.LoadVoucherByVoucherNo,
                        iVType, sPostedVoucherNo, System.Windows.Application.Current.Properties["CompId"]);
                    if (objLoadV.Message != null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] LoadVoucherByVoucherNo : " + objLoadV.Message);
                    }
                    // A null ReturnData casts to null, so "not found" comes back as null here too.
                    objloadVoucher = (Focus.Transactions.DataStructs.Transaction)objLoadV.ReturnData;
                }
                return objloadVoucher;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] LoadVoucherByVoucherNo : " + ex.Message);
                objloadVoucher = null;
                return null;
            }
        }

        /// <summary>
        /// Returns the header id of the voucher with this type and number in the current year's
        /// table. It returns 0 when there is no row, when the id is empty, when the query fails or
        /// on an exception. Only the exception case is logged.
        /// </summary>
        public int GetHeaderId(int iCompId, int iVoucherType, string sVoucherNo)
        {
            try
            {
                string sQ = "select iHeaderId from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType= " + iVoucherType.ToString()
                                + " and sVoucherNo='" + (sVoucherNo ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(sQ, ref error, iCompId);
                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        // A NULL id renders as "" and is treated as not found, rather than being
                        // converted.
                        if (dt.Rows[0][0].ToString() != "")
                        {
                            return Convert.ToInt32(dt.Rows[0][0]);
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    // A failed query returns 0 without logging or reporting the error.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetHeaderId : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Looks up the header ids of several voucher numbers of one type. sVoucherNos is a
        /// comma-separated list quoted by QuoteSqlList. Each result has Id = voucher type, Name =
        /// voucher number and Tag = header id as text. Numbers that are not found are simply absent
        /// from the list. strError is set only when an exception occurs.
        /// </summary>
        public List<DradeVel.DataStructs.IDNameTag> GetVoucherHeaderIds(int iCompId, int iVoucherType, string sVoucherNos, ref string strError)
        {
            List<DradeVel.DataStructs.IDNameTag> lstIdNameTag = new List<DradeVel.DataStructs.IDNameTag>();
            try
            {
                // For example, sVoucherNos "A1, A2" becomes "... sVoucherNo in ('A1','A2')".
                string strSQL = "select iVoucherType,sVoucherNo,iHeaderId from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType= " + iVoucherType.ToString()
                                + " and sVoucherNo in (" + QuoteSqlList(sVoucherNos) + ")";
                // This query reports into sError instead of the error field the other lookups use.
                // A null result quietly gives an empty list.
                DataSet ds = objBLreg.GetData(strSQL, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // The header id is stored as a string in Tag, so callers must parse it
                            // back to a number.
                            lstIdNameTag.Add(new DradeVel.DataStructs.IDNameTag() { Id = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]), Name = Convert.ToString(ds.Tables[0].Rows[i]["sVoucherNo"]), Tag = Convert.ToString(ds.Tables[0].Rows[i]["iHeaderId"]) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetVoucherHeaderIds : " + ex.Message);
            }
            return lstIdNameTag;
        }

        /// <summary>
        /// Turns a comma-separated list into quoted SQL literals for an IN clause. Commas inside
        /// single quotes do not split. Whitespace outside quotes is dropped, and whitespace inside
        /// quotes is kept. Inside quotes, '' stands for one quote. For example, "A1, 'B, 2',
        /// 'O''Neil'" gives 'A1','B, 2','O''Neil'.
        /// </summary>
        private static string QuoteSqlList(string sList)
        {
            List<string> lstItems = new List<string>();
            StringBuilder sbItem = new StringBuilder();
            bool bInQuote = false;
            // A null or empty list still yields one empty item, giving '' in SQL, so the IN clause
            // is never empty.
            string s = sList ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                // A lone quote opens or closes a quoted section and is not copied into the item.
                if (c == '\'')
                {
                    // Outside quotes, a pair of quotes simply opens and closes an empty section,
                    // adding nothing.
                    if (bInQuote && i + 1 < s.Length && s[i + 1] == '\'') { sbItem.Append('\''); i++; }
                    else bInQuote = !bInQuote;
                }
                else if (!bInQuote && c == ',') { lstItems.Add(sbItem.ToString()); sbItem.Clear(); }
                else if (bInQuote || !char.IsWhiteSpace(c)) sbItem.Append(c);
            }
            // The last item is added here because no comma follows it. A trailing comma therefore
            // adds an empty item.
            lstItems.Add(sbItem.ToString());
            // Each item is wrapped in quotes with its own quotes doubled. This is why O'Neil from
            // the example becomes 'O''Neil'.
            return string.Join(",", lstItems.Select(x => "'" + x.Replace("'", "''") + "'"));
        }

        /// <summary>
        /// Checks that a voucher number exists and that its header has a row in the type-specific
        /// header-data table and at least one row in the body data table. A header without both,
        /// which IsVoucherNoExists would still accept, counts as not existing here. False also
        /// comes back on a failed query (with strErr set) or on an exception.
        /// </summary>
        public bool CheckVoucherNoIsExist(int iCompId, int iVoucherType, string sVoucherNo, ref string strErr)
        {
            try
            {
                // The extra header-data table name is built from the voucher type and the year,
                // for example tCore_HeaderData12_3 for type 12 in year 3.
                string sQ = @"select sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " h " +
                            "join tCore_HeaderData" + iVoucherType.ToString() + "_" + GetiYearID.iYearID.ToString() + " eh on h.iHeaderId=eh.iHeaderId " +
                            "join tCore_Data_" + GetiYearID.iYearID.ToString() + " d on h.iHeaderId=d.iHeaderId " +
                            " where h.iVoucherType = " + iVoucherType.ToString() + " and h.sVoucherNo='" + (sVoucherNo ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(sQ, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherNoIsExist : GetData - " + error);
                    strErr = error;
                    return false;
                }

            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherNoIsExist : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Lists the distinct voucher numbers of one voucher type that have at least one body line
        /// for the given product. Each item has ID = voucher type and Name = voucher number. The
        /// year comes from FConvert.GetYearId for this company rather than from GetiYearID. On
        /// failure it returns what was collected so far, usually an empty list.
        /// </summary>
        public List<IdNamePair> GetVoucherNosByVtypeProduct(int iCompanyId, int iVoucherType, int iProductId, ref string strErr)
        {
            List<IdNamePair> lstVoucherNos = new List<IdNamePair>();
            try
            {
                int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                // The ORDER BY sorts sVoucherNo by length and then by text. This gives numeric
                // order for plain numbers and still works for numbers that contain letters.
                string strSQL = "select tCore_Header_" + iYearId.ToString() + ".sVoucherNo,iVoucherType " +
                                "from tCore_Header_" + iYearId.ToString() + " join tCore_Data_" + iYearId.ToString()
                                + " on tCore_Header_" + iYearId.ToString() + ".iHeaderId=tCore_Data_" + iYearId.ToString() + ".iHeaderId "
                                + "join tCore_Indta_" + iYearId.ToString() + " on tCore_Indta_" + iYearId.ToString() + ".iBodyId = tCore_Data_" + iYearId.ToString() + ".iBodyId "
                                + "where iVoucherType = " + iVoucherType.ToString() + " and tCore_Indta_" + iYearId.ToString() + ".iProduct = " + iProductId.ToString()
                                + "  order by len(tCore_Header_" + iYearId.ToString() + ".sVoucherNo) asc, tCore_Header_" + iYearId.ToString() + ".sVoucherNo asc";


                DataSet ds = objBLreg.GetData(strSQL, ref error, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Column 1 of the query is iVoucherType and column 0 is sVoucherNo,
                            // the reverse of their order in the IdNamePair.
                            lstVoucherNos.Add(new IdNamePair { ID = Convert.ToInt32(ds.Tables[0].Rows[i][1]), Name = Convert.ToString(ds.Tables[0].Rows[i][0]) });
                        }
                        // The joins return a voucher once for each matching line. Grouping by
                        // number keeps only the first of each, and LINQ GroupBy keeps groups in
                        // the order they first appear, so the SQL sort order is preserved.
                        lstVoucherNos = (from x in lstVoucherNos
                                         group x by x.Name into y
                                         select y.FirstOrDefault()).ToList();
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNosByVtypeProduct : GetData - " + error);
                    strErr = error;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherNosByVtypeProduct : " + ex.Message);
            }
            return lstVoucherNos;
        }

        /// <summary>
        /// Reads the suspended and authorisation flags of one voucher. It returns true when
        /// bSuspended is above 0. iAuthStatus is set to 1 when iAuth is above 0 and is otherwise
        /// left as the caller passed it, so callers should set it to 0 first. No row, a failed
        /// query or an exception all give false.
        /// </summary>
        public bool IsVoucherSuspended(int iCompanyId, int iVoucherType, string sVoucherNo, ref int iAuthStatus, ref string strErr)
        {
            bool blnIsSuspended = false;
            try
            {
                string sQ = "select bSuspended,iAuth from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType = "
                                    + iVoucherType.ToString() + " and sVoucherNo='" + (sVoucherNo ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(sQ, ref error, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // A bit column comes back as a bool, and Convert.ToInt32 maps true to 1. A
                        // DBNull throws, and the method then returns the flag as set so far.
                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["bSuspended"]) > 0)
                        {
                            blnIsSuspended = true;
                        }
                        // Because this is read after the suspended check, an exception here still
                        // returns true if the voucher was already found suspended.
                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["iAuth"]) > 0)
                        {
                            iAuthStatus = 1;
                        }
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsVoucherSuspended : GetData - " + error);
                    strErr = error;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsVoucherSuspended : " + ex.Message);
            }
            return blnIsSuspended;
        }

        /// <summary>
        /// Returns true when the voucher's bUpdateStocks column is above 0. It returns false when
        /// there is no row, when the query fails (strErr is set) or on an exception.
        /// </summary>
        public bool IsUpdateStocksEnabled(int iCompanyId, int iVoucherType, string sVoucherNo, ref string strErr)
        {
            bool iIsUpdateStocksEnabled = false;
            try
            {
                // Unlike most lookups here, the year is taken per company from FConvert.GetYearId
                // rather than from GetiYearID.
                int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                string sQ = "select bUpdateStocks from tCore_Header_" + iYearId.ToString() + " where iVoucherType = "
                                    + iVoucherType.ToString() + " and sVoucherNo='" + (sVoucherNo ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(sQ, ref error, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["bUpdateStocks"]) > 0)
                        {
                            iIsUpdateStocksEnabled = true;
                        }
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsUpdateStocksEnabled : GetData - " + error);
                    strErr = error;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsUpdateStocksEnabled : " + ex.Message);
            }
            return iIsUpdateStocksEnabled;
        }

        /// <summary>
        /// Returns the voucher type whose name exactly matches sName in the current year's voucher
        /// table, or 0 when there is no match, when the query fails or on an exception. If several
        /// vouchers share the name, the first row wins.
        /// </summary>
        public int GetPostingVoucherType(int iCompId, string sName)
        {
            int iPostingVoucherType = 0;
            try
            {
                string strSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where sName='"
                    + (sName ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(strSQL, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iPostingVoucherType = Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetPostingVoucherType : GetData " + error);
                }
                return iPostingVoucherType;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetPostingVoucherType : " + ex.Message);
                return iPostingVoucherType = 0;
            }
        }

        /// <summary>
        /// Returns the voucher type whose abbreviation matches sAbbr. It returns 0 when there is no
        /// match, when the query fails or on an exception. Quotes are doubled, and null is treated
        /// as "".
        /// </summary>
        public int GetVoucherTypebyAbbr(int iCompId, string sAbbr)
        {
            int iVoucherType = 0;
            try
            {
                string strSQL = "select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where sAbbr='"
                                + (sAbbr ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(strSQL, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherTypebyAbbr : GetData" + error);
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherTypebyAbbr : " + ex.Message);
            }
            return iVoucherType;
        }

        /// <summary>
        /// Returns the name of a voucher type, or "" when it is not found or the lookup fails.
        /// </summary>
        public string GetVoucherNamebyVoucherType(int iCompId, int iVoucherType)
        {
            string strVoucherType = string.Empty;
            try
            {
                // The type number is sent as a quoted literal such as '12', and SQL Server
                // converts it to a number when it compares it with iVoucherType.
                string strSQL = "select sName from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where iVoucherType='"
                                + iVoucherType.ToString() + "'";
                DataSet ds = objBLreg.GetData(strSQL, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        strVoucherType = Convert.ToString(ds.Tables[0].Rows[0][0].ToString());
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherTypebyAbbr : GetData" + error);
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherTypebyAbbr : " + ex.Message);
            }
            return strVoucherType;
        }

        /// <summary>
        /// Returns the ProductCategory that the view reports for this voucher number and type.
        /// </summary>
        public string GetTopProductCategory(int iCompId, int iVoucherType, string sVoucherNo)
        {
            // "Normal" is the result when no row is found, when the query fails or when an
            // exception occurs.
            string sProductCategory = "Normal";
            try
            {
                string sQ = "select ProductCategory from vGST_GetTopProduct_" + GetiYearID.iYearID.ToString() + " WHERE VoucherNo='"
                    + (sVoucherNo ?? "").Replace("'", "''") + "' and iVoucherType=" + iVoucherType.ToString();
                DataSet ds = objBLreg.GetData(sQ, ref error, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // A NULL category becomes "" through Convert.ToString, not "Normal", so
                        // callers may see either value for an uncategorised voucher.
                        sProductCategory = Convert.ToString(ds.Tables[0].Rows[0]["ProductCategory"]);
                    }
                }
            }
            catch(Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetTopProductCategory : " + ex.Message);
            }
            return sProductCategory;
        }
    }
}
