/*
 * Copies one year's transaction-side data from the old company database, whose name is built from
 * the company code, into year-suffixed tables of the database behind m_F8db. It carries over link
 * field maps, extra-field rows, batches, serial numbers, link rows and bill references. Each
 * method formats the year id and the bracketed old database name into one T-SQL batch and runs it
 * through m_F8db with no timeout. On any exception it writes to MigrationLog.txt when bWriteLog is
 * set, instead of throwing. The link methods read paths from vmCore_Links, and
 * MigrateTransactionLinks also reads the new year's tCore_Header, tCore_Data and tCore_Indta, so
 * those need their rows first.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.BL;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        #region Migrate Link Map Fields

        /// <summary>
        /// Builds the field map for every link path in vmCore_Links for the year. Each path gets a
        /// fixed (4, 4) pair, then one pair for each field whose name is the same on the base and
        /// the link voucher type.
        /// </summary>
        private void MigrateLinkMapFields(int iYearId)
        {
            // The whole batch runs on the server in one round trip. A table variable numbers each
            // link path from 1, and the loop takes one path per pass by that number, so the
            // @@ROWCOUNT read right after the insert fixes the loop bound. Rows are only appended,
            // and nothing in the batch removes earlier map rows for a path. If a name appears
            // twice on one side, the join pairs each copy with each match on the other side, so
            // two base fields named X and one link field named X give two rows.
            try
            {
                // Field ids are tagged by where they sit. Voucher fields get 0x04000000 for header
                // and 0x01000000 for body. Screen fields get 0x08000000 for footer and 0x02000000
                // otherwise. For example, header field 5 becomes 0x04000005. Both sides of a join
                // are tagged the same way, so a header field is mapped only to the header field
                // with the same name.
                string strSql = string.Format(@"Declare @Table table (id int identity(1,1), iBaseVoucherType int, iLinkVoucherType int, iLinkPathId int)
                                                declare @iBaseVoucherType int
                                                declare @iLinkVoucherType int 
                                                declare @iLinkPathId int
                                                declare @iLoop int=1
                                                declare @iRowCount int=0
                                                insert into @Table (iBaseVoucherType , iLinkVoucherType , iLinkPathId )
                                                select BaseVoucherId, LinkVoucherId, iLinkPathId from vmCore_Links_{0} 
                                                set @iRowCount=@@ROWCOUNT
                                                while @iLoop<=@iRowCount
                                                begin
	                                                Select @iBaseVoucherType=iBaseVoucherType, @iLinkVoucherType=iLinkVoucherType, @iLinkPathId=iLinkPathId from @Table where id = @iLoop

	                                                insert into mCore_MapLinkFields_{0}(iLinkPathId,iBaseFieldId,iLinkFieldId)
	                                                select @iLinkPathId iLinkPathId, 4, 4
	                                                union all
	                                                select @iLinkPathId iLinkPathId,a.iFieldId, b.iFieldId from
	                                                (
		                                                select sFieldName, iFieldId | case when bHeader = 1 then 0x04000000 else 0x01000000 end iFieldId  from cCore_VoucherFields_{0} where iVoucherType = @iBaseVoucherType
	                                                ) a
	                                                join
	                                                (
		                                                select sFieldName, iFieldId | case when bHeader = 1 then 0x04000000 else 0x01000000 end iFieldId from cCore_VoucherFields_{0} where iVoucherType = @iLinkVoucherType
	                                                )b on a.sFieldName = b.sFieldName

	                                                union all
	                                                select @iLinkPathId iLinkPathId,a.iFieldId, b.iFieldId from
	                                                (
		                                                select sCaption sFieldName, a.iFieldId | case when bFooter = 1 then 0X08000000 else 0x02000000 end iFieldId  from cCore_VoucherScreenFields_{0} a join cCore_Fields b on a.iUniqueId = b.iFieldId where iVoucherType = @iBaseVoucherType
	                                                ) a
	                                                join
	                                                (
		                                                select sCaption sFieldName, a.iFieldId | case when bFooter = 1 then 0X08000000 else 0x02000000 end iFieldId from cCore_VoucherScreenFields_{0} a join cCore_Fields b on a.iUniqueId = b.iFieldId where iVoucherType = @iLinkVoucherType
	                                                )b on a.sFieldName = b.sFieldName

                                                set @iLoop=@iLoop+1
                                                end
", iYearId);
                DbCommand dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                // The SQL carries no parameters, because the year id is formatted straight into
                // table names and T-SQL cannot take a table name from a parameter.
                dbCommand = m_F8db.GetSqlStringCommand(strSql.ToString());

                // A timeout of 0 lets the batch run as long as it needs, because it loops over
                // every link path in one call.
                dbCommand.CommandTimeout = 0;
                // The returned row count is not used, so the caller cannot tell how many map rows
                // were written. Only the log, when enabled, shows that the step failed.
                m_F8db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                // Errors are swallowed so the rest of the migration can go on. They are recorded
                // only when bWriteLog is set. Otherwise a failed step leaves no trace, and any
                // rows it already inserted stay in place.
                if (bWriteLog == true)
                    Common.DataStructs.FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLinkMapFields", ex.ToString()));
            }

        }

        #endregion Migrate Link Map Fields

        #region Migrate Transactions Data Extra

        /// <summary>
        /// Copies each old voucher type's extra-field table into
        /// tCore_Data&lt;VoucherType&gt;_&lt;year&gt;, keyed by body id. Only voucher types that
        /// have data rows with ExtraOff &gt; 0 are visited.
        /// </summary>
        private void MigrateTransactionDataExtra(int iYearId, string strF7CompanyCode)
        {
            // For each voucher type found, the batch reads the column list of that type's extra
            // table from the old database's INFORMATION_SCHEMA. It uses that one list for both the
            // insert and the select, so the new tCore_Data table needs a column of the same name
            // for each old column, except that ChequeNoYH lands in sChequeNo. The list starts with
            // a comma, so 'BodyId' plus ',A,B' gives 'BodyId,A,B'. Columns extraid and imageyh are
            // left out whatever their case, because LOWER is applied before the NOT IN test.
            try
            {
                // The old company database is named "Focus5" plus the code, wrapped in brackets.
                // Any ']' is doubled so the name stays one quoted identifier.
                string strF7CompanyName = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // The extra table name is 'u' plus four hex digits of (ExtraNo-1)+0x210. The
                // substring from position 3 drops the "0x" prefix. For example, ExtraNo 1 gives
                // 0x0210, so the table is u0210; ExtraNo 3 gives u0212.
                string strSql = string.Format(@"declare @iRowCount int=0
                                declare @iLoop int=1
                                declare @VoucherType smallint=0
                                declare @sTable varchar(20)=''

                                Create Table #Data (Id int identity(1,1), VoucherType smallint, sTable varchar(20))
                                insert into #Data (VoucherType , sTable )
                                SELECT Distinct vt.VoucherType,  'u'+substring(sys.fn_varbintohexstr( CONVERT(VARBINARY(2), (ExtraNo-1)+0x210) ), 3,4)  from {1}..Data d
                                inner join {1}..vtypes vt on vt.VoucherType=d.VoucherType
                                WHERE ExtraOff > 0 
                                Set @iRowCount=@@rowcount
                                declare @ColList varchar(max)=''
                                declare @Query varchar(max)
                                while @iLoop <= @iRowCount
                                begin   
	                                Select @VoucherType=VoucherType , @sTable=sTable from #Data where id=@iLoop
                                SET @ColList = ''
	                                    set @Query=''
	                                        SELECT @ColList = @ColList +','+ COLUMN_NAME FROM {1}.INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @sTable AND LOWER(COLUMN_NAME) NOT IN ('extraid', 'imageyh') 
	                                        --print @ColList 
	                                        --set @ColList=substring(@ColList,1,len(@ColList)-2)
	                                        SET @Query = 'select  BodyId' + @ColList + ' from {2}..Data INNER JOIN {2}..' + @sTable + ' ON {2}..' + @sTable + '.ExtraId = {2}..Data.ExtraOff where VoucherType='+ CAST(@VoucherType AS varchar (10)) 
	                                        SET @Query = 'INSERT INTO tCore_Data'+ CAST(@VoucherType AS varchar(10)) + '_{0}(iBodyId ' + replace(@ColList,'ChequeNoYH','sChequeNo') + ') ' + @Query
                                	    print @Query
	                                        exec( @Query)
                                Set @iLoop=@iLoop+1
                                end", iYearId, strF7CompanyName, strF7CompanyName.Replace("'", "''"));
                DbCommand dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                // The third format argument is the bracketed name with each single quote doubled,
                // because inside the batch it is written into the string literals that build
                // @Query. The second argument is used directly as code in the static part of the
                // batch.
                dbCommand = m_F8db.GetSqlStringCommand(strSql.ToString());

                // No timeout, because the batch runs one dynamic insert for every voucher type
                // with extra data.
                dbCommand.CommandTimeout = 0;
                // The print statements inside the batch produce messages that ExecuteNonQuery does
                // not return. Only an error reaches this code, as the exception handled below.
                m_F8db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                // The log line holds the method name and ex.ToString(), which carries the server's
                // error text, but not the voucher type or table that was being copied.
                if (bWriteLog == true)
                    Common.DataStructs.FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionDataExtra", ex.ToString()));
            }

        }

        #endregion Migrate Transaction Data Extra

        #region Batch Details

        /// <summary>
        /// Copies batch rows for the year's inward and outward lines. Outward lines (Quantity &lt;
        /// 0) have no batch id of their own and take the TransactionID of an inward line with the
        /// same BatchNo.
        /// </summary>
        private void MigrateTransactionBatch(int iYearId, string strF7CompanyCode)
        {
            try
            {
                // The bracketed name is the database part of every old table and of
                // convertfocusdate, so the old database must be reachable by three-part names from
                // m_F8db's connection.
                string strF7CompanyName = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // Dates are packed as year * 65536 | month * 256 | day. This reads the converted
                // date as dd?mm?yyyy: positions 1-2, 4-5 and 7-10. For example, 21/03/2015 gives
                // 132055040 | 768 | 21 = 132055829. A stored 0 stays 0 instead of being converted.
                string strSql = string.Format(@"INSERT INTO tCore_Batch_{0}(iBatchId,iBodyId,sBatchNo,iExpiryDate,iMfDate,fRate,fValue1,fValue2)
                                    SELECT D.TransactionID iBatchId, D.BodyId iBodyId, B.BatchNo BatchNo, 
                                    CASE B.Expiry WHEN 0 THEN 0 ELSE 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.Expiry),7,4) * 65536 |  SUBSTRING({1}.dbo.convertfocusdate(B.Expiry),4,2) * 256 | 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.Expiry),1,2) END iMfDate, 
                                    CASE B.MfDate WHEN 0 THEN 0 ELSE 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.MfDate),7,4) * 65536 |  SUBSTRING({1}.dbo.convertfocusdate(B.MfDate),4,2) * 256 | 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.MfDate),1,2) END iExpiryDate, 
                                    0 fRate, 0 fValue1, 0 fValue2
                                    FROM {1}..batch B
                                    INNER JOIN {1}..indta I on I.SalesId = B.SalesId 
                                    INNER JOIN {1}..Data D on D.Salesoff = I.SalesId
                                    WHERE I.Quantity > 0

                                    INSERT INTO tCore_Batch_{0}(iBatchId,iBodyId,sBatchNo,iExpiryDate,iMfDate,fRate,fValue1,fValue2)
                                    SELECT B2.TransactionID iBatchId, D.BodyId iBodyId, B.BatchNo BatchNo, 
                                    CASE B.Expiry WHEN 0 THEN 0 ELSE 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.Expiry),7,4) * 65536 |  SUBSTRING({1}.dbo.convertfocusdate(B.Expiry),4,2) * 256 | 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.Expiry),1,2) END iMfDate, 
                                    CASE B.MfDate WHEN 0 THEN 0 ELSE 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.MfDate),7,4) * 65536 |  SUBSTRING({1}.dbo.convertfocusdate(B.MfDate),4,2) * 256 | 
                                    SUBSTRING({1}.dbo.convertfocusdate(B.MfDate),1,2) END iExpiryDate, 
                                    0 fRate, 0 fValue1, 0 fValue2 
                                    FROM {1}..batch B
                                    INNER JOIN {1}..indta I on I.SalesId = B.SalesId 
                                    INNER JOIN {1}..Data D on D.Salesoff = I.SalesId
                                    INNER JOIN (SELECT MIN(D.TransactionID) TransactionID, B.BatchNo FROM {1}..batch B
                                                INNER JOIN {1}..indta I on I.SalesId = B.SalesId 
                                                INNER JOIN {1}..Data D on D.Salesoff = I.SalesId
                                                WHERE I.Quantity > 0 GROUP BY B.BatchNo) B2 on B2.BatchNo = B.BatchNo
                                    WHERE I.Quantity < 0", iYearId, strF7CompanyName);

                DbCommand dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                dbCommand = m_F8db.GetSqlStringCommand(strSql.ToString());

                // No timeout, because the batch and indta joins run over the whole old company
                // database.
                dbCommand.CommandTimeout = 0;
                // Both inserts go in one call. If the second fails after the first has finished,
                // the inward rows stay in tCore_Batch and the method still returns normally.
                m_F8db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                // As in the other steps, the caller gets no signal of a failure here. The log is
                // the only record, and only when bWriteLog is set.
                if (bWriteLog == true)
                    Common.DataStructs.FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionBatch", ex.ToString()));
            }
        }


        #endregion Migrate Transaction Batch

        #region RMA Details

        /// <summary>
        /// Copies serial numbers. Only data rows whose RMAId matches a row in rma are carried over.
        /// </summary>
        private void MigrateTransactionRMA(int iYearId, string strF7CompanyCode)
        {
            // A single insert joins rma to data on RMAId, so each serial row of a line becomes its
            // own tCore_Rma row under that line's BodyId. A line with three serial rows gives
            // three rows, and a line with no match gives none.
            try
            {
                string strF7CompanyName = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // Nothing is deleted first, so running this step twice for the same year adds each
                // serial number again.
                string strSql = string.Format(@"insert into tCore_Rma_{0}(iBodyId,sRmaNo)
                                                    select BodyId iBodyId,  SerialNo sRmaNo
                                                    from {1}..rma rma
                                                    inner join {1}..data data on rma.RMAId=data.RMAId", iYearId, strF7CompanyName);

                DbCommand dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                dbCommand = m_F8db.GetSqlStringCommand(strSql.ToString());

                // A timeout of 0 removes the client-side limit, so a large rma table can take as
                // long as the server needs.
                dbCommand.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                // The error text goes to the shared MigrationLog.txt with the method name, so
                // entries from every step sit together in one file.
                if (bWriteLog == true)
                    Common.DataStructs.FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionRMA", ex.ToString()));
            }
        }

        #endregion RMA Details

        #region Links Tabele Population

        /// <summary>
        /// Rebuilds tCore_Links for the year. Existing rows are deleted first so a rerun does not
        /// add duplicates. Base rows (bBase 1) come from the new year's tables. Linked rows (bBase
        /// 0) are read from the old company's Data Links0..Links3 slots.
        /// </summary>
        private void MigrateTransactionLinks(int iYearId, string strF7CompanyCode)
        {
            // The batch has three phases. First, for each link path it writes one base row per
            // line of the base voucher type in the new tables, with iRefId and iTransactionId both
            // set to the line's own id. Second, for each path it finds old lines of the link
            // voucher type whose Links0, Links1, Links2 or Links3 equals a nonzero link slot of a
            // base-type line with the same ProductCode. It stages those lines in #Links with the
            // base line's TransactionID as iRefId. Last, the staged rows are copied with DISTINCT,
            // so a pair found through more than one slot is stored once.
            try
            {
                string strF7CompanyName = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // iLinkValue chooses what is carried as the link value. 0 is the original amount,
                // 1 is gross, 2 is Amount2, and 3 is the quantity. Any other value leaves fValue
                // null. Values are stored as absolute values, so returns and reversals count as
                // positive.
                string strSql = string.Format(@"delete from tCore_Links_{0} 

                                                    Declare @Table table (id int identity(1,1), iBaseVoucherType int,iLinkVoucherType int, iLinkValue int, iLinkPathId bigint)
                                                    declare @iBaseVoucherType int
                                                    declare @iLinkValue int 
                                                    declare @iLinkVoucherType int
                                                    declare @iLinkPathId bigint
                                                    declare @iLoop int=1
                                                    declare @iRowCount int=0
                                                    insert into @Table (iBaseVoucherType , iLinkVoucherType ,iLinkValue, iLinkPathId )
                                                    select BaseVoucherId,LinkVoucherId, iLinkValue, iLinkPathId from vmCore_Links_{0} 
                                                    order by BaseVoucherId
                                                    set @iRowCount=@@ROWCOUNT
                                                    while @iLoop<=@iRowCount
                                                    begin
	                                                    set @iBaseVoucherType =0
	                                                    set @iLinkValue =0
	                                                    set  @iLinkVoucherType =0
	                                                    set @iLinkPathId =0

	                                                    Select @iBaseVoucherType=iBaseVoucherType,@iLinkValue=iLinkValue, @iLinkPathId=iLinkPathId from @Table where id = @iLoop
	                                                    INSERT INTO tCore_Links_{0}(iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed)
	                                                    Select D.iTransactionId iRefId, D.iTransactionId, @iLinkPathId iLinkId, 1 bBase, 
	                                                    abs(CASE @iLinkValue WHEN 0 THEN D.mOriginalAmount WHEN 1 THEN I.mGross WHEN 2 THEN D.mAmount2 WHEN 3 THEN I.fQuantityInBase END) fValue, 0 bClosed
	                                                    from tCore_Header_{0} h
	                                                    inner join tCore_Data_{0} d on h.iHeaderId= d.iHeaderId
	                                                    left join tCore_Indta_{0} i on d.iBodyId= i.iBodyId
	                                                    where iType=0 and iVoucherType=@iBaseVoucherType
                                                    set @iLoop=@iLoop+1
                                                    end

                                                    set @iRowCount=0
                                                    insert into @Table (iBaseVoucherType , iLinkVoucherType ,iLinkValue, iLinkPathId )
                                                    select BaseVoucherId,LinkVoucherId, iLinkValue, iLinkPathId from vmCore_Links_{0} 
                                                    order by BaseVoucherId
                                                    set @iRowCount=@@ROWCOUNT
                                                    create table #Links (iRefId	bigint,iTransactionId	bigint,iLinkId	int,bBase	bit,fValue	float,bClosed	bit)
	
                                                     --Select * from vmCore_Links_{0} 
                                                    set @iLoop=1
                                                    while @iLoop<=@iRowCount
                                                    begin
	                                                    set @iBaseVoucherType =0
	                                                    set @iLinkValue =0
	                                                    set  @iLinkVoucherType =0
	                                                    set @iLinkPathId =0
	                                                    Select @iBaseVoucherType=iBaseVoucherType,@iLinkValue=iLinkValue,@iLinkVoucherType=iLinkVoucherType, @iLinkPathId=iLinkPathId from @Table where id = @iLoop
	                                                    INSERT INTO #Links(iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed)
	                                                    Select Base.TransactionID iRefId, d.TransactionId, @iLinkPathId iLinkPathId, 0 bBase, 
	                                                    CASE @iLinkValue WHEN 0 THEN abs(d.OriginalAmount) WHEN 1 THEN abs(I.Gross) WHEN 2 THEN abs(D.Amount2) WHEN 3 THEN abs(I.Qty2) END fValue, 0 bClosed
	                                                    from {1}..Header h
	                                                    inner join {1}..Data d on h.HeaderId= d.HeaderOff
	                                                    inner join 
	                                                    (
		                                                    Select distinct TransactionID,iLinkId,ProductCode from
		                                                    (
			                                                    Select TransactionID, Links0 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links0<>0
			                                                    union all
			                                                    Select TransactionID, Links1 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links1<>0
			                                                    union all
			                                                    Select TransactionID, Links2 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links2<>0
			                                                    union all
			                                                    Select TransactionID, Links3 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links3<>0
		                                                    ) Query
	                                                    ) Base on d.VoucherType=@iLinkVoucherType and d.Links0	=iLinkId and d.ProductCode= Base.ProductCode
	                                                    left join {1}..Indta I on d.SalesOff= I.SalesId

                                                      INSERT INTO #Links(iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed)
	                                                    Select Base.TransactionID iRefId, d.TransactionId, @iLinkPathId iLinkPathId, 0 bBase, 
	                                                    CASE @iLinkValue WHEN 0 THEN abs(d.OriginalAmount) WHEN 1 THEN abs(I.Gross) WHEN 2 THEN abs(D.Amount2) WHEN 3 THEN abs(I.Qty2) END fValue, 0 bClosed
	                                                    from {1}..Header h
	                                                    inner join {1}..Data d on h.HeaderId= d.HeaderOff
	                                                    inner join 
	                                                    (
		                                                    Select distinct TransactionID,iLinkId,ProductCode from
		                                                    (
			                                                    Select TransactionID, Links0 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links0<>0
			                                                    union all
			                                                    Select TransactionID, Links1 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links1<>0
			                                                    union all
			                                                    Select TransactionID, Links2 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links2<>0
			                                                    union all
			                                                    Select TransactionID, Links3 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links3<>0
		                                                    ) Query
	                                                    ) Base on d.VoucherType=@iLinkVoucherType and d.Links1	=iLinkId and d.ProductCode= Base.ProductCode
	                                                    left join {1}..Indta I on d.SalesOff= I.SalesId


                                                     INSERT INTO #Links(iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed)
	                                                    Select Base.TransactionID iRefId, d.TransactionId, @iLinkPathId iLinkPathId, 0 bBase, 
	                                                    CASE @iLinkValue WHEN 0 THEN abs(d.OriginalAmount) WHEN 1 THEN abs(I.Gross) WHEN 2 THEN abs(D.Amount2) WHEN 3 THEN abs(I.Qty2) END fValue, 0 bClosed
	                                                    from {1}..Header h
	                                                    inner join {1}..Data d on h.HeaderId= d.HeaderOff
	                                                    inner join 
	                                                    (
		                                                    Select distinct TransactionID,iLinkId,ProductCode from
		                                                    (
			                                                    Select TransactionID, Links0 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links0<>0
			                                                    union all
			                                                    Select TransactionID, Links1 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links1<>0
			                                                    union all
			                                                    Select TransactionID, Links2 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links2<>0
			                                                    union all
			                                                    Select TransactionID, Links3 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links3<>0
		                                                    ) Query
	                                                    ) Base on d.VoucherType=@iLinkVoucherType and d.Links2	=iLinkId and d.ProductCode= Base.ProductCode
	                                                    left join {1}..Indta I on d.SalesOff= I.SalesId

	                                                    INSERT INTO #Links(iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed)
	                                                    Select Base.TransactionID iRefId, d.TransactionId, @iLinkPathId iLinkPathId, 0 bBase, 
	                                                    CASE @iLinkValue WHEN 0 THEN abs(d.OriginalAmount) WHEN 1 THEN abs(I.Gross) WHEN 2 THEN abs(D.Amount2) WHEN 3 THEN abs(I.Qty2) END fValue, 0 bClosed
	                                                    from {1}..Header h
	                                                    inner join {1}..Data d on h.HeaderId= d.HeaderOff
	                                                    inner join 
	                                                    (
		                                                    Select distinct TransactionID,iLinkId,ProductCode from
		                                                    (
			                                                    Select TransactionID, Links0 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links0<>0
			                                                    union all
			                                                    Select TransactionID, Links1 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links1<>0
			                                                    union all
			                                                    Select TransactionID, Links2 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links2<>0
			                                                    union all
			                                                    Select TransactionID, Links3 iLinkId, ProductCode from {1}..data d where VoucherType=@iBaseVoucherType and Links3<>0
		                                                    ) Query
	                                                    ) Base on d.VoucherType=@iLinkVoucherType and d.Links3	=iLinkId and d.ProductCode= Base.ProductCode
	                                                    left join {1}..Indta I on d.SalesOff= I.SalesId

                                                      set @iLoop=@iLoop+1

                                                    end

                                                    INSERT INTO tCore_Links_{0}(iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed)
                                                    Select distinct iRefId, iTransactionId , iLinkId , bBase , fValue , bClosed from #Links", iYearId, strF7CompanyName);

                DbCommand dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                // Because the batch begins with the delete, a failure after it leaves the year's
                // tCore_Links empty or partly rebuilt until the step is run again.
                dbCommand = m_F8db.GetSqlStringCommand(strSql.ToString());

                // No timeout, because the batch loops over every link path and runs four joins for
                // each one.
                dbCommand.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                // When bWriteLog is off, a failed rebuild leaves no record, even one that has
                // already run the delete.
                if (bWriteLog == true)
                    Common.DataStructs.FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateTransactionLinks", ex.ToString()));
            }
        }


        #endregion Links Table Population

        #region Billwise Adjustment


        /// <summary>
        /// Carries old bill-by-bill references into tCore_Refrn. bMaintainInForeign chooses between
        /// the two currency treatments.
        /// </summary>
        private void MigrateBillAdjustment(int iYearId, int LocationId, bool bMaintainInForeign, string strF7CompanyCode)
        {
            // Both branches insert one tCore_Refrn row per old Refrn row joined to its data line
            // through BillWiseOff, and take the reference id and type from a.Ref. Except for the
            // one Ref value the CASE keeps whole, Ref is masked with 0x7ffffff and then 1 is
            // added, so Ref 5 gives iRef 6. iRefType is 2 for Ref 0 or above, 1 for that kept
            // value, and 0 for other negative values. Rows are ordered by masked Ref, then by a
            // rank that puts other negatives first, non-negatives next and the kept value last.
            try
            {
                // The old currency number is read from the data line's flags as (flags / 4) &
                // 0x7f, and any result above 16 becomes 0 before the CurrMap lookup by Focus7Id.
                // For example, flags 12 gives 3, and flags 100 gives 25, which becomes 0. The
                // CurrMap joins are inner, so a line whose currency number has no CurrMap row is
                // not carried over.
                string strF7CompanyName = "[" + ("Focus5" + strF7CompanyCode).Replace("]", "]]") + "]";

                // With a foreign currency, the base amount depends on the sign of the rate. A
                // negative rate multiplies by its absolute value, and a positive rate divides. A
                // rate of 0 is treated as 1. For example, Amount 100 with rate 4 gives 25, and
                // with rate -4 gives 400.
                string strSql = string.Format(@"declare @iYearId int={0}
                            declare @LocationId int ={1}
                            declare @bMaintainInForeign bit={2}
                            if @bMaintainInForeign=1
                            begin
                                Insert into tCore_Refrn_{0}(iBodyId,iRef,iCode,iDep,mAmount,mBaseAmount,mExchangeDiff,iDueDate,sNarration,iRefType,iAccount,iProduct,iMasterTypeId,iCurrencyId,mConversionRate,iLocalCurrencyId,mLocalConversionRate,mLocalAmount,mLocalExchangeDiff,mNativeCurrency,iFlag)
                                select 
                                b.BodyId, 
                                isnull(isnull(CASE WHEN a.Ref!=-1610612737 THEN a.Ref&0x7ffffff ELSE a.Ref END,0)+1,cast( @iYearId * power (cast(2 as bigint) , 48)|@LocationId * power (cast(2 as bigint) , 32)|1 as BigINT)) iRef,
                                b.bookno iCode,a.Dep iDep,
                                a.Amount,case when b.ExchgRate<0 then a.Amount*abs(case when b.ExchgRate=0 then 1 else b.ExchgRate end) else a.Amount/abs(case when b.ExchgRate=0 then 1 else b.ExchgRate end) end  BaseAmount, 0 as mExchangeDiff, 
                                dbo.DateToInt({3}.dbo.ConvertFocusDate(a.duedate)) iDueDate, '' sNarration,
                                case when a.Ref<0 then case when a.Ref=-1610612737 then 1 else 0 end else 2 end iRefType,0 iAccount, 0 iProduct, null iMasterType, CurrMap.Focus8Id iCurrencyId,case when b.ExchgRate=0 then 1 else b.ExchgRate end,
                                0 iLocalCurrencyId,0 mLocalConversionRate,0 mLocalAmount,0 mLocalExchangeDiff,a.Amount mNativeCurrency,0 iFlag
                                from {3}..Refrn a 		
                                join {3}..data b on a.RefId=(b.BillWiseOff) 		
                                join {3}..vtypes v on v.VoucherType= b.VoucherType 
                                join CurrMap on CurrMap.Focus7Id=Case when (flags/4&0x7f)>16 then 0 else (flags/4&0x7f) end
                                and CASE WHEN a.Ref!=-1610612737 THEN a.Ref&0x7ffffff ELSE a.Ref END in 
                                (Select CASE WHEN Refrn.Ref!=-1610612737 THEN Refrn.Ref&0x7ffffff ELSE Refrn.Ref END from {3}..Refrn  Refrn
                                where ( (case when Refrn.Ref<0 then case when Refrn.Ref=-1610612737 then 2 else 0 end else 1 end =0 )))
                                order by (Ref&0x7fffffff),case when a.Ref<0 then case when a.Ref=-1610612737 then 2 else 0 end else 1 end 
                                
                            end
                            else if @bMaintainInForeign=0
                            begin
                                Insert into tCore_Refrn_{0}(iBodyId,iRef,iCode,iDep,mAmount,mBaseAmount,mExchangeDiff,iDueDate,sNarration,iRefType,iAccount,iProduct,iMasterTypeId,iCurrencyId,mConversionRate,iLocalCurrencyId,mLocalConversionRate,mLocalAmount,mLocalExchangeDiff,mNativeCurrency,iFlag)
                                select 
                                b.BodyId, 
                                isnull(isnull(CASE WHEN a.Ref!=-1610612737 THEN a.Ref&0x7ffffff ELSE a.Ref END,0)+1,cast( @iYearId * power (cast(2 as bigint) , 48)|@LocationId * power (cast(2 as bigint) , 32)|1 as BigINT)) iRef,
                                b.bookno iCode,a.Dep iDep,
                                a.Amount,a.Amount BaseAmount, 0 as mExchangeDiff, dbo.DateToInt({3}.dbo.ConvertFocusDate(a.duedate)) iDueDate, '' sNarration,
                                case when a.Ref<0 then case when a.Ref=-1610612737 then 1 else 0 end else 2 end iRefType,0 iAccount, 0 iProduct, null iMasterType, 
                                case case when a.Ref<0 then case when a.Ref=-1610612737 then 1 else 0 end else 2 end when 0 then CurrMap.Focus8Id else BaseCurr.Focus8Id end iCurrencyId,case when b.ExchgRate=0 then 1 else b.ExchgRate end,0 iLocalCurrencyId,0 mLocalConversionRate,0 mLocalAmount,0 mLocalExchangeDiff,
                                a.Amount mNativeCurrency,0 iFlag
                                from {3}..Refrn a 		
                                join {3}..data b on a.RefId=(b.BillWiseOff) 		
                                join {3}..vtypes v on v.VoucherType= b.VoucherType 
                                join CurrMap on CurrMap.Focus7Id=0
                                join CurrMap BaseCurr on BaseCurr.Focus7Id=Case when (b.flags/4&0x7f)>16 then 0 else (b.flags/4&0x7f) end
                                order by (Ref&0x7fffffff),case when a.Ref<0 then case when a.Ref=-1610612737 then 2 else 0 end else 1 end 
                            end", iYearId, LocationId, bMaintainInForeign==true ? 1 : 0, strF7CompanyName);

                // In the foreign branch, mConversionRate is the line's rate with 0 stored as 1.
                // That branch's join also keeps only references whose masked Ref equals the masked
                // Ref of some negative Refrn row other than the kept value. In the other branch,
                // mBaseAmount equals Amount. There, iCurrencyId is the CurrMap row for Focus7Id 0
                // when iRefType is 0, and the flags-derived currency otherwise.
                DbCommand dbCommand = null;
                dbCommand = m_F8db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;

                // The first three format arguments become T-SQL variable declarations at the top
                // of the batch. The flag is passed as 1 or 0 because a bool formats as True or
                // False, which is not a numeric literal for a bit variable.
                dbCommand = m_F8db.GetSqlStringCommand(strSql.ToString());

                // No timeout, because the insert reads every bill reference in the old company
                // database.
                dbCommand.CommandTimeout = 0;
                // Since the flag is always formatted as 1 or 0, exactly one of the two branches
                // runs. Each is a single insert, so a failure in it writes no bill rows for that
                // run.
                m_F8db.ExecuteNonQuery(dbCommand);
            }

            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the next migration step still runs.
                if (bWriteLog == true)
                    Common.DataStructs.FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateBillAdjustment", ex.ToString()));
            }
        }

        #endregion Billwise Adjustment
    }
}
