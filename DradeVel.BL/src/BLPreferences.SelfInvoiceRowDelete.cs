/*
 * Rebuilds or deletes a posted self-invoice voucher after one of the vouchers it lists is removed,
 * and finds the RCM voucher posted on a given date. DeleteRowSelfInvoicesVoucher loads the posted
 * voucher and resolves the field ids for its narration, vendor account, line reference fields and
 * CGST/SGST/IGST screen fields. It copies every body line into a ClsRMCVoucherData and keeps only
 * the lines whose VNO differs from the current voucher number. If any remain, it rebuilds the
 * voucher from them and posts it; otherwise it deletes the whole voucher. Both actions run
 * in-process on a server and through a service request on a client. GetSelfInvoices counts the RCM
 * vouchers on a date and returns the number and type of that voucher when there is exactly one.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;


namespace DradeVel.BL
{
    public partial class BLPreferences
    {

        #region Public Methods
        /// <summary>
        /// To delete row selfinvoices
        /// </summary>
        public int DeleteRowSelfInvoicesVoucher(int iCompId, int iDeleteVendorAcId, int iRCMVType, string sSelfInvoicePostedVNo, string sCurVNO, TransVoucherW objTrVoucherW = null, bool bSubLedger = false)
        {
            // Holds the return flag, not a voucher number: it becomes 1 only after a successful
            // post or delete and stays 0 when the body is null, the post result is missing or
            // failed, or the delete fails.
            int iVNo = 0;
            string sNarration = string.Empty;

            try
            {
                string sMsg = string.Empty;
                List<ClsRMCVoucherData> lstsiData = new List<ClsRMCVoucherData>();
                ClsRMCVoucherData siData = new ClsRMCVoucherData();

                Transaction TrAINfo = new Transaction();

                // On the server branch, objTrVoucherW also supplies the log, company and login ids
                // for the post or delete, so callers on a server must pass it.
                TrAINfo = objBLGen.LoadVoucherByVoucherNo(iRCMVType, sSelfInvoicePostedVNo, objTrVoucherW);
                TransBody[] bodyData = TrAINfo.BodyData;
                // With no body lines the method neither posts nor deletes and returns 0.
                if (bodyData != null)
                {
                    int iNarration = 0, iVendorAC = 0, iVNO = 0, iBillNo = 0, iBillDate = 0, iRemarks = 0, iCGST = 0, iSGST = 0, iIGST = 0;
                    short iCGSTColMap = 0, iSGSTColMap = 0, iIGSTColMap = 0;

                    // The header fields are looked up with flag 1 and the line fields with flag 0,
                    // each from a quoted, comma-separated tag list. Any tag not found leaves its
                    // id at 0.
                    List<IDNameTag> idNameTagsOnetoOne = objBLGen.GetFieldsId(iCompId, iRCMVType, "'sNarration','VendorAC'", 1);
                    List<IDNameTag> idNameTagsonetoN = objBLGen.GetFieldsId(iCompId, iRCMVType, "'VNO','BillNo','BillDate','Remarks'", 0);
                    List<ClsScreenFields> ScreenFileds = objBLGen.GetScreenFieldIds(iRCMVType, "'CGST','SGST','IGST'");
                    if (idNameTagsOnetoOne.Count > 0)
                    {
                        if (idNameTagsOnetoOne.Where(y => y.Tag == "sNarration").ToList().Count > 0)
                        {
                            // Each header id is OR-ed with FieldValue.Tag. Line fields below are
                            // OR-ed with FieldValue.Abrevation. These combined ids are the values
                            // matched against HeaderExtra IDs and written into the rebuilt
                            // BodyExtra entries.
                            iNarration = idNameTagsOnetoOne.Where(y => y.Tag == "sNarration").ToList()[0].Id | (int)FieldValue.Tag;
                        }
                        if (idNameTagsOnetoOne.Where(y => y.Tag == "VendorAC").ToList().Count > 0)
                        {
                            iVendorAC = idNameTagsOnetoOne.Where(y => y.Tag == "VendorAC").ToList()[0].Id | (int)FieldValue.Tag;
                        }
                    }
                    if (idNameTagsonetoN.Count > 0)
                    {

                        if (idNameTagsonetoN.Where(y => y.Tag == "VNO").ToList().Count > 0)
                        {
                            iVNO = idNameTagsonetoN.Where(y => y.Tag == "VNO").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }

                        if (idNameTagsonetoN.Where(y => y.Tag == "BillNo").ToList().Count > 0)
                        {
                            iBillNo = idNameTagsonetoN.Where(y => y.Tag == "BillNo").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }

                        if (idNameTagsonetoN.Where(y => y.Tag == "BillDate").ToList().Count > 0)
                        {
                            iBillDate = idNameTagsonetoN.Where(y => y.Tag == "BillDate").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }

                        if (idNameTagsonetoN.Where(y => y.Tag == "Remarks").ToList().Count > 0)
                        {
                            iRemarks = idNameTagsonetoN.Where(y => y.Tag == "Remarks").ToList()[0].Id | (int)FieldValue.Abrevation;
                        }
                    }

                    if (ScreenFileds.Count > 0)
                    {
                        if (ScreenFileds.Where(y => y.sCaption == "CGST").ToList().Count > 0)
                        {
                            // Each tax field takes its field id and column map from the first
                            // screen field with that caption. Convert.ToInt16 throws on a column
                            // map outside the short range, and the catch then returns 0.
                            iCGST = ScreenFileds.Where(y => y.sCaption == "CGST").ToList()[0].iFieldId;
                            iCGSTColMap = Convert.ToInt16(ScreenFileds.Where(y => y.sCaption == "CGST").ToList()[0].iColMap);
                        }

                        if (ScreenFileds.Where(y => y.sCaption == "SGST").ToList().Count > 0)
                        {
                            iSGST = ScreenFileds.Where(y => y.sCaption == "SGST").ToList()[0].iFieldId;
                            iSGSTColMap = Convert.ToInt16(ScreenFileds.Where(y => y.sCaption == "SGST").ToList()[0].iColMap);
                        }

                        if (ScreenFileds.Where(y => y.sCaption == "IGST").ToList().Count > 0)
                        {
                            iIGST = ScreenFileds.Where(y => y.sCaption == "IGST").ToList()[0].iFieldId;
                            iIGSTColMap = Convert.ToInt16(ScreenFileds.Where(y => y.sCaption == "IGST").ToList()[0].iColMap);
                        }
                    }

                    // The narration comes from the header entry whose ID equals the combined
                    // narration id. If several match, the last one wins. If none match, the
                    // narration stays empty.
                    for (int iI = 0; iI < TrAINfo.HeaderExtra.Count(); iI++)
                    {

                        if (TrAINfo.HeaderExtra[iI].ID == iNarration)
                        {
                            sNarration = Convert.ToString(TrAINfo.HeaderExtra[iI].Tag);
                        }
                    }
                    // Each body line becomes one ClsRMCVoucherData. The vendor id passed in goes
                    // to iSubLedger when bSubLedger is set and to iBookNo otherwise, and it is
                    // later written back in that same place.
                    for (int iI = 0; iI < bodyData.Count(); iI++)
                    {
                        siData = new ClsRMCVoucherData();
                        siData.snarration = sNarration;
                        if (bSubLedger)
                            siData.iSubLedger = iDeleteVendorAcId;
                        else
                            siData.iBookNo = iDeleteVendorAcId;
                        siData.iTagValue = TrAINfo.BodyData[iI].FATag;
                        siData.iProductCode = TrAINfo.BodyData[iI].Sales.Product;
                        siData.dQty = TrAINfo.BodyData[iI].Sales.Quantity;
                        siData.Amount = TrAINfo.BodyData[iI].Sales.Gross;

                        // Line extras are matched by Name, not by the ids resolved above.
                        // Convert.ToInt32 turns a null BillDate tag into 0.
                        for (int iJ = 0; iJ < bodyData[iI].BodyExtra.Count(); iJ++)
                        {
                            switch (bodyData[iI].BodyExtra[iJ].Name)
                            {
                                case "VNO":
                                    siData.sVNO = Convert.ToString(bodyData[iI].BodyExtra[iJ].Tag);
                                    break;
                                case "BillNo":
                                    siData.sBillNo = Convert.ToString(bodyData[iI].BodyExtra[iJ].Tag);
                                    break;
                                case "BillDate":
                                    siData.iBillDate = Convert.ToInt32(bodyData[iI].BodyExtra[iJ].Tag);
                                    break;
                                case "Remarks":
                                    siData.sRemarks = Convert.ToString(bodyData[iI].BodyExtra[iJ].Tag);
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Tax values are matched by FieldName. A tax absent from the line leaves
                        // its field at the value it already had, and a null Input converts to 0.
                        for (int iK = 0; iK < TrAINfo.BodyData[iI].Sales.ScreenData.Count(); iK++)
                        {
                            switch (TrAINfo.BodyData[iI].Sales.ScreenData[iK].FieldName)
                            {
                                case "CGST":
                                    siData.CGST = Convert.ToDecimal(TrAINfo.BodyData[iI].Sales.ScreenData[iK].Input);
                                    break;
                                case "SGST":
                                    siData.SGST = Convert.ToDecimal(TrAINfo.BodyData[iI].Sales.ScreenData[iK].Input);
                                    break;
                                case "IGST":
                                    siData.IGST = Convert.ToDecimal(TrAINfo.BodyData[iI].Sales.ScreenData[iK].Input);
                                    break;
                                default:
                                    break;
                            }
                        }

                        lstsiData.Add(siData);
                    }

                    // The lines are split by exact string comparison with sCurVNO. For example,
                    // lines with VNO "PV:12", "PV:13" and "PV:12" and sCurVNO "PV:12" leave one
                    // line, "PV:13", and the voucher is reposted with that line. If every line
                    // matches, the else branch deletes the voucher instead.
                    List<ClsRMCVoucherData> sielsediData = lstsiData.Where(x => x.sVNO != sCurVNO).ToList();
                    lstsiData = lstsiData.Where(x => x.sVNO == sCurVNO).ToList();
                    if (sielsediData.Count > 0)
                    {
                        lstsiData = sielsediData;
                        // The header extras are replaced by exactly two entries, narration and
                        // vendor account, so any other header extra on the loaded voucher is not
                        // carried into the repost. In sub-ledger mode the vendor tag is 0 and the
                        // account travels on each line's Tags instead.
                        TrAINfo.HeaderExtra = new IdNamePair[2];
                        TrAINfo.HeaderExtra[0] = new IdNamePair();
                        TrAINfo.HeaderExtra[0].ID = iNarration;
                        TrAINfo.HeaderExtra[0].Tag = lstsiData[0].snarration;
                        TrAINfo.HeaderExtra[1] = new IdNamePair();
                        TrAINfo.HeaderExtra[1].ID = iVendorAC;
                        if (!bSubLedger)
                            TrAINfo.HeaderExtra[1].Tag = lstsiData[0].iBookNo;
                        else
                            TrAINfo.HeaderExtra[1].Tag = 0;
                        // The body is rebuilt from scratch, so only the properties set below (tag,
                        // product, quantity, account tag, amounts, four extras, three tax entries)
                        // survive from the original lines.
                        TrAINfo.BodyData = new TransBody[lstsiData.Count()];
                        for (int iLine = 0; iLine < lstsiData.Count(); iLine++)
                        {
                            string sPrefixedVNo = string.Empty;
                            TrAINfo.BodyData[iLine] = new TransBody();
                            TrAINfo.BodyData[iLine].FATag = lstsiData[iLine].iTagValue;
                            TrAINfo.BodyData[iLine].Sales = new TransSales();
                            TrAINfo.BodyData[iLine].Sales.Product = lstsiData[iLine].iProductCode;

                            // When the line has no voucher type, the type is found from the
                            // abbreviation before the first ':' in its VNO. For example, "PV:13"
                            // gives "PV". A VNO without a colon is used whole as the abbreviation.
                            if (lstsiData[iLine].iVoucherType == 0)
                            {
                                string[] arrVNoParts = lstsiData[iLine].sVNO.Split(':');
                                string sAbbr = arrVNoParts[0];
                                int iVoucherT = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);
                                string sVType = PurchasePaymentVoucher(iCompId, iVoucherT);
                                if (sVType == "Purchase")
                                {
                                    // Purchase lines keep the stored quantity made positive, so -5
                                    // becomes 5. Lines of any other voucher type get quantity 1.
                                    TrAINfo.BodyData[iLine].Sales.Quantity = Math.Abs(lstsiData[iLine].dQty);
                                }
                                else
                                {
                                    TrAINfo.BodyData[iLine].Sales.Quantity = 1;
                                }
                            }
                            else
                            {
                                string sVType = PurchasePaymentVoucher(iCompId, lstsiData[iLine].iVoucherType);
                                if (sVType == "Purchase")
                                {
                                    TrAINfo.BodyData[iLine].Sales.Quantity = Math.Abs(lstsiData[iLine].dQty);
                                }
                                else
                                {
                                    TrAINfo.BodyData[iLine].Sales.Quantity = 1;
                                }
                            }
                            if (bSubLedger)
                            {
                                // Sub-ledger mode puts a single FieldValue.Account tag on each
                                // line that carries the sub-ledger id stored earlier.
                                TrAINfo.BodyData[iLine].Tags = new IdNamePair[1];
                                TrAINfo.BodyData[iLine].Tags[0] = new IdNamePair();
                                TrAINfo.BodyData[iLine].Tags[0].ID = (int)FieldValue.Account;
                                TrAINfo.BodyData[iLine].Tags[0].Tag = lstsiData[iLine].iSubLedger;

                            }
                            TrAINfo.BodyData[iLine].Sales.Gross = lstsiData[iLine].Amount;
                            // Gross and OrigGross both receive the stored line amount.
                            TrAINfo.BodyData[iLine].Sales.OrigGross = lstsiData[iLine].Amount;
                            // The four extras are always written in the fixed order VNO, BillNo,
                            // BillDate, Remarks, using the combined ids resolved earlier.
                            TrAINfo.BodyData[iLine].BodyExtra = new IdNamePair[4];

                            // A VNO without a colon gets the abbreviation of the line's voucher
                            // type put in front of it, so "13" with abbreviation "PV" becomes
                            // "PV:13". A VNO that already contains a colon is written as is.
                            if (!lstsiData[iLine].sVNO.Contains(":"))
                            {
                                string sLineAbbr = objBLGen.GetsAbbrByVType(lstsiData[iLine].iVoucherType, ref sMsg);
                                sPrefixedVNo = sLineAbbr + ":" + lstsiData[iLine].sVNO;
                                TrAINfo.BodyData[iLine].BodyExtra[0] = new IdNamePair();
                                TrAINfo.BodyData[iLine].BodyExtra[0].ID = iVNO;
                                TrAINfo.BodyData[iLine].BodyExtra[0].Tag = sPrefixedVNo;
                            }
                            else
                            {

                                TrAINfo.BodyData[iLine].BodyExtra[0] = new IdNamePair();
                                TrAINfo.BodyData[iLine].BodyExtra[0].ID = iVNO;
                                TrAINfo.BodyData[iLine].BodyExtra[0].Tag = lstsiData[iLine].sVNO;
                            }
                            TrAINfo.BodyData[iLine].BodyExtra[1] = new IdNamePair();
                            TrAINfo.BodyData[iLine].BodyExtra[1].ID = iBillNo;
                            TrAINfo.BodyData[iLine].BodyExtra[1].Tag = lstsiData[iLine].sBillNo;
                            TrAINfo.BodyData[iLine].BodyExtra[2] = new IdNamePair();
                            TrAINfo.BodyData[iLine].BodyExtra[2].ID = iBillDate;
                            TrAINfo.BodyData[iLine].BodyExtra[2].Tag = lstsiData[iLine].iBillDate;
                            TrAINfo.BodyData[iLine].BodyExtra[3] = new IdNamePair();
                            TrAINfo.BodyData[iLine].BodyExtra[3].ID = iRemarks;
                            TrAINfo.BodyData[iLine].BodyExtra[3].Tag = lstsiData[iLine].sRemarks;

                            // All three tax entries are written on every line, even when a tax
                            // caption was not found and its field id and column map are still 0.
                            TrAINfo.BodyData[iLine].Sales.ScreenData = new ScreenData[3];
                            TrAINfo.BodyData[iLine].Sales.ScreenData[0] = new ScreenData();
                            TrAINfo.BodyData[iLine].Sales.ScreenData[0].FieldId = iCGST;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[0].ColMap = iCGSTColMap;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[0].Input = lstsiData[iLine].CGST;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[1] = new ScreenData();
                            TrAINfo.BodyData[iLine].Sales.ScreenData[1].FieldId = iSGST;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[1].ColMap = iSGSTColMap;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[1].Input = lstsiData[iLine].SGST;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[2] = new ScreenData();
                            TrAINfo.BodyData[iLine].Sales.ScreenData[2].FieldId = iIGST;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[2].ColMap = iIGSTColMap;
                            TrAINfo.BodyData[iLine].Sales.ScreenData[2].Input = lstsiData[iLine].IGST;

                        }

                        VoucherPostStatus result = null;
                        // A non-null AppDomainAppId means the code runs in an ASP.NET host, so the
                        // voucher is posted directly through the transactions layer. Otherwise it
                        // is sent as a PostVoucher service request with the log id from the WPF
                        // application properties.
                        if (System.Web.HttpRuntime.AppDomainAppId != null) //Server
                        {
                            Focus.Transactions.BL.Transactions objBL = new Focus.Transactions.BL.Transactions();
                            objBL.bInfPresent = true;
                            result = objBL.PostVoucher(TrAINfo, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId, ref sMsg, false, false, 0);
                        }
                        else //Client
                        {
                            Focus.Common.DataStructs.Output output = Focus.Conn.Connection.CallServeRequest(ServiceType.Transaction, TransMethods.PostVoucher, TrAINfo, Convert.ToInt32(Application.Current.Properties["LogId"]));
                            // A null output leaves result null, so the method returns 0 without
                            // writing a log entry.
                            if (output != null)
                                result = output.ReturnData as Focus.Transactions.DataStructs.VoucherPostStatus;
                        }
                        if (result != null)
                        {
                            // Only a Posted status sets the return flag to 1. A failed post is
                            // logged and returns 0.
                            if (result.Posted)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", (DateTime.Now).ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : Self Invoices posted successfully.");
                                iVNo = 1;
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTBL.log", (DateTime.Now).ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : Self Invoices posted failed.");
                                iVNo = 0;
                            }
                        }

                    }
                    else
                    {
                        // No other lines remain on the self-invoice, so the whole voucher is
                        // deleted by its type and number, using the same server or client split as
                        // posting.
                        VoucherDeleteStatus voucherDeleteStatus = null;
                        if (System.Web.HttpRuntime.AppDomainAppId != null) //Server
                        {
                            Focus.Transactions.BL.Transactions transactions = new Focus.Transactions.BL.Transactions();
                            voucherDeleteStatus = transactions.DeleteVoucher(iRCMVType, sSelfInvoicePostedVNo, objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId);
                        }
                        else //Client
                        {
                            Focus.Common.DataStructs.Output output = Focus.Conn.Connection.CallServeRequest(ServiceType.Transaction, TransMethods.DeleteVoucher, iRCMVType, sSelfInvoicePostedVNo, Convert.ToInt32(Application.Current.Properties["LogId"]));
                            voucherDeleteStatus = output.ReturnData as Focus.Transactions.DataStructs.VoucherDeleteStatus;
                        }
                        // A successful delete sets the return flag to 1. A failure logs the first
                        // reported error and returns 0.
                        if (voucherDeleteStatus.Deleted == true)
                        {
                            iVNo = 1;
                            FConvert.LogFile("Focus8GSTBL.log", (DateTime.Now).ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : Self Invoice deleted successfully.");
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", (DateTime.Now).ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : Self Invoice delete failed - " + voucherDeleteStatus.Errors[0].ToString());
                        }

                    }
                }

                return iVNo;
            }
            catch (Exception EX)
            {
                // Any exception, including a failed conversion or lookup above, is logged and
                // reported as 0.
                FConvert.LogFile("Focus8GSTBL.log", (DateTime.Now).ToString() + " [BLPreferences] DeleteRowSelfInvoicesVoucher : " + EX.Message);
                return 0;
            }
        }

        /// <summary>
        /// To get self invoices
        /// </summary>
        public int GetSelfInvoices(int iCompId, int iDate, ref string sVNO, ref int iVType)
        {
            // Returns the number of RCM vouchers on the date. sVNO and iVType are set only when
            // exactly one exists; otherwise they keep the caller's values.
            int iCount = 0;
            try
            {
                string sEMsg = string.Empty;
                    // Both tables carry the year id suffix, and iDate is compared as an integer
                    // with h.iDate. Vouchers are picked by the voucher type whose abbreviation is
                    // RCM.
                    string sQry = "select Count(h.sVoucherNo) iCount from tCore_Header_" + GetiYearID.iYearID + " h join  cCore_Vouchers_" + GetiYearID.iYearID + " v on h.iVoucherType=v.iVoucherType where v.sAbbr='RCM' and h.iDate=" + iDate + " ";

                    DataSet ds = objBLReg.GetData(sQry, ref sEMsg, iCompId);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // A COUNT query always returns one row, so this reads the count even when
                        // it is 0.
                        iCount = Convert.ToInt32(ds.Tables[0].Rows[0]["iCount"]);
                        // Only when the count is exactly 1 does a second query fetch that
                        // voucher's number and type. With 2 or more the count is returned without
                        // filling the ref parameters.
                        if (iCount == 1)
                        {
                            sQry = "select h.sVoucherNo,h.iVoucherType from tCore_Header_" + GetiYearID.iYearID + " h join  cCore_Vouchers_" + GetiYearID.iYearID + " v on h.iVoucherType=v.iVoucherType where v.sAbbr='RCM' and h.iDate=" + iDate + " ";
                            ds = objBLReg.GetData(sQry, ref sEMsg, iCompId);

                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                sVNO = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                                iVType = Convert.ToInt32(ds.Tables[0].Rows[0]["iVoucherType"]);
                                iCount = 1;
                            }
                        }
                    }
                return iCount;
            }
            catch (Exception EX)
            {
                // On an exception the error is logged and 0 is returned, and the ref parameters
                // keep whatever they held.
                FConvert.LogFile("Focus8GSTBL.log", (DateTime.Now).ToString() + " [BLPreferences] GetSelfInvoices : " + EX.Message);
                return 0;
            }
        }
        #endregion
    }
}
