/*
 * Imports purchase invoices into the accounting system: rows of imported purchase data are grouped
 * by invoice number, and each group is turned into one purchase voucher and posted. For every
 * invoice it replaces any voucher already stored under that number, then fills header extra fields
 * from the row. It finds the supplier account by GSTIN and the "GST Purchase" account by name,
 * creating either one when the query returns no row. Each item line becomes a body row whose
 * product is found by HSN, or created. The row carries tax percentages as screen fields and a bill
 * adjustment for the line total. Master creation reads the company id from the web session, so the
 * method expects to run inside an HTTP request.
 */
using System;
using Common = Focus.Common;
using System.Collections.Generic;
using System.Web;
using System.Data;
using DradeVel.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using System.Linq;
using DradeVel.BL;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        #region Setting Purchase Data
        /// <summary>
        /// Returns true once every invoice group has been posted; returns false on the first master
        /// or posting failure, or on any exception. Each voucher is posted inside the loop, so
        /// vouchers posted before a failure stay in the system.
        /// </summary>
        public bool SetPurDate(int iCompId, int LoginId, List<MainPurchaseData> LstPur, HeaderFieldClass objHeader, ref string error)
        {
            try
            {
                // Holds the PurchaseID of the invoice group being processed; the skip test below
                // compares each row against it.
                string invNo = string.Empty;

                for (int i = 0; i < LstPur.Count; i++)
                {
                    // Rows belonging to an invoice are expected to follow one another: the first
                    // row of a group triggers the whole voucher, because the Where further down
                    // collects the items of every row with that PurchaseID. The rows after it in
                    // the same group are skipped here.
                    if (LstPur[i].PurchaseID == invNo)
                    {
                        continue;
                    }
                    string Msg = string.Empty;
                    string sError = string.Empty;
                    int TempVid = 0;
                    FooterData FData = new FooterData();
                    List<FooterData> FDataslist = new List<FooterData>();
                    List<ScreenData> FScreenList = new List<ScreenData>();
                    ScreenData addonsData = new ScreenData();
                    int POSId = 0;
                    int PO_No = 0;
                    int BillNO = 0;
                    int PO_Date = 0;
                    int TypeOfPurchase = 0;

                    VoucherPostStatus PstVc = null;
                    MasterGeneration MstGen = new MasterGeneration(iCompId);
                    Transaction Trn = new Transaction();

                    #region PURCHASE Entry

                    List<BillAdjustment> lstBill = new List<BillAdjustment>();
                    Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
                    Transaction trnExist = new Transaction();
                    BL_Registry objReg = new BL_Registry();
                    List<TransBody> bodylist = new List<TransBody>();
                    List<Common.DataStructs.IdNamePair> HeaderExtra = new List<Common.DataStructs.IdNamePair>();
                    List<Common.DataStructs.IdNamePair> BodyExtra = new List<Common.DataStructs.IdNamePair>();

                    // Voucher type id used for every load, delete, field lookup and post in this
                    // method; all of them must use the same value.
                    int vchType = 768;
                    invNo = LstPur[i].PurchaseID;
                    Trn.Header = new TransHeader();

                    // Loads any existing voucher with this document number. A matching one is
                    // deleted so that re-importing an invoice replaces it instead of duplicating
                    // it.
                    trnExist = objTrans.LoadVoucher(vchType, LstPur[i].PurchaseID, iCompId, 1, false);
                    if (trnExist != null && trnExist.Header.HeaderId != 0)
                    {
                        if (trnExist.Header.DocNo == LstPur[i].PurchaseID)
                            objTrans.DeleteVoucher(vchType, LstPur[i].PurchaseID, 1, iCompId, 1);

                    }
                    // A fresh Transactions instance is used for posting, separate from the one
                    // used to load and delete.
                    objTrans = new Focus.Transactions.BL.Transactions();
                    Trn.Header.VoucherType = vchType;
                    Trn.Header.DocNo = LstPur[i].PurchaseID;
                    // The voucher date and the PO date both go through getStrDateToInt, so both
                    // strings must be in the format that helper accepts.
                    Trn.Header.Date = getStrDateToInt(LstPur[i].Date);

                    // VoucherFieldIds fills POSId with the field id for the named field; the bit
                    // test below decides whether the field is added as a header extra.
                    VoucherFieldIds("PlaceofSupply", vchType, ref POSId, ref TempVid);
                    // Remove(2) keeps the first two characters, e.g. "27-State" gives "27", which
                    // is then converted to an integer for the state master lookup. A value shorter
                    // than two characters throws and ends in the catch block.
                    string POSCode = LstPur[i].PlaceofSupply.Remove(2);
                    if ((POSId & 67108864) > 0)
                    {
                        HeaderExtra.Add(new Common.DataStructs.IdNamePair(POSId, string.Empty, objBLGen.GetPOSStateiMasterId(Convert.ToInt32(POSCode))));
                    }
                    int IsIGSTId = 0; int TTId = 0;
                    // Only the text "yes" in any letter case sets the flag to 1; every other
                    // value, including "no", gives 0.
                    if (LstPur[i].IsIGST.ToLower() == "yes")
                        TTId = 1;
                    else TTId = 0;
                    VoucherFieldIds("IsIGST", vchType, ref IsIGSTId, ref TempVid);
                    if ((IsIGSTId & 67108864) > 0)
                        HeaderExtra.Add(new Common.DataStructs.IdNamePair(IsIGSTId, string.Empty, TTId));

                    VoucherFieldIds("PO_No", vchType, ref PO_No, ref TempVid);
                    string PO_No_Val = LstPur[i].PONo;
                    if ((PO_No & 67108864) > 0)
                        HeaderExtra.Add(new Common.DataStructs.IdNamePair(PO_No, string.Empty, PO_No_Val));

                    VoucherFieldIds("PO_Date", vchType, ref PO_Date, ref TempVid);
                    string PO_Date_Val = LstPur[i].PODate;
                    if ((PO_Date & 67108864) > 0)
                        HeaderExtra.Add(new Common.DataStructs.IdNamePair(PO_Date, string.Empty, getStrDateToInt(PO_Date_Val)));

                    VoucherFieldIds("BillNo", vchType, ref BillNO, ref TempVid);
                    string BillNO_Val = LstPur[i].BillNo;
                    if ((BillNO & 67108864) > 0)
                        HeaderExtra.Add(new Common.DataStructs.IdNamePair(BillNO, string.Empty, BillNO_Val));

                    int Book = -1;
                    string strGstin = string.Empty; string strCode = string.Empty;

                    // Looks up an active account with this GSTIN among the two account types in
                    // the filter. Single quotes in the GSTIN are doubled so the value stays inside
                    // the SQL string literal.
                    string sSearch = string.Format("select iMasterId,sName,sCode,GSTIN from vmCore_Account where GSTIN='{0}' and iStatus = 0 and iMasterId != 0 and(iAccountType = 5 or  iAccountType = 6)", (LstPur[i].GSTIN ?? string.Empty).Replace("'", "''"));
                    string err = string.Empty;
                    DataSet dtPArty = objReg.GetData(sSearch, ref err, 0);
                    if (dtPArty != null)
                    {
                        if (dtPArty.Tables[0].Rows.Count > 0)
                        {
                            // When several accounts share the GSTIN, the first row returned is
                            // used as the party.
                            Book = Convert.ToInt32(dtPArty.Tables[0].Rows[0]["iMasterId"]);
                        }
                        else
                        {
                            // No account matched, so a sundry creditor is created whose name and
                            // code are both the GSTIN. The code is kept in strCode for the code
                            // lookup below.
                            strGstin = LstPur[i].GSTIN; strCode = LstPur[i].GSTIN;
                            MasterAPI objImpexMast = new MasterAPI();
                            objImpexMast.MasterTypeId = (int)Focus.Common.DataStructs.MasterTypes.Account;
                            objImpexMast.LanguageId = 0;
                            objImpexMast.UserId = 1;
                            objImpexMast.Name = strGstin;
                            objImpexMast.Code = strCode;
                            objImpexMast.AccountType = AccountType.SundryCreditor;
                            objImpexMast.HeaderData.MAPIDataRow.AddField("GSTIN", Convert.ToString(strGstin));
                            // A non-empty sError aborts the whole import, including any invoice
                            // groups not yet processed.
                            int resMast1 = MstGen.SaveMaster(objImpexMast, ref sError, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [DataImportExportW] setPurDate : SaveMaster - " + sError);
                                return false;
                            }

                        }
                    }
                    // Book is still -1 when the account was just created, because SaveMaster's
                    // return value is not used as the id. The new master is then found by the code
                    // set above.
                    if (Book <= -1)
                        Book = GetMasterIdByCode("vmCore_Account", strCode, ref strError);

                    string strGSPCode = string.Empty;

                    int id = 0; string strSearchSP = string.Empty;
                    // The purchase account is matched by its exact name, not by code.
                    strSearchSP = "select iMasterId from vmCore_Account where sName ='GST Purchase' ";
                    DataSet dtPt = objReg.GetData(strSearchSP, ref err, 0);
                    if (dtPt != null)
                    {
                        if (dtPt.Tables[0].Rows.Count > 0)
                        {
                            id = Convert.ToInt32(dtPt.Tables[0].Rows[0]["iMasterId"]);
                        }
                        else
                        {
                            // Creates the purchase account with code G2 and Purchase account type,
                            // then runs the same name query again to read its id.
                            strGSPCode = "G2";
                            MasterAPI objImpexMast = new MasterAPI();
                            objImpexMast.MasterTypeId = (int)Focus.Common.DataStructs.MasterTypes.Account;
                            objImpexMast.LanguageId = 0;
                            objImpexMast.UserId = 1;
                            objImpexMast.Name = "GST Purchase";
                            objImpexMast.Code = strGSPCode;
                            objImpexMast.AccountType = AccountType.Purchase;
                            int resMast1 = MstGen.SaveMaster(objImpexMast, ref sError, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [DataImportExportW] setSalDate : SaveMaster - " + sError);
                                return false;
                            }
                            DataSet dtPt1 = objReg.GetData(strSearchSP, ref err, 0);
                            if (dtPt1 != null)
                            {
                                if (dtPt1.Tables[0].Rows.Count > 0)
                                {
                                    id = Convert.ToInt32(dtPt1.Tables[0].Rows[0]["iMasterId"]);
                                }
                            }
                        }
                    }
                    // Collects every row sharing this invoice number; each row's item list adds
                    // one body row per item, so all lines of the invoice land in one voucher.
                    List<MainPurchaseData> Items = LstPur.Where(x => x.PurchaseID == invNo).ToList();
                    for (int ii = 0; ii < Items.Count; ii++)
                    {
                        for (int j = 0; j < Items[ii].Items.Count; j++)
                        {
                            TransBody body = new TransBody();
                            body.Sales = new TransSales();
                            // The screen field list is rebuilt per item, so tax fields never carry
                            // over from the previous line.
                            FScreenList = new List<ScreenData>();
                            body.FATag = 0; body.InvTag = 0;
                            // Code carries the purchase account and Book the supplier, so every
                            // line is booked against the same pair of accounts.
                            body.Code = id;
                            body.Book = Book;
                            int prod = -1; string strNameProd = string.Empty;
                            // Products are matched by HSN/SAC code among non-group entries at the
                            // tree level in the filter whose status is neither of the two excluded
                            // values. The first match is used when several products share a code.
                            string sSearchProd = string.Format("select iMasterId,sName,sCode,HSNSAC from vmCore_Product WHERE HSNSAC='{0}' and  (iStatus <> 1 and iStatus <> 5) AND bGroup=0 and iTreeId = 0", (Convert.ToString(Items[ii].Items[j].HSN) ?? string.Empty).Replace("'", "''"));
                            DataSet dtPProd = objReg.GetData(sSearchProd, ref err, 0);
                            strNameProd = string.Empty;
                            if (dtPProd != null)
                            {
                                if (dtPProd.Tables[0].Rows.Count > 0)
                                {
                                    prod = Convert.ToInt32(dtPProd.Tables[0].Rows[0]["iMasterId"]);
                                }
                                else
                                {
                                    MasterAPI objImpexMast = new MasterAPI();
                                    objImpexMast.MasterTypeId = (int)Focus.Common.DataStructs.MasterTypes.Product;
                                    objImpexMast.LanguageId = 0;
                                    objImpexMast.UserId = 1;
                                    objImpexMast.Name = Items[ii].Items[j].ItemDescription;
                                    // A missing product is created with its description as both
                                    // name and code, the item's HSN, and "Nos" as default base
                                    // unit. A save error here is only logged and does not stop the
                                    // import.
                                    strNameProd = Items[ii].Items[j].ItemDescription;
                                    objImpexMast.Code = strNameProd;
                                    objImpexMast.ProductType = ProductType.ProAndSrv;
                                    objImpexMast.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(Items[ii].Items[j].HSN));
                                    objImpexMast.HeaderData.MAPIDataRow.AddField("iDefaultBaseUnit", Convert.ToString("Nos"));
                                    int resMast1 = MstGen.SaveMaster(objImpexMast, ref sError, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);
                                    if (!string.IsNullOrEmpty(sError))
                                    {
                                        FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [DataImportExportW] SetPurDate - " + sError);
                                    }
                                }
                            }
                            // After creating a product the id is resolved by its code, i.e. the
                            // description. When the HSN query matched, prod is already set and
                            // this lookup is skipped.
                            if (prod <= -1)
                                prod = objBLGen.GetMasterIdByCode(iCompId, "vmCore_Product", strNameProd, ref strError);

                            // items
                            body.Sales.Product = prod;

                            body.Sales.Quantity = Items[ii].Items[j].Quantity;
                            body.Sales.OrigRate = Items[ii].Items[j].Rate;
                            body.Sales.Rate = body.Sales.OrigRate;
                            // OrigAmount and Gross are both quantity times rate before tax, e.g. 2
                            // × 50 = 100.
                            body.OrigAmount = Items[ii].Items[j].Quantity * Items[ii].Items[j].Rate;
                            body.Sales.Gross = Items[ii].Items[j].Quantity * Items[ii].Items[j].Rate;
                            decimal CgstP = Items[ii].Items[j].CGST;
                            decimal SgstP = Items[ii].Items[j].SGST;
                            decimal IgstP = Items[ii].Items[j].IGST;
                            decimal Cess = Items[ii].Items[j].Cess;
                            decimal CgstAmt1 = 0;
                            decimal SgstAmt1 = 0;
                            decimal IgstAmt1 = 0;
                            // Tax amounts are computed from the percentages on the taxable value,
                            // e.g. 100 × 9 / 100 = 9 for 9% CGST. A zero percentage leaves the
                            // amount at 0.
                            if (CgstP != 0) CgstAmt1 = (Items[ii].Items[j].Quantity * Items[ii].Items[j].Rate) * CgstP / 100;
                            if (SgstP != 0) SgstAmt1 = (Items[ii].Items[j].Quantity * Items[ii].Items[j].Rate) * SgstP / 100;
                            if (IgstP != 0) IgstAmt1 = (Items[ii].Items[j].Quantity * Items[ii].Items[j].Rate) * IgstP / 100;

                            int taxable = 0;
                            int cgst = 0;
                            int sgst = 0;
                            int igst = 0;
                            int cess = 0;
                            VoucherFieldIds("Taxable Value", vchType, ref taxable, ref TempVid);
                            // Each tax field is added to the line's screen data only when its
                            // field id has this bit set. The field receives the percentage, or for
                            // Cess the value as given; the taxable field gets quantity times rate.
                            if ((taxable & 33554432) > 0)
                            {
                                addonsData = new ScreenData();
                                addonsData.FieldId = taxable;
                                addonsData.Input = Items[ii].Items[j].Quantity * Items[ii].Items[j].Rate;
                                FScreenList.Add(addonsData);
                            }
                            VoucherFieldIds("CGST", vchType, ref cgst, ref TempVid);
                            if ((cgst & 33554432) > 0)
                            {
                                addonsData = new ScreenData();
                                addonsData.FieldId = cgst;
                                addonsData.Input = CgstP;
                                FScreenList.Add(addonsData);
                            }
                            VoucherFieldIds("SGST", vchType, ref sgst, ref TempVid);
                            if ((sgst & 33554432) > 0)
                            {
                                addonsData = new ScreenData();
                                addonsData.FieldId = sgst;
                                addonsData.Input = SgstP;
                                FScreenList.Add(addonsData);
                            }
                            VoucherFieldIds("IGST", vchType, ref igst, ref TempVid);
                            if ((igst & 33554432) > 0)
                            {
                                addonsData = new ScreenData();
                                addonsData.FieldId = igst;
                                addonsData.Input = IgstP;
                                FScreenList.Add(addonsData);
                            }
                            VoucherFieldIds("Cess", vchType, ref cess, ref TempVid);
                            if ((cess & 33554432) > 0)
                            {
                                addonsData = new ScreenData();
                                addonsData.FieldId = cess;
                                addonsData.Input = Cess;
                                FScreenList.Add(addonsData);
                            }
                            // One bill adjustment per body line records the amount owed against
                            // the supplier account held in Book.
                            lstBill = new List<BillAdjustment>();
                            BillAdjustment objBill = null;
                            objBill = new BillAdjustment();
                            objBill.sReference = "";
                            objBill.iBodyId = 0; objBill.iRefType = 0; objBill.iRef = 0;
                            objBill.iCode = body.Book;
                            objBill.iCurrencyId = body.CurrencyId;
                            // Line total used for the bill adjustment: gross plus the three tax
                            // amounts plus the Cess value added as is. Example: 100 + 9 + 9 + 0 +
                            // Cess 2 = 120.
                            decimal total = body.Sales.Gross + CgstAmt1 + SgstAmt1 + IgstAmt1 + Cess;
                            objBill.mBATDBaseCurrency = total;
                            objBill.mBATDBillCurrency = total;
                            objBill.mBATDConversionRate = 1;
                            // The sign flag is the inverse of what IsItNegative reports for this
                            // voucher type.
                            objBill.NegetiveAmount = !FConvert.IsItNegative(Trn.Header.VoucherType);
                            lstBill.Add(objBill);

                            body.BillwiseData = lstBill.ToArray();
                            body.BillwiseData = lstBill.ToArray();
                            body.Sales.ScreenData = FScreenList.ToArray();
                            BodyExtra = new List<Common.DataStructs.IdNamePair>();

                            // The purchase type field is looked up per line and, when its id has
                            // this bit set, the fixed value 3 is stored in the line's body extra
                            // fields.
                            VoucherFieldIds("TypeofPurchase", vchType, ref TypeOfPurchase, ref TempVid);
                            if ((TypeOfPurchase & 16777216) > 0)
                                BodyExtra.Add(new Common.DataStructs.IdNamePair(TypeOfPurchase, string.Empty, 3));
                            body.BodyExtra = BodyExtra.ToArray();
                            bodylist.Add(body);
                        }
                    }
                    Trn.BodyData = bodylist.ToArray();
                    // Header extras collected above are attached once per voucher, after all body
                    // rows are built.
                    Trn.HeaderExtra = HeaderExtra.ToArray();
                    Trn.Footer = FDataslist.ToArray();

                    objTrans.bInfPresent = true;
                    // Posts the assembled voucher; Msg receives the message returned by the post.
                    PstVc = objTrans.PostVoucher(Trn, 1, iCompId, LoginId, ref Msg, false, false, 0);
                    // The import stops only when the post returns no header id and Msg holds text.
                    // A failed post with an empty message moves on to the next invoice.
                    if (PstVc.HeaderId <= 0)
                    {
                        if (!string.IsNullOrEmpty(Msg))
                        {
                            FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [DataImportExportW] SetPurDate - " + Msg);
                            return false;
                        }
                    }

                    #endregion PURCHASE Entry

                }
                return true;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // Only the exception message is written to the log file; the method then reports
                // failure to the caller.
                FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [DataImportExportW] SetPurDate - " + msg);
                return false;
            }
        }
        #endregion Setting Purchase Data
    }
}
