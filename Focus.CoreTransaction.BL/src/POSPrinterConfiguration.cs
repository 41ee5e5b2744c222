/*
 * Reads and writes the POS printer setup for one company: a single header flag that applies to all
 * printers, plus one row per printer rule. Save first deletes the ids listed in a comma string,
 * then writes the header flag, then updates or inserts each rule. Get runs one four-result batch
 * and returns keyed lists for the UI. Each method gets its own Database from DatabaseWrapper for
 * the company, and no state is kept between calls. Errors never propagate: they come back through
 * the ref message, with false for the write methods and a partial or empty dictionary for Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public class POSPrinterConfiguration : IPOSPrinterConfiguration
    {
        /// <summary>
        /// Pass string.Empty, not null, in strDeletedRecords when nothing is to be deleted.
        /// PCHeader.lstPrinterConfig must be non-null, because the loop below walks it. Returns
        /// true when the last statement run reports a non-negative count. Statements are sent one
        /// at a time with no enclosing transaction, so an exception part-way leaves the earlier
        /// deletes and saves in place and returns false with the message.
        /// </summary>
        public bool SavePosPrinterConfiguration(PrinterConfigHeader PCHeader,string strDeletedRecords, ref string strErrorMsg,int iCompnayId)
        {


            try
            {
                List<PrinterConfig> lstPrinterConfig = new List<PrinterConfig>();
                lstPrinterConfig = PCHeader.lstPrinterConfig;
                Database db = null;
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompnayId, -1, false);
                string strQuery = string.Empty;
                int iResult = 0;

                using (DbConnection dbcon = db.CreateConnection())
                {

                    if (strDeletedRecords != string.Empty)
                    {
                        // Each comma-separated id is trimmed and parsed with Convert.ToInt32
                        // before the IN list is built. For example, " 4, 7" becomes "in (4,7)". A
                        // token that is not an integer, including one left empty by a trailing
                        // comma, throws a FormatException before any SQL runs, and the catch
                        // returns false.
                        strQuery = string.Format(@"delete from cCore_PrinterConfig where iPrinterConfigId in ({0})", string.Join(",", strDeletedRecords.Split(',').Select(strId => Convert.ToInt32(strId.Trim()))));
                         DbCommand dbComDelete = db.GetSqlStringCommand(strQuery);
                         dbComDelete.CommandType = CommandType.Text;
                         dbComDelete.CommandTimeout = 0;
                        
                        iResult = db.ExecuteNonQuery(dbComDelete);
                    }

                    strQuery = string.Empty;
                    // The header table is treated as holding a single row. If any rows exist,
                    // every row gets the new flag; otherwise exactly one row is inserted. The flag
                    // is written as the literal 1 or 0.
                    strQuery = string.Format(@"
                                             IF(SELECT COUNT(*) FROM cCore_PrinterConfigHeader)>0
                                             BEGIN
                                             Update cCore_PrinterConfigHeader set bConsAllItems={0}
                                             END
                                             ELSE
                                             BEGIN
                                             Insert into cCore_PrinterConfigHeader values({0})
                                             END ",Convert.ToBoolean(PCHeader.bConsAllItems)?1:0);

                    DbCommand dbComHeader = db.GetSqlStringCommand(strQuery);
                    dbComHeader.CommandType = CommandType.Text;
                    dbComHeader.CommandTimeout = 0;

                    iResult = db.ExecuteNonQuery(dbComHeader);


                    foreach (PrinterConfig objPC in lstPrinterConfig)
                    {
                        strQuery = string.Empty;
                        // A positive PrinterConfigId means the row already exists and is updated
                        // by id. Zero or a negative id is sent as an insert. The three printer
                        // names are bound through the @ parameters added below rather than through
                        // the format arguments. Status "Ok" is stored as 1; null or any other text
                        // is stored as 0. An order type of -1 is stored as NULL through the CASE
                        // expression, for example "Case when -1=-1 then null else -1 end".
                        if (objPC.PrinterConfigId > 0)
                        {
                            strQuery = string.Format(@"UPDATE cCore_PrinterConfig
                            SET iType ={1}, iRestMenuId ={2}, iSectionId ={3}, sPrinterName =@sPrinterName, 
                            sAltPrinterName =@sAltPrinterName,sDupPrinterName =@sDupPrinterName, iProductId ={6}, bStatus ={7},iLayoutId={8},iCounterId={9},iOrderType= Case when {10}=-1 then null else {10} end where iPrinterConfigId={0}", objPC.PrinterConfigId,
                            (short)objPC.PrinterTypeId,
                             objPC.CategoryId,
                             objPC.SectionId,
                              objPC.PrinterName == string.Empty ? string.Empty : objPC.PrinterName,
                              objPC.AltPrinterName == string.Empty ? string.Empty : objPC.AltPrinterName,
                             objPC.ItemId,
                             (objPC.PrinterStatus == null ? 0 : objPC.PrinterStatus == "Ok" ? 1 : 0),
                             objPC.TemplateId,
                             objPC.CounterId,
                             Convert.ToInt32((OrderType)(objPC.OrderType)),
                            objPC.DupPrinterName == string.Empty ? string.Empty : objPC.DupPrinterName
                            );
                        }
                        else
                        {
                            // Inserts the same columns and the same encodings as the update above
                            // (status 1/0, -1 stored as NULL). The key column is not listed, so
                            // the new row's id is not read back here.
                            strQuery = string.Format(@"INSERT INTO cCore_PrinterConfig
                            (iType, iRestMenuId, iSectionId, sPrinterName, sAltPrinterName, iProductId, bStatus,iLayoutId,iCounterId,iOrderType,sDupPrinterName)
                            VALUES({1},{2},{3},@sPrinterName,@sAltPrinterName,{6},{7},{8},{9}, Case when {10}=-1 then null else {10} end,@sDupPrinterName )", objPC.PrinterConfigId,
                            (short)objPC.PrinterTypeId,
                                 objPC.CategoryId,
                                 objPC.SectionId,
                                  objPC.PrinterName == string.Empty ? string.Empty : objPC.PrinterName,
                                  objPC.AltPrinterName == string.Empty ? string.Empty : objPC.AltPrinterName,
                                  objPC.ItemId,
                                  (objPC.PrinterStatus == null ? 0 : objPC.PrinterStatus == "Ok" ? 1 : 0),
                                  objPC.TemplateId,
                                  objPC.CounterId,
                                  Convert.ToInt32((OrderType)(objPC.OrderType)),
                                  objPC.DupPrinterName == string.Empty ? string.Empty : objPC.DupPrinterName
                                  );
                        }

                        DbCommand dbCom = db.GetSqlStringCommand(strQuery);
                        dbCom.CommandType = CommandType.Text;
                        dbCom.CommandTimeout = 0;
                        // A null name is stored as an empty string. This matches how Get reads
                        // names back through isnull(...,'').
                        db.AddInParameter(dbCom, "@sPrinterName", DbType.String, objPC.PrinterName ?? string.Empty);
                        db.AddInParameter(dbCom, "@sAltPrinterName", DbType.String, objPC.AltPrinterName ?? string.Empty);
                        db.AddInParameter(dbCom, "@sDupPrinterName", DbType.String, objPC.DupPrinterName ?? string.Empty);

                        iResult = db.ExecuteNonQuery(dbCom);
                    }
                }

                // iResult holds the count from the last ExecuteNonQuery only. That is the final
                // printer row when the list is non-empty, and otherwise the header statement.
                if (iResult >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true whenever the delete runs, including when no row has that id, since a count
        /// of 0 still passes the &gt;= 0 test. Exceptions are reported through strErrorMsg and a
        /// false result.
        /// </summary>
        public bool DeletePosPrinterConfiguration(int iPrinterConfigId, ref string strErrorMsg, int iCompnayId)
        {
            try
            {
                Database db = null;
                db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompnayId, -1, false);
                string strQuery = string.Empty;
                int iResult = 0;

                using (DbConnection dbcon = db.CreateConnection())
                {

                    strQuery = string.Format(@"delete from cCore_PrinterConfig where iPrinterConfigId in ({0})", iPrinterConfigId);
                    DbCommand dbCom = db.GetSqlStringCommand(strQuery);
                    dbCom.CommandType = CommandType.Text;
                    dbCom.CommandTimeout = 0;

                    iResult = db.ExecuteNonQuery(dbCom);
                }

                if (iResult >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns key 1 → PrinterConfigHeader with its lstPrinterConfig filled, key 2 →
        /// List&lt;RestMenu&gt; (the menu tree), and key 3 → List&lt;IdNamePair&gt; (the layouts).
        /// All three entries are added only after every result set is read, so any exception leaves
        /// the dictionary empty and only sets strErrorMsg.
        /// </summary>
        public Dictionary<int, object> GetPosPrinterConfiguration(ref string strErrorMsg, int iCompnayId)
        {
            PrinterConfigHeader objPHeader = new PrinterConfigHeader();
            List<PrinterConfig> lstPrinterConfig = null;

            string strQuery = string.Empty;

            // The batch returns result sets in this order: printer rows, header flag, menu tree,
            // then layouts for report 3331. The menu tree set is empty when no active template
            // exists. Placeholder 0 is the year id, which picks the
            // cCore_InvoiceLayout table for that year. The isnull defaults (0, '' and -1) let the
            // reader convert every column without DBNull checks.
            strQuery = string.Format(@"
            SELECT iPrinterConfigId, iType, PC.iRestMenuId, isnull(iSectionId,0) iSectionId, isnull(sPrinterName,'') sPrinterName,
            isnull(sAltPrinterName,'') sAltPrinterName,isnull(sDupPrinterName,'') sDupPrinterName, iProductId, bStatus,isnull(S.sName,'') as SectionName,
            isnull(P.sName,'') as ProductName,isnull(RM.sName,'') as Category,isnull(Temp.sLayout,'') as TemplateName,isnull(Temp.iLayoutId,0) as TemplateId,
            isnull(iCounterId,0) as CounterId,mPos_Counter.sName as CounterName,isnull(Cast(iOrderType as smallint),-1) as iOrderType
            FROM cCore_PrinterConfig PC 
            LEFT JOIN  (select * from mPos_Section where iStatus<>5) S on isnull(PC.iSectionId,0)=S.iMasterId
            LEFT join (select * from mCore_Product where iStatus<>5) P on PC.iProductId=P.iMasterId
            left join (select * from cPos_RestMenu where iStatus<>5) RM ON PC.iRestMenuId=RM.iRestMenuId 
            LEFT join cCore_InvoiceLayout_{0} Temp ON isnull(PC.iLayoutId,0)=Temp.iLayoutId 
            left join (select * from mPos_Counter where iStatus<>5) mPos_Counter on PC.iCounterId=mPos_Counter.iMasterId
	        order by iPrinterConfigId asc

            select bConsAllItems from cCore_PrinterConfigHeader

            Declare @Count int
            Set @Count=0

            
            select   @Count=Count(distinct cPos_Templates .iId)   from cPos_Templates inner join  cPos_RestMenuTemplate on cPos_Templates.iId  =cPos_RestMenuTemplate.iTemplateId 
            Inner Join cPos_RestMenu   on cPos_RestMenu.iMenuTemplateId   =cPos_RestMenuTemplate.iMenuTemplateId 
	        WHERE cPos_RestMenuTemplate.iStatus <>5

            if (@Count>0)
            Begin
            Create Table #Template (Id int identity (1,1) ,TemplateId int ,iMenuTemplateId int,TemplateName varchar(100))
            Create Table #RestMenu (iRestMenuId int,iMenuTemplateId int,bGroup bit,iParentId int, sName varchar(50),iType int ,iSequence int)

            Insert Into #Template
            select  Distinct cPos_Templates.iId,cPos_RestMenuTemplate.iMenuTemplateId,cPos_Templates.sName   
            from cPos_RestMenuTemplate 
            Inner Join cPos_Templates  on cPos_Templates.iId  =cPos_RestMenuTemplate.iTemplateId 
            Inner Join cPos_RestMenu   on cPos_RestMenu.iMenuTemplateId   =cPos_RestMenuTemplate.iMenuTemplateId 
            WHERE cPos_RestMenuTemplate.iStatus <>5

            declare @Loop int 
            set @Loop=1
            While ( @Loop<=@Count)
            Begin
            Declare @strTempName varchar(100),@TemplateId int,@MenuTemplateId int 
            select @TemplateId =TemplateId , @strTempName=TemplateName, @MenuTemplateId=iMenuTemplateId  from #Template where Id=@Loop

            Insert Into #RestMenu (iRestMenuId,iMenuTemplateId,bGroup,iParentId,sName, iType, iSequence) values (@TemplateId,@MenuTemplateId,1,0, @strTempName,0,0)
            Insert Into #RestMenu (iRestMenuId,iMenuTemplateId,bGroup,iParentId, sName, iType, iSequence) 
            select iRestMenuId, iMenuTemplateId,bGroup,Case when iParentId=0 then @TemplateId else iParentId end iParentId, 
                   Case when  bGroup =1 then ' ' else  '  ' end + sName sName, 
	               Case when  bGroup =1 then 1 else 2 end iType, iSequence  from cPos_RestMenu 
           where iMenuTemplateId=@MenuTemplateId AND cPos_RestMenu.iStatus <> 5

            set @Loop=@Loop+1
            End

            Select * from #RestMenu;
            drop table #RestMenu 
            drop table #Template
            End
            Else
            select iRestMenuId, iMenuTemplateId, bGroup, iParentId, sName, 0 iType, iSequence from cPos_RestMenu where 1=0

            select iLayoutId,sLayout from cCore_InvoiceLayout_{0} where iReportId =3331             
            ", Convert.ToString(FConvert.GetYearId(iCompnayId)));

            Dictionary<int, object> dictPC = new Dictionary<int, object>();
            
           
            try
            {
                 using (IDataReader rdr = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompnayId,-1,false).ExecuteReader(CommandType.Text, strQuery))
                
                {
                    
                    PrinterConfig objPC = null;
                    lstPrinterConfig = new List<PrinterConfig>();
                    while (rdr.Read())
                    {

                        objPC = new PrinterConfig();

                        objPC.PrinterConfigId = Convert.ToInt32(rdr["iPrinterConfigId"]);
                        objPC.TypeId = Convert.ToInt32(rdr["iType"]);
                        objPC.PrinterTypeId = (PrinterType)(Convert.ToInt32(rdr["iType"]));
                        // Maps the numeric type to a display label. For example, 0 gives "Bill", 3
                        // gives "Bill Settlement", and any value outside 0–3, such as 5, gives
                        // "New".
                        objPC.TypeItem = (objPC.TypeId == 0 ? "Bill" : objPC.TypeId == 1 ? "Order" : objPC.TypeId == 2 ? "Void" : objPC.TypeId == 3 ? "Bill Settlement" : "New");
                        objPC.CategoryId = Convert.ToInt32(rdr["iRestMenuId"]);
                        objPC.SectionId = Convert.ToInt32(rdr["iSectionId"]);
                        objPC.PrinterName = Convert.ToString(rdr["sPrinterName"]);
                        objPC.AltPrinterName = Convert.ToString(rdr["sAltPrinterName"]);
                        objPC.DupPrinterName = Convert.ToString(rdr["sDupPrinterName"]);
                        objPC.ItemId = Convert.ToInt32(rdr["iProductId"]);
                        // The "Ok"/"Fail" text round-trips with Save, which writes 1 only for
                        // "Ok".
                        objPC.PrinterStatus = Convert.ToBoolean(rdr["bStatus"]) ? "Ok" : "Fail";
                        objPC.ItemName = Convert.ToString(rdr["ProductName"]);
                        objPC.SectionName = Convert.ToString(rdr["SectionName"]);
                        objPC.CategoryName = Convert.ToString(rdr["Category"]);
                        objPC.TemplateId = Convert.ToInt32(rdr["TemplateId"]);
                        objPC.TemplateName = Convert.ToString(rdr["TemplateName"]);
                        objPC.OrderType = Convert.ToInt32(rdr["iOrderType"]);
                        // iOrderType is -1 when the column is NULL. The enum cast gives the member
                        // name, or the digits such as "-1" when no member has that value.
                        objPC.OrderName = Convert.ToString((OrderType)(Convert.ToInt32(rdr["iOrderType"])));
                        objPC.ButtonText = "Test";
                        objPC.CounterId = Convert.ToInt32(rdr["CounterId"]);
                        // CounterName is not wrapped in isnull in the query; Convert.ToString
                        // turns a DBNull into an empty string.
                        objPC.CounterName = Convert.ToString(rdr["CounterName"]);
                        lstPrinterConfig.Add(objPC);
                    }
                    // If the header table has several rows, the loop keeps the last row's flag. A
                    // DBNull flag reads as false.
                    if (rdr.NextResult())
                    {
                        while (rdr.Read())
                        {
                            objPHeader.bConsAllItems = Convert.ToBoolean(rdr["bConsAllItems"] != DBNull.Value?rdr["bConsAllItems"]:false);
                            
                        }
                    }

                    // The lists start empty, so keys 2 and 3 still hold empty lists when a result
                    // set is missing or has no rows.
                    List<RestMenu> lstRM = new List<RestMenu>();
                    RestMenu objRM = null;
                    
                    if (rdr.NextResult())
                    {
                        

                        // Rows arrive in the tree shape the batch builds. Each template root has
                        // iParentId 0 and iType 0. Top-level menu rows point at their template id.
                        // Groups have iType 1 and a one-space name prefix; items have iType 2 and
                        // a two-space prefix.
                        lstRM = new List<RestMenu>();
                        while (rdr.Read())
                        {
                            objRM = new RestMenu();
                            objRM.RestMenuId = Convert.ToInt32(rdr["iRestMenuId"] != DBNull.Value ? rdr["iRestMenuId"] : 0);
                            objRM.MenuTemplatId = Convert.ToInt32(rdr["iMenuTemplateId"] != DBNull.Value ? rdr["iMenuTemplateId"] : 0);
                            objRM.Group = Convert.ToBoolean(rdr["bGroup"] != DBNull.Value ? rdr["bGroup"] : 0);
                            objRM.ParentId = Convert.ToInt32(rdr["iParentId"] != DBNull.Value ? rdr["iParentId"] : 0);
                            objRM.Name = Convert.ToString(rdr["sName"] != DBNull.Value ? rdr["sName"] : 0);
                            objRM.Type = Convert.ToInt32(rdr["iType"] != DBNull.Value ? rdr["iType"] : 0);
                            objRM.Sequence = Convert.ToInt32(rdr["iSequence"] != DBNull.Value ? rdr["iSequence"] : 0);
                            lstRM.Add(objRM);
                        }
                    }
                    List<IdNamePair> lstId = new List<IdNamePair>();
                    IdNamePair objId = null;

                    if (rdr.NextResult())
                    {

                        lstId = new List<IdNamePair>();
                        while (rdr.Read())
                        {
                            objId = new IdNamePair();
                            objId.ID = Convert.ToInt32(rdr["iLayoutId"] != DBNull.Value ? rdr["iLayoutId"] : 0);
                            objId.Name = Convert.ToString(rdr["sLayout"] != DBNull.Value ? rdr["sLayout"] : "");
                            lstId.Add(objId);
                        }
                    }
                    // The reader is closed before the dictionary is filled; the enclosing using
                    // disposes it again harmlessly.
                    rdr.Close();
                    rdr.Dispose();

                    objPHeader.lstPrinterConfig = lstPrinterConfig;
                    // Callers look up entries by these fixed integer keys, not by type.
                    dictPC.Add(1, objPHeader);
                    dictPC.Add(2, lstRM);
                    dictPC.Add(3, lstId);
                }
            }
            catch (Exception exc)
            {
                strErrorMsg = exc.Message;
            }

            return dictPC;
          
        }
    }
}
