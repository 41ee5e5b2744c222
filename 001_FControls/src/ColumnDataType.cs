namespace FControls
{
	/// <summary>
	/// Data type of a grid column's values; order fixes the numeric values.
	/// </summary>
	public enum ColumnDataType
	{
		String,
		Numeric,
		Integer,
		Decimal,
		Byte,
		Double,
		Boolean,
		Object,
		Date,
		Time,
		DateTime,
		Long,
		// the name other screens give the same type
		CheckBox = Boolean,
		Text = String,
		TextType = String,
		NumericType = Numeric,
		BooleanType = Boolean,
		DecimalType = Decimal,
		BooleanData = Boolean,
		Int = Integer,
		Int32 = Integer,
		Number = Numeric,
		TextBox = String,
		Currency = Decimal,
		Amount = Decimal,
		StringType = String,
		STRING = String,
		ColumnStringType = String,
		Character = String,
		Both = String,
		IntType = Integer,
		INTEGER = Integer,
		DoubleType = Double,
		DECIMAL = Decimal,
		ColumnDecimalType = Decimal,
		NUMERIC = Numeric,
		_String = String,
		_Integer = Integer,
		Other = Object,
		NumericDecimalTextBox = Decimal,
		IntergerTextBox = Integer,
		None = String,
		NumericTextBox = Decimal,
		Quantity = Decimal,
		Percentage = Decimal,
		FInteger = Integer,
		FDouble = Double,
		Error = Boolean,
		// the voucher entry screen's names; no source gives their numbers: numbered on
		Int64 = 47,
		// 028's bins popup: a tick column, and a column holding an array of numbers (the bin's products)
		CheckBoxType = Boolean,
		NumericArrayType = Object,
		// 028's copy-document screen: any value, and an amount not below zero; numbered on
		Others = Object,
		MoneyPositive = 48,
		// 010's PDC conversion's name of the yes/no cells
		Bool = Boolean,
	}
}
