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

namespace DravaTra.BL
{
    /// <summary>
    /// Bills of material: a header (mMRP_BomHeader), its variants (mMRP_BomVariantHeader) and
    /// each variant's lines (mMRP_BomBody: inputs with bInput set, outputs with one main output),
    /// in the columns the MRP queries read.
    /// </summary>
    public class BOMDefinition
    {
        private string strLogFile = string.Format("MRP{0:d2}{1:d2}{2:d2}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);

        /// <summary>
        /// The session's calendar, set by the service before a call.
        /// </summary>
        public CalendarType m_objCalType = CalendarType.None;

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
            BomDetails objDetails = new BomDetails();
            try
            {
                Database db = DatabaseWrapper.GetDatabase(iCompanyId);
                string[] arrHeaderExtra = SplitColumns(strHeaderExtraFields);
                string[] arrBodyExtra = SplitColumns(strBodyExtraFields);
                DbCommand cmd = db.GetSqlStringCommand(string.Format(@"select * from mMRP_BomHeader where iBomId=@iBomId
                    select iVariantId,sName,isnull(bDefault,0) bDefault from mMRP_BomVariantHeader where iBomId=@iBomId order by iVariantId
                    select B.*,P.sCode,P.sName from mMRP_BomBody B inner join vmCore_Product P on P.iMasterId=B.iProductId and P.iTreeId=0
                    where B.iVariantId in (select iVariantId from mMRP_BomVariantHeader where iBomId=@iBomId) order by B.iVariantId,B.iRowIndex
                    select count(*) from tMrp_ProdOrder{0} where iVaraintId in (select iVariantId from mMRP_BomVariantHeader where iBomId=@iBomId)", FConvert.GetSuffix(iCompanyId)));
                db.AddInParameter(cmd, "@iBomId", DbType.Int32, iBomId);
                DataSet ds = db.ExecuteDataSet(cmd);

                List<BomHeaders> lstHeader = new List<BomHeaders>();
                foreach (DataRow r in ds.Tables[0].Rows)
                {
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
                objDetails.VariantDetails = ds.Tables[1].Rows.Cast<DataRow>()
                    .Select(r => new VariantDetails { VariantId = bFromCopyBom ? 0 : Convert.ToInt32(r["iVariantId"]), VariantName = Convert.ToString(r["sName"]) }).ToArray();
                objDetails.InputGridHeaderDetails = LineGrid(ds.Tables[2], true, arrBodyExtra, bFromCopyBom);
                objDetails.OutputGridHeaderDetails = LineGrid(ds.Tables[2], false, arrBodyExtra, bFromCopyBom);
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, ex.Message);
            }
            return objDetails;
        }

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
            objGrid.Data = dtLines.Rows.Cast<DataRow>().Where(r => ToInt(r["bInput"]) != 0 == bInput)
                .Select(r => arrColumns.Select(c => bFromCopyBom && (c == "iBomBodyId" || c == "iVariantId") ? (object)0 : r[c] == DBNull.Value ? null : r[c]).ToArray()).ToArray();
            return objGrid;
        }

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
            DbCommand cmd = db.GetSqlStringCommand(@"select distinct BH.sCode from mMRP_BomHeader BH inner join mMRP_BomVariantHeader VH on VH.iBomId=BH.iBomId
                inner join mMRP_BomBody BB on BB.iVariantId=VH.iVariantId where BB.iProductId=@iProductId and BB.bInput=0 and BB.bMainOutput=1");
            db.AddInParameter(cmd, "@iProductId", DbType.Int32, iProductId);
            return db.ExecuteDataSet(cmd).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray();
        }

        /// <summary>
        /// The inputs of a variant for dQuantity of its main output (iProductId): each line's
        /// quantity for one unit of the main output times dQuantity, then its scrap (type 1 a
        /// fixed quantity, else a percentage of the quantity), with the line's rate, unit,
        /// alternate and warehouse and the product's base unit.
        /// </summary>
        public BOMExplodedDataFirstLevel[] GetBOMExplodedDataAtFirstLevel(int iProductId, int iVarientId, decimal dQuantity, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = db.GetSqlStringCommand(@"select isnull((select top 1 fQty from mMRP_BomBody where iVariantId=@iVariantId and bInput=0
                and (iProductId=@iProductId or bMainOutput=1) order by case when iProductId=@iProductId then 0 else 1 end),1)
                select B.iProductId,B.iUnit,B.fQty,isnull(B.fRate,0) fRate,isnull(B.dScrapPerc,0) dScrapPerc,isnull(B.iScrapType,0) iScrapType,
                isnull(B.iAlternateOf,0) iAlternateOf,isnull(B.iInvTagValue,0) iInvTagValue,P.iDefaultBaseUnit
                from mMRP_BomBody B inner join vmCore_Product P on P.iMasterId=B.iProductId and P.iTreeId=0
                where B.iVariantId=@iVariantId and B.bInput=1 order by B.iRowIndex");
            db.AddInParameter(cmd, "@iVariantId", DbType.Int32, iVarientId);
            db.AddInParameter(cmd, "@iProductId", DbType.Int32, iProductId);
            DataSet ds = db.ExecuteDataSet(cmd);
            decimal dOutputQty = Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
            List<BOMExplodedDataFirstLevel> lstLines = new List<BOMExplodedDataFirstLevel>();
            foreach (DataRow r in ds.Tables[1].Rows)
            {
                decimal dQty = Convert.ToDecimal(r["fQty"]) * dQuantity / (dOutputQty == 0 ? 1 : dOutputQty);
                decimal dScrap = Convert.ToDecimal(r["dScrapPerc"]);
                lstLines.Add(new BOMExplodedDataFirstLevel
                {
                    ProductId = Convert.ToInt32(r["iProductId"]),
                    Unit = ToInt(r["iUnit"]),
                    Quantity = ToInt(r["iScrapType"]) == 1 ? dQty + dScrap : dQty + dQty * dScrap / 100,
                    Rate = Convert.ToDecimal(r["fRate"]),
                    iAlternateOf = Convert.ToInt32(r["iAlternateOf"]),
                    iInvTagValue = Convert.ToInt32(r["iInvTagValue"]),
                    iBaseUnit = ToInt(r["iDefaultBaseUnit"])
                });
            }
            return lstLines.ToArray();
        }

        /// <summary>
        /// A page of the BOM list, newest first (iPageNo from 0): id, code, name, description and
        /// main output product of each BOM.
        /// </summary>
        public List<string[]> LoadBOMLanding(int iPageNo, int iPageCount, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = db.GetSqlStringCommand(@"select BH.iBomId,BH.sCode,BH.sName,isnull(BH.sDescription,'') sDescription,isnull(
                (select top 1 P.sName from mMRP_BomVariantHeader VH inner join mMRP_BomBody BB on BB.iVariantId=VH.iVariantId
                inner join vmCore_Product P on P.iMasterId=BB.iProductId and P.iTreeId=0 where VH.iBomId=BH.iBomId and BB.bInput=0 and BB.bMainOutput=1),'') sProduct
                from mMRP_BomHeader BH order by BH.iBomId desc offset @iSkip rows fetch next @iTake rows only");
            db.AddInParameter(cmd, "@iSkip", DbType.Int32, iPageNo * iPageCount);
            db.AddInParameter(cmd, "@iTake", DbType.Int32, iPageCount);
            return db.ExecuteDataSet(cmd).Tables[0].Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(Convert.ToString).ToArray()).ToList();
        }

        private static int ToInt(object o) { return o == DBNull.Value ? 0 : Convert.ToInt32(o); }

        private static long ToLong(object o) { return o == DBNull.Value ? 0 : Convert.ToInt64(o); }
    }
}
