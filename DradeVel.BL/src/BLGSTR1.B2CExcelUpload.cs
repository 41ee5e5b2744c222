/*
 * Builds and runs one SQL Server query that lists sales voucher lines for a GSTR-1 Excel upload,
 * with their tax rates, tax amounts, taxable and invoice values, and a set of 0/1 validation
 * flags. The caller's field mappings decide which body-screen columns supply the CGST, SGST and
 * IGST rates, cess, taxable value, round-off, other charges and discount. The query is built as
 * four nested SELECT layers. The innermost layer joins and groups the raw data. The middle layers
 * clean up zero-rate and exempt lines. The outer layer totals each invoice and splits it into B2CS
 * or B2CL. The finished text is then run through one of three data-access paths, and the first
 * table is returned, or null with an error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Transactions;
using Focus.Transactions.DataStructs;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using System.Web.UI;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using Microsoft.Win32;
using System.Web.UI.HtmlControls;
using JsonSchema = TelsaRix.Schema;
using FirstDBDataAdapter = System.Data.SqlClient.SqlDataAdapter;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        #region Excel Upload

        /// <summary>
        /// Returns one row per grouped voucher line, numbered by invoice number in the SNo column.
        /// On any failure it returns null and puts the message in strError. When the data call
        /// succeeds but gives back no tables, the result is an empty DataTable. sSEDate,
        /// sCustFilterQry, sCondition, sColumns and sColumnsGroupBy are pasted into the SQL text as
        /// they are. They must therefore be valid SQL fragments: sSEDate a complete predicate, and
        /// the filters beginning with AND.
        /// </summary>
        public DataTable GetB2CGSTR1InvoicesforExcelUpload(int iCompId, bool bOnline, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iFilingStatus, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bReportUOM, int iShipAddIsASeperateMaster, int iPrefPlaceofSupply, ref string strError)
        {
            // Starts as an empty table so that a dataset with no tables still returns a non-null
            // result. It is only replaced when the data call returns at least one table.
            DataTable dtResult = new DataTable();
            try
            {
                // Passed by ref to GetMasterTableName. The value used later is the method's return
                // value, kept in sShippingIsSeperateMaster.
                string sMasterTableName = string.Empty;

                StringBuilder strQry = new StringBuilder();
                // Every transaction table name below ends with this year id, and so does every
                // mapped column qualifier built from a mapping. The whole query therefore reads a
                // single year's tables.
                int iYearId = GetiYearID.iYearID;

                // These hold fully qualified "table+year.column" expressions for each mapped
                // field. An empty string means the field is not mapped, and every later branch
                // tests for that empty value to choose between a real column and a literal zero.
                string sGroupByColumns = string.Empty,
                    sVitemIGSTRate = string.Empty,
                    sVitemCGSTRate = string.Empty,
                    sVitemSGSTRate = string.Empty,
                    sVbaseTaxableValue = string.Empty,
                    sVbaseRoundOff = string.Empty,
                    sVbaseOtherCharges = string.Empty,
                    sVbaseDiscount = string.Empty,
                    sVbaseCESSRate = string.Empty,
                    sVbaseStateCESSRate = string.Empty,
                    sVbaseNonAdvalRateVal = string.Empty,
                    sVbaseStateNonAdvalRateVal = string.Empty;

                // These are set only when the matching mapping has iHBSFM equal to 4. They decide
                // whether round-off, other charges and discount are read straight from the line
                // and added to GROUP BY, and whether the matching bFooter flag column is 1.
                bool bRoundOff = false,
                    bOtherCharges = false,
                    bDiscount = false,
                    bStateCESSAmount = false,
                    bNonAdvalAmount = false,
                    bStateNonAdvalAmount = false;

                // Holds the table name prefix of the separate shipping master. When it is
                // non-empty, it turns on the extra shipAcct join and its GSTIN logic.
                string sShippingIsSeperateMaster = string.Empty;

                // Only looked up when the caller passes a positive tag number. The same number
                // later picks the tag column iTag{n} that links a line to the shipping master.
                if (iShipAddIsASeperateMaster > 0)
                {
                    sShippingIsSeperateMaster = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sMasterTableName);
                }


                // Trims parameter names in place, which changes the caller's mapping objects.
                // Every match below is an exact, case-sensitive comparison, so a name such as "
                // irt" only matches after this step.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                // The lists are used only to test whether a parameter is present. Each value is
                // then read from the first matching mapping, and any duplicates after it are
                // ignored.
                var lstVmdGSTCat = lstVMD.Where(x => (x.sParameterName == "crt" || x.sParameterName == "srt")).ToList();
                var lstVmdIGSTCat = lstVMD.Where(x => (x.sParameterName == "irt")).ToList();
                var lstVmdCSRT = lstVMD.Where(x => (x.sParameterName == "csrt")).ToList();
                var lstVmdTXVAL = lstVMD.Where(x => (x.sParameterName == "txval")).ToList();
                var lstVmdRoundOff = lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList();
                var lstVmdOC = lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList();
                var lstVmdDisc = lstVMD.Where(x => (x.sParameterName == "Discount")).ToList();
                var lstVmdCesNonAdVal = lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList();
                var lstVmdStCes = lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList();
                var lstVmdStCesNonAdVal = lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList();

                // CGST and SGST are looked up one by one because either may be missing. A mapping
                // with an empty column leaves its rate string empty, which the tax branches treat
                // as not mapped. For example, table "Tbl_", year 7 and column "X" give "Tbl_7.X".
                if (lstVmdGSTCat.Count > 0)
                {
                    GSTFieldsMapping objCGSTField = lstVMD.Where(x => (x.sParameterName == "crt")).FirstOrDefault();
                    if (objCGSTField != null && !string.IsNullOrEmpty(objCGSTField.sColumn))
                        sVitemCGSTRate = objCGSTField.sTableName + iYearId.ToString() + "." + objCGSTField.sColumn;
                    GSTFieldsMapping objSGSTField = lstVMD.Where(x => (x.sParameterName == "srt")).FirstOrDefault();
                    if (objSGSTField != null && !string.IsNullOrEmpty(objSGSTField.sColumn))
                        sVitemSGSTRate = objSGSTField.sTableName + iYearId.ToString() + "." + objSGSTField.sColumn;
                }
                if (lstVmdIGSTCat.Count > 0)
                {
                    // IGST rate, cess rate and taxable value use the same rule. The first
                    // mapping's column is qualified with the year-suffixed table name, unless that
                    // column is empty.
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "irt")).ToList()[0].sColumn))
                        sVitemIGSTRate = lstVMD.Where(x => (x.sParameterName == "irt")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "irt")).ToList()[0].sColumn;
                }
                if (lstVmdCSRT.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "csrt")).ToList()[0].sColumn))
                        sVbaseCESSRate = lstVMD.Where(x => (x.sParameterName == "csrt")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "csrt")).ToList()[0].sColumn;
                }
                if (lstVmdTXVAL.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "txval")).ToList()[0].sColumn))
                        sVbaseTaxableValue = lstVMD.Where(x => (x.sParameterName == "txval")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "txval")).ToList()[0].sColumn;
                }
                if (lstVmdRoundOff.Count > 0)
                {
                    // Round-off, other charges, discount and the three extra cess fields get a
                    // column only when iHBSFM is 3 or 4. With iHBSFM 4 the flag is also set, so
                    // the value is taken per line. With 3, the column is known but not flagged.
                    if (lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList()[0].iHBSFM == 3 || lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList()[0].sColumn))
                            sVbaseRoundOff = lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList()[0].sColumn;

                        if (lstVMD.Where(x => (x.sParameterName == "roundoff")).ToList()[0].iHBSFM == 4)
                        {
                            bRoundOff = true;
                        }
                    }
                }
                if (lstVmdOC.Count > 0)
                {
                    if (lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].iHBSFM == 3 || lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].sColumn))
                            sVbaseOtherCharges = lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].sColumn;

                        if (lstVMD.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].iHBSFM == 4)
                        {
                            bOtherCharges = true;
                        }
                    }
                }
                if (lstVmdDisc.Count > 0)
                {
                    if (lstVMD.Where(x => (x.sParameterName == "Discount")).ToList()[0].iHBSFM == 3 || lstVMD.Where(x => (x.sParameterName == "Discount")).ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "Discount")).ToList()[0].sColumn))
                            sVbaseDiscount = lstVMD.Where(x => (x.sParameterName == "Discount")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "Discount")).ToList()[0].sColumn;

                        if (lstVMD.Where(x => (x.sParameterName == "Discount")).ToList()[0].iHBSFM == 4)
                        {
                            bDiscount = true;
                        }
                    }
                }
                if (lstVmdCesNonAdVal.Count > 0)
                {
                    // The non-advalorem cess field feeds only the summed Cess amount, never a rate
                    // column. It gets no flag-based handling later, because bNonAdvalAmount is
                    // only assigned here.
                    if (lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].iHBSFM == 3 || lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].sColumn))
                            sVbaseNonAdvalRateVal = lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].sColumn;

                        if (lstVMD.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].iHBSFM == 4)
                        {
                            bNonAdvalAmount = true;
                        }
                    }
                }
                if (lstVmdStCes.Count > 0)
                {
                    if (lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList()[0].iHBSFM == 3 || lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList()[0].sColumn))
                            sVbaseStateCESSRate = lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList()[0].sColumn;

                        if (lstVMD.Where(x => (x.sParameterName == "StateCes")).ToList()[0].iHBSFM == 4)
                        {
                            bStateCESSAmount = true;
                        }
                    }
                }

                if (lstVmdStCesNonAdVal.Count > 0)
                {
                    if (lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].iHBSFM == 3 || lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].sColumn))
                            sVbaseStateNonAdvalRateVal = lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].sColumn;

                        if (lstVMD.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].iHBSFM == 4)
                        {
                            bStateNonAdvalAmount = true;
                        }
                    }
                }


                // The outermost layer. It sums InvValue over all rows that share an InvNo, so
                // every line carries its invoice total. It then sorts each invoice into a business
                // type.
                strQry.AppendFormat("SELECT NumericPrefix,iHeaderId,VName,VType,InvNo,ValidCustomerType,iAccountType,ProdCategory,ProdType,Document,TypeofTaxpayers,InvDate,GSTIN,ValidGSTIN,ValidProduct");

                strQry.AppendFormat(",CustomerVendor,SalesPurAccount,CustomerVendorCode,SalesPurAccountCode,NetInvValue,ValidInvValue,ReverseCharge,PlaceofSupply,iPlaceofSupply,BusinessType,EcomType,EcomTIN");

                strQry.AppendFormat(",ValidPlaceofSupply,InvType,ExportType,PortCode,ValidPortCode,ShippingBillNo,ValidShippingBillNo,ShippingBillDate,Units,FUnits,Quantity,HSN,Product,ProductCode,Gross,IndtaGross,OriginalInvNo,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,OriginalInvDate,NatureofDocument,iStatus");

                strQry.AppendFormat(",IGST,CGST,SGST,Rate,ValidRate,CessRate,RoundOff,OtherCharges,Discount,CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,CAST(ISNULL(sum(InvValue) over (PARTITION BY InvNo),0) as decimal(20, 2)) InvValue");

                // A line whose place of supply equals the preferred place is always B2CS.
                // Otherwise the invoice total decides: above 250000 or below -250000 gives B2CL,
                // anything else gives B2CS. For example, a total of 300000 with a different place
                // of supply gives B2CL, and a total of -300000 also gives B2CL.
                strQry.AppendFormat(",CASE WHEN (ISNULL(iPlaceofSupply,0) = {0}) THEN 'B2CS' WHEN ((CAST(ISNULL(sum(InvValue) over (PARTITION BY InvNo),0) as decimal(20, 2)) > 250000) OR (CAST(ISNULL(sum(InvValue) over (PARTITION BY InvNo),0) as decimal(20, 2)) < -250000)) THEN 'B2CL' ELSE 'B2CS' END as BLSBusinessType", iPrefPlaceofSupply);

                strQry.AppendFormat(",iFilingStatus");

                // The three "FROM (" openers are closed by ")a )b )c" at the end. Each outer layer
                // can only see the columns that the layer inside it lists by name.
                strQry.AppendFormat(" FROM (");

                // The second layer, aliased c. It fills in a missing taxable value and invoice
                // value from the line's gross amounts. Every column name it reads refers to the
                // values produced by layer b.
                strQry.AppendFormat("SELECT NumericPrefix,iHeaderId,VName,VType,InvNo,ValidCustomerType,iAccountType,ProdCategory,ProdType,Document,TypeofTaxpayers,InvDate,GSTIN,ValidGSTIN,ValidProduct");

                strQry.AppendFormat(",CustomerVendor,SalesPurAccount,CustomerVendorCode,SalesPurAccountCode,NetInvValue,ValidInvValue,ReverseCharge,PlaceofSupply,iPlaceofSupply,BusinessType,EcomType,EcomTIN");

                strQry.AppendFormat(",ValidPlaceofSupply,InvType,ExportType,PortCode,ValidPortCode,ShippingBillNo,ValidShippingBillNo,ShippingBillDate,Units,FUnits,Quantity,HSN,Product,ProductCode,Gross,IndtaGross,OriginalInvNo,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,OriginalInvDate,NatureofDocument,iStatus");

                strQry.AppendFormat(",IGST,CGST,SGST,Rate,ValidRate,CessRate,RoundOff,OtherCharges,Discount,CGSTAmount,SGSTAmount,IGSTAmount,Cess");

                // When a taxable-value column is mapped, its value is kept as it is. Otherwise a
                // zero TaxableValue falls back to IndtaGross if that is positive, then to Gross if
                // that is positive, and otherwise stays as it was.
                if (!string.IsNullOrEmpty(sVbaseTaxableValue))
                {
                    strQry.AppendFormat(",TaxableValue", iYearId);
                }
                else
                {
                    strQry.AppendFormat(",CASE WHEN (CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) = 0) THEN (CASE WHEN (CAST(ISNULL(IndtaGross,0) as decimal(20, 2)) > 0) THEN IndtaGross ELSE (CASE WHEN (CAST(ISNULL(Gross,0) as decimal(20, 2)) > 0) THEN Gross ELSE TaxableValue END) END) ELSE TaxableValue END as TaxableValue", iYearId);
                }

                // Runs whether or not taxable value is mapped. When TaxableValue is zero, InvValue
                // becomes IndtaGross or Gross in the same order. For example, TaxableValue 0,
                // IndtaGross 0 and Gross 500 give InvValue 500.
                strQry.AppendFormat(",CASE WHEN (CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) = 0) THEN (CASE WHEN (CAST(ISNULL(IndtaGross,0) as decimal(20, 2)) > 0) THEN IndtaGross ELSE (CASE WHEN (CAST(ISNULL(Gross,0) as decimal(20, 2)) > 0) THEN Gross ELSE InvValue END) END) ELSE InvValue END as InvValue", iYearId);
                strQry.AppendFormat(",iFilingStatus");

                strQry.AppendFormat(" FROM (");

                // The third layer, aliased b. It zeroes tax for non-taxable categories and swaps
                // values on zero-rate lines. Its list leaves out the innermost bFooter flags,
                // ShippingTagName, ShippingTagCode and StateCesRate, so those never reach the
                // result.
                strQry.AppendFormat("SELECT NumericPrefix,iHeaderId,VName,VType,InvNo,ValidCustomerType,iAccountType,ProdCategory,ProdType,Document,TypeofTaxpayers,InvDate,GSTIN,ValidGSTIN,ValidProduct");

                strQry.AppendFormat(",CustomerVendor,SalesPurAccount,CustomerVendorCode,SalesPurAccountCode,NetInvValue,ValidInvValue,ReverseCharge,PlaceofSupply,iPlaceofSupply,BusinessType,EcomType,EcomTIN");

                strQry.AppendFormat(",ValidPlaceofSupply,InvType,ExportType,PortCode,ValidPortCode,ShippingBillNo,ValidShippingBillNo,ShippingBillDate,Units,FUnits,Quantity,HSN,Product,ProductCode,Gross,IndtaGross,OriginalInvNo,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,OriginalInvDate,NatureofDocument,iStatus");

                strQry.AppendFormat(",IGST,CGST,SGST,Rate,ValidRate,CessRate,RoundOff,OtherCharges,Discount");

                // The category text comes from the innermost layer's ProdCategory mapping. Lines
                // labelled Exempted, Non-GST or Nil report 0.00 for each of the four tax amounts,
                // whatever the body columns hold.
                strQry.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE CGSTAmount END as CGSTAmount");

                strQry.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE SGSTAmount END as SGSTAmount");

                strQry.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE IGSTAmount END as IGSTAmount");

                strQry.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE Cess END as Cess");

                // These two expressions both read layer a's values, so they do not see each
                // other's results. For example, TaxableValue 0, Rate 0 and InvValue 400 give
                // TaxableValue 400 and InvValue 400. Rate 0 with TaxableValue 250 gives InvValue
                // 250.
                strQry.AppendFormat(",CASE WHEN ((CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) = 0) AND (CAST(ISNULL(Rate,0) as decimal(20, 2)) = 0)) THEN InvValue ELSE TaxableValue END as TaxableValue");

                strQry.AppendFormat(",CASE WHEN ((CAST(ISNULL(Rate,0) as decimal(20, 2)) = 0) AND (CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) <> 0)) THEN TaxableValue ELSE InvValue END as InvValue");
                strQry.AppendFormat(",iFilingStatus");

                strQry.AppendFormat(" FROM (");

                // The innermost layer, aliased a. NumericPrefix is 1 only when the voucher number
                // has no non-digit character, for example "1024" but not "INV1024". Because of the
                // double negative in the LIKE pattern, an empty voucher number also gives 1.
                strQry.AppendFormat("SELECT CASE WHEN (tCore_Header_{0}.sVoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);

                // Account types 5, 6 and 7 are the only values that mark the customer type as
                // valid.
                strQry.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,bookac.iAccountType,", iYearId);

                // Maps ProductCategory codes 0 to 5, or NULL, to the text labels that the outer
                // layers compare against. Any other code gives an empty label. That label matches
                // none of the Exempted, Non-GST or Nil tests, so its tax amounts are kept.
                strQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                // With the HSN-based item type option on, a product is a Service when its HSN/SAC
                // code starts with "99". CHARINDEX must return exactly 1, so "1299" is still
                // Goods. Otherwise a product is a Service only when iProductType is 1.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    strQry.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    strQry.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }

                // The business type is written into the SQL as a string literal. Single quotes are
                // doubled, and a null becomes an empty string.
                strQry.AppendFormat("'" + (sBType ?? "").Replace("'", "''") + "' Document,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                // Offline and online uploads format the same integer voucher date with different
                // database functions, so the InvDate text differs between the two modes.
                if (!bOnline)
                {
                    strQry.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    strQry.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }

                // With a separate shipping master, the GSTIN comes from the shipping record. The
                // exception is a shipping code of "NA", where the book account's GSTIN is used
                // instead. The ValidGSTIN rules are the same as in the branch without a shipping
                // master.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingIsSeperateMaster))
                {
                    strQry.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");

                    // For B2B a line is valid only when it has a GSTIN, and its product may also
                    // be in category 4. For B2C it is the other way round: a line is valid only
                    // when it has no GSTIN.
                    if (sBType == "B2B")
                    {
                        strQry.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        strQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        strQry.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                        strQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        strQry.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) ELSE (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) END as ValidGSTIN, ");
                        strQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                else
                {
                    if (sBType == "B2B")
                    {
                        strQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        // A product is valid when its type is above 1 and its category is NULL, 0
                        // or 1. It is also valid when its type is 1 and its category is NULL or 0.
                        // Only the B2B variant also accepts category 4.
                        strQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        strQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN, ");
                        strQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        strQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        strQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }

                strQry.AppendFormat("");

                // With the preference bReportTransCurrency on, amounts are read as stored. In the
                // other branch every amount is multiplied by the line's exchange rate, which
                // defaults to 1 when no FX row is joined. Rates are never converted. Both branches
                // emit the same columns in the same order.
                if (objPref.bReportTransCurrency)
                {
                    if ((!string.IsNullOrEmpty(sVitemCGSTRate) || !string.IsNullOrEmpty(sVitemSGSTRate)) && !string.IsNullOrEmpty(sVitemIGSTRate))
                    {
                        // Each tax amount column is found by replacing "Input" with "Val" in the
                        // rate column's qualified name. The mapping therefore only works when the
                        // rate and amount columns follow that naming pair.
                        strQry.AppendFormat("CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IGST" +
                            ",CAST(ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) IGSTAmount" +
                            ",CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(20,2)) CGST" +
                            ",CAST(ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) SGSTAmount,");

                        // Rate is the IGST rate when it is positive, and otherwise CGST plus SGST
                        // at three decimals. For example, 9 and 9 give 18.000.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(10,3)) + CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(10,3))) END as Rate,");

                        // ValidRate is 1 only when the effective rate exactly equals one of the
                        // listed values. The CGST+SGST sum is compared at five decimals, so 2.5 +
                        // 2.5 = 5.00000 matches, while 2.49 + 2.5 does not.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sVitemCGSTRate + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sVitemSGSTRate + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(sVbaseTaxableValue))
                        {
                            // Without a mapped taxable column, the taxable value is worked back
                            // from the tax as 100 / rate × amount. For example, IGST rate 18 and
                            // amount 180 give 1000.00. NULLIF turns a zero rate or amount into
                            // NULL, which avoids a division by zero, and ISNULL then reports 0.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sVitemSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");

                            // When all rates are zero, InvValue is the negated line amount, so
                            // mAmount2 -500 gives 500. Otherwise it is tax plus derived taxable
                            // value: IGST 180 on rate 18 gives 180 + 1000 = 1180. The same holds
                            // for 90 CGST and 90 SGST at 9 and 9.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemIGSTRate + ",0) + ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE (CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemIGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast( SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) " +
                                "ELSE ISNULL(CAST(ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemCGSTRate) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, InvValue adds the tax amounts to that
                            // column's value instead of working the taxable value back. For
                            // example, taxable 1000 and IGST 180 give 1180. Zero-rate lines still
                            // use the negated line amount.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemIGSTRate + ",0) + ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE (CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN " +
                                "ISNULL(CAST(ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) " +
                                "ELSE " +
                                "ISNULL(CAST(ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) " +
                                "END) END as InvValue,", iYearId);
                        }

                        // SUM appears in the select list next to plain column references, so each
                        // plain mapped column must appear in GROUP BY. SQL Server rejects the
                        // query otherwise. Each rate column and its "Val" counterpart are added
                        // for that reason.
                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVitemIGSTRate + ",0),ISNULL(" + sVitemCGSTRate + ",0),ISNULL(" + sVitemSGSTRate + ",0),ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0),ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0),ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sVitemIGSTRate))
                    {
                        // With only IGST mapped, the CGST and SGST columns are literal zeros. The
                        // rate, validity and value rules are the IGST halves of the combined case.
                        strQry.AppendFormat("CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IGST" +
                            ",CAST(ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");

                        strQry.AppendFormat("CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) Rate,");

                        strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sVbaseTaxableValue))
                        {
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");

                            strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemIGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVitemIGSTRate + ",0),ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sVitemCGSTRate) && !string.IsNullOrEmpty(sVitemSGSTRate))
                    {
                        // With only CGST and SGST mapped, IGST is a literal zero. Both CGST and
                        // SGST must be present. A single one of them with no IGST falls through to
                        // the all-zero branch.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(20,2)) CGST" +
                            ",CAST(ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) SGSTAmount,");

                        strQry.AppendFormat("CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(10,3)) + CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(10,3)) Rate,");

                        strQry.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sVitemCGSTRate + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sVitemSGSTRate + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sVbaseTaxableValue))
                        {
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sVitemSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");

                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemCGSTRate) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVitemCGSTRate + ",0),ISNULL(" + sVitemSGSTRate + ",0),ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0),ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0)";
                    }
                    else
                    {
                        // With no usable rate mapping, every tax column, Rate and InvValue is 0,
                        // and ValidRate is 0. This branch emits no TaxableValue, so the following
                        // block must supply one.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // A mapped taxable column always adds its own TaxableValue here. When rates
                    // are also mapped and taxable is not, the derived TaxableValue above is used
                    // instead. So exactly one TaxableValue is emitted in every case, because the
                    // zero literal covers only the case where nothing is mapped.
                    if (!string.IsNullOrEmpty(sVbaseTaxableValue))
                    {
                        strQry.AppendFormat("CAST(ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) TaxableValue,");
                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sVitemCGSTRate) && string.IsNullOrEmpty(sVitemSGSTRate) && string.IsNullOrEmpty(sVitemIGSTRate) && string.IsNullOrEmpty(sVbaseTaxableValue))
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }


                    // Round-off is read from the line only when flagged. A flag set with no column
                    // still gives bFooterRoundOff 1 with a zero amount. An unflagged round-off is
                    // always 0.
                    if (bRoundOff == true)
                    {
                        if (!string.IsNullOrEmpty(sVbaseRoundOff))
                        {
                            strQry.AppendFormat("CAST(ISNULL(" + (sVbaseRoundOff.Replace("Input", "Val")) + ",0) as decimal(20,2)) RoundOff,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseRoundOff.Replace("Input", "Val")) + ",0)";
                        }
                        else
                        {
                            strQry.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }

                        strQry.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strQry.Append("0 bFooterRoundOff,");
                    }

                    // A flagged other-charges column is read from the current line and grouped. An
                    // unflagged but mapped one is totalled over every body row of the same header
                    // by a correlated subquery, with the body screen table renamed to the alias
                    // idoth. Every line of the voucher then carries the header-wide total.
                    if (!string.IsNullOrEmpty(sVbaseOtherCharges))
                    {
                        if (bOtherCharges == true)
                        {
                            strQry.AppendFormat("CAST(ISNULL(" + (sVbaseOtherCharges.Replace("Input", "Val")) + ",0) as decimal(20,2)) OtherCharges,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseOtherCharges.Replace("Input", "Val")) + ",0)";
                        }
                        else
                        {
                            strQry.AppendFormat("(select CAST(ISNULL(SUM(" + (sVbaseOtherCharges).Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }

                    if (bOtherCharges == true)
                    {
                        strQry.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterOthChg,");
                    }

                    // Discount is negated, so a stored 50 becomes -50. It is reported only when
                    // flagged. A mapped but unflagged discount column is ignored and gives 0.
                    if (!string.IsNullOrEmpty(sVbaseDiscount))
                    {
                        if (bDiscount == true)
                        {
                            strQry.AppendFormat("CAST(ISNULL(" + (sVbaseDiscount.Replace("Input", "Val")) + ",0) * -1 as decimal(20,2)) Discount,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseDiscount.Replace("Input", "Val")) + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }

                    if (bDiscount == true)
                    {
                        strQry.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterDiscount,");
                    }

                    // Collects the cess value expressions so that Cess is their sum. For example,
                    // cess 10 and state cess 5 give (10 + 5) = 15. When none is mapped, Cess is 0.
                    List<string> arrCESS = new List<string>();

                    if (!string.IsNullOrEmpty(sVbaseCESSRate))
                    {
                        arrCESS.Add("CAST(ISNULL(" + (sVbaseCESSRate.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        // CessRate and StateCesRate use the unconverted rate column. Only the
                        // summed cess amount uses the "Val" column.
                        strQry.Append("CAST(ISNULL(" + sVbaseCESSRate + ",0) as decimal(20,2)) CessRate,");

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVbaseCESSRate + ",0),ISNULL(" + (sVbaseCESSRate.Replace("Input", "Val")) + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }


                    if (!string.IsNullOrEmpty(sVbaseNonAdvalRateVal))
                    {
                        arrCESS.Add("CAST(ISNULL(" + (sVbaseNonAdvalRateVal.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseNonAdvalRateVal.Replace("Input", "Val")) + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sVbaseStateCESSRate))
                    {
                        arrCESS.Add("CAST(ISNULL(" + (sVbaseStateCESSRate.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        strQry.Append("CAST(ISNULL(" + sVbaseStateCESSRate + ",0) as decimal(20,2)) StateCesRate,");
                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVbaseStateCESSRate + ",0),ISNULL(" + (sVbaseStateCESSRate.Replace("Input", "Val")) + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }

                    if (!string.IsNullOrEmpty(sVbaseStateNonAdvalRateVal))
                    {
                        arrCESS.Add("CAST(ISNULL(" + (sVbaseStateNonAdvalRateVal.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseStateNonAdvalRateVal.Replace("Input", "Val")) + ",0)";
                    }

                    if (arrCESS.Count > 0)
                    {
                        string sCESSRateval = "(" + string.Join(" + ", arrCESS) + ")";

                        strQry.AppendFormat("{0} Cess,", sCESSRateval);
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    // The exchange rate column is added to GROUP BY in both currency branches,
                    // because the converted expressions in the other branch reference it directly.
                    // The same grouping keeps lines with different rates apart.
                    sGroupByColumns = sGroupByColumns + ",mCurrency.fExchangeRate";
                }
                else
                {
                    if ((!string.IsNullOrEmpty(sVitemCGSTRate) || !string.IsNullOrEmpty(sVitemSGSTRate)) && !string.IsNullOrEmpty(sVitemIGSTRate))
                    {
                        // Same structure as the transaction-currency branch, but each amount is
                        // multiplied by ISNULL(fExchangeRate, 1). For example, an IGST amount of
                        // 10 at rate 82.5 gives 825.00. The rate percentages stay unscaled.
                        strQry.AppendFormat("CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) IGSTAmount" +
                            ",CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(20,2)) CGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) SGSTAmount,");

                        strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(10,3)) + CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(10,3))) END as Rate,");

                        strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sVitemCGSTRate + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sVitemSGSTRate + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(sVbaseTaxableValue))
                        {
                            // The exchange rate multiplies the summed tax amount inside the
                            // back-calculation. The derived taxable value is therefore also in
                            // converted units, for example 100 / 18 × (180 × 2) = 2000.00 at rate
                            // 2.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sVitemSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");

                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemIGSTRate + ",0) + ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE (CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemIGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) *  SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) " +
                                "ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemCGSTRate) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // Converts the tax amounts and the mapped taxable value separately
                            // before adding them. The zero-rate fallback, the negated line amount,
                            // is not multiplied by the exchange rate.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemIGSTRate + ",0) + ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE (CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) > 0) THEN " +
                                "ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) " +
                                "ELSE " +
                                "ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) " +
                                "END) END as InvValue,", iYearId);
                        }

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVitemIGSTRate + ",0),ISNULL(" + sVitemCGSTRate + ",0),ISNULL(" + sVitemSGSTRate + ",0),ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0),ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0),ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sVitemIGSTRate))
                    {
                        strQry.AppendFormat("CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");

                        strQry.AppendFormat("CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) Rate,");

                        strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sVitemIGSTRate + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sVbaseTaxableValue))
                        {
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");

                            strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemIGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemIGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + sVitemIGSTRate + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVitemIGSTRate + ",0),ISNULL(" + (sVitemIGSTRate.Replace("Input", "Val")) + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sVitemCGSTRate) && !string.IsNullOrEmpty(sVitemSGSTRate))
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(20,2)) CGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20,2)) SGSTAmount,");

                        strQry.AppendFormat("CAST(ISNULL(" + sVitemCGSTRate + ",0) as decimal(10,3)) + CAST(ISNULL(" + sVitemSGSTRate + ",0) as decimal(10,3)) Rate,");

                        strQry.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sVitemCGSTRate + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sVitemSGSTRate + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sVbaseTaxableValue))
                        {
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sVitemCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sVitemSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");

                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + (sVitemCGSTRate) + ") as decimal(20, 2)) + cast(SUM(" + (sVitemSGSTRate) + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemCGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + (sVitemSGSTRate.Replace("Input", "Val")) + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + sVitemCGSTRate + ",0) + ISNULL(" + sVitemSGSTRate + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) " +
                                "ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVitemCGSTRate + ",0),ISNULL(" + sVitemSGSTRate + ",0),ISNULL(" + (sVitemCGSTRate.Replace("Input", "Val")) + ",0),ISNULL(" + (sVitemSGSTRate.Replace("Input", "Val")) + ",0)";
                    }
                    else
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount" +
                            ",CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // The mapped taxable value is converted by the exchange rate here, to match
                    // the converted amounts above.
                    if (!string.IsNullOrEmpty(sVbaseTaxableValue))
                    {
                        strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ", 0) as decimal(20, 2)) TaxableValue,");
                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseTaxableValue.Replace("Input", "Val")) + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sVitemCGSTRate) && string.IsNullOrEmpty(sVitemSGSTRate) && string.IsNullOrEmpty(sVitemIGSTRate) && string.IsNullOrEmpty(sVbaseTaxableValue))
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }

                    if (bRoundOff == true)
                    {
                        if (!string.IsNullOrEmpty(sVbaseRoundOff))
                        {
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseRoundOff.Replace("Input", "Val")) + ",0) as decimal(20,2)) RoundOff,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseRoundOff.Replace("Input", "Val")) + ",0)";
                        }
                        else
                        {
                            strQry.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }

                        strQry.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strQry.Append("0 bFooterRoundOff,");
                    }

                    if (!string.IsNullOrEmpty(sVbaseOtherCharges))
                    {
                        if (bOtherCharges == true)
                        {
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseOtherCharges.Replace("Input", "Val")) + ",0) as decimal(20,2)) OtherCharges,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseOtherCharges.Replace("Input", "Val")) + ",0)";
                        }
                        else
                        {
                            // The exchange rate multiplies the header-wide sum of other charges.
                            // The subquery reads mCurrency from the outer row, so the current
                            // line's rate is applied to the whole voucher's total.
                            strQry.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + (sVbaseOtherCharges.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth")).Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }

                    if (bOtherCharges == true)
                    {
                        strQry.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterOthChg,");
                    }

                    if (!string.IsNullOrEmpty(sVbaseDiscount))
                    {
                        if (bDiscount == true)
                        {
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseDiscount.Replace("Input", "Val")) + ",0) * -1 as decimal(20,2)) Discount,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseDiscount.Replace("Input", "Val")) + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }

                    if (bDiscount == true)
                    {
                        strQry.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterDiscount,");
                    }

                    // Every cess component is converted by the line's exchange rate before it is
                    // summed.
                    List<string> arrAdditionCESS = new List<string>();

                    if (!string.IsNullOrEmpty(sVbaseCESSRate))
                    {
                        arrAdditionCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseCESSRate.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        strQry.Append("CAST(ISNULL(" + sVbaseCESSRate + ",0) as decimal(20,2)) CessRate,");

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVbaseCESSRate + ",0),ISNULL(" + (sVbaseCESSRate.Replace("Input", "Val")) + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }


                    if (!string.IsNullOrEmpty(sVbaseNonAdvalRateVal))
                    {
                        arrAdditionCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseNonAdvalRateVal.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseNonAdvalRateVal.Replace("Input", "Val")) + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sVbaseStateCESSRate))
                    {
                        arrAdditionCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseStateCESSRate.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        strQry.Append("CAST(ISNULL(" + sVbaseStateCESSRate + ",0) as decimal(20,2)) StateCesRate,");
                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + sVbaseStateCESSRate + ",0),ISNULL(" + (sVbaseStateCESSRate.Replace("Input", "Val")) + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }

                    if (!string.IsNullOrEmpty(sVbaseStateNonAdvalRateVal))
                    {
                        arrAdditionCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + (sVbaseStateNonAdvalRateVal.Replace("Input", "Val")) + ", 0) as decimal(20, 2))");

                        sGroupByColumns = sGroupByColumns + ",ISNULL(" + (sVbaseStateNonAdvalRateVal.Replace("Input", "Val")) + ",0)";
                    }

                    if (arrAdditionCESS.Count > 0)
                    {
                        string sValCESS = "(" + string.Join(" + ", arrAdditionCESS) + ")";

                        strQry.AppendFormat("{0} Cess,", sValCESS);
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    sGroupByColumns = sGroupByColumns + ",mCurrency.fExchangeRate";
                }

                // Customer name and code come from bookac, which is either the account or the
                // sub-ledger depending on bSubLedger. The sales or purchase account comes from the
                // line's iCode.
                strQry.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,", iYearId);

                // NetInvValue is always non-negative. ValidInvValue is 1 when the line amount is
                // non-zero or the line has a positive serial number.
                strQry.AppendFormat(" ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) NetInvValue,", iYearId);

                strQry.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);

                // Only product category 4 marks a line as reverse charge.
                strQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                // PlaceofSupply text is built only for a positive state TIN. iPlaceofSupply turns
                // an empty TIN into 0, and that number is what the outer layer compares with the
                // preferred place of supply.
                strQry.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply ");

                strQry.AppendFormat(" ");

                // Caller-supplied columns go in here, followed by a comma. With none, a lone comma
                // separates iPlaceofSupply from the unit columns. Layer b's explicit column list
                // does not carry these extra columns outward.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    strQry.AppendFormat(sColumns + ",");
                }
                else
                {
                    strQry.AppendFormat(",");
                }

                // With the preference bReportUOM set, the product's base unit and base quantity
                // are used. Otherwise the line's own unit and quantity are used. The GROUP BY
                // later switches between the same pair of columns.
                if (bReportUOM)
                {
                    strQry.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");

                    // B2C quantities are negated, so a stored -5 gives 5 and a stored 5 gives -5.
                    // Other types use the absolute value.
                    if (sBType == "B2C")
                    {
                        strQry.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    strQry.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");

                    if (sBType == "B2C")
                    {
                        strQry.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                // Gross is the absolute line amount and IndtaGross the absolute item gross. Layer
                // c falls back to these when the taxable value is zero.
                strQry.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) Gross,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) IndtaGross,", iYearId);

                // A non-empty reference document marks the line as an amendment. Its number is
                // reported as OriginalInvNo.
                strQry.AppendFormat("ISNULL(theader.RefDoc,'') OriginalInvNo,CASE WHEN (ISNULL(theader.RefDoc,'') <> '') THEN 1 ELSE 0 END AS AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);

                strQry.AppendFormat("case when (ISNULL(theader.RefDate,0) <> 0) then UPPER(datename(month,  dbo.fGST_IntToDate(theader.RefDate))) else '' end as OriginalMonthName,case when (ISNULL(theader.RefDate,0) <> 0) then FORMAT(CONVERT(date,dbo.fGST_IntToDate(theader.RefDate), 105),'MM') else '' end as OriginalMonth,", iYearId);

                // AmendedDocDiffMonth is 1 only when a reference date exists, the voucher date is
                // later and the two month numbers differ. A March voucher amending a February one
                // gives 1. A voucher in the same month of a later year gives 0, because only MM is
                // compared.
                strQry.AppendFormat("CASE WHEN (ISNULL(theader.RefDate,0) <> 0) THEN (CASE WHEN (((ISNULL(tCore_Header_{0}.iDate, 0)) > (ISNULL(theader.RefDate,0))) AND ((ISNULL(FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'MM'),0)) <> (ISNULL(FORMAT(CONVERT(date,dbo.fGST_IntToDate(theader.RefDate), 105),'MM'),0))))  THEN 1 ELSE 0 END) ELSE 0 END AS AmendedDocDiffMonth,", iYearId);

                if (!bOnline)
                {
                    strQry.AppendFormat(" dbo.fGST_GetDate(theader.RefDate) OriginalInvDate,");
                }
                else
                {
                    strQry.AppendFormat(" dbo.fGST_GetDateMonth(theader.RefDate) OriginalInvDate,");
                }

                // The amendment and suspension columns are referenced without aggregation, so they
                // must be grouped as well.
                sGroupByColumns += String.Format(",theader.RefDoc,theader.RefDate,tCore_Header_{0}.bSuspended", iYearId);

                // The filing status is taken from the high four bits of the low byte of iGSTFlag.
                // For example, a flag of 0x35 gives 0x30 / 16 = 3.
                strQry.Append("ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus,");
                strQry.Append("'Outward Supply' NatureofDocument,1 iStatus");
                strQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header-data and body-data tables are named by voucher type and year, so the
                // query only works for a voucher type that has such tables. Both are LEFT joins,
                // so lines without extra data are kept with NULL values.
                strQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // In sub-ledger mode, the customer is found through the line's tag table instead
                // of the book number. The alias bookac then points at the sub-ledger view, so
                // every later bookac column must exist in both views.
                if (bSubLedger)
                {
                    strQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    strQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                strQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // This is an inner join, so only lines with an item row are reported. The screen,
                // FX and footer joins are LEFT joins and keep lines that have no such rows.
                strQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);

                strQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                strQry.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // The state is taken from the header data's PlaceofSupply. When no header row
                // exists, the TIN-based columns fall back to empty or 0.
                strQry.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply");

                //Shipping Address
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingIsSeperateMaster))
                {
                    strQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strQry.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShippingIsSeperateMaster, iShipAddIsASeperateMaster);
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                // sSEDate must be a complete predicate, such as a date range, since it is inserted
                // directly after WHERE.
                strQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} ", sSEDate, iYearId, iVoucherType);

                string sFilingStatus = string.Empty;
                // When returns are not enabled, only vouchers whose filing status equals the
                // requested one or equals 6 are kept. The filing status is read with the same bit
                // extraction as the column above. The call also fills sFilingStatus, and that same
                // variable is later passed by ref to the data calls.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref sFilingStatus))
                {
                    strQry.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + iFilingStatus.ToString() + ",6))", iYearId);
                }

                // Keeps only lines with authorisation status 1 and headers whose bVersion is 0.
                strQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearId);

                // Accounts, products and the customer must have a zero or NULL iTreeId to be
                // included.
                strQry.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                strQry.AppendFormat(" " + sCustFilterQry + " ");

                strQry.AppendFormat(sCondition ?? "");

                // Every non-aggregated column of the innermost select is listed here, in addition
                // to the mapped columns collected in sGroupByColumns. Adding a new plain column to
                // the innermost select requires adding it to GROUP BY as well.
                strQry.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,tCore_Header_{0}.iGSTFlag,", iYearId);

                strQry.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");

                strQry.AppendFormat("bookac.sName,bookac.sCode,vAcct.sCode,bookac.TypeofTaxpayers,vAcct.sName,vmCore_State.TIN,theader.PlaceofSupply,");

                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingIsSeperateMaster))
                {
                    strQry.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    strQry.AppendFormat("bookac.GSTIN,");
                }
                if (bReportUOM)
                {
                    strQry.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    strQry.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }

                strQry.AppendFormat("vmCore_State.TIN,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross", iYearId);
                // Makes sure the collected mapped columns start with a comma before they are
                // appended.
                strQry.Append(sGroupByColumns.Trim().StartsWith(",") ? sGroupByColumns : ("," + sGroupByColumns) ?? "");

                // The caller's own GROUP BY additions are given a leading comma when they lack
                // one.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    strQry.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : ("," + sColumnsGroupBy) ?? "");
                }

                strQry.AppendFormat(")a )b )c");

                string sbaseQry = strQry.ToString();

                string sQry = string.Empty;

                // Wraps the three-layer query so that every row gets a sequence number, SNo, in
                // ascending invoice number order.
                sQry = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                sQry += sbaseQry;
                sQry += " )t";

                // The start and end log entries go to a file named with the current date in
                // ddMMyyyy form, so each day's runs share one file.
                string sFilename = "Almeno8GSTB2C" + System.DateTime.Now.ToString("ddMMyyyy") + ".log";
                FConvert.LogFile(sFilename, System.DateTime.Now.ToString() + " Start - Voucher Type: " + iVoucherType.ToString() + " Business Type: " + sBType);

                // HttpRuntime.AppDomainAppId is set only inside an ASP.NET application domain.
                // Outside one, the query runs through the bulk data path.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    DataSet ds = null;

                    if (sBType == "B2C")
                    {
                        // B2C runs with more than 10000 records, by preference, go through the
                        // B2C-specific reader, which also receives the date predicate and year.
                        // All other cases use the general reader.
                        if (objPref.iRecordCount > 10000)
                        {
                            ds = objBLReg.GetB2CData(sQry, ref sFilingStatus, iCompId, sSEDate, iYearId);
                        }
                        else
                        {
                            ds = objBLReg.GetData(sQry, ref sFilingStatus, iCompId);
                        }
                    }
                    else
                    {
                        ds = objBLReg.GetData(sQry, ref sFilingStatus, iCompId);
                    }

                    // A null dataset means the query failed. The text left in sFilingStatus after
                    // the ref call is logged and passed back as the error, and null is returned.
                    // The end log entry is not written.
                    if (ds != null)
                    {
                        if (ds.Tables.Count > 0)
                            dtResult = ds.Tables[0];
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetB2CGSTR1InvoicesforOutwardSupplies - Query Error : " + sFilingStatus);
                        strError = sFilingStatus;
                        return null;
                    }
                }
                else
                {
                    // The bulk path treats failure the same way: a null dataset returns null, with
                    // the error text read from sFilingStatus.
                    DataSet dsBulk = objBLReg.GetBulkData(sQry, ref sFilingStatus, iCompId);

                    if (dsBulk != null)
                    {
                        if (dsBulk.Tables.Count > 0)
                            dtResult = dsBulk.Tables[0];
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetB2CGSTR1InvoicesforExcelUpload - Query Error : " + sFilingStatus);
                        strError = sFilingStatus;
                        return null;
                    }
                }

                // The end entry is written only after a successful run, so a start entry without a
                // matching end entry marks a failed or aborted query.
                FConvert.LogFile(sFilename, System.DateTime.Now.ToString() + " End - Voucher Type: " + iVoucherType.ToString() + " Business Type: " + sBType);

                return dtResult;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while building the query text, is logged to
                // the shared BL log. The caller gets null with the exception message in strError.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetB2CGSTR1InvoicesforExcelUpload : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion
    }
}
