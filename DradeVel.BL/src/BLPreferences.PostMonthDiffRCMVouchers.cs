/*
 * Builds one reverse-charge voucher from the given grid rows and posts it, returning 1 on success
 * and 0 otherwise. It first resolves the voucher type and looks up the field ids and tax column
 * mappings that the voucher's extras and screen data need. When bReverseCharge is set, it passes
 * the first row's voucher number to DeleteSInvVouchers and then builds a single transaction dated
 * to the month end of the latest row, with one body line per row. Posting goes in-process when
 * running under an ASP.NET host and through a service call otherwise. The outcome is written to a
 * log file.
 */
namespace DradeVel.BL
{
    using Focus.Common.DataStructs;
    using Focus.Conn;
    using DradeVel.DataStructs;
    using Focus.Masters.BL;
    using Focus.Masters.DataStructs;
    using Focus.Transactions.BL;
    using Focus.Transactions.DataStructs;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class BLPreferences
    {
        /// <summary>
        /// Returns 1 only when the posting service reports the voucher as posted. It returns 0 for
        /// an empty list, when bReverseCharge is false, when no post status comes back, when
        /// posting fails, or on any exception. The iVCurrDate argument is replaced by a value
        /// computed from the rows before it is used.
        /// </summary>
        public int PostMonthDiffRCMVouchers(int iCompId, int iRCMVoucherType, List<ClsRMCVoucherData> lstGridData, int iVCurrDate, bool bMulEntity, bool bReverseCharge, TransVoucherW objTrVoucherW = null)
        {
            int Ret = 0;
            string NefVoucherNo = string.Empty;
            string sRefreshMsg = string.Empty;
            int iVoucherType = 0;
            bool bRefreshstatus = false;
            string sMsg = string.Empty;
            string sCaption = string.Empty;
            string sWarning = string.Empty;
            int iYrId = 0;

            int sRemarks = 0;
            string sWarningMessage = string.Empty;
            List<ClsRMCVoucherData> objSRNData = new List<ClsRMCVoucherData>();
            Transaction objTransaction = new Transaction();
            string sExportSuccess = string.Empty;
            string Msg = string.Empty;
            bool IsRoundOff = false;

            try
            {
                // A positive explicit type wins. Zero or a negative value falls back to looking up
                // the type by its "RCM" abbreviation.
                if (iRCMVoucherType > 0)
                {
                    iVoucherType = iRCMVoucherType;
                }
                else
                {
                    iVoucherType = this.objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                }

                // With no rows nothing is looked up, deleted or posted, and Ret stays 0.
                if (lstGridData.Count > 0)
                {
                    iYrId = GetiYearID.iYearID;

                    // IsRoundOff can only become true when a TransVoucherW is supplied. When true,
                    // each body line gets a sub-ledger tag and the header vendor tag is forced to
                    // 0.
                    if (objTrVoucherW != null)
                    {
                        if (this.objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                        {
                            IsRoundOff = true;
                        }
                    }

                    int iNarration = 0;
                    int iVendorAC = 0;
                    int iRCInvNo = 0;
                    int iEntryNo = 0;
                    int iRCInvDate = 0;
                    int iRemarks = 0;
                    int iCGSTColId = 0;
                    short iCGSTColMap = 0;
                    int iSGSTColId = 0;
                    short iSGSTColMap = 0;
                    int iIGSTColId = 0;
                    short iIGSTColMap = 0;

                    // The first lookup supplies the header extras (narration, vendor) and the
                    // second supplies the body extras. A field that is not found leaves its id at
                    // 0, and a pair with ID 0 is still sent in the voucher.
                    List<IDNameTag> objScreenFldId = objBLGen.GetFieldsId(iCompId, iVoucherType, "'sNarration','VendorAC'", 1);
                    List<IDNameTag> objBodyFldId = objBLGen.GetFieldsId(iCompId, iVoucherType, "'VNO','BillNo','BillDate','Remarks'", 0);
                    // Tax columns are matched by screen caption. Each one yields a field id and a
                    // column map, and both are placed on every body line's ScreenData.
                    List<ClsScreenFields> objScreenColFrmCap = objBLGen.GetScreenFieldIds(iVoucherType, "'CGST','SGST','IGST'");

                    if (objScreenFldId.Count > 0)
                    {
                        if (objScreenFldId.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                        {
                            // If several fields share a tag, the first one returned is used. The
                            // id is combined by bitwise OR with the FieldValue.Tag flag; body
                            // fields below use FieldValue.Abrevation instead.
                            iNarration = objScreenFldId.Where(y => y.Tag == "sNarration").ToList()[0].Id | (int)FieldValue.Tag;
                        }
                        if (objScreenFldId.Where(y => y.Tag == "VendorAC").ToList().Count > 0)
                        {
                            iVendorAC = objScreenFldId.Where(y => y.Tag == "VendorAC").ToList()[0].Id | (int)FieldValue.Tag;
                        }
                    }

                    if (objBodyFldId.Count > 0)
                    {
                        if (objBodyFldId.Where(y => y.Tag == "VNO").ToList().Count > 0)
                        {
                            iRCInvNo = objBodyFldId.Where(y => y.Tag == "VNO").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }
                        if (objBodyFldId.Where(y => y.Tag == "BillNo").ToList().Count > 0)
                        {
                            iEntryNo = objBodyFldId.Where(y => y.Tag == "BillNo").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }
                        if (objBodyFldId.Where(y => y.Tag == "BillDate").ToList().Count > 0)
                        {
                            iRCInvDate = objBodyFldId.Where(y => y.Tag == "BillDate").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }
                        if (objBodyFldId.Where(y => y.Tag == "Remarks").ToList().Count > 0)
                        {
                            iRemarks = objBodyFldId.Where(y => y.Tag == "Remarks").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }
                    }

                    if (objScreenColFrmCap.Count > 0)
                    {
                        if (objScreenColFrmCap.Where(y => y.sCaption == "CGST").ToList().Count > 0)
                        {
                            iCGSTColId = objScreenColFrmCap.Where(y => y.sCaption == "CGST").ToList()[0].iFieldId;
                            // Convert.ToInt16 throws if iColMap does not fit in a short. The catch
                            // block then turns that into a return of 0.
                            iCGSTColMap = Convert.ToInt16(objScreenColFrmCap.Where(y => y.sCaption == "CGST").ToList()[0].iColMap);
                        }
                        if (objScreenColFrmCap.Where(y => y.sCaption == "SGST").ToList().Count > 0)
                        {
                            iSGSTColId = objScreenColFrmCap.Where(y => y.sCaption == "SGST").ToList()[0].iFieldId;
                            iSGSTColMap = Convert.ToInt16(objScreenColFrmCap.Where(y => y.sCaption == "SGST").ToList()[0].iColMap);
                        }
                        if (objScreenColFrmCap.Where(y => y.sCaption == "IGST").ToList().Count > 0)
                        {
                            iIGSTColId = objScreenColFrmCap.Where(y => y.sCaption == "IGST").ToList()[0].iFieldId;
                            iIGSTColMap = Convert.ToInt16(objScreenColFrmCap.Where(y => y.sCaption == "IGST").ToList()[0].iColMap);
                        }
                    }

                    if (bReverseCharge)
                    {
                        List<string> VCnos = new List<string>();

                        string VCnostr = string.Empty;

                        // Only the first row's voucher number is used, both as the new DocNo and
                        // for the delete call. If it is empty, the delete is skipped and DocNo is
                        // an empty string.
                        if (!string.IsNullOrEmpty(lstGridData[0].sVNO))
                        {
                            VCnostr = lstGridData[0].sVNO;
                            VCnos.Add(lstGridData[0].sVNO);
                        }

                        if (VCnos.Count > 0)
                        {
                            DeleteSInvVouchers(iVoucherType, VCnos, objTrVoucherW);
                        }

                        List<ClsRMCVoucherData> GridData = lstGridData;

                        // The latest row date drives the voucher date, so rows from different days
                        // still post as one voucher.
                        iVCurrDate = GridData.Max(t => t.Date);

                        objTransaction.BodyData = new TransBody[GridData.Count()];

                        for (int i = 0; i < GridData.Count(); i++)
                        {
                            // The header type, number and date are set once, on the first pass.
                            if (i == 0)
                            {
                                objTransaction.Header.VoucherType = iVoucherType;
                                objTransaction.Header.DocNo = VCnostr;
                                DateTime ModDate = (DateTime)objBLDate.IntToDate(iVCurrDate);
                                int days = DateTime.DaysInMonth(ModDate.Year, ModDate.Month);
                                // The date is moved to the last day of its month. For example, a
                                // latest row of 12 March 2024 gives 31 March 2024 and February
                                // 2024 gives the 29th, because DaysInMonth accounts for leap
                                // years.
                                DateTime dtmMod = new DateTime(ModDate.Year, ModDate.Month, days);

                                iVCurrDate = objBLDate.DateToInt(dtmMod);

                                objTransaction.Header.Date = iVCurrDate;
                            }

                            // HeaderExtra is rebuilt on every pass, so the voucher is posted with
                            // the narration and vendor of the last row.
                            objTransaction.HeaderExtra = new IdNamePair[2];

                            objTransaction.HeaderExtra[0] = new IdNamePair();
                            objTransaction.HeaderExtra[0].ID = iNarration;
                            objTransaction.HeaderExtra[0].Tag = GridData[i].snarration;

                            objTransaction.HeaderExtra[1] = new IdNamePair();
                            objTransaction.HeaderExtra[1].ID = iVendorAC;
                            // Without sub-ledger mode the vendor is taken from the row's iBookNo.
                            // In sub-ledger mode the vendor tag is 0 and the party is carried per
                            // line instead.
                            if (!IsRoundOff)
                            {
                                objTransaction.HeaderExtra[1].Tag = GridData[i].iBookNo;
                            }
                            else
                            {
                                objTransaction.HeaderExtra[1].Tag = 0;
                            }

                            objTransaction.BodyData[i] = new TransBody();
                            objTransaction.BodyData[i].FATag = GridData[i].iTagValue;


                            // A single tag with ID 50 carries the row's sub-ledger value on each
                            // body line.
                            if (IsRoundOff)
                            {
                                objTransaction.BodyData[i].Tags = new IdNamePair[1];
                                objTransaction.BodyData[i].Tags[0] = new IdNamePair();
                                objTransaction.BodyData[i].Tags[0].ID = 50;
                                objTransaction.BodyData[i].Tags[0].Tag = GridData[i].iSubLedger;
                            }

                            // The four body extras follow the order of the ids resolved above:
                            // invoice number, bill number, bill date and remarks.
                            objTransaction.BodyData[i].BodyExtra = new IdNamePair[4];
                            objTransaction.BodyData[i].BodyExtra[0] = new IdNamePair();
                            objTransaction.BodyData[i].BodyExtra[0].ID = iRCInvNo;
                            objTransaction.BodyData[i].BodyExtra[0].Tag = GridData[i].SelfInvVoucherNo;

                            objTransaction.BodyData[i].BodyExtra[1] = new IdNamePair();
                            objTransaction.BodyData[i].BodyExtra[1].ID = iEntryNo;
                            objTransaction.BodyData[i].BodyExtra[1].Tag = GridData[i].sBillNo;

                            objTransaction.BodyData[i].BodyExtra[2] = new IdNamePair();
                            objTransaction.BodyData[i].BodyExtra[2].ID = iRCInvDate;
                            objTransaction.BodyData[i].BodyExtra[2].Tag = GridData[i].iBillDate;

                            objTransaction.BodyData[i].BodyExtra[3] = new IdNamePair();
                            objTransaction.BodyData[i].BodyExtra[3].ID = iRemarks;
                            objTransaction.BodyData[i].BodyExtra[3].Tag = GridData[i].sRemarks;

                            objTransaction.BodyData[i].Sales = new TransSales();
                            objTransaction.BodyData[i].Sales.Product = GridData[i].iProductCode;
                            // Quantity is always sent as positive; a row quantity of -3 posts as
                            // 3. Gross and OrigGross keep the sign of Amount.
                            objTransaction.BodyData[i].Sales.Quantity = Math.Abs(GridData[i].dQty);
                            objTransaction.BodyData[i].Sales.Gross = GridData[i].Amount;
                            objTransaction.BodyData[i].Sales.OrigGross = GridData[i].Amount;
                            // The three tax entries are always sent in CGST, SGST, IGST order. A
                            // caption that was not found gives FieldId 0 and ColMap 0.
                            objTransaction.BodyData[i].Sales.ScreenData = new ScreenData[3];

                            objTransaction.BodyData[i].Sales.ScreenData[0] = new ScreenData();
                            objTransaction.BodyData[i].Sales.ScreenData[0].FieldId = iCGSTColId;
                            objTransaction.BodyData[i].Sales.ScreenData[0].ColMap = iCGSTColMap;
                            objTransaction.BodyData[i].Sales.ScreenData[0].Input = GridData[i].CGST;

                            objTransaction.BodyData[i].Sales.ScreenData[1] = new ScreenData();
                            objTransaction.BodyData[i].Sales.ScreenData[1].FieldId = iSGSTColId;
                            objTransaction.BodyData[i].Sales.ScreenData[1].ColMap = iSGSTColMap;
                            objTransaction.BodyData[i].Sales.ScreenData[1].Input = GridData[i].SGST;

                            objTransaction.BodyData[i].Sales.ScreenData[2] = new ScreenData();
                            objTransaction.BodyData[i].Sales.ScreenData[2].FieldId = iIGSTColId;
                            objTransaction.BodyData[i].Sales.ScreenData[2].ColMap = iIGSTColMap;
                            objTransaction.BodyData[i].Sales.ScreenData[2].Input = GridData[i].IGST;
                        }

                        VoucherPostStatus objPostStatus = null;

                        // A non-null AppDomainAppId means the code is running inside an ASP.NET
                        // application, so the voucher is posted in-process. This branch reads log,
                        // company and login ids from objTrVoucherW, so that argument must be
                        // supplied here. Otherwise the resulting exception ends in a return of 0.
                        if (System.Web.HttpRuntime.AppDomainAppId != null)
                        {
                            Transactions objTran = new Transactions();
                            objTran.bInfPresent = true;
                            // Msg is filled by reference with the service's message and is used in
                            // the failure log.
                            objPostStatus = objTran.PostVoucher(objTransaction, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, ref Msg, false, false, 0);
                            // objTransaction is reset after posting so that the posted instance is
                            // not reused.
                            objTransaction = new Transaction();
                        }
                        else
                        {

                            // Outside a web host, the post goes through the connection service,
                            // using the log id held in the WPF application's properties. Msg is
                            // not filled on this path, so a failure log line carries no message
                            // text.
                            Output objOutput = Connection.CallServeRequest(ServiceType.Transactions, new Object[] { TransMethods.VoucherPost, objTransaction, Convert.ToInt32(System.Windows.Application.Current.Properties["LogId"]) });
                            if (objOutput != null)
                            {
                                // If ReturnData is not a VoucherPostStatus, the as cast yields
                                // null and the method returns 0 without logging.
                                objPostStatus = objOutput.ReturnData as VoucherPostStatus;
                            }
                        }
                        if (objPostStatus != null)
                        {
                            if (objPostStatus.Posted)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : " + "ReverseCharge Self Invoices posted successfully.");
                                Ret = 1;
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostRCMSelfInvoicesVouchers : " + "ReverseCharge Self Invoices posted failed - " + Msg);
                                // A failed post is logged together with the service message, and 0
                                // is returned.
                                Ret = 0;
                            }
                        }

                    }
                }
                return Ret;
            }
            catch (Exception ex)
            {
                // Every exception, including conversion or lookup failures, is only logged by
                // message and then reported as 0. A caller therefore cannot tell an error apart
                // from having nothing to post.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] PostMonthDiffRCMVouchers : " + ex.Message);
                return 0;
            }
        }
    }
}
