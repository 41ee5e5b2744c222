/*
 * Replaces the saved grid column layout for one screen type inside a single transaction. It first
 * deletes that screen type's existing rows, then inserts one row per supplied column in one
 * batched command. One command object carries the parameters for both steps, so the @iScreenTypeId
 * added for the delete is reused by every insert. On failure the work is rolled back and the
 * exception message is returned, while success returns an empty string.
 */
using System;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using System.Data;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.Security.DataStructs;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        #region IPriceBook interface
        #region  SaveViewPriceGridCustomization
        public string SaveViewPriceCustomizeFields(SaveGridCustomization objSaveGridCustomization, int iCompanyId)
        {
            string strRes = string.Empty;
            Database DB;
            DbConnection cnCompany = null;
            DbCommand com;
            DbTransaction transaction = null;
            DB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            com = DB.DbProviderFactory.CreateCommand();
            com.CommandType = CommandType.Text;
            Param objprm = new Param();
            string StrInsert = "";
            using (cnCompany = DB.CreateConnection())
            {
                try
                {
                    cnCompany.Open();
                    // Create the DbTransaction and enlist the command in the transaction.
                    transaction = cnCompany.BeginTransaction();
                    string StrClear = "Delete from cCore_ViewPBCustomization where iScreenTypeId=@iScreenTypeId";
                    // This parameter stays on com after the delete runs, and each insert in the
                    // batch below refers to it.
                    AddParameter(com, "@iScreenTypeId", objSaveGridCustomization.iScreenTypeId);

                    com.CommandText = StrClear;
                    DB.ExecuteNonQuery(com, transaction);

                    StringBuilder sbCustomize = new StringBuilder();
                    // Each column's parameters are suffixed with its array index, and that index
                    // is also written as iColumnIndex. For example, index 2 uses @sFieldName2,
                    // @sHeaderText2, @iWidth2 and the literal 2, so the array order becomes the
                    // stored column order.
                    for (int i = 0; i < objSaveGridCustomization.GridCustomization.Length; i++)
                    {
                        StrInsert = "";
                        StrInsert = string.Format(@"insert into cCore_ViewPBCustomization
                                    (iScreenTypeId,sFieldName,sHeaderText,iWidth,iColumnIndex) 
                                    Values (@iScreenTypeId,@sFieldName{0},@sHeaderText{0},@iWidth{0},{0}) ;", i);
                        AddParameter(com, "@sFieldName" + i, objSaveGridCustomization.GridCustomization[i].sFieldName);
                        AddParameter(com, "@sHeaderText" + i, objSaveGridCustomization.GridCustomization[i].sHeaderText);
                        AddParameter(com, "@iWidth" + i, objSaveGridCustomization.GridCustomization[i].iWidth);
                        sbCustomize.Append(StrInsert);
                    }
                    // All inserts go to the server as one command within the same transaction as
                    // the delete.
                    com.CommandText = sbCustomize.ToString();
                    DB.ExecuteNonQuery(com, transaction);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The transaction is still null if Open or BeginTransaction threw, and then
                    // there is nothing to roll back.
                    if (transaction != null)
                        transaction.Rollback();
                    strRes = ex.Message;
                    return strRes;
                }
                finally
                {
                    if (cnCompany != null && cnCompany.State == ConnectionState.Open)
                        cnCompany.Close();
                }
            }
            return strRes;
        }

        private static void AddParameter(DbCommand com, string strName, object objValue)
        {
            DbParameter prm = com.CreateParameter();
            prm.ParameterName = strName;
            // A null value is saved as an empty string rather than as a database NULL.
            prm.Value = objValue ?? string.Empty;
            com.Parameters.Add(prm);
        }
        #endregion
        #endregion
    }
}
