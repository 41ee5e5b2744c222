/*
 * Defines enums shared by the point-of-sale business objects: hotkey choices, report kinds,
 * validation results, voucher validity, zero-rate handling, user roles, serving order,
 * manager-verified actions and transaction modes. Description attributes hold display text, and
 * UserType and UserManagerVerification carry data contract attributes so they can be serialized by
 * name.
 */
using Focus.Common.Extensions;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// F2 to F12 use their key number as value, so 1 is unused; PleaseSelect is the zero default
    /// and the modifier keys continue at 13 to 15.
    /// </summary>
    public enum ShortcutHotkey
    {
        [Description("Please Select...")]
        PleaseSelect = 0,

        [Description("F2")]
        F2 = 2,

        [Description("F3")]
        F3 = 3,

        [Description("F4")]
        F4 = 4,

        [Description("F5")]
        F5 = 5,

        [Description("F6")]
        F6 = 6,

        [Description("F7")]
        F7 = 7,

        [Description("F8")]
        F8 = 8,

        [Description("F9")]
        F9 = 9,

        [Description("F10")]
        F10 = 10,

        [Description("F11")]
        F11 = 11,

        [Description("F12")]
        F12 = 12,

        [Description("Ctrl")]
        Ctrl = 13,

        [Description("Alt")]
        Alt = 14,

        [Description("Ctrl+Alt")]
        CtrlAlt = 15,
    }

    /// <summary>
    /// Backed by sbyte, so stored values stay within 0 to 2 here.
    /// </summary>
    public enum XReportType : sbyte
    {
        XReportCounter = 0,
        XReportOutlet = 1,
        ZReport = 2,
    }

    /// <summary>
    /// Only None is implicit zero; the other members count up from it, ending with
    /// AlreadyGivenToOtherMember at 5.
    /// </summary>
    public enum ValidationMessage : byte
    {
        None,
        RegistrationNotExist,
        SeriesNumberNotFound,
        SeriesNumberInvalid,
        SeriesNumberInTransaction,
        AlreadyGivenToOtherMember
    }

    public enum VoucherValidityType
    {
        None,
        SpecificValidity,
        MonthValidity
    }

    public enum WarnIfRateIsZero
    {
        None = 0,
        WarnAndContinue = 1,
        NotAllowed = 2
    }

    [Serializable]
    [DataContract]
    public enum UserType
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Manager = 1,

        [EnumMember]
        Owner = 2,

        [EnumMember]
        Cashier = 3,

        [EnumMember]
        Supervisor = 4,

        [EnumMember]
        Waiter = 5
    }

    public enum ServePriority
    {
        /// <summary>
        /// Default is zero, so an unset priority reads as Default.
        /// </summary>
        Default = 0, Starter = 1, MainCourse = 2, Desert = 3
    }

    /// <summary>
    /// Values start at 200 and are not in declaration order: Logout is 202 and MergeBill 203, so
    /// sorting by value puts Logout first.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum UserManagerVerification
    {
        [EnumMember]
        [Description("Bill Actions")]
        BillActions = 200,

        [EnumMember]
        [Description("Split Bill")]
        SplitBill = 201,

        [EnumMember]
        [Description("Merge Bill")]
        MergeBill = 203,

        [EnumMember]
        [Description("Logout")]
        Logout = 202
    }

    /// <summary>
    /// Four modes share the text "Sales Transaction", so a description cannot be mapped back to one
    /// mode; values 6 to 9 and 14 to 17 are unused.
    /// </summary>
    [Serializable]
    public enum TransactionModes
    {
        Dummy = 0,

        [Description("Sales Transaction")]
        NewPosSales = 1,

        [Description("Edit Transaction")]
        EditPosSales = 2,

        [Description("Sales Transaction")]
        HomeDelivery = 3,

        [Description("Sales Transaction")]
        HomeDeliveryFeedBack = 4,

        [Description("Sales Transaction")]
        SplitBillSales = 5,

        [Description("Preorder Transaction")]
        NewPreOrder = 10,

        [Description("View Preorder")]
        ViewPreOrder = 11,

        [Description("Edit Preorder")]
        EditPreOrder = 12,

        [Description("Preorder Collection")]
        PreOrderCollection = 13,

        [Description("Purchase Order")]
        PurchaseOrder = 18,
    }
}
