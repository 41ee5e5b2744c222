/*
 * Sets up optional modules for one company's database: restaurant point-of-sale fields,
 * manufacturing (MRP) fields, TDS and GST. It also numbers skids and carton RFID tags, and lists
 * voucher fields that can be used in formulas. The wizard methods build arrays of VWVoucherMasters
 * and VWVoucherFields descriptors and pass each one to a new VoucherWiz, which stores them for the
 * company given by the company id. The MRP, TDS and GST wizards finish by updating
 * iModulesImplemented in tCore_Company_Details for the year from FConvert.GetYearId, and only
 * after their earlier steps succeed. Database handles come from DatabaseWrapper.GetDatabase with
 * BackupType.None, and per-company tables are named by appending FConvert.GetSuffix. Most errors
 * come back as a -1 status, an IdNamePair with ID -1, or text in m_sError or m_strCatchException,
 * rather than being thrown.
 */
using System.Text;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;

namespace Focus.TranSettings.BL
{
    public partial class Preference : FBase, IPreference
    {

        /// <summary>
        /// Adds restaurant masters and extra fields to the Sales, SalesOrder and Indent voucher
        /// types of company iComp. Nothing here catches exceptions, so an error from VoucherWiz
        /// goes up to SaveSettingsWizard's caller and any later entries are not tried.
        /// </summary>
        private void SavePosRestaurant(int iComp)
        {
            // Links each of the three voucher types to both the TableArea and TableName masters,
            // giving six pairs. All six are sent in one SaveVoucherMasterTags call.
            VWVoucherMasters[] VoucherMasterTags = {
                new VWVoucherMasters(){VoucherType=(int)EiVouType.Sales ,MasterType=(int)EiMaster.TableArea},
                new VWVoucherMasters(){VoucherType=(int)EiVouType.Sales,MasterType=(int)EiMaster.TableName},
                new VWVoucherMasters(){VoucherType=(int)EiVouType.SalesOrder ,MasterType=(int)EiMaster.TableArea},
                new VWVoucherMasters(){VoucherType=(int)EiVouType.SalesOrder,MasterType=(int)EiMaster.TableName},
                new VWVoucherMasters(){VoucherType=(int)EiVouType.Indent ,MasterType=(int)EiMaster.TableArea},
                new VWVoucherMasters(){VoucherType=(int)EiVouType.Indent,MasterType=(int)EiMaster.TableName},
            };

            // Sales has ten entries, and SalesOrder and Indent have seven each. Only Sales gets
            // iOrderedBy and sRate, and only its iStatus list has the extra "4,Merge" option.
            // Within each voucher type, iFieldOrder counts from 0 separately for entries with
            // bBody false and with bBody true. ComboBox defaults are written as alternating
            // value,caption pairs, so "0,Dine in,1,Take away,2,Home delivery" gives the stored
            // value 0 the caption "Dine in".
            VWVoucherFields[] RestaurantFlds = {
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=false,iFieldOrder=0,
                    bDefault=true,sGroupName="Restaurant",sFieldName="iPax",sCaption="Pax",
                    iDataTypeId=(int)EiColType.Integer,bMandatory=false,sColumnToType= "int"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=false,iFieldOrder=1,
                    bDefault=true,sGroupName="Restaurant",sFieldName="iOrderType",sCaption="Order type",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,Dine in,1,Take away,2,Home delivery"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sComments",sCaption="Kitchen comments",
                    iDataTypeId=(int)EiColType.String,sColumnToType="nvarchar(255)",iMaxSize=255
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="iServePriority",sCaption="Serve priority",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,None,1,Starter,2,Main course,3,Dessert"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=false,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iStatus",sCaption="Status",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,None,1,Bill,2,Settlement,3,Void,4,Merge"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iCommentsImage",sCaption="Comments image",
                    iDataTypeId=(int)EiColType.Image, sColumnToType="image"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=true,iFieldOrder=3,
                    bDefault=true,sGroupName="",sFieldName="iKotStatus",sCaption="KotStatus",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,New,1,Order,2,Prepared,3,Served"
                },
                   new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=false,iFieldOrder=3,
                    bDefault=true,sGroupName="",sFieldName="iOrderedBy",sCaption="Ordered By",
                    iDataTypeId=(int)EiColType.ComboLookUp, sColumnToType="int",
                    iMasterLink = 800, bReadOnly = true, bHidden = false,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Sales,bBody=true,iFieldOrder=4,
                    bDefault=true,sGroupName="",sFieldName="sRate",sCaption="Text Rate",
                    iDataTypeId=(int)EiColType.String, sColumnToType="varchar(60)", sDefaultValue = ""
                },

                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=false,iFieldOrder=0,
                    bDefault=true,sGroupName="Restaurant",sFieldName="iPax",sCaption="Pax",
                    iDataTypeId=(int)EiColType.Integer,bMandatory=false,sColumnToType= "int"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=false,iFieldOrder=1,
                    bDefault=true,sGroupName="Restaurant",sFieldName="iOrderType",sCaption="Order type",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,Dine in,1,Take away,2,Home delivery"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sComments",sCaption="Kitchen comments",
                    iDataTypeId=(int)EiColType.String,sColumnToType="nvarchar(255)",iMaxSize=255
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="iServePriority",sCaption="Serve priority",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,None,1,Starter,2,Main course,3,Dessert"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=false,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iStatus",sCaption="Status",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,None,1,Bill,2,Settlement,3,Void"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iCommentsImage",sCaption="Comments image",
                    iDataTypeId=(int)EiColType.Image, sColumnToType="image"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesOrder ,bBody=true,iFieldOrder=3,
                    bDefault=true,sGroupName="",sFieldName="iKotStatus",sCaption="KotStatus",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,New,1,Order,2,Prepared,3,Served"
                },

                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=false,iFieldOrder=0,
                    bDefault=true,sGroupName="Restaurant",sFieldName="iPax",sCaption="Pax",
                    iDataTypeId=(int)EiColType.Integer,bMandatory=false,sColumnToType= "int"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=false,iFieldOrder=1,
                    bDefault=true,sGroupName="Restaurant",sFieldName="iOrderType",sCaption="Order type",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,Dine in,1,Take away,2,Home delivery"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sComments",sCaption="Kitchen comments",
                    iDataTypeId=(int)EiColType.String,sColumnToType="nvarchar(255)",iMaxSize=255
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="iServePriority",sCaption="Serve priority",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,None,1,Starter,2,Main course,3,Dessert"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=false,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iStatus",sCaption="Status",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,None,1,Bill,2,Settlement,3,Void"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iCommentsImage",sCaption="Comments image",
                    iDataTypeId=(int)EiColType.Image, sColumnToType="image"
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Indent,bBody=true,iFieldOrder=3,
                    bDefault=true,sGroupName="",sFieldName="iKotStatus",sCaption="KotStatus",
                    iDataTypeId=(int)EiColType.ComboBox,sColumnToType="int",sDefaultValue = "0,New,1,Order,2,Prepared,3,Served"
                }
            };
            VoucherWiz voucherWiz = null;

            voucherWiz = new VoucherWiz();

            // The master links are saved before any extra field. The fields then follow one call
            // at a time, in array order.
            voucherWiz.SaveVoucherMasterTags(VoucherMasterTags, iComp);

            for (int i = 0; i < RestaurantFlds.Length; i++)
            {
                voucherWiz.SaveVoucherExtraFields(RestaurantFlds[i], iComp);
            }
        }

        /// <summary>
        /// This method will save POS & Restaurant wizard details
        /// </summary>
        public int SaveSettingsWizard(int iPosStatus, bool bPosRestaurant, int iComp, int iUserId)
        {
            // The status passed in is returned unchanged, and this method does not write it
            // anywhere.
            int iReturnStatus = iPosStatus;
            // SaveRetailSales runs on every call and gets the restaurant flag as well. The
            // restaurant fields below are added only when the flag is true.
            SaveRetailSales(bPosRestaurant, iComp, iUserId);


            if (bPosRestaurant)
            {
                SavePosRestaurant(iComp);
            }



            return iReturnStatus;
        }

        /// <summary>
        /// Adds reference, process and production-order fields to the SalesReturn, Purchase,
        /// Production, MaterialIn and MaterialOut vouchers. It then stores iMRPStatus as the
        /// company's module setting. It returns iMRPStatus on success, or -1 with the message in
        /// m_strCatchException.
        /// </summary>
        public int SaveMRPWizard(int iMRPStatus, int iComp)
        {
            VoucherWiz voucherWiz = null;
            Database dbSQL = null;
            DbCommand dbCom = null;
            string sSql = string.Empty;

            // The connection is fetched outside the try, so an error here is thrown to the caller
            // instead of becoming -1.
            dbSQL = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);

            // Each visible name field is paired with a hidden id field: sProcessName with
            // iProcessId, and sProductionOrderNo with lProductionOrderId. Purchase and MaterialOut
            // also get a WorkCentre ComboLookUp at order 5. Production gets no process fields.
            // Every entry has bBody true.
            VWVoucherFields[] MrpFlds = {
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesReturn,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sRefOrderNo",sCaption="Ref Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesReturn,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="sProcessName",sCaption="Process Name",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.SalesReturn,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iProcessId",sCaption="Process Id",
                    iDataTypeId=(int)EiColType.Integer,sColumnToType="int",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Purchase,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sRefOrderNo",sCaption="Ref Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Purchase,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="sProcessName",sCaption="Process Name",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Purchase,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="iProcessId",sCaption="Process Id",
                    iDataTypeId=(int)EiColType.Integer,sColumnToType="int",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Purchase,bBody=true,iFieldOrder=5,
                    bDefault=true,sGroupName="",sFieldName="WorkCentre",sCaption="Work Centre",
                    iDataTypeId=(int)EiColType.ComboLookUp,sColumnToType="int",iMasterLink = 305,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Production ,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sRefOrderNo",sCaption="Ref Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Production,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="sProductionOrderNo",sCaption="Production Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.Production,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="lProductionOrderId",sCaption="Production Order Id",
                    iDataTypeId=(int)EiColType.BigInt,sColumnToType="bigint",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialIn,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sRefOrderNo",sCaption="Ref Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialIn,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="sProductionOrderNo",sCaption="Production Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialIn,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="lProductionOrderId",sCaption="Production Order Id",
                    iDataTypeId=(int)EiColType.BigInt,sColumnToType="bigint",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialIn,bBody=true,iFieldOrder=3,
                    bDefault=true,sGroupName="",sFieldName="sProcessName",sCaption="Process Name",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialIn,bBody=true,iFieldOrder=4,
                    bDefault=true,sGroupName="",sFieldName="iProcessId",sCaption="Process Id",
                    iDataTypeId=(int)EiColType.Integer,sColumnToType="int",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialOut,bBody=true,iFieldOrder=0,
                    bDefault=true,sGroupName="",sFieldName="sRefOrderNo",sCaption="Ref Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialOut,bBody=true,iFieldOrder=1,
                    bDefault=true,sGroupName="",sFieldName="sProductionOrderNo",sCaption="Production Order No",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialOut,bBody=true,iFieldOrder=2,
                    bDefault=true,sGroupName="",sFieldName="lProductionOrderId",sCaption="Production Order Id",
                    iDataTypeId=(int)EiColType.BigInt,sColumnToType="bigint",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialOut,bBody=true,iFieldOrder=3,
                    bDefault=true,sGroupName="",sFieldName="sProcessName",sCaption="Process Name",
                    iDataTypeId=(int)EiColType.String,sColumnToType="varchar(60)",iMaxSize = 60
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialOut,bBody=true,iFieldOrder=4,
                    bDefault=true,sGroupName="",sFieldName="iProcessId",sCaption="Process Id",
                    iDataTypeId=(int)EiColType.Integer,sColumnToType="int",iMaxSize = 60,bHidden = true,
                },
                new VWVoucherFields
                {
                    iVoucherType=(int)EiVouType.MaterialOut,bBody=true,iFieldOrder=5,
                    bDefault=true,sGroupName="",sFieldName="WorkCentre",sCaption="Work Centre",
                    iDataTypeId=(int)EiColType.ComboLookUp,sColumnToType="int",iMasterLink = 305,
                }
            };

            try
            {
                voucherWiz = new VoucherWiz();
                // The fields are saved before the module status is written. A failure on any field
                // skips the status update.
                for (int i = 0; i < MrpFlds.Length; i++)
                {
                    voucherWiz.SaveVoucherExtraFields(MrpFlds[i], iComp);
                }

                // The whole iModulesImplemented value is replaced by iMRPStatus as given, not
                // combined with the old value. Any other module flags the caller wants to keep
                // must already be in it.
                sSql = string.Format("UPDATE tCore_Company_Details SET iModulesImplemented = {0} WHERE iYearId = {1}",
                    iMRPStatus, Focus.Common.DataStructs.FConvert.GetYearId(iComp));

                dbCom = dbSQL.GetSqlStringCommand(sSql);
                dbSQL.ExecuteNonQuery(dbCom);

            }
            catch (Exception ex)
            {
                // No transaction wraps the loop and the update, so fields saved before an error
                // remain saved when -1 is returned.
                m_strCatchException = ex.Message;
                return -1;
            }
            return iMRPStatus;
        }

        /// <summary>
        /// When IsFromLoad is true, returns one entry per skid master holding its highest skid
        /// number, without the prefix. Otherwise, returns one entry with ID -1 holding the full
        /// number of the most recently inserted skid.
        /// </summary>
        public IdNamePair[] LoadSkidNumber(int iComp, bool IsFromLoad)
        {
            Database DatabaseSql = null;
            string sSql = null;
            DbCommand dbCom = null;
            IDataReader objSqlDataReader = null;

            DatabaseSql = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);
            List<IdNamePair> SkidNo = new List<IdNamePair>();
            try
            {
                if (IsFromLoad)
                {
                    // Strips sPrefix from each sSkidNo to get its numeric tail. Rows are ranked by
                    // master, then by tail length descending, then by tail text descending.
                    // Comparing length first makes longer numbers win before text order is used.
                    // For example, with prefix "SK", the skids SK9 and SK10 give tails "9" and
                    // "10", and "10" ranks first. min(RowId) per master picks that top row, and
                    // the self-join brings back its tail and prefix. Only skids whose iRefMasterId
                    // matches a muWms_Skid row are included.
                    sSql = string.Format(@"Select Main.iRefMasterId, Link.Max [sSkidNo], Link.sPrefix from
                                        (
	                                        Select min(RowId) RowId, iRefMasterId
	                                        from
	                                        (
		                                        select row_number() over (order By iRefMasterId, len(substring(sSkidNo, len(sPrefix)+1, len(sSkidNo)-len(sPrefix))) desc, substring(sSkidNo, len(sPrefix)+1, len(sSkidNo)-len(sPrefix)) desc) RowId, ISNULL(iRefMasterId, 0) iRefMasterId, substring(sSkidNo, len(sPrefix)+1, len(sSkidNo)-len(sPrefix)) Max, sPrefix 
                                                from tCore_Skid{0} a join muWms_Skid b on a.iRefMasterId = b.iMasterId
	                                        ) a group by iRefMasterId
                                        ) Main 
                                        join
                                        (
	                                        select row_number() over (order By iRefMasterId, len(substring(sSkidNo, len(sPrefix)+1, len(sSkidNo)-len(sPrefix))) desc, substring(sSkidNo, len(sPrefix)+1, len(sSkidNo)-len(sPrefix)) desc) RowId, ISNULL(iRefMasterId, 0) iRefMasterId, substring(sSkidNo, len(sPrefix)+1, len(sSkidNo)-len(sPrefix)) Max, sPrefix 
                                            from tCore_Skid{0} a join muWms_Skid b on a.iRefMasterId = b.iMasterId
                                        ) Link 
                                        on Main.RowId=Link.RowId", Focus.Common.DataStructs.FConvert.GetSuffix(iComp));

            
                    dbCom = DatabaseSql.GetSqlStringCommand(sSql);
                    objSqlDataReader = DatabaseSql.ExecuteReader(dbCom);
                    while (objSqlDataReader.Read())
                    {
                        // Each entry is built from the master id, the prefix and the numeric tail,
                        // in that order.
                        SkidNo.Add(new IdNamePair(Convert.ToInt32(objSqlDataReader["iRefMasterId"]),
                            Convert.ToString(objSqlDataReader["sPrefix"]),
                            Convert.ToString(objSqlDataReader["sSkidNo"])));
                    }
                    objSqlDataReader.Close();
                }
                else
                {
                    // The largest iId is taken as the newest skid. If the table is empty,
                    // ExecuteScalar returns null and Convert.ToString turns it into an empty
                    // string.
                    sSql = string.Format("select top 1 sSkidNo from tCore_Skid{0} order by iId desc", Focus.Common.DataStructs.FConvert.GetSuffix(iComp));
                    dbCom = DatabaseSql.GetSqlStringCommand(sSql);
                    SkidNo.Add(new IdNamePair() { ID = -1, Name = Convert.ToString(DatabaseSql.ExecuteScalar(dbCom)) });

                }
            }
            catch (Exception ex)
            {
                // An error is added as one more entry, with ID -1 and the exception message as its
                // name, after any rows already read.
                SkidNo.Add(new IdNamePair() { ID = -1, Name = ex.Message });
            }

            return SkidNo.ToArray();
        }

        /// <summary>
        /// Builds all the needed insert statements through AddToSkidDefinition and runs them as one
        /// batch. The carton id becomes each skid's iRefMasterId. If there is nothing to insert, no
        /// statement runs. Returns 1 on success, or -1 with the message in m_sError.
        /// </summary>
        public int SaveSkidDefinition(int iMaxCount, int iQty, int iCartonId, string sPrefix, int iComp)
        {
            Database DatabaseSql = null;
            string sSql = null;
            int ReturnStatus = 0;

            DatabaseSql = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);
            try
            {
                sSql = AddToSkidDefinition(ReturnStatus, iComp, iQty, iMaxCount, iCartonId, sPrefix);
                if (!string.IsNullOrEmpty(sSql))
                    DatabaseSql.ExecuteNonQuery(CommandType.Text, sSql);

            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Builds insert statements for iQty skid numbers counting up from iMaxCount. For example,
        /// prefix "SK", iMaxCount 5 and iQty 3 give SK5, SK6 and SK7. A number that already exists
        /// for the same master is skipped, not replaced by the next free one, so fewer than iQty
        /// rows may result. Each existence check is its own query, run before the batch executes.
        /// The inserts are appended one after another into a single string, and new skids start
        /// with bUsed 0.
        /// </summary>
        private string AddToSkidDefinition(int count, int iComp, int iQty, int iMaxCount, int iRefMasterId, string sPrefix)
        {
            Database DatabaseSql = null;
            StringBuilder sSql = new StringBuilder();
            List<string> SkidNo = new List<string>();
            List<string> xx = new List<string>();
            DatabaseSql = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);

            string qry = string.Empty;
            string suffix = Focus.Common.DataStructs.FConvert.GetSuffix(iComp);
            int cc = 0;
            for (int i = 0; i < iQty; i++)
            {
                // The post-increment gives cc the current value and then moves iMaxCount on for
                // the next pass.
                cc = iMaxCount++;
                // Single quotes are doubled because the number is placed inside a SQL string
                // literal.
                string sSkidNo = (sPrefix + cc).Replace("'", "''");
                qry = string.Format("select count(*) from tCore_Skid{0} where sSkidNo = '{1}' and iRefMasterId = {2}", suffix, sSkidNo, iRefMasterId);
                if (Convert.ToInt32(DatabaseSql.ExecuteScalar(CommandType.Text, qry)) == 0)
                    sSql = sSql.Append(string.Format("insert into tCore_Skid{0} (sSkidNo,bUsed,iRefMasterId) values ('{1}',{2},{3})", suffix, sSkidNo, 0, iRefMasterId));
            }
            return sSql.ToString();

        }

        /// <summary>
        /// Returns the carton master's sStartingseriesnumber, or an empty string when there is no
        /// row or the value is null. There is no try here, so database errors are thrown to the
        /// caller.
        /// </summary>
        public string LoadCartonRFIDPrefix(int iCartonId, int iComp)
        {
            string sSql = null;
            DbCommand dbCom = null;
            Database DatabaseSql = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);
            sSql = string.Format("select sStartingseriesnumber from vmWms_Carton where iMasterId = {0}", iCartonId);
            dbCom = DatabaseSql.GetSqlStringCommand(sSql);
            return Convert.ToString(DatabaseSql.ExecuteScalar(dbCom));
        }

        /// <summary>
        /// Runs three separate statements in order: it moves the carton's starting series on to the
        /// next number after strCartonNo, deletes the carton's existing RFID rows, and inserts one
        /// new row. On success it returns the row count of the final insert, and on error it
        /// returns -1 with the message in m_sError. No transaction is used, so an error partway
        /// through leaves the earlier statements applied.
        /// </summary>
        public int SaveCartonRFID(int iCartonMaster, string strCartonNo, int iComp)
        {
            int iReturnstatus = 0;
            string sSql;
            string suffix = Focus.Common.DataStructs.FConvert.GetSuffix(iComp);
            Database dbSQL = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);
            try
            {

                StringBuilder sb = new StringBuilder();
                Database DatabaseSql = DatabaseWrapper.GetDatabase(iComp, (int)Focus.Data.ConnectionFactory.BackupType.None);
                // A null result from GetNextNo becomes an empty string before its quotes are
                // doubled for the SQL literal.
                string sNextNo = (Convert.ToString(Focus.Common.DataStructs.FConvert.GetNextNo(strCartonNo)) ?? string.Empty).Replace("'", "''");
                sSql = string.Format("update muWms_Carton set sStartingseriesnumber = '{0}' where iMasterId = {1}", sNextNo, iCartonMaster);
                iReturnstatus = DatabaseSql.ExecuteNonQuery(CommandType.Text, sSql);

                sSql = string.Format("delete from tCore_CartonRFID{0} where iMasterId = {1}", suffix, iCartonMaster);
                iReturnstatus = DatabaseSql.ExecuteNonQuery(CommandType.Text, sSql);

                // The pattern can match an empty string, so Match always succeeds at position 0:
                // leading letters go to Alpha and the digits right after them go to Numeric. For
                // example, "CT0042" gives Alpha "CT" and Numeric "0042". "12AB" gives Numeric
                // "12", and a value starting with any other character gives an empty Numeric. Only
                // digits reach the insert, so there are no quotes to escape.
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");
                System.Text.RegularExpressions.Match match = rx.Match(strCartonNo);

                sSql = string.Format("insert into tCore_CartonRFID{0}(iMasterId,sCartonRFIDNo,bUsed) values({1},'{2}',0)", suffix, iCartonMaster, match.Groups["Numeric"].Value);
                iReturnstatus = DatabaseSql.ExecuteNonQuery(CommandType.Text, sSql);
            }
            catch (Exception ex)
            {
                m_sError = ex.Message;
                iReturnstatus = -1;
            }
            return iReturnstatus;
        }



        /// <summary>
        /// Switches on TDS for the company and stores iVatStatus as its module setting. On success
        /// it returns ID iVatStatus with an empty Name, and on failure ID -1 with the exception
        /// message.
        /// </summary>
        public IdNamePair SaveTDSWizard(int iVatStatus, int iCompId)
        {
            // Removes this company's entries from the shared static VoucherWiz.m_lstAllDocFlds
            // list. After RemoveAt, i-- makes the next pass look again at the index the following
            // item moved into. For example, with IDs [3,3,5] and company 3, both 3s are removed
            // and 5 stays.
            for (int i = 0; i < VoucherWiz.m_lstAllDocFlds.Count; i++)
            {
                if (VoucherWiz.m_lstAllDocFlds[i].ID == iCompId)
                {
                    VoucherWiz.m_lstAllDocFlds.RemoveAt(i--);
                }
            }
            Database DatabaseSql = null;
            DbCommand dbCom = null;
            string sSql = string.Empty;
            string sFlag = "";
            // This pair is returned unchanged when both steps succeed.
            IdNamePair ReturnStatus = new IdNamePair();
            ReturnStatus.ID = iVatStatus;
            ReturnStatus.Name = "";


            if (sFlag.Length == 0)
            {
                DatabaseSql = DatabaseWrapper.GetDatabase(iCompId, (int)Focus.Data.ConnectionFactory.BackupType.None);

                try
                {
                    // An error from enabling TDS is returned with ID -1, and the module flag below
                    // is not written.
                    new Focus.Tds.BL.TdsDBCreation().EnableTDS(iCompId, DatabaseSql);
                }
                catch (Exception ex)
                {

                   string log = ex.Message;
                   ReturnStatus.ID = -1;
                   ReturnStatus.Name = log;
                   return ReturnStatus;
                }

                try
                {
                    // As in the MRP wizard, the column is overwritten with iVatStatus as given,
                    // not combined with its earlier value.
                    sSql = string.Format("UPDATE tCore_Company_Details SET iModulesImplemented = {0} WHERE iYearId = {1}",
                       iVatStatus, Focus.Common.DataStructs.FConvert.GetYearId(iCompId));

                    dbCom = DatabaseSql.GetSqlStringCommand(sSql);
                    DatabaseSql.ExecuteNonQuery(dbCom);

                }
                catch (Exception ex)
                {
                    // If TDS setup succeeds but this update fails, -1 is returned even though TDS
                    // setup has already run.
                    ReturnStatus.ID = -1;
                    ReturnStatus.Name = ex.Message;
                    return ReturnStatus;
                }
                finally
                {
                }
            }
            return ReturnStatus;


        }



        /// <summary>
        /// Switches on GST in two stages, then stores iGSTStatus as the company's module setting.
        /// The return values match SaveTDSWizard.
        /// </summary>
        public IdNamePair SaveGSTWizard(int iGSTStatus, int iCompId)
        {
            // Clears this company's entries from the shared static document-field list. The i--
            // step works as described for SaveTDSWizard.
            for (int i = 0; i < VoucherWiz.m_lstAllDocFlds.Count; i++)
            {
                if (VoucherWiz.m_lstAllDocFlds[i].ID == iCompId)
                {
                    VoucherWiz.m_lstAllDocFlds.RemoveAt(i--);
                }
            }
            Database DatabaseSql = null;
            DbCommand dbCom = null;
            string sSql = string.Empty;
            string sFlag = "";
            IdNamePair ReturnStatus = new IdNamePair();
            ReturnStatus.ID = iGSTStatus;
            ReturnStatus.Name = "";

            DatabaseSql = DatabaseWrapper.GetDatabase(iCompId, (int)Focus.Data.ConnectionFactory.BackupType.None);
            // The first stage runs outside any try, so its exceptions reach the caller. It reports
            // problems by putting text into sFlag, and an empty sFlag means it succeeded.
            new Focus.Masters.BL.MasterCustomization().EnableGST(ref sFlag, iCompId, DatabaseSql);

            if (sFlag.Length == 0)
            {
                // The second stage's type is loaded by its assembly-qualified name at run time and
                // called through dynamic. Type.GetType is told to throw if the type cannot be
                // loaded, so a missing assembly also lands in the catch below.
                try
                {
                    // A failure here is stored in sFlag and returned with ID -1; the module flag is
                    // not written and the stored text is not logged.
                    ((dynamic)Activator.CreateInstance(Type.GetType("DradeVel.BL.GSTDBCreation, DradeVel.BL", true))).EnableGST(iCompId, DatabaseSql);
                }
                catch (Exception ex)
                {

                    sFlag = ex.Message;
                    ReturnStatus.ID = -1;
                    ReturnStatus.Name = sFlag;
                    return ReturnStatus;
                }
                try
                {
                    // Runs only after both stages succeed. The column is overwritten with
                    // iGSTStatus as given.
                    sSql = string.Format("UPDATE tCore_Company_Details SET iModulesImplemented = {0} WHERE iYearId = {1}",
                       iGSTStatus, Focus.Common.DataStructs.FConvert.GetYearId(iCompId));

                    dbCom = DatabaseSql.GetSqlStringCommand(sSql);
                    DatabaseSql.ExecuteNonQuery(dbCom);

                }
                catch (Exception ex)
                {
                    ReturnStatus.ID = -1;
                    ReturnStatus.Name = ex.Message;
                    return ReturnStatus;
                }
                finally
                {
                }
            }
                else
                {
                    // When the first stage fills sFlag, its text is written to EnableGST.txt and
                    // both the second stage and the status update are skipped. The returned pair
                    // still holds ID iGSTStatus and an empty Name.
                    Focus.Common.DataStructs.FConvert.LogFile("EnableGST.txt", sFlag);
                }
            

            return ReturnStatus;
        }


        /// <summary>
        /// Lists the voucher fields a formula can refer to. Each entry holds the field id, its
        /// caption and a two-string Tag of formula token and iAddToNet. For inventory vouchers it
        /// reads the screen fields not in the footer, ordered by iFieldOrder. Other vouchers give
        /// their non-header fields of Integer or Double type, with iAddToNet fixed at 0 and no
        /// ORDER BY.
        /// </summary>
        public IdNamePair[] GetFormulaFields(int iVoucherId, bool IsInventory, int iCompId)
        {
            Database DatabaseSql = null;
            DbCommand dbCom = null;
            IDataReader objSqlDataReader = null;
            string strSql = string.Empty;
            List<IdNamePair> arrSource = new List<IdNamePair>();
            IdNamePair Item = null;
            string sSuffix = Focus.Common.DataStructs.FConvert.GetSuffix(iCompId);
            try
            {
                DatabaseSql = DatabaseWrapper.GetDatabase(iCompId, (int)Focus.Data.ConnectionFactory.BackupType.None);
                if (IsInventory)
                {
                    // The token is "sbo" plus the field order, so a field at order 3 becomes
                    // "sbo3". The other branch uses "lb", giving "lb3".
                    strSql = string.Format(@"SELECT s.iFieldId, c.sCaption, 'sbo'+cast(s.iFieldOrder as varchar)[Formula],iAddToNet FROM cCore_VoucherScreenFields{0} s 
                                                JOIN cCore_Fields c 
                                                ON s.iUniqueId = c.iFieldId
                                                WHERE iVoucherType = {1} AND bFooter = 0 order by s.iFieldOrder", sSuffix, iVoucherId);
                }
                else
                {
                    strSql = string.Format(@"SELECT s.iFieldId, c.sCaption, 'lb'+cast(s.iFieldOrder as varchar)[Formula],0 iAddToNet FROM cCore_VoucherFields{0} s
                                                JOIN cCore_Fields c 
                                                ON s.iUniqueId = c.iFieldId
                                                WHERE iVoucherType = {1}  AND bHeader = 0 AND iDataTypeId in ( {2} , {3} )", sSuffix, iVoucherId, (int)EiColType.Integer, (int)EiColType.Double);
                }

                dbCom = DatabaseSql.GetSqlStringCommand(strSql);
                objSqlDataReader = DatabaseSql.ExecuteReader(dbCom);

                while (objSqlDataReader.Read())
                {
                    Item = new IdNamePair();
                    Item.ID = Convert.ToInt32(objSqlDataReader["iFieldId"]);
                    Item.Name = Convert.ToString(objSqlDataReader["sCaption"]);
                    // Tag[0] holds the formula token and Tag[1] holds iAddToNet as text, for
                    // example "1" or "0".
                    Item.Tag = new string[2];
                    (Item.Tag as string[])[0] = Convert.ToString(objSqlDataReader["Formula"]);
                    (Item.Tag as string[])[1] = Convert.ToString(objSqlDataReader["iAddToNet"]);
                    arrSource.Add(Item);
                }
                objSqlDataReader.Close();
            }
            catch
            {
            }
            // The catch above ignores every error, so a failure returns whatever rows were read
            // before it, or an empty array, with no message.
            return arrSource.ToArray();
        }

        /// <summary>
        /// Reads the whole file at strFilePath as text in blocks of 4096 characters and returns it.
        /// On error it puts the message in strError and returns an empty string. An empty file also
        /// gives an empty string without setting strError, so callers have to check strError to
        /// tell the two apart.
        /// </summary>
        private string ReadXMLByBlock(ref string strError, string strFilePath)
        {
            try
            {
                const int nCharCount = 4096;
                System.Text.StringBuilder sbResult = new System.Text.StringBuilder("");
                using (System.IO.StreamReader sr = new System.IO.StreamReader(strFilePath))
                {
                    char[] srReadBlock = new char[nCharCount];
                    int nBlockReadCount = 0;
                    int nTotalReadCount = 0;
                    do
                    {
                        // ReadBlock keeps reading until the buffer is full or the file ends, so
                        // only the last block is short. A return of 0 ends the loop.
                        nBlockReadCount = sr.ReadBlock(srReadBlock, 0, nCharCount);
                        nTotalReadCount += nBlockReadCount;
                        // Appending only nBlockReadCount characters keeps leftover characters from
                        // the previous, fuller block out of the result.
                        sbResult.Append(srReadBlock, 0, nBlockReadCount);
                    } while (nBlockReadCount > 0);
                }
                return sbResult.ToString();
            }
            catch (Exception e)
            {
                strError = e.Message;
            }
            return "";
        }

    }
}
