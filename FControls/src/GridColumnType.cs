namespace FControls
{
	/// <summary>
	/// Editor or display control used for a grid column's cells.
	/// </summary>
	public enum GridColumnType
	{
		TextBox,
		CheckBox,
		Combobox,
		Date,
		Time,
		OptionControl,
		FTextBox,
		SpinControl,
		DocumentControl,
		Image,
		ImageText,
		Object,
		PopUp,
		FPasswordBox,
		// the names other screens give the same editors
		Text = TextBox,
		Numeric = FTextBox,
		NumericTextBox = FTextBox,
		MasterCombo = OptionControl,
		AutoComplete = OptionControl,
		ComboBox = Combobox,
		text = TextBox,
		Note = TextBox,
		Integer = FTextBox,
		Option = OptionControl,
		Check = CheckBox,
		OptionList = OptionControl,
		NormalText = TextBox,
		Native = TextBox,
		AmountBox = FTextBox,
		FOptionControl = OptionControl,
		FOptionControlOpenMasterWindow = OptionControl,
		Label = TextBox,
		// 015's GSTR-1 summary grid's names
		iLabelColumn = TextBox,
		iCheckBoxColumn = CheckBox,
		WPFControl = Object,
		TextBlock = TextBox,
		Textbox = TextBox,
		Amount = FTextBox,
		Float = FTextBox,
		ComboBoxEditable = Combobox,
		AutoFillTextBox = OptionControl,
		None = TextBox,
		Control = OptionControl,
		ReadOnlyNumeric = FTextBox,
		CellList = OptionControl,
		Browse = OptionControl,
		TextArea = TextBox,
		DatePicker = Date,
		RadioButton = CheckBox,
		TextBoxColumn = TextBox,
		CheckBoxColumn = CheckBox,
		DateTime = Date,
		Number = FTextBox,
		UnboundNumeric = FTextBox,
		OptionsType = OptionControl,
		NumericUpDown = SpinControl,
		OptionField = OptionControl,
		TextColumn = TextBox,
		OptionControlCell = OptionControl,
		NumericEditableCell = FTextBox,
		// 015's bulk e-invoice screen: its plain (read-only) columns
		Normal = TextBox,
		// the voucher entry screen's names; no source gives their numbers: numbered on
		CheckControl = 55,
		CheckTextControl = 56,
		Decimal = 57,
		Filter = 58,
		Formula = 59,
		LookUp = 60,
		NameFilter = 61,
		Percentage = 62,
		PlusMinusTextBox = 63,
		TextEdit = 64,
		TextEdit_DialogButton = 65,
		Value = 66,
		Word_Wrap = 67,
		// the names 028's copy-document screen gives the look-up and drop-down columns
		Lookup = OptionControl,
		DropDown = Combobox,
		// 015's credit/debit note windows: the product look-up on a view, the invoice date (a packed
		// date, picked or typed in its mask); their account column's Custom is 010's below
		LOV = OptionControl,
		DateTimePicker = Date,
		MaskedTextbox = Date,
		// 010's PDC conversion's hidden key columns
		Custom = TextBox,
		// 028's hire-purchase sale: its look-up, date, time and multi-line text columns
		Comboxbox = Combobox,
		DateType = Date,
		TimType = Time,
		MultilineEdit = TextBox,
		// 015's voucher fields mapping: its field drop-downs and its account look-ups on a view
		Combo = Combobox,
		OptCode = OptionControl,
		// 010's assigned-users control: the rows' tick column
		CheckBoxSelector = CheckBox,
		// 028's bill adjustment: its names of the text, amount, tick, date, look-up and button
		// cells (other names)
		AlphaNumericTextBox = TextBox,
		Checkbox = CheckBox,
		DateRange = Date,
		Default = TextBox,
		Formatted = TextBox,
		MoneyTextBox = FTextBox,
		NVOptBox = OptionControl,
		NarrationButton = PopUp,
		NoEdit = TextBox,
		RDate = Date,
		String = TextBox,
		TextBoxButton = PopUp,
		TextBoxWithOption = OptionControl,
		// 010's stock reconciliation: its text columns and its product/unit look-ups
		Editable = TextBox,
		Product = OptionControl,
		// 010's budget planning: its amount columns
		DigitColumn = FTextBox,
		// 028's barcode print: its tick column (the only one it makes a data column, read back as
		// "True"), its product look-up and its plain quantity column
		Data = CheckBox,
		Master = OptionControl,
		// 010's PDC and bank reconciliation grids: their date and look-up columns
		DateColumn = Date,
		OptionColumn = OptionControl,
		OptionsPicker = OptionControl,
		// 015's GST preferences: the credentials grids' password, tag look-up and validate-button cells
		// (other names)
		TextBoxPassword = FPasswordBox,
		Password = FPasswordBox,
		OptionType = OptionControl,
		Autocompletion = OptionControl,
		Button = PopUp,
	}
}
