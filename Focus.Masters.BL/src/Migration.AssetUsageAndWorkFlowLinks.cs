/*
 * Copies asset usage rows from the source company database into mFixA_AssetUsage. It also turns
 * the source company's base-to-link voucher pairs into workflow graphs made of nodes and link
 * paths. getWorkFlowInfo grows each graph from a base voucher type with getRelatedBaseLink and
 * getRelatedLink, and converts each pair it reaches through AddLinkPath. AddLinkPath gets its
 * field ids from three lookups that read per-year cCore tables named with m_iYearId. Each method
 * catches its own exceptions and logs them when bWriteLog is set; MigrateAssetUsageData writes the
 * error text to strErrorMsg, and the others fall back to 0, null or a partial list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.CoreMasters.DataStructs;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        /// <summary>
        /// The whole copy runs as one INSERT ... SELECT on m_F8db, so no rows pass through this
        /// process. On failure strErrorMsg receives the exception text. On success it keeps the
        /// value the caller passed in, so a caller can only spot failure by comparing it with that
        /// value.
        /// </summary>
        public void MigrateAssetUsageData(ref string strErrorMsg)
        {
            try
            {
                string cmdText = string.Empty;

                // {0} is m_sF7CompanyCode, used as a database name in three-part references, so
                // ausag and ConvertFocusDate come from the source database while the insert goes
                // into the current one. Location, editing location, sync date and status are fixed
                // at 0, and the created and modified dates both take the current time from
                // fCore_GetDate.
                cmdText = string.Format(@"
                INSERT INTO mFixA_AssetUsage
                (sVoucherNo, iUsageDate, iAssetId, dLastMeterReading, dNoOfNewUnits, dNewMeterReading, sBatchNo, iProductId, dQuantity, iLocationId, iEditingLocation, iCreatedDate, iModifiedDate, 
                bEditedFrom, iSyncReceivedDate, iStatus)
                select UsageNO sVoucherNo, dbo.DateToInt({0}.dbo.ConvertFocusDate(Date_)) iUsageDate,AssetCode iAssetId, LastMeterReading dLastMeterReading, NoofNewUnits dNoOfNewUnits, NewMeterReading dNewMeterReading, 
                ProductionBatchNumber sBatchNo, ProductManufactured iProductId,QtyManufactured dQuantity,0 iLocationId,0 iEditingLocation, dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iCreatedDate, 
                 dbo.fCore_DateTimeToInt(dbo.fCore_GetDate()) iModifiedDate, 0 bEditedFrom,0 iSyncReceivedDate, 0iStatus
                from {0}..ausag", m_sF7CompanyCode);
                DbCommand DbCmd = null;
                DbCmd = m_F8db.DbProviderFactory.CreateCommand();
                DbCmd.CommandType = CommandType.Text;
                DbCmd = m_F8db.GetSqlStringCommand(cmdText.ToString());
                // A timeout of 0 lets the bulk copy run without a time limit, whatever the size of
                // the source table.
                DbCmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(DbCmd);
            }
            catch (Exception ex)
            {
                if(bWriteLog) FConvert.LogFile("MigrationLog.txt",string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",DateTime.Now,"MigrateAssetUsageData" ,ex.ToString()));
                strErrorMsg = ex.ToString();
            }
        }
        /// <summary>
        /// Each pass of the outer loop seeds a graph from Links[i].Base and grows it breadth-first.
        /// It runs downstream through links whose Base is a node and upstream through links whose
        /// Link is a node. If an exception occurs, the loop stops and the workflows finished so far
        /// are returned.
        /// </summary>
        private List<CoreMasters.DataStructs.WorkFlowInfo> getWorkFlowInfo(LinkCompany objcomp)
        {
            List<CoreMasters.DataStructs.WorkFlowInfo> lstWorkFlowInfo = new List<CoreMasters.DataStructs.WorkFlowInfo>();
            try
            {
                List<CoreMasters.DataStructs.LinkNodes> lstLinkNodes = new List<CoreMasters.DataStructs.LinkNodes>();
                List<CoreMasters.DataStructs.LinkPath> lstLinkPath = new List<CoreMasters.DataStructs.LinkPath>();
                // lstLinkPathMaster collects the paths of each finished workflow, so a pair
                // already drawn does not seed a new one. lstNodesAdded records each voucher type
                // placed in any workflow and is never cleared.
                List<CoreMasters.DataStructs.LinkPath> lstLinkPathMaster = new List<CoreMasters.DataStructs.LinkPath>();
                List<int> lstNodesAdded = new List<int>();

                int iNoOfInstances = 0;
                bool bFlag = false;
                for (int i = 0; i < objcomp.Links.Length; i++)
                {
                    iNoOfInstances = 0;
                    bFlag = false;
                    CoreMasters.DataStructs.LinkPath[] objLinkPathExist = lstLinkPathMaster.Where(p => p.FromLinkId == objcomp.Links[i].Base && p.ToLinkId == objcomp.Links[i].Link).ToArray();
                    if (objLinkPathExist.Count() > 0)
                    {
                        continue;
                    }
                    // bFlag has just been reset to false, so this test reduces to seeding only a
                    // base voucher type that no earlier workflow has placed. The seed node sits at
                    // (100, 100).
                    if (!lstNodesAdded.Contains(objcomp.Links[i].Base) && !bFlag || bFlag)
                    {
                        lstLinkNodes.Add(new CoreMasters.DataStructs.LinkNodes()
                        {
                            NodeSeq = lstLinkNodes.Count + 1,
                            VoucherType = objcomp.Links[i].Base,
                            XPOS = 100,
                            YPOS = 100
                        });
                        lstNodesAdded.Add(objcomp.Links[i].Base);
                    }
                    else
                    {
                        continue;
                    }
                    // lstLinkNodes grows inside this loop, and Count is re-read on each pass, so
                    // nodes appended here are expanded in turn.
                    for (int j = 0; j < lstLinkNodes.Count; j++)
                    {
                        Childlink[] arrBaseSearch = getRelatedBaseLink(lstLinkNodes[j].VoucherType, lstLinkPath.ToArray(), objcomp);
                        if (arrBaseSearch != null)
                        {
                            for (int k = 0; k < arrBaseSearch.Length; k++)
                            {
                                // A target that is not yet a node here increments iNoOfInstances,
                                // which spaces new nodes vertically. For the seed (j = 0), bFlag
                                // is false, so a target placed in another workflow is skipped
                                // together with its path. From the second node on, bFlag enters as
                                // true and the target is added regardless.
                                if (!lstLinkNodes.Select(p => p.VoucherType).Contains(arrBaseSearch[k].Link))
                                {
                                    iNoOfInstances++;
                                    if (!lstNodesAdded.Contains(arrBaseSearch[k].Link) && !bFlag || bFlag)
                                    {
                                        // A new node goes one column right of its parent. The
                                        // first new child of the seed (j = 0, iNoOfInstances = 1)
                                        // lands at X 200, Y (1 + 0 + 1) * 50 = 100, and the second
                                        // at Y 150.
                                        lstLinkNodes.Add(new CoreMasters.DataStructs.LinkNodes()
                                        {
                                            NodeSeq = lstLinkNodes.Count + 1,
                                            VoucherType = arrBaseSearch[k].Link,
                                            XPOS = lstLinkNodes[j].XPOS + 100,
                                            YPOS = (iNoOfInstances + j + 1) * 50
                                        });
                                        lstNodesAdded.Add(arrBaseSearch[k].Link);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                // A target that is already a node still gets its path, but only
                                // once per Base/Link pair within this workflow.
                                if (lstLinkPath.Where(q => q.FromLinkId == arrBaseSearch[k].Base && q.ToLinkId == arrBaseSearch[k].Link).Count() == 0)
                                {
                                    lstLinkPath.Add(AddLinkPath(arrBaseSearch[k]));
                                }
                            }
                            // Finding links clears bFlag and a null result sets it. This only
                            // affects the upstream checks just below, because bFlag is forced to
                            // true at the end of each pass.
                            bFlag = false;
                        }
                        else
                        {
                            bFlag = true;
                        }
                        Childlink[] arrLinkSearch = getRelatedLink(lstLinkNodes[j].VoucherType, lstLinkPath.ToArray(), objcomp);
                        if (arrLinkSearch != null)
                        {
                            for (int L = 0; L < arrLinkSearch.Length; L++)
                            {
                                // This mirrors the downstream case, but the new node is the Base
                                // of a link that points at the current node. It is still drawn one
                                // column to the right of the current node.
                                if (!lstLinkNodes.Select(p => p.VoucherType).Contains(arrLinkSearch[L].Base))
                                {
                                    iNoOfInstances++;
                                    if (!lstNodesAdded.Contains(arrLinkSearch[L].Base) && !bFlag || bFlag)
                                    {
                                        lstLinkNodes.Add(new CoreMasters.DataStructs.LinkNodes()
                                        {
                                            NodeSeq = lstLinkNodes.Count + 1,
                                            VoucherType = arrLinkSearch[L].Base,
                                            XPOS = lstLinkNodes[j].XPOS + 100,
                                            YPOS = (iNoOfInstances + j + 1) * 50
                                        });
                                        lstNodesAdded.Add(arrLinkSearch[L].Base);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                if (lstLinkPath.Where(q => q.FromLinkId == arrLinkSearch[L].Base && q.ToLinkId == arrLinkSearch[L].Link).Count() == 0)
                                    lstLinkPath.Add(AddLinkPath(arrLinkSearch[L]));
                            }
                            bFlag = false;
                        }
                        else
                        {
                            bFlag = true;
                        }
                        // This overrides both earlier assignments, so bFlag is true after the loop
                        // whenever at least one node was visited.
                        bFlag = true;
                    }
                    // The seed node ensures the loop ran, so each seeded pair yields a workflow
                    // named after the seed link, with WorkFlowId 0. ToArray copies the lists, so
                    // replacing them for the next workflow leaves the stored arrays intact, and
                    // the paths are added to lstLinkPathMaster.
                    if (bFlag)
                    {
                        lstWorkFlowInfo.Add(new CoreMasters.DataStructs.WorkFlowInfo()
                        {
                            LinkPath = lstLinkPath.ToArray(),
                            LinkInfo = lstLinkNodes.ToArray(),
                            WorkFlowName = objcomp.Links[i].LinkName,
                            WorkFlowId = 0
                        });
                        lstLinkPathMaster.AddRange(lstLinkPath);
                        lstLinkPath = new List<CoreMasters.DataStructs.LinkPath>();
                        lstLinkNodes = new List<CoreMasters.DataStructs.LinkNodes>();
                    }
                    else
                    {
                        continue;
                    }
                }
            
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getWorkFlowInfo", ex.ToString()));
            }
            return lstWorkFlowInfo;
        }
        /// <summary>
        /// Each flag equal to 1 adds one LinkFields entry with LinkPathId 0, in a fixed order:
        /// account, product, Tag1 to Tag8, then the filter field when FilterFld is above 0. Any
        /// exception, such as an overflow in Convert.ToByte, is logged and returns null.
        /// </summary>
        private CoreMasters.DataStructs.LinkPath AddLinkPath(Childlink objChildlink)
        {
            try
            {
                List<CoreMasters.DataStructs.LinkFields> lstLinkFields = new List<CoreMasters.DataStructs.LinkFields>();
                
                if (objChildlink.Flags.Account == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherAccountFieldId(objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Product == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = 23, LinkPathId = 0 });
                // Tag1 to Tag8 map to indexes 2 to 9 of m_arrMasterNames, so TagN uses index N +
                // 1.
                if (objChildlink.Flags.Tag1 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(2, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag2 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(3, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag3 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(4, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag4 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(5, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag5 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(6, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag6 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(7, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag7 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(8, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.Flags.Tag8 == 1)
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetVoucherFieldId(9, objChildlink.Base), LinkPathId = 0 });
                if (objChildlink.FilterFld > 0)
                {
                    lstLinkFields.Add(new CoreMasters.DataStructs.LinkFields() { FieldId = GetLinkVoucherFieldId(objChildlink.FilterFld, objChildlink.Base), LinkPathId = 0 });
                }
                // LinkValue remaps the source value: 0 stays 0, 2 becomes 1, 3 becomes 2, and
                // every other value, including 1, becomes 3. The remaining flags are copied as
                // 16-bit integers, and LoadField is always looked up from LinkField.
                CoreMasters.DataStructs.LinkPath objLinkPath = new CoreMasters.DataStructs.LinkPath()
                {
                    FromLinkId = objChildlink.Base,
                    ToLinkId = objChildlink.Link,
                    LoadPendingDoc = Convert.ToByte(objChildlink.Flags.AutoLoad),
                    LinkFields = lstLinkFields.ToArray(),
                    LinkValue = Convert.ToByte(objChildlink.Value)==0?(byte)0: Convert.ToByte(objChildlink.Value)==2?(byte)1: Convert.ToByte(objChildlink.Value)==3?(byte)2:(byte)3,
                    RelatesTo = objChildlink.MoreFlags.DefaultFor,
                    LinkCannotExceedBase = Convert.ToInt16(objChildlink.Flags.QtyCantExceed),
                    BaseDocCannotEdited = Convert.ToInt16(objChildlink.Flags.BaseCantBeEdited),
                    UseLinkForLoading = Convert.ToInt16(objChildlink.Flags.LoadOnly),
                    LoadBaseDocDtlsAtLinking = Convert.ToInt16(objChildlink.Flags.LoadFromTheBase),
                    CloseLinkAfterDueDt = Convert.ToInt16(objChildlink.MoreFlags.CloseLinkOnExpiry),
                    LinkIsOptional = Convert.ToInt16(objChildlink.MoreFlags.LinkOptional),
                    DoNotClubCommonBase = Convert.ToInt16(objChildlink.MoreFlags.DonotclubLinkswithacommonBase),
                    DoNotAllowSelection = Convert.ToInt16(objChildlink.MoreFlags.DoNotAllowSelectionIfLinkFieldsAreNotSelected),
                    RecheckBeforeSaving = Convert.ToInt16(objChildlink.MoreFlags.RecheckBeforeSavingIfTheLinklIsConsumedElseWhereOnTheNetwork),
                    LoadField=GetLinkVoucherFieldId(objChildlink.LinkField,objChildlink.Base)
                };
                return objLinkPath;
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getRelatedLink", ex.ToString()));
                return null;
            }
        }
        /// <summary>
        /// Returns 39 when bAccInLine is true for the voucher type and 4 otherwise. A missing row
        /// gives a null scalar, which Convert.ToBoolean turns into false, so the result is 4. A
        /// DBNull value throws instead, and the catch returns 0.
        /// </summary>
        private int GetVoucherAccountFieldId(int iVoucherType)
        {
            try
            {
                DbCommand DbCmd = null;
                DbCmd = m_F8db.GetSqlStringCommand(string.Format("Select bAccInLine from cCore_Vouchers_{0} where iVoucherType={1}", m_iYearId, iVoucherType));
                DbCmd.CommandTimeout = 0;
               bool bAccInLine=Convert.ToBoolean(m_F8db.ExecuteScalar(DbCmd));
               if (bAccInLine == false)
               {
                   return 4;
               }
               else
               {
                   return 39;
               }
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getRelatedLink", ex.ToString()));
                return 0;
            }
        
        }
        /// <summary>
        /// The tag index is mapped to a master type through m_arrMasterNames and then
        /// dicMasterNames, and one of two high bits is then set according to iPos. For example,
        /// master type 5 with iPos 0 gives 0x10000005, and with any other iPos it gives 0x20000005.
        /// A bad index or a missing name throws, and the method returns 0.
        /// </summary>
        private int GetVoucherFieldId(int iTagId,int iVoucherType)
        {
            try
            {
                string strMasterName = "";
                int iMasterType = 0;
                strMasterName = m_arrMasterNames[iTagId];
                iMasterType = dicMasterNames[strMasterName];
                DbCommand DbCmd = null;
                DbCmd = m_F8db.GetSqlStringCommand(string.Format("Select iPos from cCore_VoucherMasters_{2} where iVoucherType={0} and iMasterType={1}", iVoucherType, iMasterType,m_iYearId));
                DbCmd.CommandTimeout = 0;
               // A missing row gives a null scalar, which Convert.ToInt16 turns into 0, so it is
               // treated the same as iPos 0.
               short iPos= Convert.ToInt16(m_F8db.ExecuteScalar(DbCmd));
               if (iPos == 0)
               {
                   return (iMasterType) | 0x10000000;
               }
               else
               {
                   return (iMasterType) | 0x20000000;
               }
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getRelatedLink", ex.ToString()));
                return 0;
            }
        }
        /// <summary>
        /// Finds the field of this voucher type whose sFieldName equals the converted source custom
        /// field name plus YH. It then ORs 0x01000000 into the id when bHeader is 0, and 0x04000000
        /// otherwise.
        /// </summary>
        private int GetLinkVoucherFieldId(int iFieldId, int iVoucherType)
        {
            try
            {

                // Top 1 keeps the subquery to a single name when several custom fields share the
                // UniqueId. COLLATE gives the built name a case-insensitive collation for the
                // comparison.
                string cmdTxt = string.Format(@"Select iFieldId, cast(bHeader as int) bHeader from cCore_VoucherFields_{2} where sFieldName =(
                                                                Select Top 1 {3}.dbo.GetF7FieldName(Name) +'YH' collate SQL_Latin1_General_CP1_CI_AS
						                                                                from {3}..[custflds] 
						                                                                where UniqueId={1} and ExtraFldLayoutName <>'' )
                                                                and iVoucherType={0}", iVoucherType, iFieldId, m_iYearId, m_sF7CompanyCode);
                int iLoadFldId = 0;
                int iLoadFldHeader = 0;
                using (IDataReader dr = m_F8db.ExecuteReader(CommandType.Text, cmdTxt))
                {
                    // If several rows match, the last one read wins. With no rows, both values
                    // stay 0 and the result is 0x01000000.
                    while (dr.Read())
                    {
                        iLoadFldId = Convert.ToInt32(dr["iFieldId"].ToString());
                        iLoadFldHeader = Convert.ToInt32(dr["bHeader"].ToString());
                    }
                }
                if (iLoadFldHeader == 0)
                {
                    return (iLoadFldId) | 0x01000000;
                }
                else
                {
                    return (iLoadFldId) | 0x04000000;
                }
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "GetLinkVoucherFieldId", ex.ToString()));
                return 0;
            }
        }
        /// <summary>
        /// Returns each link whose Base equals link, or null when there is none. The loop only
        /// checks whether some link is not yet covered by linkPathExist, testing Base against the
        /// From ids and Link against the To ids separately rather than as a pair. If every link
        /// counts as covered, it returns null even when matching links exist.
        /// </summary>
        private Childlink[] getRelatedBaseLink(int link, CoreMasters.DataStructs.LinkPath[] linkPathExist, LinkCompany objcomp)
        {
            try
            {
                for (int i = 0; i < objcomp.Links.Length; i++)
                {
                    if (linkPathExist.Select(p => p.FromLinkId).Contains(objcomp.Links[i].Base) && linkPathExist.Select(p => p.ToLinkId).Contains(objcomp.Links[i].Link))
                    {
                    }
                    else
                    {
                        if (objcomp.Links.Where(p => p.Base == link).Count() > 0)
                        {
                            return objcomp.Links.Where(p => p.Base == link).ToArray();
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getRelatedBaseLink", ex.ToString()));
                return null;
            }
        }
        /// <summary>
        /// Works like getRelatedBaseLink in the upstream direction: it returns the links whose Link
        /// equals link, under the same coverage check.
        /// </summary>
        private Childlink[] getRelatedLink(int link, CoreMasters.DataStructs.LinkPath[] linkPathExist, LinkCompany objcomp)
        {
            try
            {
                for (int i = 0; i < objcomp.Links.Length; i++)
                {
                    if (linkPathExist.Select(p => p.ToLinkId).Contains(objcomp.Links[i].Link) && linkPathExist.Select(p => p.FromLinkId).Contains(objcomp.Links[i].Base))
                    {
                    }
                    else
                    {
                        if (objcomp.Links.Where(p => p.Link == link).Count() > 0)
                        {
                            return objcomp.Links.Where(p => p.Link == link).ToArray();
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getRelatedLink", ex.ToString()));
                return null;
            }
        }

    }
}
