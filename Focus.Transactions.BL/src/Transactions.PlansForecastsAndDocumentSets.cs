/*
 * Reads and writes the MRP planning records, document sets, document order and product current
 * rates, each method opening its own database for the company id and, where it writes, running its
 * statements inside InTransaction with the same transaction object t. Most tables take the suffix
 * from Sfx, while document sets, document order and current rates use fixed table names. Headers
 * with child rows are saved the same way: the header is found or inserted, its old rows are
 * deleted and the rows now given are inserted again. Production orders move between locations as
 * XML files, one per source and destination pair, written by the export and read back by the
 * import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.MRP.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Planned independent orders (tMrp_PIO / tMrp_PIODetails), sales forecasts (tMrp_Forecast /
    /// tMrp_ForecastBody), production orders sent to and taken from other locations (an XML
    /// file of the orders), document sets (the layouts a voucher type prints together:
    /// tCore_DocumentSet / tCore_DocumentSetBody), the order documents are listed in, and the
    /// current rates of products (tCore_CurrentRates).
    /// </summary>
    public partial class Transactions
    {
        #region Planned independent orders

        /// <summary>A planned independent order by its document number (null when there is none).</summary>
        public PIOData LoadPIO(string strProdId, int iCompanyId)
        {
            // The id is read with the header and then used to load the detail rows.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            // Only the first row is used if more than one header carries the number.
            DataTable dt = Table(objDb, null, "select iPIOId, sDocNo, iDate, iInvTag, bRaisePOonPIR, bRaiseIssueReceipt from tMrp_PIO" + s + " where sDocNo = @p0", strProdId ?? "");
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            return new PIOData
            {
                DocNo = Convert.ToString(dr["sDocNo"]), Date = ToInt(dr["iDate"]), InvTag = ToInt(dr["iInvTag"]), RaisePOonPIR = Convert.ToBoolean(dr["bRaisePOonPIR"]), RaiseIssuetoProductionandReceiptfromProduction = Convert.ToBoolean(dr["bRaiseIssueReceipt"]),
                POIDetails = Table(objDb, null, "select iProductId, fQuantity, iUnit, fQuantityInBase, iProdOrderId from tMrp_PIODetails" + s + " where iPIOId = @p0", ToInt(dr["iPIOId"])).Rows.Cast<DataRow>()
                    .Select(d => new PIODetail { ProductId = ToInt(d[0]), Quantity = Convert.ToDouble(d[1]), Unit = ToInt(d[2]), QuantityInBase = Convert.ToDouble(d[3]), ProductOrderId = ToInt(d[4]) }).ToArray()
            };
        }

        /// <summary>
        /// Saves a planned independent order (in place of the one with its number); with
        /// RaisePOonPIR each row gets a production order made to it. Empty on success, else the error.
        /// </summary>
        public string SavePIO(PIOData objPIO, int iLogId, int iLoginId, int iCompanyId, ProdPreferences objProdPreferences)
        {
            // Production orders are raised before the transaction opens, so a row gets its order
            // id before its detail row is written.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            if (objPIO.RaisePOonPIR)
            {
                // Only rows with no production order yet (ProductOrderId 0) are passed on, so
                // saving the same order again does not raise a second order for a row.
                foreach (PIODetail objRow in (objPIO.POIDetails ?? new PIODetail[0]).Where(r => r.ProductOrderId == 0))
                {
                    // Each call sends one body built from the row, with the base quantity as a
                    // decimal and the header's date and warehouse, and keeps the first pair
                    // returned; its ID becomes the row's order id.
                    IdNamePair objRaised = MakeToOrder(new[] { new ProductionOrderBody { ProductId = objRow.ProductId, UnitId = objRow.Unit, Quantity = (decimal)objRow.QuantityInBase, Date = objPIO.Date, WareHouseId = objPIO.InvTag } }, iLogId, iLoginId, iCompanyId)[0];
                    objRow.ProductOrderId = objRaised.ID;
                }
            }
            // The lambda's outcome is returned as it is, empty or an error text.
            return InTransaction(objDb, t =>
            {
                // The highest id with this number decides between updating in place (above 0) and
                // inserting.
                int iId = ToInt(Scalar(objDb, t, "select isnull(max(iPIOId), 0) from tMrp_PIO" + s + " where sDocNo = @p0", objPIO.DocNo ?? ""));
                if (iId > 0)
                {
                    // Old rows go before the header is updated; all rows are then inserted again
                    // below, so a row missing from POIDetails is gone after the save.
                    Execute(objDb, t, "delete from tMrp_PIODetails" + s + " where iPIOId = @p0", iId);
                    Execute(objDb, t, "update tMrp_PIO" + s + " set iDate = @p1, iInvTag = @p2, bRaisePOonPIR = @p3, bRaiseIssueReceipt = @p4 where iPIOId = @p0", iId, objPIO.Date, objPIO.InvTag, objPIO.RaisePOonPIR, objPIO.RaiseIssuetoProductionandReceiptfromProduction);
                }
                else
                {
                    // The new id is taken from the insert's output clause and used for the rows
                    // below.
                    iId = ToInt(Scalar(objDb, t, "insert into tMrp_PIO" + s + " (sDocNo, iDate, iInvTag, bRaisePOonPIR, bRaiseIssueReceipt, iCreatedBy) output inserted.iPIOId values (@p0, @p1, @p2, @p3, @p4, @p5)", objPIO.DocNo ?? "", objPIO.Date, objPIO.InvTag, objPIO.RaisePOonPIR, objPIO.RaiseIssuetoProductionandReceiptfromProduction, iLoginId));
                }
                foreach (PIODetail objRow in objPIO.POIDetails ?? new PIODetail[0])
                {
                    // The row is written with the order id set above, or the one it already had.
                    Execute(objDb, t, "insert into tMrp_PIODetails" + s + " (iPIOId, iProductId, fQuantity, iUnit, fQuantityInBase, iProdOrderId) values (@p0, @p1, @p2, @p3, @p4, @p5)", iId, objRow.ProductId, objRow.Quantity, objRow.Unit, objRow.QuantityInBase, objRow.ProductOrderId);
                }
            });
        }

        /// <summary>Deletes the planned independent order, refused while a production order was made to one of its rows.</summary>
        public string DeletePIO(string strProdId, int iLogId, int iLoginId, int iCompanyId)
        {
            // The check runs before the transaction and reads every row of every header with this
            // number.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            // Any detail row with iProdOrderId above 0 blocks the delete and returns a message,
            // not an empty string.
            if (ToInt(Scalar(objDb, null, "select count(*) from tMrp_PIODetails" + s + " D join tMrp_PIO" + s + " P on P.iPIOId = D.iPIOId where P.sDocNo = @p0 and D.iProdOrderId > 0", strProdId ?? "")) > 0)
            {
                return "Production orders were raised for " + strProdId;
            }
            return InTransaction(objDb, t =>
            {
                // Details are removed through the headers' ids before the headers themselves, so
                // no detail row is left pointing at a deleted header.
                Execute(objDb, t, "delete from tMrp_PIODetails" + s + " where iPIOId in (select iPIOId from tMrp_PIO" + s + " where sDocNo = @p0)", strProdId ?? "");
                Execute(objDb, t, "delete from tMrp_PIO" + s + " where sDocNo = @p0", strProdId ?? "");
            });
        }

        #endregion

        #region Forecasts

        /// <summary>Saves a forecast with its rows (new without an id, else in place); returns its id (0 when it failed).</summary>
        public int SaveForeCastData(ForecastHeader objHeader, int iCompanyId)
        {
            // The id sits in a local so the insert inside the lambda can set it for the return
            // below.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            int iId = objHeader.ForecastId;
            // The outcome text is kept to decide whether the id is returned.
            string strError = InTransaction(objDb, t =>
            {
                // An id above 0 updates the header in place; 0 or less inserts a new one.
                if (iId > 0)
                {
                    // The start day is stored as an int, the modification time is taken from the
                    // server's getdate(), and null text fields are stored as empty strings.
                    Execute(objDb, t, "update tMrp_Forecast" + s + " set sForecastNo = @p1, iForecastType = @p2, iStartDate = @p3, iEndDate = @p4, iInvTag = @p5, iStartDay = @p6, iFATag = @p7, sDocumentName = @p8, iModifiedBy = @p9, dModifiedDate = getdate() where iForecastId = @p0",
                        iId, objHeader.ForecastNo ?? "", objHeader.ForecastType, objHeader.StartDate, objHeader.EndDate, objHeader.InvTag, (int)objHeader.StartDay, objHeader.FATag, objHeader.DocumentName ?? "", objHeader.ModifiedBy);
                    // Old rows are dropped here and the rows in lstData are inserted again below.
                    Execute(objDb, t, "delete from tMrp_ForecastBody" + s + " where iForecastId = @p0", iId);
                }
                else
                {
                    // The new id from the output clause replaces the local, and the row inserts
                    // and return value use it.
                    iId = ToInt(Scalar(objDb, t, "insert into tMrp_Forecast" + s + " (sForecastNo, iForecastType, iStartDate, iEndDate, iInvTag, iStartDay, iFATag, sDocumentName, iCreatedBy, dCreatedDate) output inserted.iForecastId values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, getdate())",
                        objHeader.ForecastNo ?? "", objHeader.ForecastType, objHeader.StartDate, objHeader.EndDate, objHeader.InvTag, (int)objHeader.StartDay, objHeader.FATag, objHeader.DocumentName ?? "", objHeader.CreatedBy));
                }
                // A null document leaves the stored one as it is on update, so the document is
                // written only when one is given.
                if (objHeader.biDocument != null)
                {
                    Execute(objDb, t, "update tMrp_Forecast" + s + " set biDocument = @p1 where iForecastId = @p0", iId, objHeader.biDocument);
                }
                foreach (ForecastBody objRow in objHeader.lstData ?? new List<ForecastBody>())
                {
                    // The forecast date is passed as yyyy-MM-dd text, and a null lstData inserts
                    // no rows.
                    Execute(objDb, t, "insert into tMrp_ForecastBody" + s + " (iForecastId, iProductId, iSequenceId, dForecastDate, fQuantity) values (@p0, @p1, @p2, @p3, @p4)", iId, objRow.ProductId, objRow.SequenceId, objRow.ForecastDate.ToString("yyyy-MM-dd"), objRow.Quantity);
                }
            });
            // A failed transaction returns 0 even when an id was set before the failure.
            return strError == "" ? iId : 0;
        }

        /// <summary>A forecast with its rows, by number (null when there is none).</summary>
        public ForecastHeader GetForeCastDtls(string strForecastName, int iCompanyId)
        {
            // The forecast is found by its number, then its rows by the id read.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            // sDocumentName and iModifiedBy are read through isnull, so a forecast never modified
            // loads ModifiedBy as 0.
            DataTable dt = Table(objDb, null, "select iForecastId, sForecastNo, iForecastType, iStartDate, iEndDate, iInvTag, iStartDay, iFATag, biDocument, isnull(sDocumentName, '') sDocumentName, iCreatedBy, isnull(iModifiedBy, 0) iModifiedBy from tMrp_Forecast" + s + " where sForecastNo = @p0", strForecastName ?? "");
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            // Only the first row is used when several forecasts share the number.
            DataRow dr = dt.Rows[0];
            int iId = ToInt(dr["iForecastId"]);
            // biDocument is read with as byte[], so a database null loads as null. The rows come
            // back in iSequenceId order.
            return new ForecastHeader
            {
                ForecastId = iId, ForecastNo = Convert.ToString(dr["sForecastNo"]), ForecastType = ToInt(dr["iForecastType"]), StartDate = ToInt(dr["iStartDate"]), EndDate = ToInt(dr["iEndDate"]), InvTag = ToInt(dr["iInvTag"]),
                StartDay = (short)ToInt(dr["iStartDay"]), FATag = ToInt(dr["iFATag"]), biDocument = dr["biDocument"] as byte[], DocumentName = Convert.ToString(dr["sDocumentName"]), CreatedBy = ToInt(dr["iCreatedBy"]), ModifiedBy = ToInt(dr["iModifiedBy"]),
                lstData = Table(objDb, null, "select iForecastBodyId, iProductId, iSequenceId, dForecastDate, fQuantity from tMrp_ForecastBody" + s + " where iForecastId = @p0 order by iSequenceId", iId).Rows.Cast<DataRow>().Select(b => new ForecastBody
                {
                    ForeecastBodyId = ToInt(b[0]), ForecastId = iId, ProductId = ToInt(b[1]), SequenceId = ToInt(b[2]), ForecastDate = Convert.ToDateTime(b[3]), Quantity = Convert.ToDouble(b[4])
                }).ToList()
            };
        }

        /// <summary>Deletes the forecast with its rows; true when it was there.</summary>
        public bool DeleteForeCastData(int iForeCastID, int iCompanyId)
        {
            // The count of deleted headers is kept out of the lambda to tell whether the forecast
            // existed.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            int iDeleted = 0;
            string strError = InTransaction(objDb, t =>
            {
                // Rows are deleted before the header in the same transaction.
                Execute(objDb, t, "delete from tMrp_ForecastBody" + s + " where iForecastId = @p0", iForeCastID);
                // iDeleted takes what Execute returns for the header delete, and the method's
                // result needs it above 0.
                iDeleted = Execute(objDb, t, "delete from tMrp_Forecast" + s + " where iForecastId = @p0", iForeCastID);
            });
            // An unknown id gives false with no error, as does a failed transaction.
            return strError == "" && iDeleted > 0;
        }

        /// <summary>The number the next forecast takes: the one after the last (after the given number when none was saved).</summary>
        public string GetMaxNoForForeCast(string strVoucherNO, int iCompanyId)
        {
            // The last number is that of the highest iForecastId, the most recently inserted
            // forecast, not the highest number.
            string strLast = Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select top 1 sForecastNo from tMrp_Forecast" + Sfx(iCompanyId) + " order by iForecastId desc"));
            // With no forecast saved the given number is the base, and with neither the base is
            // "0". FConvert.GetNextNo makes the next number from that base.
            return FConvert.GetNextNo(string.IsNullOrEmpty(strLast) ? (string.IsNullOrEmpty(strVoucherNO) ? "0" : strVoucherNO) : strLast);
        }

        /// <summary>
        /// The forecasts whose number matches (iNameFilterType 0 starts with, 1 contains, 2 is),
        /// of the product when given, covering the date when given (not the minimum date).
        /// </summary>
        public List<ForecastSearchData> SearchForecast(string strForecastName, int iNameFilterType, int iProduct, DateTime dtpDate, int iCompanyId)
        {
            // Any iNameFilterType other than 1 or 2 falls back to starts with.
            string s = Sfx(iCompanyId);
            string strName = iNameFilterType == 2 ? "F.sForecastNo = @p0" : iNameFilterType == 1 ? "F.sForecastNo like '%' + @p0 + '%'" : "F.sForecastNo like @p0 + '%'";
            // DateTime.MinValue becomes 0, which the query reads as no date filter.
            int iDate = dtpDate == DateTime.MinValue ? 0 : Date.DateToInt(dtpDate);
            // The product filter needs one body row of that product; the date filter is inclusive
            // at both ends (between). Dates are returned as the text of their int values.
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select F.iForecastId, F.sForecastNo, F.iStartDate, F.iEndDate, isnull(F.sDocumentName, '') sDocumentName from tMrp_Forecast" + s + " F where " + strName +
                " and (@p1 = 0 or exists (select 1 from tMrp_ForecastBody" + s + " B where B.iForecastId = F.iForecastId and B.iProductId = @p1)) and (@p2 = 0 or @p2 between F.iStartDate and F.iEndDate) order by F.sForecastNo", strForecastName ?? "", iProduct, iDate)
                .Rows.Cast<DataRow>().Select(dr => new ForecastSearchData { ForecastId = ToInt(dr[0]), ForecastNo = Convert.ToString(dr[1]), StartDate = Convert.ToString(ToInt(dr[2])), EndDate = Convert.ToString(ToInt(dr[3])), DocumentName = Convert.ToString(dr[4]) }).ToList();
        }

        #endregion

        #region Production orders between locations

        /// <summary>
        /// Writes the production orders changed in the period (by date and time) into an XML file
        /// in the export folder (ProductionOrders_{source}_{destination}.xml); the sync status
        /// lists them as new, strErrorMsg the error when the file could not be written.
        /// </summary>
        public SyncStatus ExportProductionOrder(AdvanceFilterQuery[] arrAdvanceFilterQuery, int iStartDate, int iStartTime, int iEndDate, int iEndTime, int iSourceLocId, int iDestinationLocId, SyncStatus arrSyncStatus, int iLoginId, string sLocationCode, string strExportPath, long iLastSentDate, ref string strErrorMsg, int iCompanyId)
        {
            // The given status is reused when there is one, so the flags set here are added to it.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string s = Sfx(iCompanyId);
            // A null status is replaced by a new one, which is returned on both success and
            // failure.
            SyncStatus objStatus = arrSyncStatus ?? new SyncStatus();
            try
            {
                // The period bounds join date and time into one number, date * 1000000 + time. For
                // example date 7 and time 93000 give 7093000. The long cast keeps the product from
                // overflowing an int. An order never modified is picked by its creation time, any
                // other by its modification time.
                ExportProductionOrderId objExport = new ExportProductionOrderId
                {
                    ProductionDetails = Table(objDb, null, "select " + PROD_ORDER_COLUMNS + " from tMrp_ProdOrder" + s + " where (isnull(iModifiedDate, 0) = 0 and iCreatedDate * 1000000 + iCreatedTime between @p0 and @p1) or iModifiedDate * 1000000 + iModifiedTime between @p0 and @p1",
                        (long)iStartDate * 1000000 + iStartTime, (long)iEndDate * 1000000 + iEndTime).Rows.Cast<DataRow>().Select(dr => ReadProductionOrder(objDb, dr, s, true)).ToList(),
                    MastersFromProductionOrder = sLocationCode ?? ""
                };
                // The file name carries the source and destination location ids and matches the
                // pattern the import reads. An existing file of the same pair is overwritten.
                File.WriteAllText(Path.Combine(strExportPath ?? "", "ProductionOrders_" + iSourceLocId + "_" + iDestinationLocId + ".xml"), Serialize(objExport));
                // bNew is set only when at least one order was written.
                objStatus.bNew = objExport.ProductionDetails.Count > 0;
            }
            catch (Exception ex)
            {
                // On any failure only the message and an empty failed-id list are set; bNew keeps
                // what the given status had.
                strErrorMsg = ex.Message;
                objStatus.iFailedIds = new int[0];
            }
            return objStatus;
        }

        /// <summary>
        /// Saves the production orders of the export files in the import folder (an order whose
        /// number is here is saved in place of it); iErrorNo counts those that failed,
        /// strErrorMsg their errors.
        /// </summary>
        public SyncStatus ImportProductionOrder(int iCompanyId, bool bIsServer, string strImportPath, ref List<MasterIdCollection> lstMasterIdCollection, ref int iErrorNo, ref string strErrorMsg)
        {
            // The failed ids gather across all files and are set on the status at the end.
            SyncStatus objStatus = new SyncStatus();
            List<int> lstFailed = new List<int>();
            // A missing or null folder gives no files, so the call returns a status with no flags
            // and no failed ids.
            foreach (string strFile in Directory.Exists(strImportPath ?? "") ? Directory.GetFiles(strImportPath, "ProductionOrders_*.xml") : new string[0])
            {
                // Every matching file is read in full and its orders saved one by one.
                ExportProductionOrderId objImport = Deserialize<ExportProductionOrderId>(File.ReadAllText(strFile));
                foreach (ProductionOrderHeader objHeader in objImport.ProductionDetails ?? new List<ProductionOrderHeader>())
                {
                    // The order of the same number here gives its id, so the save replaces it in
                    // place; a new order takes that id's value as it comes back from the lookup.
                    ProductionOrderHeader objHere = LoadProductionOrder(objHeader.ProductionOrderNo, true, iCompanyId);
                    objHeader.ProdOrderId = objHere.ProdOrderId;
                    long iFormula = 0;
                    // The formula id is not used after the save.
                    IdNamePair objSaved = SaveProductionOrder(objHeader, 0, 0, false, iCompanyId, ref iFormula);
                    if (objSaved.ID <= 0)
                    {
                        // A failure counts up the error number, appends a line with the order
                        // number and the save's message, and records the order id.
                        iErrorNo++;
                        strErrorMsg += objHeader.ProductionOrderNo + ": " + objSaved.Name + Environment.NewLine;
                        lstFailed.Add((int)objHeader.ProdOrderId);
                    }
                    else
                    {
                        // The flags are ORed across orders, so one new order sets bNew and one
                        // replaced order sets bEdited, and both can be true.
                        objStatus.bNew |= objHere.ProdOrderId == 0;
                        objStatus.bEdited |= objHere.ProdOrderId != 0;
                    }
                }
            }
            objStatus.iFailedIds = lstFailed.ToArray();
            return objStatus;
        }

        #endregion

        #region Document sets and order

        /// <summary>Saves a document set (new without an id, else in place) with its layouts; empty on success, else the error.</summary>
        public string SaveDocumentSet(DocumentSetHeader objHeader, int iCompanyId)
        {
            // The set and its layouts are written in one InTransaction call, and its outcome is
            // returned.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, t =>
            {
                // HeaderId above 0 updates in place; otherwise a new set is inserted.
                int iId = objHeader.HeaderId;
                if (iId > 0)
                {
                    Execute(objDb, t, "update tCore_DocumentSet set sDocumentName = @p1, bEjectPaper = @p2, iVoucherType = @p3 where iHeaderId = @p0", iId, objHeader.DocumentName ?? "", objHeader.EjectPaper, objHeader.VoucherType);
                    // Old layouts go here and all layouts given are inserted again below.
                    Execute(objDb, t, "delete from tCore_DocumentSetBody where iHeaderId = @p0", iId);
                }
                else
                {
                    iId = ToInt(Scalar(objDb, t, "insert into tCore_DocumentSet (sDocumentName, bEjectPaper, iVoucherType) output inserted.iHeaderId values (@p0, @p1, @p2)", objHeader.DocumentName ?? "", objHeader.EjectPaper, objHeader.VoucherType));
                    // The new id is written back to the caller's header object.
                    objHeader.HeaderId = iId;
                }
                foreach (DocumentSetBody objBody in objHeader.DocumentBody ?? new DocumentSetBody[0])
                {
                    // The advance filter is stored as serialized text, with a null filter saved as
                    // an empty array so loading gives an empty array too.
                    Execute(objDb, t, "insert into tCore_DocumentSetBody (iHeaderId, iLayoutId, sPrinter, sFilterString, sAdvanceFilter) values (@p0, @p1, @p2, @p3, @p4)",
                        iId, objBody.LayoutId, objBody.Printer ?? "", objBody.FilterString ?? "", Serialize(objBody.AdvanceFilter ?? new AdvanceFilterQuery[0]));
                }
            });
        }

        /// <summary>A document set with its layouts (null when there is none).</summary>
        public DocumentSetHeader LoadDocumentSet(int iHeaderId, int iCompanyId)
        {
            // The header and its layouts are read with separate queries by the same id.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DataTable dt = Table(objDb, null, "select iHeaderId, sDocumentName, bEjectPaper, iVoucherType from tCore_DocumentSet where iHeaderId = @p0", iHeaderId);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            // An empty sAdvanceFilter loads as an empty array; any other text is deserialized back
            // from what the save wrote.
            return new DocumentSetHeader
            {
                HeaderId = iHeaderId, DocumentName = Convert.ToString(dt.Rows[0]["sDocumentName"]), EjectPaper = Convert.ToBoolean(dt.Rows[0]["bEjectPaper"]), VoucherType = ToInt(dt.Rows[0]["iVoucherType"]),
                DocumentBody = Table(objDb, null, "select iLayoutId, sPrinter, sFilterString, sAdvanceFilter from tCore_DocumentSetBody where iHeaderId = @p0", iHeaderId).Rows.Cast<DataRow>().Select(dr => new DocumentSetBody
                {
                    LayoutId = ToInt(dr[0]), Printer = Convert.ToString(dr[1]), FilterString = Convert.ToString(dr[2]), AdvanceFilter = string.IsNullOrEmpty(Convert.ToString(dr[3])) ? new AdvanceFilterQuery[0] : Deserialize<AdvanceFilterQuery[]>(Convert.ToString(dr[3]))
                }).ToArray()
            };
        }

        /// <summary>The document sets of the voucher type: ID the set, Name its name.</summary>
        public IdNamePair[] LoadAllDocumentSet(int iVoucherType, int iCompanyId)
        {
            // Pairs turns the two columns into ID and Name, the sets in name order.
            return Pairs(Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iHeaderId, sDocumentName from tCore_DocumentSet where iVoucherType = @p0 order by sDocumentName", iVoucherType));
        }

        /// <summary>Deletes a document set; empty on success, else the error.</summary>
        public string DeleteDocumentSet(int iHeaderId, int iCompanyId)
        {
            // Layouts and the set are deleted in one transaction; an unknown id deletes nothing
            // and still returns the transaction's outcome.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, t =>
            {
                // Layouts go before their header so none points at a deleted set.
                Execute(objDb, t, "delete from tCore_DocumentSetBody where iHeaderId = @p0", iHeaderId);
                Execute(objDb, t, "delete from tCore_DocumentSet where iHeaderId = @p0", iHeaderId);
            });
        }

        /// <summary>Saves the order documents are listed in (ID the voucher type, Value its position); empty on success, else the error.</summary>
        public string SaveDocumentOrder(List<IdValuePair> lstVouchers, int iCompanyId)
        {
            // The whole table is replaced: every row is deleted and the list given is inserted
            // again.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, t =>
            {
                // A null or empty list therefore leaves no order saved.
                Execute(objDb, t, "delete from tCore_DocumentOrder");
                foreach (IdValuePair objVoucher in lstVouchers ?? new List<IdValuePair>())
                {
                    // Value is converted with Convert.ToInt32, so it must hold a value that
                    // converts to an int.
                    Execute(objDb, t, "insert into tCore_DocumentOrder (iVoucherType, iPosition) values (@p0, @p1)", objVoucher.ID, Convert.ToInt32(objVoucher.Value));
                }
            });
        }

        /// <summary>The order documents are listed in (ID the voucher type, Value its position), by position.</summary>
        public List<IdValuePair> LoadDocumentOrder(int iCompanyId)
        {
            // Positions come back as ints in the Value of each pair, in ascending position.
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iVoucherType, iPosition from tCore_DocumentOrder order by iPosition").Rows.Cast<DataRow>().Select(dr => new IdValuePair { ID = ToInt(dr[0]), Value = ToInt(dr[1]) }).ToList();
        }

        #endregion

        #region Current rates

        /// <summary>The current rates of the product, latest effective date first.</summary>
        public List<CurrentRate> GetCurrentRateDetails(int iMasterID, int iCompanyId)
        {
            // The rates are returned newest effective date first.
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iId, iItemId, iEffectiveDate, fRate from tCore_CurrentRates where iItemId = @p0 order by iEffectiveDate desc", iMasterID).Rows.Cast<DataRow>()
                .Select(dr => new CurrentRate { ID = ToInt(dr[0]), ItemId = ToInt(dr[1]), EffectiveDate = ToInt(dr[2]), Rate = Convert.ToDouble(dr[3]) }).ToList();
        }

        /// <summary>Saves a product's current rate from its effective date (the rate of that date replaced); empty on success, else the error.</summary>
        public string SaveCurrentRateDetails(CurrentRate objCurrentRate, int iCompanyId)
        {
            // The delete and insert of SaveRate run in one transaction.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, t => SaveRate(objDb, t, objCurrentRate));
        }

        /// <summary>
        /// Used by both the single save and the bulk save.
        /// </summary>
        private static void SaveRate(Database objDb, System.Data.Common.DbTransaction objTran, CurrentRate objRate)
        {
            // Deleting the item's rate of that date first keeps at most one rate per item and date
            // through this path.
            Execute(objDb, objTran, "delete from tCore_CurrentRates where iItemId = @p0 and iEffectiveDate = @p1", objRate.ItemId, objRate.EffectiveDate);
            Execute(objDb, objTran, "insert into tCore_CurrentRates (iItemId, iEffectiveDate, fRate) values (@p0, @p1, @p2)", objRate.ItemId, objRate.EffectiveDate, objRate.Rate);
        }

        /// <summary>
        /// Changes the product's current rate saved from iEffectiveDate to the rate and effective
        /// date given (the window keeps no ids: a product's date names its rate); empty on
        /// success, else the error.
        /// </summary>
        public string EditCurrentRateDetails(CurrentRate objCurrentRate, int iEffectiveDate, int iCompanyId)
        {
            // The row is found by the old date (iEffectiveDate). For example item 5 saved at 100
            // can be moved to 120 with a new rate, @p3 = 100 and @p2 = 120.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            // A date with no saved rate updates nothing and still returns the transaction's
            // outcome.
            return InTransaction(objDb, t => Execute(objDb, t, "update tCore_CurrentRates set fRate = @p1, iEffectiveDate = @p2 where iItemId = @p0 and iEffectiveDate = @p3", objCurrentRate.ItemId, objCurrentRate.Rate, objCurrentRate.EffectiveDate, iEffectiveDate));
        }

        /// <summary>Deletes the product's current rate of the effective date; empty on success, else the error.</summary>
        public string DeleteCurrentRateDetails(int iEffectiveDate, int iItemId, int iCompanyId)
        {
            // Only the rate of that item and date is deleted.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return InTransaction(objDb, t => Execute(objDb, t, "delete from tCore_CurrentRates where iEffectiveDate = @p0 and iItemId = @p1", iEffectiveDate, iItemId));
        }

        /// <summary>Saves the current rates of many products in one go; the number saved (0 when it failed).</summary>
        public int SaveAllProductRateDetails(CurrentRate[] objCurrentRate, int iCompanyId)
        {
            // All rates are saved in one transaction.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            // A null array is treated as empty.
            CurrentRate[] arrRates = objCurrentRate ?? new CurrentRate[0];
            // Success returns the number of rates given and any error returns 0, so an empty array
            // also returns 0.
            return InTransaction(objDb, t => { foreach (CurrentRate objRate in arrRates) SaveRate(objDb, t, objRate); }) == "" ? arrRates.Length : 0;
        }

        #endregion
    }
}
