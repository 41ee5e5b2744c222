namespace Focus.Common.DataStructs
{
    public enum OptionControlType
    {
        VoucherType,
        ApplicationUser,
        AreaOfficeUsers,
        Bom,
        BomMaster,
        Card,
        CardGrid,
        Code,
        Combo,
        ComboBoxBind,
        DB,
        DBTable,
        DocumentAssignmentTo,
        GenderMaster,
        Generic,
        Grid,
        InTransaction,
        List,
        ListMulti,
        MainBom,
        Master,
        MasterCodeControl,
        Masters,
        NewDB,
        NoteType,
        OtherMaster,
        PROPERTY_CONTROL,
        Person,
        PkgMaster,
        Process,
        ProcessMaster,
        Report,
        TABLE_VIEW,
        Table,
        TableOrView,
        Tooltip,
        Unit,
        VendorMaster,
        WorkflowObject,
        GROUP,
        User,
        Location,
        Regional,
        POST,
        DataView,
        Optional,
        MasterTable,
        COMBOBOX,
        OPTIONCONTROL,
        InventoryOnly,
        AccountsOnly,
        InventoryPopup,
        AccountsPopup,
        InventoryMultiple,
        LookUp,
        Tag,
        radioMasterList,
        MasterOption,
        FMasterListBox,
        ComboItem,
        Windows,
        Select,
        ByMasterType,
        // a master look-up that lets the user add a new master
        Addable,
        // a plain look-up list with no extra columns
        Simple,
        // a look-up of one master type's masters by its MasterTypeId (028's wndSkidDefinition)
        StandardOption,
        // a look-up of the master types themselves (cCore_MasterDef), 028's grdAdjustExchange
        MasterType,
        // 028's voucher screens: a look-up list searched as the user types, with (SearchComboGrid)
        // or without a drop-down; a master look-up by MasterTypeId (Inbuilt)
        SearchComboGrid,
        SearchGrid,
        Inbuilt,
        // 010's quantity-wise allocation: a master look-up searched as the user types
        OptionControlSearchMaster,
        // 010's stock allocation and cheque discounting: a look-up on a view, the master types
        // (another name), the current financial year's look-up
        View,
        Mastertype = MasterType,
        CurrentFinancialYear,
        // 015's advance-tax window: a look-up on a table or view (its name, filter, display and key columns)
        Basic = TableOrView,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Control = 74,
        INV_TEXT_COMBOWITHDIALOG = 75,
        INV_TEXT_COMBOWITHDIALOG2 = 76,
        InsCode = 77,
        MultiSelect = 78,
        // 028's bins popup: the product category look-up (the masters of the category's master type)
        ProductCategory = StandardOption,
        // 028's copy-document screen: the look-up shown as a panel and the pick list loaded at
        // once; numbered on
        LookupPanel = 79,
        PreloadPickList = 80,
        // 010's PDC conversion: a look-up of the documents (cCore_Vouchers) of a voucher type;
        // numbered on
        Voucher = 81,
        // 015's unregistered-dealer purchase grid: a master look-up searched as the user types, keyed
        // by the master's id (another name)
        AutoSuggestWithKey = OptionControlSearchMaster,
        // 015's note-tax windows: the product and account look-ups on their views (filter and
        // columns given), the look-ups on a named table
        ItemMaster = TableOrView,
        Account = TableOrView,
        TableWiseOptionControl = TableOrView,
        // 028's hire-purchase sale: a master look-up by MasterTypeId (Inbuilt, also named Core)
        // and a look-up on a table or view (TableView, PrimaryColumn, DisplayColumn given)
        MasterSelectionControl = Inbuilt,
        Core = Inbuilt,
        OtherSelectionControl = TableOrView,
        // 010's day end: the product look-up of its stock and wastage grids (a master look-up by
        // MasterTypeId)
        Product = Inbuilt,
        // 015's voucher fields mapping: its account look-ups on a named view
        Text = TableOrView,
        // 010's assigned-users control: a master look-up by MasterTypeId (another name)
        MasterControl = Inbuilt,
        // 028's bill adjustment: its names of the master, all-masters, database, option-control
        // and combo look-ups (other names)
        AllMasters = Masters,
        CMB_DB_OPTION = DB,
        MASTER = Master,
        ReadOnlyCombo = Combo,
        comboboxEditable = Combo,
        optControl = OPTIONCONTROL,
        seloptControl = OPTIONCONTROL,
        // 010's stock reconciliation: a look-up on a table or view (TableOrViewName, PrimaryColumn
        // given), and a master's name by MasterTypeId (another name)
        FocusLookup = TableOrView,
        DropDown = Inbuilt,
        // 010's PDC and bank reconciliation screens: an account look-up by MasterTypeId with a
        // filter, and look-ups of the vouchers table (TableView)
        Filter = Inbuilt,
        SingleTable = TableOrView,
        Vouchers_Transtype_DayBook = TableOrView,
        // 010's PDC voucher details: its customer and bank filters (account look-ups by MasterTypeId)
        Prefix = Inbuilt,
        // 028's VAT return screen: the accounts of the master type it is given (MasterTypeId)
        TransactionMasterPrint = Inbuilt,
        // 015's GST preferences: look-ups on a named table or view (TableView, Filter, DisplayColumn,
        // PrimaryColumn given; other names)
        GeneralType = TableOrView,
        FTagControl = TableOrView,
        OptionBox = TableOrView,
    }
}
