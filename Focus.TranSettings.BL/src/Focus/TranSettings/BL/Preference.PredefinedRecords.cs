/*
 * Turns on optional company features and loads predefined master data. InsertDefaultRecords reads
 * an XML file stored beside the assembly and imports it through MasterGeneration. EnableSubLedger
 * and EnableEInvoice each set a bit in iModulesImplemented of tCore_Company_Details for the year
 * id from FConvert.GetYearId. Before setting its bit, EnableSubLedger links master type 50 to
 * selected voucher types in the per-year tables. After setting its bit, EnableEInvoice adds a VAT
 * QR-code header field to two voucher types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Xml;
using System.Reflection;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

using system = System;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.TranSettings.DataStructs;
using Focus.Common.BL;

namespace Focus.TranSettings.BL
{
    public partial class Preference : FBase, IPreference
    {
        #region Predefine Records

        /// <summary>
        /// iMaster picks the file: 0 gives PlaceOfSupply.xml, 1 gives TaxCode.xml, and any other
        /// value gives Jurisdiction.xml.
        /// </summary>
        private void InsertDefaultRecords(byte iMaster, int iCompId)
        {
            system.Uri XMLPath = new system.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            Assembly.GetExecutingAssembly().ToString();

            // Keeps the assembly's CodeBase path up to and including its last slash, then
            // unescapes it, so file names resolve against the assembly's folder; for example,
            // ".../bin/App.dll" becomes ".../bin/".
            string sXmlPath = system.Uri.UnescapeDataString(XMLPath.AbsolutePath.Substring(0, XMLPath.AbsolutePath.LastIndexOf('/') + 1));
            if (iMaster == 0)
            {
                sXmlPath = sXmlPath + @"XMLFiles/PlaceOfSupply.xml";
            }
            else if (iMaster == 1)
            {
                sXmlPath = sXmlPath + @"XMLFiles/TaxCode.xml";
            }
            else
            {
                sXmlPath = sXmlPath + @"XMLFiles/Jurisdiction.xml";
            }
            if (sXmlPath.Trim().Length > 0)
            {
                XmlDocument NewDocument = new XmlDocument();
                string stemp = string.Empty;

                string sFileName = "";

                // The text returned here becomes the XMLValue that the master import below
                // consumes.
                stemp = ReadXMLByBlock(ref sFileName, sXmlPath);

                ImportDataFrmXMLToDB objImportDataFrmXMLToDB = new ImportDataFrmXMLToDB();
                objImportDataFrmXMLToDB.XMLValue = stemp;

                ReturnMessege objReturnMessage = new ReturnMessege();
                MasterGeneration objMasterDLL = new MasterGeneration(iCompId);

                // The calendar type is set on the generator before the import runs.
                objMasterDLL.m_objCalType = CalendarType.Gregorian;
                objMasterDLL.ImportDataFrmXMLToDB(objImportDataFrmXMLToDB, iCompId, "", false);

            }

        }


        #endregion

        public int EnableSubLedger(int iCompId)
        {
            // The year id is the suffix of the per-year tables, such as cCore_Vouchers_{year}, and
            // the key of the company details row.
            int iYearId = FConvert.GetYearId(iCompId);
            Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            // The existing module mask is read first so the sub-ledger bit can be OR'd into it and
            // written back at the end.
            int iModulesImplemented = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, string.Format("select iModulesImplemented from tCore_Company_Details where iYearId = {0}", iYearId)));

            MasterCustomization cc = new MasterCustomization();
            string sError = string.Empty;
            cc.ImportSubLedgerMaster(iCompId, ref sError, false);

            // Selects voucher types that update accounts, or whose base type is receipt or debit
            // note, or inventory types outside the listed base types; masking with 0xff00 drops
            // the low byte so every variant of a base type matches, e.g. 0x0A03 & 0xff00 = 0x0A00.
            IDataReader dr = db.ExecuteReader(CommandType.Text, string.Format(@"select iVoucherType from cCore_Vouchers_{0} where bUpdateFA = 1 OR (iVoucherType & 0xff00 IN ({1}, {2})) OR (bInventory = 1 and iVoucherType & 0xff00 NOT IN ({3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}))",
                iYearId, (int)EnumVoucherType.ReceiptVoucher, (int)EnumVoucherType.DebitNote,(int)EnumVoucherType.PaymentVoucher, (int)EnumVoucherType.CreditNote, (int)EnumVoucherType.SalesVoucher,
                (int)EnumVoucherType.PurchaseVoucher, (int)EnumVoucherType.PhysicalStock, (int)EnumVoucherType.MaterialIn,
                (int)EnumVoucherType.MaterialOut, (int)EnumVoucherType.Purchase_Order, (int)EnumVoucherType.Stock_Journal, (int)EnumVoucherType.JobWorkOrder));
            List<int> iList = new List<int>();
            while (dr.Read())
            {
                iList.Add(Convert.ToInt32(dr[0]));
            }
            // The ids are buffered and the reader is closed before the loop issues further
            // commands on the same database.
            dr.Close();

            for (int iIndex = 0; iIndex < iList.Count; iIndex++)
            {
                bool bIsDebit = FConvert.IsItSales(iList[iIndex]) || ((iList[iIndex] & 0xff00) == (int)EnumVoucherType.Receipt_Purchase_Order) || ((iList[iIndex] & 0xff00) == (int)EnumVoucherType.Delivery_Sales_Order);

                // Appends master type 50 to the voucher's master list at max(iSeq)+1, or 1 when
                // the voucher has none, and the not-exists guard makes a rerun add nothing.
                string sQry = string.Format(
                    @"if not exists (select * from cCore_VoucherMasters_{0} where iVoucherType = {1} and iMasterType = 50)
                                    begin
	                                    declare @iSeq int = 0
	                                    select @iSeq = ISNULL(max(iSeq), 0) + 1 from cCore_VoucherMasters_{2} where iVoucherType = {3}
	                                    insert into cCore_VoucherMasters_{4} (iVoucherType, iSeq, iMasterType, iPos)
	                                    values({5}, @iSeq, 50, 0)
                                    end",
                    iYearId, iList[iIndex], iYearId, iList[iIndex], iYearId, iList[iIndex]);

                db.ExecuteNonQuery(CommandType.Text, sQry);

                // Records that master type 1 depends on master 50 under the name iSubLedger for
                // this voucher type, with the same guard against duplicates.
                sQry = string.Format(
                    @"if not exists (select * from cCore_VoucherDependentMaster_{0} where iVoucherType = {1} and iMasterType = 1 and iDependentId = 50)
                                insert into cCore_VoucherDependentMaster_{2} (iVoucherType, iMasterType, sDependentName, iDependentId)
                                values({3}, 1, 'iSubLedger', 50)",
                    iYearId, iList[iIndex], iYearId, iList[iIndex]);

                db.ExecuteNonQuery(CommandType.Text, sQry);
            }

            // OR keeps every bit already set; the updated mask is both stored and returned.
            iModulesImplemented |= (int)EnumModules.SubLedger;
            db.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE tCore_Company_Details set iModulesImplemented = {0} where iYearId = {1}", iModulesImplemented, iYearId));
            return iModulesImplemented;
        }


        public bool EnableEInvoice(int iCompId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            
            Focus.Einvoice.BL.Einvoice objEInvoiceBL = new Focus.Einvoice.BL.Einvoice();

            // When enabling fails, the message is logged to EInvoice.log and false is returned
            // before the module bit or any fields are touched.
            try
            {
                objEInvoiceBL.EnableEinvoice(iCompId, db);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("EInvoice.log", string.Format("An error occurred while enabling E-Invoicing : {0}", ex.Message));
                return false;
            }

            //Update Module As EInvoicing
            string sQry = string.Format("UPDATE tCore_Company_Details SET iModulesImplemented = iModulesImplemented | {0} WHERE iYearId = {1}", (int)EnumModules.EInvoicing, FConvert.GetYearId(iCompId));
            // The OR is done inside SQL, so other module bits in the row are preserved.
            db.ExecuteNonQuery(CommandType.Text, sQry);

            //Insert Required Voucher Fields
            VoucherWiz objVoucherWiz = new VoucherWiz();
            // The same header field (bBody false, string, nvarchar(1000)) is saved first for
            // OtherDocument and then, through a fresh object, for SalesVoucher.
            TranSettings.DataStructs.VWVoucherFields objField = new TranSettings.DataStructs.VWVoucherFields();
            objField.iVoucherType = (int)EnumVoucherType.OtherDocument;
            objField.sCaption = "VATQRCode";
            objField.sFieldName = "sVATQrCode";
            objField.bBody = false;
            objField.sColumnToType = String.Format("nvarchar({0})", 1000);
            objField.sDataType = Convert.ToString(MasterDataType.String);
            objField.iDataTypeId = Convert.ToByte(MasterDataType.String);
            objVoucherWiz.SaveVoucherFields(objField, iCompId);
            objField = new TranSettings.DataStructs.VWVoucherFields();
            objField.iVoucherType = (int)EnumVoucherType.SalesVoucher;
            objField.sCaption = "VATQRCode";
            objField.sFieldName = "sVATQrCode";
            objField.bBody = false;
            objField.sColumnToType = String.Format("nvarchar({0})", 1000);
            objField.sDataType = Convert.ToString(MasterDataType.String);
            objField.iDataTypeId = Convert.ToByte(MasterDataType.String);
            objVoucherWiz.SaveVoucherFields(objField, iCompId);
            // True is returned only after both field saves complete; exceptions from the module
            // update or the saves are not caught here.
            return true;
        }
    }
}
