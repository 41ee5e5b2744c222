/*
 * Assembles the data grids for GSTR9A from a company's vouchers over a date range. FillGSTR9AData
 * gets the voucher-to-section mappings and splits them by voucher type into three groups: sales
 * and purchases, returns, and receipts and payments. It queries each mapping and merges the
 * results into one table per group, then adds reverse-charge self-invoices and any GSTR9A data
 * already saved for the period. All of this goes to DataLoadintoGrids. Both methods use the
 * business-layer objects and the sError field shared across the partial class.
 * DataLoadingBeforeButtonClick reads no data and fills every grid with fixed row labels and
 * default values.
 */
using System;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        /// <summary>
        /// Returns the filled grids, or empty grids when nothing is found or anything throws. Error
        /// is written only when all four source tables come back empty.
        /// </summary>
        public LstGSTR9A FillGSTR9AData(int iCompanyId, string fcboYear, GSTPreferences objPref, int foptMultyEntiyTag,
            int iCompoundingTaxpayer, int iRateofTax, int prefPos, string FromDate, string Todate, ref string Error)
        {
            // Created before the try block so the catch path can return this same object with its
            // grids reset to empty lists.
            LstGSTR9A objGSTR9A = new LstGSTR9A();
            try
            {
                // Dtb, Dtr and Dtrp start with no columns. Each one takes its schema from the
                // first non-empty result merged into it.
                DataTable Dtb = new DataTable();

                DataTable Dtr = new DataTable();    //Returns

                DataTable Dtrp = new DataTable();    //Receipt & Payments

                // Stays an empty, non-null table unless a reverse-charge voucher type exists and
                // its query succeeds, so the emptiness check below can read Rows without a null
                // test.
                DataTable DtSlfInvoices = new DataTable();    // Add Self -Invoices in Section-8 As per new changes in Revised Jsons Need to show data in Section-8 

                List<VoucherMapping> lstSalesPurchases = new List<VoucherMapping>(); //Sales,Purchase,Credit Notes, Debit NOtes
                List<VoucherMapping> lstReturns = new List<VoucherMapping>(); //Outward,Tollfee
                List<VoucherMapping> lstRptmts = new List<VoucherMapping>(); //Receipt,Payment

                List<VoucherMapping> lVALL = new List<VoucherMapping>();
                // A null result means the lookup failed; the failure is logged with sError. The
                // three group lists then stay empty and every fetch loop is skipped.
                lVALL = objBLPref.GetSectionsDataforGSTR9(iCompanyId, ref sError);
                if (lVALL == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] FillGSTR9AData :" + sError);
                }
                if (lVALL != null && lVALL.Count > 0)
                {
                    // && binds tighter than ||, so types up to 2 go to sales and purchases, types
                    // 3 to 6 and type 9 go to returns, and types 7 and 8 go to receipts and
                    // payments. A type such as 10 falls in no group and is never queried.
                    lstSalesPurchases = lVALL.Where(x => x.iVType <= 2).ToList();
                    lstReturns = lVALL.Where(x => x.iVType > 2 && x.iVType <= 6 || x.iVType == 9).ToList();
                    lstRptmts = lVALL.Where(x => x.iVType == 7 || x.iVType == 8).ToList();
                }
                int iRptmt = 0;
                string MFromDate = string.Empty;
                string MTodate = string.Empty;

                // fcboYear must contain a hyphen. For example, "2023-24" yields "2023" and "24".
                // Without a hyphen, arrFY[1] throws and the catch returns empty grids.
                string[] arrFY = fcboYear.Split('-');
                MFromDate = arrFY[0];
                MTodate = arrFY[1];

                // Slashes become hyphens before StringToDate parses the dates, so "01/04/2023" is
                // read as "01-04-2023".
                FromDate = FromDate.Replace("/", "-");
                Todate = Todate.Replace("/", "-");

                string sFrmDt = FromDate;

                Date dtFrm = objBLDt.StringToDate(sFrmDt);
                int iFrmDt = objBLDt.DateToInt(dtFrm);
                string sToDt = Todate;
                Date dtTo = objBLDt.StringToDate(sToDt);

                int iTodt = objBLDt.DateToInt(dtTo);

                // The two integer dates are joined by " and " so the text can follow BETWEEN in a
                // query. The same string goes unchanged to every fetch and to the self-invoice
                // filter.
                string sFilter = iFrmDt.ToString() + " and " + iTodt.ToString();

                // The sub-ledger flag starts at 1 only when the company enables sub-ledger on GST.
                // It is then passed to every fetch below.
                int iyes = 0;
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                {
                    iyes = 1;
                }

                bool add = false;
                if (lstSalesPurchases.Count > 0)
                {

                    foreach (VoucherMapping _Vm in lstSalesPurchases)
                    {
                        // Once any sales or purchase voucher type fails the check, iyes drops to
                        // 0. Nothing sets it back, so it stays 0 for the remaining mappings here
                        // and for the returns and receipt/payment fetches.
                        if (iyes == 1)
                        {
                            if (!objBLGen.IsMasterEnabledOnVoucher(iCompanyId, _Vm.iVoucherType, 50)) //check whether sub-ledger is enabled on voucher or not
                            {
                                iyes = 0;
                            }
                        }
                        // One query per mapping over the date range, filtered by the preference
                        // tag and the multi-entity tag.
                        DataTable dtSalesPurchases = objBLG9.GetSalesPurchases(iCompanyId, iyes, 0, sFilter,
                            objPref.iTag,  foptMultyEntiyTag,  _Vm,
                             iCompoundingTaxpayer, 0, ref sError);

                        if (dtSalesPurchases != null)
                        {
                            if (dtSalesPurchases.Rows.Count > 0)
                            {
                                // The first non-empty result supplies the column layout for Dtb;
                                // later results merge into it.
                                if (!(Dtb.Columns.Count > 0))
                                {
                                    Dtb = dtSalesPurchases.Clone();
                                }

                                // Merge runs with preserveChanges true and
                                // MissingSchemaAction.Ignore, so columns missing from the first
                                // result's schema are dropped from later results. AcceptChanges
                                // then marks every merged row as Unchanged.
                                Dtb.Merge(dtSalesPurchases, true, MissingSchemaAction.Ignore);
                                Dtb.AcceptChanges();
                            }
                        }
                    }
                }

                if (lstReturns.Count > 0)
                {
                    foreach (VoucherMapping _Vm in lstReturns)
                    {
                        // Returns use the iyes value left by the sales loop, and iRptmt is always
                        // 0 here.
                        DataTable dtReturns = objBLG9.GetReturns(iCompanyId, iyes, 0, sFilter, objPref.iTag, foptMultyEntiyTag, _Vm,
                            iCompoundingTaxpayer, iRptmt, 0, ref sError);
                        if (dtReturns != null)
                        {
                            if (dtReturns.Rows.Count > 0)
                            {
                                // Same schema-from-first-result rule as for Dtb, applied to the
                                // returns table.
                                if (!(Dtr.Columns.Count > 0))
                                {
                                    Dtr = dtReturns.Clone();
                                }

                                Dtr.Merge(dtReturns, true, MissingSchemaAction.Ignore);
                                Dtr.AcceptChanges();
                            }
                        }
                    }
                }

                if (lstRptmts.Count > 0)
                {
                    // for adding vouchers of same section
                    List<VoucherMapping> objVMadv = lstRptmts.Where(x => x.sSectionName == "Advance Tax").ToList();

                    // When mappings in the Advance Tax section exist, they are appended again
                    // under the name Advance Tax ADJ. GetRctPmts then runs once more for each of
                    // them under that section name.
                    if (objVMadv.Count > 0)
                    {
                        objVMadv.ForEach(x => x.sSectionName = "Advance Tax ADJ");
                        lstRptmts = lstRptmts.Concat(objVMadv).ToList();
                    }

                    foreach (VoucherMapping objvMap in lstRptmts)
                    {
                        // Receipts and payments do not check the sub-ledger per voucher type. They
                        // reuse whatever iyes holds at this point.
                        DataTable dtRctPmts = objBLG9.GetRctPmts(iCompanyId, iyes, 0, sFilter, objPref.iTag, foptMultyEntiyTag, objvMap, ref sError);
                        if (dtRctPmts != null)
                        {
                            if (dtRctPmts.Rows.Count > 0)
                            {
                                // Same schema-from-first-result merge, applied to the receipts and
                                // payments table.
                                if (!(Dtrp.Columns.Count > 0))
                                {
                                    Dtrp = dtRctPmts.Clone();
                                }

                                Dtrp.Merge(dtRctPmts, true, MissingSchemaAction.Ignore);
                                Dtrp.AcceptChanges();
                            }
                        }
                    }
                }

                // to get Reverse charge credits added by user
                int iRVCHCharge = objBLGen.GetVoucherTypebyAbbr(iCompanyId, "RCM");
                // A result of 0 or less means no voucher type has the RCM abbreviation. In that
                // case DtSlfInvoices stays empty.
                if(iRVCHCharge>0)
                {
                    string sGrpTag = string.Empty;
                    string sFiltr = string.Empty;

                    // A null group tag is left as null. An empty one is replaced by the
                    // multi-entity tag itself, so the IN clause below gets at least that single
                    // value.
                    sGrpTag = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, foptMultyEntiyTag, ref sError);

                    if (sGrpTag != null)
                    {
                        if (string.IsNullOrEmpty(sGrpTag))
                            sGrpTag = foptMultyEntiyTag.ToString();
                    }

                    // The header table name carries the current year ID as a suffix. The filter
                    // limits rows to the RCM voucher type and to the same integer date range used
                    // for the other fetches.
                    sFiltr = "tCore_Header_" + GetiYearID.iYearID + @".iVoucherType = " + iRVCHCharge +
                        @" AND tCore_Header_" + GetiYearID.iYearID + @".iDate" + " BETWEEN " + sFilter;
                    // The tag clause is added only for a positive preference tag. Inside this
                    // branch the inner iTag > -1 test is then always true.
                    if (objPref.iTag > 0)
                    {
                        sFiltr += objPref.iTag > -1 ? " AND data.iFaTag  IN (" + sGrpTag + ") " : "";
                    }
                   
                    // A null result leaves DtSlfInvoices as the empty table, so the emptiness
                    // check still works.
                    DataTable SelfInv = new BL.BLGSTR9().GetSelfInvoices(iCompanyId, sFiltr, objPref.bReportUOM, ref sError);
                    if (SelfInv != null)
                    {
                        DtSlfInvoices = SelfInv;
                    }
                }


                // Loads the GSTR9A data saved for the same integer date range. On failure it is
                // logged and replaced by an empty list, so DataLoadintoGrids always receives a
                // list.
                List<GSTR9Data> LstCheckSubmitted = objBLG9.GetGSTR9Data(iCompanyId, "GSTR9A", iFrmDt, iTodt, ref sError);
                if (LstCheckSubmitted == null)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] GetGSTR9Data : " + sError);
                    LstCheckSubmitted = new List<GSTR9Data>();
                }

                // Only when all four tables have no rows: the grids are set to empty lists and the
                // "No data found." message goes back through Error.
                if (Dtb.Rows.Count <= 0 && Dtr.Rows.Count <= 0 && Dtrp.Rows.Count <= 0 && DtSlfInvoices.Rows.Count <= 0)
                {
                    #region Empty Grids
                    objGSTR9A.gvPTII6 = new List<DGVGSTR9>();
                    objGSTR9A.gvPTII7 = new List<DGVGSTR9>();
                    objGSTR9A.gvPTII8 = new List<DGVGSTR9>();
                    objGSTR9A.gvPTIII9 = new List<DGVGSTR9>();
                    objGSTR9A.gvPTIV = new List<DGVGSTR9>();
                    objGSTR9A.gvPT14 = new List<DGVGSTR9>();
                    objGSTR9A.gvPT15 = new List<DGVGSTR9>();
                    objGSTR9A.gvPT16 = new List<DGVGSTR9>();
                    objGSTR9A.gvPT17 = new List<DGVGSTR9>();
                    Error = "No data found.";
                    return objGSTR9A;
                    #endregion
                }

                //To load first time.
                if (!add)
                {
                    // add is never set to true in this method, so every call that gets this far
                    // builds its grids through DataLoadintoGrids. That call also receives the year
                    // text, the rate-of-tax and position preferences and the self-invoices.
                    objGSTR9A = DataLoadintoGrids(Dtb, Dtr, Dtrp, fcboYear, LstCheckSubmitted, iRateofTax, prefPos, DtSlfInvoices);
                }
                return objGSTR9A;
            }
            catch (Exception Ex)
            {
                // The exception message is logged and the grids are reset to empty lists. Error
                // keeps whatever value the caller passed in.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] FillGSTR9Adata :" + Ex.Message.ToString());

                #region Empty Grids
                objGSTR9A.gvPTII6 = new List<DGVGSTR9>();
                objGSTR9A.gvPTII7 = new List<DGVGSTR9>();
                objGSTR9A.gvPTII8 = new List<DGVGSTR9>();
                objGSTR9A.gvPTIII9 = new List<DGVGSTR9>();
                objGSTR9A.gvPTIV = new List<DGVGSTR9>();
                objGSTR9A.gvPT15 = new List<DGVGSTR9>();
                objGSTR9A.gvPT16 = new List<DGVGSTR9>();
                objGSTR9A.gvPT17 = new List<DGVGSTR9>();
                #endregion
            }
            return objGSTR9A;
        }


        /// <summary>
        /// Builds every grid with fixed serial letters and descriptions so the screen shows its
        /// layout before any data is loaded. It returns the object even if building fails partway.
        /// </summary>
        public LstGSTR9A DataLoadingBeforeButtonClick()
        {
            LstGSTR9A objGSTR9A = new LstGSTR9A();
            try
            {
                // Nine fresh DGVGSTR9 objects supply the cell values. Each cell is
                // Convert.ToString of a field of one of them, so every row shows that type's
                // default values.
                DGVGSTR9 objD1 = new DGVGSTR9();
                DGVGSTR9 objD2 = new DGVGSTR9();
                DGVGSTR9 objD3 = new DGVGSTR9();
                DGVGSTR9 objD4 = new DGVGSTR9();
                DGVGSTR9 objD5 = new DGVGSTR9();
                DGVGSTR9 objD6 = new DGVGSTR9();
                DGVGSTR9 objD7 = new DGVGSTR9();
                DGVGSTR9 objD8 = new DGVGSTR9();
                DGVGSTR9 objD9 = new DGVGSTR9();


                //Table-6
                List<DGVGSTR9> lstTable6 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Taxable" ,Turnover = Convert.ToString(objD1.Turnover),RateofTax = "",CGST=Convert.ToString(objD1.CGST),
                    SGST=Convert.ToString(objD1.SGST),IGST=Convert.ToString(objD1.IGST),Cess=Convert.ToString(objD1.Cess)
                },new DGVGSTR9 { SNO = "B",Description="Exempted,Nil-rated" ,Turnover = Convert.ToString(objD1.Turnover),RateofTax = "",CGST=Convert.ToString(objD1.CGST),
                    SGST=Convert.ToString(objD1.SGST),IGST=Convert.ToString(objD1.IGST),Cess=Convert.ToString(objD1.Cess)
                },new DGVGSTR9 { SNO = "C",Description="Total" ,Turnover = Convert.ToString(objD1.Turnover),RateofTax = "",CGST=Convert.ToString(objD1.CGST),
                    SGST=Convert.ToString(objD1.SGST),IGST=Convert.ToString(objD1.IGST),Cess=Convert.ToString(objD1.Cess)
                }};

                // The Table 6 grid has three rows: A taxable, B exempted or nil-rated, and C
                // total. Each carries turnover and the four tax columns, with an empty rate of
                // tax.
                objGSTR9A.gvPTII6 = lstTable6;

                //Table-7
                List<DGVGSTR9> lstTable7 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Inward supplies liable to reverse charge received from registered persons" ,TaxableValue=Convert.ToString(objD2.TaxableValue),
                    CGST=Convert.ToString(objD2.CGST),SGST=Convert.ToString(objD2.SGST),IGST=Convert.ToString(objD2.IGST),Cess=Convert.ToString(objD2.Cess)
                },new DGVGSTR9 { SNO = "B",Description="Inward supplies liable to reverse charge received from unregistered persons" ,TaxableValue=Convert.ToString(objD2.TaxableValue),
                    CGST=Convert.ToString(objD2.CGST),SGST=Convert.ToString(objD2.SGST),IGST=Convert.ToString(objD2.IGST),Cess=Convert.ToString(objD2.Cess)
                },new DGVGSTR9 { SNO = "C",Description="Import of services" ,TaxableValue=Convert.ToString(objD2.TaxableValue),
                    CGST=Convert.ToString(objD2.CGST),SGST=Convert.ToString(objD2.SGST),IGST=Convert.ToString(objD2.IGST),Cess=Convert.ToString(objD2.Cess)
                },new DGVGSTR9 { SNO = "D" ,Description="Net Tax Payable on (A), (B) and (C) above",TaxableValue = Convert.ToString(objD2.TaxableValue),
                    CGST=Convert.ToString(objD2.CGST),SGST=Convert.ToString(objD2.SGST),IGST=Convert.ToString(objD1.IGST),Cess=Convert.ToString(objD2.Cess)
                }};

                // The Table 7 grid has four rows. A to C hold reverse-charge and
                // import-of-services values, and D holds the net tax payable on them.
                objGSTR9A.gvPTII7 = lstTable7;

                //Table-8
                List<DGVGSTR9> lstTable8 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Inward supplies from registered persons (other than 7A above)" ,TaxableValue=Convert.ToString(objD3.TaxableValue),
                    CGST=Convert.ToString(objD3.CGST),SGST=Convert.ToString(objD3.SGST),IGST=Convert.ToString(objD3.IGST),Cess=Convert.ToString(objD3.Cess)
                },new DGVGSTR9 { SNO = "B",Description="Import of Goods" ,TaxableValue=Convert.ToString(objD2.TaxableValue),
                    CGST=Convert.ToString(objD3.CGST),SGST=Convert.ToString(objD3.SGST),IGST=Convert.ToString(objD3.IGST),Cess=Convert.ToString(objD3.Cess)
                }};

                // The Table 8 grid has two rows: A for inward supplies from registered persons and
                // B for imports of goods.
                objGSTR9A.gvPTII8 = lstTable8;

                //Table-9
                List<DGVGSTR9> lstTable9 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Integrated Tax" ,TaxPayable  = Convert.ToString(objD4.TaxPayable),
                    Paid = Convert.ToString(objD4.Paid)
                },new DGVGSTR9 { SNO = "B",Description="Central Tax" ,TaxPayable  = Convert.ToString(objD4.TaxPayable),
                    Paid = Convert.ToString(objD4.Paid)
                },new DGVGSTR9 { SNO = "C",Description="State/UT Tax" ,TaxPayable  = Convert.ToString(objD4.TaxPayable),
                    Paid = Convert.ToString(objD4.Paid)
                },new DGVGSTR9 { SNO = "D" ,Description="Cess",TaxPayable  = Convert.ToString(objD4.TaxPayable),
                    Paid = Convert.ToString(objD4.Paid)
                },new DGVGSTR9 { SNO = "E" ,Description="Integrated Tax ",TaxPayable  = Convert.ToString(objD4.TaxPayable),
                    Paid = Convert.ToString(objD4.Paid)
                },new DGVGSTR9 { SNO = "F" ,Description="Integrated Tax ",TaxPayable  = Convert.ToString(objD4.TaxPayable),
                    Paid = Convert.ToString(objD4.Paid)
                }};

                // The Table 9 grid has six rows, A to F, each holding only the tax payable and
                // paid amounts.
                objGSTR9A.gvPTIII9 = lstTable9;

                //Table-10&11&12
                List<DGVGSTR9> lstTable10To13 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "10",Description="Supplies / tax (outward) declared through Amendments (+) (net of debit notes)" ,Turnover=Convert.ToString(objD5.Turnover),
                    CGST=Convert.ToString(objD5.CGST),SGST=Convert.ToString(objD5.SGST),IGST=Convert.ToString(objD5.IGST),Cess=Convert.ToString(objD5.Cess)
                },new DGVGSTR9 { SNO = "11",Description="Inward supplies liable to reverse charge declared through Amendments (+) (net of debit notes)" ,Turnover=Convert.ToString(objD5.Turnover),
                    CGST=Convert.ToString(objD5.CGST),SGST=Convert.ToString(objD5.SGST),IGST=Convert.ToString(objD5.IGST),Cess=Convert.ToString(objD5.Cess)
                },new DGVGSTR9 { SNO = "12",Description="Supplies / tax (outward) reduced through Amendments (-) (net of credit notes)" ,Turnover=Convert.ToString(objD5.Turnover),
                    CGST=Convert.ToString(objD5.CGST),SGST=Convert.ToString(objD5.SGST),IGST=Convert.ToString(objD5.IGST),Cess=Convert.ToString(objD5.Cess)
                },new DGVGSTR9 { SNO = "13" ,Description="Inward supplies liable to reverse charge reduced through Amendments (-) (net of credit notes)",Turnover = Convert.ToString(objD5.Turnover),
                    CGST=Convert.ToString(objD5.CGST),SGST=Convert.ToString(objD5.SGST),IGST=Convert.ToString(objD5.IGST),Cess=Convert.ToString(objD5.Cess)
                }};

                // The rows for tables 10 to 13 use the numbers "10" to "13" as serials instead of
                // letters. All four share the single gvPTIV grid.
                objGSTR9A.gvPTIV = lstTable10To13;

                //Table-14
                List<DGVGSTR9> lstTable14 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Integrated Tax" ,Payable = Convert.ToString(objD6.Payable),
                    Paid = Convert.ToString(objD6.Paid)
                },new DGVGSTR9 { SNO = "B",Description="Central Tax" ,Payable  = Convert.ToString(objD6.Payable),
                    Paid = Convert.ToString(objD6.Paid)
                },new DGVGSTR9 { SNO = "C",Description="State/UT Tax" ,Payable = Convert.ToString(objD6.Payable),
                    Paid = Convert.ToString(objD6.Paid)
                },new DGVGSTR9 { SNO = "D" ,Description="Cess",Payable  = Convert.ToString(objD6.Payable),
                    Paid = Convert.ToString(objD6.Paid)
                },new DGVGSTR9 { SNO = "E" ,Description="Interest",Payable  = Convert.ToString(objD6.Payable),
                    Paid = Convert.ToString(objD6.Paid)
                }};

                // The Table 14 grid has five rows, A to E, holding payable and paid amounts for
                // each tax head and for interest.
                objGSTR9A.gvPT14 = lstTable14;

                //Table-15
                List<DGVGSTR9> lstTable15 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Total Refund claimed" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                },
                new DGVGSTR9 { SNO = "B",Description="Total Refund sanctioned" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                },
                new DGVGSTR9 { SNO = "C",Description="Total Refund Rejected" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                },
                new DGVGSTR9 { SNO = "D",Description="Total Refund Pending" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                },
                new DGVGSTR9 { SNO = "E",Description="Total demand of taxes" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                },
                new DGVGSTR9 { SNO = "F",Description="Total taxes paid in respect of E above" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                },
                new DGVGSTR9 { SNO = "G",Description="Total demands pending out of E above" ,CGST = Convert.ToString(objD7.CGST),SGST = Convert.ToString(objD7.SGST),
                    IGST = Convert.ToString(objD7.IGST),Cess = Convert.ToString(objD7.Cess),Interest = Convert.ToString(objD7.Interest),
                    Penalty = Convert.ToString(objD7.Penalty),latefeeOthers = Convert.ToString(objD7.latefeeOthers)
                }};

                // The Table 15 grid has seven rows, A to G, for refunds and demands. Each carries
                // tax, interest, penalty and late-fee columns.
                objGSTR9A.gvPT15 = lstTable15;

                //Table-16
                List<DGVGSTR9> lstTable16 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Credit reversed on opting in the composition scheme (-) " ,CGST = Convert.ToString(objD8.CGST),
                    SGST = Convert.ToString(objD8.SGST),IGST = Convert.ToString(objD8.IGST),Cess = Convert.ToString(objD8.Cess)
                },new DGVGSTR9 { SNO = "B",Description="Credit reversed on opting in the composition scheme (-) " ,CGST = Convert.ToString(objD8.CGST),
                    SGST = Convert.ToString(objD8.SGST),IGST = Convert.ToString(objD8.IGST),Cess = Convert.ToString(objD8.Cess)
                }};

                // The Table 16 grid has two rows holding only the four tax columns.
                objGSTR9A.gvPT16 = lstTable16;

                //Table-17
                List<DGVGSTR9> lstTable17 = new List<DGVGSTR9>{
                new DGVGSTR9 { SNO = "A",Description="Central Tax" ,Payable = Convert.ToString(objD9.Payable),
                    Paid = Convert.ToString(objD9.Paid)
                },new DGVGSTR9 { SNO = "B",Description="State Tax" ,Payable  = Convert.ToString(objD9.Payable),
                    Paid = Convert.ToString(objD9.Paid)
                }};

                // The Table 17 grid has two rows, one each for central tax and state tax, with
                // payable and paid amounts.
                objGSTR9A.gvPT17 = lstTable17;


            }
            catch (Exception Ex)
            {
                // Any exception is only logged. Grids assigned before the failure keep their rows,
                // and grids after it stay unassigned in the returned object.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] DataLoadingBeforeButtonClick :" + Ex.Message.ToString());
            }
            return objGSTR9A;
        }

    }
}
