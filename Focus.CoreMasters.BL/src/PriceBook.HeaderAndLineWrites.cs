using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// PriceBook's private helpers that no piece holds: the header and line writes of a save, an
    /// edit, a received (synced) book and a manually imported one, the reading of lines for the
    /// rate updates, the rate update from another book's purchase or sales rates, and the XML
    /// line of the exports. A header is new when created here (created = modified date), edited
    /// when its modified date moved on; iLocationId is the location it was created at,
    /// iEditingLocation the one that last changed it, bEditedFrom set when that is another
    /// location, as the data-sync export reads them.
    /// </summary>
    public partial class PriceBook
    {
        private const string NOW = "dbo.fCore_DateTimeToInt(dbo.fCore_GetDate())";

        private const string DETAIL_COLUMNS = "iProductId, {1}, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit, " +
            "fVal0, fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7, fVal8, fVal9, fVal10, fVal11, fVal12, fVal13";
        private const string DETAIL_VALUES = "@iProductId, @iAccountId, @iTagId, @iCurrency, @iStartDate, @iEndDate, @fMinQty, @fMaxQty, @iUnit, " +
            "@fVal0, @fVal1, @fVal2, @fVal3, @fVal4, @fVal5, @fVal6, @fVal7, @fVal8, @fVal9, @fVal10, @fVal11, @fVal12, @fVal13";

        private static string HeaderTable(bool bFlag)
        {
            return bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
        }

        private static string DetailsTable(bool bFlag)
        {
            return bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
        }

        /// <summary>
        /// The party column of a book's lines: the vendor tag for buying, the account for selling.
        /// </summary>
        private static string AccountColumn(bool bFlag)
        {
            return bFlag ? "iVendorTagId" : "iAccountId";
        }

        private object ExecuteScalar(DbCommand cmd, DbTransaction trans)
        {
            return trans != null ? m_objDB.ExecuteScalar(cmd, trans) : m_objDB.ExecuteScalar(cmd);
        }

        private void ExecuteNonQuery(DbCommand cmd, DbTransaction trans)
        {
            if (trans != null)
                m_objDB.ExecuteNonQuery(cmd, trans);
            else
                m_objDB.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// The key and the rates of a line as the parameters of DETAIL_VALUES.
        /// </summary>
        private void AddDetailParameters(DbCommand cmd, PriceBookDetails objDet)
        {
            m_objDB.AddInParameter(cmd, "@iProductId", DbType.Int32, objDet.ProductId);
            m_objDB.AddInParameter(cmd, "@iAccountId", DbType.Int32, objDet.AccountId);
            m_objDB.AddInParameter(cmd, "@iTagId", DbType.Int32, objDet.TagId);
            m_objDB.AddInParameter(cmd, "@iCurrency", DbType.Int32, objDet.CurrencyId);
            m_objDB.AddInParameter(cmd, "@iStartDate", DbType.Int32, objDet.StartDate);
            m_objDB.AddInParameter(cmd, "@iEndDate", DbType.Int32, objDet.EndDate);
            m_objDB.AddInParameter(cmd, "@fMinQty", DbType.Decimal, objDet.MinQty);
            m_objDB.AddInParameter(cmd, "@fMaxQty", DbType.Decimal, objDet.MaxQty);
            m_objDB.AddInParameter(cmd, "@iUnit", DbType.Int32, objDet.UnitId);
            decimal[] arrVals = { objDet.Val0, objDet.Val1, objDet.Val2, objDet.Val3, objDet.Val4, objDet.Val5, objDet.Val6,
                                  objDet.Val7, objDet.Val8, objDet.Val9, objDet.Val10, objDet.Val11, objDet.Val12, objDet.Val13 };
            for (int i = 0; i < arrVals.Length; i++)
                m_objDB.AddInParameter(cmd, "@fVal" + i, DbType.Decimal, arrVals[i]);
        }

        /// <summary>
        /// Inserts a price book header created at this location (created and modified now, not
        /// deleted, iEditingLocation the creating location) and returns its id.
        /// </summary>
        private int SavePriceBookHeader(DbTransaction trans, string sPriceBookName, short iCustomizeDisplay, bool bActive, int iLocationId,
            bool bEditedFrom, bool bFlag, ref int iErrorNo, ref string strErrorMsg, string sAbbr)
        {
            DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                @"INSERT INTO {0}(sPriceBookName, bActive, iLocationId, bEditedFrom, iCustomizeDisplay, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation, sAbbr)
                  VALUES(@sPriceBookName, @bActive, @iLocationId, @bEditedFrom, @iCustomizeDisplay, {1}, {1}, 0, 0, @iLocationId, @sAbbr);
                  SELECT CAST(SCOPE_IDENTITY() AS INT)", HeaderTable(bFlag), NOW));
            m_objDB.AddInParameter(cmd, "@sPriceBookName", DbType.String, sPriceBookName);
            m_objDB.AddInParameter(cmd, "@bActive", DbType.Boolean, bActive);
            m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
            m_objDB.AddInParameter(cmd, "@bEditedFrom", DbType.Boolean, bEditedFrom);
            m_objDB.AddInParameter(cmd, "@iCustomizeDisplay", DbType.Int16, iCustomizeDisplay);
            m_objDB.AddInParameter(cmd, "@sAbbr", DbType.String, sAbbr);
            return ExecuteHeaderSave(cmd, trans, "SavePriceBookHeader", ref iErrorNo, ref strErrorMsg);
        }

        /// <summary>
        /// Runs a header save returning the book's id; on an error logs it under strMethod and
        /// returns 0 with the error set.
        /// </summary>
        private int ExecuteHeaderSave(DbCommand cmd, DbTransaction trans, string strMethod, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                return Convert.ToInt32(ExecuteScalar(cmd, trans));
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format(strMethod + " : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = (int)PriceBookValidations.GeneralError;
                strErrorMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Inserts a line at iSequenceNumber, created and modified now at iLocationId by iUserId,
        /// unless a live line of its key is in the book: iSequenceNumber when written, else 0.
        /// </summary>
        private int InsertPriceBookDetailIfNew(DbTransaction trans, int iPriceBookId, int iSequenceNumber, PriceBookDetails objDet, bool bFlag,
            int iLocationId, int iUserId)
        {
            DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                @"IF NOT EXISTS(SELECT iPriceBookId FROM {0} WHERE iPriceBookId = @iPriceBookId AND iProductId = @iProductId AND {1} = @iAccountId
                    AND iTagId = @iTagId AND iCurrency = @iCurrency AND iStartDate = @iStartDate AND iEndDate = @iEndDate AND fMinQty = @fMinQty
                    AND fMaxQty = @fMaxQty AND iUnit = @iUnit AND bMarkDeleted = 0)
                  BEGIN
                    INSERT INTO {0}(iSequenceNumber, iPriceBookId, " + DETAIL_COLUMNS + @", iLocationId, bEditedFrom, iCreatedDate, iModifiedDate,
                    bMarkDeleted, iSyncReceivedDate, iEditingLocation, iCreatedBy, iModifiedBy)
                    VALUES(@iSequenceNumber, @iPriceBookId, " + DETAIL_VALUES + @", @iLocationId, 0, {2}, {2}, 0, 0, @iLocationId, @iUserId, @iUserId);
                    SELECT @iSequenceNumber
                  END", DetailsTable(bFlag), AccountColumn(bFlag), NOW));
            m_objDB.AddInParameter(cmd, "@iSequenceNumber", DbType.Int32, iSequenceNumber);
            m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, iPriceBookId);
            AddDetailParameters(cmd, objDet);
            m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
            m_objDB.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
            return Convert.ToInt32(ExecuteScalar(cmd, trans));
        }

        /// <summary>
        /// Inserts one line at the given sequence number, created and modified now at iLocationId
        /// by iUserId.
        /// </summary>
        private void InsertPriceBookDetail(DbTransaction trans, int iPriceBookId, int iSequenceNumber, PriceBookDetails objDet, bool bFlag,
            int iLocationId, int iUserId)
        {
            DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                @"INSERT INTO {0}(iSequenceNumber, iPriceBookId, " + DETAIL_COLUMNS + @", iLocationId, bEditedFrom, iCreatedDate, iModifiedDate,
                  bMarkDeleted, iSyncReceivedDate, iEditingLocation, iCreatedBy, iModifiedBy)
                  VALUES(@iSequenceNumber, @iPriceBookId, " + DETAIL_VALUES + @", @iLocationId, 0, {2}, {2}, 0, 0, @iLocationId, @iUserId, @iUserId)",
                DetailsTable(bFlag), AccountColumn(bFlag), NOW));
            m_objDB.AddInParameter(cmd, "@iSequenceNumber", DbType.Int32, iSequenceNumber);
            m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, iPriceBookId);
            AddDetailParameters(cmd, objDet);
            m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
            m_objDB.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
            ExecuteNonQuery(cmd, trans);
        }

        /// <summary>
        /// Writes an edited line over the line of its sequence number (its key, rates and deleted
        /// mark), modified now at iLocationId by iUserId.
        /// </summary>
        private void UpdatePriceBookDetail(DbTransaction trans, int iPriceBookId, PriceBookDetails objDet, bool bFlag, int iLocationId, int iUserId)
        {
            DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                @"UPDATE {0} SET iProductId = @iProductId, {1} = @iAccountId, iTagId = @iTagId, iCurrency = @iCurrency, iStartDate = @iStartDate,
                  iEndDate = @iEndDate, fMinQty = @fMinQty, fMaxQty = @fMaxQty, iUnit = @iUnit, fVal0 = @fVal0, fVal1 = @fVal1, fVal2 = @fVal2,
                  fVal3 = @fVal3, fVal4 = @fVal4, fVal5 = @fVal5, fVal6 = @fVal6, fVal7 = @fVal7, fVal8 = @fVal8, fVal9 = @fVal9, fVal10 = @fVal10,
                  fVal11 = @fVal11, fVal12 = @fVal12, fVal13 = @fVal13, bMarkDeleted = @bMarkDeleted, iModifiedDate = {2},
                  iEditingLocation = @iLocationId, bEditedFrom = CASE WHEN iLocationId <> @iLocationId THEN 1 ELSE 0 END, iModifiedBy = @iUserId
                  WHERE iPriceBookId = @iPriceBookId AND iSequenceNumber = @iSequenceNumber", DetailsTable(bFlag), AccountColumn(bFlag), NOW));
            AddDetailParameters(cmd, objDet);
            m_objDB.AddInParameter(cmd, "@bMarkDeleted", DbType.Boolean, objDet.MarkDeleted);
            m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
            m_objDB.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
            m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, iPriceBookId);
            m_objDB.AddInParameter(cmd, "@iSequenceNumber", DbType.Int32, objDet.SequenceNumber);
            ExecuteNonQuery(cmd, trans);
        }

        /// <summary>
        /// Inserts the lines of a new book, numbered from iStartSequence on in their order; a line
        /// marked deleted is not written. Each written sequence number goes to SeqNum (the lines
        /// the authorization then takes up).
        /// </summary>
        private void SavePriceBookDetails(DbTransaction trans, int iPriceBookId, PriceBookDetails[] arrDetails, bool bFlag, int iStartSequence,
            PriceBookHeader objPriceBookHeader, int iLocationId, int iYearId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg, ref List<int> SeqNum)
        {
            try
            {
                int iSequenceNumber = iStartSequence;
                foreach (PriceBookDetails objDet in arrDetails ?? new PriceBookDetails[0])
                {
                    if (objDet.MarkDeleted)
                        continue;
                    InsertPriceBookDetail(trans, iPriceBookId, iSequenceNumber, objDet, bFlag, iLocationId, objPriceBookHeader.iUserId);
                    SeqNum.Add(iSequenceNumber);
                    iSequenceNumber++;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format("SavePriceBookDetails : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = (int)PriceBookValidations.GeneralError;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Saves an edited book: the header's name, abbreviation, display and active flag, edited
        /// now at iLocationId; of its lines, a new one (no sequence number) is added after the
        /// book's highest number and goes to SeqNum, one marked deleted is marked so, and one
        /// flagged as edited (IsEdited or RateEidted) takes the new key and rates and goes to
        /// ModifiedSeqNum. Lines sent unchanged stay as they are.
        /// </summary>
        private void UpdateHeaderAndSavePriceBookDetails(ref DbTransaction trans, PriceBookHeader objPriceBookHeader, PriceBookDetails[] arrDetails,
            ref int iErrorNo, ref string strErrorMsg, bool bFlag, int iLocationId, int iYearId, ref List<int> SeqNum, ref List<int> ModifiedSeqNum)
        {
            try
            {
                DbCommand cmdHeader = m_objDB.GetSqlStringCommand(string.Format(
                    @"UPDATE {0} SET sPriceBookName = @sPriceBookName, sAbbr = @sAbbr, bActive = @bActive, iCustomizeDisplay = @iCustomizeDisplay,
                      iModifiedDate = {1}, iEditingLocation = @iLocationId, bEditedFrom = CASE WHEN iLocationId <> @iLocationId THEN 1 ELSE 0 END
                      WHERE iPriceBookId = @iPriceBookId", HeaderTable(bFlag), NOW));
                m_objDB.AddInParameter(cmdHeader, "@sPriceBookName", DbType.String, objPriceBookHeader.PriceBookName.Trim());
                m_objDB.AddInParameter(cmdHeader, "@sAbbr", DbType.String, objPriceBookHeader.sAbbr);
                m_objDB.AddInParameter(cmdHeader, "@bActive", DbType.Boolean, objPriceBookHeader.Active);
                m_objDB.AddInParameter(cmdHeader, "@iCustomizeDisplay", DbType.Int16, objPriceBookHeader.CustomizeDisplay);
                m_objDB.AddInParameter(cmdHeader, "@iLocationId", DbType.Int32, iLocationId);
                m_objDB.AddInParameter(cmdHeader, "@iPriceBookId", DbType.Int32, objPriceBookHeader.PriceBookId);
                ExecuteNonQuery(cmdHeader, trans);

                int iMaxSequenceNumber = GetMaxSequenceNumber(ref trans, objPriceBookHeader.PriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);
                if (iErrorNo != 0)
                    return;
                foreach (PriceBookDetails objDet in arrDetails ?? new PriceBookDetails[0])
                {
                    if (objDet.SequenceNumber <= 0)
                    {
                        if (objDet.MarkDeleted)
                            continue;
                        iMaxSequenceNumber++;
                        InsertPriceBookDetail(trans, objPriceBookHeader.PriceBookId, iMaxSequenceNumber, objDet, bFlag, iLocationId, objPriceBookHeader.iUserId);
                        SeqNum.Add(iMaxSequenceNumber);
                    }
                    else if (objDet.MarkDeleted || objDet.IsEdited != 0 || objDet.RateEidted != 0)
                    {
                        UpdatePriceBookDetail(trans, objPriceBookHeader.PriceBookId, objDet, bFlag, iLocationId, objPriceBookHeader.iUserId);
                        if (!objDet.MarkDeleted)
                            ModifiedSeqNum.Add(objDet.SequenceNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format("UpdateHeaderAndSavePriceBookDetails : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = (int)PriceBookValidations.GeneralError;
                strErrorMsg = ex.Message;
            }
        }

        /// <summary>
        /// The highest sequence number of a book's lines (deleted ones included, so a number is
        /// never given twice), 0 for none.
        /// </summary>
        private int GetMaxSequenceNumber(ref DbTransaction trans, int iPriceBookId, bool bFlag, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                    "SELECT ISNULL(MAX(iSequenceNumber), 0) FROM {0} WHERE iPriceBookId = @iPriceBookId", DetailsTable(bFlag)));
                m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, iPriceBookId);
                return Convert.ToInt32(ExecuteScalar(cmd, trans));
            }
            catch (Exception ex)
            {
                iErrorNo = (int)PriceBookValidations.GeneralError;
                strErrorMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// The lines a rate update's query selects (the book, the key columns with the party as
        /// iAccountId, and fVal0 to fVal13).
        /// </summary>
        private List<PriceBookDetails> GetPriceBookDetailsFromQuery(string strQuery, ref int iErrorNo, ref string strErrorMsg)
        {
            List<PriceBookDetails> lstDetails = new List<PriceBookDetails>();
            try
            {
                using (IDataReader dr = m_objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    while (dr.Read())
                    {
                        lstDetails.Add(new PriceBookDetails()
                        {
                            PriceBookId = Convert.ToInt32(dr["iPriceBookId"]),
                            ProductId = Convert.ToInt32(dr["iProductId"]),
                            AccountId = Convert.ToInt32(dr["iAccountId"]),
                            TagId = Convert.ToInt32(dr["iTagId"]),
                            CurrencyId = Convert.ToInt32(dr["iCurrency"]),
                            StartDate = Convert.ToInt32(dr["iStartDate"]),
                            EndDate = Convert.ToInt32(dr["iEndDate"]),
                            MinQty = Convert.ToDecimal(dr["fMinQty"]),
                            MaxQty = Convert.ToDecimal(dr["fMaxQty"]),
                            UnitId = Convert.ToInt32(dr["iUnit"]),
                            Val0 = dr["fVal0"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["fVal0"]),
                            Val1 = Convert.ToDecimal(dr["fVal1"]),
                            Val2 = Convert.ToDecimal(dr["fVal2"]),
                            Val3 = Convert.ToDecimal(dr["fVal3"]),
                            Val4 = Convert.ToDecimal(dr["fVal4"]),
                            Val5 = Convert.ToDecimal(dr["fVal5"]),
                            Val6 = Convert.ToDecimal(dr["fVal6"]),
                            Val7 = Convert.ToDecimal(dr["fVal7"]),
                            Val8 = Convert.ToDecimal(dr["fVal8"]),
                            Val9 = Convert.ToDecimal(dr["fVal9"]),
                            Val10 = Convert.ToDecimal(dr["fVal10"]),
                            Val11 = Convert.ToDecimal(dr["fVal11"]),
                            Val12 = Convert.ToDecimal(dr["fVal12"]),
                            Val13 = Convert.ToDecimal(dr["fVal13"])
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format("GetPriceBookDetailsFromQuery : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = (int)PriceBookValidations.GeneralError;
                strErrorMsg = ex.Message;
            }
            return lstDetails;
        }

        /// <summary>
        /// The new rate of a rate update from a line's rate: action 1 adds dAmt (an amount, or a
        /// percentage of the rate when bActionType), 2 takes it off, 3 keeps the rate; any other
        /// action gives 0 (no line written).
        /// </summary>
        internal static decimal GetUpdatedRate(decimal dRate, int iAction, bool bActionType, decimal dAmt)
        {
            decimal dChange = bActionType ? (dRate * dAmt) / 100 : dAmt;
            switch (iAction)
            {
                case 1:
                    return dRate + dChange;
                case 2:
                    return dRate - dChange;
                case 3:
                    return dRate;
            }
            return 0;
        }

        /// <summary>
        /// Updates a book from another book's rates (iPriceType PurchasePrice: a buying book's,
        /// SalesPrice: a selling book's): the source's live lines that meet objDet_Filter, each with
        /// the key values objDet_FindUpdate sets in place of its own and its rate changed by the
        /// action, are added to the book after its highest sequence number, unless a live line of
        /// that key is there; with bAppendOrOverride false the book's lines meeting the filter are
        /// marked deleted first. A line with a rate of 0 or less is left out. Each added line is
        /// taken into the book's authorization when one is set.
        /// </summary>
        private void UpdatePriceBookAccordingPurchaseOrSalesPrice(DbTransaction dbTransaction, int iPriceBookId, int iUpdateUsingPriceBookId,
            PriceBookDetails objDet_Filter, PriceBookDetails objDet_FindUpdate, int iAction, int iPriceType, bool bActionType, decimal dAmt,
            ref int iErrorNo, ref string strErrorMsg, bool bFlag, bool bAppendOrOverride, int iEntryLocationId, int iUserId, int iCompanyId)
        {
            try
            {
                bool bSourceBuying = iPriceType == (int)PriceBookUpdateType.PurchasePrice;
                string strQuery = string.Format(@"SELECT Det.iPriceBookId, iProductId, {2} AS iAccountId, iTagId, iCurrency, iStartDate, iEndDate, fMinQty, fMaxQty, iUnit,
                    isnull(fVal0,0)fVal0, isnull(fVal1,0)fVal1, isnull(fVal2,0)fVal2, isnull(fVal3,0)fVal3, isnull(fVal4,0)fVal4, isnull(fVal5,0)fVal5, isnull(fVal6,0)fVal6,
                    isnull(fVal7,0)fVal7, isnull(fVal8,0)fVal8, isnull(fVal9,0)fVal9, isnull(fVal10,0)fVal10, isnull(fVal11,0)fVal11, isnull(fVal12,0)fVal12, isnull(fVal13,0)fVal13
                    FROM {0} Det With (ReadUncommitted) JOIN {1} Header With (ReadUncommitted) ON Det.iPriceBookId = Header.iPriceBookId
                    WHERE (Det.iPriceBookId = {3} or {3} <= 0) AND (Det.iProductId = {4} or {4} = 0) AND (Det.{2} = {5} or {5} = 0)
                    AND (Det.iTagId = {6} or {6} = 0) AND (Det.iStartDate >= {7} or {7} = 0) AND (Det.iEndDate <= {8} or {8} = 0)
                    AND (iCurrency = {9} or {9} <= 0) AND (iUnit = {10} or {10} = 0) AND (fMinQty >= {11} or {11} = 0) AND (fMaxQty <= {12} or {12} = 0)
                    AND Det.bMarkDeleted = 0 ORDER BY iSequenceNumber ASC",
                    DetailsTable(bSourceBuying), HeaderTable(bSourceBuying), AccountColumn(bSourceBuying), iUpdateUsingPriceBookId,
                    objDet_Filter.ProductId, objDet_Filter.AccountId, objDet_Filter.TagId, objDet_Filter.StartDate, objDet_Filter.EndDate,
                    objDet_Filter.CurrencyId, objDet_Filter.UnitId, objDet_Filter.MinQty, objDet_Filter.MaxQty);
                List<PriceBookDetails> lstPBDetails = GetPriceBookDetailsFromQuery(strQuery, ref iErrorNo, ref strErrorMsg);
                if (iErrorNo != 0)
                    return;

                if (!bAppendOrOverride)
                {
                    DeleteOneRowOfPriceBookDetails(dbTransaction, objDet_Filter, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);
                }

                int iMaxSequenceNumber = GetMaxSequenceNumber(ref dbTransaction, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);
                foreach (PriceBookDetails objPBDet in lstPBDetails)
                {
                    decimal dNewRate = GetUpdatedRate(objPBDet.Val0, iAction, bActionType, dAmt);
                    if (dNewRate <= 0)
                        continue;
                    PriceBookDetails objNew = objPBDet;
                    objNew.ProductId = objDet_FindUpdate.ProductId > 0 ? objDet_FindUpdate.ProductId : objPBDet.ProductId;
                    objNew.AccountId = objDet_FindUpdate.AccountId > 0 ? objDet_FindUpdate.AccountId : objPBDet.AccountId;
                    objNew.TagId = objDet_FindUpdate.TagId > 0 ? objDet_FindUpdate.TagId : objPBDet.TagId;
                    objNew.CurrencyId = objDet_FindUpdate.CurrencyId > 0 ? objDet_FindUpdate.CurrencyId : objPBDet.CurrencyId;
                    objNew.StartDate = objDet_FindUpdate.StartDate > 0 ? objDet_FindUpdate.StartDate : objPBDet.StartDate;
                    objNew.EndDate = objDet_FindUpdate.EndDate > 0 ? objDet_FindUpdate.EndDate : objPBDet.EndDate;
                    objNew.MinQty = objDet_FindUpdate.MinQty > 0 ? objDet_FindUpdate.MinQty : objPBDet.MinQty;
                    objNew.MaxQty = objDet_FindUpdate.MaxQty > 0 ? objDet_FindUpdate.MaxQty : objPBDet.MaxQty;
                    objNew.UnitId = objDet_FindUpdate.UnitId > 0 ? objDet_FindUpdate.UnitId : objPBDet.UnitId;
                    objNew.Val0 = dNewRate;

                    int iNewInsertedSeqNo = InsertPriceBookDetailIfNew(dbTransaction, iPriceBookId, iMaxSequenceNumber + 1, objNew, bFlag, iEntryLocationId, iUserId);
                    if (iNewInsertedSeqNo == iMaxSequenceNumber + 1)
                    {
                        iMaxSequenceNumber = iNewInsertedSeqNo;
                        m_iPBModifiedDate = (int)new Date().GetToday(this.m_objCalType);
                        if (this.AuthorizationExists(iCompanyId, (bFlag ? PriceBookType.Buying : PriceBookType.Selling)))
                        {
                            PriceBookAuth objPBAuth = new PriceBookAuth();
                            objPBAuth.PricebookId = iPriceBookId;
                            objPBAuth.ePbType = (bFlag ? PriceBookType.Buying : PriceBookType.Selling);
                            objPBAuth.SequenceNo = iNewInsertedSeqNo;
                            objPBAuth.PricebookName = objDet_FindUpdate.PriceBookName;
                            this.GetPricebookAuthorization(iCompanyId, objPBAuth, ref dbTransaction, ref iErrorNo, ref strErrorMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format("UpdatePriceBookAccordingPurchaseOrSalesPrice : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                iErrorNo = 1;
                strErrorMsg = ex.Message;
                dbTransaction.Rollback();
            }
        }

        /// <summary>
        /// Saves a book received from another location: the header of that name created at that
        /// location is updated, else inserted, with the received values and dates; received now.
        /// Returns its id here, 0 on an error.
        /// </summary>
        private int SavePriceBookHeader_Import(DbTransaction trans, string sPriceBookName, short iCustomizeDisplay, bool bActive, int iLocationId,
            bool bMarkDeleted, bool bFlag, long iModifiedDate, long iSyncReceivedDate, int iEditingLocation, ref int iErrorNo, ref string strErrorMsg,
            bool bEditedFrom, bool bIsServer, long iCreatedDate, long iModified, string sAbbr)
        {
            DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                @"DECLARE @iPriceBookId INT
                  SELECT @iPriceBookId = iPriceBookId FROM {0} WHERE sPriceBookName = @sPriceBookName AND iLocationId = @iLocationId
                  IF @iPriceBookId IS NULL
                  BEGIN
                      INSERT INTO {0}(sPriceBookName, bActive, iLocationId, bEditedFrom, iCustomizeDisplay, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation, sAbbr)
                      VALUES(@sPriceBookName, @bActive, @iLocationId, @bEditedFrom, @iCustomizeDisplay, @iCreatedDate, @iModifiedDate, @bMarkDeleted, {1}, @iEditingLocation, @sAbbr)
                      SET @iPriceBookId = SCOPE_IDENTITY()
                  END
                  ELSE
                      UPDATE {0} SET bActive = @bActive, bEditedFrom = @bEditedFrom, iCustomizeDisplay = @iCustomizeDisplay, iModifiedDate = @iModifiedDate,
                      bMarkDeleted = @bMarkDeleted, iSyncReceivedDate = {1}, iEditingLocation = @iEditingLocation, sAbbr = @sAbbr
                      WHERE iPriceBookId = @iPriceBookId
                  SELECT @iPriceBookId", HeaderTable(bFlag), NOW));
            m_objDB.AddInParameter(cmd, "@sPriceBookName", DbType.String, sPriceBookName);
            m_objDB.AddInParameter(cmd, "@bActive", DbType.Boolean, bActive);
            m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
            m_objDB.AddInParameter(cmd, "@bEditedFrom", DbType.Boolean, bEditedFrom);
            m_objDB.AddInParameter(cmd, "@iCustomizeDisplay", DbType.Int16, iCustomizeDisplay);
            m_objDB.AddInParameter(cmd, "@iCreatedDate", DbType.Int64, iCreatedDate);
            m_objDB.AddInParameter(cmd, "@iModifiedDate", DbType.Int64, iModified);
            m_objDB.AddInParameter(cmd, "@bMarkDeleted", DbType.Boolean, bMarkDeleted);
            m_objDB.AddInParameter(cmd, "@iEditingLocation", DbType.Int32, iEditingLocation);
            m_objDB.AddInParameter(cmd, "@sAbbr", DbType.String, string.IsNullOrEmpty(sAbbr) ? sPriceBookName : sAbbr);
            return ExecuteHeaderSave(cmd, trans, "SavePriceBookHeader_Import", ref iErrorNo, ref strErrorMsg);
        }

        /// <summary>
        /// Saves a received book's lines by their sequence numbers: a line of that number is
        /// updated, else inserted, with the received values, dates and locations; received now.
        /// </summary>
        private void SavePriceBookDetails_Import(DbTransaction trans, int iPriceBookId, PriceBookDetails[] arrDetails, bool bFlag, int iRecordId,
            ref int iErrorNo, ref string strErrorMsg, bool bIsServer)
        {
            foreach (PriceBookDetails objDet in arrDetails ?? new PriceBookDetails[0])
            {
                DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                    @"IF EXISTS(SELECT iPriceBookId FROM {0} WHERE iPriceBookId = @iPriceBookId AND iSequenceNumber = @iSequenceNumber)
                          UPDATE {0} SET iProductId = @iProductId, {1} = @iAccountId, iTagId = @iTagId, iCurrency = @iCurrency, iStartDate = @iStartDate,
                          iEndDate = @iEndDate, fMinQty = @fMinQty, fMaxQty = @fMaxQty, iUnit = @iUnit, fVal0 = @fVal0, fVal1 = @fVal1, fVal2 = @fVal2,
                          fVal3 = @fVal3, fVal4 = @fVal4, fVal5 = @fVal5, fVal6 = @fVal6, fVal7 = @fVal7, fVal8 = @fVal8, fVal9 = @fVal9, fVal10 = @fVal10,
                          fVal11 = @fVal11, fVal12 = @fVal12, fVal13 = @fVal13, bEditedFrom = @bEditedFrom, iModifiedDate = @iModifiedDate,
                          bMarkDeleted = @bMarkDeleted, iSyncReceivedDate = {2}, iEditingLocation = @iEditingLocation, iModifiedBy = @iModifiedBy
                          WHERE iPriceBookId = @iPriceBookId AND iSequenceNumber = @iSequenceNumber
                      ELSE
                          INSERT INTO {0}(iSequenceNumber, iPriceBookId, " + DETAIL_COLUMNS + @", iLocationId, bEditedFrom, iCreatedDate, iModifiedDate,
                          bMarkDeleted, iSyncReceivedDate, iEditingLocation, iCreatedBy, iModifiedBy)
                          VALUES(@iSequenceNumber, @iPriceBookId, " + DETAIL_VALUES + @", @iLocationId, @bEditedFrom, @iCreatedDate, @iModifiedDate,
                          @bMarkDeleted, {2}, @iEditingLocation, @iCreatedBy, @iModifiedBy)", DetailsTable(bFlag), AccountColumn(bFlag), NOW));
                m_objDB.AddInParameter(cmd, "@iSequenceNumber", DbType.Int32, objDet.SequenceNumber);
                m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, iPriceBookId);
                AddDetailParameters(cmd, objDet);
                m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, objDet.LocatoinId);
                m_objDB.AddInParameter(cmd, "@bEditedFrom", DbType.Boolean, objDet.EditedFrom);
                m_objDB.AddInParameter(cmd, "@iCreatedDate", DbType.Int64, objDet.CreatedDate);
                m_objDB.AddInParameter(cmd, "@iModifiedDate", DbType.Int64, objDet.ModifiedDate);
                m_objDB.AddInParameter(cmd, "@bMarkDeleted", DbType.Boolean, objDet.MarkDeleted);
                m_objDB.AddInParameter(cmd, "@iEditingLocation", DbType.Int32, objDet.EditingLocation);
                m_objDB.AddInParameter(cmd, "@iCreatedBy", DbType.Int32, objDet.CreatedBy);
                m_objDB.AddInParameter(cmd, "@iModifiedBy", DbType.Int32, objDet.ModifiedBy);
                ExecuteNonQuery(cmd, trans);
            }
        }

        /// <summary>
        /// Saves a manually imported book's header: the live book of that name is taken (its
        /// active flag and display as imported, modified now), else one is created here at
        /// iLocationId. Returns its id, 0 on an error. trans may be null (no transaction).
        /// </summary>
        private int SavePriceBookHeader_ManualImport(DbTransaction trans, string sPriceBookName, short iCustomizeDisplay, bool bActive, int iLocationId,
            bool bMarkDeleted, bool bFlag, long iModifiedDate, long iSyncReceivedDate, int iEditingLocation, ref int iErrorNo, ref string strErrorMsg)
        {
            DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                @"DECLARE @iPriceBookId INT
                  SELECT @iPriceBookId = iPriceBookId FROM {0} WHERE sPriceBookName = @sPriceBookName AND bMarkDeleted = 0
                  IF @iPriceBookId IS NULL
                  BEGIN
                      INSERT INTO {0}(sPriceBookName, bActive, iLocationId, bEditedFrom, iCustomizeDisplay, iCreatedDate, iModifiedDate, bMarkDeleted, iSyncReceivedDate, iEditingLocation, sAbbr)
                      VALUES(@sPriceBookName, @bActive, @iLocationId, 0, @iCustomizeDisplay, {1}, {1}, 0, 0, @iLocationId, @sPriceBookName)
                      SET @iPriceBookId = SCOPE_IDENTITY()
                  END
                  ELSE
                      UPDATE {0} SET bActive = @bActive, iCustomizeDisplay = @iCustomizeDisplay, iModifiedDate = {1}, iEditingLocation = @iLocationId,
                      bEditedFrom = CASE WHEN iLocationId <> @iLocationId THEN 1 ELSE 0 END
                      WHERE iPriceBookId = @iPriceBookId
                  SELECT @iPriceBookId", HeaderTable(bFlag), NOW));
            m_objDB.AddInParameter(cmd, "@sPriceBookName", DbType.String, sPriceBookName);
            m_objDB.AddInParameter(cmd, "@bActive", DbType.Boolean, bActive);
            m_objDB.AddInParameter(cmd, "@iLocationId", DbType.Int32, iLocationId);
            m_objDB.AddInParameter(cmd, "@iCustomizeDisplay", DbType.Int16, iCustomizeDisplay);
            return ExecuteHeaderSave(cmd, trans, "SavePriceBookHeader_ManualImport", ref iErrorNo, ref strErrorMsg);
        }

        /// <summary>
        /// Adds a manually imported book's live lines after its highest sequence number, each
        /// unless a live line of the same key is there. trans may be null (no transaction).
        /// </summary>
        private void SavePriceBookDetails_ManualImport(DbTransaction trans, int iPriceBookId, PriceBookDetails[] arrDetails, bool bFlag, int iRecordId,
            ref int iErrorNo, ref string strErrorMsg)
        {
            int iMaxSequenceNumber = GetMaxSequenceNumber(ref trans, iPriceBookId, bFlag, ref iErrorNo, ref strErrorMsg);
            foreach (PriceBookDetails objDet in arrDetails ?? new PriceBookDetails[0])
            {
                if (objDet.MarkDeleted)
                    continue;
                if (InsertPriceBookDetailIfNew(trans, iPriceBookId, iMaxSequenceNumber + 1, objDet, bFlag, objDet.LocatoinId, objDet.CreatedBy) == iMaxSequenceNumber + 1)
                    iMaxSequenceNumber++;
            }
        }

        /// <summary>
        /// Marks lines of a book deleted (modified now by iUserId): the given lines by their
        /// sequence numbers, or with bIsTotalPriceBookDelete the book itself and all its lines.
        /// </summary>
        public void DeletePriceBookDetails(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, int iPriceBookId, PriceBookDetails[] arrPriceBookDetails,
            bool bIsTotalPriceBookDelete, bool bFlag, int iUserId)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection con = null;
            DbTransaction trans = null;
            try
            {
                con = m_objDB.CreateConnection();
                con.Open();
                trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
                if (bIsTotalPriceBookDelete)
                {
                    DbCommand cmdHeader = m_objDB.GetSqlStringCommand(string.Format(
                        "UPDATE {0} SET bMarkDeleted = 1, iModifiedDate = {1} WHERE iPriceBookId = @iPriceBookId", HeaderTable(bFlag), NOW));
                    m_objDB.AddInParameter(cmdHeader, "@iPriceBookId", DbType.Int32, iPriceBookId);
                    m_objDB.ExecuteNonQuery(cmdHeader, trans);
                }
                string strLines = bIsTotalPriceBookDelete ? "" : " AND iSequenceNumber = @iSequenceNumber";
                int[] arrSequence = bIsTotalPriceBookDelete ? new int[] { 0 } : Array.ConvertAll(arrPriceBookDetails ?? new PriceBookDetails[0], p => p.SequenceNumber);
                foreach (int iSequenceNumber in arrSequence)
                {
                    DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                        "UPDATE {0} SET bMarkDeleted = 1, iModifiedDate = {1}, iModifiedBy = @iUserId WHERE iPriceBookId = @iPriceBookId AND bMarkDeleted = 0{2}",
                        DetailsTable(bFlag), NOW, strLines));
                    m_objDB.AddInParameter(cmd, "@iUserId", DbType.Int32, iUserId);
                    m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, iPriceBookId);
                    if (!bIsTotalPriceBookDelete)
                        m_objDB.AddInParameter(cmd, "@iSequenceNumber", DbType.Int32, iSequenceNumber);
                    m_objDB.ExecuteNonQuery(cmd, trans);
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("PriceBookLog.txt", string.Format("DeletePriceBookDetails : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                if (trans != null && trans.Connection != null)
                    trans.Rollback();
                iErrorNo = (int)PriceBookValidations.GeneralError;
                strErrorMsg = ex.Message;
            }
            finally
            {
                if (con != null && con.State == ConnectionState.Open)
                    con.Close();
            }
        }

        /// <summary>
        /// Saves a book read from a spreadsheet (the client maps the file's columns, lstColMap, and
        /// finds the masters' ids by code or name, GetMastersForPricebookValidations): its lines
        /// with a product and a unit, the unit as the spreadsheet line holds it; with IsOverride
        /// an existing book's lines are marked deleted first. The book is saved as SavePriceBook
        /// saves it (a new book at iEntryLocationId). Returns the lines left out, one a line.
        /// </summary>
        public string SavePriceBook_Excel(int iCompanyId, ref int iErrorNo, ref string strErrorMsg, PriceBookHeaderImportExport objPriceBookHeader,
            bool bScreenIdentificationFlag, int iEntryLocationId, int iInvTag, int iLangId, List<ImportExternalFile> lstColMap, bool IsOverride)
        {
            System.Text.StringBuilder sbLeftOut = new System.Text.StringBuilder();
            List<PriceBookDetails> lstDetails = new List<PriceBookDetails>();
            PriceBookDetailsImportExport[] arrLines = objPriceBookHeader.PBDetailsImportExport ?? new PriceBookDetailsImportExport[0];
            for (int i = 0; i < arrLines.Length; i++)
            {
                if (arrLines[i].ProductId <= 0 || arrLines[i].UnitId <= 0)
                {
                    sbLeftOut.AppendLine(string.Format("Row {0}: {1} {2}", i + 1, arrLines[i].ProductCode ?? arrLines[i].ProductName, arrLines[i].UnitCode ?? arrLines[i].UnitName));
                    continue;
                }
                PriceBookDetails objDet = arrLines[i];
                objDet.UnitId = arrLines[i].UnitId;
                objDet.SequenceNumber = 0;
                lstDetails.Add(objDet);
            }
            if (objPriceBookHeader.PriceBookId > 0 && IsOverride)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand cmd = m_objDB.GetSqlStringCommand(string.Format(
                    "UPDATE {0} SET bMarkDeleted = 1, iModifiedDate = {1}, iModifiedBy = @iUserId WHERE iPriceBookId = @iPriceBookId AND bMarkDeleted = 0",
                    DetailsTable(bScreenIdentificationFlag), NOW));
                m_objDB.AddInParameter(cmd, "@iUserId", DbType.Int32, objPriceBookHeader.iUserId);
                m_objDB.AddInParameter(cmd, "@iPriceBookId", DbType.Int32, objPriceBookHeader.PriceBookId);
                m_objDB.ExecuteNonQuery(cmd);
            }
            if (objPriceBookHeader.PriceBookId <= 0)
                objPriceBookHeader.LocationId = iEntryLocationId;
            objPriceBookHeader.sAbbr = objPriceBookHeader.sAbbr ?? string.Empty;
            objPriceBookHeader.PBDetails = lstDetails.ToArray();
            SavePriceBook(iCompanyId, ref iErrorNo, ref strErrorMsg, objPriceBookHeader, bScreenIdentificationFlag);
            return sbLeftOut.ToString();
        }

        /// <summary>
        /// Saves lines edited through the integration view: a line with no sequence number is
        /// added to its book (no currency: iDefltCurrencyId), one with a number is written over
        /// when edited or deleted; each book in its own transaction. False when a book fails.
        /// </summary>
        public bool UpdateViewPriceBookDetail(PriceBookDetailsForIntegration[] lstPriceBookDet, bool bFlag, int iEntryLocationId, int iDefltCurrencyId,
            ref int iErrorNo, ref string strErrorMsg, int iUserId, int iCompanyId)
        {
            m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            bool bSaved = true;
            foreach (IGrouping<int, PriceBookDetailsForIntegration> grpBook in (lstPriceBookDet ?? new PriceBookDetailsForIntegration[0]).GroupBy(p => p.PriceBookId))
            {
                DbConnection con = null;
                DbTransaction trans = null;
                try
                {
                    con = m_objDB.CreateConnection();
                    con.Open();
                    trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    int iMaxSequenceNumber = GetMaxSequenceNumber(ref trans, grpBook.Key, bFlag, ref iErrorNo, ref strErrorMsg);
                    foreach (PriceBookDetailsForIntegration objLine in grpBook)
                    {
                        PriceBookDetails objDet = new PriceBookDetails()
                        {
                            SequenceNumber = objLine.SequenceNumber, ProductId = objLine.ProductId, AccountId = objLine.AccountId, TagId = objLine.TagId,
                            CurrencyId = objLine.CurrencyId > 0 ? objLine.CurrencyId : iDefltCurrencyId, StartDate = objLine.StartDate, EndDate = objLine.EndDate,
                            MinQty = objLine.MinQty, MaxQty = objLine.MaxQty, UnitId = objLine.UnitId, MarkDeleted = objLine.MarkDeleted != 0,
                            Val0 = objLine.Val0, Val1 = objLine.Val1, Val2 = objLine.Val2, Val3 = objLine.Val3, Val4 = objLine.Val4, Val5 = objLine.Val5,
                            Val6 = objLine.Val6, Val7 = objLine.Val7, Val8 = objLine.Val8, Val9 = objLine.Val9, Val10 = objLine.Val10, Val11 = objLine.Val11,
                            Val12 = objLine.Val12, Val13 = objLine.Val13
                        };
                        if (objDet.SequenceNumber <= 0)
                        {
                            if (objDet.MarkDeleted)
                                continue;
                            iMaxSequenceNumber++;
                            InsertPriceBookDetail(trans, grpBook.Key, iMaxSequenceNumber, objDet, bFlag, iEntryLocationId, iUserId);
                        }
                        else if (objLine.IsEdited || objDet.MarkDeleted)
                        {
                            UpdatePriceBookDetail(trans, grpBook.Key, objDet, bFlag, iEntryLocationId, iUserId);
                        }
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("PriceBookLog.txt", string.Format("UpdateViewPriceBookDetail : {0} : {1} : {2}", DateTime.Now, ex.Message, ""));
                    if (trans != null && trans.Connection != null)
                        trans.Rollback();
                    iErrorNo = (int)PriceBookValidations.GeneralError;
                    strErrorMsg = ex.Message;
                    bSaved = false;
                }
                finally
                {
                    if (con != null && con.State == ConnectionState.Open)
                        con.Close();
                }
            }
            return bSaved;
        }

        /// <summary>
        /// Writes one element of the price book export with its text.
        /// </summary>
        private void WriteXMLLine(ref XmlWriter objWriter, string strElement, string strValue)
        {
            objWriter.WriteElementString(strElement, strValue);
        }
    }
}
