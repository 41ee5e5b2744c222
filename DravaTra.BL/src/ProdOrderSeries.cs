/*
 * Reads and writes a company's production order numbering series and works out the next document
 * number for MRP screens. LoadProductionOrderSeries gathers the captions and document fields a
 * series can be built from. GetProductionOrderSeries returns the saved segments and the prefix
 * flag. SaveProductionOrderSeries and DeleteProductionOrderSeries change the segment rows in
 * mMRP_ProductionOrderSeries and, for screen 0, the bPrefixOrder flag in cMRP_Preferences.
 * GetNextOrderForMRP and GetNextOrderNumberBasic produce next numbers, and the basic one falls
 * back to MRPProcess.GetPOSeries when it gets nothing. Each method gets its own Database from
 * DatabaseWrapper by company ID and adds FConvert.GetSuffix to per-company table names.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.Constants;
using Focus.TranSettings.DataStructs;
using Focus.QC.BL;
using Focus.TranSettings.BL;
using Focus.RD.DataStructs;
using Focus.QC.DataStructs;


namespace DravaTra.BL
{
    public class ProdOrderSeries
    {
        
        /// <summary>
        /// Fills lstProducts with master field captions from the first query and VoucherExtraFields
        /// with data-type-0 document fields of every source voucher type found by the second query.
        /// If an exception occurs, the object is still returned, holding only the lists assigned
        /// before the failure.
        /// </summary>
        public ProductionOrderSeries LoadProductionOrderSeries(int iCompanyID, int iLogId)
        {
            Database oDatabase;
            
            IDataReader oReader = null;
            DbCommand InsertCommand = null;
            string sSqlCommand = string.Empty;
            string sCompanySuffix;
            

            ProductionOrderSeries objPSO = new ProductionOrderSeries();

            try
            {

                // The suffix is used only by the link and voucher tables in the second query; the
                // first query's tables carry no suffix.
                sCompanySuffix = FConvert.GetSuffix(iCompanyID);

                oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);
                // Picks master fields of tables 51 to 60 with data type 12 and module type 0; only
                // the caption is copied into each pair, so the Id of every pair keeps its default.
                sSqlCommand = string.Format(@"Select sCaption ColumnName from 
                                             cCore_MasterFields 
                                             Inner Join cCore_Fields on cCore_Fields.iFieldId = cCore_MasterFields.iFieldId
                                            where iTableId between 51 and 60 And iDataTypeId = 12 And iModuleType =0");
                InsertCommand = oDatabase.GetSqlStringCommand(sSqlCommand);
                // A CommandTimeout of 0 lets the command run without a time limit; the same
                // setting is used on the later commands.
                InsertCommand.CommandTimeout = 0;
                InsertCommand.CommandType = CommandType.Text;
                oReader = oDatabase.ExecuteReader(InsertCommand);
                List<IdNamepairedorder> lstProducts = new List<IdNamepairedorder>();
                while (oReader.Read())
                {
                    IdNamepairedorder objIdNamePair = new IdNamepairedorder();
                    
                    objIdNamePair.Name = Convert.ToString(oReader["ColumnName"].ToString()); ;
                    lstProducts.Add(objIdNamePair);
                    
                }                
                // The reader has to be closed here because the same variable is reused for the
                // second query's reader.
                oReader.Close();
                objPSO.lstProducts = lstProducts;

                // Lists each distinct "from" voucher type of a link path whose "to" voucher type
                // has a row in cCore_Vouchers, limited to paths with iRelatesTo = 1.
                sSqlCommand = string.Format(@"Select Distinct FromLink.iVoucherType FromVoucherType
		                                from mCore_LinkPath{0} 
		                                inner join mCore_LinkNodes{0}  FromLink on mCore_LinkPath{0}.iFromLinkId=FromLink.iLinkId  
		                                inner join mCore_LinkNodes{0} ToLink on mCore_LinkPath{0}.iToLinkId=ToLink.iLinkId  
		                                inner join cCore_Vouchers{0}  on cCore_Vouchers{0}.iVoucherType= ToLink.iVoucherType  
		                                where iRelatesTo=1 ", sCompanySuffix);

                InsertCommand = oDatabase.GetSqlStringCommand(sSqlCommand);
                InsertCommand.CommandTimeout = 0;
                InsertCommand.CommandType = CommandType.Text;

                oReader = oDatabase.ExecuteReader(InsertCommand);

                List<int> lstVouchers = new List<int>();
                while (oReader.Read())
                {
             
                    // Reads the single column by position, which is the FromVoucherType alias.
                    lstVouchers.Add(Convert.ToInt32(oReader[0]));
                }  
                oReader.Close();


                VWVoucherFields[] objVwTranMsgField = null;

                List<ProductionOrderVoucherExtraFields> lstProductionOrderVoucherExtraFields = new List<ProductionOrderVoucherExtraFields>();

                for (int i = 0; i < lstVouchers.Count; i++)
                {

                    List<IdNamePair> lstCaptionField = new List<IdNamePair>();
                    string sManualItemCodeIndicator = string.Empty;

                    VoucherWiz oVoucherWiz = new VoucherWiz();
                    // Fetches the document fields once per source voucher type, then keeps only
                    // fields with iDataTypeId 0, so a voucher with none of them adds nothing.
                    objVwTranMsgField = oVoucherWiz.GetDocFields(lstVouchers[i], iCompanyID, iLogId,0);
                    objVwTranMsgField = objVwTranMsgField.Where(p => p.iDataTypeId == 0).ToArray();


                    for (int j = 0; j < objVwTranMsgField.Length; j++)
                    {
                        ProductionOrderVoucherExtraFields objProductionOrderVoucherExtraFields = new ProductionOrderVoucherExtraFields();
                        objProductionOrderVoucherExtraFields.iFieldId = objVwTranMsgField[j].iFieldId;
                        objProductionOrderVoucherExtraFields.sCaption = objVwTranMsgField[j].sCaption;
                        objProductionOrderVoucherExtraFields.sFieldName = objVwTranMsgField[j].sFieldName;
                        lstProductionOrderVoucherExtraFields.Add(objProductionOrderVoucherExtraFields);

                    }
                   

                }                               

               
               // Distinct uses the equality that ProductionOrderVoucherExtraFields defines; each
               // element is a new instance, so a field shared by two voucher types is merged only
               // if that type compares by value.
               lstProductionOrderVoucherExtraFields =  lstProductionOrderVoucherExtraFields.Distinct().ToList();
               objPSO.VoucherExtraFields = lstProductionOrderVoucherExtraFields.ToArray();
                
                oReader.Close();

            }
            catch (Exception )
            {
                // Closes a reader left open by a failing step; the partly filled objPSO is still
                // returned below.
                if (oReader != null && !oReader.IsClosed)
                    oReader.Close();
               
            }

            return objPSO;

        }
        /// <summary>
        /// Builds one SQL batch holding an INSERT for each segment and runs it in a single
        /// transaction. It returns "Saved Successfully", "Not Saved", or an empty string when an
        /// exception was raised and the transaction was rolled back.
        /// </summary>
        public string SaveProductionOrderSeries(ProductionOrderSeriesNew objProductionOrderSeriesNew, int iCompanyID)
        {


            Database oDatabase;
            bool bStatus = true;
            DbConnection InsertConnection = null;
            DbTransaction InsertTransaction = null;
            DbCommand InsertCommand = null;
            oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);
            string sMsg = "";


            try
            {

                using (InsertConnection = oDatabase.CreateConnection())
                {
                    InsertConnection.Open();
                    // All deletes, inserts and the preferences write commit or roll back together.
                    InsertTransaction = InsertConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string sSqlCommand = string.Empty;
                    int rowsAffected = 0;
                    int iScreenId = 0;
                    // The first segment's screen ID decides later whether the bPrefixOrder
                    // preference is written; with an empty list it stays 0.
                    if (objProductionOrderSeriesNew.lstProductionOrderSeries.Count > 0)
                    {
                        iScreenId = objProductionOrderSeriesNew.lstProductionOrderSeries[0].iScreenId;
                    }
                    else
                    {
                        // An empty list keeps bStatus true, so for screen 0 the batch holds only
                        // the preferences statement.
                        bStatus = true;
                    }

                    for (int i = 0; i < objProductionOrderSeriesNew.lstProductionOrderSeries.Count; i++)
                    {
                        if (objProductionOrderSeriesNew.lstProductionOrderSeries[i].FieldOrValue != null)
                        {
                            // Only index 0 gets a working delete guard. For i = 0 the text is "if(
                            // 0=0) begin delete ... where isnull(iScreenId,0) = <screen> end
                            // INSERT ... @sField0 ...", which clears that screen's rows first. For
                            // i = 1 it reads "if( 1=0)", so nothing is deleted. The field value
                            // goes through the @sField{i} parameter; argument {3} is passed but
                            // not placed in the text.
                            sSqlCommand = sSqlCommand + string.Format(" if( {6}=0) \r\n                            begin\r\n                            delete from mMRP_ProductionOrderSeries where isnull(iScreenId,0) = {8}\r\n                            end\r\n                            INSERT INTO mMRP_ProductionOrderSeries(iVoucherType,iSeq,iType,sField,iStartPos,iNumChars,iFieldId,iScreenId) VALUES({0},{1},{2},@sField{6},{4},{5},{7},{8});", objProductionOrderSeriesNew.lstProductionOrderSeries[i].VoucherType, objProductionOrderSeriesNew.lstProductionOrderSeries[i].Seq, objProductionOrderSeriesNew.lstProductionOrderSeries[i].Type, objProductionOrderSeriesNew.lstProductionOrderSeries[i].FieldOrValue, objProductionOrderSeriesNew.lstProductionOrderSeries[i].StartingChatacter, objProductionOrderSeriesNew.lstProductionOrderSeries[i].NoOFChatacter, i, objProductionOrderSeriesNew.lstProductionOrderSeries[i].iFieldId, objProductionOrderSeriesNew.lstProductionOrderSeries[i].iScreenId);
                        }
                        else
                        {
                            // A single null FieldOrValue makes the whole save roll back, even
                            // though the other segments were already added to the batch text.
                            bStatus = false;
                        }
                    }
                    if (bStatus == true)
                    {

                        if (iScreenId == 0)
                        {
                            // For screen 0 this updates bPrefixOrder in every existing preferences
                            // row, or inserts one row when the table is empty. True is written as
                            // 1 and false as 0.
                            sSqlCommand = sSqlCommand + string.Format(" if (select count(*) from cMRP_Preferences)>0\r\n                                                begin\r\n                                                update cMRP_Preferences set bPrefixOrder={0}\r\n                                                end\r\n                                                else\r\n                                                begin\r\n                                                insert into cMRP_Preferences  (bPrefixOrder) values({0})\r\n                                                end ", objProductionOrderSeriesNew.bPrefixProdOrder == true ? 1 : 0);
                        }
                        InsertCommand = oDatabase.GetSqlStringCommand(sSqlCommand);
                        InsertCommand.CommandTimeout = 0;
                        for (int k = 0; k < objProductionOrderSeriesNew.lstProductionOrderSeries.Count; k++)
                        {
                            // Adds one parameter per index, matching the @sField{i} names in the
                            // batch; since bStatus is true, no FieldOrValue here is null.
                            oDatabase.AddInParameter(InsertCommand, "@sField" + k, DbType.String, objProductionOrderSeriesNew.lstProductionOrderSeries[k].FieldOrValue);
                        }
                        // The commit below depends on this affected-row count being positive, so a
                        // batch that changes no rows is rolled back.
                        rowsAffected = Convert.ToInt32(oDatabase.ExecuteNonQuery(InsertCommand, InsertTransaction));

                        if ((rowsAffected > 0))
                        {
                            sMsg = "Saved Successfully";
                            InsertTransaction.Commit();
                        }
                        else
                        {
                            sMsg = "Not Saved";
                            InsertTransaction.Rollback();
                        }

                    }
                    else
                    {
                        sMsg = "Not Saved";
                        InsertTransaction.Rollback();
                    }
                }
            }
            catch (Exception )
            {
                // After a failure the rollback runs and sMsg stays empty, which is how callers see
                // an exception.
                if (InsertTransaction != null)
                    InsertTransaction.Rollback();
            }
            finally
            {
                if (InsertCommand != null && InsertCommand.Connection != null && InsertCommand.Connection.State == ConnectionState.Open) InsertCommand.Connection.Close();
            }



            return sMsg;

        }


        /// <summary>
        /// Returns every saved segment of every screen together with the prefix flag. VoucherType
        /// and Seq are not read back. If any query fails, the object comes back without the values
        /// that step would have set.
        /// </summary>
        public ProductionOrderSeriesNew GetProductionOrderSeries(int iCompanyID)
        {
            Database oDatabase;
            
            IDataReader oReader = null;
            DbCommand InsertCommand = null;
            string sSqlCommand = string.Empty;
         

            ProductionOrderSeriesNew objPSO = new ProductionOrderSeriesNew();

            List<ProductionOrderSeries> lstObjPSO = new List<ProductionOrderSeries>();

            try
            {

               

                oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);


                // A null iFieldId is returned as -1 and a null iScreenId as 0. With no ORDER BY,
                // segments come in whatever order the database returns.
                sSqlCommand = string.Format(@"select iType,sField,iStartPos,iNumChars,isnull(iFieldId,-1) iFieldId,isnull(iScreenId,0) iScreenId  from mMRP_ProductionOrderSeries;");



                InsertCommand = oDatabase.GetSqlStringCommand(sSqlCommand);
                InsertCommand.CommandType = CommandType.Text;
                oReader = oDatabase.ExecuteReader(InsertCommand);
                while (oReader.Read())
                {
                    ProductionOrderSeries objProductionOrderSeries = new ProductionOrderSeries();

                    objProductionOrderSeries.Type = Convert.ToInt32(oReader["iType"]);
                    objProductionOrderSeries.FieldOrValue = oReader["sField"].ToString();
                    objProductionOrderSeries.StartingChatacter = Convert.ToInt32(oReader["iStartPos"]);
                    objProductionOrderSeries.NoOFChatacter = Convert.ToInt32(oReader["iNumChars"]);
                    objProductionOrderSeries.iFieldId = Convert.ToInt32(oReader["iFieldId"]);
                    objProductionOrderSeries.iScreenId = Convert.ToInt32(oReader["iScreenId"]);
                    lstObjPSO.Add(objProductionOrderSeries);
                
                }
                oReader.Close();


                sSqlCommand = string.Format(@"select bPrefixOrder from cMRP_Preferences;");



                InsertCommand = oDatabase.GetSqlStringCommand(sSqlCommand);
                InsertCommand.CommandType = CommandType.Text;
                // If cMRP_Preferences has no rows, ExecuteScalar yields null and Convert.ToBoolean
                // turns that into false. With several rows, only the first value read is used.
                bool IsPrefix = Convert.ToBoolean(oDatabase.ExecuteScalar(InsertCommand));
                objPSO.bPrefixProdOrder = IsPrefix;
                objPSO.lstProductionOrderSeries = lstObjPSO;
            }
            catch (Exception )
            {
            }
            finally
            {
                if (InsertCommand != null && InsertCommand.Connection != null && InsertCommand.Connection.State == ConnectionState.Open) InsertCommand.Connection.Close();
            }
            return objPSO;


        }


        /// <summary>
        /// Deletes the segments of the given screen, and when the screen ID is 0 also resets
        /// bPrefixOrder to 0. It returns an empty string if an exception occurs.
        /// </summary>
        public string DeleteProductionOrderSeries(int iCompanyID,int iScreenId=0)
        {
            Database oDatabase;
            DbCommand InsertCommand = null;
            string sSqlCommand = string.Empty;
            string sMsg="";
            try
            {
                oDatabase = DatabaseWrapper.GetDatabase(iCompanyID);
                sSqlCommand = string.Format(@"Delete from mMRP_ProductionOrderSeries where isnull(iScreenId,0) = {0};
                                            if(isnull({0},0) = 0)
                                            begin                                           
                                            update cMRP_Preferences set bPrefixOrder = 0 end;",iScreenId);
                InsertCommand = oDatabase.GetSqlStringCommand(sSqlCommand);
                InsertCommand.CommandType = CommandType.Text;
                // The count adds up the rows changed by both statements. For example, screen 0
                // with no segment rows but one preferences row still counts 1 and reports "clear
                // all Data". A non-zero screen with no rows counts 0 and reports "Not clear data".
                int rowsAffected = oDatabase.ExecuteNonQuery(InsertCommand);
                if ((rowsAffected > 0))
                {
                    sMsg = "clear all Data";
                }
                else
                {
                    sMsg = "Not clear data";                
                }
            }
            catch (Exception )
            {
            }
            finally
            {
                if (InsertCommand != null && InsertCommand.Connection != null && InsertCommand.Connection.State == ConnectionState.Open) InsertCommand.Connection.Close();
            }
            return sMsg;
        }

        /// <summary>
        /// Maps the screen to a table and its ID and number columns, asks
        /// QualityControlBL.GetNextOrderNo for the SQL, and returns the scalar result as a string.
        /// It returns null on any exception.
        /// </summary>
        public string GetNextOrderForMRP(string strVoucherNo, FocusReport ScreenId, int iCompanyId)
        {
            
            Database oDatabase;
            DbCommand InsertCommand = null;
            oDatabase = DatabaseWrapper.GetDatabase(iCompanyId);
            string tablename = string.Empty;
            string tablefiled = string.Empty;
            try
            {

                // A screen not listed here leaves both the table name and the column list as empty
                // strings, and these are passed on unchanged.
                switch(ScreenId)
                {
                   case FocusReport.Bom_Header:
                        tablename = "mMRP_BomHeader";
                        tablefiled = "iBomId, sName";
                        break;
                   case FocusReport.Rounting_Header:
                        tablename = "mMRP_RoutingHeader";
                        tablefiled = "iRoutingId, sCode";
                        break;
                   case FocusReport.Productionorder:
                        // The production order tables are per-company and take the suffix; the BOM
                        // and routing headers do not.
                        tablename = string.Format("tMrp_PIO{0}", FConvert.GetSuffix(iCompanyId));
                        tablefiled = "iPIOId,sDocNo";
                        break;
                   case FocusReport.ProdOrder:
                        tablename = string.Format("tMrp_ProdOrder{0}",FConvert.GetSuffix(iCompanyId));
                        tablefiled = "iProdOrderId,sProdOrderNo";
                        break;
                }
                
                string sMsg;
                
                QualityControlBL oBL = new QualityControlBL();
                string sSql = oBL.GetNextOrderNo(tablename, strVoucherNo,tablefiled);
                InsertCommand = oDatabase.GetSqlStringCommand(sSql);
                InsertCommand.CommandTimeout = 0;
                sMsg = Convert.ToString(oDatabase.ExecuteScalar(InsertCommand));
                return sMsg;
            }
            catch (Exception )
            {
                return null;
            }
            
        }

        /// <summary>
        /// Finds the highest existing production order number and passes it to FConvert.GetNextNo.
        /// Sorting by length first puts "PO10" (4 characters) above "PO9" (3 characters), where a
        /// plain text sort would rank "PO9" higher.
        /// </summary>
        string GetNextOrderNumnberBasicInternal(int iCompId)
        {
            Database oDatabase = null;
            DbCommand InsertCommand = null;
            oDatabase = DatabaseWrapper.GetDatabase(iCompId);
            string sResultNumber = string.Empty;
            string sNumberingSeriesCommand = string.Format("Select TOP 1 sProdOrderNo FROM tMrp_ProdOrder{0} with(readuncommitted) Order by LEN(sProdOrderNo) desc,sProdOrderNo desc", FConvert.GetSuffix(iCompId));
            InsertCommand = oDatabase.GetSqlStringCommand(sNumberingSeriesCommand);
            // When the table has no rows, ExecuteScalar returns null and Convert.ToString turns it
            // into an empty string before GetNextNo is called.
            sResultNumber = Convert.ToString(oDatabase.ExecuteScalar(InsertCommand));
            sResultNumber = FConvert.GetNextNo(sResultNumber);
            return sResultNumber;
        }

        /// <summary>
        /// Uses the number that follows the existing orders, if that number is not empty.
        /// </summary>
        public string GetNextOrderNumberBasic(int iCompanyId)
        {

            string sResult = GetNextOrderNumnberBasicInternal(iCompanyId);
            if (sResult.Length > 0)
            {
                return sResult;
            }
            else
            {
                string sErrMsg = string.Empty;
                MRPProcess objBl = new MRPProcess();
                // Fallback when no next number came back: the numbering series from
                // MRPProcess.GetPOSeries is used instead, and the error text it fills in is not
                // checked.
                sResult = objBl.GetPOSeries(null, true, 0, iCompanyId, ref sErrMsg,0);
                return sResult;
            }
           
        }
    }
}
