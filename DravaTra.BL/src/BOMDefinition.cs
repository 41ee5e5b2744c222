/*
 * Reads and writes bills of material across the header, variant and body tables of one company's
 * database, and derives input quantities from them. LoadBom fetches four result sets in one batch
 * and splits the body rows into input and output grids through LineGrid. SaveBom writes the
 * header, variants, line deletions and lines in one transaction, and SaveBOMFromXL and
 * DeleteMultipleBom call SaveBom and DeleteBom once per item. FirstLevelLines fetches a variant's
 * output quantity and input lines, FirstLevelFor scales them, and Explode reuses both recursively
 * down each input's own variant. The export and print methods share BomTables, and the instance
 * keeps only the log file name and the calendar type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using BomDetails = DravaTra.DataStructs.BomDetails;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace DravaTra.BL
{
    /// <summary>
    /// Bills of material: a header (mMRP_BomHeader), its variants (mMRP_BomVariantHeader) and
    /// each variant's lines (mMRP_BomBody: inputs with bInput set, outputs with one main output),
    /// in the columns the MRP queries read.
    /// </summary>
    public class BOMDefinition
    {
        /// <summary>
        /// The name is built once, when the instance is created, from the day, month and year, each
        /// padded to at least two digits. An instance kept alive past midnight therefore goes on
        /// logging to the earlier day's file.
        /// </summary>
        private string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// The session's calendar, set by the service before a call.
        /// </summary>
        public CalendarType m_objCalType = CalendarType.None;

        /// <summary>
        /// These are the leading columns of every grid row, in this order, and LineGrid appends the
        /// body extra columns after them. Each name is read from the body-and-product result of
        /// LoadBom, so each must exist there: sCode and sName come from the product join.
        /// </summary>
        private static readonly string[] arrLineColumns = { "iBomBodyId", "iVariantId", "iProductId", "sCode", "sName", "fQty", "iUnit", "fRate", "dScrapPerc", "dTrailScrapPerc", "iScrapType", "iAlternateOf", "bMainOutput" };

        /// <summary>
        /// Loads a BOM: its header (with the values of the header columns named in
        /// strHeaderExtraFields, comma separated, in arrExtra; bUsedBOM when a production order
        /// uses one of its variants), its variants, and the lines of all variants as two grids,
        /// inputs and outputs, each row the line columns and then the body columns named in
        /// strBodyExtraFields. A copy (bFromCopyBom) comes with no ids, so that it saves as a new
        /// BOM.
        /// </summary>
        public BomDetails LoadBom(int iBomId, string strHeaderExtraFields, string strBodyExtraFields, int iLanguageId, int iCompanyId, bool bFromCopyBom = false)
        {
            // The result is created before the try, so on any failure the caller still gets an
            // object holding whatever was filled before the exception. The exception itself is
            // only logged.
            BomDetails objDetails = new BomDetails();
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                // Each extra name is later read as a column of the header or body row. A name that
                // is not a column throws, and the whole load falls into the catch.
                string[] arrHeaderExtra = SplitColumns(strHeaderExtraFields);
                string[] arrBodyExtra = SplitColumns(strBodyExtraFields);
                // One round trip returns table 0, the header; table 1, the variants by id; table
                // 2, the lines of every variant in variant and row order, only where a product row
                // with iTreeId 0 joins; and table 3, the count of production orders on any of the
                // variants. The production order table name carries the company's suffix.
                DbCommand cmd = db.GetSqlStringCommand(string.Format(@"select * from mMRP_BomHeader where iBomId=@iBomId
                    select iVariantId,sName,isnull(bDefault,0) bDefault from mMRP_BomVariantHeader where iBomId=@iBomId order by iVariantId
                    select B.*,P.sCode,P.sName from mMRP_BomBody B inner join vmCore_Product P on P.iMasterId=B.iProductId and P.iTreeId=0
                    where B.iVariantId in (select iVariantId from mMRP_BomVariantHeader where iBomId=@iBomId) order by B.iVariantId,B.iRowIndex
                    select count(*) from tMrp_ProdOrder{0} where iVaraintId in (select iVariantId from mMRP_BomVariantHeader where iBomId=@iBomId)", FConvert.GetSuffix(iCompanyId)));
                db.AddInParameter(cmd, "@iBomId", DbType.Int32, iBomId);
                DataSet ds = db.ExecuteDataSet(cmd);

                List<BomHeaders> lstHeader = new List<BomHeaders>();
                // When no header row matches the id, the list stays empty and BomHeader becomes an
                // empty array, while variants and grids are still filled from the other tables.
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    // A copy gets BomId 0 and a blank code, so SaveBom takes its insert branch and
                    // a new code must be supplied. bUsedBOM reads the single count of table 3 and
                    // is false for a copy.
                    lstHeader.Add(new BomHeaders
                    {
                        BomId = bFromCopyBom ? 0 : iBomId,
                        BomName = Convert.ToString(r["sName"]),
                        BomCode = bFromCopyBom ? string.Empty : Convert.ToString(r["sCode"]),
                        Description = Convert.ToString(r["sDescription"]),
                        Type = ToInt(r["iType"]),
                        iBomVertion = ToInt(r["iVersion"]),
                        Status = ToInt(r["iStatus"]),
                        CreatedBy = ToInt(r["iCreatedBy"]),
                        CreatedDate = ToLong(r["iCreatedDate"]),
                        ModifiedBy = ToInt(r["iModifiedBy"]),
                        ModifiedDate = ToLong(r["iModifiedDate"]),
                        arrExtra = arrHeaderExtra.Select(c => Convert.ToString(r[c])).ToArray(),
                        bUsedBOM = !bFromCopyBom && Convert.ToInt32(ds.Tables[3].Rows[0][0]) > 0
                    });
                }
                objDetails.BomHeader = lstHeader.ToArray();
                // On a copy every variant id is 0, so SaveBom inserts each variant as new.
                objDetails.VariantDetails = ds.Tables[1].Rows.Cast<DataRow>()
                    .Select(r => new VariantDetails { VariantId = bFromCopyBom ? 0 : Convert.ToInt32(r["iVariantId"]), VariantName = Convert.ToString(r["sName"]) }).ToArray();
                // Both grids come from the same table 2, split by bInput. On a copy, line and
                // variant ids are 0, so if the grids come back unchanged, SaveBom inserts every
                // line and places each one on the first variant it inserts.
                objDetails.InputGridHeaderDetails = LineGrid(ds.Tables[2], true, arrBodyExtra, bFromCopyBom);
                objDetails.OutputGridHeaderDetails = LineGrid(ds.Tables[2], false, arrBodyExtra, bFromCopyBom);
            }
            catch (Exception ex)
            {
                // Only the message is kept. A caller cannot tell a failed load from an empty BOM
                // except by the empty arrays.
                FConvert.LogFile(strLogFile, ex.Message);
            }
            return objDetails;
        }

        /// <summary>
        /// Builds the grid for one side of the BOM. Each header uses the column name as its
        /// caption, with width 100, and the three id columns are hidden. Each data row holds its
        /// values in the same order as the headers.
        /// </summary>
        private static GridDataAndColumnHeaders LineGrid(DataTable dtLines, bool bInput, string[] arrBodyExtra, bool bFromCopyBom)
        {
            string[] arrColumns = arrLineColumns.Concat(arrBodyExtra).ToArray();
            GridDataAndColumnHeaders objGrid = new GridDataAndColumnHeaders();
            objGrid.GridHeaderDetails = arrColumns.Select(c => new GridHeaderDetails
            {
                GridColumnName = c,
                GridColumnHeader = c,
                IsVisible = c != "iBomBodyId" && c != "iVariantId" && c != "iProductId",
                Width = 100
            }).ToArray();
            // The comparison reads as (ToInt(bInput) != 0) == bInput, so inputs go to the grid
            // requested with true and outputs to the one requested with false. DBNull values
            // become null, and on a copy the body and variant ids are replaced by 0.
            objGrid.Data = dtLines.Rows.Cast<DataRow>().Where(r => ToInt(r["bInput"]) != 0 == bInput)
                .Select(r => arrColumns.Select(c => bFromCopyBom && (c == "iBomBodyId" || c == "iVariantId") ? (object)0 : r[c] == DBNull.Value ? null : r[c]).ToArray()).ToArray();
            return objGrid;
        }

        /// <summary>
        /// Splits on commas, trims each item and drops blanks; null gives an empty array. For
        /// example, " a, ,b," gives "a" and "b". SaveBom and DeleteBom also use it for id lists,
        /// where each item must then parse as an integer.
        /// </summary>
        private static string[] SplitColumns(string strColumns)
        {
            return (strColumns ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
        }

        /// <summary>
        /// The BOM a variant belongs to, 0 when none.
        /// </summary>
        public int GetBomIdFromVariantId(int iVariantId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // When no row matches, ExecuteScalar gives null, and Convert.ToInt32(null) turns that
            // into 0.
            DbCommand cmd = db.GetSqlStringCommand("select iBomId from mMRP_BomVariantHeader where iVariantId=@iVariantId");
            db.AddInParameter(cmd, "@iVariantId", DbType.Int32, iVariantId);
            return Convert.ToInt32(db.ExecuteScalar(cmd));
        }

        /// <summary>
        /// True when a BOM of this code exists.
        /// </summary>
        public bool CheckBOMCodeExistsOrNot(string sBOMCode, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // A null code is searched as the empty string.
            DbCommand cmd = db.GetSqlStringCommand("select count(*) from mMRP_BomHeader where sCode=@sCode");
            db.AddInParameter(cmd, "@sCode", DbType.String, sBOMCode ?? string.Empty);
            return Convert.ToInt32(db.ExecuteScalar(cmd)) > 0;
        }

        /// <summary>
        /// The codes of the BOMs whose main output is this product (none: empty).
        /// </summary>
        public string[] CheckBOMAlreadyExistforProduct(int iProductId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Only output lines flagged as main output count, and distinct lists a BOM once even
            // when several of its variants have this product as main output.
            DbCommand cmd = db.GetSqlStringCommand(@"select distinct BH.sCode from mMRP_BomHeader BH inner join mMRP_BomVariantHeader VH on VH.iBomId=BH.iBomId
                inner join mMRP_BomBody BB on BB.iVariantId=VH.iVariantId where BB.iProductId=@iProductId and BB.bInput=0 and BB.bMainOutput=1");
            db.AddInParameter(cmd, "@iProductId", DbType.Int32, iProductId);
            return db.ExecuteDataSet(cmd).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray();
        }

        /// <summary>
        /// The inputs of a variant for dQuantity of its main output (iProductId): each line's
        /// quantity for one unit of the main output times dQuantity (a fixed-quantity line its
        /// own quantity), then its scrap as 020's MRP explosion adds it (type 0 a percentage of
        /// the quantity, else a quantity per unit of the main output, none on a fixed line),
        /// with the line's rate, unit, alternate and warehouse and the product's base unit.
        /// </summary>
        public BOMExplodedDataFirstLevel[] GetBOMExplodedDataAtFirstLevel(int iProductId, int iVarientId, decimal dQuantity, int iCompanyId)
        {
            // Fetches the variant's rows once and scales them to dQuantity.
            return FirstLevelFor(FirstLevelLines(iProductId, iVarientId, iCompanyId), dQuantity);
        }

        /// <summary>
        /// The main output's quantity (table 0) and the input lines (table 1) of the variant.
        /// </summary>
        private static DataSet FirstLevelLines(int iProductId, int iVarientId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // The first select gives the output quantity the inputs are defined for. It prefers
            // the output line of iProductId, then falls back to a main output, then to 1. For
            // example, with outputs of product 7 (main, qty 4) and product 9 (qty 2), asking for 9
            // gives 2, and asking for 5 gives 4. The second select gives the input lines in row
            // order, with nulls turned into 0.
            DbCommand cmd = db.GetSqlStringCommand(@"select isnull((select top 1 fQty from mMRP_BomBody where iVariantId=@iVariantId and bInput=0
                and (iProductId=@iProductId or bMainOutput=1) order by case when iProductId=@iProductId then 0 else 1 end),1)
                select B.iProductId,B.iUnit,B.fQty,isnull(B.fRate,0) fRate,isnull(B.dScrapPerc,0) dScrapPerc,isnull(B.iScrapType,0) iScrapType,
                isnull(B.iAlternateOf,0) iAlternateOf,isnull(B.iInvTagValue,0) iInvTagValue,P.iDefaultBaseUnit,isnull(B.bFixedQty,0) bFixedQty
                from mMRP_BomBody B inner join vmCore_Product P on P.iMasterId=B.iProductId and P.iTreeId=0
                where B.iVariantId=@iVariantId and B.bInput=1 order by B.iRowIndex");
            db.AddInParameter(cmd, "@iVariantId", DbType.Int32, iVarientId);
            db.AddInParameter(cmd, "@iProductId", DbType.Int32, iProductId);
            return db.ExecuteDataSet(cmd);
        }

        private static BOMExplodedDataFirstLevel[] FirstLevelFor(DataSet ds, decimal dQuantity)
        {
            // Table 0 always has one row, because the isnull wraps the subquery.
            decimal dOutputQty = Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
            List<BOMExplodedDataFirstLevel> lstLines = new List<BOMExplodedDataFirstLevel>();
            foreach (DataRow r in ds.Tables[1].Rows)
            {
                bool bFixed = Convert.ToBoolean(r["bFixedQty"]);
                // The ratio scales each line from the defined output quantity to the requested
                // one. For example, output 4 and request 10 give 2.5, so a line of 2 becomes 5. An
                // output quantity of 0 is treated as 1, and a fixed line keeps ratio 1.
                decimal dRatio = bFixed ? 1 : dQuantity / (dOutputQty == 0 ? 1 : dOutputQty);
                decimal dQty = Convert.ToDecimal(r["fQty"]) * dRatio;
                decimal dScrap = Convert.ToDecimal(r["dScrapPerc"]);
                lstLines.Add(new BOMExplodedDataFirstLevel
                {
                    ProductId = Convert.ToInt32(r["iProductId"]),
                    Unit = ToInt(r["iUnit"]),
                    Quantity = ToInt(r["iScrapType"]) == 0 ? dQty + dQty * dScrap / 100 : bFixed ? dQty : dQty + dScrap * dRatio,
                    Rate = Convert.ToDecimal(r["fRate"]),
                    iAlternateOf = Convert.ToInt32(r["iAlternateOf"]),
                    iInvTagValue = Convert.ToInt32(r["iInvTagValue"]),
                    iBaseUnit = ToInt(r["iDefaultBaseUnit"])
                });
            }
            // Line order follows iRowIndex, which Explode relies on to pair the planned and actual
            // arrays by index.
            return lstLines.ToArray();
        }

        /// <summary>
        /// A page of the BOM list, newest first (iPageNo from 0): id, code, name, description and
        /// main output product of each BOM.
        /// </summary>
        public List<string[]> LoadBOMLanding(int iPageNo, int iPageCount, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // sProduct is the name of a main output found in any variant of the BOM, or '' when
            // there is none. offset/fetch needs the order by, and newest first means highest id
            // first.
            DbCommand cmd = db.GetSqlStringCommand(@"select BH.iBomId,BH.sCode,BH.sName,isnull(BH.sDescription,'') sDescription,isnull(
                (select top 1 P.sName from mMRP_BomVariantHeader VH inner join mMRP_BomBody BB on BB.iVariantId=VH.iVariantId
                inner join vmCore_Product P on P.iMasterId=BB.iProductId and P.iTreeId=0 where VH.iBomId=BH.iBomId and BB.bInput=0 and BB.bMainOutput=1),'') sProduct
                from mMRP_BomHeader BH order by BH.iBomId desc offset @iSkip rows fetch next @iTake rows only");
            // Pages count from 0: page 2 with 20 rows per page skips 40 rows.
            db.AddInParameter(cmd, "@iSkip", DbType.Int32, iPageNo * iPageCount);
            db.AddInParameter(cmd, "@iTake", DbType.Int32, iPageCount);
            // Each row becomes five strings, and Convert.ToString turns DBNull into an empty
            // string.
            return db.ExecuteDataSet(cmd).Tables[0].Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(Convert.ToString).ToArray()).ToList();
        }

        /// <summary>
        /// Saves a BOM in one transaction: the header (new when BomId is 0, with the header
        /// columns of arrHeaderExtraFieldsData), its variants (new ones get their ids; the first
        /// new variant takes the lines with no variant), its lines (new or rewritten in place, with
        /// their extra body columns), and removes the lines listed in strBomItemIds. 1 when saved
        /// (BomId the BOM's id), 0 when not.
        /// </summary>
        public int SaveBom(SaveNewBomHeader[] arrSaveNewBomHeader, SaveBomBody[] arrSaveBomBody, SaveVariantDetails[] arrSaveVariantDetails, ref int BomId, string strBomItemIds,
            ExtraFieldsHeadersPrepared[] arrHeaderExtraFieldsData, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Every command below runs on this connection's transaction, so one failure rolls back
            // the header, variants, deletions and lines together.
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                DbTransaction tran = con.BeginTransaction();
                try
                {
                    // Only the first header is used. A null or empty array throws inside the try
                    // and ends in a rollback and 0.
                    SaveNewBomHeader h = arrSaveNewBomHeader[0];
                    // The timestamp uses m_objCalType, so the calendar must be set before the
                    // call.
                    long lNow = new FDateTime().NowLong(m_objCalType);
                    // Both branches return the BOM id as a scalar: scope_identity on insert, and
                    // @iBomId echoed back on update. Status is set to 0 only on insert; an update
                    // leaves the status and the creation columns as they are.
                    DbCommand cmd = db.GetSqlStringCommand(h.BomId == 0
                        ? @"insert into mMRP_BomHeader (sName,sCode,sDescription,iType,iVersion,iStatus,iCreatedBy,iCreatedDate,iModifiedBy,iModifiedDate)
                            values (@sName,@sCode,@sDescription,@iType,@iVersion,0,@iUser,@lNow,@iUser,@lNow) select cast(scope_identity() as int)"
                        : @"update mMRP_BomHeader set sName=@sName,sCode=@sCode,sDescription=@sDescription,iType=@iType,iVersion=@iVersion,iModifiedBy=@iUser,iModifiedDate=@lNow
                            where iBomId=@iBomId select @iBomId");
                    db.AddInParameter(cmd, "@sName", DbType.String, h.Name ?? string.Empty);
                    db.AddInParameter(cmd, "@sCode", DbType.String, h.Code ?? string.Empty);
                    db.AddInParameter(cmd, "@sDescription", DbType.String, h.Description ?? string.Empty);
                    db.AddInParameter(cmd, "@iType", DbType.Int32, h.iType);
                    // With bVersion set, version 3 is saved as 4; otherwise the given version is
                    // stored.
                    db.AddInParameter(cmd, "@iVersion", DbType.Int32, h.bVersion ? h.Version + 1 : h.Version);
                    // An insert records the creator in both the created and modified columns; an
                    // update records only the modifier.
                    db.AddInParameter(cmd, "@iUser", DbType.Int32, h.BomId == 0 ? h.CreatedBy : h.ModifiedBy);
                    db.AddInParameter(cmd, "@lNow", DbType.Int64, lNow);
                    db.AddInParameter(cmd, "@iBomId", DbType.Int32, h.BomId);
                    int iBomId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                    // Header extras are written after the header has an id, one update per column.
                    foreach (ExtraFieldsHeadersPrepared objExtra in arrHeaderExtraFieldsData ?? new ExtraFieldsHeadersPrepared[0])
                        SetColumn(db, tran, "mMRP_BomHeader", objExtra.ExtraFieldName, objExtra.ExtraFieldValue, "iBomId", iBomId);

                    // This holds the id of the first variant inserted in this call. Lines with
                    // VariantId 0 are saved under it; if no variant is new, it stays 0 and such
                    // lines are written with variant 0.
                    int iFirstNewVariant = 0;
                    foreach (SaveVariantDetails v in arrSaveVariantDetails ?? new SaveVariantDetails[0])
                    {
                        cmd = db.GetSqlStringCommand(v.VariantId == 0
                            ? "insert into mMRP_BomVariantHeader (iBomId,sName,bDefault,iStatus) values (@iBomId,@sName,@bDefault,@iStatus) select cast(scope_identity() as int)"
                            : "update mMRP_BomVariantHeader set sName=@sName,bDefault=@bDefault,iStatus=@iStatus where iVariantId=@iVariantId select @iVariantId");
                        db.AddInParameter(cmd, "@iBomId", DbType.Int32, iBomId);
                        db.AddInParameter(cmd, "@sName", DbType.String, v.VariantName ?? string.Empty);
                        db.AddInParameter(cmd, "@bDefault", DbType.Boolean, v.Default != 0);
                        db.AddInParameter(cmd, "@iStatus", DbType.Int16, v.Status);
                        db.AddInParameter(cmd, "@iVariantId", DbType.Int32, v.VariantId);
                        int iVariantId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                        if (v.VariantId == 0 && iFirstNewVariant == 0)
                            iFirstNewVariant = iVariantId;
                        // The real id is written back into the caller's variant object, so after
                        // the call the caller's array holds saved ids.
                        v.VariantId = iVariantId;
                    }

                    // Listed lines are deleted before any line is written. An item that does not
                    // parse as a number throws and rolls back the whole save.
                    foreach (string sId in SplitColumns(strBomItemIds))
                    {
                        cmd = db.GetSqlStringCommand("delete from mMRP_BomBody where iBomBodyId=@iBomBodyId");
                        db.AddInParameter(cmd, "@iBomBodyId", DbType.Int32, Convert.ToInt32(sId));
                        db.ExecuteNonQuery(cmd, tran);
                    }
                    // A null line array skips this step.
                    for (int i = 0; arrSaveBomBody != null && i < arrSaveBomBody.Length; i++)
                    {
                        SaveBomBody b = arrSaveBomBody[i];
                        cmd = db.GetSqlStringCommand(b.BOMBodyId == 0
                            ? @"insert into mMRP_BomBody (iVariantId,iProductId,fQty,fRate,iUnit,dScrapPerc,dTrailScrapPerc,iScrapType,bInput,bMainOutput,iAlternateOf,bDoNotIncludeInCosting,iRowIndex)
                                values (@iVariantId,@iProductId,@fQty,@fRate,@iUnit,@dScrapPerc,@dTrailScrapPerc,@iScrapType,@bInput,@bMainOutput,@iAlternateOf,@bDoNotIncludeInCosting,@iRowIndex)
                                select cast(scope_identity() as int)"
                            : @"update mMRP_BomBody set iVariantId=@iVariantId,iProductId=@iProductId,fQty=@fQty,fRate=@fRate,iUnit=@iUnit,dScrapPerc=@dScrapPerc,dTrailScrapPerc=@dTrailScrapPerc,
                                iScrapType=@iScrapType,bInput=@bInput,bMainOutput=@bMainOutput,iAlternateOf=@iAlternateOf,bDoNotIncludeInCosting=@bDoNotIncludeInCosting,iRowIndex=@iRowIndex
                                where iBomBodyId=@iBomBodyId select @iBomBodyId");
                        db.AddInParameter(cmd, "@iVariantId", DbType.Int32, b.VariantId == 0 ? iFirstNewVariant : b.VariantId);
                        db.AddInParameter(cmd, "@iProductId", DbType.Int32, b.ProductId);
                        db.AddInParameter(cmd, "@fQty", DbType.Decimal, b.Quantity);
                        db.AddInParameter(cmd, "@fRate", DbType.Decimal, b.Rate);
                        db.AddInParameter(cmd, "@iUnit", DbType.Int32, b.Unit);
                        db.AddInParameter(cmd, "@dScrapPerc", DbType.Decimal, b.dScrap);
                        db.AddInParameter(cmd, "@dTrailScrapPerc", DbType.Decimal, b.TrailScrapPerc);
                        db.AddInParameter(cmd, "@iScrapType", DbType.Int32, b.ScrapType);
                        db.AddInParameter(cmd, "@bInput", DbType.Boolean, b.bInput != 0);
                        db.AddInParameter(cmd, "@bMainOutput", DbType.Boolean, b.IsMainOutPut != 0);
                        db.AddInParameter(cmd, "@iAlternateOf", DbType.Int32, b.AlternateOf);
                        db.AddInParameter(cmd, "@bDoNotIncludeInCosting", DbType.Boolean, b.DonotIncludeInCosting != 0);
                        // TabIndex becomes iRowIndex, the order in which LoadBom and
                        // FirstLevelLines read the lines back.
                        db.AddInParameter(cmd, "@iRowIndex", DbType.Int32, b.TabIndex);
                        db.AddInParameter(cmd, "@iBomBodyId", DbType.Int32, b.BOMBodyId);
                        // The returned line id, new or existing, keys that line's extra column
                        // updates.
                        int iBodyId = Convert.ToInt32(db.ExecuteScalar(cmd, tran));
                        foreach (BomBodyExraNameValue objExtra in b.arrBomBodyExraNameValue ?? new BomBodyExraNameValue[0])
                            SetColumn(db, tran, "mMRP_BomBody", objExtra.BodyFieldName, objExtra.BodyFieldValue, "iBomBodyId", iBodyId);
                    }
                    // BomId is assigned only after the commit, so on failure the caller's value is
                    // unchanged.
                    tran.Commit();
                    BomId = iBomId;
                    return 1;
                }
                catch (Exception ex)
                {
                    // The caller gets only 0; the reason goes to the log.
                    tran.Rollback();
                    FConvert.LogFile(strLogFile, ex.Message);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Saves BOMs read from a spreadsheet through SaveBom, one status each: a new BOM (no id)
        /// is refused when its code exists; its variants are the named ones (ids as given, the
        /// first the default when bDefault), or one "Default" variant; a BOM saved again has its
        /// lines replaced by the sheet's.
        /// </summary>
        public List<BOMXLStatus> SaveBOMFromXL(List<BOMXL> lstBOMXLData, int iUserId, int iLanguageId, int iCompanyId)
        {
            List<BOMXLStatus> lstStatus = new List<BOMXLStatus>();
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            foreach (BOMXL x in lstBOMXLData ?? new List<BOMXL>())
            {
                // A status is added before any check, so the result has exactly one entry per
                // input item, in input order.
                BOMXLStatus objStatus = new BOMXLStatus { bNewBOM = x.iBomId == 0, BOMCOde = x.strCode };
                lstStatus.Add(objStatus);
                // The code check applies only to new BOMs and runs outside SaveBom's transaction.
                if (x.iBomId == 0 && CheckBOMCodeExistsOrNot(x.strCode, iCompanyId))
                {
                    objStatus.strErrorMessage = "BOM code already exists";
                    continue;
                }
                SaveNewBomHeader[] arrHeader = { new SaveNewBomHeader { BomId = x.iBomId, Name = x.strName, Code = x.strCode, Description = x.strDesc, iType = x.iType, CreatedBy = iUserId, ModifiedBy = iUserId } };
                string[] arrNames = x.Variants != null && x.Variants.Length > 0 ? x.Variants : new[] { "Default" };
                // Ids pair with names by position, and a name without an id is inserted. For
                // example, names A and B with ids [12] update variant 12 as A and insert B. The
                // first variant is the default when bDefault is set or when the single "Default"
                // variant is used.
                SaveVariantDetails[] arrVariants = arrNames.Select((sName, k) => new SaveVariantDetails
                {
                    VariantName = sName,
                    VariantId = x.iVariantIds != null && k < x.iVariantIds.Length ? x.iVariantIds[k] : 0,
                    Default = k == 0 && (x.bDefault || x.Variants == null || x.Variants.Length == 0) ? 1 : 0
                }).ToArray();
                // Sheet lines carry no body id, so each one is inserted. The position in the sheet
                // becomes its row index, and a line with variant 0 goes to the first variant
                // SaveBom inserts.
                SaveBomBody[] arrBody = (x.arrBodyFlds ?? new BOMBodyXL[0]).Select((b, k) => new SaveBomBody
                {
                    ProductId = b.iProduct, Quantity = Convert.ToDecimal(b.dQty), Rate = Convert.ToDecimal(b.dRate), Unit = b.iUnit,
                    dScrap = Convert.ToDecimal(b.dScrapPerc), TrailScrapPerc = Convert.ToDecimal(b.dTrailScrapPerc), ScrapType = b.iScrapType,
                    bInput = b.bInput ? 1 : 0, IsMainOutPut = b.bMainOutput ? 1 : 0, AlternateOf = b.iAlternateOf, VariantId = b.iVariantId, TabIndex = k
                }).ToArray();
                // For an existing BOM, the ids of all its current lines, across every variant, are
                // joined (for example "41,42,43") and handed to SaveBom as lines to delete, so the
                // sheet's lines replace them.
                string strOldLines = string.Empty;
                if (x.iBomId > 0)
                    strOldLines = string.Join(",", Table(db, null, "select B.iBomBodyId from mMRP_BomBody B inner join mMRP_BomVariantHeader VH on VH.iVariantId=B.iVariantId where VH.iBomId=@p0", x.iBomId)
                        .Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
                int iBomId = x.iBomId;
                // No header extra columns are saved from a sheet.
                objStatus.bSucceed = SaveBom(arrHeader, arrBody, arrVariants, ref iBomId, strOldLines, null, iCompanyId) == 1;
                if (!objStatus.bSucceed)
                    objStatus.strErrorMessage = "BOM is not saved";
            }
            return lstStatus;
        }

        /// <summary>
        /// Updates one column of one row inside the caller's transaction. A ] in the column name is
        /// doubled inside the brackets, so a]b becomes [a]]b]. The table and key names are inserted
        /// as given, and a null value is stored as DBNull.
        /// </summary>
        private static void SetColumn(Database db, DbTransaction tran, string sTable, string sColumn, object objValue, string sKey, int iKey)
        {
            DbCommand cmd = db.GetSqlStringCommand(string.Format("update {0} set [{1}]=@objValue where {2}=@iKey", sTable, sColumn.Replace("]", "]]"), sKey));
            db.AddInParameter(cmd, "@objValue", DbType.Object, objValue ?? DBNull.Value);
            db.AddInParameter(cmd, "@iKey", DbType.Int32, iKey);
            db.ExecuteNonQuery(cmd, tran);
        }

        /// <summary>
        /// Deletes a BOM (or, with bDeleteVariant, only the variants listed in strVariantIds) with
        /// their lines, and the lines listed in strBomItemIds, in one transaction. Refused, with
        /// the message, while a production order uses a variant that would go.
        /// </summary>
        public bool DeleteBom(int BomId, string strVariantIds, string strBomItemIds, bool bDeleteVariant, int iCompanyId, int iEditingLocation, int iModifiedBy, long iModifiedDate, ref string strErrMessage)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // With bDeleteVariant, only the listed variant ids are used; otherwise all variants of
            // the BOM are read, before the transaction starts.
            List<int> lstVariants = bDeleteVariant ? SplitColumns(strVariantIds).Select(v => Convert.ToInt32(v)).ToList()
                : Table(db, null, "select iVariantId from mMRP_BomVariantHeader where iBomId=@p0", BomId).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToList();
            using (DbConnection con = db.CreateConnection())
            {
                con.Open();
                DbTransaction tran = con.BeginTransaction();
                try
                {
                    foreach (int iVariantId in lstVariants)
                    {
                        // Each variant is checked just before it is deleted, against the
                        // production order table with the company's suffix. The first variant in
                        // use aborts everything, including deletions already made for earlier
                        // variants.
                        if (Convert.ToInt32(Scalar(db, tran, string.Format("select count(*) from tMrp_ProdOrder{0} where iVaraintId=@p0", FConvert.GetSuffix(iCompanyId)), iVariantId)) > 0)
                        {
                            // The transaction is rolled back before returning, and the using block
                            // then closes the connection.
                            tran.Rollback();
                            strErrMessage = "BOM is used in production orders";
                            return false;
                        }
                        // Lines are deleted before their variant, in the same batch.
                        Execute(db, tran, "delete from mMRP_BomBody where iVariantId=@p0 delete from mMRP_BomVariantHeader where iVariantId=@p0", iVariantId);
                    }
                    foreach (string sId in SplitColumns(strBomItemIds))
                        Execute(db, tran, "delete from mMRP_BomBody where iBomBodyId=@p0", Convert.ToInt32(sId));
                    // The header goes only when the whole BOM is deleted; after a variant delete
                    // it stays even if no variant remains.
                    if (!bDeleteVariant)
                        Execute(db, tran, "delete from mMRP_BomHeader where iBomId=@p0", BomId);
                    tran.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Unlike SaveBom, the exception message is also returned to the caller.
                    tran.Rollback();
                    strErrMessage = ex.Message;
                    FConvert.LogFile(strLogFile, ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// The BOM exploded through every level: one row per input (level, parent row, own row,
        /// product, variant of the product's own BOM (0 when it has none), quantity for dQty of
        /// the parent, actual quantity for dActualQty), the inputs of an input with a BOM
        /// following it one level down. iParentId and iChildId give the numbering of the rows.
        /// </summary>
        public object[][] GetExplodeBOM(int iProductID, int iVariantID, decimal dQty, decimal dActualQty, int iLevel, int iParentId, int iChildId, int iCompanyId)
        {
            List<object[]> lstRows = new List<object[]>();
            // Each call starts a fresh path set. iChildId is passed on by reference only as a
            // local, so rows are numbered from iChildId + 1 and the caller's value does not
            // change.
            Explode(iVariantID, iProductID, dQty, dActualQty, iLevel, iParentId, ref iChildId, iCompanyId, lstRows, new HashSet<int>());
            return lstRows.ToArray();
        }

        /// <summary>
        /// A depth-first walk. setPath holds the variants on the current path, so a variant reached
        /// again below itself (A's input leads to B, whose input leads back to A) is skipped and
        /// the recursion ends. A variant of 0 or less, a product with no BOM, also stops here.
        /// </summary>
        private void Explode(int iVariantId, int iProductId, decimal dQty, decimal dActualQty, int iLevel, int iParentId, ref int iRow, int iCompanyId, List<object[]> lstRows, HashSet<int> setPath)
        {
            if (iVariantId <= 0 || !setPath.Add(iVariantId))
                return;
            // The lines are fetched once and scaled twice: for the planned quantity and for the
            // actual quantity. Both arrays come from the same rows, so their indexes match.
            DataSet dsLines = FirstLevelLines(iProductId, iVariantId, iCompanyId);
            BOMExplodedDataFirstLevel[] arrLines = FirstLevelFor(dsLines, dQty);
            BOMExplodedDataFirstLevel[] arrActual = FirstLevelFor(dsLines, dActualQty);
            Routing objRouting = new Routing();
            for (int i = 0; i < arrLines.Length; i++)
            {
                // iRow is shared by reference across the whole walk, so row numbers are unique and
                // follow depth-first order. Starting from 0, the first input is row 1, its first
                // child row 2, and so on.
                int iOwnRow = ++iRow;
                int iChildVariant = objRouting.GetVatientIdFromProduct(arrLines[i].ProductId, iCompanyId);
                // Row layout: level, parent row, own row, product, the product's own variant,
                // planned quantity, actual quantity, unit.
                lstRows.Add(new object[] { iLevel, iParentId, iOwnRow, arrLines[i].ProductId, iChildVariant, arrLines[i].Quantity, arrActual[i].Quantity, arrLines[i].Unit });
                // The child is exploded for the parent line's quantity including scrap, so scrap
                // compounds level by level: a line of 6 explodes its inputs for 6.
                Explode(iChildVariant, arrLines[i].ProductId, arrLines[i].Quantity, arrActual[i].Quantity, iLevel + 1, iOwnRow, ref iRow, iCompanyId, lstRows, setPath);
            }
            // Removing the variant on the way back lets the same sub-BOM be exploded again under a
            // different branch.
            setPath.Remove(iVariantId);
        }

        /// <summary>
        /// The average (stock) rate of each product in the warehouse on iDate (today when 0): ID
        /// the product, Tag the rate.
        /// </summary>
        public IdNamePair[] GetAverageRateForBOM(int[] arrProductId, int iWarehouseId, int iDate, int iCompanyId)
        {
            Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
            // iDate is used when positive. Otherwise the date is today, in the instance calendar,
            // or in the company's calendar when none is set.
            int iOnDate = iDate > 0 ? iDate : new Date().GetToday(m_objCalType == CalendarType.None ? MRPGlobal.GetCalType(iCompanyId) : m_objCalType).Value;
            return (arrProductId ?? new int[0]).Select(iProduct =>
            {
                decimal dQty = 0, dVal = 0, dAlt = 0;
                // GetStock is called once per product, and its return value is taken as the rate;
                // the quantity, value and alternate outputs are discarded.
                decimal dRate = objTrans.GetStock(iProduct, iOnDate, ref dQty, ref dVal, true, iWarehouseId, 0, ref dAlt, 0, 0, 0, iCompanyId, 0, null, false, false);
                return new IdNamePair { ID = iProduct, Tag = dRate };
            }).ToArray();
        }

        /// <summary>
        /// A BOM as tables for export: its header, variants and lines (with product code, name and
        /// unit); with iHierarchy above 0 the lines' own BOMs follow down to that many levels.
        /// </summary>
        public DataSet BOMExportToExcel(int iHierarchy, int iBOMId, int iCompanyId, bool bWithIds)
        {
            // Variant 0 selects all variants of the BOM.
            DataSet ds = BomTables(new[] { iBOMId }, 0, bWithIds, iCompanyId);
            if (iHierarchy > 0)
            {
                // For each input line, the product's variant comes from Routing and that variant's
                // BOM is looked up. BOM 0 and this BOM itself are dropped, and each child BOM
                // appears once.
                int[] arrChildBoms = ds.Tables[2].Rows.Cast<DataRow>().Where(r => Convert.ToBoolean(r["bInput"]))
                    .Select(r => GetBomIdFromVariantId(new Routing().GetVatientIdFromProduct(Convert.ToInt32(r["iProductId"]), iCompanyId), iCompanyId))
                    .Where(i => i > 0 && i != iBOMId).Distinct().ToArray();
                foreach (int iChild in arrChildBoms)
                {
                    // Each level lowers iHierarchy by one, so 2 gives this BOM, its children and
                    // their children. That count also bounds any loop deeper than the self check.
                    DataSet dsChild = BOMExportToExcel(iHierarchy - 1, iChild, iCompanyId, bWithIds);
                    // The tables are merged by position. Both sides come from BomTables with the
                    // same names and the same bWithIds, so their columns match.
                    for (int t = 0; t < ds.Tables.Count; t++)
                        ds.Tables[t].Merge(dsChild.Tables[t]);
                }
            }
            return ds;
        }

        /// <summary>
        /// The listed BOMs (all when none are listed) as tables for export, as BOMExportToExcel
        /// gives one.
        /// </summary>
        public DataSet BOMAllExportToExcel(int iCompanyId, int[] arrBOMIds, bool bWithIds)
        {
            // With no ids given, every BOM in the header table is exported.
            if (arrBOMIds == null || arrBOMIds.Length == 0)
                arrBOMIds = DatabaseWrapper.GetDatabase(iCompanyId).ExecuteDataSet(CommandType.Text, "select iBomId from mMRP_BomHeader").Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            return BomTables(arrBOMIds, 0, bWithIds, iCompanyId);
        }

        /// <summary>
        /// A BOM's header, the variant to print (all with bFullBom) and its lines, for printing.
        /// </summary>
        public DataSet BOMPrintingData(int iBomId, int iVariantId, bool bFullBom, int iCompanyId)
        {
            // Printing always keeps the line ids; bFullBom prints all variants by passing variant
            // 0.
            return BomTables(new[] { iBomId }, bFullBom ? 0 : iVariantId, true, iCompanyId);
        }

        private static DataSet BomTables(int[] arrBomIds, int iVariantId, bool bWithIds, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // Ids are joined into the IN list as integers: 3 and 8 give "3,8".
            string sBoms = string.Join(",", arrBomIds.Select(i => i.ToString()));
            DbCommand cmd = db.GetSqlStringCommand(string.Format(@"select * from mMRP_BomHeader where iBomId in ({0})
                select * from mMRP_BomVariantHeader where iBomId in ({0}) and (@iVariantId=0 or iVariantId=@iVariantId)
                select VH.iBomId,B.*,P.sCode sProductCode,P.sName sProductName,U.sName sUnit from mMRP_BomBody B
                inner join mMRP_BomVariantHeader VH on VH.iVariantId=B.iVariantId
                inner join vmCore_Product P on P.iMasterId=B.iProductId and P.iTreeId=0 left join mCore_Units U on U.iMasterId=B.iUnit
                where VH.iBomId in ({0}) and (@iVariantId=0 or B.iVariantId=@iVariantId) order by B.iVariantId,B.iRowIndex", sBoms));
            db.AddInParameter(cmd, "@iVariantId", DbType.Int32, iVariantId);
            DataSet ds = db.ExecuteDataSet(cmd);
            ds.Tables[0].TableName = "BOM Header";
            ds.Tables[1].TableName = "BOM Variants";
            ds.Tables[2].TableName = "BOM Body";
            // Without ids, only the body id column is dropped; the header and variant tables keep
            // theirs.
            if (!bWithIds)
                ds.Tables[2].Columns.Remove("iBomBodyId");
            return ds;
        }

        /// <summary>
        /// The extra fields defined for a BOM screen (mMRP_ExtraFields of the screen, as the QC
        /// screens read theirs), numbered from 0 in group order; a blank default is '' for text
        /// and date fields (types 0 and 8) and '0' for the others outside 0–8. arrMasterList is
        /// not filled.
        /// </summary>
        public DravaTra.DataStructs.ExtraFieldsData[] LoadBomExtraFieldData(int iScreenId, ref IdNamePair[] arrMasterList, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // RowId counts from 0 in sGroup, then Id order. A null bVoucherHeader reads as -1 and
            // a null mapping flag as 0. The screen id is passed for @p0.
            DataTable dt = Table(db, null, @"select (-1 + row_number() over(order by sGroup,Id)) RowId,Id,bHeader,sName,iFieldType,iFieldSize,iScreenId,
                case when (iFieldType=0 or iFieldType=8) and (sDefValue is null or sDefValue='') then ''
                when (iFieldType<0 or iFieldType>8) and (sDefValue is null or sDefValue='') then '0' else sDefValue end sDefValue,
                sValues,sFormula,iMasterId,IsMandatory,isnull(sCaption,'') Caption,sVariableName,isnull(bMappingQCStockTransfer,0) bMappingQCStockTransfer,
                isnull(bVoucherHeader,-1) bVoucherHeader,sGroup from mMRP_ExtraFields where iScreenId=@p0", iScreenId);
            return dt.Rows.Cast<DataRow>().Select(r => new DravaTra.DataStructs.ExtraFieldsData
            {
                RowId = Convert.ToInt32(r["RowId"]),
                FieldId = Convert.ToInt32(r["Id"]),
                RecordId = Convert.ToInt32(r["Id"]),
                FieldName = Convert.ToString(r["sName"]),
                FieldType = Convert.ToByte(r["iFieldType"]),
                FieldSize = ToInt(r["iFieldSize"]),
                IsHeader = Convert.ToBoolean(r["bHeader"]),
                Formula = Convert.ToString(r["sFormula"]),
                MasterId = ToInt(r["iMasterId"]),
                ScreenId = Convert.ToInt32(r["iScreenId"]),
                StringValues = Convert.ToString(r["sValues"]),
                DefValue = Convert.ToString(r["sDefValue"]),
                IsMandatory = r["IsMandatory"] != DBNull.Value && Convert.ToBoolean(r["IsMandatory"]),
                Caption = Convert.ToString(r["Caption"]),
                VariableName = Convert.ToString(r["sVariableName"]),
                bMappingQCStockTransfer = Convert.ToBoolean(r["bMappingQCStockTransfer"]),
                bVoucherHeader = Convert.ToInt32(r["bVoucherHeader"]),
                Group = Convert.ToString(r["sGroup"])
            }).ToArray();
        }

        /// <summary>
        /// Deletes the BOMs of the list (each through DeleteBom: the whole BOM when ID2 is 0, else
        /// only the variant ID2); those it keeps come back, Name telling why.
        /// </summary>
        public List<DualIdNamePair> DeleteMultipleBom(List<DualIdNamePair> lstBomList, int iCompanyId, int iEditingLocation, int iModifiedBy, long iModifiedDate)
        {
            List<DualIdNamePair> lstKept = new List<DualIdNamePair>();
            foreach (DualIdNamePair objBom in lstBomList ?? new List<DualIdNamePair>())
            {
                string strError = string.Empty;
                // An item with ID2 above 0 deletes only that variant; otherwise the whole BOM
                // goes. Each item runs in its own transaction, so earlier deletions stand when a
                // later one fails.
                if (!DeleteBom(objBom.ID, objBom.ID2 > 0 ? objBom.ID2.ToString() : string.Empty, string.Empty, objBom.ID2 > 0, iCompanyId, iEditingLocation, iModifiedBy, iModifiedDate, ref strError))
                    lstKept.Add(new DualIdNamePair { ID = objBom.ID, ID2 = objBom.ID2, Name = strError });
            }
            // Only the BOMs that were not deleted are returned, each with its error text; a null
            // list gives an empty result.
            return lstKept;
        }

        /// <summary>
        /// Turns a database null into 0 for the created and modified timestamps.
        /// </summary>
        private static long ToLong(object o) { return o == DBNull.Value ? 0 : Convert.ToInt64(o); }
    }
}
