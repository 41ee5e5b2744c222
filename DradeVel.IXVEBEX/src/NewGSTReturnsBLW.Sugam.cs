using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Newtonsoft.Json;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// The Sugam RET-3 tables (032's GSTController.Sugam). Sugam's tables are Sahaj's with the
        /// supplies to registered persons in 3A and the debit/credit notes issued in 3C (the layout of
        /// 013's BLStatuatoryReturns.LoadSugamData); the desktop saves both forms' 4A to 8 alike, so
        /// those come from the Sahaj loader, read with the hand-edited rows saved as "Sugam RET-3".
        /// Sugam saves its 3A liabilities as "3A.3" and its advances as "3C.3" to "3C.5".
        /// </summary>
        public GSTSugamDataList LoadSugamData(int iCompId, StatuatoryReturns _Statuatoryreturns, out string sError)
        {
            sError = string.Empty;
            try
            {
                GSTSahajDataList oSahaj = LoadSahajData(iCompId, _Statuatoryreturns, ref sError, "Sugam RET-3");
                if (oSahaj == null)
                    return null;
                GSTSugamDataList oSugam = JsonConvert.DeserializeObject<GSTSugamDataList>(JsonConvert.SerializeObject(oSahaj));

                BLNewGSTReturn oBL = new BLNewGSTReturn();
                string sErr = string.Empty, sDate = _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate;
                List<DGVGSTNormalForm> lstEdit = oBL.GetNGREditFieldData(iCompId, "Sugam RET-3", _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref sErr) ?? new List<DGVGSTNormalForm>();
                List<Annexure1Summary> lstDocs = new List<Annexure1Summary>();
                foreach (var tDocs in new[] {
                    oBL.GetGSTNormalData(iCompId, 3, 0, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, sDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sErr),
                    oBL.GetGSTNormalReturnsData(iCompId, 3, 0, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, sDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sErr) })
                    if (tDocs != null && tDocs.Item3 != null)
                        lstDocs.AddRange(tDocs.Item3);
                // Taxable sales to registered persons, by the category rule the Sahaj loader applies to its sales.
                List<Annexure1Summary> lstB2B = lstDocs.Where(x => x.NRBusinessType == "SalB2B" && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Reverse Charge" && !(x.ProdType == "Service" && x.ProdCategory == "Capital Goods")).ToList();

                List<DGVGSTSugam> lst3A = oSugam.lstTbl_3A, lst3C = oSugam.lstTbl_3C;
                oSugam.lstTbl_3A = new List<DGVGSTSugam> {
                    SugamRow("1", lst3A[0].TypeofSupply, lst3A[0]),
                    SugamRow("2", "Taxable supplies made to registered persons", SugamSum(lstB2B.Where(x => x.VType == 1))),
                    SugamRow("3", lst3A[1].TypeofSupply, SugamEdit(lstEdit, "3A.3")) };
                oSugam.lstTbl_3A.Add(SugamRow("4", "Sub-total (A) [sum of 1 to 3]", SugamTotal(oSugam.lstTbl_3A, 1, 1, 1)));
                oSugam.lstTbl_3C = new List<DGVGSTSugam> {
                    SugamRow("1", "Debit notes issued (FORM GST ANX-1)", SugamSum(lstB2B.Where(x => x.DocumentType == "Debit Note" && x.SectionName == "DN-Sales"))),
                    SugamRow("2", "Credit notes issued (FORM GST ANX-1)", SugamSum(lstB2B.Where(x => x.DocumentType == "Credit Note" && x.SectionName == "CN-Sales"))),
                    SugamRow("3", lst3C[0].TypeofSupply, SugamEdit(lstEdit, "3C.3") ?? lst3C[0]),
                    SugamRow("4", lst3C[1].TypeofSupply, SugamEdit(lstEdit, "3C.4") ?? lst3C[1]),
                    SugamRow("5", lst3C[2].TypeofSupply, SugamEdit(lstEdit, "3C.5")) };
                oSugam.lstTbl_3C.Add(SugamRow("6", "Sub-total (C) [1-2+3-4-5]", SugamTotal(oSugam.lstTbl_3C, 1, -1, 1, -1, -1)));
                oSugam.lstTbl_3D = new List<DGVGSTSugam> { SugamRow("", "Total value and tax liability [A + B + C]",
                    SugamTotal(new List<DGVGSTSugam> { oSugam.lstTbl_3A[3], oSugam.lstTbl_3B[1], oSugam.lstTbl_3C[5] }, 1, 1, 1)) };
                return oSugam;
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamData : " + ex.Message);
                return null;
            }
        }

        static decimal SugamAmt(string s) => string.IsNullOrEmpty(s) ? 0 : Convert.ToDecimal(s);

        /// <summary>A row of table 3 with the amounts of v (zeros when null) and its invoice value their sum, as the Sahaj loader writes them.</summary>
        static DGVGSTSugam SugamRow(string sNo, string sSupply, DGVGSTSugam v)
        {
            decimal[] d = v == null ? new decimal[5] : new[] { SugamAmt(v.TaxableValue), SugamAmt(v.Centraltax), SugamAmt(v.StateUTtax), SugamAmt(v.Integratedtax), SugamAmt(v.Cess) };
            return new DGVGSTSugam { SNO = sNo, TypeofSupply = sSupply, InvoiceValue = d.Sum().ToString("F02"), TaxableValue = d[0].ToString("F02"), Centraltax = d[1].ToString("F02"), StateUTtax = d[2].ToString("F02"), Integratedtax = d[3].ToString("F02"), Cess = d[4].ToString("F02") };
        }

        static DGVGSTSugam SugamSum(IEnumerable<Annexure1Summary> lst) => new DGVGSTSugam
        {
            TaxableValue = lst.Sum(x => SugamAmt(x.TaxableValue)).ToString(), Centraltax = lst.Sum(x => SugamAmt(x.Centraltax)).ToString(),
            StateUTtax = lst.Sum(x => SugamAmt(x.Statetax)).ToString(), Integratedtax = lst.Sum(x => SugamAmt(x.Integratedtax)).ToString(), Cess = lst.Sum(x => SugamAmt(x.Cess)).ToString()
        };

        /// <summary>The first hand-edited row of the key, else null.</summary>
        static DGVGSTSugam SugamEdit(List<DGVGSTNormalForm> lstEdit, string sKey) => lstEdit.Where(x => x.SNO == sKey)
            .Select(x => new DGVGSTSugam { TaxableValue = x.TaxableValue, Centraltax = x.CGST, StateUTtax = x.SGST, Integratedtax = x.IGST, Cess = x.Cess }).FirstOrDefault();

        /// <summary>The rows' amounts, each row taken with its sign (1 adds, -1 takes away).</summary>
        static DGVGSTSugam SugamTotal(List<DGVGSTSugam> lst, params int[] sign)
        {
            Func<Func<DGVGSTSugam, string>, string> f = g => lst.Select((x, i) => sign[i] * SugamAmt(g(x))).Sum().ToString();
            return new DGVGSTSugam { TaxableValue = f(x => x.TaxableValue), Centraltax = f(x => x.Centraltax), StateUTtax = f(x => x.StateUTtax), Integratedtax = f(x => x.Integratedtax), Cess = f(x => x.Cess) };
        }
    }
}
