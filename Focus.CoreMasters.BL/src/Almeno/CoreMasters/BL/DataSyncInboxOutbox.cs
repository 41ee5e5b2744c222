/*
 * Supports inter-company data sync by reading and maintaining per-year inter-company setting rows,
 * loading the mapping between two companies' accounts, products, tags and voucher types, and
 * reading voucher details and inbox/outbox transaction rows. It also adjusts the signs of a
 * debit/credit amount pair when a voucher of one type is posted as another. Each data method gets
 * the company database from DatabaseFactory and builds SQL whose table names carry the year id
 * from FConvert.GetYearId. The save and delete methods end by calling GetInterCompanySettings, so
 * the caller gets the table as it now stands. Failures usually come back as a null result, with
 * iErrorNo set to -1 and the exception message where those ref parameters exist.
 * GetVoucherDetails, GetAllTransactions and GetSentTransactions overwrite the shared objDB field.
 */
using System;

using System.Collections.Generic;
using System.Linq;


using System.Data;
using Focus.CoreMasters.DataStructs;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Common;
using System.ServiceModel;
using Focus.Security.BL;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;

namespace Focus.CoreMasters.BL
{
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        /// <summary>
        /// Keeps the high byte of a voucher type, which is its group; for example 0x0E02 &amp;
        /// 0xFF00 gives 0x0E00, the journal group.
        /// </summary>
        private const int VoucherGroupMask = 0xFF00;
        private const int JournalGroup = 0x0E00;
        /// <summary>
        /// Full voucher type values inside the journal group; the journal branch below compares
        /// them exactly, without the mask.
        /// </summary>
        private const int JournalCreditNote = 0x0E02;
        private const int JournalDebitNote = 0x0E03;
        private const int PurchaseGroup = 0x0F00;
        private const int SalesGroup = 0x1000;
        private const int CreditMemoGroup = 0x1200;
        private const int SalesCreditNoteGroup = 0x1300;
        private const int DebitMemoGroup = 0x1400;
        private const int CreditNoteGroup = 0x1700;
        private const int DebitNoteGroup = 0x1C00;

        #region function defination

        /// <summary>
        /// Adjusts the signs or order of the two entries in Amounts, which the code treats as a
        /// debit/credit pair, based on the source voucher group and the target voucher type. The
        /// result is returned through the ref Amounts array. Any exception is caught and discarded,
        /// so the caller sees Amounts in whatever state it had reached. Amounts needs at least two
        /// entries in the purchase, sales and journal branches.
        /// </summary>
        void FillDbCrAcountsForPosting(int iSrcVoucherType, int iTargetVoucherType, ref int iCode, ref int iBook, ref decimal[] Amounts, ref TransBody objMapTransBody, ref List<TransBody> lstMapTransBody)
        {
            try
            {
                #region Modified

                // Only the source type is masked here; most inner switches compare the target type
                // unmasked, so they match only when the target equals a group value exactly.
                int iSrcType = iSrcVoucherType & VoucherGroupMask;

                switch (iSrcType)
                {
                    // A credit memo posted as a sales credit note gets its pair reversed. For two
                    // entries this is a swap: {100, -100} becomes {-100, 100}. Reverse().ToArray()
                    // creates a new array, which is why Amounts has to be passed by ref.
                    case CreditMemoGroup:
                        switch (iTargetVoucherType)
                        {
                            case JournalGroup:
                            case SalesGroup:
                                break;
                            case SalesCreditNoteGroup:
                                Amounts = Amounts.AsEnumerable().Reverse().ToArray();
                                break;
                            default:
                                break;
                        }
                        break;
                    // Mirror of the case above: a sales credit note posted as a credit memo gets
                    // its pair swapped. Journal, purchase and debit memo targets keep the amounts
                    // as they are.
                    case SalesCreditNoteGroup:
                        switch (iTargetVoucherType)
                        {
                            case JournalGroup:
                            case PurchaseGroup:
                            case DebitMemoGroup:
                                break;
                            case CreditMemoGroup:
                                Amounts = Amounts.AsEnumerable().Reverse().ToArray();
                                break;
                            default:
                                break;
                        }
                        break;
                    // For debit memos, credit notes and debit notes, every target branch breaks
                    // without changing Amounts.
                    case DebitMemoGroup:
                        switch (iTargetVoucherType)
                        {
                            case CreditMemoGroup:
                            case SalesCreditNoteGroup:
                                break;
                            default:
                                break;
                        }
                        break;
                    case CreditNoteGroup:
                        switch (iTargetVoucherType)
                        {
                            case DebitNoteGroup:
                                break;
                            default:
                                break;
                        }
                        break;
                    case DebitNoteGroup:
                        switch (iTargetVoucherType)
                        {
                            case CreditNoteGroup:
                                break;
                            default:
                                break;
                        }
                        break;
                    // Here the target is masked, so any purchase-group or sales-group subtype
                    // matches. The sign of Amounts[0] is discarded, and only its magnitude sets
                    // both entries.
                    case PurchaseGroup:
                        switch (iTargetVoucherType & VoucherGroupMask)
                        {
                            case PurchaseGroup:
                                // Purchase target: the pair becomes positive first, then negative.
                                // For example, Amounts[0] = -250 gives {250, -250}, whatever
                                // Amounts[1] was.
                                decimal iTmpDb = Math.Abs(Amounts[0]);
                                Amounts[0] = iTmpDb;
                                Amounts[1] = -1 * iTmpDb;
                                break;
                            case SalesGroup:
                                // Sales target: the pair becomes negative first, then positive.
                                // For example, Amounts[0] = 250 gives {-250, 250}.
                                decimal iTmpCr = Math.Abs(Amounts[0]);
                                Amounts[0] = -1 * iTmpCr;
                                Amounts[1] = iTmpCr;
                                break;
                            default:
                                break;
                        }
                        break;
                    // Uses the same rules as the purchase source. The signs depend only on the
                    // target group, not on whether the source was purchase or sales.
                    case SalesGroup:
                        switch (iTargetVoucherType & VoucherGroupMask)
                        {
                            case PurchaseGroup:
                                decimal iTmpDb = Math.Abs(Amounts[0]);
                                Amounts[0] = iTmpDb;
                                Amounts[1] = -1 * iTmpDb;
                                break;
                            case SalesGroup:
                                decimal iTmpCr = Math.Abs(Amounts[0]);
                                Amounts[0] = -1 * iTmpCr;
                                Amounts[1] = iTmpCr;
                                break;
                            default:
                                break;
                        }
                        break;
                    // Inside the journal group the switch uses the full source type. Both amounts
                    // are negated only when a journal credit note is posted as a journal debit
                    // note or the reverse. For example, {100, -100} becomes {-100, 100}.
                    case JournalGroup:
                        switch (iSrcVoucherType)
                        {
                            case JournalCreditNote:
                                if (iTargetVoucherType == JournalDebitNote)
                                {
                                    Amounts[0] = -1 * Amounts[0];
                                    Amounts[1] = -1 * Amounts[1];
                                }
                                break;
                            case JournalDebitNote:
                                if (iTargetVoucherType == JournalCreditNote)
                                {
                                    Amounts[0] = -1 * Amounts[0];
                                    Amounts[1] = -1 * Amounts[1];
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }
        
        //Intercomp Settings

        List<IdNamePair> GetFAInvTagsFromPreferences(int iCompanyId, ref string strErrorMsg) 
        {
            try
            {
                // Reads from the given company's database. The query returns the master types that
                // preference category 0 points to through field ids 0 and 1.
                Database objDB1 = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                IDataReader oReader = null;
                // The ReadUncommitted hint reads the preference table without waiting on locks
                // held by other sessions. The list can hold zero, one or two rows, depending on
                // how many of the two preference fields match a master definition.
                string strSQL = string.Format(@"select iMasterTypeId, sMasterName, P.iFieldId from cCore_MasterDef  M
                inner join cCore_PreferenceVal_0 P With (ReadUncommitted)   on P.iValue = M.iMasterTypeId 
                where P.iCategory=0 and P.iFieldId in (0,1) --0-Accounting -1-Inventory");
                oReader = objDB1.ExecuteReader(CommandType.Text, strSQL);
                List<IdNamePair> temp = new List<IdNamePair>();

                while (oReader.Read())
                {
                    // Tag carries the preference field id (0 or 1), so callers can tell which of
                    // the two preference entries produced each master type.
                    temp.Add(new IdNamePair { ID = Convert.ToInt32(oReader["iMasterTypeId"]), Name = Convert.ToString(oReader["sMasterName"]), Tag= Convert.ToInt32(oReader["iFieldId"]) });
                }
                oReader.Close();
                return temp;
            }
            catch (Exception Ex)
            {
                // On failure the method returns null with the message. On success strErrorMsg is
                // left as the caller passed it.
                strErrorMsg = Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the mapping from iFromCompanyId's masters and voucher types to those of
        /// iToCompanyId. All reads run against the target company's database. The method first
        /// looks up the map id, then reads four result sets from one batch.
        /// </summary>
        IOMappingData GetMappingDetails(int iFromCompanyId, int iToCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            Database objDB1 = DatabaseFactory.DatabaseWrapper.GetDatabase(iToCompanyId);
            DbConnection connection = null;
            DbCommand cmd = null;
            IDataReader sqlReader = null;

            // Stays 0 if the lookup finds no row, because ExecuteScalar then returns null and
            // Convert.ToInt32(null) is 0.
            int iMapId = 0;

            IOMappingData objMapingData = new IOMappingData();


            #region CommandText

            // Location is fixed at 0, so only the company-level mapping is found, never a
            // location-specific one.
            string strSQLGetMapId = string.Format(@"select iMapId from mCore_Mapping where iMapCompanyId = {0} 
            and iLocationId ={1} ", iFromCompanyId, 0);


            connection = objDB1.CreateConnection();
            connection.Open();
            cmd = objDB1.GetSqlStringCommand(strSQLGetMapId);
            iMapId = Convert.ToInt32(objDB1.ExecuteScalar(cmd));
            connection.Close();


            // With no mapping the method returns null and leaves iErrorNo and strErrorMsg
            // untouched, unlike the failure path below, which sets -1.
            if (iMapId <= 0)
                return null;

            // The four SELECTs must stay in this order, because the reads below consume them one
            // after another with NextResult. The results are account mappings (master type 1),
            // product mappings (master type 2), voucher mappings, and all master mappings. Voucher
            // tables carry the target company's year id.
            string strSQL = string.Format(@"
            select md.iCurrentMasterId, md.iMappedMasterId from mCore_MasterMappingDetails md inner join
            mCore_MasterMapping mm on mm.iMasterMappingId= md.iMasterMappingId where mm.iCurrentMasterTypeId=1 and mm.iMapId={0} 

            select md.iCurrentMasterId, md.iMappedMasterId from mCore_MasterMappingDetails md inner join
            mCore_MasterMapping mm on mm.iMasterMappingId= md.iMasterMappingId where mm.iCurrentMasterTypeId=2 and mm.iMapId={0}

            select vm.iVoucherMappingId, iCurrentVoucherTypeId, iMappedVoucherTypeId, isnull(iCurrentFieldId,0) iCurrentFieldId, isnull(iMappedFieldId,0) iMappedFieldId, isnull(bConfirmBeforePosting,0) bConfirmBeforePosting
            from mCore_VoucherMapping_{1}  vm left join 
            mCore_VoucherMappingDetails_{1} vd on vm.iVoucherMappingId = vd.iVoucherMappingId where iMapId = {0}

            --select iCurrentVoucherTypeId, iMappedVoucherTypeId from mCore_VoucherMapping_{1} where iMapId={0}

            select mm.iCurrentMasterTypeId,mm.iMappedMasterTypeId,md.iCurrentMasterId, md.iMappedMasterId
            from mCore_MasterMappingDetails md inner join
            mCore_MasterMapping mm on mm.iMasterMappingId= md.iMasterMappingId where mm.iMapId={0}",
                    iMapId, FConvert.GetYearId(iToCompanyId));
            #endregion

            try
            {
                connection = objDB1.CreateConnection();
                connection.Open();
                cmd = objDB1.GetSqlStringCommand(strSQL);
                sqlReader = objDB1.ExecuteReader(cmd);

                List<AccProdMapping> lstAccMaping = new List<AccProdMapping>();

                // First result set: account master pairs. The array is assigned only when at least
                // one row exists, so otherwise objAccountMapping keeps its default.
                while (sqlReader.Read())
                {
                    AccProdMapping objAccProdMapping = new AccProdMapping();
                    objAccProdMapping.CurrentMasterId = Convert.ToInt32(sqlReader["iCurrentMasterId"].ToString());
                    objAccProdMapping.MappedMasterId = Convert.ToInt32(sqlReader["iMappedMasterId"].ToString());
                    lstAccMaping.Add(objAccProdMapping);
                }

                if (lstAccMaping.Count > 0)
                    objMapingData.objAccountMapping = lstAccMaping.ToArray();

                // Moves to the product mapping set. objProductMapping is always assigned, even as
                // an empty array.
                sqlReader.NextResult();

                List<AccProdMapping> lstProdMaping = new List<AccProdMapping>();

                while (sqlReader.Read())
                {
                    AccProdMapping objAccProdMapping = new AccProdMapping();
                    objAccProdMapping.CurrentMasterId = Convert.ToInt32(sqlReader["iCurrentMasterId"].ToString());
                    objAccProdMapping.MappedMasterId = Convert.ToInt32(sqlReader["iMappedMasterId"].ToString());
                    lstProdMaping.Add(objAccProdMapping);
                }

                objMapingData.objProductMapping = lstProdMaping.ToArray();

                sqlReader.NextResult();

                
                List<DocumentTypeMapping> lstVchMaping = new List<DocumentTypeMapping>();

                // The left join to the detail table gives one row per field mapping, so a voucher
                // type pair repeats once for each mapped field. A voucher mapping with no details
                // still yields one row, with both field ids 0 through isnull.
                while (sqlReader.Read())
                {
                    DocumentTypeMapping objVoucherMapping = new DocumentTypeMapping();
                    objVoucherMapping.CurrDocTypeId = Convert.ToInt32(sqlReader["iCurrentVoucherTypeId"].ToString());
                    objVoucherMapping.MapDocTypeId = Convert.ToInt32(sqlReader["iMappedVoucherTypeId"].ToString());
                    objVoucherMapping.CurrDocId = Convert.ToInt32(sqlReader["iCurrentFieldId"].ToString());
                    objVoucherMapping.MapDocId = Convert.ToInt32(sqlReader["iMappedFieldId"].ToString());
                    objVoucherMapping.IsConfirmBeforePosting = Convert.ToBoolean(sqlReader["bConfirmBeforePosting"]);
                    lstVchMaping.Add(objVoucherMapping);
                }

                // Like the account mappings, objVoucherMapping is assigned only when rows were
                // read.
                if (lstVchMaping.Count > 0)
                    objMapingData.objVoucherMapping = lstVchMaping.ToArray();

                // The last set reuses DocumentTypeMapping for master mappings of every type. The
                // type ids go into the DocType fields and the master ids into the Doc fields.
                // objTagsMapping is always assigned.
                sqlReader.NextResult();
                List<DocumentTypeMapping> lstTagsMaping = new List<DocumentTypeMapping>();
                while (sqlReader.Read())
                {
                    DocumentTypeMapping objVoucherMapping = new DocumentTypeMapping();
                    objVoucherMapping.CurrDocTypeId = Convert.ToInt32(sqlReader["iCurrentMasterTypeId"].ToString());
                    objVoucherMapping.MapDocTypeId = Convert.ToInt32(sqlReader["iMappedMasterTypeId"].ToString());
                    objVoucherMapping.CurrDocId = Convert.ToInt32(sqlReader["iCurrentMasterId"].ToString());
                    objVoucherMapping.MapDocId = Convert.ToInt32(sqlReader["iMappedMasterId"].ToString());
                    lstTagsMaping.Add(objVoucherMapping);
                }

                objMapingData.objTagsMapping = lstTagsMaping.ToArray();


                iErrorNo = 0;
                return objMapingData;
            }
            catch (Exception Ex)
            {
                iErrorNo = -1;
                strErrorMsg = Ex.Message;
                return null;
            }
            finally
            {
                // The reader is closed before the connection. By this point the connection has
                // always been created, because it was reassigned before the try block.
                if (sqlReader != null)
                    sqlReader.Close();

                if (connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }
        
        /// <summary>
        /// Returns one VoucherDetails per body row of the given header, from the company's
        /// current-year tables. Rows with no inventory line get product 0 through the left join and
        /// isnull; null tags become 0.
        /// </summary>
        List<VoucherDetails> GetVoucherDetails(int iCompanyId, int iHeaderId)
        {
            List<VoucherDetails> lstVoucherDetails = new List<VoucherDetails>();
            // Overwrites the shared objDB field, which other methods in this class also assign
            // before use.
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection connection = null;
            IDataReader objReader = null;
            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                string strSql = string.Format(@"
                select h.iVoucherType, d.iCode, d.iBookNo, ISNULL(d.iInvTag,0) iInvTag,
                ISNULL(d.iFaTag,0) iFaTag, isnull(i.iProduct,0) iProduct
                from tCore_Header_{0} h inner join
                tCore_Data_{0} d on d.iHeaderId = h.iHeaderId left join
                tCore_Indta_{0} i on d.iBodyId = i.iBodyId where h.iHeaderId = {1}", Common.DataStructs.FConvert.GetYearId(iCompanyId), iHeaderId);
                objReader = objDB.ExecuteReader(CommandType.Text, strSql);
                VoucherDetails objVDetails = null;
                // An unknown header id gives an empty list. Any exception, including a failed
                // conversion, gives null, with no error detail.
                while (objReader.Read())
                {
                    objVDetails = new VoucherDetails();
                    objVDetails.VoucherTypeId = Convert.ToInt32(objReader["iVoucherType"]);
                    objVDetails.ProductId = Convert.ToInt32(objReader["iProduct"]);
                    objVDetails.InvTag = Convert.ToInt32(objReader["iInvTag"]);
                    objVDetails.FATag = Convert.ToInt32(objReader["iFaTag"]);
                    objVDetails.Code = Convert.ToInt32(objReader["iCode"]);
                    objVDetails.BookNo = Convert.ToInt32(objReader["iBookNo"]);

                    lstVoucherDetails.Add(objVDetails);
                }

                objReader.Close();
                return lstVoucherDetails;
            }
            catch(Exception)
            {
                return null;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }

        #endregion
        #region  Inter Company Setting DB functions
        /// <summary>
        /// Inserts each setting whose exact combination of voucher type, account, product,
        /// inventory tag, FA tag and destination company is not already in the year table. Existing
        /// combinations are skipped silently. The method never updates existing rows and ignores
        /// InterCompanySettingId.
        /// </summary>
        public List<InterCompanySettings> SaveInterCompanySettings_old(int iCompanyId, List<InterCompanySettings> lstInterCompanySettings, ref int iErrorNo, ref string strErrorMsg)
        {
            string strSql;
            DbConnection connection = null;
            Database objDB1 = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                using (connection = objDB1.CreateConnection())
                {
                    connection.Open();

                    // Each setting runs as its own statement, so if one fails, the rows inserted
                    // before it stay in place and the method returns null.
                    for (int i = 0; i < lstInterCompanySettings.Count; i++)
                    {
                        strSql = string.Format(@"
                        if not exists(select * from mCore_InterCompanySetting_{6} where iVoucherType={0} and 
                        iAccount={1} and iProduct={2} and iInvTag ={3} and iFATag ={4} and iDestinationCompId ={5})
                        begin
                            insert into mCore_InterCompanySetting_{6} (iVoucherType,iAccount,iProduct,iInvTag,
                            iFATag,iDestinationCompId) values({0}, {1}, {2}, {3}, {4}, {5})
                        end ", lstInterCompanySettings[i].VoucherTypeId, lstInterCompanySettings[i].AccountId, lstInterCompanySettings[i].ProductId,
                         lstInterCompanySettings[i].InvTag, lstInterCompanySettings[i].FATag, lstInterCompanySettings[i].CompanyId, Common.DataStructs.FConvert.GetYearId(iCompanyId));

                        objDB1.ExecuteNonQuery(CommandType.Text, strSql);
                    }

                    connection.Close();
                }
                iErrorNo = 0;
                strErrorMsg = "";
                // Returns the freshly read table. GetInterCompanySettings resets iErrorNo and
                // strErrorMsg itself, so its result decides what the caller sees. An empty input
                // list still returns the current table.
                return GetInterCompanySettings(iCompanyId, ref iErrorNo, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Saves a list of settings, using InterCompanySettingId to choose the statement. An id of
        /// 0 or less means an insert guarded against an identical six-column row. A positive id
        /// means an update of that row by id.
        /// </summary>
        public List<InterCompanySettings> SaveInterCompanySettings(int iCompanyId, List<InterCompanySettings> lstInterCompanySettings, ref int iErrorNo, ref string strErrorMsg)
        {
            string strSql;
            DbConnection connection = null;
            Database objDB1 = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                using (connection = objDB1.CreateConnection())
                {
                    connection.Open();
                    strSql = string.Empty;

                    for (int i = 0; i < lstInterCompanySettings.Count; i++)
                    {
                        strSql = string.Empty;
                        // In the insert, placeholder {6} is the year id. In the update below, {6}
                        // is the row id and the year id moves to {7}; changing either argument
                        // list means renumbering to match.
                        if (lstInterCompanySettings[i].InterCompanySettingId <= 0)
                        {
                            strSql = string.Format(@"
                            if not exists(select * from mCore_InterCompanySetting_{6} where iVoucherType={0} and 
                            iAccount={1} and iProduct={2} and iInvTag ={3} and iFATag ={4} and iDestinationCompId ={5})
                            begin
                                insert into mCore_InterCompanySetting_{6} (iVoucherType,iAccount,iProduct,iInvTag,
                                iFATag,iDestinationCompId) values({0}, {1}, {2}, {3}, {4}, {5})
                            end ", lstInterCompanySettings[i].VoucherTypeId, lstInterCompanySettings[i].AccountId, lstInterCompanySettings[i].ProductId,
                             lstInterCompanySettings[i].InvTag, lstInterCompanySettings[i].FATag, lstInterCompanySettings[i].CompanyId, Common.DataStructs.FConvert.GetYearId(iCompanyId));
                        }
                        else
                        {
                            // The update does no duplicate check, so it can produce a combination
                            // that another row already holds. An id that matches no row updates
                            // nothing and raises no error.
                            strSql = string.Format(@"
                            update mCore_InterCompanySetting_{7} set iVoucherType={0},iAccount={1} ,iProduct={2}, iInvTag ={3},
                            iFATag ={4}, iDestinationCompId ={5} where iInterCompanySettingId = {6}
                            ", lstInterCompanySettings[i].VoucherTypeId, lstInterCompanySettings[i].AccountId, lstInterCompanySettings[i].ProductId,
                             lstInterCompanySettings[i].InvTag, lstInterCompanySettings[i].FATag, lstInterCompanySettings[i].CompanyId, lstInterCompanySettings[i].InterCompanySettingId, Common.DataStructs.FConvert.GetYearId(iCompanyId));
                        }
                        objDB1.ExecuteNonQuery(CommandType.Text, strSql);
                    }

                    connection.Close();
                }
                iErrorNo = 0;
                strErrorMsg = "";
                // After all statements have run, the method returns the whole table as
                // GetInterCompanySettings reads it, with that call's error state.
                return GetInterCompanySettings(iCompanyId, ref iErrorNo, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads every inter-company setting row for the company's current year. Success sets
        /// iErrorNo to 0 and clears the message. Any failure, such as a null column that
        /// Convert.ToInt32 rejects, returns null with -1.
        /// </summary>
        public List<InterCompanySettings> GetInterCompanySettings(int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            DbConnection connection = null;
            Database objDB1 = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            List<InterCompanySettings> lstInterCompanySettings = new List<InterCompanySettings>();

            try
            {
                using (connection = objDB1.CreateConnection())
                {
                    connection.Open();

                    string strSql = string.Format(@"select *  from mCore_InterCompanySetting_{0}", Common.DataStructs.FConvert.GetYearId(iCompanyId));

                    IDataReader objReader = objDB1.ExecuteReader(CommandType.Text, strSql);

                    while (objReader.Read())
                    {
                        InterCompanySettings icsetting = new InterCompanySettings();
                        icsetting.AccountId = Convert.ToInt32(objReader["iAccount"]);
                        icsetting.CompanyId = Convert.ToInt32(objReader["iDestinationCompId"]);
                        icsetting.FATag = Convert.ToInt32(objReader["iFATag"]);
                        icsetting.InvTag = Convert.ToInt32(objReader["iInvTag"]);
                        icsetting.ProductId = Convert.ToInt32(objReader["iProduct"]);
                        icsetting.VoucherTypeId = Convert.ToInt32(objReader["iVoucherType"]);
                        // The row id is carried back so a later SaveInterCompanySettings call
                        // updates this row instead of inserting a new one.
                        icsetting.InterCompanySettingId= Convert.ToInt32(objReader["iInterCompanySettingId"]);

                        lstInterCompanySettings.Add(icsetting);
                    }
                    objReader.Close();
                    connection.Close();
                }
                iErrorNo = 0;
                strErrorMsg = string.Empty;

                return lstInterCompanySettings;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Deletes inter-company settings and returns what remains. With bIsDeleteAll set, the list
        /// argument is ignored and the whole year table is emptied.
        /// </summary>
        public List<InterCompanySettings> DeleteInterCompanySettings(int iCompanyId, List<InterCompanySettings> lstInterCompanySettings, bool bIsDeleteAll, ref int iErrorNo, ref string strErrorMsg)
        {
            DbConnection connection = null;
            Database objDB1 = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            try
            {
                using (connection = objDB1.CreateConnection())
                {
                    connection.Open();
                    if (bIsDeleteAll)
                    {
                        string strSql = string.Format(@"delete from mCore_InterCompanySetting_{0}", Common.DataStructs.FConvert.GetYearId(iCompanyId));
                        objDB1.ExecuteNonQuery(CommandType.Text, strSql);
                    }
                    else
                    {
                        // Rows are matched on all six setting columns, not on
                        // InterCompanySettingId. One list entry removes every row with that exact
                        // combination.
                        for (int i = 0; i < lstInterCompanySettings.Count; i++)
                        {
                            string strSql = string.Format(@"
                        delete from mCore_InterCompanySetting_{6} where iVoucherType={0} and iAccount={1} and iProduct={2} and
                        iInvTag ={3} and iFATag ={4} and iDestinationCompId ={5}", lstInterCompanySettings[i].VoucherTypeId, 
                        lstInterCompanySettings[i].AccountId, lstInterCompanySettings[i].ProductId, lstInterCompanySettings[i].InvTag, 
                        lstInterCompanySettings[i].FATag, lstInterCompanySettings[i].CompanyId, Common.DataStructs.FConvert.GetYearId(iCompanyId));

                            objDB1.ExecuteNonQuery(CommandType.Text, strSql);
                        }
                    }
                    connection.Close();
                }
                iErrorNo = 0;
                strErrorMsg = "";
                List<InterCompanySettings> temp = new List<InterCompanySettings>();
                temp= GetInterCompanySettings(iCompanyId, ref iErrorNo, ref strErrorMsg);
                // The returned list is never empty on success: after a full delete it holds one
                // entry with every field 0.
                if (temp.Count <= 0)
                {
                    temp.Add(new InterCompanySettings { AccountId = 0, CompanyId = 0, FATag = 0, InvTag = 0, ProductId = 0, VoucherTypeId = 0 });
                }
                return temp;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Lists inbox/outbox entries of every status for the current year. Voucher type and
        /// product names come from the masters, the voucher number from the header, the debit
        /// account from iCode and the credit account from iBookNo. The ref error parameters are not
        /// set on any path, and failure gives null.
        /// </summary>
        public CoreMasters.DataStructs.Transactions[] GetAllTransactions(int iCompanyId, ref int iErrorNo, ref string sErrorMsg)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection connection = null;
            List<CoreMasters.DataStructs.Transactions> originalValue = new List<CoreMasters.DataStructs.Transactions>();
            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                

                // The inner joins drop any entry whose voucher type, header, product, iCode
                // account or iBookNo account is missing, or whose product or account has status 5.
                string strSQL = string.Format(@"select D.InboxOutboxId,D.VoucherType, D.VoucherId,D.VoucherNo,
                D.Date,D.Product, D.Quantity, D.Rate ,D.iCode,D.DebitAccount,
                D.iBookNo,a.sName CreditAccount , D.iStatus  from
                (select iInboxOutboxId InboxOutboxId, v.sName VoucherType, I.iVoucherId VoucherId, h.sVoucherNo VoucherNo,
                I.iDate [Date], p.sName Product, fQuantity Quantity,
                I.mRate Rate ,I.iCode,a.sName DebitAccount,
                I.iBookNo, '' CreditAccount , I.iStatus 
                from tCore_InboxOutbox_{0} I inner join
                cCore_Vouchers_{0} v on v.iVoucherType= I.iVoucherTypeId inner join
                mCore_Product p on p.iMasterId=I.iProductId and p.iStatus <> 5  inner join
                tCore_Header_{0} h on h.iHeaderId= I.iVoucherId inner join 
                mCore_Account a on a.iMasterId=I.iCode and a.iStatus <> 5
                ) D inner join --where I.iStatus=1
                mCore_Account a on a.iMasterId=D.iBookNo and a.iStatus <> 5", Common.DataStructs.FConvert.GetYearId(iCompanyId));


                IDataReader objReader = objDB.ExecuteReader(CommandType.Text, strSQL);

                while (objReader.Read())
                {

                    CoreMasters.DataStructs.Transactions objTran = new CoreMasters.DataStructs.Transactions();
                    objTran.IsChecked = false;
                    objTran.HeaderId = Convert.ToInt32(objReader["VoucherId"]);
                    objTran.VoucherNo = objReader["VoucherNo"].ToString();
                    objTran.VoucherType = objReader["VoucherType"].ToString();
                    // Date is stored and passed on as an integer, not converted to a DateTime.
                    objTran.Date = Convert.ToInt32(objReader["Date"]);
                    objTran.Product = objReader["Product"].ToString();
                    objTran.Quantity = Convert.ToDecimal(objReader["Quantity"]);
                    objTran.Rate = Convert.ToDecimal(objReader["Rate"]);
                    objTran.CreditAccount = objReader["CreditAccount"].ToString();
                    objTran.DebitAccount = objReader["DebitAccount"].ToString();
                    // Every row gets the same literal text for More, and IsChecked starts false.
                    objTran.More = "more..";
                    objTran.Status = Convert.ToInt32(objReader["iStatus"]);
                    originalValue.Add(objTran);

                }

                objReader.Close();
                connection.Close();

                return originalValue.ToArray();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lists only inbox/outbox entries with status 2. The header is left-joined, so an entry
        /// whose header is missing is still returned with an empty voucher number, since
        /// DBNull.ToString() gives an empty string.
        /// </summary>
        public CoreMasters.DataStructs.Transactions[] GetSentTransactions(int iCompanyId)
        {
            objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection connection = null;
            List<CoreMasters.DataStructs.Transactions> originalValue = new List<CoreMasters.DataStructs.Transactions>();
            try
            {
                connection = objDB.CreateConnection();
                connection.Open();

                // Unlike GetAllTransactions, no account table is joined, so both account names
                // come back as empty strings. Entries with a product of status 5 or a missing
                // product are still excluded.
                string strSql = string.Format(@"select iInboxOutboxId InboxOutboxId, v.sName VoucherType,
                I.iVoucherId VoucherId, h.sVoucherNo VoucherNo,I.iDate Date, p.sName Product, fQuantity Quantity,
                I.mRate Rate ,I.iCode,'' DebitAccount,I.iBookNo, '' CreditAccount from tCore_InboxOutbox_{0} I inner join
                cCore_Vouchers_{0} v on v.iVoucherType= I.iVoucherTypeId inner join
                mCore_Product p on p.iMasterId=I.iProductId and p.iStatus <> 5 left join
                tCore_Header_{0} h on h.iHeaderId= I.iVoucherId --inner join
                --mCore_Account a on a.iMasterId=I.iCode or a.iMasterId=I.iBookNo                
                where I.iStatus=2", Common.DataStructs.FConvert.GetYearId(iCompanyId));

                IDataReader objReader = objDB.ExecuteReader(CommandType.Text, strSql);

                while (objReader.Read())
                {
                    CoreMasters.DataStructs.Transactions objTran = new CoreMasters.DataStructs.Transactions();
                    objTran.IsChecked = false;
                    objTran.HeaderId = Convert.ToInt32(objReader["VoucherId"]);
                    objTran.VoucherNo = objReader["VoucherNo"].ToString();
                    objTran.VoucherType = objReader["VoucherType"].ToString();
                    objTran.Date = Convert.ToInt32(objReader["Date"]);
                    objTran.Product = objReader["Product"].ToString();
                    objTran.Quantity = Convert.ToDecimal(objReader["Quantity"]);
                    objTran.Rate = Convert.ToDecimal(objReader["Rate"]);
                    objTran.CreditAccount = objReader["CreditAccount"].ToString();
                    objTran.DebitAccount = objReader["DebitAccount"].ToString();
                    objTran.More = "more..";
                    // Status is not read from the row, so it keeps the Transactions default,
                    // unlike the rows from GetAllTransactions.
                    originalValue.Add(objTran);
                }

                objReader.Close();
                connection.Close();

                return originalValue.ToArray();
            }
            catch
            {
                return null;
            }
        }
    }
}
