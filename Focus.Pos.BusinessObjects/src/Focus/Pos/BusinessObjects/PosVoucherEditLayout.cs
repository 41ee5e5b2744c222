/*
 * Turns a field name sent by the point-of-sale side into a VWVoucherFields definition that
 * describes one extra column for a voucher, either a header column (bBody false) or a detail-line
 * column (bBody true). GetFieldIdByName is the entry point. It switches on the exact name and
 * either fills a definition inline, hands common shapes to CreateVoucherExtraField, or calls
 * GetCreatedUserStructure. CreateVoucherExtraField derives the SQL column type from the
 * MasterDataType. The class keeps no state: each call builds a fresh object or returns null, so
 * calls can happen in any order, and callers must handle a null for names the switch does not
 * know.
 */
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using System;
using System.Collections.Generic;


namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// This class acts as a recorder for POS editLayout functionality in Xerp. For an attribute name sent by the POS it builds the definition
    /// of the matching column in Xerp's VoucherExtraFields or VoucherDetailExtraFields.
    /// </summary>
    public static class PosVoucherEditLayout
    {
        /// <summary>
        /// Creates a Class structure required to add column to VoucherExtraFields.
        /// </summary>
        /// <param name="strCaption">Caption of the field which need to be created.</param>
        /// <param name="strFieldName">fieldname of the column which need to be created.</param>
        /// <param name="_VoucherType">Vouchertype for the field which need to be created.</param>
        /// <param name="_masterDataType">DataTypeId for the field which need to be created.</param>
        /// <param name="_TextLength">Specifies the allowed length of text for the field created.(Used only while Text is used as datatype)</param>
        /// <param name="_GroupName">Groupname to be assigned for the column.</param>
        /// <param name="iMasterLink">Specifies master link.</param>
        /// <param name="sDefaultValue">Specifies default value for the field.</param>
        /// <param name="bBody">Check if its a VoucherDetailextraField</param>
        public static VWVoucherFields CreateVoucherExtraField(string strCaption, string strFieldName, int _VoucherType, MasterDataType _masterDataType, int _TextLength, string _GroupName, int iMasterLink, string sDefaultValue, byte NumberOfDecimals, bool bBody = false)
        {
            // Everything from construction to the last assignment sits inside this try, so any
            // exception becomes a null return instead of propagating. A caller of GetFieldIdByName
            // therefore gets null both for an unknown name and for a failed build here, and cannot
            // tell the two apart.
            try
            {
                // A new instance is created on every call, so callers may change the returned
                // definition without affecting any other field built by this class.
                VWVoucherFields VoucherFields = new VWVoucherFields();
                VoucherFields.sCaption = strCaption;
                VoucherFields.sFieldName = strFieldName;
                // Every field built through this helper starts out read-only and visible, with
                // FormulaBehaviour 0, whatever its type. Fields that must be editable or hidden
                // are built inline in GetFieldIdByName, for example PlaceofSupply or the hidden
                // header flags.
                VoucherFields.bReadOnly = true;
                VoucherFields.bHidden = false;
                VoucherFields.FormulaBehaviour = 0;
                // The enum is stored by its numeric value narrowed to a byte, so iDataTypeId holds
                // the same number the MasterDataType member carries.
                VoucherFields.iDataTypeId = (Byte)_masterDataType;
                VoucherFields.iVoucherType = _VoucherType;
                // The flag picks the table the column belongs to. Callers that omit it get a
                // header field; only the iPaymentType and iProductType cases pass true through
                // this helper.
                VoucherFields.bBody = bBody;

                // An empty group name leaves sGroupName as the new object holds it, which is how
                // callers ask for no group. A null group name makes Length throw, the catch below
                // turns that into a null result.
                if (_GroupName.Length > 0)
                {
                    VoucherFields.sGroupName = _GroupName;
                }

                // Only one branch of this chain runs, and each branch reads only the parameters it
                // needs. A length passed for a Date field, or a master link passed for a Text
                // field, is silently ignored.
                if (_masterDataType == MasterDataType.Text)
                {
                    // For Text, the length feeds both the size limit and the SQL type. For
                    // example, _TextLength 60 gives iMaxSize 60 and sColumnToType "varchar(60)",
                    // and 255 gives "varchar(255)".
                    VoucherFields.iMaxSize = _TextLength;
                    VoucherFields.sColumnToType = string.Format("varchar({0})", _TextLength);
                }
                else if (_masterDataType == MasterDataType.Account)
                {
                    // Account fields hold an integer id, and iMasterLink is stored only in this
                    // branch. iOrderOutlet passes 1100 and keeps it, while the 0 passed by Text
                    // callers is dropped.
                    VoucherFields.sColumnToType = "int";
                    VoucherFields.iMasterLink = iMasterLink;
                }
                else if (_masterDataType == MasterDataType.Boolean || _masterDataType == MasterDataType.Date || _masterDataType == MasterDataType.Time)
                {
                    // Boolean, Date and Time values all go into int columns, so Collection Date
                    // and Collection Time both end up as "int" with no size set.
                    VoucherFields.sColumnToType = "int";
                }
                else if (_masterDataType == MasterDataType.Numeric)
                {
                    // Numeric columns use a fixed decimal(18,7) storage type. NumberOfDecimals is
                    // copied into iNoDecimal only here, so the number of decimals kept by the
                    // column and the number recorded on the definition are separate values.
                    VoucherFields.sColumnToType = "decimal(18,7)";
                    VoucherFields.iNoDecimal = NumberOfDecimals;
                }
                else if (_masterDataType == MasterDataType.YesNo)
                {
                    // YesNo maps to a SQL bit column. No size or default is set for it in this
                    // branch.
                    VoucherFields.sColumnToType = "bit";
                }
                else if (_masterDataType == MasterDataType.Fixed)
                {
                    // Fixed fields store the selected code as an int. This is the only branch that
                    // keeps sDefaultValue, which for these fields carries the comma-separated
                    // code,label list, for example "0,None,1,HomeDelivery,2,PickUp".
                    VoucherFields.sColumnToType = "int";
                    VoucherFields.sDefaultValue = sDefaultValue;
                }
                // Data types with no branch above, such as Integer, External or Image, come back
                // without a column type or size set here. That is why GetFieldIdByName builds
                // those types inline.
                return VoucherFields;
            }
            catch
            {
                // Returns null for any failure inside the try, for example a null group name.
                return null;
            }
        }

        /// <summary>
        /// Used for creating Class structures (Used primarily while trying to link POS layout definitions with XERP column structures
        /// </summary>
        public static VWVoucherFields GetFieldIdByName(string FieldName, int VoucherType, List<IdNamePairPos> _VoucherExtraFields, byte NumberOfDecimals, int TaxCodeMasterTypeId)
        {
            // The switch compares the whole name exactly and is case-sensitive. A name with
            // different casing, an unknown name or a null name matches no case and reaches the
            // final return null. The _VoucherExtraFields list is not read anywhere in the switch.
            switch (FieldName)
            {
                // Goes through the helper as a Text field of length 60 with no group, giving a
                // read-only varchar(60) header column named after the key.
                case "sPreOrderBillReferenceNo":
                    return CreateVoucherExtraField("PreOrder Bill Reference Number", FieldName, VoucherType, MasterDataType.Text, 60, "", 0, "", NumberOfDecimals);
                case "iTransactionType":
                    // Built inline, so unlike the helper's Fixed branch it also sets iMaxSize 60.
                    // Its sDefaultValue is the alternating code,label list that the Fixed type
                    // keeps in that property.
                    return new VWVoucherFields
                    {
                        sCaption = "POS Transaction Type",
                        sFieldName = FieldName,
                        iVoucherType =  VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Fixed,
                        sDefaultValue = "0, PosSales,2, HomeDelivery,3, PreOrder,7, Void",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };
                // External fields name a lookup table plus display and value columns. The stored
                // int is the value member (iShiftId), while the list shows sShiftName.
                case "iShift":
                    return new VWVoucherFields
                    {
                        sCaption = "Shift",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.External,
                        sExternalTableName = "mCal_ShiftHeader",
                        sExternalDisplayMember = "sShiftName",
                        sExternalValueMember = "iShiftId",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterTypeId = 0,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };
                // Account field linked to master 800 and read-only. The same link literal appears
                // in seven cases: iSelectedEmployee, iEmployee, iCreatedBy, iSettledBy, iBilledBy,
                // iDeliveryBy and iCurrentOwner.
                case "iSelectedEmployee":
                    return new VWVoucherFields
                    {
                        sCaption = "Selected Employee",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };
                // Same shape as Selected Employee, but with master link 1106 and bHidden true, so
                // the column exists on the header but is not shown.
                case "iSecondaryMember":
                    return new VWVoucherFields
                    {
                        sCaption = "Secondary Member",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 1106,
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };
                // Hidden, read-only YesNo flag stored as a bit column and grouped under the
                // PreOrder group constant whatever the voucher type. The field name is written as
                // a literal equal to the case key.
                case "bApplyCollDateScheme":
                    return new VWVoucherFields
                    {
                        sCaption = "Apply Scheme To Collection Date",
                        sFieldName = "bApplyCollDateScheme",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.YesNo,
                        bBody = false,
                        sColumnToType = "bit",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = true,
                        sGroupName = PosHeaderExtraFieldNames.PreOrderGroupName,
                        FormulaBehaviour = 0
                    };
                // Mirrors the collection-date scheme flag: a hidden bit column in the PreOrder
                // group.
                case "bApplyCollDatePrice":
                    return new VWVoucherFields
                    {
                        sCaption = "Apply Collection Date Price",
                        sFieldName = "bApplyCollDatePrice",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.YesNo,
                        bBody = false,
                        sColumnToType = "bit",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = true,
                        sGroupName = PosHeaderExtraFieldNames.PreOrderGroupName,
                        FormulaBehaviour = 0
                    };
                // Text stored as nvarchar(2000), with iMaxSize matching the declared length. It is
                // hidden and read-only, and placed in the PreOrder group.
                case "sSchemesApplied":
                    return new VWVoucherFields
                    {
                        sCaption = "Schemes Applied",
                        sFieldName = "sSchemesApplied",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(2000)",
                        iMaxSize = 2000,
                        bReadOnly = true,
                        bHidden = true,
                        sGroupName = PosHeaderExtraFieldNames.PreOrderGroupName,
                        FormulaBehaviour = 0
                    };
                // Visible nvarchar(200) text. It is grouped under PreOrder for every voucher type,
                // unlike sPhoneNumber below, whose group depends on the voucher type.
                case "sNonMemberName":
                    return new VWVoucherFields
                    {
                        sCaption = "Non Member Name",
                        sFieldName = "sNonMemberName",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(200)",
                        iMaxSize = 200,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.PreOrderGroupName,
                        FormulaBehaviour = 0
                    };
                // The group depends on the voucher type. A PreOrder voucher gets
                // PreOrderGroupName, and any other type gets "", which leaves the field ungrouped.
                case "sPhoneNumber":
                    return new VWVoucherFields
                    {
                        sCaption = "Phone Number",
                        sFieldName = "sPhoneNumber",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(50)",
                        iMaxSize = 50,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = (VoucherType == VoucherTypesConstants.PreOrder) ? PosHeaderExtraFieldNames.PreOrderGroupName : "",
                        FormulaBehaviour = 0
                    };
                // Uses the home-delivery group constant for every voucher type; its value is not
                // chosen from VoucherType.
                case "sCustomerAddress":
                    return new VWVoucherFields
                    {
                        sCaption = "Customer Address",
                        sFieldName = "sCustomerAddress",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(250)",
                        iMaxSize = 250,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName =  PosHeaderExtraFieldNames.HomeDeliveryGroupName ,
                        FormulaBehaviour = 0 
                    };
                // The narration length depends on the voucher type. Voucher type 1792 gets 60, so
                // the column is "varchar(60)"; every other type keeps 490 and gets "varchar(490)".
                case "sNarration":
                    int NarrationSize = 490;
                    if (1792 == VoucherType)
                        NarrationSize = 60;

                    // This definition sets neither FormulaBehaviour nor a group, so both keep
                    // whatever the new object holds.
                    return new VWVoucherFields
                    {
                        sCaption = "Narration",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = string.Format("varchar({0})", NarrationSize),
                        iMaxSize = NarrationSize,
                        bReadOnly = true,
                        bHidden = false
                    };
                // Built inline as Numeric with decimal(18,7) storage; iNoDecimal takes the
                // caller's NumberOfDecimals, as the helper's Numeric branch would.
                case "dTotalSaving":
                    return new VWVoucherFields
                    {
                        sCaption = "Total Saving",
                        sFieldName = "dTotalSaving",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0,
                        iNoDecimal = NumberOfDecimals
                    };
                // One of the few editable header fields (bReadOnly false). It is an Account lookup
                // with master link 9, stored as int.
                case "PlaceofSupply":
                    return new VWVoucherFields()
                    {
                        sCaption = "Place of Supply",
                        sFieldName = "PlaceofSupply",
                        iVoucherType = VoucherType ,
                        iDataTypeId =(Byte)MasterDataType.Account,
                        iMasterLink = 9,
                        bBody = false, 
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false , 
                        bHidden = false,
                        FormulaBehaviour = 0, 
                    }; 
                // Same shape as sPreOrderBillReferenceNo: helper Text of length 60, no group; only
                // the caption differs.
                case "sBillReferenceNo":
                    return CreateVoucherExtraField("Bill Reference Number", FieldName, VoucherType,  MasterDataType.Text , 60 , "",0, "" ,NumberOfDecimals );
                // Delegates so that the Created User definition can also be built directly from
                // its own method, without going through the name switch.
                case "iCreatedUser":
                    return GetCreatedUserStructure(VoucherType);

                // Editable Account field with master link 1114. Despite the text-like caption, it
                // stores an int id, not free text.
                case "iReturnRemarks":
                    return new VWVoucherFields
                    {
                        sCaption = "Return Remarks",
                        sFieldName = "iReturnRemarks",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 1114,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

                // Hidden, read-only Integer with default "0". No iMaxSize is set, and the int
                // column type is written here because the helper has no Integer branch.
                case "iPosYearId":
                    return new VWVoucherFields 
                    {
                        sCaption = "POS YearId", 
                        sFieldName = FieldName, 
                        iVoucherType = VoucherType, 
                        iDataTypeId = (Byte)MasterDataType.Integer, 
                        sDefaultValue = "0", 
                        bBody = false,
                        sColumnToType = "int", 
                        bReadOnly = true, 
                        bHidden = true, 
                        FormulaBehaviour = 0 
                    };
                    
                // Numeric with default "0.00" and decimal(18,7) storage. Unlike val and
                // dTotalSaving, it does not copy NumberOfDecimals into iNoDecimal.
                case "fRevertedPoints":
                    return new VWVoucherFields
                    { 
                        sCaption="Reverted Points",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        sDefaultValue = "0.00",
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        bReadOnly = true, 
                        bHidden = false, 
                        FormulaBehaviour = 0 
                    };

                // The three short keys inum, idt and val give the editable "Pos Invoice" header
                // fields. This one is an nvarchar(60) text column with an empty default.
                case "inum":
                    return new VWVoucherFields
                    { 
                        sCaption="Pos Invoice No",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        sDefaultValue = "",
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        bReadOnly = false, 
                        bHidden = false, 
                        FormulaBehaviour = 0 
                    };

                // A Date kept in an int column, matching how the helper stores dates. It has an
                // empty default and is editable.
                case "idt":
                    return new VWVoucherFields
                    { 
                        sCaption="Pos Invoice Date",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Date,
                        sDefaultValue = "",
                        bBody = false,
                        sColumnToType = "int",
                        bReadOnly = false, 
                        bHidden = false, 
                        FormulaBehaviour = 0 
                    };

                // Editable Numeric with default "0.00" and the caller's decimal count in
                // iNoDecimal.
                case "val":
                    return new VWVoucherFields
                    { 
                        sCaption="Pos Invoice Value",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        sDefaultValue = "0.00",
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        bReadOnly = false, 
                        bHidden = false, 
                        FormulaBehaviour = 0,
                        iNoDecimal = NumberOfDecimals
                    };

                // Fixed field whose default holds the list "0,Return,1,Exchange", so the int
                // column stores 0 or 1.
                case "iPosReturnType":
                    return new VWVoucherFields
                    {
                        sCaption = "Pos Return Type",
                        sFieldName = "iPosReturnType",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Fixed,
                        sDefaultValue = "0,Return,1,Exchange",
                        bBody = false,
                        sColumnToType = "int",
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

                // Identical in shape to Selected Employee (Account, master link 800, read-only,
                // visible); only the name and caption change.
                case "iEmployee":
                    return new VWVoucherFields
                    {
                        sCaption = "Employee",
                        sFieldName = "iEmployee",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

                

                // Grouped under the literal string "Member Points" rather than a
                // PosHeaderExtraFieldNames constant, so renaming that group means editing both
                // points cases.
                case "fAccumulatedPoints":
                    return new VWVoucherFields
                    {
                        sCaption = "Accumulated Points",
                        sFieldName = "fAccumulatedPoints",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Member Points",
                        FormulaBehaviour = 0
                    };
                // Same shape and group as Accumulated Points: a read-only, visible Numeric in
                // decimal(18,7).
                case "fPreviousPoints":

                    return new VWVoucherFields
                    {
                        sCaption = "Previous Points",
                        sFieldName = "fPreviousPoints",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Member Points",
                        FormulaBehaviour = 0
                    };





                // External lookup to the same table and columns that GetCreatedUserStructure uses,
                // so it shows sLoginName and stores iUserId. It is grouped under "Other Details".
                case "iDiscApprdBy":
                    return new VWVoucherFields
                    {
                        sCaption = "Disc Approved By",
                        sFieldName = "iDiscApprdBy",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.External,
                        sExternalTableName = "mSec_Users",
                        sExternalDisplayMember = "sLoginName",
                        sExternalValueMember = "iUserId",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterTypeId = 0,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Other Details",
                        FormulaBehaviour = 0
                    };

                // Read-only Numeric in the "Other Details" group, sharing that literal group name
                // with iDiscApprdBy and dAddlDiscGiven.
                case "dActDiscAllwd":
                    return new VWVoucherFields
                    {
                        sCaption = "Actual Disc Allowed",
                        sFieldName = "dActDiscAllwd",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Other Details",
                        FormulaBehaviour = 0
                    };

                // Third member of the "Other Details" group, with the same decimal(18,7) shape as
                // the other discount amount.
                case "dAddlDiscGiven":
                    return new VWVoucherFields
                    {
                        sCaption = "Additional Disc Given",
                        sFieldName = "dAddlDiscGiven",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Other Details",
                        FormulaBehaviour = 0
                    };

                // Editable Numeric in the "Cash" group, one of the few amount fields not marked
                // read-only.
                case "fCashPaid":
                    return new VWVoucherFields
                    {
                        sCaption = "Cash Paid",
                        sFieldName = "fCashPaid",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        sGroupName = "Cash",
                        FormulaBehaviour = 0
                    };


                // First of three read-only Numeric fields grouped under the literal "Return".
                case "dExchGain":
                    return new VWVoucherFields
                    {
                        sCaption = "Exchange Gain",
                        sFieldName = "dExchGain",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Return",
                        FormulaBehaviour = 0
                    };

                // Same shape and group as Exchange Gain.
                case "dExchAmt":
                    return new VWVoucherFields
                    {
                        sCaption = "Exchange Amount",
                        sFieldName = "dExchAmt",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Return",
                        FormulaBehaviour = 0
                    };

                // Last of the "Return" group fields, again decimal(18,7) and read-only.
                case "dSpoilageAmt":
                    return new VWVoucherFields
                    {
                        sCaption = "Spoilage Amount",
                        sFieldName = "dSpoilageAmt",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Numeric,
                        bBody = false,
                        sColumnToType = "decimal(18,7)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = "Return",
                        FormulaBehaviour = 0
                    };

                // Goes through the helper's Date branch, so the 60 and the decimal count are
                // ignored and the column becomes "int", grouped under PreOrder.
                case "iOrderDate":
                    return CreateVoucherExtraField("Order Date", "iOrderDate", VoucherType, MasterDataType.Date,
                        60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "", NumberOfDecimals);

                // Goes through the helper's Account branch, which keeps master link 1100 and
                // stores an int id.
                case "iOrderOutlet":
                    return CreateVoucherExtraField("Order Outlet", "iOrderOutlet", VoucherType, MasterDataType.Account, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 1100, "", NumberOfDecimals);

                // The status list depends on the voucher type. A PreOrder voucher gets, through
                // the helper, the default "1,New,2,Deposit,3,FinalPayment,4,Collected,5,Cancelled"
                // and the PreOrder group.
                case "iStatus":
                    if (VoucherTypesConstants.PreOrder == VoucherType)
                        return CreateVoucherExtraField("Status", "iStatus", VoucherType, MasterDataType.Fixed, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "1" + ",New," + "2" + ",Deposit," + "3" + ",FinalPayment," + "4" + ",Collected," + "5" + ",Cancelled", NumberOfDecimals);

                    // Any other voucher type gets an inline definition with
                    // "0,None,1,Bill,2,Settlement,3,Void,4,Merge", no group and iMaxSize 60. Both
                    // branches use the same column name, iStatus.
                    return new VWVoucherFields
                    {
                        sCaption = "Status",
                        sFieldName = "iStatus",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Fixed,
                        sDefaultValue = "0" + ",None," + "1" + ",Bill," + "2" + ",Settlement," + "3" + ",Void," + "4" + ",Merge",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // Helper Date branch: int column, PreOrder group, length argument ignored.
                case "iCollectionDate":
                    return CreateVoucherExtraField("Collection Date", "iCollectionDate", VoucherType, MasterDataType.Date, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "", NumberOfDecimals);

                // Helper Time branch also yields an int column, so collection time is stored the
                // same way as collection date.
                case "iCollectionTime":
                    return CreateVoucherExtraField("Collection Time", "iCollectionTime", VoucherType, MasterDataType.Time, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "", NumberOfDecimals);

                // Account lookup with link 1100. It gets the PreOrder group only on PreOrder
                // vouchers and "" otherwise, which leaves it ungrouped.
                case "iCollectionOutlet":
                    return CreateVoucherExtraField("Collection Outlet", "iCollectionOutlet", VoucherType, MasterDataType.Account, 60, (VoucherType == VoucherTypesConstants.PreOrder) ? PosHeaderExtraFieldNames.PreOrderGroupName : "", 1100, "", NumberOfDecimals);

                // Helper Numeric branch: decimal(18,7) with iNoDecimal taken from the caller, in
                // the PreOrder group.
                case "fDeposit":
                    return CreateVoucherExtraField("Deposit", "fDeposit", VoucherType, MasterDataType.Numeric, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "", NumberOfDecimals);

                // Same outlet lookup shape (Account, link 1100) as iOrderOutlet, always in the
                // PreOrder group.
                case "iPrePaymentOutlet":
                    return CreateVoucherExtraField("Pre Payment Outlet", "iPrePaymentOutlet", VoucherType, MasterDataType.Account, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 1100, "", NumberOfDecimals);

                // Same outlet lookup shape again, always in the PreOrder group.
                case "iFinalPaymentOutlet":
                    return CreateVoucherExtraField("Final Payment Outlet", "iFinalPaymentOutlet", VoucherType, MasterDataType.Account, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 1100, "", NumberOfDecimals);

                // Text of length 255 gives "varchar(255)" with iMaxSize 255. The group is PreOrder
                // only for PreOrder vouchers.
                case "sMessageGreeting":
                    return CreateVoucherExtraField("Message Greeting", "sMessageGreeting", VoucherType, MasterDataType.Text, 255, 
                        (VoucherType == VoucherTypesConstants.PreOrder) ?
                        PosHeaderExtraFieldNames.PreOrderGroupName : "", 0, "", NumberOfDecimals);

                // Same rule as Message Greeting: varchar(255), grouped only on PreOrder vouchers.
                case "sSpecialInstruction":
                    return CreateVoucherExtraField("Special Instruction", "sSpecialInstruction", VoucherType, MasterDataType.Text, 255, (VoucherType == VoucherTypesConstants.PreOrder) ? PosHeaderExtraFieldNames.PreOrderGroupName : "", 0, "", NumberOfDecimals);

                // Helper Text of length 60, always in the PreOrder group.
                case "sCollectedBy":
                    return CreateVoucherExtraField("CollectedBy", "sCollectedBy", VoucherType, MasterDataType.Text, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "", NumberOfDecimals);

                // Same helper Text shape as CollectedBy: varchar(60) in the PreOrder group.
                case "sContactNumber":
                    return CreateVoucherExtraField("Contact Number", "sContactNumber", VoucherType, MasterDataType.Text, 60, PosHeaderExtraFieldNames.PreOrderGroupName, 0, "", NumberOfDecimals);

                // Unlike the other conditional groups, the fallback here is the home-delivery
                // group rather than "", so remarks are grouped on every voucher type.
                case "sRemarks":
                    return CreateVoucherExtraField("Remarks", "sRemarks", VoucherType, MasterDataType.Text, 200, (VoucherType == VoucherTypesConstants.PreOrder) ? PosHeaderExtraFieldNames.PreOrderGroupName : PosHeaderExtraFieldNames.HomeDeliveryGroupName, 0, "", NumberOfDecimals);

                // Account lookup with link 1100, grouped under PreOrder only on PreOrder vouchers.
                case "iProductionOutlet":
                    return CreateVoucherExtraField("Production Outlet", "iProductionOutlet", VoucherType, MasterDataType.Account, 60, (VoucherType == VoucherTypesConstants.PreOrder) ? PosHeaderExtraFieldNames.PreOrderGroupName : "", 1100, "", NumberOfDecimals);

                // The default list is built by concatenation into "0,None,1,HomeDelivery,2,PickUp"
                // and is kept because it passes through the helper's Fixed branch.
                case "iDeliveryType":
                    return CreateVoucherExtraField("Delivery Type", "iDeliveryType", VoucherType, MasterDataType.Fixed, 60, (VoucherType == VoucherTypesConstants.PreOrder) ? PosHeaderExtraFieldNames.PreOrderGroupName : "", 0, "0" + ",None," + "1" + ",HomeDelivery," + "2" + ",PickUp", NumberOfDecimals);

                // Integer field built inline, because the helper would leave its column type
                // unset; it is grouped under the restaurant group.
                case "iPax":
                    return new VWVoucherFields
                    {
                        sCaption = "Pax",
                        sFieldName = "iPax",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Integer,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterTypeId = 0,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.RestaurantGroupName,
                        FormulaBehaviour = 0
                    };

                // The concatenated literals produce one string,
                // "0,DineIn,1,TakeAway,2,HomeDelivery,...,9,PreOrder,10,Dynamic", which holds each
                // code immediately before its label.
                case "iOrderType":
                    return new VWVoucherFields
                    {
                        sCaption = "Order Type",
                        sFieldName = "iOrderType",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Fixed,
                        sDefaultValue = "0" + ",DineIn,"+ "1"+ 
                                        ",TakeAway,"+ "2"+
                                        ",HomeDelivery,"+ "3"+
                                        ",DriveThrough,"+ "4"+
                                        ",PhoneOrdering,"+ "5"+
                                        ",WebOrdering,"+ "6"+ 
                                        ",TableOrdering,"+ "7"+
                                        ",FoodCourt,"+"9"+
                                        ",PreOrder,"+"10"+
                                        ",Dynamic",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.RestaurantGroupName,
                        FormulaBehaviour = 0
                    };

                // Account link 800, read-only. It shares its shape with the other user-style
                // fields but has a distinct column name.
                case "iCreatedBy":
                    return new VWVoucherFields
                    {
                        sCaption = "Created By",
                        sFieldName = "iCreatedBy",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

                // Same shape as Created By, stored in iSettledBy.
                case "iSettledBy":
                    return new VWVoucherFields
                    {
                        sCaption = "Settled By",
                        sFieldName = "iSettledBy",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

                // Same shape as Created By, stored in iBilledBy.
                case "iBilledBy":
                    return new VWVoucherFields
                    {
                        sCaption = "Billed By",
                        sFieldName = "iBilledBy",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

                // Text of fixed length 490 ("varchar(490)"), matching the non-1792 narration
                // length. FormulaBehaviour and group are left unset.
                case "sDiscountRemarks":
                    return new VWVoucherFields
                    {
                        sCaption = "Discount Remarks",
                        sFieldName = "sDiscountRemarks",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "varchar(490)",
                        iMaxSize = 490,
                        bReadOnly = true,
                        bHidden = false

                    };

                // Account link 800 placed in the home-delivery group, unlike the other link-800
                // fields, which carry no group.
                case "iDeliveryBy":
                    return new VWVoucherFields
                    {
                        sCaption = "Delivery By",
                        sFieldName = "iDeliveryBy",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.HomeDeliveryGroupName,
                        FormulaBehaviour = 0

                    };

                // Read-only nvarchar(60) text with no group or FormulaBehaviour set.
                case "sTokenNumber":
                    return new VWVoucherFields
                    {
                        sCaption = "Token Number",
                        sFieldName = "sTokenNumber",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                    };

                // Another Account link 800 field, read-only and ungrouped.
                case "iCurrentOwner":
                    return new VWVoucherFields
                    {
                        sCaption = "Current Owner",
                        sFieldName = "iCurrentOwner",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 800,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // The Fixed list starts at -1, "-1,None,0,DineIn,1,TakeAway", so the int column
                // may hold a negative code.
                case "iFoodCourtOrderType":
                    return new VWVoucherFields
                    {
                        sCaption = "Food Court Order Type",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (byte)MasterDataType.Fixed,
                        sDefaultValue = "-1" + ",None," + "0" + ",DineIn," + "1" + ",TakeAway",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.RestaurantGroupName,
                        FormulaBehaviour = 0
                    };

                // Grouped under the restaurant group only when the voucher type equals the
                // Restaurant constant; any other type gets "".
                case "sCustomerName":
                    return new VWVoucherFields
                    {
                        sCaption = "Customer Name",
                        sFieldName = "sCustomerName",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = (VoucherType ==
                                      VoucherTypesConstants.Restaurant) ?
                                      PosHeaderExtraFieldNames.RestaurantGroupName : "",
                    };


                // The caption embeds the voucher type number, so each voucher type gets its own
                // caption. For example, type 5 gives "Year Id_5". The column itself is a hidden
                // Integer with default "0".
                case "iYearId":
                    return new VWVoucherFields
                    {
                        sCaption = "Year Id_" + VoucherType,
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Integer,
                        sDefaultValue = "0",
                        bBody = false,
                        sColumnToType = "int",
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // Helper Text with length 500, giving "varchar(500)" and iMaxSize 500, with no
                // group.
                case "sBillRefNoCrSlFifo":
                    return CreateVoucherExtraField("Bill ref no(Credit sale fifo)", FieldName, VoucherType, MasterDataType.Text, 500, "", 0, "", NumberOfDecimals);

                // Hidden, read-only bit flag with default "0". No iMaxSize is set.
                case "bIsSchemeItemsSplitted":
                    return new VWVoucherFields
                    {
                        sCaption = "Scheme Item(s) Splitted",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.YesNo,
                        sDefaultValue = "0",
                        bBody = false,
                        sColumnToType = "bit",
                        
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // Same hidden bit-flag shape as the scheme-split flag.
                case "bIsKOTRaised":
                    return new VWVoucherFields
                    {
                        sCaption = "KOT Raised",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.YesNo,
                        sDefaultValue = "0",
                        bBody = false,
                        sColumnToType = "bit",
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // The key differs from the stored column name: this header definition is written
                // as iTaxCode with master link 13 and is visible. The body case for iTaxCode uses
                // the same column name but is hidden.
                case "iTaxCodeFooter":
                    return new VWVoucherFields
                    {
                        sCaption = "Tax Name",
                        sFieldName = "iTaxCode",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 13,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // Read-only nvarchar(60) text, ungrouped.
                case "sExempted":
                    return new VWVoucherFields
                    {
                        sCaption = "Exempted Id",
                        sFieldName = "sExempted",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                    };
                // Editable Account lookup with link 1118, in the restaurant group.
                case "iDynamicOrderType":
                    return new VWVoucherFields
                    {
                        sCaption = "Dynamic Order Type",
                        sFieldName = "iDynamicOrderType",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 1118,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0,
                        sGroupName =PosHeaderExtraFieldNames.RestaurantGroupName
                    };

                // Editable Account lookup with link 1116, home-delivery group; no iMaxSize is set.
                case "iDeliveryTimeInterval":
                    return new VWVoucherFields
                    {
                        sCaption = "Delivery Time Interval",
                        sFieldName = "iDeliveryTimeInterval",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 1116,
                        bBody = false,
                        sColumnToType = "int",
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0,
                        sGroupName = PosHeaderExtraFieldNames.HomeDeliveryGroupName
                    };

                // Time kept in an int column, editable, in the home-delivery group.
                case "iDeliveryTime":
                    return new VWVoucherFields
                    {
                        sCaption = "Delivery Time",
                        sFieldName = "iDeliveryTime",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Time,
                        bBody = false,
                        sColumnToType = "int",
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0,
                        sGroupName = PosHeaderExtraFieldNames.HomeDeliveryGroupName
                    };

                // The key and the column name are both spelled iOrderSouce, so a caller must send
                // that exact spelling to reach this case.
                case "iOrderSouce":
                    return new VWVoucherFields
                    {
                        sCaption = "Pos Order Source",
                        sFieldName = "iOrderSouce",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 1119,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.RestaurantGroupName,
                        FormulaBehaviour = 0
                    };

                // Read-only Account lookup with link 1117, grouped under the restaurant group.
                case "iPreOrderPaymentType":
                    return new VWVoucherFields
                    {
                        sCaption = "Preorder Payment Type",
                        sFieldName = "iPreOrderPaymentType",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 1117,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        sGroupName = PosHeaderExtraFieldNames.RestaurantGroupName,
                        FormulaBehaviour = 0
                    };
                // Read-only nvarchar(60) text with no group or FormulaBehaviour.
                case "sPosOrderTypeName":
                    return new VWVoucherFields
                    {
                        sCaption = "Pos Order Type Name",
                        sFieldName = "sPosOrderTypeName",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = false,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                    };

                // Hidden Integer stored as int. It is read-only so that it does not appear as an
                // editable header value.
                case "iPosMemberPointsDefId":
                    return new VWVoucherFields
                    {
                        sCaption = "Pos Member Points Id",
                        sFieldName = "iPosMemberPointsDefId",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Integer,
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // Passes bBody true, so this becomes a detail-line field through the helper's
                // Fixed branch. The long default is the code,label list, starting
                // "1,Cash,2,CreditCard".
                case "iPaymentType":
                    return CreateVoucherExtraField("Payment Type", "iPaymentType", VoucherType, MasterDataType.Fixed, 60, "", 0, "1,Cash,2,CreditCard,3,DebitCard,4,Cheque,5,Coupons,6,CreditNote,7,PointsRedemption,8,DiscountVoucher,9,CashReturn,10,CreditSale,11,CreditCardCharges,12,DebitCardCharges,13,TotalDiscount,14,EPayment,15,EPaymentCharges,16,CashExchange,17,CouponExchange,18,CreditNoteExchange,19,PrePaidTopup,21,Wallet,22,Sodexo", NumberOfDecimals, true);

                // Detail-line Fixed field with the list "0,Normal,1,Item
                // exchange,2,Spoilage,3,Complimentary" stored as int.
                case "iProductType":
                    return CreateVoucherExtraField("Product Type", "iProductType", VoucherType, MasterDataType.Fixed, 60, "", 0, "0,Normal,1,Item exchange,2,Spoilage,3,Complimentary", NumberOfDecimals, true);

                // Detail-line Integer, editable but hidden, built inline because the helper leaves
                // Integer without a column type.
                case "iChildCount":
                        return new VWVoucherFields
                    {
                        sCaption = "Child Count",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Integer,
                        bBody = true,
                        sColumnToType = "int", 
                        iMaxSize = 60, 
                        bReadOnly = false, 
                        bHidden = true, 
                        FormulaBehaviour = 0 
                    };

                // Detail-line text in varchar(60), editable and hidden, so the value is stored as
                // text rather than a number.
                case "txtDynamicSetRate":
                        return new VWVoucherFields
                    {
                        sCaption = "Dynamic Set Rate",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "varchar(60)", 
                        iMaxSize = 60, 
                        bReadOnly = false, 
                        bHidden = true, 
                        FormulaBehaviour = 0 
                    };

                  // Same hidden, editable varchar(60) detail-line text shape as Dynamic Set Rate.
                  case "txtServiceCharge":
                        return new VWVoucherFields
                    {
                        sCaption = "Service Charge",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "varchar(60)", 
                        iMaxSize = 60, 
                        bReadOnly = false, 
                        bHidden = true, 
                        FormulaBehaviour = 0 
                    };

                  // Detail-line text in varchar(490). It sets no read-only, hidden or formula
                  // flags, so those keep what the new object holds.
                  case "sLineNarration":
                        return new VWVoucherFields
                    {
                        sCaption = "Line Narration",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "varchar(490)",
                        iMaxSize = 490
                    };


                // Visible, editable detail-line Integer.
                case "iSetQty":
                    return new VWVoucherFields
                    {
                        sCaption = "SetQty",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Integer,
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // Hidden, editable detail-line Integer.
                case "iDynamicSetSlNo":
                    return new VWVoucherFields
                    {
                        sCaption = "Dynamic Set SlNo",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Integer,
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // The key is sComments while the caption reads Kitchen Comments. It is editable
                // nvarchar(255) detail text.
                case "sComments":
                    return new VWVoucherFields
                    {
                        sCaption = "Kitchen Comments",
                        sFieldName = "sComments",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "nvarchar(255)",
                        iMaxSize = 255,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // Image type with an "image" SQL column and no size. It is built inline because
                // the helper has no Image branch.
                case "iCommentsImage":
                    return new VWVoucherFields
                    {
                        sCaption = "Comments image",
                        sFieldName = "iCommentsImage",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Image,
                        bBody = true,
                        sColumnToType = "image",
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };


                // Detail-line Fixed list "0,New,1,Order,2,Prepared,3,Served", stored as int and
                // editable.
                case "iKotStatus":
                    return new VWVoucherFields
                    {
                        sCaption = "KotStatus",
                        sFieldName = "iKotStatus",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Fixed,
                        sDefaultValue = "0" + ",New," + "1" + ",Order," + "2" + ",Prepared," + "3" + ",Served",
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

            // Detail-line Account lookup with link 1112. Despite the caption, it stores an int id.
            case "iVoidRemarks":
                    return new VWVoucherFields
                    {
                        sCaption = "Void Remarks",
                        sFieldName = "iVoidRemarks",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        iMasterLink = 1112,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0

                    };

            // Detail-line Fixed list "0,None,1,Starter,2,Main course,3,Dessert".
            case "iServePriority":
                    return new VWVoucherFields
                    {
                        sCaption = "Serve priority",
                        sFieldName = "iServePriority",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Fixed,
                        sDefaultValue = "0" + ",None," + "1" + ",Starter," + "2" + ",Main course," + "3" + ",Dessert",
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

            // Hidden, read-only detail text in varchar(60) that holds the rate as text.
            case "sRate":
                    return new VWVoucherFields
                    {
                        sCaption = "Text Rate",
                        sFieldName = "sRate",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "varchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

            // Same hidden text shape as Text Rate, for the gross value.
            case "sGross":
                    return new VWVoucherFields
                    {
                        sCaption = "Text Gross",
                        sFieldName = "sGross",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "varchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

             // Hidden, read-only nvarchar(60) detail text.
             case "sSplitVNo":
                    return new VWVoucherFields
                    {
                        sCaption = "Split Voucher No",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

            // Detail-line twin of the iTaxCodeFooter case: the same column name and link 13, but
            // bBody true and hidden.
            case "iTaxCode":
                    return new VWVoucherFields
                    {
                        sCaption = "Tax Name",
                        sFieldName = "iTaxCode",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 13,
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

            // Read-only nvarchar(255) detail text that is visible.
            case "sComplimentaryRemarks":
                    return new VWVoucherFields
                    {
                        sCaption = "Complimentary Remarks",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "nvarchar(255)",
                        iMaxSize = 255,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };
                // The only case whose master link comes from a parameter, TaxCodeMasterTypeId,
                // rather than a literal. Its default is the literal "#taxcode".
                case "TaxCode":
                    return new VWVoucherFields
                    {
                        sCaption = "Tax Code",
                        sFieldName = "TaxCode",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = TaxCodeMasterTypeId,
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0,
                        sDefaultValue = "#taxcode",

                    };
                // The key sCaption produces an editable nvarchar(120) detail column named
                // sCaption, with the caption "Caption".
                case "sCaption":
                   return new VWVoucherFields
                    {
                        sCaption = "Caption",
                        sFieldName = "sCaption",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "nvarchar(120)",
                        iMaxSize = 120,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                        
                    };

                // Same editable nvarchar(120) detail-text shape as the sCaption case.
                case "sOccasion":
                    return new VWVoucherFields
                    {
                        sCaption = "Occasion",
                        sFieldName = "sOccasion",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "nvarchar(120)",
                        iMaxSize = 120,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // Text kept in varchar(10) while iMaxSize is set to 60. It is hidden and editable
                // on detail lines.
                case "iPOSSlNo":
                    return new VWVoucherFields
                    {
                        sCaption = "POS SlNo",
                        sFieldName = "iPOSSlNo",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "varchar(10)",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // Hidden, editable nvarchar(100) detail text.
                case "sPosBarcode":
                    return new VWVoucherFields
                    {
                        sCaption = "Pos Barcode",
                        sFieldName = FieldName,
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Text,
                        bBody = true,
                        sColumnToType = "nvarchar(100)",
                        iMaxSize = 100,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };

                // Editable detail-line Account lookup with link 1115.
                case "iKdsId":
                    return new VWVoucherFields
                    {
                        sCaption = "Kds Name",
                        sFieldName = "iKdsId",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.Account,
                        iMasterLink = 1115,
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };

                // External lookup where the display and value members are both iId, so the list
                // shows the same id it stores.
                case "iKdsConfigId":
                    return new VWVoucherFields
                    {
                        sCaption = "Kds Configuration",
                        sFieldName = "iKdsConfigId",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.External,
                        sExternalTableName = "mPos_KdsConfiguration",
                        sExternalDisplayMember = "iId",
                        sExternalValueMember = "iId",
                        bBody = true,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0
                    };


            }

            // Reached for any name no case matched, including null, so callers must check for null
            // before using the result.
            return null;
        }

        /// <summary>
        /// Builds the Created User header field as an External lookup that shows sLoginName and
        /// stores iUserId from the same table as iDiscApprdBy. The iCreatedUser case calls it, and
        /// it can also be called directly with just the voucher type. Each call returns a new,
        /// read-only, visible definition.
        /// </summary>
        public static VWVoucherFields GetCreatedUserStructure(int VoucherType)
        {
            return new VWVoucherFields
                    {
                        sCaption = "Created User",
                        sFieldName = "iCreatedUser",
                        iVoucherType = VoucherType,
                        iDataTypeId = (Byte)MasterDataType.External,
                        sExternalTableName = "mSec_Users",
                        sExternalDisplayMember = "sLoginName",
                        sExternalValueMember = "iUserId",
                        bBody = false,
                        sColumnToType = "int",
                        iMaxSize = 60,
                        bReadOnly = true,
                        bHidden = false,
                        FormulaBehaviour = 0
                    };
        }
    }
}
