/*
 * Supplies quality-control settings data for a company: a fixed list of selectable fields for each
 * QC screen, and the authorization record tied to an alert or document. GetQualityControlFields
 * builds its list in memory and touches the database only to check that a connection for the
 * company can be opened. GetRecordDetailsWithAlertId first picks SQL text by screen type, using QC
 * tables when objProductionScreen is _NA and production tables otherwise. It reads the matching
 * authorization rows into one QualityControlAuth, then, when a user id is given, runs a second
 * top-1 query for a pending authorization assigned to that user or their role. Both methods report
 * failure by setting the ref error message and returning null, and leave the message untouched on
 * success.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.QC.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Focus.QC.BL
{
    public partial class QCSettings
    {
     
        /// <summary>
        /// Each returned pair carries a field ID, a display name and a data type tag. An ID keeps
        /// the same name in every branch (1 is Document No, 5 Product Name, 7 Requisition No and so
        /// on), so callers can key on ID rather than list position. Screen ids other than 1, 3, 4,
        /// 6 and 7 fall through to the last branch.
        /// </summary>
        public List<IdNamePair> GetQualityControlFields(int iCompanyId, int iScreenId, ref string strErrorMsg)
        {
            try
            {
                // The connection is opened and disposed at once without being used. Its only
                // effect is that a company whose database cannot be reached raises an exception
                // here, which the catch turns into a null result with the message set.
                using (DbConnection objConn = DatabaseWrapper.GetDatabase(iCompanyId).CreateConnection()) { objConn.Open(); }

                // A new list is built on every call and filled by exactly one of the branches
                // below.
                List<IdNamePair> objPair = new List<IdNamePair>();
                // Screen 1 gets only the four test fields, IDs 1 to 4, with no product or
                // requisition fields.
                if (iScreenId == 1)
                {
                    
                    objPair.Add(new IdNamePair { ID = 1, Name = "Document No", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 2, Name = "Test Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 3, Name = "Test Type", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 4, Name = "SampleSize", Tag = MasterDataType.Number });
                    
                }
                else if (iScreenId == 3)
                {
                   
                    // Screen 3 is the only branch offering IDs 8, 9 and 10, and it has no test
                    // name, test type or sample size. Quantity Available is tagged String here,
                    // not Number.
                    objPair.Add(new IdNamePair { ID = 1, Name = "Document No", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 5, Name = "Product Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 6, Name = "Product Code", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 8, Name = "Voucher Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 9, Name = "Voucher No", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 10, Name = "Quantity Available", Tag = MasterDataType.String });
                }
                else if(iScreenId == 4 || iScreenId== 6)
                {
                    // Screens 4 and 6 share one list of the four test fields plus product name and
                    // code. For example, iScreenId 6 returns six pairs with IDs 1 to 6 in that
                    // order.
                    objPair.Add(new IdNamePair { ID = 1, Name = "Document No", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 2, Name = "Test Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 3, Name = "Test Type", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 4, Name = "SampleSize", Tag = MasterDataType.Number });
                    objPair.Add(new IdNamePair { ID = 5, Name = "Product Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 6, Name = "Product Code", Tag = MasterDataType.String });
                }
                else if (iScreenId == 7)
                {
                   
                    // Screen 7 drops SampleSize (ID 4) and adds Requisition No, giving IDs 1, 2,
                    // 3, 5, 6 and 7.
                    objPair.Add(new IdNamePair { ID = 1, Name = "Document No", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 2, Name = "Test Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 3, Name = "Test Type", Tag = MasterDataType.String });

                    objPair.Add(new IdNamePair { ID = 5, Name = "Product Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 6, Name = "Product Code", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 7, Name = "Requisition No", Tag = MasterDataType.String });
                }
                else
                {
                   
                    // Every other screen id, including 0 and negative values, gets the same six
                    // entries as screen 7.
                    objPair.Add(new IdNamePair { ID = 1, Name = "Document No", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 2, Name = "Test Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 3, Name = "Test Type", Tag = MasterDataType.String });

                    objPair.Add(new IdNamePair { ID = 5, Name = "Product Name", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 6, Name = "Product Code", Tag = MasterDataType.String });
                    objPair.Add(new IdNamePair { ID = 7, Name = "Requisition No", Tag = MasterDataType.String });
                }
                
                return objPair;
            }
            catch (Exception e)
            {
                // Only the exception message is kept for the caller.
                strErrorMsg = e.Message;
                // Null tells the caller that the lookup failed; the success path always returns a
                // list.
                return null;
            }
        }

        /// <summary>
        /// To get record details with alert id and screen type id.
        /// </summary>
        public Focus.QC.DataStructs.QualityControlAuth GetRecordDetailsWithAlertId(int iAlertId, int iScreenTypeId, int iCompanyId,
            ref string strErrorMsg, ref bool ShowAuthorizeReject, int iDocumId = 0, int iUserId = 0, ProductionScreen objProductionScreen = ProductionScreen._NA)
        {
            // Runs in two stages on one result object. A detail query fills AuthId, AuthNodeId,
            // DocumentId and Status. Then, only when iUserId is positive, a pending-authorization
            // check may overwrite AuthId and set ShowAuthorizeReject. ShowAuthorizeReject is only
            // ever set to true here, so otherwise the caller's initial value stands.
            try
            {
                Database dbObj = null;
                DbConnection myConnection = null;
                DbCommand cmd;
                // Created up front so that a detail query returning no rows still yields a
                // non-null object with default field values. Null is reserved for the error path.
                Focus.QC.DataStructs.QualityControlAuth objDetailsView = new Focus.QC.DataStructs.QualityControlAuth();               

                // The database handle is chosen per company, and every query below runs against
                // that company's database through this handle.
                dbObj = DatabaseWrapper.GetDatabase(iCompanyId);
                myConnection = dbObj.CreateConnection();
                myConnection.Open();
                // Stays empty for the detail queries, so their {3} slot adds nothing. It is filled
                // with the user or role restriction only before the second-stage queries.
                string strCondition = "";
                string strQuery = string.Empty;
                // _NA routes to the QC screen types 1, 3, 4, 5, 6 and 7 on
                // tCore_QualityControlAuth. Any other ProductionScreen value routes to production
                // screen types 14, 11 and 21 on tCore_ProductionAuth. A screen id outside the set
                // for its route leaves strQuery empty.
                if (objProductionScreen == ProductionScreen._NA)
                {
                    if (iScreenTypeId == 1)
                    {
                        // Each detail query joins the source header table to its auth row for this
                        // screen type, to that auth's approver rows, and to mCore_AlertDetails by
                        // record id. The screen type is hard-coded in the join, so {1} is not
                        // used. The CASE makes a positive iAlertId an exact match, while zero or a
                        // negative value matches every alert: iAlertId 0 turns the test into
                        // iAlertId = iAlertId. {2} narrows to one document when iDocumId is
                        // positive and is otherwise a blank.
                        strQuery = string.Format(@"select distinct [tCore_QualityControlAuth].iAuthId,iAuthNodeId,iQualityControlScreenTypeId,iTestDefHeaderId iDocumentId,[tCore_QualityControlAuth].iStatus,tCore_QualityControlAuthUser.iRoleOrUserId 
                                                from 
                                                mQC_TestDefinitionHeader with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=mQC_TestDefinitionHeader.iTestDefHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=1
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                where mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                          iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and mQC_TestDefinitionHeader.iTestDefHeaderId={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 3)
                    {
                        // The requisition header's key iReqHeaderId is aliased to iDocumentId, as
                        // every screen's key is, so the reader loop below reads one column name
                        // whatever the screen.
                        strQuery = string.Format(@"  select distinct [tCore_QualityControlAuth].iAuthId,iAuthNodeId,iQualityControlScreenTypeId,iReqHeaderId iDocumentId,[tCore_QualityControlAuth].iStatus,tCore_QualityControlAuthUser.iRoleOrUserId 
                                                from 
                                                tQC_RequisitionHeader_0 Test with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=Test.iReqHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=3
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                where mCore_AlertDetails.iAlertId=  case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                          iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iReqHeaderId={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 5)
                    {
                        // Screen 5 keys on the plain id column of tQC_ModifyResult_0 rather than a
                        // header id.
                        strQuery = string.Format(@"   select distinct [tCore_QualityControlAuth].iAuthId,iAuthNodeId,iQualityControlScreenTypeId,id iDocumentId,[tCore_QualityControlAuth].iStatus,tCore_QualityControlAuthUser.iRoleOrUserId 
                                                 from 
                                                tQC_ModifyResult_0 Test with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=Test.id and [tCore_QualityControlAuth].iQualityControlScreenTypeId=5
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                where mCore_AlertDetails.iAlertId=  case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                          iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.id={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 4)
                    {
                        // Screen 4 keys on iTestHeaderId of the testing header, and the auth row
                        // must carry screen type 4.
                        strQuery = string.Format(@"   select distinct [tCore_QualityControlAuth].iAuthId,iAuthNodeId,iQualityControlScreenTypeId,iTestHeaderId iDocumentId,[tCore_QualityControlAuth].iStatus,tCore_QualityControlAuthUser.iRoleOrUserId 
                                                 from 
                                                tQC_TestingHeader_0 Test with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=Test.iTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=4
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                where mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                          iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iTestHeaderId={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 6)
                    {
                        // Screen 6 keys on iTotalTestHeaderId, with the same joins and alert
                        // filter as the other QC screens.
                        strQuery = string.Format(@"    select distinct [tCore_QualityControlAuth].iAuthId,iAuthNodeId,iQualityControlScreenTypeId,iTotalTestHeaderId iDocumentId,[tCore_QualityControlAuth].iStatus,tCore_QualityControlAuthUser.iRoleOrUserId 
                                                from 
                                                tQC_TotalTestHeader_0 Test with (readuncommitted)
                                                JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=Test.iTotalTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=6
                                                JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                where mCore_AlertDetails.iAlertId=case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                          iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iTotalTestHeaderId={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 7)
                    {
                        // Screen 7 keys on iBreakUpId of the quantity breakup header.
                        strQuery = string.Format(@"     select distinct [tCore_QualityControlAuth].iAuthId,iAuthNodeId,iQualityControlScreenTypeId,iBreakUpId iDocumentId,[tCore_QualityControlAuth].iStatus,tCore_QualityControlAuthUser.iRoleOrUserId 
                                                    from 
                                                    tQC_QuantityBreakupHeader_0 Test with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON [tCore_QualityControlAuth].iDocumentId=Test.iBreakUpId and [tCore_QualityControlAuth].iQualityControlScreenTypeId=7
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                    where mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                          iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iBreakUpId={0}", iDocumId) : " ", strCondition);
                    }
                }
               
                else if (iScreenTypeId == 14)
                {
                    // This production branch is reached only when objProductionScreen is not _NA.
                    // Its columns keep the same aliases as the QC queries, so the same reader loop
                    // fills the result.
                    strQuery = string.Format(@"select distinct [tCore_productionAuth].iAuthId,iAuthNodeId,iProductionScreenTypeId,iPIOId iDocumentId,[tCore_ProductionAuth].iStatus,tCore_productionAuthUser.iRoleOrUserId 
                                                    from 
                                                    tMrp_PIO_0 with (readuncommitted)
                                                    JOIN [tCore_productionAuth] ON [tCore_productionAuth].iDocumentId=tMrp_PIO_0.iPIOId and [tCore_ProductionAuth].iProductionScreenTypeId=14
                                                    JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = [tCore_productionAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_productionAuth].iDocumentId
                                                    where mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                    iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and tMrp_PIO_0.iPIOId={0}", iDocumId) : " ", strCondition);
                }
                else if (iScreenTypeId == 11)
                {
                    // The bill-of-materials header is matched on iBomId against auth rows of
                    // production screen type 11.
                    strQuery = string.Format(@"select distinct [tCore_ProductionAuth].iAuthId,iAuthNodeId,iProductionScreenTypeId,iBomId iDocumentId,[tCore_ProductionAuth].iStatus,tCore_ProductionAuthUser.iRoleOrUserId 
                                                    from 
                                                    mMRP_BomHeader  with (readuncommitted)
                                                    JOIN [tCore_ProductionAuth] ON [tCore_ProductionAuth].iDocumentId=mMRP_BomHeader.iBomId and [tCore_ProductionAuth].iProductionScreenTypeId=11
                                                    JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = [tCore_ProductionAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_ProductionAuth].iDocumentId
                                                    where mCore_AlertDetails.iAlertId=  case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                    iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and mMRP_BomHeader.iBomId={0}", iDocumId) : " ", strCondition);
                }
                else if (iScreenTypeId == 21)
                {
                    // The routing header is matched on iRoutingId against auth rows of production
                    // screen type 21.
                    strQuery = string.Format(@"select distinct tCore_ProductionAuth.iAuthId,iAuthNodeId,iProductionScreenTypeId,iRoutingId iDocumentId,tCore_ProductionAuth.iStatus,tCore_productionAuthUser.iRoleOrUserId 
                                                    from 
                                                    mMRP_RoutingHeader  with (readuncommitted)
                                                    JOIN tCore_ProductionAuth ON tCore_ProductionAuth.iDocumentId=mMRP_RoutingHeader.iRoutingId and tCore_ProductionAuth.iProductionScreenTypeId=21
                                                    JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=tCore_ProductionAuth.iDocumentId
                                                    where mCore_AlertDetails.iAlertId=  case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                     iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and mMRP_RoutingHeader.iRoutingId={0}", iDocumId) : " ", strCondition);
                }
                else if (iScreenTypeId == 8)
                {
                    strQuery = string.Format(@"");

                }
                

                // The select list includes iRoleOrUserId and uses distinct, so one authorization
                // can appear once per approver row. The loop below may therefore see several rows
                // with the same iAuthId.
                IDataReader objDataReader = dbObj.ExecuteReader(CommandType.Text, strQuery);
                // The row counter equals 1 only while the first row is read, which lets the
                // user-filtered branch take the first row as a fallback.
                int iInt = 1;
                while (objDataReader.Read())
                {
                    // With a user id, the object ends up holding the last row whose iAuthNodeId
                    // equals iUserId, or the first row if none does. Example: rows with
                    // iAuthNodeId 4, 9, 9 and iUserId 9 take row 1, then row 2, then row 3, ending
                    // on row 3. With iUserId 5, only row 1 is kept.
                    if (iUserId > 0)
                    {
                        if (Convert.ToInt32(objDataReader["iAuthNodeId"]) == iUserId || iInt == 1)
                        {
                            // A new object is built for each accepted row, so no field from an
                            // earlier row lingers.
                            objDetailsView = new Focus.QC.DataStructs.QualityControlAuth();
                            objDetailsView.AuthId = Convert.ToInt32(objDataReader["iAuthId"]);
                            objDetailsView.AuthNodeId = Convert.ToInt32(objDataReader["iAuthNodeId"]);
                            objDetailsView.DocumentId = Convert.ToInt32(objDataReader["iDocumentId"]);
                            // A null column or a value outside 0–255 makes this conversion throw,
                            // and the whole call then returns null through the catch.
                            objDetailsView.Status = Convert.ToByte(objDataReader["iStatus"]);
                        }


                    }
                    else
                    {
                        // Without a user id every row overwrites the previous one, so the final
                        // row read wins.
                        objDetailsView = new Focus.QC.DataStructs.QualityControlAuth();
                        objDetailsView.AuthId = Convert.ToInt32(objDataReader["iAuthId"]);
                        objDetailsView.AuthNodeId = Convert.ToInt32(objDataReader["iAuthNodeId"]);
                        objDetailsView.DocumentId = Convert.ToInt32(objDataReader["iDocumentId"]);
                        objDetailsView.Status = Convert.ToByte(objDataReader["iStatus"]);
                    }
                    // Counted for every row, accepted or not, so only the first row ever sees iInt
                    // equal to 1.
                    iInt = iInt + 1;
                }
                // The reader is closed before the second stage issues its own command.
                objDataReader.Close();
                myConnection.Close();
                // The role id stays 0 when no user is given, but then the second stage is skipped
                // entirely.
                var iRoleId = 0;
                if (iUserId > 0)
                {
                    // Looking up the user's role id lets the pending check match approver rows
                    // stored by role as well as by user.
                    iRoleId = new MasterCommon(iCompanyId).GetRoleId(iUserId);
                    if (objProductionScreen == ProductionScreen._NA)
                    {
                        // For each approver row, bRole = 0 compares iRoleOrUserId with the user
                        // id, and any other bRole compares it with the role id. For example, user
                        // 12 in role 3 matches the rows (bRole 0, 12) and (bRole 1, 3).
                        strCondition = string.Format(@" and tCore_QualityControlAuthUser.iRoleOrUserId= case when bRole = 0 then {0} else {1} end ", iUserId, iRoleId);
                        
                    }
                    else
                    {
                        // Same restriction, but qualified with the production approver table so it
                        // fits the production queries below.
                        strCondition = string.Format(@" and tCore_productionAuthUser.iRoleOrUserId= case when bRole = 0 then {0} else {1} end ", iUserId, iRoleId);
                    }

                    // Cleared so the detail query text is never rerun as the pending check; a
                    // screen id with no branch below leaves it empty.
                    strQuery = string.Empty;
                    if (objProductionScreen == ProductionScreen._NA)
                    {
                        if (iScreenTypeId == 1)
                        {
                            // The pending check mirrors the detail query for the same screen but
                            // adds iStatus = 0, takes the screen type from {1}, and appends the
                            // user or role restriction in {3}. Top 1 without an ORDER BY returns
                            // one iAuthId with no defined preference among matches.
                            strQuery = string.Format(@"  select top 1 [tCore_QualityControlAuth].iAuthId from 
                                                    mQC_TestDefinitionHeader Test with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON[tCore_QualityControlAuth].iDocumentId=Test.iTestDefHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId={1}
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                    where [tCore_QualityControlAuth].iStatus=0  and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                        iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iTestDefHeaderId={0}", iDocumId) : " ", strCondition);
                        }
                        else if (iScreenTypeId == 3)
                        {
                            // For requisitions the pending check keys on iReqHeaderId, as the
                            // detail query does.
                            strQuery = string.Format(@"  select top 1 [tCore_QualityControlAuth].iAuthId from 
                                                    tQC_RequisitionHeader_0 Test with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON[tCore_QualityControlAuth].iDocumentId=Test.iReqHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId={1}
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                    where [tCore_QualityControlAuth].iStatus=0 
                                                    and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                        iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iReqHeaderId={0}", iDocumId) : " ", strCondition);
                        }
                        else if (iScreenTypeId == 4)
                        {
                            strQuery = string.Format(@"  select top 1 [tCore_QualityControlAuth].iAuthId from 
                                                    tQC_TestingHeader_0 Test with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON[tCore_QualityControlAuth].iDocumentId=Test.iTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId={1}
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                    where [tCore_QualityControlAuth].iStatus=0 
                      and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                        iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iTestHeaderId={0}", iDocumId) : " ", strCondition);
                        }
                        else if (iScreenTypeId == 6)
                        {
                            strQuery = string.Format(@"  select top 1 [tCore_QualityControlAuth].iAuthId from 
                                    tQC_TotalTestHeader_0 Test with (readuncommitted)
                                    JOIN [tCore_QualityControlAuth] ON[tCore_QualityControlAuth].iDocumentId=Test.iTotalTestHeaderId and [tCore_QualityControlAuth].iQualityControlScreenTypeId={1}
                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                    where [tCore_QualityControlAuth].iStatus=0 
                                    and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                        iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@"and Test.iTotalTestHeaderId={0}", iDocumId) : " ", strCondition);
                        }
                        else if (iScreenTypeId == 7)
                        {
                            // For quantity breakups the pending check keys on iBreakUpId.
                            strQuery = string.Format(@"  select top 1 [tCore_QualityControlAuth].iAuthId from 
                                                    tQC_QuantityBreakupHeader_0 Test with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON[tCore_QualityControlAuth].iDocumentId=Test.iBreakUpId and [tCore_QualityControlAuth].iQualityControlScreenTypeId={1}
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                    where [tCore_QualityControlAuth].iStatus=0 
                                                    and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                        iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.iBreakUpId={0}", iDocumId) : " ", strCondition);
                        }
                        else if (iScreenTypeId == 5)
                        {
                            strQuery = string.Format(@" select top 1 [tCore_QualityControlAuth].iAuthId from 
                                                    tQC_ModifyResult_0 Test with (readuncommitted)
                                                    JOIN [tCore_QualityControlAuth] ON[tCore_QualityControlAuth].iDocumentId=Test.id and [tCore_QualityControlAuth].iQualityControlScreenTypeId={1}
                                                    JOIN tCore_QualityControlAuthUser  on tCore_QualityControlAuthUser.iAuthId = [tCore_QualityControlAuth].iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=[tCore_QualityControlAuth].iDocumentId
                                                    where [tCore_QualityControlAuth].iStatus=0 
                                                    and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                            iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and Test.id={0}", iDocumId) : " ", strCondition);
                        }

                    }
                    else if (iScreenTypeId == 14)
                    {
                        // Production screens run the same pending check against
                        // tCore_ProductionAuth and tCore_productionAuthUser, the table named in
                        // strCondition above.
                        strQuery = string.Format(@"select top 1 tCore_ProductionAuth.iAuthId from 
                                                    tMrp_PIO_0 with (readuncommitted)
                                                    JOIN tCore_ProductionAuth ON tCore_ProductionAuth.iDocumentId=tMrp_PIO_0.iPIOId and tCore_ProductionAuth.iProductionScreenTypeId={1}
                                                    JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=tCore_ProductionAuth.iDocumentId
                                                    where tCore_ProductionAuth.iStatus=0  and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and tMrp_PIO_0.iPIOId={0}", iDocumId) : " ", strCondition);
                    }
                    else if(iScreenTypeId == 11)
                    {
                        // The bill-of-materials pending check: auth rows of screen type 11 with
                        // status 0 for this user or role.
                        strQuery = string.Format(@"select top 1 tCore_ProductionAuth.iAuthId from 
                                                    mMRP_BomHeader  with (readuncommitted)
                                                    JOIN tCore_ProductionAuth ON tCore_ProductionAuth.iDocumentId=mMRP_BomHeader.iBomId and tCore_ProductionAuth.iProductionScreenTypeId={1}
                                                    JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=tCore_ProductionAuth.iDocumentId
                                                    where tCore_ProductionAuth.iStatus=0 
                                                    and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                                 iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and mMRP_BomHeader.iBomId={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 21)
                    {
                        // The routing pending check: auth rows of screen type 21 with status 0 for
                        // this user or role.
                        strQuery = string.Format(@"select top 1 tCore_ProductionAuth.iAuthId from 
                                                    mMRP_RoutingHeader with (readuncommitted)
                                                    JOIN tCore_ProductionAuth ON tCore_ProductionAuth.iDocumentId=mMRP_RoutingHeader.iRoutingId and tCore_ProductionAuth.iProductionScreenTypeId={1}
                                                    JOIN tCore_productionAuthUser  on tCore_productionAuthUser.iAuthId = tCore_ProductionAuth.iAuthId
                                                    join mCore_AlertDetails on mCore_AlertDetails.iRecordId=tCore_ProductionAuth.iDocumentId
                                                    where tCore_ProductionAuth.iStatus=0 
                                                    and mCore_AlertDetails.iAlertId= case when {0}>0 then {0} else mCore_AlertDetails.iAlertId end {3} {2}",
                                             iAlertId, iScreenTypeId, iDocumId > 0 ? string.Format(@" and mMRP_RoutingHeader.iRoutingId={0}", iDocumId) : " ", strCondition);
                    }
                    else if (iScreenTypeId == 8)
                    {
                        strQuery = string.Format(@"");

                    }
                    cmd = dbObj.DbProviderFactory.CreateCommand();
                    cmd = dbObj.GetSqlStringCommand(strQuery);
                    // A CommandTimeout of 0 lets the scalar query run with no time limit.
                    cmd.CommandTimeout = 0;
                    // ExecuteScalar yields null when no pending row matches, and Convert.ToInt32
                    // turns that null into 0.
                    int iAuthId = Convert.ToInt32(dbObj.ExecuteScalar(cmd));
                    // Only a positive id counts as a pending authorization for this user.
                    if (iAuthId > 0)
                    {
                        ShowAuthorizeReject = true;
                        // This AuthId replaces the one from the detail stage, even when the detail
                        // stage found no rows and the other fields are still defaults.
                        objDetailsView.AuthId = iAuthId;
                    }
                }

                // The result is non-null on every successful path.
                return objDetailsView;
            }
            catch (Exception e)
            {
                // Any failure in either stage, including a column conversion, discards the partial
                // result; only the exception message is passed back.
                strErrorMsg = e.Message;
                return null;
            }
        }
    }
}
