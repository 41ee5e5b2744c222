/*
 * Assigns a fixed numeric code to each of 119 .NET exception type names, from 1001 to 1119 with no
 * gaps or repeats. The enum has no behaviour of its own: ToString gives a member's name,
 * Enum.Parse reads a name back, and a cast gives the number, so renaming a member changes its text
 * but keeps its code.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Net.Mail;

namespace TelbeDex
{
	#region eErrorCode
	/// <summary>
	/// The underlying type is int by default, so casting any int, even one outside 1001–1119, still
	/// succeeds; only Enum.IsDefined tells such a value apart from a listed code.
	/// </summary>
	public enum eErrorCodes
	{
		/// <summary>
		/// Numbering starts at 1001, so no member equals 0 and default(eErrorCodes) matches none of
		/// the names. The members are plain identifiers, not references to the exception types, so
		/// any link to a thrown exception can only come from matching text such as its type Name.
		/// </summary>
		ArgumentNullException = 1001,
		ArgumentException = 1002,
		AccessViolationException = 1003,
		AggregateException = 1004,
		AppDomainUnloadedException = 1005,
		ApplicationException = 1006,
		ArgumentOutOfRangeException = 1007,
		ArithmeticException = 1008,
		ArrayTypeMismatchException = 1009,
		BadImageFormatException = 1010,
		CannotUnloadAppDomainException = 1011,
		ContextMarshalException = 1012,
		DataMisalignedException = 1013,
		DivideByZeroException = 1014,
		DllNotFoundException = 1015,
		DuplicateWaitObjectException = 1016,
		EntryPointNotFoundException = 1017,
		ExecutionEngineException = 1018,
		FieldAccessException = 1019,
		FormatException = 1020,
		IndexOutOfRangeException = 1021,
		InsufficientMemoryException = 1022,
		InvalidCastException = 1023,
		InvalidOperationException = 1024,
		InvalidProgramException = 1025,
		InvalidTimeZoneException = 1026,
		MemberAccessException = 1027,
		MethodAccessException = 1028,
		MissingFieldException = 1029,
		MissingMemberException = 1030,
		MissingMethodException = 1031,
		MulticastNotSupportedException = 1032,
		NotCancelableException = 1033,
		NotFiniteNumberException = 1034,
		NotImplementedException = 1035,
		NotSupportedException = 1036,
		NullReferenceException = 1037,
		ObjectDisposedException = 1038,
		OperationCanceledException = 1039,
		OutOfMemoryException = 1040,
		OverflowException = 1041,
		PlatformNotSupportedException = 1042,
		RankException = 1043,
		StackOverflowException = 1044,
		SystemException = 1045,
		TimeoutException = 1046,
		TimeZoneNotFoundException = 1047,
		TypeAccessException = 1048,
		TypeInitializationException = 1049,
		TypeLoadException = 1050,
		TypeUnloadedException = 1051,
		UnauthorizedAccessException = 1052,
		UriFormatException = 1053,
		/// <summary>
		/// From here on the members leave the core System group. The names come in blocks from the
		/// SQL client, collections, IO, reflection, interop, security, threading, data, SqlTypes,
		/// XML and component-model areas, each block numbered straight on from the one before.
		/// </summary>
		SqlException = 1054,
		KeyNotFoundException = 1055,
		DirectoryNotFoundException = 1056,
		DriveNotFoundException = 1057,
		EndOfStreamException = 1058,
		FileLoadException = 1059,
		FileNotFoundException = 1060,
		IOException = 1061,
		PathTooLongException = 1062,
		AmbiguousMatchException = 1063,
		CustomAttributeFormatException = 1064,
		InvalidFilterCriteriaException = 1065,
		COMException = 1066,
		ExternalException = 1067,
		InvalidComObjectException = 1068,
		InvalidOleVariantTypeException = 1069,
		MarshalDirectiveException = 1070,
		SafeArrayRankMismatchException = 1071,
		SafeArrayTypeMismatchException = 1072,
		SEHException = 1073,
		HostProtectionException = 1074,
		SecurityException = 1075,
		VerificationException = 1076,
		XmlSyntaxException = 1077,
		CryptographicException = 1078,
		CryptographicUnexpectedOperationException = 1079,
		AbandonedMutexException = 1080,
		SynchronizationLockException = 1081,
		ThreadAbortException = 1082,
		ThreadInterruptedException = 1083,
		ThreadStartException = 1084,
		ThreadStateException = 1085,
		WaitHandleCannotBeOpenedException = 1086,
		ConstraintException = 1087,
		DataException = 1088,
		DBConcurrencyException = 1089,
		DeletedRowInaccessibleException = 1090,
		DuplicateNameException = 1091,
		EvaluateException = 1092,
		InRowChangingEventException = 1093,
		InvalidConstraintException = 1094,
		InvalidExpressionException = 1095,
		MissingPrimaryKeyException = 1096,
		NoNullAllowedException = 1097,
		OperationAbortedException = 1098,
		ReadOnlyException = 1099,
		RowNotInTableException = 1100,
		StrongTypingException = 1101,
		SyntaxErrorException = 1102,
		TypedDataSetGeneratorException = 1103,
		VersionNotFoundException = 1104,
		DbException = 1105,
		SqlAlreadyFilledException = 1106,
		SqlNotFilledException = 1107,
		SqlNullValueException = 1108,
		SqlTruncateException = 1109,
		SqlTypeException = 1110,
		XmlException = 1111,
		InvalidAsynchronousStateException = 1112,
		InvalidEnumArgumentException = 1113,
		LicenseException = 1114,
		WarningException = 1115,
		Win32Exception = 1116,
		/// <summary>
		/// The list ends with the three mail-sending failures, so 1119 is the highest code and 1120
		/// is the next free one.
		/// </summary>
		SmtpException = 1117,
		SmtpFailedRecipientException = 1118,
		SmtpFailedRecipientsException = 1119
	}
	#endregion
}
