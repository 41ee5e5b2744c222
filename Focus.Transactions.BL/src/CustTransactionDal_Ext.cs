/*
 * Stores and reloads the scheme records applied to one point-of-sale transaction. The records form
 * a tree: a header row in tPos_SchemesApplied keyed by transaction id, one Body1 row per scheme
 * prompt, and under each Body1 row any Body2 base-item rows and at most one Body3 member row.
 * SaveTransSchemesApplied works inside a caller-supplied transaction and chooses one of three
 * paths: insert a new tree, update the header and rebuild its body rows, or delete the whole tree
 * when the caller has no prompts. GetSchemesAppliedByTransactionId reads the header and then walks
 * down through Body1, Body2 and Body3 to rebuild the object graph. Helpers report failure by
 * returning false, or by rethrowing on the read side, and append the exception text to
 * ExceptionMessage.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Focus.Pos.BusinessObjects;
using Focus.Pos.DataAccessLayer;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Transactions.BL
{
    //Purpose : DataAccess Layer Functions to be accessed throughout Transactions of Point Of Sale
    public class CustTransactionDal_Ext
    {
        /// <summary>
        /// Every query runs through this Database, so it must be assigned before any method is
        /// called. CompanyID is used only to build the SchemesDal that loads unit conversions while
        /// reading.
        /// </summary>
        public Database FDatabase { get; set; }
        public int CompanyID { get; set; }
        /// <summary>
        /// Exception messages are only ever appended here with +=, so the text builds up across all
        /// calls on the same instance. The public methods copy the whole accumulated text into the
        /// caller's message.
        /// </summary>
        public string ExceptionMessage = string.Empty;

        /// <summary>
        /// Saves the TransSchemesApplied Object
        /// </summary>
        /// <param name="TransSchemesApplied"></param>
        /// <returns></returns>
        public bool SaveTransSchemesApplied(CustTransSchemesApplied TransSchemesApplied, ref DbTransaction Transaction, DbConnection dbConn, ref string strInfoMsg)
        {
            try
            {
                // Reads any existing header id for the transaction. The query runs on the caller's
                // transaction, so a header inserted earlier in that same unit of work is found.
                string SQL = string.Format("SELECT iId FROM tPos_SchemesApplied with (ReadUnCommitted) WHERE iTransactionId = {0}", TransSchemesApplied.TransactionId);

                // ExecuteScalar yields null when no header row exists, and Convert.ToInt32(null)
                // gives 0. A result of 0 therefore means "no header yet" in the branches below.
                int iSchAppHeaderId = Convert.ToInt32(FDatabase.ExecuteScalar(Transaction, CommandType.Text, SQL));

                // A non-null prompt list means schemes must be stored. With no header a new tree
                // is inserted; otherwise the header is updated and its body rows are replaced. An
                // empty but non-null list still takes this path and leaves a header with no body
                // rows.
                if (TransSchemesApplied.TranSchemesPrompts != null)
                {
                    if (iSchAppHeaderId == 0)
                    {
                        if (SaveTransSchemesHeader(TransSchemesApplied, Transaction) == false)
                            return false;
                    }
                    else
                    {
                        if (UpdateTransSchemesHeader(TransSchemesApplied, Transaction) == false)
                            return false;
                    }
                }
                else if (iSchAppHeaderId != 0)
                {
                    // No prompts but a stored header: the whole tree is removed. Body2 and Body3
                    // find their rows through Body1 ids, so they are deleted first, then Body1,
                    // then the header. If there are neither prompts nor a header, nothing runs and
                    // the method returns true.
                    StringBuilder sbSQL = new StringBuilder();
                    sbSQL.Append(" Delete From tPos_SchemesAppliedBody2");
                    sbSQL.Append(" Where iSchAppBody1Id In (Select iId From tPos_SchemesAppliedBody1  Where iSchAppHeaderId = " + iSchAppHeaderId + " );");
                    sbSQL.Append(" Delete From tPos_SchemesAppliedBody3");
                    sbSQL.Append(" Where iSchAppBody1Id In (Select iId From tPos_SchemesAppliedBody1  Where iSchAppHeaderId = " + iSchAppHeaderId + " );");
                    sbSQL.Append(" Delete From tPos_SchemesAppliedBody1 Where iSchAppHeaderId = " + iSchAppHeaderId + ";");
                    sbSQL.Append(" Delete From tPos_SchemesApplied Where iId = " + iSchAppHeaderId + ";");

                    // The command goes out with the caller's transaction, so these deletes commit
                    // or roll back together with the rest of the caller's work.
                    SqlCommand sqlCommand = new SqlCommand();
                    sqlCommand.CommandText = sbSQL.ToString();
                    sqlCommand.CommandType = CommandType.Text;

                    // The count covers the rows removed by the batch, and deleting the header
                    // alone removes one row. A count of 0 or less means nothing was found to
                    // delete, which is reported as failure.
                    if (FDatabase.ExecuteNonQuery(sqlCommand, Transaction) <= 0)
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
            finally
            {
                // This runs on both success and failure. It appends ExceptionMessage and "::" to
                // the caller's message, so even a clean save adds "::".
                strInfoMsg = strInfoMsg + ExceptionMessage + "::";
            }
        }

        /// <summary>
        /// Saves the TransSchemesApplied Header Object
        /// </summary>
        /// <param name="TransSchemesApplied"></param>
        /// <param name="Transaction"></param>
        /// <returns></returns>
        bool SaveTransSchemesHeader(CustTransSchemesApplied TransSchemesApplied, DbTransaction Transaction)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();
                // The insert and the identity read run in one batch. ISNULL turns a null
                // @@IDENTITY into -1, which is used as the failure signal below.
                sbSQL.Append("INSERT INTO tPos_SchemesApplied (iTransactionId, iTransactionType) ");
                sbSQL.Append("VALUES (@iTransactionId, @iTransactionType); ");
                sbSQL.Append("Select ISNULL(@@IDENTITY, -1);");

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.Parameters.Add(new SqlParameter("@iTransactionId", TransSchemesApplied.TransactionId));
                sqlCommand.Parameters.Add(new SqlParameter("@iTransactionType", TransSchemesApplied.PresentTransMode));

                sqlCommand.CommandText = sbSQL.ToString();
                sqlCommand.CommandType = CommandType.Text;

                // ExecuteScalar returns the first column of the first result row, which here is
                // the value of the trailing SELECT, i.e. the new header id.
                int TransSchHeaderId = Convert.ToInt32(FDatabase.ExecuteScalar(sqlCommand, Transaction));

                // On success every prompt gets the new header id in TranId, so each Body1 row
                // inserted next points at this header. For example, a new header id of 57 sets
                // TranId = 57 on all prompts.
                if (TransSchHeaderId == -1)
                    return false;
                else
                    TransSchemesApplied.TranSchemesPrompts.ForEach(f => f.TranId = TransSchHeaderId); 

                // The header insert is not undone here if the body save fails. It stays in the
                // caller's transaction, and that transaction's commit or rollback decides its
                // fate.
                return SaveTransSchemesBody1(TransSchemesApplied.TranSchemesPrompts, Transaction);
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves the TransSchemesApplied Body1 Object
        /// </summary>
        /// <param name="TranSchemesPrompts"></param>
        /// <param name="Transaction"></param>
        /// <returns></returns>
        bool SaveTransSchemesBody1(List<SchemesPrompt> TranSchemesPrompts, DbTransaction Transaction)
        {
            try
            {
                bool Result = true;

                // Prompts are inserted in list order. The first failure ends the loop with false,
                // and rows already inserted in this loop are left to the caller's transaction.
                foreach (SchemesPrompt SchPrompt in TranSchemesPrompts)
                {
                    StringBuilder sbSQL = new StringBuilder();
                    sbSQL.Append("INSERT INTO tPos_SchemesAppliedBody1 (iSchAppHeaderId,iFromScreen,iSchemeId,iSchemeBodyId,iProductId,iProductMake,dDiscountAmt,iPromoType,dFreeQty,iSchemeImplType,iPaymentType,iPaymentTypeId,iMemberTypeId,iPODepositNo, iUnitId, iBatchExpiryInDays, iProductType) ");
                    sbSQL.Append("VALUES (@iSchAppHeaderId,@iFromScreen,@iSchemeId,@iSchemeBodyId,@iProductId,@iProductMake,@dDiscountAmt,@iPromoType,@dFreeQty,@iSchemeImplType,@iPaymentType,@iPaymentTypeId,@iMemberTypeId,@iPODepositNo,@iUnitId, @iBatchExpiryInDays, @iProductType); ");
                    sbSQL.Append("Select ISNULL(@@IDENTITY, -1);");

                    SqlCommand sqlCommand = new SqlCommand();
                    // TranId must already hold the header id; both header paths set it on every
                    // prompt before calling this method.
                    sqlCommand.Parameters.Add(new SqlParameter("@iSchAppHeaderId", SchPrompt.TranId));
                    sqlCommand.Parameters.Add(new SqlParameter("@iFromScreen", SchPrompt.FromScreen));
                    sqlCommand.Parameters.Add(new SqlParameter("@iSchemeId", SchPrompt.SchemeId));
                    sqlCommand.Parameters.Add(new SqlParameter("@iSchemeBodyId", SchPrompt.BodyId));
                    sqlCommand.Parameters.Add(new SqlParameter("@iProductId", SchPrompt.ProductId));
                    sqlCommand.Parameters.Add(new SqlParameter("@iProductMake", SchPrompt.ProductMake));
                    sqlCommand.Parameters.Add(new SqlParameter("@dDiscountAmt", SchPrompt.Amount));
                    // Enum values are stored as their integer values. The reader casts them back
                    // with the same enum types.
                    sqlCommand.Parameters.Add(new SqlParameter("@iPromoType", (int)SchPrompt.PromoType));
                    // The stored free quantity is FreeQtyPresent, not FreeQty. On reload, dFreeQty
                    // fills both properties, so a reloaded prompt saves back the same value.
                    sqlCommand.Parameters.Add(new SqlParameter("@dFreeQty", SchPrompt.FreeQtyPresent));
                    sqlCommand.Parameters.Add(new SqlParameter("@iSchemeImplType", (int)SchPrompt.SchemeImplType));
                    // The cast to Int16 makes SqlParameter infer a smallint parameter type for
                    // this column, while the other enums are passed as int.
                    sqlCommand.Parameters.Add(new SqlParameter("@iPaymentType", (Int16)SchPrompt.PaymentType));
                    sqlCommand.Parameters.Add(new SqlParameter("@iPaymentTypeId", SchPrompt.PaymentTypeId));
                    sqlCommand.Parameters.Add(new SqlParameter("@iMemberTypeId", SchPrompt.MemberTypeId));
                    sqlCommand.Parameters.Add(new SqlParameter("@iPODepositNo", SchPrompt.PODepositNo));
                    sqlCommand.Parameters.Add(new SqlParameter("@iUnitId", SchPrompt.Unit));
                    sqlCommand.Parameters.Add(new SqlParameter("@iBatchExpiryInDays", SchPrompt.BatchExpiryInDays));
                    sqlCommand.Parameters.Add(new SqlParameter("@iProductType", (int)SchPrompt.SchemeOnProductType));
                    sqlCommand.CommandText = sbSQL.ToString();
                    sqlCommand.CommandType = CommandType.Text;

                    // The new Body1 id comes back from the batch's SELECT. It becomes the parent
                    // id for the base items and for the member row of this prompt.
                    int iBodyId1  = Convert.ToInt32(FDatabase.ExecuteScalar(sqlCommand, Transaction));
                    
                    if (iBodyId1 == -1)
                    {
                        Result = false;
                        break;
                    }

                    // Each base item is stamped with the new Body1 id before insertion. A null
                    // list skips Body2 entirely, while an empty list inserts nothing.
                    if (SchPrompt.BaseItems != null)
                    {
                        SchPrompt.BaseItems.ForEach(f => f.TransSchemeBody1Id = iBodyId1);

                        if (SaveTransSchemesBody2(SchPrompt.BaseItems, Transaction) == false)
                        {
                            Result = false;
                            break;
                        }
                    }

                    // A member row is written only when the prompt has a positive member type and
                    // member data. The reader applies the same MemberTypeId > 0 test, so at most
                    // one Body3 row exists per Body1 row.
                    if (SchPrompt.MemberTypeId > 0 && SchPrompt.SchemeMemberData != null)
                    {
                        SchPrompt.SchemeMemberData.TransSchemeBody1Id = iBodyId1;
                        sbSQL = new StringBuilder();
                        sbSQL.Append("INSERT INTO tPos_SchemesAppliedBody3 (iSchAppBody1Id,iMemberId,iAppliedDate) ");
                        sbSQL.Append("VALUES (@iSchAppBody1Id,@iMemberId,@iAppliedDate); ");

                        sqlCommand = new SqlCommand();
                        sqlCommand.Parameters.Add(new SqlParameter("@iSchAppBody1Id", SchPrompt.SchemeMemberData.TransSchemeBody1Id));
                        sqlCommand.Parameters.Add(new SqlParameter("@iMemberId", SchPrompt.SchemeMemberData.MemberId));
                        sqlCommand.Parameters.Add(new SqlParameter("@iAppliedDate", SchPrompt.SchemeMemberData.AppliedDate));
                        sqlCommand.CommandText = sbSQL.ToString();
                        sqlCommand.CommandType = CommandType.Text;

                        // ExecuteNonQuery returns the number of rows affected, which is 1 for this
                        // single-row insert. Database errors surface as exceptions and reach the
                        // catch block.
                        int TranSchAppBody3Id = FDatabase.ExecuteNonQuery(sqlCommand, Transaction);


                        if (TranSchAppBody3Id == -1)
                        {
                            Result = false;
                            break;
                        }

                    }
                }
                return Result;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves the TransSchemesApplied Body2 Object
        /// </summary>
        /// <param name="BaseItems"></param>
        /// <param name="Transaction"></param>
        /// <returns></returns>
        bool SaveTransSchemesBody2(List<CustLineWise> BaseItems, DbTransaction Transaction)
        {
            try
            {
                bool Result = true;

                // One Body2 row is written per base item, all under the Body1 id stamped by the
                // caller. The first failure stops the loop.
                foreach (CustLineWise BaseItem in BaseItems)
                {
                    StringBuilder sbSQL = new StringBuilder();
                    sbSQL.Append("INSERT INTO tPos_SchemesAppliedBody2 (iSchAppBody1Id,iProductId,iProductMake,dProductQty,dProductPrice,iParentId) ");
                    sbSQL.Append("VALUES (@iSchAppBody1Id,@iProductId,@iProductMake,@dProductQty,@dProductPrice,@iParentId); ");

                    SqlCommand sqlCommand = new SqlCommand();
                    sqlCommand.Parameters.Add(new SqlParameter("@iSchAppBody1Id", BaseItem.TransSchemeBody1Id));
                    // DefaultValue1, DefaultValue3 and DefaultValue4 go to the product id,
                    // quantity and price columns. GetSchemesAppliedBody2 reads them back into the
                    // same properties.
                    sqlCommand.Parameters.Add(new SqlParameter("@iProductId", BaseItem.DefaultValue1));
                    sqlCommand.Parameters.Add(new SqlParameter("@iProductMake", BaseItem.ProductMake));
                    sqlCommand.Parameters.Add(new SqlParameter("@dProductQty", BaseItem.DefaultValue3));
                    sqlCommand.Parameters.Add(new SqlParameter("@dProductPrice", BaseItem.DefaultValue4));
                    sqlCommand.Parameters.Add(new SqlParameter("@iParentId", BaseItem.ParentId));
                    sqlCommand.CommandText = sbSQL.ToString();
                    sqlCommand.CommandType = CommandType.Text;

                    int TranSchAppBody2Id = FDatabase.ExecuteNonQuery(sqlCommand, Transaction);
                    if (TranSchAppBody2Id == -1)
                    {
                        Result = false;
                        break;
                    }
                }

                return Result;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Updates the TransSchemesApplied Master Object
        /// </summary>
        /// <param name="TransSchemesApplied"></param>
        /// <param name="Transaction"></param>
        /// <returns></returns>
        bool UpdateTransSchemesHeader(CustTransSchemesApplied TransSchemesApplied, DbTransaction Transaction)
        {
            bool Result = true;
            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // Only the transaction type changes, so the header keeps its id and the rebuilt
                // body rows can reuse it.
                sbSQL.Append("Update tPos_SchemesApplied Set iTransactionType = @iTransactionType ");
                sbSQL.Append("Where iTransactionId = @iTransactionId;");

                SqlCommand sqlCommand = new SqlCommand();

                sqlCommand.Parameters.Add(new SqlParameter("@iTransactionId", TransSchemesApplied.TransactionId));
                sqlCommand.Parameters.Add(new SqlParameter("@iTransactionType", TransSchemesApplied.PresentTransMode));

                sqlCommand.CommandText = sbSQL.ToString();
                sqlCommand.CommandType = CommandType.Text;


                int ReturnVal = FDatabase.ExecuteNonQuery(sqlCommand, Transaction);
                // Zero affected rows means no header matched the transaction id. In that case the
                // body rows are left untouched and the update reports failure.
                if (ReturnVal <= 0)
                {
                    Result = false;
                }
                else
                {
                    Result = UpdateTransSchemesBody(TransSchemesApplied, Transaction);
                }

                return Result;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Updates the TransSchemesApplied Body1 Object
        /// </summary>
        /// <param name="TransSchemesApplied"></param>
        /// <param name="Transaction"></param>
        /// <returns></returns>
        bool UpdateTransSchemesBody(CustTransSchemesApplied TransSchemesApplied, DbTransaction Transaction)
        {
            bool Result = true;
            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // The variable starts at 0. If no header matches, it stays 0, the deletes match
                // nothing, and the batch returns 0.
                sbSQL.Append(" DECLARE @iSchAppHeaderId int = 0;");

                sbSQL.Append(" Select @iSchAppHeaderId = iId From tPos_SchemesApplied Where iTransactionId = " + TransSchemesApplied.TransactionId + ";");

                // Children are deleted before Body1 because Body2 and Body3 are located through
                // Body1 ids. The header row itself is kept.
                sbSQL.Append(" Delete From tPos_SchemesAppliedBody2 Where iSchAppBody1Id In ");
                sbSQL.Append(" (Select iId From tPos_SchemesAppliedBody1 Where iSchAppHeaderId = @iSchAppHeaderId);");

                sbSQL.Append(" Delete From tPos_SchemesAppliedBody3 Where iSchAppBody1Id In ");
                sbSQL.Append(" (Select iId From tPos_SchemesAppliedBody1 Where iSchAppHeaderId = @iSchAppHeaderId);");

                sbSQL.Append(" Delete From tPos_SchemesAppliedBody1 Where iSchAppHeaderId = @iSchAppHeaderId;");

                // The batch ends by returning the header id, so one round trip both clears the old
                // body rows and tells this method which id to link the new ones to.
                sbSQL.Append(" Select @iSchAppHeaderId;");

                SqlCommand sqlCommand = new SqlCommand();

                sqlCommand.CommandText = sbSQL.ToString();
                sqlCommand.CommandType = CommandType.Text;

                long TransSchHeaderId = Convert.ToInt64(FDatabase.ExecuteScalar(sqlCommand, Transaction));

                if (TransSchHeaderId < 0)
                    Result = false;
                else
                {
                    // Every prompt is relinked to the existing header id and Body1 is rebuilt from
                    // scratch. Stale Body1 ids held by the prompts are therefore not reused.
                    TransSchemesApplied.TranSchemesPrompts.ForEach(f => f.TranId = TransSchHeaderId);
                    Result = SaveTransSchemesBody1(TransSchemesApplied.TranSchemesPrompts, Transaction);
                }

                return Result;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the TransSchemesApplied Object of a Transaction
        /// </summary>
        /// <param name="TransactionId"></param>
        /// <param name="strInfoMsg"></param>
        /// <returns></returns>
        public bool DeleteTransSchemesApplied(long TransactionId, ref string strInfoMsg)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // The whole delete runs as one batch. The IF guard makes it do nothing when the
                // transaction has no header, so the method still returns true in that case.
                sbSQL.Append(" DECLARE @iSchAppHeaderId int = 0;");

                sbSQL.Append(" Select @iSchAppHeaderId = iId From tPos_SchemesApplied Where iTransactionId = " + TransactionId + ";");

                sbSQL.Append(" IF @iSchAppHeaderId <> 0 BEGIN ");
                sbSQL.Append(" Delete From tPos_SchemesAppliedBody2");
                sbSQL.Append(" Where iSchAppBody1Id In (Select iId From tPos_SchemesAppliedBody1  Where iSchAppHeaderId = @iSchAppHeaderId);");
                sbSQL.Append(" Delete From tPos_SchemesAppliedBody3");
                sbSQL.Append(" Where iSchAppBody1Id In (Select iId From tPos_SchemesAppliedBody1  Where iSchAppHeaderId = @iSchAppHeaderId);");
                sbSQL.Append(" Delete From tPos_SchemesAppliedBody1 Where iSchAppHeaderId = @iSchAppHeaderId;");
                sbSQL.Append(" Delete From tPos_SchemesApplied Where iId = @iSchAppHeaderId;");
                sbSQL.Append(" END ");

                // No transaction is passed, so this delete is not part of any caller's unit of
                // work. The affected-row count is ignored; only an exception produces false.
                FDatabase.ExecuteNonQuery(CommandType.Text, sbSQL.ToString());
                
                return true;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                return false;
            }
            finally
            {
                // As in the save method, this appends ExceptionMessage and "::" on both success
                // and failure.
                strInfoMsg = strInfoMsg + ExceptionMessage + "::";
            }
        }

        /// <summary>
        /// Gets the TransSchemesApplied Object for a Particular Search String
        /// </summary>
        /// <param name="TransSchemesApplied"></param>
        /// <returns></returns>
        public CustTransSchemesApplied GetSchemesAppliedByTransactionId(CustTransSchemesApplied TransSchemesApplied)
        {
            // Any exception, including those rethrown by the body loaders, makes this method
            // return null. A null result is the only failure signal callers get.
            try
            {
                // The result object is created before the query. When no header row exists, it
                // still comes back non-null with default values and with whatever prompts match
                // its default Id.
                CustTransSchemesApplied SchemesPromptList = new CustTransSchemesApplied();

                StringBuilder sbSQL = new StringBuilder();

                sbSQL.Append("select * from tPos_SchemesApplied Where iTransactionId =  " + TransSchemesApplied.TransactionId + ";");

                using (IDataReader dataReader = FDatabase.ExecuteReader(CommandType.Text, sbSQL.ToString()))
                {
                    // Each row overwrites the same fields, so if several headers share the
                    // transaction id, the last row read wins.
                    while (dataReader.Read())
                    {
                        SchemesPromptList.Id = Convert.ToInt32(dataReader["iId"]);
                        SchemesPromptList.TransactionId = Convert.ToInt64(dataReader["iTransactionId"]);
                        SchemesPromptList.PresentTransMode = (TransactionModes)Convert.ToInt32(dataReader["iTransactionType"]);
                    }
                }

                // Body1 rows are loaded by the header Id just read and placed into
                // TranSchemesPrompts.
                if (SchemesPromptList != null)
                    GetSchemesAppliedBody1(ref SchemesPromptList);

                return SchemesPromptList;
            }
            catch { return null; }
        }

        /// <summary>
        /// Gets the Scheme Applied Body detail for the Body ID
        /// </summary>
        /// <param name="CustTransSchemesAppliedData"></param>
        /// <returns></returns>
        void GetSchemesAppliedBody1(ref CustTransSchemesApplied CustTransSchemesAppliedData)
        {
            try
            {
                List<SchemesPrompt> SchemesPromptList = new List<SchemesPrompt>();

                StringBuilder sbSQL = new StringBuilder();

                sbSQL.Append(" SELECT iId, iSchAppHeaderId, iFromScreen, iSchemeId");
                // The scheme name comes from a different master table depending on iFromScreen: 1,
                // 2, or greater than 2. Any other value yields NULL, which ToString turns into an
                // empty SchemeName.
                sbSQL.Append(" ,Case WHEN iFromScreen = 1 Then (SELECT sName FROM mPos_SchemeHeader WHERE iId = iSchemeId)");
                sbSQL.Append("       WHEN iFromScreen = 2 Then (SELECT sName FROM mPos_FreeSchemeHeader WHERE iId = iSchemeId)");
                sbSQL.Append("       WHEN iFromScreen > 2 Then (SELECT sName FROM mPos_SchemesDiscHeader WHERE iId = iSchemeId) END [SchemeName]");
                sbSQL.Append(" ,iSchemeBodyId, iProductId");
                // For iPromoType 4, iProductId is matched against a discount voucher registration
                // id, and the name is shown as the definition name followed by the registration
                // code in brackets. For every other promo type, the name is read from the product
                // view.
                sbSQL.Append(" ,Case\tWHEN iPromoType != 4 Then (SELECT TOP 1 sName FROM vmCore_Product WHERE iMasterId = iProductId)");
                sbSQL.Append("          WHEN iPromoType = 4 Then (Select sName + ' (' + DVR.sCode +')' From  vmPos_DiscountVoucherDefinition DVD");
                sbSQL.Append("                                      Inner Join mPos_DiscountVoucherRegistration DVR On DVD.iMasterId = DVR.iDvDefId");
                sbSQL.Append("                                      Where DVR.iId = iProductId)");
                sbSQL.Append("          END [ProductName]");
                sbSQL.Append(" ");
                // ISNULL maps nullable columns to 0 because Convert.ToInt32 throws on DBNull. A
                // NULL payment type, member type or unit therefore reads back as 0.
                sbSQL.Append(" ,iProductMake, dDiscountAmt, iPromoType, dFreeQty, iSchemeImplType, IsNull(iPaymentType, 0) iPaymentType, IsNULL(iPaymentTypeId, 0 ) iPaymentTypeId, IsNull(iMemberTypeId, 0) iMemberTypeId, IsNull(iPODepositNo, 0) iPODepositNo");
                sbSQL.Append(" ,IsNull(iUnitId, 0) iUnitId, IsNull(iBatchExpiryInDays, 0) iBatchExpiryInDays, IsNull(iProductType, 0) iProductType");
                sbSQL.Append(" FROM tPos_SchemesAppliedBody1 (READUNCOMMITTED)");
                sbSQL.Append(" WHERE iSchAppHeaderId = " + CustTransSchemesAppliedData.Id + "; ");

                using (IDataReader dataReader = FDatabase.ExecuteReader(CommandType.Text, sbSQL.ToString()))
                {
                    while (dataReader.Read())
                    {
                        SchemesPrompt Prompt = new SchemesPrompt();

                        Prompt.Id = Convert.ToInt32(dataReader["iId"]);
                        // TranId receives the header id, matching what the save path wrote into
                        // iSchAppHeaderId.
                        Prompt.TranId = Convert.ToInt32(dataReader["iSchAppHeaderId"]);
                        Prompt.FromScreen = Convert.ToInt16(dataReader["iFromScreen"]);
                        Prompt.SchemeId = Convert.ToInt32(dataReader["iSchemeId"]);
                        Prompt.SchemeName = dataReader["SchemeName"].ToString();
                        Prompt.BodyId = Convert.ToInt32(dataReader["iSchemeBodyId"]);
                        Prompt.ProductId = Convert.ToInt32(dataReader["iProductId"]);
                        Prompt.ProductName = dataReader["ProductName"].ToString();
                        Prompt.ProductMake = Convert.ToInt16(dataReader["iProductMake"]);
                        Prompt.Amount = Convert.ToDouble(dataReader["dDiscountAmt"]);
                        Prompt.PromoType = (PromoTypes)Convert.ToInt32(dataReader["iPromoType"]);
                        Prompt.FreeQty = Convert.ToDouble(dataReader["dFreeQty"]);
                        // FreeQtyPresent starts equal to the stored quantity because the save path
                        // writes FreeQtyPresent into dFreeQty.
                        Prompt.FreeQtyPresent = Prompt.FreeQty;
                        Prompt.SchemeImplType = (SchemeImplementedType)Convert.ToInt32(dataReader["iSchemeImplType"]);
                        Prompt.PaymentType = (PaymentTypes)Convert.ToInt32(dataReader["iPaymentType"]);
                        Prompt.PaymentTypeId = Convert.ToInt32(dataReader["iPaymentTypeId"]);
                        Prompt.MemberTypeId = Convert.ToInt32(dataReader["iMemberTypeId"]);
                        Prompt.PODepositNo = Convert.ToInt32(dataReader["iPODepositNo"]);
                        Prompt.Unit = Convert.ToInt32(dataReader["iUnitId"]);
                        Prompt.BatchExpiryInDays = Convert.ToInt32(dataReader["iBatchExpiryInDays"]);
                        Prompt.SchemeOnProductType = (PosProductType)Convert.ToInt32(dataReader["iProductType"]);

                        // Unit conversions are loaded only for a positive unit id, using a new
                        // SchemesDal for each row. The info message from that call is discarded.
                        if (Prompt.Unit > 0)
                        {
                            string strInfoMsg = "";
                            SchemesDal schdal = new SchemesDal(CompanyID);
                            Prompt.UnitIdNamePair = schdal.GetUnitsConversionListByProductId(Prompt.ProductId, ref strInfoMsg, null);
                            schdal = null;
                            strInfoMsg = null;
                        }

                        // Base items are loaded for each prompt by its Body1 Id. Every prompt gets
                        // a list, even when it has no Body2 rows.
                        GetSchemesAppliedBody2(ref Prompt);

                        // Member data is loaded only under the same MemberTypeId > 0 condition the
                        // save path uses to write Body3.
                        if (Prompt.MemberTypeId > 0)
                            GetSchemesAppliedBody3(Prompt);

                        SchemesPromptList.Add(Prompt);
                    }
                }

                // The list is assigned only after every row has loaded. On an exception,
                // TranSchemesPrompts keeps its previous value and the error is rethrown.
                CustTransSchemesAppliedData.TranSchemesPrompts = SchemesPromptList;
            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                // The rethrow keeps the original stack trace. GetSchemesAppliedByTransactionId
                // catches it and returns null.
                throw;
            }
        }

        void GetSchemesAppliedBody2(ref SchemesPrompt Prompt)
        {
            try
            {
                // The list is created before the query, so a prompt without stored items ends up
                // with an empty list rather than null.
                Prompt.BaseItems = new List<CustLineWise>();

                StringBuilder sbSQL = new StringBuilder();

                // Rows are matched on the prompt's Body1 Id. These columns are read without
                // ISNULL, so a NULL in any of them throws and ends the whole load.
                sbSQL.Append("select * from tPos_SchemesAppliedBody2 (READUNCOMMITTED) Where iSchAppBody1Id = " + Prompt.Id + "; ");

                using (IDataReader dataReader = FDatabase.ExecuteReader(CommandType.Text, sbSQL.ToString()))
                {
                    while (dataReader.Read())
                    {
                        CustLineWise BaseItem = new CustLineWise();

                        BaseItem.TransSchemeBody1Id = Convert.ToInt32(dataReader["iSchAppBody1Id"]);
                        // This is the reverse of the Body2 save mapping: product id into
                        // DefaultValue1, quantity into DefaultValue3 and price into DefaultValue4.
                        BaseItem.DefaultValue1 = Convert.ToInt32(dataReader["iProductId"]);
                        BaseItem.ProductMake = Convert.ToInt32(dataReader["iProductMake"]);
                        BaseItem.DefaultValue3 = Convert.ToDouble(dataReader["dProductQty"]);
                        BaseItem.DefaultValue4 = Convert.ToDouble(dataReader["dProductPrice"]);
                        BaseItem.ParentId = Convert.ToInt32(dataReader["iParentId"]);

                        Prompt.BaseItems.Add(BaseItem);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                throw;
            }
        }

        void GetSchemesAppliedBody3(SchemesPrompt Prompt)
        {
            try
            {
                
                StringBuilder sbSQL = new StringBuilder();

                // Only the first matching row is used. When there is none, SchemeMemberData is not
                // touched and keeps whatever value the prompt already had.
                sbSQL.Append("select iSchAppBody1Id, iMemberId, iAppliedDate from tPos_SchemesAppliedBody3 (READUNCOMMITTED) Where iSchAppBody1Id = " + Prompt.Id + "; ");

                using (IDataReader dataReader = FDatabase.ExecuteReader(CommandType.Text, sbSQL.ToString()))
                {
                    if (dataReader.Read())
                    {
                        Prompt.SchemeMemberData = new SchemeMemberData();

                        Prompt.SchemeMemberData.TransSchemeBody1Id = Convert.ToInt32(dataReader["iSchAppBody1Id"]);
                        Prompt.SchemeMemberData.MemberId = Convert.ToInt32(dataReader["iMemberId"]);
                        // The applied date is stored and read as an integer, the same type the
                        // save path passes for @iAppliedDate.
                        Prompt.SchemeMemberData.AppliedDate = Convert.ToInt32(dataReader["iAppliedDate"]);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionMessage += ex.Message;
                throw;
            }
        }
    }
}
