/*
 * Configures company iComp for point-of-sale or restaurant use by building its voucher definitions
 * in memory and then writing them out in one pass. Two master extra fields go through
 * MasterCustomization first and share one by-ref suffix. The second of them links to the outlet
 * master id, which is read from the company's preferences through the Database object opened for
 * iComp. The method then fills fixed-size arrays of voucher master tags, voucher extra fields and
 * account definitions. Inside the try it flags voucher types with two UPDATE statements, saves the
 * tags in one VoucherWiz call and the fields one at a time, and ORs the module bit into the
 * company details. The connection opened before the try is closed in the finally block, and any
 * exception inside the try becomes a return code instead of a throw.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;

namespace Focus.TranSettings.BL
{
    public partial class Preference:FBase,IPreference
    {
        /// <summary>
        /// Sets up the retail or restaurant point-of-sale module for company iComp. It creates
        /// master extra fields, voucher master tags and voucher extra fields, flags the retail
        /// vouchers for posting, and ORs the module bit into the company details. It returns
        /// PreferenceReturnType.Success, or CatchExceptionFromPreference with the message kept in
        /// m_strCatchException.
        /// </summary>
        private int SaveRetailSales(bool bPosRestaurant, int iComp, int iUserId)
        {
            // Stays null until the try block creates it, and one instance then serves both the tag
            // save and every per-field save.
            VoucherWiz BLVoucherWiz = null;
            string strQuery = string.Empty;
            // Loop index for the voucher field save loop; the same variable is reset to 0 for the
            // account loop that follows it.
            int i = 0;
            // Resolved once per call for company iComp. GetPrefValue and all three UPDATE
            // statements run through this same Database object.
            Database dbObj = null;
            // Reassigned for each SQL statement, so at any point it holds only the most recent
            // command.
            DbCommand dbcommand = null;
            // Declared before the try so the finally block can reach it to close it.
            DbConnection sqlConnection = null;
            // Holds each UPDATE text in turn: the bUpdateFA statement first, then
            // bDetailedPosting, then the company module update.
            string strSql = string.Empty;
            string strSuffix = "";
            // This is the per-company table suffix. It is passed to GetPrefValue so the preference
            // is read from this company's tables.
            string strCompanySuffix = FConvert.GetSuffix(iComp);
            // One MasterCustomization instance serves both CreateExtraField calls. Both calls run
            // before the try block, so an exception from either reaches the caller directly
            // instead of becoming CatchExceptionFromPreference.
            MasterCustomization Objcustomize = new MasterCustomization();
            // First of the two master extra fields. It is created before the database connection
            // is opened, so it needs no preference value.
            ExtraField objField = new ExtraField();
            // MasterTypeId, DataTypeId and DisplayControlId are given as plain integers rather
            // than enum values, so changing one of them changes the master, data type or control
            // the field gets, with no enum name to check against.
            objField.MasterTypeId = 2;
            objField.FieldCaption = "Raise Production order on POS sale";
            objField.FieldName = "bRaiseProdOrderOnSale";
            // TabCaption places the field on a tab by its caption text, Replenishment here; the
            // second field below goes on General.
            objField.TabCaption = "Replenishment";
            objField.DataTypeId = 2;
            objField.DisplayControlId = 9;
            // strSuffix is passed by ref and the same variable is reused by the second
            // CreateExtraField call below, so whatever the first call leaves in it carries over.
            Objcustomize.CreateExtraField(objField, ref strSuffix, iComp);            
           
            // Obtained after the first CreateExtraField call. GetPrefValue below needs this
            // object, so it must exist before the outlet master id is read.
            dbObj = DatabaseWrapper.GetDatabase(iComp, -1, false);
            // This connection comes from the same Database object and is the one closed in the
            // finally block at the end of the method.
            sqlConnection = dbObj.CreateConnection();
            // Open runs outside the try, so a failure here propagates to the caller and is not
            // turned into a return code.
            sqlConnection.Open();
            // The outlet master id is read before the Outlet field is built because the field
            // links to that master through LinkMasterId.
            int iOutletMasterId = GetPrefValue(strCompanySuffix, 0, (int)Constants.ePreference.iOutletMasterId, dbObj);
            // A fresh ExtraField is created rather than reusing the first instance, so no property
            // of the Replenishment field carries over into the Outlet field.
            objField = new ExtraField();
            // This field belongs to the Account master, set through the MasterType enum, while the
            // first field used a raw MasterTypeId.
            objField.MasterTypeId = (int)MasterType.Account;
            objField.FieldCaption = "Outlet";
            objField.FieldName = "Outlet";
            objField.TabCaption = "General";
            // DataTypeId and DisplayControlId differ from the first field's values. Of the two
            // master extra fields, only this one is given a LinkMasterId.
            objField.DataTypeId = 12;
            objField.DisplayControlId = 4;
            // If the preference holds no outlet master, this link gets whatever GetPrefValue
            // returned for the missing value.
            objField.LinkMasterId = iOutletMasterId;
            // Second CreateExtraField call. It is still outside the try, so an exception from it
            // reaches the caller directly.
            Objcustomize.CreateExtraField(objField, ref strSuffix, iComp);

            // The array length must equal the number of entries assigned below. Any slot left
            // unassigned stays null and is still handed to SaveVoucherMasterTags.
            VWVoucherMasters[] objVWVoucherMaster = new VWVoucherMasters[18];

            // Each tag pairs a voucher type with a value cast to int and stored in MasterType,
            // taken either from MasterSectionCategory or from the MasterType enum.
            // PreOrderCollectionReceipt gets four tags, at indexes 0 to 3.
            objVWVoucherMaster[0] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt, MasterType = (int)Constants.MasterSectionCategory.Account_To_Name };
            // Custom_field_from_name and Account_From_Name are the two categories that every
            // voucher type in this array receives. Account_To_Name appears only at indexes 0, 4
            // and 8, for PreOrderCollectionReceipt, PreOrder and RetailReplacementSale.
            objVWVoucherMaster[1] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt, MasterType = (int)Constants.MasterSectionCategory.Account_From_Name };
            objVWVoucherMaster[2] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt, MasterType = (int)Constants.MasterSectionCategory.Custom_field_from_name };
            // This is the only tag placed in the footer. The others keep the default Position of
            // VWVoucherMasters.
            objVWVoucherMaster[3] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt, MasterType = (int)MasterType.Account, Position = (byte)Constants.ePosition.Footer };
            // PreOrder repeats the four-tag pattern of PreOrderCollectionReceipt at indexes 4 to
            // 7, but its Account tag at index 7 keeps the default Position.
            objVWVoucherMaster[4] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrder, MasterType = (int)Constants.MasterSectionCategory.Account_To_Name };
            objVWVoucherMaster[5] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrder, MasterType = (int)Constants.MasterSectionCategory.Account_From_Name };
            objVWVoucherMaster[6] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrder, MasterType = (int)Constants.MasterSectionCategory.Custom_field_from_name };
            // Account master tags appear for three voucher types only: PreOrderCollectionReceipt
            // at index 3, PreOrder at index 7 and RestaurantOrder at index 17.
            objVWVoucherMaster[7] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.PreOrder, MasterType = (int)MasterType.Account };
            // RetailReplacementSale gets three tags, at indexes 8 to 10. It has both account name
            // categories but no Account master tag.
            objVWVoucherMaster[8] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailReplacementSale, MasterType = (int)Constants.MasterSectionCategory.Account_To_Name };
            objVWVoucherMaster[9] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailReplacementSale, MasterType = (int)Constants.MasterSectionCategory.Account_From_Name };
            objVWVoucherMaster[10] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailReplacementSale, MasterType = (int)Constants.MasterSectionCategory.Custom_field_from_name };
            // RetailSale gets two tags, at indexes 11 and 12. It has Account_From_Name but no
            // Account_To_Name.
            objVWVoucherMaster[11] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailSale, MasterType = (int)Constants.MasterSectionCategory.Account_From_Name };
            objVWVoucherMaster[12] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailSale, MasterType = (int)Constants.MasterSectionCategory.Custom_field_from_name };
            // RetailReturn also gets two tags, at indexes 13 and 14, listed with the custom field
            // first. The array order differs from RetailSale's, but the pair of categories is the
            // same.
            objVWVoucherMaster[13] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailReturn, MasterType = (int)Constants.MasterSectionCategory.Custom_field_from_name };
            objVWVoucherMaster[14] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RetailReturn, MasterType = (int)Constants.MasterSectionCategory.Account_From_Name };
            // RestaurantOrder closes the list with three tags, at indexes 15 to 17. The counts 4 +
            // 4 + 3 + 2 + 2 + 3 add up to 18, which matches the array length.
            objVWVoucherMaster[15] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RestaurantOrder, MasterType = (int)Constants.MasterSectionCategory.Custom_field_from_name };
            objVWVoucherMaster[16] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RestaurantOrder, MasterType = (int)Constants.MasterSectionCategory.Account_From_Name };
            objVWVoucherMaster[17] = new VWVoucherMasters() { VoucherType = (int)Constants.Vouchertype.RestaurantOrder, MasterType = (int)MasterType.Account };
            
            // The array length must equal the number of entries assigned below (0 to 106). The
            // save loop walks the full Length, so an unassigned slot would pass null to
            // SaveVoucherExtraFields.
            VWVoucherFields[] objVoucherFields = new VWVoucherFields[107];
            //PreOrderCollectionReceipt
            objVoucherFields[0] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt,
                bBody = false,
                iFieldOrder = (short)0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "sPreOrderBillReferenceNo",
                sCaption = "PreOrder bill reference number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60
            };


            // A Grid field shows sExternalDisplayMember from sExternalTableName and stores
            // sExternalValueMember, here the shift id, in the int column.
            objVoucherFields[1] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt,
                bBody = false,
                iFieldOrder = (short)1,
                bDefault = true,
                sGroupName = "",
                sFieldName = "iShift",
                sCaption = "Shift",
                iDataTypeId = (byte)ControlDataType.Grid,
                sExternalTableName = "mCal_ShiftHeader",
                sExternalDisplayMember = "sShiftName",
                sExternalValueMember = "iShiftId",
                sColumnToType = "int",
                iMaxSize = 60,                
                bReadOnly = true
            };

            // iFieldOrder restarts at 0 for body fields (bBody = true), so header and body keep
            // separate orders within one voucher type.
            objVoucherFields[2] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt,
                bBody = true,
                iFieldOrder = (short)0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "iProductType",
                sCaption = "Product type",
                iDataTypeId = (byte)ControlDataType.DropDown,
                sColumnToType = "int",
                iMaxSize = 60,
                sDefaultValue = "0,Normal,1,Item exchange,2,Spoilage,3,Complimentary"
            };

            // Second body field for this voucher type, at order 1 after iProductType. It sets no
            // iMaxSize, so its int column is the only size given.
            objVoucherFields[3] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt,
                bBody = true,
                iFieldOrder = (short)1,
                bDefault = true,
                sGroupName = "",
                sFieldName = "iSetQty",
                sCaption = "Set Qty",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
            };

            // This field has no bDefault, unlike the entries above, so it keeps whatever default
            // VWVoucherFields gives it.
            objVoucherFields[4] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt,
                bBody = false,
                iFieldOrder = (short)2,
                sGroupName = "",
                sFieldName = "iCreatedBy",
                sCaption = "Created by",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)MasterType.Account,
                bReadOnly =true
            };

            // Like iCreatedBy, this header field links to the Account master, is read-only and
            // sets no bDefault. Header orders for PreOrderCollectionReceipt run 0, 1, 2 and 3
            // across indexes 0, 1, 4 and 5, because indexes 2 and 3 are body fields.
            objVoucherFields[5] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrderCollectionReceipt,
                bBody = false,
                iFieldOrder = (short)3,
                sGroupName = "",
                sFieldName = "iSettledBy",
                sCaption = "Settled by",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)MasterType.Account,
                bReadOnly = true
            };



            //PreOrderSales
            objVoucherFields[6] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)0,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iOrderDate",
                sCaption = "Order date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            // Date fields throughout are stored in int columns, not SQL date columns.
            objVoucherFields[7] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)1,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iOrderOutlet",
                sCaption = "Order outlet",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)Constants.MasterType.Account,
                iMaxSize = 60,
            };

            // The status values 1 to 5 are what gets saved. Code reading iStatus compares against
            // these numbers, so renumbering them changes the meaning of stored vouchers.
            objVoucherFields[8] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)2,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iStatus",
                sCaption = "Status",
                iDataTypeId = (byte)ControlDataType.DropDown,
                sDefaultValue = "1,New,2,Deposit,3,Final payment,4,Collected,5,Cancelled",
                iMaxSize = 60,
                sColumnToType = "int"
            };

            // Second date field in the Pre order details group. For PreOrder header fields the
            // order equals the array index minus 6, so index 9 gives order 3.
            objVoucherFields[9] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)3,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iCollectionDate",
                sCaption = "Collection date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            // The collection, order, pre payment and final payment outlets link to Account through
            // Constants.MasterType. The other Master fields in this method use the MasterType enum
            // directly.
            objVoucherFields[10] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)4,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iCollectionOutlet",
                sCaption = "Collection outlet",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)Constants.MasterType.Account,
                iMaxSize = 60,
            };

            // decimal(18,7) allows 18 digits in total with 7 after the decimal point, so the
            // whole-number part can have at most 11 digits, up to 99,999,999,999.
            objVoucherFields[11] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)5,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "fDeposit",
                sCaption = "Deposit",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Third of the four outlet links on PreOrder. The order, collection, pre payment and
            // final payment outlets sit at orders 1, 4, 6 and 7.
            objVoucherFields[12] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)6,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iPrePaymentOutlet",
                sCaption = "Pre payment outlet",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)Constants.MasterType.Account,
                iMaxSize = 60,
            };

            // Final payment outlet, at order 7 and index 13, right after the pre payment outlet at
            // order 6.
            objVoucherFields[13] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)7,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "iFinalPaymentOutlet",
                sCaption = "Final payment outlet",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)Constants.MasterType.Account,
                iMaxSize = 60,
            };

            // sCollectedBy is free text in a varchar(60). On the collection receipt, iCreatedBy
            // and iSettledBy instead link to the Account master.
            objVoucherFields[14] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)8,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "sCollectedBy",
                sCaption = "Collected by",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Contact number is stored as varchar text, so leading zeros and symbols in the value
            // are kept as entered.
            objVoucherFields[15] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)9,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "sContactNumber",
                sCaption = "Contact number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // sRemarks here is a 60-character varchar header field. RetailReturn defines its own
            // sRemarks as a body field in nvarchar(60).
            objVoucherFields[16] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)10,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "sRemarks",
                sCaption = "Remarks",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Bool fields map to bit columns, which hold 0 or 1. This field and
            // bApplyCollDatePrice at order 12 are the only Bool fields on PreOrder.
            objVoucherFields[17] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)11,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "bApplyCollDateScheme",
                sCaption = "Apply scheme to collection date",
                iDataTypeId = (byte)ControlDataType.Bool,
                sColumnToType = "bit",
                iMaxSize = 60,
            };

            // Paired with the scheme flag above. The two are separate columns, so either one can
            // be set without the other.
            objVoucherFields[18] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)12,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "bApplyCollDatePrice",
                sCaption = "Apply collection date price",
                iDataTypeId = (byte)ControlDataType.Bool,
                sColumnToType = "bit",
                iMaxSize = 60,
            };

            // No iMaxSize is set here, so the nvarchar(2000) column width is the only length
            // given.
            objVoucherFields[19] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)13,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "sSchemesApplied",
                sCaption = "Schemes applied",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "nvarchar(2000)",
                
            };
            // sNonMemberName uses nvarchar(200), the only 200-wide column in this method, and sets
            // no iMaxSize. It is the last PreOrder header field, at order 14 and index 20.
            objVoucherFields[20] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = false,
                iFieldOrder = (short)14,
                bDefault = true,
                sGroupName = "Pre order details",
                sFieldName = "sNonMemberName",
                sCaption = "Non member name",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "nvarchar(200)",

            };

            // iSetQty is also defined for PreOrderCollectionReceipt. Each definition is saved per
            // voucher type, so both are needed.
            objVoucherFields[21] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.PreOrder,
                bBody = true,
                iFieldOrder = (short)0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "iSetQty",
                sCaption = "Set Qty",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
            };

            //RetailReplacementSale
            objVoucherFields[22] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailReplacementSale,
                bBody = false,
                iFieldOrder = (short)0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "sBillReferenceNo",
                sCaption = "Bill refernece number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            //RetailSales
            objVoucherFields[23] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = true,
                iFieldOrder = (short)0,
                bDefault = true,
                sFieldName = "iPaymentType",
                sCaption = "Payment type",
                iDataTypeId = (byte)ControlDataType.DropDown,
                sColumnToType = "int",
                iMaxSize = 60,
                sDefaultValue = "1,Cash,2,Credit card,3,Debit card,4,Cheque,5,Coupons,6,Credit note,7,Points redemption,8,Discount voucher,9,Cash return,10,Credit sale,11,Credit card charges,12,Debit card charges",
                bHidden=false
            };
            // RetailSale header fields start here at order 0. The body field iPaymentType above
            // also uses order 0, because body and header orders are counted separately.
            objVoucherFields[24] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)0,
                bDefault = true,
                sGroupName = "",
                sFieldName = "sBillReferenceNo",
                sCaption = "Bill reference number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // iFieldOrder runs from 0 upward across all RetailSale header fields regardless of
            // sGroupName. The groups only label the fields, and the order value is global within
            // the header.
            objVoucherFields[25] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)1,
                bDefault = true,
                sGroupName = "Cash",
                sFieldName = "fCashPaid",
                sCaption = "Cash paid",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Second field of the Cash group, at order 2. The Cash group resumes at orders 62 and
            // 63 with fChange and fCashRoundOff, so a group's fields need not be next to each
            // other in the order.
            objVoucherFields[26] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)2,
                bDefault = true,
                sGroupName = "Cash",
                sFieldName = "fCashSchemeDiscount",
                sCaption = "Scheme discount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // The Credit card group begins at order 3, runs through order 9, and gains
            // iCrBankAccountId later at order 64.
            objVoucherFields[27] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)3,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "sCrCardName",
                sCaption = "Card name",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Card number is kept as varchar(60) text, so a value longer than 60 characters does
            // not fit the column.
            objVoucherFields[28] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)4,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "sCrCardNumber",
                sCaption = "Card number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };
            
            // Card type links to the CreditCardType master. The Debit card group's iDrCardType at
            // index 36 links to the same master.
            objVoucherFields[29] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)5,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "iCrCardType",
                sCaption = "Card type",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)MasterType.CreditCardType,
                iMaxSize = 60,
            };

            // Card amount, at order 6. Since index 24 has order 0, every RetailSale header order
            // equals its index minus 24; here 30 − 24 = 6.
            objVoucherFields[30] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)6,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "fCrCardAmount",
                sCaption = "Card amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // fCrCardCharges is a separate column from fCrCardAmount, so card charges are kept
            // apart from the card amount.
            objVoucherFields[31] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)7,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "fCrCardCharges",
                sCaption = "Card charges",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Each of the five payment groups (cash, credit card, debit card, cheque and gift
            // voucher) has its own scheme discount column; this one is fCrSchemeDiscount.
            objVoucherFields[32] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)8,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "fCrSchemeDiscount",
                sCaption = "Scheme discount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // The count fields (card, note, points) are hidden, so they carry values the screen
            // does not show.
            objVoucherFields[33] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)9,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "iCreditCardCount",
                sCaption = "Credit card count",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                bHidden = true,
                iMaxSize = 60,
            };

            // The Debit card group mirrors the Credit card group with a Dr prefix. It runs from
            // order 10 to 16 and again at order 65.
            objVoucherFields[34] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)10,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "sDrCardName",
                sCaption = "Card name",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // This field's caption matches the credit card one, so only sGroupName and sFieldName
            // tell the two apart.
            objVoucherFields[35] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)11,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "sDrCardNumber",
                sCaption = "Card number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };
            
            // Same CreditCardType master link as iCrCardType. The two fields differ only in field
            // name, group and order.
            objVoucherFields[36] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)12,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "iDrCardType",
                sCaption = "Card type",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMasterLink = (int)MasterType.CreditCardType,
                iMaxSize = 60,
            };

            // Debit card amount, at order 13 (37 − 24).
            objVoucherFields[37] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)13,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "fDrCardAmount",
                sCaption = "Card amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Debit card scheme discount, at order 14.
            objVoucherFields[38] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)14,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "fDrSchemeDiscount",
                sCaption = "Scheme discount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // iDebitCardCount is hidden like the credit card count. It sits at order 15, inside
            // the Debit card group's range of 10 to 16.
            objVoucherFields[39] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)15,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "iDebitCardCount",
                sCaption = "Debit card count",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                iMaxSize = 60,
                bHidden = true,
            };

            // Debit card charges come last in their group at order 16, after the hidden count.
            // Credit card charges at order 7 come before that group's count at order 9.
            objVoucherFields[40] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)16,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "fDrCardCharges",
                sCaption = "Debit card charges",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // The Cheque group spans orders 17 to 21, at indexes 41 to 45.
            objVoucherFields[41] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)17,
                bDefault = true,
                sGroupName = "Cheque",
                sFieldName = "sChequeNumber",
                sCaption = "Cheque number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Cheque value, in decimal(18,7). Its caption is just Value, the same caption used by
            // fGVValue, fCrValue and fDVValue in other groups.
            objVoucherFields[42] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)18,
                bDefault = true,
                sGroupName = "Cheque",
                sFieldName = "fChqValue",
                sCaption = "Value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };
            
            // Bank links to the Bank master. This is the only iMasterLink to Bank in the method.
            objVoucherFields[43] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)19,
                bDefault = true,
                sGroupName = "Cheque",
                sFieldName = "iBank",
                sCaption = "Bank",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMaxSize = 60,
                iMasterLink = (int)MasterType.Bank,
            };

            // Cheque date uses a Date control over an int column, like the other date fields here.
            objVoucherFields[44] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)20,
                bDefault = true,
                sGroupName = "Cheque",
                sFieldName = "iChequeDate",
                sCaption = "Date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            // Cheque scheme discount at order 21 (45 − 24) ends the Cheque group.
            objVoucherFields[45] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)21,
                bDefault = true,
                sGroupName = "Cheque",
                sFieldName = "fChqSchemeDiscount",
                sCaption = "Scheme discount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // The Gift voucher group runs from order 22 to 29 and resumes at order 66 with
            // iGVAccountId.
            objVoucherFields[46] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)22,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "sGVNumber",
                sCaption = "Number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Gift voucher number and name are both free text, so here a gift voucher is
            // identified by strings rather than by a master link.
            objVoucherFields[47] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)23,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "sGVName",
                sCaption = "Name",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // fGVValue is captioned Value while fGVTotalValue at order 25 is captioned Total GV
            // value. Both are decimal(18,7).
            objVoucherFields[48] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)24,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "fGVValue",
                sCaption = "Value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            objVoucherFields[49] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)25,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "fGVTotalValue",
                sCaption = "Total GV value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Gift voucher expiry date, stored as int like the credit note's issue and expiry
            // dates at orders 31 and 32.
            objVoucherFields[50] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)26,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "iGVExpiryDate",
                sCaption = "Expiry date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };
            
            // Gift voucher scheme discount, the last of the five per-payment scheme discount
            // columns.
            objVoucherFields[51] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)27,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "fGVSchemeDiscount",
                sCaption = "Scheme discount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // bGVInternal is a bit column. bDVInternal at order 50 is the matching flag in the
            // Discount voucher group.
            objVoucherFields[52] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)28,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "bGVInternal",
                sCaption = "Gift voucher internal",
                iDataTypeId = (byte)ControlDataType.Bool,
                sColumnToType = "bit",
                iMaxSize = 60,
            };

            // iGVCount sets no bHidden, unlike the credit card, debit card, credit note and member
            // points counts, so it takes the VWVoucherFields default.
            objVoucherFields[53] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)29,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "iGVCount",
                sCaption = "Gift voucher count",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            // The Credit note group spans orders 30 to 34, at indexes 54 to 58.
            objVoucherFields[54] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)30,
                bDefault = true,
                sGroupName = "Credit note",
                sFieldName = "sCrNumber",
                sCaption = "Number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Issue date at order 31; the expiry date follows at order 32.
            objVoucherFields[55] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)31,
                bDefault = true,
                sGroupName = "Credit note",
                sFieldName = "iCrIssueDate",
                sCaption = "Issue date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            objVoucherFields[56] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)32,
                bDefault = true,
                sGroupName = "Credit note",
                sFieldName = "iCrExpiryDate",
                sCaption = "Expiry date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            // Credit note value, at order 33.
            objVoucherFields[57] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)33,
                bDefault = true,
                sGroupName = "Credit note",
                sFieldName = "fCrValue",
                sCaption = "Value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Credit note count, hidden, at order 34 (58 − 24).
            objVoucherFields[58] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)34,
                bDefault = true,
                sGroupName = "Credit note",
                sFieldName = "iCreditNoteCount",
                sCaption = "Credit note count",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                iMaxSize = 60,
                bHidden = true,
            };

            // Member name links to the Member master and is stored in an int column, not as text.
            objVoucherFields[59] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)35,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "iMemberName",
                sCaption = "Member name",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMaxSize = 60,
                iMasterLink = (int)MasterType.Member
            };

            // Points redeemed is decimal(18,7), so fractional points can be stored.
            objVoucherFields[60] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)36,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "fPointsRedempted",
                sCaption = "Points redeemed",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Point value sits between points redeemed and total value. These three form the first
            // block of the Member points group, at orders 36 to 38.
            objVoucherFields[61] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)37,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "fPointValue",
                sCaption = "Point value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            objVoucherFields[62] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)38,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "fTotalValue",
                sCaption = "Total value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // Hidden member points count, at order 39.
            objVoucherFields[63] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)39,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "iMemberPointsCount",
                sCaption = "Member points count",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                bHidden = true,
                iMaxSize = 60,
            };

            // The points totals follow the count, at orders 40 and 41.
            objVoucherFields[64] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)40,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "fTotalPointsRedempted",
                sCaption = "Total points redeemed",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            objVoucherFields[65] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)41,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "fTotalPointsValue",
                sCaption = "Total points value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
            };

            // RetailSale's shift field repeats the PreOrderCollectionReceipt definition: same
            // lookup table, same display and value members, read-only, int column. It belongs to
            // no group and sits at order 42.
            objVoucherFields[66] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)42,
                bDefault = true,
                sGroupName = "",
                sFieldName = "iShift",
                sCaption = "Shift",
                iDataTypeId = (byte)ControlDataType.Grid,
                sExternalTableName = "mCal_ShiftHeader",
                sExternalDisplayMember = "sShiftName",
                sExternalValueMember = "iShiftId",
                sColumnToType = "int",
                iMaxSize = 60,
                bReadOnly = true
            };

            // The discount voucher fields are read-only with Formula.None, so they hold values
            // that are not typed in or calculated on the form.
            objVoucherFields[67] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)43,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "iDVDefId",
                sCaption = "Name",
                iDataTypeId = (byte)ControlDataType.Grid,
                sColumnToType = "int",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                sExternalDisplayMember = "sName",
                sExternalTableName = "mPos_DiscountVoucherDefinition",
                sExternalValueMember = "iMasterId",
                bHidden=false
            };

            // DV code shows sCode from mPos_DiscountVoucherRegistration and stores its iId. The
            // Name field above stores iMasterId from the definition table instead.
            objVoucherFields[68] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)44,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "iDVRegId",
                sCaption = "DV code",
                iDataTypeId = (byte)ControlDataType.Grid,
                sColumnToType = "int",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                sExternalDisplayMember = "sCode",
                sExternalTableName = "mPos_DiscountVoucherRegistration",
                sExternalValueMember = "iId",
                bHidden = false
            };

            // The discount voucher number is text and read-only, like the rest of its group.
            objVoucherFields[69] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)45,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "sDVNumber",
                sCaption = "Number",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // Number of coupons, as an int at order 46.
            objVoucherFields[70] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)46,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "iNoOfCoupons",
                sCaption = "No of coupons",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // Discount voucher value and total value sit at orders 47 and 48, both in
            // decimal(18,7).
            objVoucherFields[71] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)47,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "fDVValue",
                sCaption = "Value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            objVoucherFields[72] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)48,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "fDVTotValue",
                sCaption = "Total value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // Discount voucher expiry date, at order 49.
            objVoucherFields[73] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)49,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "iDVExpiryDate",
                sCaption = "DV expiry date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // Two bit flags follow, internal and redeemable, at orders 50 and 51.
            objVoucherFields[74] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)50,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "bDVInternal",
                sCaption = "DV internal",
                iDataTypeId = (byte)ControlDataType.Bool,
                sColumnToType = "bit",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            objVoucherFields[75] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)51,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "bDVRedeemable",
                sCaption = "Redeemable",
                iDataTypeId = (byte)ControlDataType.Bool,
                sColumnToType = "bit",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // Total redeemed value, at order 52.
            objVoucherFields[76] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)52,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "fDVTotRedeemedValue",
                sCaption = "Total redeemed value",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // iDVCount sets bHidden to false, unlike the hidden counts in the card, credit note
            // and member points groups.
            objVoucherFields[77] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)53,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "iDVCount",
                sCaption = "DV count",
                iDataTypeId = (byte)ControlDataType.Integer,
                sColumnToType = "int",
                iMaxSize = 60,
                bReadOnly = true,
                FormulaBehaviour = Formula.None,
                bHidden = false
            };

            // fAccumulatedPoints returns to the Member points group at order 54, after the
            // Discount voucher block, and sets no iMaxSize.
            objVoucherFields[78] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)54,
                bDefault = true,
                sGroupName = "Member points",
                sFieldName = "fAccumulatedPoints",
                sCaption = "Accumulated points",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bHidden = false
            };

            // Disc approved by shows sLoginName from mSec_Users and stores iUserId, so the saved
            // value is a user id.
            objVoucherFields[79] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)55,
                bDefault = true,
                sGroupName = "Other details",
                sFieldName = "iDiscApprdBy",
                sCaption = "Disc approved by",
                iDataTypeId = (byte)ControlDataType.Grid,
                sExternalTableName = "mSec_Users",
                sExternalDisplayMember = "sLoginName",
                sExternalValueMember = "iUserId",
                sColumnToType = "int",
                bHidden = false
            };

            // In RetailSale, the fields at orders 56 to 60 use a d prefix on decimal(18,7)
            // columns, where the other decimal fields use f.
            objVoucherFields[80] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)56,
                bDefault = true,
                sGroupName = "Other details",
                sFieldName = "dActDiscAllwd",
                sCaption = "Actual disc allowed",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bHidden = false
            };

            // Additional discount given, at order 57, is stored separately from the actual
            // discount allowed above it.
            objVoucherFields[81] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)57,
                bDefault = true,
                sGroupName = "Other details",
                sFieldName = "dAddlDiscGiven",
                sCaption = "Additional disc given",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bHidden = false
            };

            // The Return group spans orders 58 to 60. RestaurantOrder repeats these three fields
            // as read-only at its orders 3 to 5.
            objVoucherFields[82] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)58,
                bDefault = true,
                sGroupName = "Return",
                sFieldName = "dExchGain",
                sCaption = "Exchange gain",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bHidden = false
            };

            objVoucherFields[83] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)59,
                bDefault = true,
                sGroupName = "Return",
                sFieldName = "dExchAmt",
                sCaption = "Exchange amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bHidden = false
            };

            // Spoilage amount, the last field of the Return group.
            objVoucherFields[84] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)60,
                bDefault = true,
                sGroupName = "Return",
                sFieldName = "dSpoilageAmt",
                sCaption = "Spoilage amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bHidden = false
            };

            // Cash voucher date belongs to no group and sits at order 61 (85 − 24).
            objVoucherFields[85] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)61,
                bDefault = true,
                sGroupName = "",
                sFieldName = "iCashVoucherDate",
                sCaption="Cash voucher date",
                iDataTypeId = (byte)ControlDataType.Date,
                sColumnToType = "int",
                iMaxSize = 60,
            };
            
            // fChange and fCashRoundOff rejoin the Cash group at orders 62 and 63, and both are
            // hidden.
            objVoucherFields[86] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)62,
                bDefault = true,
                sGroupName = "Cash",
                sFieldName = "fChange",
                sCaption = "Change",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "Decimal(18,7)",
                bHidden = true,
            };

            objVoucherFields[87] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)63,
                bDefault = true,
                sGroupName = "Cash",
                sFieldName = "fCashRoundOff",
                sCaption = "Round off",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "Decimal(18,7)",
                bHidden = true,
            };

            // These bank and account fields are Master type but set no iMasterLink, unlike the
            // other Master fields here.
            objVoucherFields[88] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)64,
                bDefault = true,
                sGroupName = "Credit card",
                sFieldName = "iCrBankAccountId",
                sCaption = "Bank account",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMaxSize = 60,
                bHidden = false
            };

            // Debit card bank account, at order 65 and index 89.
            objVoucherFields[89] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)65,
                bDefault = true,
                sGroupName = "Debit card",
                sFieldName = "iDrBankAccountId",
                sCaption = "Bank account",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMaxSize = 60,
                bHidden = false
            };

            // Gift voucher account, at order 66.
            objVoucherFields[90] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)66,
                bDefault = true,
                sGroupName = "Gift voucher",
                sFieldName = "iGVAccountId",
                sCaption = "Account",
                iDataTypeId = (byte)ControlDataType.Master,
                sColumnToType = "int",
                iMaxSize = 60,
                bHidden = false
            };

            // sDVRegCode is text. Unlike the other Discount voucher fields, it is not read-only
            // and sets no FormulaBehaviour.
            objVoucherFields[91] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)67,
                bDefault = true,
                sGroupName = "Discount voucher",
                sFieldName = "sDVRegCode",
                sCaption = "DV reg code",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
                bHidden = false
            };
            
            
            // The Credit Sale group, at orders 68 to 70, is the last RetailSale header block, and
            // none of its three fields sets iMaxSize.
            objVoucherFields[92] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)68,
                bDefault = true,
                sGroupName = "Credit Sale",
                sFieldName = "fCreditSaleAmount",
                sCaption = "Amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)"
            };
            // The credit sale account is limited to the Debtor master.
            objVoucherFields[93] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)69,
                bDefault = true,
                sGroupName = "Credit Sale",
                sFieldName = "iCreditSaleAccount",
                sCaption = "Account",
                iDataTypeId = (byte)ControlDataType.Master,
                iMasterLink = (int) MasterType.Debtor,
                sColumnToType = "int"
            };
            // bCreditSaleClosed, at order 70 and index 94, is the last RetailSale field (70 = 94 −
            // 24). Indexes 23 to 94 give RetailSale 72 fields in all.
            objVoucherFields[94] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailSale,
                bBody = false,
                iFieldOrder = (short)70,
                bDefault = true,
                sGroupName = "Credit Sale",
                sFieldName = "bCreditSaleClosed",
                sCaption = "Closed",
                iDataTypeId = (byte)ControlDataType.Bool,
                sColumnToType = "bit"
            };

            //posrestaurant

            objVoucherFields[95] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = false,
                iFieldOrder = (short)0,
                bDefault = true,
                sFieldName = "sBillReferenceNo",
                sCaption = "Bill reference no",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
                bReadOnly = true
            };

            // Restaurant orders reuse the RetailSale field names (sBillReferenceNo, iShift,
            // fCashPaid and others) under their own voucher type.
            objVoucherFields[96] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = false,
                iFieldOrder = (short)1,
                bDefault = true,
                sFieldName = "iShift",
                sCaption = "Shift",
                iDataTypeId = (byte)ControlDataType.Grid,
                sExternalTableName = "mCal_ShiftHeader",
                sExternalDisplayMember = "sShiftName",
                sExternalValueMember = "iShiftId",
                sColumnToType = "int",
                iMaxSize = 60,
            };
            
            // Cash paid is read-only for RestaurantOrder, while RetailSale's fCashPaid sets no
            // bReadOnly.
            objVoucherFields[97] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = false,
                iFieldOrder = (short)2,
                bDefault = true,
                sGroupName = "Cash",
                sFieldName = "fCashPaid",
                sCaption = "Cash paid",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bReadOnly = true
            };

            // RestaurantOrder's Return fields are read-only copies of RetailSale's, placed at
            // orders 3 to 5.
            objVoucherFields[98] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = false,
                iFieldOrder = (short)3,
                bDefault = true,
                sGroupName = "Return",
                sFieldName = "dExchGain",
                sCaption = "Exchange gain",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bReadOnly = true
            };
            // Exchange amount, at order 4.
            objVoucherFields[99] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = false,
                iFieldOrder = (short)4,
                bDefault = true,
                sGroupName = "Return",
                sFieldName = "dExchAmt",
                sCaption = "Exchange amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bReadOnly = true
            };

            objVoucherFields[100] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = false,
                iFieldOrder = (short)5,
                bDefault = true,
                sGroupName = "Return",
                sFieldName = "dSpoilageAmt",
                sCaption = "Spoilage amount",
                iDataTypeId = (byte)ControlDataType.Double,
                sColumnToType = "decimal(18,7)",
                bReadOnly = true
            };

            // RestaurantOrder's body field uses the same twelve payment types as RetailSale. For
            // example, the stored value 10 maps to Credit sale in both lists.
            objVoucherFields[101] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RestaurantOrder,
                bBody = true,
                iFieldOrder = (short)0,
                bDefault = true,
                sFieldName = "iPaymentType",
                sCaption = "Payment type",
                iDataTypeId = (byte)ControlDataType.DropDown,
                sColumnToType = "int",
                iMaxSize = 60,
                sDefaultValue = "1,Cash,2,Credit card,3,Debit card,4,Cheque,5,Coupons,6,Credit note,7,Points redemption,8,Discount voucher,9,Cash return,10,Credit sale,11,Credit card charges,12,Debit card charges"
            };

            // Time is stored as an int, like the dates.
            objVoucherFields[102] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailReturn,
                bBody = false,
                iFieldOrder = (short)0,
                bDefault = true,
                sFieldName = "iTime",
                sCaption = "Time",
                iDataTypeId = (byte)ControlDataType.Time,
                sColumnToType = "int",
                iMaxSize = 60,
            };

            // sSSDoc is a varchar(60) text reference, at order 1 of the four RetailReturn header
            // fields.
            objVoucherFields[103] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailReturn,
                bBody = false,
                iFieldOrder = (short)1,
                bDefault = true,
                sFieldName = "sSSDoc",
                sCaption = "Shortage stock doc no",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };
            
            objVoucherFields[104] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailReturn,
                bBody = false,
                iFieldOrder = (short)2,
                bDefault = true,
                sFieldName = "sIssueVoucherNo",
                sCaption = "Issue voucher no",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // Issue transaction id is stored as text, not as an int.
            objVoucherFields[105] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailReturn,
                bBody = false,
                iFieldOrder = (short)3,
                bDefault = true,
                sFieldName = "sIssueTransId",
                sCaption = "Issue transaction id",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "varchar(60)",
                iMaxSize = 60,
            };

            // This is the only RetailReturn body field and the last entry in the array, at index
            // 106, which matches the array length of 107.
            objVoucherFields[106] = new VWVoucherFields()
            {
                iVoucherType = (int)Constants.Vouchertype.RetailReturn,
                bBody = true,
                iFieldOrder = (short)0,
                bDefault = true,
                sFieldName = "sRemarks",
                sCaption = "Remarks",
                iDataTypeId = (byte)ControlDataType.String,
                sColumnToType = "nvarchar(60)",
                iMaxSize = 60,
            };


            //POS Account Release Configuration
            MasterAPI[] MasterAPIApiModel = new MasterAPI[16];

            // Every entry uses MasterTypeId 1 and pairs a Code with an AccountType. The sixteen
            // entries fill indexes 0 to 15 of the array.
            MasterAPIApiModel[0] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Sales Account",
                Code = "SalesAccount",
                AccountType = Masters.DataStructs.AccountType.Sales
            };

            // Code is Name with its spaces removed; for example, Customer Default Account becomes
            // CustomerDefaultAccount.
            MasterAPIApiModel[1] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Customer Default Account",
                Code = "CustomerDefaultAccount",
                AccountType = Masters.DataStructs.AccountType.Debtors
            };

            // Cash account uses AccountType.Cash, the only entry with that type.
            MasterAPIApiModel[2] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Cash Account",
                Code = "CashAccount",
                AccountType = Masters.DataStructs.AccountType.Cash
            };

            // Card account is given the Bank account type.
            MasterAPIApiModel[3] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Card Account",
                Code = "CardAccount",
                AccountType = Masters.DataStructs.AccountType.Bank
            };

            // OtherLiability is the most common type, used by five entries: the Coupon, Credit
            // Note, Suspense, Points and EOD Difference accounts.
            MasterAPIApiModel[4] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Coupon Account",
                Code = "CouponAccount",
                AccountType = Masters.DataStructs.AccountType.OtherLiability
            };

            MasterAPIApiModel[5] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Credit Note Account",
                Code = "CreditNoteAccount",
                AccountType = Masters.DataStructs.AccountType.OtherLiability
            };

            // IndirectExpenses is used by three entries: the Discount, Special Discount and Sales
            // Return accounts.
            MasterAPIApiModel[6] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Discount Account",
                Code = "DiscountAccount",
                AccountType = Masters.DataStructs.AccountType.IndirectExpenses
            };

            MasterAPIApiModel[7] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Suspense Account",
                Code = "SuspenseAccount",
                AccountType = Masters.DataStructs.AccountType.OtherLiability
            };

            MasterAPIApiModel[8] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Special Discount Account",
                Code = "SpecialDiscountAccount",
                AccountType = Masters.DataStructs.AccountType.IndirectExpenses
            };

            // Sales Return Account is given IndirectExpenses, not Sales.
            MasterAPIApiModel[9] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Sales Return Account",
                Code = "SalesReturnAccount",
                AccountType = Masters.DataStructs.AccountType.IndirectExpenses
            };
            
            // Pre Order Account shares the Sales type with Sales Account at index 0.
            MasterAPIApiModel[10] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Pre Order Account",
                Code = "PreOrderAccount",
                AccountType = Masters.DataStructs.AccountType.Sales
            };

            MasterAPIApiModel[11] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Points Account",
                Code = "PointsAccount",
                AccountType = Masters.DataStructs.AccountType.OtherLiability
            };

            // IndirectIncome is used by the Round Off and Exchange accounts, at indexes 12 and 14.
            MasterAPIApiModel[12] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Round Off Account",
                Code = "RoundOffAccount",
                AccountType = Masters.DataStructs.AccountType.IndirectIncome
            };

            // Tax account uses DutiesAndTaxes, the only entry with that type.
            MasterAPIApiModel[13] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Tax Account",
                Code = "TaxAccount",
                AccountType = Masters.DataStructs.AccountType.DutiesAndTaxes
            };

            MasterAPIApiModel[14] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "Exchange Account",
                Code = "ExchangeAccount",
                AccountType = Masters.DataStructs.AccountType.IndirectIncome
            };
            // Index 15 is the last entry. The types add up to 16: 2 Sales + 1 Debtors + 1 Cash + 1
            // Bank + 5 OtherLiability + 3 IndirectExpenses + 2 IndirectIncome + 1 DutiesAndTaxes.
            MasterAPIApiModel[15] = new MasterAPI()
            {
                MasterTypeId = 1,
                Name = "EOD Difference Account",
                Code = "EODDifferenceAccount",
                AccountType = Masters.DataStructs.AccountType.OtherLiability
            };

            // The table name is built from the company suffix. The only values placed in the SQL
            // are enum integers, so this statement holds no caller text.
            strSql = "UPDATE cCore_Vouchers" + FConvert.GetSuffix(iComp) + " SET bUpdateFA  = 1 WHERE iVoucherType IN ( " + (int)Constants.Vouchertype.PreOrderCollectionReceipt + "," + (int)Constants.Vouchertype.PreOrder + "," + (int)Constants.Vouchertype.RetailReplacementSale + " )";
            // The steps inside run in a fixed order: the two voucher flag updates, the tag save,
            // the field saves, then the module bit. An exception at any step skips every later
            // step.
            try
            {
                // Objects are created inside the try so a failure here is returned as
                // CatchExceptionFromPreference rather than thrown.
                BLVoucherWiz = new VoucherWiz();
                MasterGeneration masteracct = new MasterGeneration(iComp);
                
                // GetSqlStringCommand wraps the text as a plain SQL command with no parameters;
                // the enum values are already built into the string.
                dbcommand = dbObj.GetSqlStringCommand(strSql);
                // Setting bUpdateFA to 1 is a plain overwrite, so running this again leaves the
                // same result.
                dbObj.ExecuteNonQuery(dbcommand);

                // Detailed posting is switched on only for RetailSale and RetailReturn. The
                // pre-order and replacement types get bUpdateFA instead.
                strSql = "UPDATE cCore_Vouchers" + FConvert.GetSuffix(iComp) + " SET bDetailedPosting  = 1 WHERE iVoucherType IN (" + (int)Constants.Vouchertype.RetailSale + "," + (int)Constants.Vouchertype.RetailReturn + ")";
                // Built from the second statement text, after the first UPDATE has already run.
                dbcommand = dbObj.GetSqlStringCommand(strSql);
                // If this update fails, the bUpdateFA update above stays applied and no tags or
                // fields are saved.
                dbObj.ExecuteNonQuery(dbcommand);

                //save Tags
               BLVoucherWiz.SaveVoucherMasterTags(objVWVoucherMaster, iComp);
                

                //save fields
                for (i = 0; i < objVoucherFields.Length; i++)
                {
                    // Each field is saved by its own call. A failure stops the loop, and fields
                    // saved before it stay saved.
                    BLVoucherWiz.SaveVoucherExtraFields(objVoucherFields[i], iComp);
                }
                
                for (i = 0; i < MasterAPIApiModel.Length; i++)
                {
                }

                // POS Restaurant
                strSql = "UPDATE tCore_Company_Details SET iModulesImplemented = iModulesImplemented | "
                    + (int)(bPosRestaurant ? Constants.eModules.Restaurant : Constants.eModules.Pos)
                    + " WHERE iYearId = " + FConvert.GetYearId(iComp);
                // The bitwise OR adds only the POS or Restaurant bit and keeps any module bits
                // already set, so repeat runs do not change the value. Only the row for the
                // company's current year id is updated.
                dbcommand = dbObj.GetSqlStringCommand(strSql);
                // The module update runs last, so the module bit is set only after all 107
                // SaveVoucherExtraFields calls return without throwing. When bPosRestaurant is
                // true only the Restaurant bit is ORed in, and when false only the Pos bit. For
                // example, if the column held 5 and the chosen bit were 8, it would become 13, and
                // a rerun would leave it at 13.
                dbObj.ExecuteNonQuery(dbcommand);
            }
            catch (Exception ex)
            {
                // Statements executed before the failure are not undone here. The caller gets only
                // the return code and the message kept in m_strCatchException.
                m_strCatchException = ex.Message;
                // Returning here still runs the finally block, so the connection is closed before
                // the caller sees CatchExceptionFromPreference.
                return (int)Constants.PreferenceReturnType.CatchExceptionFromPreference;
            }
            finally
            {
                // This closes the connection opened above on both the success path and the failure
                // path.
                sqlConnection.Close();
            }

            // Reached only when every step in the try completed; by this point the finally block
            // has already closed the connection.
            return (int)Constants.PreferenceReturnType.Success;
        }
    }
}
