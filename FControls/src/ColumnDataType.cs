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
		// 010's budget planning: its tick and text columns
		CheckBoxColumn = Boolean,
		TextBoxColumn = String,
		// 028's copy-document screen: any value, and an amount not below zero; numbered on
		Others = Object,
		MoneyPositive = 48,
		// 015's GSTR-2 missing-masters window: its tick column
		BOOLEAN = Boolean,
		// 015's credit/debit note windows: the inclusive-tax tick, the invoice number, the amounts
		BoolType = Boolean,
		Char = String,
		Float = Decimal,
		// 010's PDC conversion's name of the yes/no cells
		Bool = Boolean,
		// 028's hire-purchase sale: its names of the date, amount, whole-number and date-time
		// columns; a short whole number has none: numbered on
		NumericDate = Date,
		NumericFloat = Decimal,
		NumericInt = Integer,
		NumericLong = Long,
		NumericDouble = Double,
		NumericByte = Byte,
		DateTimeType = DateTime,
		NumericShort = 49,
		// 028's bill adjustment: its names of the text, number, amount, whole-number, tick and
		// multi-line columns (other names)
		DecimalColumn = Decimal,
		NumericColumn = Numeric,
		TextColumn = String,
		IntegerColumn = Integer,
		IntegerType = Integer,
		DoubleColumn = Double,
		Bit = Boolean,
		CheckStateColumn = Boolean,
		LargeInt = Long,
		MultiLineText = String,
		Nvarchar = String,
		Short = NumericShort,
		ttInt = Integer,
		ttLong = Long,
		ttNumeric = Numeric,
		ttSmallInt = NumericShort,
		// 028's barcode print: its tick and text columns
		BOOL = Boolean,
		ALPHA_NUMERIC = String,
	}
}
