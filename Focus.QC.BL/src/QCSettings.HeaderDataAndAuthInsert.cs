/*
 * Reads company, user and QC or production document data from the company database and returns
 * each set as a HeaderGroup, whose TemplateFields pair a display name with one value per result
 * row. It also inserts an authorisation row inside a caller's transaction. The three Get methods
 * follow one pattern: create m_objDB from the company id if it is still null, build a SQL string,
 * read every row into parallel lists, then turn each list into a field's Values array. Any
 * exception makes a Get method return null, and a finally block closes the command's connection if
 * it is still open. InsertQualityControlAuth does not create m_objDB, so it must already be set;
 * the method returns the new identity, or 0 with strError filled on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.QC.DataStructs;

namespace Focus.QC.BL
{
  public partial class QCSettings
    {
      /// <summary>
      /// Returns the "Company" group with thirteen fields, one per column of the company details
      /// rows that match the year id derived from iCompanyId. A null return means the connection,
      /// the query or the reading failed. An empty result still returns the group, with every
      /// Values array of length zero.
      /// </summary>
      public HeaderGroup GetCompanyData(int iCompanyId)
      {
          // Declared outside the try so the finally block can reach it. If the failure happens
          // before GetSqlStringCommand runs, cmd stays null and the finally block does nothing.
          DbCommand cmd=null;
            try
            {
                // m_objDB is created only when still null, from the company id of that call, and
                // is then shared by every method here that uses it.
                if (m_objDB == null)
                {
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                List<Object> arrCompanyName = new List<Object>();
                List<object> arrCompanyCode = new List<object>();
                List<object> arrAccoutingDate = new List<object>();
                List<object> arrAddress1 = new List<object>();
                List<object> arrAddress2 = new List<object>();
                List<object> arrCity = new List<object>();
                List<object> arrZipCode = new List<object>();
                List<object> arrCountry = new List<object>();
                List<object> arrPhoneno1 = new List<object>();
                List<object> arrPhoneno2 = new List<object>();
                List<object> arrFax = new List<object>();
                List<object> arrTaxNo = new List<object>();
                List<object> arrExciseNo = new List<object>();
                // The year id from FConvert.GetYearId becomes the WHERE filter. The integer
                // accounting date is passed through dbo.IntToDate on the server and keeps the
                // alias iAccountingDate, which the reader uses below.
                string sSql = String.Format(@"select sCompanyName ,sCompanyCode ,dbo.IntToDate(iAccountingDate) iAccountingDate,sAddress1 ,sAddress2 ,sCity ,sZipCode ,sCountry ,sPhoneNo1 ,
                                                        sPhoneNo2 ,sFax ,sTaxRegistrationNumber ,sExciseRegistrationNumber  from  dbo.tCore_Company_Details With (ReadUncommitted) 
                                                    join mCore_Company  With (ReadUncommitted) on mCore_Company.iCompanyId=tCore_Company_Details.iCompanyId where iYearId={0}",FConvert.GetYearId(iCompanyId));
                cmd = m_objDB.GetSqlStringCommand(sSql);
                using (IDataReader dReader = m_objDB.ExecuteReader(cmd))
                {
                    // Each row appends one value to all thirteen lists, so the lists stay
                    // index-aligned. For example, two matching rows give every field two values,
                    // with index 0 from the first row. Convert.ToString turns a DBNull column into
                    // an empty string, so null columns never break the alignment.
                    while (dReader.Read())
                    {
                        arrCompanyName.Add(Convert.ToString(dReader["sCompanyName"]));
                        arrCompanyCode.Add(Convert.ToString(dReader["sCompanyCode"]));
                        arrAccoutingDate.Add(Convert.ToString(dReader["iAccountingDate"]));
                        arrAddress1.Add(Convert.ToString(dReader["sAddress1"]));
                        arrAddress2.Add(Convert.ToString(dReader["sAddress2"]));
                        arrCity.Add(Convert.ToString(dReader["sCity"]));
                        arrZipCode.Add(Convert.ToString(dReader["sZipCode"]));
                        arrCountry.Add(Convert.ToString(dReader["sCountry"]));
                        arrPhoneno1.Add(Convert.ToString(dReader["sPhoneNo1"]));
                        arrPhoneno2.Add(Convert.ToString(dReader["sPhoneNo2"]));
                        arrFax.Add(Convert.ToString(dReader["sFax"]));
                        arrTaxNo.Add(Convert.ToString(dReader["sTaxRegistrationNumber"]));
                        arrExciseNo.Add(Convert.ToString(dReader["sExciseRegistrationNumber"]));
                    }
                    dReader.Close();
                }

                // The order of these Add calls fixes the order of the Fields array. Each Name
                // string is the label the consumer of the HeaderGroup sees for that column.
                List<TemplateFields> arrFields = new List<TemplateFields>();
                arrFields.Add(new TemplateFields { Name = "Company Name", Values = arrCompanyName.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Company Code", Values = arrCompanyCode.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Accounting Date", Values = arrAccoutingDate.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Address1", Values = arrAddress1.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Address2", Values = arrAddress2.ToArray() });
                arrFields.Add(new TemplateFields { Name = "City", Values = arrCity.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Zip Code", Values = arrZipCode.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Country", Values = arrCountry.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Phone No1", Values = arrPhoneno1.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Phone No2", Values = arrPhoneno2.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Fax", Values = arrFax.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Tax Registration Number", Values = arrTaxNo.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Excise Registration Number", Values = arrExciseNo.ToArray() });
                return new HeaderGroup { GroupName = "Company", Fields = arrFields.ToArray() };
            }
            catch
            {
                // Every exception is swallowed here, so callers can only tell failure apart from
                // success by the null result.
                return null;
            }
            finally
            {
                // Closes the connection only if the command got one and it is still open. It runs
                // on both the success and the failure path.
                if(cmd!=null)
                {
                    if(cmd.Connection!=null)
                    {
                        if (cmd.Connection.State == ConnectionState.Open)
                            cmd.Connection.Close();
                    }
                }
            }
        }

      /// <summary>
      /// Returns the "Users" group with three fields for the user whose id is iUserId. The query
      /// filters on that one id, so Values arrays normally hold zero or one entry. It returns null
      /// on any exception.
      /// </summary>
      public HeaderGroup GetUserData(int iCompanyId,int iUserId)
      {
          DbCommand cmd=null;
            try
            {
                if (m_objDB == null)
                {
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                List<Object> arrUserName = new List<Object>();
                List<object> arrUserAbbr = new List<object>();
                List<object> arrLogName = new List<object>();
                // The isnull wrapper makes a missing abbreviation come back as '' rather than
                // NULL. The alias keeps the column name sLoginAbbr for the reader.
                string sSql = String.Format(@"select sLoginName ,isnull(sLoginAbbr,'') sLoginAbbr from dbo.mSec_Users  With (ReadUncommitted) where iUserId={0}", iUserId);
                cmd = m_objDB.GetSqlStringCommand(sSql);
                using (IDataReader dReader = m_objDB.ExecuteReader(cmd))
                {
                    while (dReader.Read())
                    {
                        arrUserName.Add(Convert.ToString(dReader["sLoginName"]));
                        arrUserAbbr.Add(Convert.ToString(dReader["sLoginAbbr"]));
                        // The "End User" field has no column behind it. An empty string per row
                        // keeps its Values array the same length as the other two fields.
                        arrLogName.Add("");
                    }
                    dReader.Close();
                }
                List<TemplateFields> arrFields = new List<TemplateFields>();
                arrFields.Add(new TemplateFields { Name = "Logged in Username", Values = arrUserName.ToArray() });
                arrFields.Add(new TemplateFields { Name = "Logged in Login Abbreviation", Values = arrUserAbbr.ToArray() });
                arrFields.Add(new TemplateFields { Name = "End User", Values = arrLogName.ToArray() });
                return new HeaderGroup { GroupName = "Users", Fields = arrFields.ToArray() };
            }
            catch
            {
                return null;
            }
            finally
            {
                if(cmd!=null)
                {
                    if(cmd.Connection!=null)
                    {
                        if (cmd.Connection.State == ConnectionState.Open)
                            cmd.Connection.Close();
                    }
                }
            }
        }
       /// <summary>
       /// The production screen type chooses the query. When it is ProductionScreen.None,
       /// objScreenType picks one of the QC documents and the group is named "QC Fields". For any
       /// other production type, objScreenType is ignored and the group is "MRP Fields".
       /// iDocumentId is the header id of the chosen document. The method returns null on any
       /// exception.
       /// </summary>
       public HeaderGroup GetQualityControlFieldsData(int iCompanyId,int iDocumentId,QCScreen objScreenType,ProductionScreen objProductionScreenType)
       {
           DbCommand cmd=null;
            try
            {
                if (m_objDB == null)
                {
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                #region QC SETTINGS
                // These lists collect the QC document columns. Only the lists that the chosen
                // branch reads get values; the rest stay empty.
                List<Object> arrDocNo = new List<Object>();
                List<Object> arrProductName = new List<Object>();
                List<Object> arrProductCode = new List<Object>();
                List<Object> arrTestName = new List<Object>();
                List<Object> arrTestType = new List<Object>();
                List<Object> arrQtyRequired = new List<Object>();
                List<Object> arrVoucher = new List<object>();
                List<Object> arrVoucherNo = new List<object>();
                List<Object> arrQtyAvailable = new List<Object>();
                List<Object> arrRequisitionNo = new List<Object>();
                #endregion
                #region  MRP SETTINGS
                // These lists collect the production document columns. The Routing branch reuses
                // arrBOMDescription for the routing description, and the PIO and Prodn branches
                // reuse arrDocNo from the QC set.
                List<Object> arrBOMName = new List<Object>();
                List<Object> arrBOMCode = new List<Object>();
                List<Object> arrBOMDescription = new List<Object>();
                List<Object> arrBomType = new List<Object>();
                List<Object> arrRemarks = new List<Object>();
                List<Object> arrRoutingCode = new List<Object>();
                List<Object> arrRoutingDesc = new List<Object>();
                List<Object> arrPODate = new List<Object>();
                List<Object> arrVersion = new List<object>();
                List<Object> arrProdOrder = new List<Object>();
                List<Object> arrRefOrder = new List<Object>();
                List<Object> arrOutSource = new List<Object>();
                #endregion
                // Exactly one branch below appends a single query to this builder, which becomes
                // the command text.
                StringBuilder sSql = new StringBuilder();
                List<TemplateFields> arrFields = new List<TemplateFields>();
                #region BUILD SQL

                if (objProductionScreenType == ProductionScreen.None)
                {
                    if (objScreenType == QCScreen.SamplingMethod)
                    {
                        // The CASE maps bTestType 0 to 'Sample Check' and any other value to
                        // 'Total Check'. The same mapping is repeated in the testing and
                        // inspection queries.
                        sSql.Append(@String.Format(@"select iTestDefHeaderId Id, sDocNo, sTestName , case when bTestType=0 then 'Sample Check' Else 'Total Check'  end TestType,dSampleSize from 
                                                     mQC_TestDefinitionHeader with (readuncommitted) where iTestDefHeaderId= {0}", iDocumentId));
                    }
                    else if (objScreenType == QCScreen.Requisition)
                    {
                        // The joins walk from the requisition to its product, to its voucher type
                        // (for the voucher name) and, through the transaction data row, to the
                        // header (for the voucher number). sRequisitionNo is aliased to sDocNo so
                        // the reader can use the common column name.
                        sSql.Append(@String.Format(@"select iReqHeaderId Id, sRequisitionNo sDocNo, vmCore_Product.sName, vmCore_Product.sCode ,cCore_Vouchers_0.sName sVoucherName,tCore_Header_0.sVoucherNo ,tQC_RequisitionHeader_0.dQtyAvailable from 
                                                        tQC_RequisitionHeader_0 with (readuncommitted) 
                                                        inner join vmCore_Product on vmCore_Product.iMasterId= tQC_RequisitionHeader_0.iProductId
                                                        inner join cCore_Vouchers_0 on cCore_Vouchers_0.iVoucherType=tQC_RequisitionHeader_0.iDocType
                                                        inner join tCore_Data_0  on tCore_Data_0.iTransactionId= tQC_RequisitionHeader_0.iTransactionId
                                                        inner join tCore_Header_0 on tCore_Header_0.iHeaderId=tCore_Data_0.iHeaderId
                                                        where iReqHeaderId= {0}", iDocumentId));
                    }
                    else if (objScreenType == QCScreen.SamplingTesting)
                    {
                        // Returns the same column set as the TotalInspection query. This is why
                        // both screens share one reader branch and one field list below.
                        sSql.Append(@String.Format(@"select iTestHeaderId Id,  tQC_TestingHeader_0.sDocNo, vmCore_Product.sName, vmCore_Product.sCode,mQC_TestDefinitionHeader.sTestName,case when bTestType=0 then 'Sample Check' Else 'Total Check'  end TestType,dSampleSize   from 
                                                        tQC_TestingHeader_0 with (readuncommitted) 
                                                        inner join vmCore_Product on vmCore_Product.iMasterId= tQC_TestingHeader_0.iProductId
                                                        inner join mQC_TestDefinitionHeader On tQC_TestingHeader_0.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId
                                                        where iTestHeaderId= {0}", iDocumentId));
                    }
                    else if (objScreenType == QCScreen.TotalInspection)
                    {
                        sSql.Append(@String.Format(@"select iTotalTestHeaderId Id,  tQC_TotalTestHeader_0.sDocNo, vmCore_Product.sName, vmCore_Product.sCode,mQC_TestDefinitionHeader.sTestName,case when bTestType=0 then 'Sample Check' Else 'Total Check'  end TestType,dSampleSize    from 
                                                        tQC_TotalTestHeader_0 with (readuncommitted) 
                                                        inner join mQC_TestDefinitionHeader On tQC_TotalTestHeader_0.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId
                                                        inner join vmCore_Product on vmCore_Product.iMasterId= tQC_TotalTestHeader_0.iProductId
                                                        where iTotalTestHeaderId= {0}", iDocumentId));
                    }
                    else if (objScreenType == QCScreen.Breakup)
                    {
                        // Breakup and Decision both return sDocNo, sName, sCode and
                        // sRequisitionNo. The final else reader branch expects exactly these
                        // columns.
                        sSql.Append(@String.Format(@"select iBreakUpId Id,  sDocNo, vmCore_Product.sName, vmCore_Product.sCode,tQC_RequisitionHeader_0.sRequisitionNo   from 
                                                        tQC_QuantityBreakupHeader_0 with (readuncommitted) 
                                                        inner join tQC_RequisitionHeader_0 on tQC_RequisitionHeader_0.iReqHeaderId=tQC_QuantityBreakupHeader_0.iReqHeaderId
                                                        inner join vmCore_Product on vmCore_Product.iMasterId= tQC_QuantityBreakupHeader_0.iProductId
                                                        where iBreakUpId= {0}", iDocumentId));
                    }
                    else if (objScreenType==QCScreen.Decision)
                    {
                        // The decision row links to its requisition through iRequisitionId, and
                        // the product comes from the requisition rather than from the decision
                        // row.
                        sSql.Append(@String.Format(@"select id Id,  sDocNo, vmCore_Product.sName, vmCore_Product.sCode,tQC_RequisitionHeader_0.sRequisitionNo   from 
                                                        tQC_ModifyResult_0 with (readuncommitted) 
                                                        inner join tQC_RequisitionHeader_0 with (readuncommitted) on tQC_RequisitionHeader_0.iReqHeaderId=tQC_ModifyResult_0.iRequisitionId
                                                        inner join vmCore_Product on vmCore_Product.iMasterId= tQC_RequisitionHeader_0.iProductId
                                                        where id= {0}", iDocumentId));
                    }

                }
                else if (objProductionScreenType == ProductionScreen.PIO)
                {
                    // The bracketed aliases are the exact names the PIO reader branch looks up.
                    // Renaming one here would require the same change below.
                    sSql.Append(@String.Format(@"select sDocNo [PIO Number],dbo.IntToDate(iDate) [PIO Date] from tMrp_PIO_0 where iPIOId={0}", iDocumentId));
                }
                else if (objProductionScreenType == ProductionScreen.BOM)
                {
                    // The join on bMainOutPut=1 keeps only the BOM body rows marked as main
                    // output, so the product name and code come from those rows. iType 0 maps to
                    // 'Local' and any other value maps to 'Foreign'.
                    sSql.Append(@String.Format(@"select mMRP_BomHeader.sName [BOM Name],sCode [BOM Code],mMRP_BomHeader.sDescription [Description],case when iType=0 then 'Local' else 'Foreign' end [BOM Type],sRemarks Remarks,
                    vMRP_Products.Name [Product Name],vMRP_Products.Code [Product Code] from mMRP_BomHeader
                    inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iBomId=mMRP_BomHeader.iBomId
                    inner join mMRP_BOMBody on mMRP_BomVariantHeader.iBomId=mMRP_BOMBody.iVariantId and bMainOutPut=1
                    inner join vMRP_Products on vMRP_Products.MasterId=mMRP_BOMBody.iProductId 
                    where mMRP_BomHeader.iBomId={0}", iDocumentId));
                }
                else if (objProductionScreenType == ProductionScreen.Routing)
                {
                    // When the variant is named 'Default', the BOM name and code come from the BOM
                    // header; otherwise both columns show the variant name. For example, a
                    // 'Default' variant of header name B1 with code C1 gives B1 and C1, while a
                    // variant named V2 gives V2 and V2.
                    sSql.Append(@String.Format(@"select mMRP_RoutingHeader.sCode [Routing Code],sDesc [Routing Desc],  case when mMRP_BomVariantHeader.sName='Default' then mMRP_BomHeader.sName else mMRP_BomVariantHeader.sName end  [BOM Name],case when mMRP_BomVariantHeader.sName='Default' then mMRP_BomHeader.sCode else mMRP_BomVariantHeader.sName end [BOM Code],mMRP_RoutingHeader.iVersion [Version NO]
                        from mMRP_RoutingHeader 
                        inner join mMRP_BomVariantHeader on mMRP_BomVariantHeader.iBomId=mMRP_RoutingHeader.iBomId
                        inner join mMRP_BomHeader on mMRP_BomHeader.iBomId=mMRP_BomVariantHeader.iBomId
                        where mMRP_RoutingHeader.iRoutingId={0}", iDocumentId));
                }
                else if (objProductionScreenType == ProductionScreen.Prodn)
                {
                    // bOutSource = 1 becomes 'Job Order' and any other value becomes 'Production
                    // Order'.
                    sSql.Append(@String.Format(@"select sProdOrderNo [ProdOrder No],sRefOrderNo [Ref Order No],case when bOutSource=1 then 'Job Order' else 'Production Order' end [Out Source] from tMrp_ProdOrder_0
                        where iProdOrderId={0}", iDocumentId));
                }
                #endregion
                // The command text is whatever the branches above appended.
                cmd = m_objDB.GetSqlStringCommand(sSql.ToString());
                using (IDataReader dReader = m_objDB.ExecuteReader(cmd))
                {
                    // The reader branches follow the same screen choices as the SQL branches.
                    // Every column name read here must match an alias or column of the matching
                    // query, or the indexer throws and the method returns null.
                    if (objProductionScreenType == ProductionScreen.None)
                    {
                        #region SET OBJECTS
                        if (objScreenType == QCScreen.SamplingMethod)
                        {
                            while (dReader.Read())
                            {
                                arrDocNo.Add(Convert.ToString(dReader["sDocNo"]));
                                arrTestName.Add(Convert.ToString(dReader["sTestName"]));
                                arrTestType.Add(Convert.ToString(dReader["TestType"]));
                                arrQtyRequired.Add(Convert.ToString(dReader["dSampleSize"]));
                            }
                        }
                        else if (objScreenType == QCScreen.Requisition)
                        {
                            while (dReader.Read())
                            {
                                arrDocNo.Add(Convert.ToString(dReader["sDocNo"]));
                                arrProductName.Add(Convert.ToString(dReader["sName"]));
                                arrProductCode.Add(Convert.ToString(dReader["sCode"]));
                                arrVoucher.Add(Convert.ToString(dReader["sVoucherName"]));
                                arrVoucherNo.Add(Convert.ToString(dReader["sVoucherNo"]));
                                arrQtyAvailable.Add(Convert.ToString(dReader["dQtyAvailable"]));
                            }
                        }
                        else if (objScreenType == QCScreen.SamplingTesting || objScreenType == QCScreen.TotalInspection)
                        {
                            while (dReader.Read())
                            {
                                arrDocNo.Add(Convert.ToString(dReader["sDocNo"]));
                                arrTestName.Add(Convert.ToString(dReader["sTestName"]));
                                arrTestType.Add(Convert.ToString(dReader["TestType"]));
                                arrQtyRequired.Add(Convert.ToString(dReader["dSampleSize"]));
                                arrProductName.Add(Convert.ToString(dReader["sName"]));
                                arrProductCode.Add(Convert.ToString(dReader["sCode"]));
                            }
                        }
                        else
                        {

                            while (dReader.Read())
                            {
                                arrDocNo.Add(Convert.ToString(dReader["sDocNo"]));
                                arrProductName.Add(Convert.ToString(dReader["sName"]));
                                arrProductCode.Add(Convert.ToString(dReader["sCode"]));
                                arrRequisitionNo.Add(Convert.ToString(dReader["sRequisitionNo"]));
                            }
                        }
                        #endregion
                        dReader.Close();
                        #region RETURN OBJECT
                        if (objScreenType == QCScreen.SamplingMethod)
                        {
                            arrFields.Add(new TemplateFields { Name = "Document No", Values = arrDocNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Test Name", Values = arrTestName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Test Type", Values = arrTestType.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "SampleSize", Values = arrQtyRequired.ToArray() });
                        }
                        else if (objScreenType == QCScreen.Requisition)
                        {
                            arrFields.Add(new TemplateFields { Name = "Document No", Values = arrDocNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Name", Values = arrProductName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Code", Values = arrProductCode.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Voucher Name", Values = arrVoucher.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Voucher No", Values = arrVoucherNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Quantity Available", Values = arrQtyAvailable.ToArray() });
                        }
                        else if (objScreenType == QCScreen.SamplingTesting || objScreenType == QCScreen.TotalInspection)
                        {
                            arrFields.Add(new TemplateFields { Name = "Document No", Values = arrDocNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Test Name", Values = arrTestName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Test Type", Values = arrTestType.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Name", Values = arrProductName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Code", Values = arrProductCode.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "SampleSize", Values = arrQtyRequired.ToArray() });
                        }
                        else
                        {
                            // For the screens handled by this branch, the reader loop never fills
                            // arrTestName or arrTestType. The "Test Name" and "Test Type" fields
                            // therefore carry empty Values arrays, while the other fields have one
                            // entry per row.
                            arrFields.Add(new TemplateFields { Name = "Document No", Values = arrDocNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Test Name", Values = arrTestName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Test Type", Values = arrTestType.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Name", Values = arrProductName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Code", Values = arrProductCode.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Requisition No", Values = arrRequisitionNo.ToArray() });
                        }
                        #endregion
                    }
                    else
                    {
                        #region SET OBJECTS
                        // For production screens, each loop fills only the lists its query
                        // supplies. Each list is again appended once per row, so the lists stay
                        // index-aligned.
                        if (objProductionScreenType == ProductionScreen.PIO)
                        {
                            while (dReader.Read())
                            {
                                arrDocNo.Add(Convert.ToString(dReader["PIO Number"]));
                                arrPODate.Add(Convert.ToString(dReader["PIO Date"]));
                            }
                        }
                        else if (objProductionScreenType == ProductionScreen.BOM)
                        {
                            while (dReader.Read())
                            {
                                arrBOMName.Add(Convert.ToString(dReader["BOM Name"]));
                                arrBOMCode.Add(Convert.ToString(dReader["BOM Code"]));
                                arrBOMDescription.Add(Convert.ToString(dReader["Description"]));
                                arrBomType.Add(Convert.ToString(dReader["BOM Type"]));
                                arrRemarks.Add(Convert.ToString(dReader["Remarks"]));
                                arrProductName.Add(Convert.ToString(dReader["Product Name"]));
                                arrProductCode.Add(Convert.ToString(dReader["Product Code"]));
                            }
                        }
                        else if (objProductionScreenType == ProductionScreen.Routing)
                        {
                            while (dReader.Read())
                            {
                                arrRoutingCode.Add(Convert.ToString(dReader["Routing Code"]));
                                // The routing description is stored in the BOM description list,
                                // and the "Routing Desc" field below reads it from there.
                                arrBOMDescription.Add(Convert.ToString(dReader["Routing Desc"]));
                                arrBOMName.Add(Convert.ToString(dReader["BOM Name"]));
                                arrBOMCode.Add(Convert.ToString(dReader["BOM Code"]));
                                arrVersion.Add(Convert.ToString(dReader["Version NO"]));
                            }
                        }
                        else
                        {
                            // This branch handles every production type other than PIO, BOM and
                            // Routing, which includes Prodn. The order number goes into arrDocNo.
                            while (dReader.Read())
                            {
                                arrDocNo.Add(Convert.ToString(dReader["ProdOrder No"]));
                                arrRefOrder.Add(Convert.ToString(dReader["Ref Order No"]));
                                arrOutSource.Add(Convert.ToString(dReader["Out Source"]));
                            }

                        }
                        #endregion
                        dReader.Close();
                        #region RETURN
                        if (objProductionScreenType == ProductionScreen.PIO)
                        {
                            arrFields.Add(new TemplateFields { Name = "PIO Number", Values = arrDocNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "PIO Date", Values = arrPODate.ToArray() });
                        }
                        else if (objProductionScreenType == ProductionScreen.BOM)
                        {
                            arrFields.Add(new TemplateFields { Name = "BOM Name", Values = arrBOMName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "BOM Code", Values = arrBOMCode.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Description", Values = arrBOMDescription.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "BOM Type", Values = arrBomType.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Remarks", Values = arrRemarks.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Name", Values = arrProductName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Product Code", Values = arrProductCode.ToArray() });
                        }
                        else if (objProductionScreenType == ProductionScreen.Routing)
                        {
                            arrFields.Add(new TemplateFields { Name = "Routing Code", Values = arrRoutingCode.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Routing Desc", Values = arrBOMDescription.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "BOM Name", Values = arrBOMName.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "BOM Code", Values = arrBOMCode.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Version NO", Values = arrVersion.ToArray() });

                        }
                        else
                        {
                            arrFields.Add(new TemplateFields { Name = "ProdOrder No", Values = arrDocNo.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Ref Order No", Values = arrRefOrder.ToArray() });
                            arrFields.Add(new TemplateFields { Name = "Out Source", Values = arrOutSource.ToArray() });
                        }
                        #endregion
                    }

                }
                // The group name follows the same switch as the query. Any production type other
                // than None yields "MRP Fields", even when the Fields array is empty.
                if (objProductionScreenType == ProductionScreen.None)
                {

                    return new HeaderGroup { GroupName = "QC Fields", Fields = arrFields.ToArray() };
                }
                else
                {
                    return new HeaderGroup { GroupName = "MRP Fields", Fields = arrFields.ToArray() };
                }
             }
            catch(Exception)
            {
                // As in the other Get methods, every failure collapses to a null result.
                return null;
            }
            finally
            {
                if(cmd!=null)
                {
                    if(cmd.Connection!=null)
                    {
                        if (cmd.Connection.State == ConnectionState.Open)
                            cmd.Connection.Close();
                    }
                }
            }
        }

       /// <summary>
       /// Inserts one authorisation row inside the caller's transaction and returns its new
       /// identity. It uses m_objDB as it stands, so a Get method or other code must have set it
       /// first. A return of 0 either comes with a message in strError (an exception) or means the
       /// SELECT produced no identity.
       /// </summary>
       private int InsertQualityControlAuth(QualityControlAuth objQualityControlAuth, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string sSql=string.Empty;
                // ProductionScreen.None sends the row to tCore_QualityControlAuth with the QC
                // screen type. Any other production type sends it to tCore_ProductionAuth with the
                // production screen type. The other four columns are the same in both tables.
                if(objQualityControlAuth.ProductionScreenType==ProductionScreen.None)
                {
                // The enum casts write the screen type's numeric value into the SQL. The SELECT
                // after the insert runs in the same batch and returns @@Identity, with isnull
                // turning a missing identity into 0.
                sSql = string.Format(@"Insert Into tCore_QualityControlAuth (iAuthNodeId,iQualityControlScreenTypeId,iDocumentId,iDetailId,iStatus) 
                                                        values ({0},{1},{2},{3},{4});  Select isnull(@@Identity,0) iAuthId ", 
                    objQualityControlAuth.AuthNodeId, (int)objQualityControlAuth.QCScreenType, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId, objQualityControlAuth.Status);
                }
                else
                {
                sSql = string.Format(@"Insert Into tCore_ProductionAuth (iAuthNodeId,iProductionScreenTypeId,iDocumentId,iDetailId,iStatus) 
                                                        values ({0},{1},{2},{3},{4});  Select isnull(@@Identity,0) iAuthId ", 
                    objQualityControlAuth.AuthNodeId, (int)objQualityControlAuth.ProductionScreenType, objQualityControlAuth.DocumentId, objQualityControlAuth.DetailId, objQualityControlAuth.Status);
                }
                DbCommand cmd = null;
                cmd = m_objDB.DbProviderFactory.CreateCommand();

                // The command that ExecuteScalar actually runs is the one built from sSql here.
                cmd = m_objDB.GetSqlStringCommand(sSql);
                // In ADO.NET, a CommandTimeout of 0 means the command has no time limit.
                cmd.CommandTimeout = 0;
                // Passing Trans runs the insert on that transaction's connection, so a rollback by
                // the caller removes the row. The first column of the first result row is the
                // identity, converted to int.
                return Convert.ToInt32(m_objDB.ExecuteScalar(cmd,Trans));
             }
            catch (Exception objException)
            {
                // The exception message goes back through strError. The transaction itself is left
                // for the caller to roll back or commit.
                strError = objException.Message;
                return 0;
            }
        }
    }
}
