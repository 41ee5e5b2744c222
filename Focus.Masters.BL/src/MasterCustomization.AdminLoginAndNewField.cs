/*
 * Signs administrators in against mSec_Users, changes their password, and validates and adds extra
 * fields for masters. Every method opens the class's shared m_db handle on first use and reports
 * failure by returning false or 0 with text in the ref message string. AdminAuthentication can
 * call AdminChangePassword, so a successful sign-in outside server setting may also rewrite the
 * stored password.
 */
using System;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using Focus.DatabaseFactory;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        #region Main Login Buttons

        public bool AdminAuthentication(string strUserName, string strPassWord, bool bFromServerSetting, ref string strErrorMessage)
        {
            DbCommand dbCommand = null;
            string strQuery = string.Empty;

            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(-2, -1, false);
                }

                OpenCompany objOpenCompany = new OpenCompany();

                if (bFromServerSetting)
                {
                    if (objOpenCompany.CheckDbForServerSetting(ref strErrorMessage))
                    {
                        strQuery = "select sPassword from mSec_Users With (ReadUncommitted)  where sUserName=@UserName COLLATE SQL_Latin1_General_CP1_CS_AS";
                        dbCommand = m_db.GetSqlStringCommand(strQuery);
                        m_db.AddInParameter(dbCommand, "@UserName", DbType.String, strUserName);
                        // Convert.ToString turns an absent row or a NULL into an empty string, so
                        // an unknown user goes to the else branch, where the second query finds no
                        // row and the result is false.
                        string strPassword = System.Convert.ToString(m_db.ExecuteScalar(dbCommand));

                        // When the stored value equals this fixed literal, the supplied password
                        // is decrypted before comparing; for any other stored value the supplied
                        // string is compared as given, without decryption.
                        if (strPassword == "focus")
                        {
                            if (Focus.Common.DataStructs.Encryption.Decrypt(strPassWord) == strPassword)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // COLLATE attaches to the comparison it follows, so here the password
                            // match is case-sensitive while the user name uses the column's
                            // collation; in the first query it applies to the user name instead.
                            strQuery = "select iUserId from mSec_Users  With (ReadUncommitted) where sUserName=@UserName and sPassword=@Password COLLATE SQL_Latin1_General_CP1_CS_AS";
                            dbCommand = m_db.GetSqlStringCommand(strQuery);
                            m_db.AddInParameter(dbCommand, "@UserName", DbType.String, strUserName);
                            m_db.AddInParameter(dbCommand, "@Password", DbType.String, strPassWord);
                            int iUser = System.Convert.ToInt32(m_db.ExecuteScalar(dbCommand));
                            if (iUser != 0)
                            {
                                return true;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                else
                {
                    if (objOpenCompany.CheckDbForServerSetting(ref strErrorMessage))
                    {
                        // Rebinds m_db with the same arguments as the null check even when it is
                        // already set, so in this branch a handle left bound to another company by
                        // CheckTagUsed is replaced.
                        m_db = DatabaseWrapper.GetDatabase(-2, -1, false);

                        strQuery = "select sPassword from mSec_Users With (ReadUncommitted)  where sUserName=@UserName COLLATE SQL_Latin1_General_CP1_CS_AS";
                        dbCommand = m_db.GetSqlStringCommand(strQuery);
                        m_db.AddInParameter(dbCommand, "@UserName", DbType.String, strUserName);
                        string strPassword = System.Convert.ToString(m_db.ExecuteScalar(dbCommand));
                        if (strPassword == "focus")
                        {
                            if (Focus.Common.DataStructs.Encryption.Decrypt(strPassWord) == strPassword)
                            {
                                // Writes the supplied string as passed in, not its decrypted form,
                                // over the literal as the new stored password; sign-in returns
                                // true whatever this call returns, and its message replaces
                                // strErrorMessage.
                                AdminChangePassword(strPassword, strPassWord, strUserName, ref strErrorMessage);
                                return true;
                            }
                        }
                        else
                        {
                            strQuery = "select iUserId from mSec_Users With (ReadUncommitted)  where sUserName=@UserName and sPassword=@Password COLLATE SQL_Latin1_General_CP1_CS_AS";
                            dbCommand = m_db.GetSqlStringCommand(strQuery);
                            m_db.AddInParameter(dbCommand, "@UserName", DbType.String, strUserName);
                            m_db.AddInParameter(dbCommand, "@Password", DbType.String, strPassWord);
                            int iUser = System.Convert.ToInt32(m_db.ExecuteScalar(dbCommand));
                            if (iUser != 0)
                            {
                                return true;
                            }

                            return false;
                        }
                        return false;
                    }
                    return false;
                }
            }
            catch (Exception Ex)
            {
                strErrorMessage = Ex.Message;
                return false;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open) dbCommand.Connection.Close();
            }
        }

        public bool AdminChangePassword(string stroldpassword, string strNewPassword, string strUserName, ref string strErrorMessage)
        {
            DbCommand dbCommand = null;

            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(-2, -1, false);
                }

                // The row changes only when the user name and the current password both match; by
                // the same COLLATE rule, only the old-password comparison is case-sensitive.
                string strqry = "update mSec_Users set sPassword=@NewPassword where sUserName=@UserName and sPassword=@OldPassword COLLATE SQL_Latin1_General_CP1_CS_AS ";
                dbCommand = m_db.GetSqlStringCommand(strqry);
                m_db.AddInParameter(dbCommand, "@NewPassword", DbType.String, strNewPassword);
                m_db.AddInParameter(dbCommand, "@UserName", DbType.String, strUserName);
                m_db.AddInParameter(dbCommand, "@OldPassword", DbType.String, stroldpassword);
                int i = System.Convert.ToInt32(m_db.ExecuteNonQuery(dbCommand));
                // ExecuteNonQuery returns the affected row count: one matching user gives 1 and
                // success, a wrong old password gives 0 and failure, and -1, returned when no
                // count is reported, also counts as failure; two rows with the same user name give
                // 2 and success.
                if (i != 0 && i != -1)
                {
                    strErrorMessage = "Password Updated";
                    return true;
                }

                strErrorMessage = "Password Updation failed check";
                return false;
            }
            catch (Exception Ex)
            {
                strErrorMessage = Ex.Message;
                return false;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open) dbCommand.Connection.Close();
            }
        }

        #endregion

        #region Functions for allowing extrafields

        public bool CheckTagUsed(Byte iTagValue, int iCompanyId, ref string strErrorMsg)
        {
            bool flag = false;

            // Created outside the try, so a GetDatabase failure throws to the caller; if m_db
            // already exists, iCompanyId is not used and the query runs against that database.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            DbCommand dbCommand = null;

            try
            {
                // The column name is built from the byte, so iTagValue 3 queries iTag3; the CASE
                // folds the count into 0 or 1, which Convert.ToBoolean maps to false or true, and
                // a number with no matching column throws into the catch.
                string strQry = string.Format("Select case count({0}) when 0 then 0 else 1 end from vmFixA_FixedAsset With (ReadUncommitted)  where {0}>0", "iTag" + iTagValue);
                dbCommand = m_db.GetSqlStringCommand(strQry);
                flag = System.Convert.ToBoolean(m_db.ExecuteScalar(dbCommand));
            }
            catch (Exception Ex)
            {
                // The message is appended after a newline instead of replacing earlier text,
                // unlike the other methods here.
                strErrorMsg += Environment.NewLine + Ex.Message;
                return flag;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open) dbCommand.Connection.Close();
            }

            return flag;
        }

        public int SaveFieldNew(Fields objAddFieldC, Int32 iTableId, ref string strErrorMsg)
        {
            int iNull = 0;
            string strNoOfBytesRequired = "";
            string Datatype = "";
            bool isGridCreated = false;

            // The checks run in this order, and the first failure overwrites strErrorMsg and
            // returns 0; they read objAddFieldC.TableId, while iTableId goes only to the insert.
            if (IsTableTypeIsMain(objAddFieldC.TableId, objAddFieldC.FieldName, objAddFieldC.DataTypeId))
            {
                strErrorMsg = "Cannot create field in Maintable";
                return 0;
            }
            if (CheckFieldExist(objAddFieldC.TableId, objAddFieldC.FieldName))
            {
                strErrorMsg = "Extra Field Already Exist......";
                return 0;
            }
            // Data type ids 0 and 8 need a nonzero MaxSize; for other ids a zero size passes.
            if ((objAddFieldC.DataTypeId == 0 || objAddFieldC.DataTypeId == 8) && objAddFieldC.MaxSize == 0)
            {
                strErrorMsg = "ExtraField length cannot be equal to zero";
                return 0;
            }
            // A positive FieldId is reset to 0 so the field is inserted as new; a negative id is
            // kept.
            if (objAddFieldC.FieldId > 0)
            {
                objAddFieldC.FieldId = 0;
            }
            // An empty Alias takes the caption; a null Alias throws here, before anything is
            // written.
            if (objAddFieldC.Alias.Length == 0)
            {
                objAddFieldC.Alias = objAddFieldC.FieldCaption;
            }

            // Once validation passes the method returns 1 whatever the insert reports, so insert
            // errors reach the caller only through strErrorMsg.
            InsertExtraFieldNew(objAddFieldC, iTableId, ref iNull, ref strNoOfBytesRequired, ref Datatype, ref isGridCreated, ref strErrorMsg);
            string strDataTypeName = GetDatatypeName((MasterDataType)objAddFieldC.DataTypeId, objAddFieldC.MaxSize);
            return 1;


        }



        #endregion

    }
}
