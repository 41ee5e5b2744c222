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
		CheckBoxColumn = CheckBox
	}
}
