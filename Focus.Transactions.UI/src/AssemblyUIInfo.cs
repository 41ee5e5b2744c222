/*
 * Declares the shared enums and routed-event delegate types used by the transactions UI. None of
 * them holds state or runs logic, so each member's meaning comes from the code that switches on or
 * raises it.
 */
namespace Focus.Transactions.UI
{
/// <summary>
/// Backed by byte, so members take 0 to 5 in declaration order, and reordering them changes the
/// stored number of every later member.
/// </summary>
public enum CallingDisplayFrom : byte {
    LoadTransaction,
    LoadLink,
    LoadLinkFromHeader,
    Display,
    LoadLinkWithSourceInfo,
    CopyDocument
}

/// <summary>
/// ClickButton and ClickButtonType share names but not numbers: Preview is 3 here and 2 in
/// ClickButtonType. Converting one to the other by numeric value would therefore land on the wrong
/// member.
/// </summary>
public enum ClickButton : byte {
    New,
    Modify,
    EmailOption,
    Preview,
    Print,
    Cancel,
    SendMail,
    CreateDocSet,
    EditDocSet,
    PrintAndSendMail,
    ToPDF,
    ToExcel
}

public enum ClickButtonType : byte {
    New,
    Modify,
    Preview,
    Print,
    Reprint,
    Cancel
}

/// <summary>
/// Unlike the byte-backed enums around it, this one is int-backed, with members running from 0 to
/// 12.
/// </summary>
public enum ColumnPropertyType : int {
    Width,
    GroupName,
    AliasName,
    Function,
    Formula,
    DataType,
    Alignment,
    Miscellaneous,
    OtherOptions,
    Deleted,
    FontChanged,
    ColumnFilter,
    ToolTip
}

public enum LinkField : byte {
    /// <summary>
    /// The first five members take 0 to 4 implicitly, so the explicit values from 5 continue the
    /// sequence with no gap. A member inserted before NA would shift NA to 5 and clash with
    /// AlternateQuantity.
    /// </summary>
    Amount,
    Gross,
    Net,
    Quantity,
    NA,
    // the voucher entry screen's names; no source gives their numbers: numbered on
    AlternateQuantity = 5,
    OriginalAmount = 6,
    OriginalGross = 7,
    OriginalValue = 8,
    Value = 9,
}

public enum SearchType {
    Content,
    Begin,
    End
}

public enum TranHomeRibbon {
    /// <summary>
    /// Each Description attribute holds a control-name string that can be read through reflection
    /// to tie a member to its ribbon button. The enum value itself is only its position, 0 to 12.
    /// </summary>
    [System.ComponentModel.Description("btn_New")]
    NewVoucher,
    [System.ComponentModel.Description("btn_Edit")]
    EditVoucher,
    [System.ComponentModel.Description("btn_Print")]
    PrintVoucher,
    [System.ComponentModel.Description("btn_Delete")]
    DeleteVoucher,
    [System.ComponentModel.Description("btn_Authorize")]
    AuthorizeVoucher,
    [System.ComponentModel.Description("btn_Suspend")]
    SuspendVoucher,
    [System.ComponentModel.Description("btn_Reject")]
    RejectVoucher,
    [System.ComponentModel.Description("btn_Convert")]
    ConvertVoucher,
    [System.ComponentModel.Description("btn_Printbarcode")]
    PrintBarcode,
    [System.ComponentModel.Description("btn_ExporttoXML")]
    ExportToXML,
    [System.ComponentModel.Description("btn_VoucherWizard")]
    VoucherWizard,
    [System.ComponentModel.Description("btn_Close")]
    CloseVoucher,
    [System.ComponentModel.Description("btn_ChequeReturn")]
    ChequeReturn
}

/// <summary>
/// All four delegates have the WPF routed handler shape, so any method taking (object,
/// RoutedEventArgs) can be bound to any of them.
/// </summary>
public delegate void OnAddPaymentMethod(object sender,           
	           System.Windows.RoutedEventArgs e);

public delegate void OnDeletePaymentMethod(object sender,
               System.Windows.RoutedEventArgs e);

public delegate void OnPickAmount(object sender,
               System.Windows.RoutedEventArgs e);

public delegate void OnTextPickAmount(object sender,
               System.Windows.RoutedEventArgs e);
}
