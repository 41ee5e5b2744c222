using System;
using System.Xml;
using System.Xml.XPath;
using SyntaxLayer;
using SqlServerSL;
using OracleSL;
using MySqlSL;

namespace Focus.DataLayer
{
	#region SQL Function Enumerations
	/// <summary>
	/// The backing type is byte, and None = 0 is the default value. An unset or unrecognised
	/// configuration therefore reads as None.
	/// </summary>
	public enum DatabaseType : byte
	{
		None = 0,
		SqlServer,
		Oracle,
		MySql,
	};
	#endregion

	/// <summary>
	/// Each SQL_ method takes a SQL expression as text and returns the active provider's text for
	/// that function. None of them builds or runs a command themselves.
	/// </summary>
	public static class FDataLayer
	{
		#region Data Members
		/// <summary>
		/// Active Database Type assigned in the configuration XML file.
		/// </summary>
		private static DatabaseType m_objType = GetDBType();
		#endregion

		#region Methods
		/// <summary>
		/// Get the syntax layer for active Database Type
		/// </summary>
		/// <returns>Syntax layer of the active Database Type</returns>
		public static ISyntaxLayer GetSyntaxLayer()
		{
			// The switch covers only the three known databases. Any other value, including None,
			// falls through to the null return.
			switch (m_objType)
			{
				case DatabaseType.SqlServer:
					return SqlServerSyntax.Instance;

				case DatabaseType.Oracle:
					return OracleSyntax.Instance;

				case DatabaseType.MySql:
					return MySqlSyntax.Instance;
			}

			// Reached when m_objType is None. Every SQL_ method below uses the result without a
			// check.
			return null;
		}

		/// <summary>
		/// Function for getting the active database type
		/// </summary>
		/// <returns>Database Type</returns>
		private static DatabaseType GetDBType()
		{
			// Load the Configuration XML file.
			XmlDocument objDocument = new XmlDocument();
			// The path is taken from this assembly's own location, not the process working
			// directory, so the config must sit in an XMLFiles folder beside the library.
			Uri uriPath = new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
			string strDir = Uri.UnescapeDataString(uriPath.AbsolutePath.Substring(0, uriPath.AbsolutePath.LastIndexOf('/') + 1));
			strDir += "XMLFiles/DbConfig.xml";
			objDocument.Load(strDir);

			string strType = string.Empty;
			XPathNavigator objNavigator;
			XPathDocument objPath = new XPathDocument(strDir);
			objNavigator = objPath.CreateNavigator();
			XPathNodeIterator nodeIt;
			// The config layout is expected to be a DatabaseConfig root with Database children
			// carrying Active and Type attributes.
			string strPath = "/DatabaseConfig/Database";

			// Get the Database type which is active
			nodeIt = objNavigator.Select(strPath);
			// The first Database element with Active="1" and a recognised Type wins, and later
			// active entries are ignored. An active entry whose Type is not recognised is skipped,
			// and the search goes on to the next element.
			while (nodeIt.MoveNext())
			{
				//Check the status of the Database
				string strStatus = nodeIt.Current.GetAttribute("Active", "");
				// GetAttribute returns an empty string, not null, when the attribute is absent, so
				// Equals is always called on a real string. Only the exact text "1" counts as
				// active; "true" or " 1" do not.
				if (strStatus.Equals("1"))
				{
					strType = nodeIt.Current.GetAttribute("Type", "");
					// Type matching is exact and case-sensitive. The config spelling "SQLServer"
					// differs in case from the enum name SqlServer, so both must be kept as
					// written.
					switch (strType)
					{
						case "SQLServer":
							return DatabaseType.SqlServer;

						case "MySql":
							return DatabaseType.MySql;

						case "Oracle":
							return DatabaseType.Oracle;
					}
				}
			}

			// Reached when the file has no Database element, none is active, or no active one has
			// a recognised Type.
			return DatabaseType.None;
		}
		#endregion

		#region SQL String Functions

		#region Conversion Functions



		/// <summary>
		/// SQL Compliant Function for ISNULL
		/// </summary>
		/// <param name="checkExpression">Value</param>
		/// <param name="replacementValue">Replacement Value</param>
		/// <returns>SQL Function for ISNULL</returns>
		public static string SQL_ISNULL(string checkExpression, string replacementValue)
		{
			// The provider is looked up on every call rather than cached here. It always resolves
			// to the same instance because m_objType never changes after start-up.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// The arguments are SQL text and are passed through unchanged, so any quoting or
			// escaping is up to the caller.
			return syntaxLayer.SQL_ISNULL(checkExpression,  replacementValue);
		}
		#endregion

		/// <summary>
		/// SQL Compliant Function for LTRIM
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for LTRIM</returns>
		public static string SQL_LTRIM(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_LTRIM(expression);
		}

		/// <summary>
		/// SQL Compliant Function for ASCII
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for ASCII</returns>
		public static string SQL_ASCII(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_ASCII(expression);
		}

		/// <summary>
		/// SQL Compliant Function for CHAR
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for CHAR</returns>
		public static string SQL_CHAR(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_CHAR(expression);
		}

		/// <summary>
		/// SQL Compliant Function for LEN/DATALENGTH
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for LEN/DATALENGTH</returns>
		public static string SQL_LEN(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_LEN(expression);
		}


		/// <summary>
		/// SQL Compliant Function for LOWER
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for LOWER</returns>
		public static string SQL_LOWER(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_LOWER(expression);
		}

		/// <summary>
		/// SQL Compliant Function for UPPER
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for UPPER</returns>
		public static string SQL_UPPER(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_UPPER(expression);
		}

		/// <summary>
		/// SQL Compliant Function for RTRIM
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for RTRIM</returns>
		public static string SQL_RTRIM(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_RTRIM(expression);
		}

		/// <summary>
		/// SQL Compliant Function for REVERSE
		/// </summary>
		/// <param name="expression">Value</param>
		/// <returns>SQL Function for REVERSE</returns>
		public static string SQL_REVERSE(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_REVERSE(expression);
		}

		/// <summary>
		/// SQL Compliant Function for SPACE
		/// </summary>
		/// <param name="expression">Pad Character</param>
		/// <param name="length">Length</param>
		/// <returns>SQL Function for SPACE</returns>
		public static string SQL_SPACE(string expression, string length)
		{
			// Both the pad expression and the length go to the provider as text, so a length such
			// as "10" is not checked here.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_SPACE(expression, length);
		}

		/// <summary>
		/// SQL Compliant Function for USER
		/// </summary>
		/// <param name="baseString">String on which this function is being invoked</param>
		/// <returns>SQL Function for USER</returns>
		public static string SQL_USER(this string baseString)
		{
			// baseString is never read. The extension form only allows calls such as
			// "".SQL_USER(), and the result depends only on the active provider.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_USER();
		}

		/// <summary>
		/// SQL Compliant Function for CURRENT_TIMESTAMP
		/// </summary>
		/// <param name="baseString">String on which this function is being invoked</param>
		/// <returns>SQL Function for CURRENT_TIMESTAMP</returns>
		public static string SQL_CURRENT_TIMESTAMP(this string baseString)
		{
			// baseString is never read. It only enables extension-call syntax.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_CURRENT_TIMESTAMP();
		}

		/// <summary>
		/// SQL Compliant Function for CURRENT_TIME
		/// </summary>
		/// <param name="baseString">String on which this function is being invoked</param>
		/// <returns>SQL Function for CURRENT_TIME</returns>
		public static string SQL_CURRENT_TIME(this string baseString)
		{
			// baseString is never read. It only enables extension-call syntax.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_CURRENT_TIME();
		}

		/// <summary>
		/// SQL Compliant Function for CURRENT_DATE
		/// </summary>
		/// <param name="baseString">String on which this function is being invoked</param>
		/// <returns>SQL Function for CURRENT_DATE</returns>
		public static string SQL_CURRENT_DATE(this string baseString)
		{
			// baseString is never read. It only enables extension-call syntax.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_CURRENT_DATE();
		}

		/// <summary>
		/// SQL Compliant Function for GETDATE
		/// </summary>
		/// <param name="baseString">String on which this function is being invoked</param>
		/// <returns>SQL Function for GETDATE</returns>
		public static string SQL_GETDATE(this string baseString)
		{
			// baseString is never read. It only enables extension-call syntax.
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_GETDATE();
		}
		
		/// <summary>
		/// SQL Compliant Function for DATENAME
		/// </summary>
		/// <param name="interval">Interval</param>
		/// <param name="dateTimeOffset">GETDATE</param>
		/// <returns>Formatted SQL for DATENAME</returns>
		public static string SQL_DATENAME(string interval, string dateTimeOffset)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// interval and dateTimeOffset are passed through as text. The interval names the
			// provider accepts are decided by that provider.
			return syntaxLayer.SQL_DATENAME(interval, dateTimeOffset);
		}
		#endregion

		#region SQL Math Functions
		/// <summary>
		/// SQL Compliant Function for ABS
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for ABS</returns>
		public static string SQL_ABS(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_ABS(expression);
		}

		/// <summary>
		/// SQL Compliant Function for SIGN
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for SIGN</returns>
		public static string SQL_SIGN(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_SIGN(expression);
		}

		/// <summary>
		/// SQL Compliant Function for ACOS
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for ACOS</returns>
		public static string SQL_ACOS(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_ACOS(expression);
		}

		/// <summary>
		/// SQL Compliant Function for ATAN
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for ATAN</returns>
		public static string SQL_ATAN(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_ATAN(expression);
		}

		/// <summary>
		/// SQL Compliant Function for COS
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for COS</returns>
		public static string SQL_COS(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_COS(expression);
		}

		/// <summary>
		/// SQL Compliant Function for COT
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for COT</returns>
		public static string SQL_COT(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_COT(expression);
		}

		/// <summary>
		/// SQL Compliant Function for EXP
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for EXP</returns>
		public static string SQL_EXP(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_EXP(expression);
		}

		/// <summary>
		/// SQL Compliant Function for LOG
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for LOG</returns>
		public static string SQL_LOG(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_LOG(expression);
		}

		/// <summary>
		/// SQL Compliant Function for LOG10
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for LOG10</returns>
		public static string SQL_LOG10(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_LOG10(expression);
		}

		/// <summary>
		/// SQL Compliant Function for SIN
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for SIN</returns>
		public static string SQL_SIN(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_SIN(expression);
		}

		/// <summary>
		/// SQL Compliant Function for SQRT
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for SQRT</returns>
		public static string SQL_SQRT(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_SQRT(expression);
		}

		/// <summary>
		/// SQL Compliant Function for TAN
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for TAN</returns>
		public static string SQL_TAN(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_TAN(expression);
		}

		/// <summary>
		/// SQL Compliant Function for PI
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for PI</returns>
		public static string SQL_PI(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// The expression is handed to the provider even though PI normally takes no argument.
			// Whether it is used depends on the provider.
			return syntaxLayer.SQL_PI(expression);
		}

		/// <summary>
		/// SQL Compliant Function for SQUARE
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for SQUARE</returns>
		public static string SQL_SQUARE(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_SQUARE(expression);
		}

		/// <summary>
		/// SQL Compliant Function for RAND
		/// </summary>
		/// <param name="seedExpression">Parameters</param>
		/// <returns>Formatted SQL for RAND</returns>
		public static string SQL_RAND(string seedExpression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// The seed is passed through as given, and how an empty seed is handled is up to the
			// provider.
			return syntaxLayer.SQL_RAND(seedExpression);
		}

		/// <summary>
		/// SQL Compliant Function for RADIANS
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for RADIANS</returns>
		public static string SQL_RADIANS(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_RADIANS(expression);
		}

		/// <summary>
		/// SQL Compliant Function for DEGREES
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for DEGREES</returns>
		public static string SQL_DEGREES(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_DEGREES(expression);
		}

		/// <summary>
		/// SQL Compliant Function for ROUND
		/// </summary>
		/// <param name="expression">data value or numeric expression</param>
		/// <param name="precision">number of digits the data must be rounded to</param>
		/// <param name="truncateValue">0 for round off, 1 for truncate</param>
		/// <returns>Formatted SQL for ROUND</returns>
		public static string SQL_ROUND(string expression, string precision, string truncateValue)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// truncateValue is text: "0" means round off and "1" means truncate, as described
			// above. Neither it nor precision is checked here.
			return syntaxLayer.SQL_ROUND(expression, precision, truncateValue);
		}

		/// <summary>
		/// SQL Compliant Function for CEILING
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for CEILING</returns>
		public static string SQL_CEILING(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_CEILING(expression);
		}

		/// <summary>
		/// SQL Compliant Function for FLOOR
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <returns>Formatted SQL for FLOOR</returns>
		public static string SQL_FLOOR(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_FLOOR(expression);
		}
		#endregion

		#region Advanced / String Manipulation Functions
		/// <summary>
		/// SQL Compliant Function for CONCAT
		/// </summary>
		/// <param name="expression">Parameters separated by comma</param>
		/// <returns>Formatted SQL for CONCAT</returns>
		public static string SQL_CONCAT(params string[] expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// The params array is passed as one array, so a call with no arguments sends an empty
			// array, not null, to the provider.
			return syntaxLayer.SQL_CONCAT(expression);
		}

		/// <summary>
		/// SQL Compliant Function for TRIM
		/// </summary>
		/// <param name="expression">Parameter</param>
		/// <returns>Formatted SQL for TRIM</returns>
		public static string SQL_TRIM(string expression)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			return syntaxLayer.SQL_TRIM(expression);
		}

		/// <summary>
		/// SQL Compliant Function for BITAND
		/// </summary>
		/// <param name="expression1">Left Hand Expression</param>
		/// <param name="expression2">Right Hand Expression</param>
		/// <returns>Formatted SQL for BITAND</returns>
		public static string SQL_BITAND(string expression1, string expression2)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// The operand order is kept as given, with expression1 on the left.
			return syntaxLayer.SQL_BITAND(expression1, expression2);
		}

		/// <summary>
		/// SQL Compliant Function for BITOR
		/// </summary>
		/// <param name="expression1">Left Hand Expression</param>
		/// <param name="expression2">Right Hand Expression</param>
		/// <returns>Formatted SQL for BITOR</returns>
		public static string SQL_BITOR(string expression1, string expression2)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// The operand order is kept as given, with expression1 on the left.
			return syntaxLayer.SQL_BITOR(expression1, expression2);
		}

		/// <summary>
		/// SQL Compliant Function for LEFT
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <param name="iNumChar">Int representation of the number of chars from left</param>
		/// <returns>Formatted SQL for LEFT</returns>
		public static string SQL_LEFT(string expression, int iNumChar)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// iNumChar is an int, so it is never quoted. Negative or zero counts are passed to the
			// provider as is.
			return syntaxLayer.SQL_LEFT(expression, iNumChar);
		}

		/// <summary>
		/// SQL Compliant Function for RIGHT
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <param name="iNumChar">Int representation of the number of chars from right</param>
		/// <returns>Formatted SQL for RIGHT</returns>
		public static string SQL_RIGHT(string expression, int iNumChar)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// iNumChar is passed to the provider unchecked, including zero or negative values.
			return syntaxLayer.SQL_RIGHT(expression, iNumChar);
		}

		/// <summary>
		/// SQL Compliant Function for SUBSTR
		/// </summary>
		/// <param name="expression">Parameters</param>
		/// <param name="iPos">Int representation of the starting position</param>
		/// <param name="iNumChar">Int representation of the number of chars from iPos</param>
		/// <returns>Formatted SQL for SUBSTR</returns>
		public static string SQL_SUBSTR(string expression, int iPos, int iNumChar)
		{
			ISyntaxLayer syntaxLayer = GetSyntaxLayer();
			// iPos and iNumChar are passed to the provider unchecked. Whether positions start at 0
			// or 1 is decided by the provider.
			return syntaxLayer.SQL_SUBSTR(expression, iPos, iNumChar);
		}

		#endregion
	}
}
