/*
 * Adds GST-related custom fields to master types by creating a "GST" tab when one is missing and
 * saving a fixed set of fields onto it. Each public creator follows the same path. It finds the
 * master's default view, then finds or creates the tab. It saves the first field with no table,
 * looks up the table that field landed in with GetTableNameId, and saves every later field into
 * that table. Errors travel through the ref strErrorMsg string, which is checked by Length after
 * each step, logged through GSTErrorLogWriting, and ends the method with false at the first
 * failure. All queries run on the shared m_db field, which EnableGST can replace and the lookup
 * methods create from the company id when it is still null.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        #region GST Customization

        /// <summary>
        /// Returns true when the given master already has at least one tab with this name. The
        /// comparison ignores case because both sides are upper-cased, so "gst" matches a stored
        /// "GST".
        /// </summary>
        private bool CheckTabExist(string sTabName, int iMasterTypeId)
        {
            DbCommand m_dbCmd;
            int iCountValue = 0;
            string sqry = string.Format(@"Select COUNT(*) from cCore_MasterTabs With (ReadUnCommitted) 
                                                        where upper(sTabName)=upper(@sTabName) and iMasterId={0}", iMasterTypeId);

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            // A null tab name is sent as an empty string, so the parameter always carries a value.
            m_db.AddInParameter(m_dbCmd, "@sTabName", DbType.String, sTabName ?? string.Empty);
            iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            return iCountValue > 0;
        }

        /// <summary>
        /// Counts rows per sName in the given table, taking only rows with iStatus below 5 and a
        /// positive iMasterId, and returns true when the largest group is above zero. For example,
        /// names A, A, B give counts 2 and 1, so the max is 2 and the result is true. With no
        /// qualifying rows, isnull turns the missing max into 0 and the result is false.
        /// </summary>
        private bool CheckDataExistInMaster(string MasterTableName)
        {
            DbCommand m_dbCmd;
            int iCountValue = 0;
            // Count(sName) skips nulls, so a group formed only by rows whose sName is null counts
            // 0. Any qualifying row with a non-null name is enough to make the result true. The
            // table name is formatted straight into the text because a table name cannot be a
            // parameter.
            string sqry = string.Format(@"select isnull(max(iCount),0) from (
								select sName,Count(sName) iCount from {0} With (ReadUncommitted)  where iStatus<5 and iMasterId > 0 Group by sName) SbyN", MasterTableName);

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            return iCountValue > 0;
        }

        /// <summary>
        /// Returns true when the fields view holds a field with exactly this name in the given
        /// table. A null name is sent as an empty string.
        /// </summary>
        private bool CheckFieldExist(int iTableId, string sFieldName)
        {
            DbCommand m_dbCmd;
            string sqry = string.Format(@"select count(*) from vmuCore_MasterFields With (ReadUncommitted) 
                                                        where iTableId ={0} and sFieldName=@sFieldName", iTableId);

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            m_db.AddInParameter(m_dbCmd, "@sFieldName", DbType.String, sFieldName ?? string.Empty);
            int iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            return iCountValue > 0;
        }

        /// <summary>
        /// Returns the next free tab sequence for a master: the highest iTabSequence plus one. For
        /// example, existing sequences 1, 2 and 5 give 6. A master with no tabs gets 1, because
        /// isnull turns the missing max into 0.
        /// </summary>
        private int GetTabMaxSequence(int iMasterTypeId)
        {
            DbCommand m_dbCmd;
            string sqry = string.Format(@"Select  isnull(max(iTabSequence),0) + 1 from cCore_MasterTabs With (ReadUnCommitted)
                                                         where iMasterId={0}", iMasterTypeId);

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            return Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
        }

        /// <summary>
        /// Looks for the field name across all masters, not one master. ExecuteScalar returns the
        /// first row's iFieldId, or null when no row matches. Convert.ToInt32 turns null into 0, so
        /// no match gives false, and so would a field whose id is 0.
        /// </summary>
        private bool CheckFieldNameExistforTreeTab(string sTabFieldName)
        {
            DbCommand m_dbCmd;
            string sqry = @"select iFieldId from cCore_MasterFields With (ReadUncommitted) 
                                                        where sFieldName=@sFieldName";

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            m_db.AddInParameter(m_dbCmd, "@sFieldName", DbType.String, sTabFieldName ?? string.Empty);
            int iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            return iCountValue > 0;
        }        

        /// <summary>
        /// Sets up GST fields on two masters in turn. The Account part adds GSTIN, State Name and
        /// Business Types; the Product part adds HSN/SAC and Product Category. It returns true only
        /// when every save leaves strErrorMsg empty. Because strErrorMsg's Length is read, callers
        /// must pass a non-null string.
        /// </summary>
        public bool EnableGST(ref string strErrorMsg,int iCompanyId,Database objDB = null)
        {
            // A supplied Database replaces m_db for this call and stays in the field afterwards,
            // so later calls on the same instance use it too.
            if (objDB != null)
            {
                m_db = objDB;
            }

            #region Account Ledger

            DbCommand m_dbCmd;
            int iCountValue = 0;
            // The Account Ledger part works on master type 1, and this variable is reused for the
            // Product part below.
            int iMasterTypeId = 1;

            // GetDefViewId returns 0 without setting a message when the master has no default
            // view. Only an exception fills strErrorMsg and stops here.
            int iViewId = GetDefViewId(iMasterTypeId, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // Reads the id of an existing tab named "GST" for this master. When no row matches,
            // ExecuteScalar returns null, which converts to 0 and leads to the tab being created.
            string sqry = string.Format(@"select iTabId from cCore_MasterTabs With (ReadUncommitted)  where sTabName ='{1}' and iMasterId ={0}", iMasterTypeId,"GST");

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            if (iCountValue == 0)
            {
                 // iCountValue goes by reference. Its value after this call is the TabId given to
                 // every field saved below.
                 int iSaveTab    = SaveTab(0, iMasterTypeId, "GST", "GST", ref iCountValue
                                            , 0, "", "", "", ref strErrorMsg
                                            , iCompanyId
                                            );

                // The log call runs whatever the outcome, and failure is judged only by a zero
                // return. A message left in strErrorMsg while SaveTab still returns non-zero would
                // stop the method at the check after the next SaveExtraField.
                GSTErrorLogWriting(strErrorMsg);
                if (iSaveTab == 0) {
                    return false;
                }
            }
            // The first field on the tab is saved with no table. The table it lands in is then
            // found by field name and reused for the fields after it, so this field must be saved
            // before the lookup.
            AddField GSTIN = new AddField();
            GSTIN.FieldsDetails = new Fields{DataTypeId = 0, FieldCaption = "GSTIN", FieldName = "GSTIN", FieldOrder = 0,
                                                MaxSize = 60, DisplayControlId = 0, IsDefault = true };
            GSTIN.MasterName    = "Account";
            GSTIN.MasterTypeId  = iMasterTypeId;
            GSTIN.TabId         = iCountValue;
            GSTIN.TableId       = 0;
            GSTIN.ViewId        = iViewId;
            GSTIN.TableName     = "";

            SaveExtraField(GSTIN, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // Finds the table that holds GSTIN on this tab. The returned pair supplies TableId and
            // TableName for the remaining account fields.
            IdNamePair p = GetTableNameId("GSTIN", iCountValue, iMasterTypeId, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            DataStructs.AddField objAddFieldNew = new DataStructs.AddField();
            objAddFieldNew.FieldsDetails = new Fields{ DataTypeId = 12, FieldCaption = "State Name", FieldName = "GSTStateName"
                                                        , DisplayControlId = 4, LinkMasterId = 9, IsDefault = true
                                                        , MandatoryFields = "iMasterId,sName,sCode" };

            objAddFieldNew.MasterTypeId = iMasterTypeId;
            objAddFieldNew.TabId        = iCountValue;
            // When the lookup returned null, this field falls back to no table, the same way the
            // first field was saved.
            objAddFieldNew.TableId      = (p == null)? 0 : p.ID;
            objAddFieldNew.ViewId       = iViewId;
            objAddFieldNew.TableName    = (p == null) ? "" : p.Name;

            SaveExtraField(objAddFieldNew, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddFieldNew = new DataStructs.AddField();
            // DefaultValue alternates a number and a label, giving five options from 0 "-" to 4
            // "IMP". The first option is the placeholder "-".
            objAddFieldNew.FieldsDetails    = new Fields{ DataTypeId = 9, FieldCaption = "Business Types", FieldName = "BusinessTypes"
                                                        , DisplayControlId = 2, DefaultValue = "0,-,1, B2B,2, B2C,3, EXP,4, IMP", IsDefault = true};
            objAddFieldNew.MasterTypeId = iMasterTypeId;
            objAddFieldNew.TabId        = iCountValue;
            objAddFieldNew.TableId      = p.ID;
            objAddFieldNew.ViewId       = iViewId;
            objAddFieldNew.TableName    = p.Name;

            SaveExtraField(objAddFieldNew, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }
            #endregion

            #region Product
            // The Product part repeats the same tab-then-fields sequence for master type 2. It
            // reuses the same locals, so p and iCountValue now refer to the product tab.
            iMasterTypeId   =   2;
            // The result is not checked here. A message set by this call is caught by the Length
            // check after the HSN/SAC field is saved.
            iViewId         =   GetDefViewId(iMasterTypeId, ref strErrorMsg, iCompanyId);

            sqry = string.Format(@"select iTabId from cCore_MasterTabs With (ReadUncommitted)  where sTabName ='{1}' and iMasterId ={0}", iMasterTypeId, "GST");

            m_dbCmd         =   m_db.GetSqlStringCommand(sqry);
            iCountValue     =   Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            
            if (iCountValue == 0)
            {
                int iSaveTab = SaveTab(0, iMasterTypeId, "GST", "GST", ref iCountValue
                                           , 0, "", "", "", ref strErrorMsg
                                           , iCompanyId
                    );

                GSTErrorLogWriting(strErrorMsg);
                if (iSaveTab == 0)
                {
                    return false;
                }
            }

            // HSN/SAC is the product master's first field, saved with no table. Its table is
            // looked up next and reused for Product Category.
            objAddFieldNew = new DataStructs.AddField();
            objAddFieldNew.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "HSN/SAC",
                FieldName = "HSNSAC",
                FieldOrder = 0,
                MaxSize = 25,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddFieldNew.MasterTypeId = iMasterTypeId;
            objAddFieldNew.TabId = iCountValue;
            objAddFieldNew.TableId = 0;
            objAddFieldNew.ViewId = iViewId;
            objAddFieldNew.TableName = "";

            SaveExtraField(objAddFieldNew, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // Reassigns p to the table holding HSNSAC on the product GST tab.
            p = GetTableNameId("HSNSAC", iCountValue, iMasterTypeId, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddFieldNew = new DataStructs.AddField();
            objAddFieldNew.FieldsDetails = new Fields
            {
                DataTypeId = 9,
                FieldCaption = "Product Category",
                FieldName = "ProductCategory",
                DisplayControlId = 2,
                DefaultValue = "0,-,1,Normal,2,Capital Goods,3,Exempted,4,Non-GST",
                IsDefault = true
            };

            objAddFieldNew.MasterTypeId = iMasterTypeId;
            objAddFieldNew.TabId = iCountValue;
            objAddFieldNew.TableId = p.ID;
            objAddFieldNew.ViewId = iViewId;
            objAddFieldNew.TableName = p.Name;

            SaveExtraField(objAddFieldNew, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// iFATag is used directly as the master type id, and a value of zero or below is rejected
        /// before any query runs. The method then saves eleven fields onto that master's GST tab.
        /// Company Name goes first with no table, and the rest go into the table it lands in.
        /// </summary>
        public bool GSTFaTagFieldsCreation(int iFATag, ref string strErrorMsg,int iCompanyId)
        {
            DbCommand m_dbCmd;
            int iCountValue = 0;
            int iMasterTypeId = 0;
            string sqry = string.Empty;

            iMasterTypeId = iFATag;

            if (iMasterTypeId <= 0)
            {
                // The message is set here rather than by a lookup, so the caller sees why no
                // fields were created.
                strErrorMsg = "Select FATag in Preferences";
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }
            int iViewId = GetDefViewId(iMasterTypeId, ref strErrorMsg, iCompanyId);
            
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            sqry = string.Format(@"select iTabId from cCore_MasterTabs With (ReadUncommitted)  where sTabName ='{1}' and iMasterId ={0}", iMasterTypeId, "GST");

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));
            if (iCountValue == 0)
            {
                int iSaveTab = SaveTab(0, iMasterTypeId, "GST", "GST", ref iCountValue
                                            , 0, "", "", "", ref strErrorMsg
                                            , iCompanyId
                                            );

                GSTErrorLogWriting(strErrorMsg);
                if (iSaveTab == 0)
                {
                    return false;
                }
            }
            // Company Name is the first field and is saved without a table, so its table can be
            // looked up and shared by the fields after it.
            AddField objAddField = new AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "Company Name",
                FieldName = "CompanyName",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = 0;
            objAddField.ViewId = iViewId;
            objAddField.TableName = "";

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // Every later field in this method takes its TableId and TableName from this pair.
            IdNamePair p = GetTableNameId("CompanyName", iCountValue, iMasterTypeId, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "GSTIN",
                FieldName = "GSTIN",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 4,
                FieldCaption = "GST Reg Date",
                FieldName = "GSTRegDate",
                DisplayControlId = 5,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "TIN",
                FieldName = "TIN",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // This field uses the same setup as the State Name field in EnableGST: data type 12,
            // display control 4, a link to master 9, and the columns named in MandatoryFields.
            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 12,
                FieldCaption = "State Name",
                FieldName = "StateName",
                DisplayControlId = 4,
                LinkMasterId = 9,
                IsDefault = true,
                MandatoryFields = "iMasterId,sName,sCode"
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            GSTErrorLogWriting(strErrorMsg);
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 6,
                FieldCaption = "LY Gross Turnover",
                FieldName = "LastyearGrossTurnover",
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "PAN",
                FieldName = "PAN",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // DefaultValue alternates a number and a label, giving nine options from 0 "-" to 8
            // "Job-Work".
            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 9,
                FieldCaption = "Type of Tax payers",
                FieldName = "TypeofTaxpayers",
                DisplayControlId = 2,
                DefaultValue = "0,-,1,Normal,2,Compound,3,Casual,4,Non-Res,5,ISD,6,ECom Oper,7,Aggregator,8,Job-Work",
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "Name of the Bank",
                FieldName = "NameoftheBank",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "Branch",
                FieldName = "Branch",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "Account No",
                FieldName = "AccountNo",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // Uses the same option list as the account Business Types field in EnableGST. The
            // number-label pairs match, so a given code has the same label on both masters.
            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 9,
                FieldCaption = "Business Types",
                FieldName = "BusinessTypes",
                DisplayControlId = 2,
                DefaultValue = "0,-,1, B2B,2, B2C,3, EXP,4, IMP",
                IsDefault = true
            };

            objAddField.MasterTypeId = iMasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Adds Shipping Address1, Shipping Address2, City and State Name to the GST tab of
        /// whichever master type is passed in, creating the tab first when needed. Shipping
        /// Address1 is saved first, and the other three go into its table.
        /// </summary>
        public bool GSTFieldCreationShippingAddress(int MasterTypeId, ref string strErrorMsg,int iCompanyId)
        {
            int iViewId = GetDefViewId(MasterTypeId, ref strErrorMsg, iCompanyId);
            
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            DbCommand m_dbCmd;
            int iCountValue = 0;
            // The tab lookup and creation below match EnableGST: a missing tab reads as 0 and is
            // then created through SaveTab.
            string sqry = string.Format(@"select iTabId from cCore_MasterTabs With (ReadUncommitted)  where sTabName ='{1}' and iMasterId ={0}", MasterTypeId, "GST");

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));

            if (iCountValue == 0)
            {
                int iSaveTab = SaveTab(0, MasterTypeId, "GST", "GST", ref iCountValue
                                                                            , 0, "", "", "", ref strErrorMsg
                                                                            , iCompanyId
                                                                            );

                GSTErrorLogWriting(strErrorMsg);
                if (iSaveTab == 0)
                {
                    return false;
                }
            }
            DataStructs.AddField objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "Shipping Address1",
                FieldName = "ShippingAddress1",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = MasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = 0;
            objAddField.ViewId = iViewId;
            objAddField.TableName = "";

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            // Finds the table ShippingAddress1 was placed in on this tab. The address, city and
            // state fields that follow reuse it.
            IdNamePair p = GetTableNameId("ShippingAddress1", iCountValue, MasterTypeId, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "Shipping Address2",
                FieldName = "ShippingAddress2",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = MasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "City",
                FieldName = "City",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = MasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            objAddField = new DataStructs.AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 12,
                FieldCaption = "State Name",
                FieldName = "StateName",
                DisplayControlId = 4,
                LinkMasterId = 9,
                IsDefault = true,
                MandatoryFields = "iMasterId,sName,sCode"
            };

            objAddField.MasterTypeId = MasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = p.ID;
            objAddField.ViewId = iViewId;
            objAddField.TableName = p.Name;

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a single eTIN field to the GST tab of the given master, creating the tab first when
        /// needed. Since there is only one field, no table lookup follows, and the field is saved
        /// with no table.
        /// </summary>
        public bool GSTFieldCreationECom(int MasterTypeId, ref string strErrorMsg,int iCompanyId)
        {
            int iViewId = GetDefViewId(MasterTypeId, ref strErrorMsg, iCompanyId);
            
            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }

            DbCommand m_dbCmd;
            int iCountValue = 0;

            string sqry = string.Format(@"select iTabId from cCore_MasterTabs With (ReadUncommitted)  where sTabName ='{1}' and iMasterId ={0}", MasterTypeId, "GST");

            m_dbCmd = m_db.GetSqlStringCommand(sqry);
            iCountValue = Convert.ToInt32(m_db.ExecuteScalar(m_dbCmd));

            if (iCountValue == 0)
            {
                int iSaveTab = SaveTab(0, MasterTypeId, "GST", "GST", ref iCountValue
                                                                            , 0, "", "", "", ref strErrorMsg
                                                                            , iCompanyId
                                                                            );

                GSTErrorLogWriting(strErrorMsg);
                if (iSaveTab == 0)
                {
                    return false;
                }
            }
            AddField objAddField = new AddField();
            objAddField.FieldsDetails = new Fields
            {
                DataTypeId = 0,
                FieldCaption = "eTIN",
                FieldName = "eTIN",
                MaxSize = 60,
                DisplayControlId = 0,
                IsDefault = true
            };

            objAddField.MasterTypeId = MasterTypeId;
            objAddField.TabId = iCountValue;
            objAddField.TableId = 0;
            objAddField.ViewId = iViewId;
            objAddField.TableName = "";

            SaveExtraField(objAddField, ref strErrorMsg, iCompanyId);

            if (strErrorMsg.Length > 0)
            {
                GSTErrorLogWriting(strErrorMsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the id of the master's default view (bDefault = 1). It returns 0 when there is
        /// no such view, the value is null, or the query throws; only the exception case sets
        /// strErrorMsg, to the full exception text.
        /// </summary>
        public int GetDefViewId(int iMasterTypeId, ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
               // m_db is only created when it is still null. Once set, later calls reuse it even
               // when they pass a different iCompanyId.
               m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            DbCommand m_dbCmd = null;
            int iDefViewId = 0;
            try
            {
                string sqry = string.Format(@"select iViewId  from cCore_MasterView  With (ReadUncommitted) where iMasterId={0} and bDefault =1", iMasterTypeId);

                object objViewId = new object();
                m_dbCmd = m_db.GetSqlStringCommand(sqry);
                objViewId = m_db.ExecuteScalar(m_dbCmd);
                // ExecuteScalar gives null when no row matches and DBNull when the column is null,
                // and both map to 0. If several default views exist, the first row read is used.
                iDefViewId = (objViewId != DBNull.Value && objViewId != null) ? Convert.ToInt32(objViewId) : 0;
                return iDefViewId;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
        }

        /// <summary>
        /// Returns the id and name of a table on the given tab, found through a field name within
        /// the master. It returns null when no row matches, and also when the query throws, in
        /// which case strErrorMsg holds the exception text.
        /// </summary>
        public IdNamePair GetTableNameId(string OtherFieldName, int iTabId, int iMasterTypeId, ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            DbCommand m_dbCmd = null;
            IdNamePair objTable    =   null;            

            try
            {
                // Fields are joined to tabs by master id, not by table. So the rows are the tables
                // of the given tab, provided the master has a field with this name; the tab and
                // master ids are formatted into the text, and the field name is a parameter.
                string sqry = string.Format(@"select cCore_MasterTables.iTableId,sTableName  from cCore_MasterTables  WITH (READUNCOMMITTED) 
                join cCore_MasterTabs   WITH (READUNCOMMITTED) on cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                join vmuCore_MasterFields   WITH (READUNCOMMITTED) on vmuCore_MasterFields.iMasterId = cCore_MasterTabs.iMasterId
                where sFieldName = @sFieldName and vmuCore_MasterFields.iMasterId = {0} and cCore_MasterTables.iTabId = {1}", iMasterTypeId, iTabId);                

                object obj = new object();
                m_dbCmd = m_db.GetSqlStringCommand(sqry);
                m_db.AddInParameter(m_dbCmd, "@sFieldName", DbType.String, OtherFieldName ?? string.Empty);
                using (IDataReader dataReader = (IDataReader)(m_db.ExecuteReader(m_dbCmd)))
                {
                    // Each row read replaces objTable, so when several rows match, the pair
                    // returned is the last one read.
                    while (dataReader.Read())
                    {
                        objTable = new IdNamePair()
                        { 
                            ID   = Convert.ToInt32(dataReader["iTableId"]),
                            Name = dataReader["sTableName"].ToString()
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers check strErrorMsg before using the result, so the null returned here is
                // not used on this path.
                strErrorMsg = ex.ToString();
                return null;
            }
            return objTable;
        }

        /// <summary>
        /// Returns the iTableId of a field with this name in the given master, from the first row
        /// ExecuteScalar reads. It returns 0 when no row matches, the value is null, or the query
        /// throws, and only the throw sets strErrorMsg.
        /// </summary>
        public int GetTableId(string OtherFieldName, int iMasterTypeId, ref string strErrorMsg, int iCompanyId)
        {

            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            DbCommand m_dbCmd = null;
            int iTableId = 0;


            try
            {
                string sqry = string.Format(@"select iTableId  from vmuCore_MasterFields With (ReadUncommitted)  where iMasterId ={0} and sFieldName=@sFieldName", iMasterTypeId);

                object objTableId = new object();
                m_dbCmd = m_db.GetSqlStringCommand(sqry);
                m_db.AddInParameter(m_dbCmd, "@sFieldName", DbType.String, OtherFieldName ?? string.Empty);
                objTableId = m_db.ExecuteScalar(m_dbCmd);
                iTableId = (objTableId != DBNull.Value && objTableId != null) ? Convert.ToInt32(objTableId) : 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            return iTableId;


        }

        /// <summary>
        /// Returns the id of a field with this name, looking only at fields whose table is the
        /// master's main table (bMainTable = 1). A field with the same name in any other table of
        /// the master is ignored.
        /// </summary>
        public int GetFieldId(string OtherFieldName, int iMasterTypeId, ref string strErrorMsg, int iCompanyId)
        {

            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            DbCommand m_dbCmd = null;
            int iFieldId = 0;


            try
            {
                string sqry = string.Format(@"select iFieldId from vmuCore_MasterFields  WITH (READUNCOMMITTED) 
join cCore_MasterTables   WITH (READUNCOMMITTED) on cCore_MasterTables.iTableId = vmuCore_MasterFields.iTableId and cCore_MasterTables.bMainTable = 1  where iMasterId = {0} and sFieldName = @sFieldName  ", iMasterTypeId);

                object objFieldId = new object();
                m_dbCmd = m_db.GetSqlStringCommand(sqry);
                m_db.AddInParameter(m_dbCmd, "@sFieldName", DbType.String, OtherFieldName ?? string.Empty);
                objFieldId = m_db.ExecuteScalar(m_dbCmd);
                // Missing rows and null values both give 0. A thrown exception also gives 0, but
                // in that case strErrorMsg is set to tell it apart.
                iFieldId = (objFieldId != DBNull.Value && objFieldId != null) ? Convert.ToInt32(objFieldId) : 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
                return 0;
            }
            return iFieldId;
        }
        #endregion

    }
}
