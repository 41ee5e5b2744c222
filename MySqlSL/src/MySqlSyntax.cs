using SyntaxLayer;
using System;
using System.Linq;
using System.Text;

namespace MySqlSL
{
    /// <summary>
    /// Represents the MySql syntax layer
    /// </summary>
    public class MySqlSyntax : ISyntaxLayer
    {
        #region Singleton Implementation

        /// <summary>
        /// The private constructor makes Instance the only way to obtain the shared object.
        /// </summary>
        private MySqlSyntax()
        {}

        /// <summary>
        /// Returns an instance of the MySqlSyntax class
        /// </summary>
        public static MySqlSyntax Instance
        {
            get
            {
                // The first check skips the lock once the instance exists; the second, inside the
                // lock, stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new MySqlSyntax();
                    }
                }
                return instance;
            }
        }
        #endregion Singleton Implementation

        /// <summary>
        /// volatile ensures that other threads see the instance only after it is fully built when
        /// they read it without the lock.
        /// </summary>
        private volatile static MySqlSyntax instance;
        /// <summary>
        /// The lock object is private so no outside code can lock on it and stall creation of the
        /// instance.
        /// </summary>
        private static Object syncRoot = new Object();

        #region Standard SQL Scalar Functions
        /// <summary>
        /// Returns the SQL syntax for the ISNULL scalar function
        /// </summary>
        /// <param name="checkExpression">the value to be checked for NULL</param>
        /// <param name="replacementValue">the value to return in case the checkexpression is NULL</param>
        public string SQL_ISNULL(string checkExpression, string replacementValue)
        {
            // ISNULL maps to IFNULL because MySQL's ISNULL takes one argument and returns a flag
            // rather than a replacement value.
            return "IFNULL(" + checkExpression + "," + replacementValue + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the LTRIM scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_LTRIM(string expression)
        {
            return "LTRIM(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ASCII scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_ASCII(string expression)
        {
            return "ASCII(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the CHAR scalar function
        /// </summary>
        /// <param name="expression">the expression to be concatenated</param>
        public string SQL_CHAR(params string[] expression)
        {
            StringBuilder paramList = new StringBuilder();

            // A comma is added only once the builder holds text, so no leading comma appears; an
            // empty array yields "CHAR()", and an empty string element adds nothing, so the next
            // value is written without a separating comma.
            for (int i = 0; i < expression.Count(); i++)
            {
                if (paramList.Length > 0)
                    paramList.Append(",");

                paramList.Append(expression[i]);
            }

            return "CHAR(" + paramList.ToString() + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the LEN scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_LEN(string expression)
        {
            // LEN maps to LENGTH, which in MySQL counts bytes, so multi-byte characters count more
            // than once.
            return "LENGTH(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the LOWER scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_LOWER(string expression)
        {
            return "LOWER(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the UPPER scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_UPPER(string expression)
        {
            return "UPPER(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the RTRIM scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_RTRIM(string expression)
        {
            return "RTRIM(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the REVERSE scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_REVERSE(string expression)
        {
            return "REVERSE(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the SPACE scalar function
        /// </summary>
        /// <param name="expression">the string expression</param>
        /// <param name="length">the number of spaces</param>
        public string SQL_SPACE(string expression, string length)
        {
            // The expression is joined to SPACE through CONCAT; for expression "a" and length "3"
            // the output is "CONCAT(a, SPACE(3))".
            return "CONCAT(" + expression + ", SPACE(" + length + "))";
        }

        /// <summary>
        /// Returns the SQL syntax for the USER scalar function
        /// </summary>
        public string SQL_USER()
        {
            return "USER()";
        }

        /// <summary>
        /// Returns the SQL syntax for the CURRENT_TIMESTAMP scalar function
        /// </summary>
        public string SQL_CURRENT_TIMESTAMP()
        {
            return "NOW()";
        }

        /// <summary>
        /// Returns the SQL syntax for the CURRENT_TIME scalar function
        /// </summary>
        public string SQL_CURRENT_TIME()
        {
            return "CURTIME()";
        }

        /// <summary>
        /// Returns the SQL syntax for the CURRENT_DATE scalar function
        /// </summary>
        public string SQL_CURRENT_DATE()
        {
            return "CURDATE()";
        }

        /// <summary>
        /// Returns the SQL syntax for the GETDATE scalar function
        /// </summary>
        public string SQL_GETDATE()
        {
            return "NOW()";
        }

        /// <summary>
        /// Returns the SQL syntax for the DATENAME scalar function
        /// </summary>
        /// <param name="interval">the interval based on which to fetch the date component (e.g. %a for weekday etc)</param>
        /// <param name="dateTimeOffset">the date or date/time expression</param>
        public string SQL_DATENAME(string interval, string dateTimeOffset)
        {
            // The interval is a DATE_FORMAT format specifier such as %a, passed through as
            // written, so the caller supplies any quoting it needs.
            return "DATE_FORMAT(" + dateTimeOffset + "," + interval + ")";
        }
        #endregion

        #region Standard SQL Math Functions

        /// <summary>
        /// Returns the SQL syntax for the ABS function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_ABS(string expression)
        {
            return "ABS(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the SIGN function
        /// </summary>
        /// <param name="expression">The expression for which to determine the sign.</param>
        public string SQL_SIGN(string expression)
        {
            return "SIGN(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ACOS function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_ACOS(string expression)
        {
            return "ACOS(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ATAN function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_ATAN(string expression)
        {
            return "ATAN(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the COS function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_COS(string expression)
        {
            return "COS(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the COT function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_COT(string expression)
        {
            return "COT(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the EXP function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_EXP(string expression)
        {
            return "EXP(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the LOG function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_LOG(string expression)
        {
            // LOG maps to LN so that the result is the natural logarithm; MySQL's one-argument LOG
            // is also natural, LN states it outright.
            return "LN(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the LOG10 function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_LOG10(string expression)
        {
            return "LOG10(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the SIN function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_SIN(string expression)
        {
            return "SIN(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ASIN function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_ASIN(string expression)
        {
            return "ASIN(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the SQRT function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_SQRT(string expression)
        {
            return "SQRT(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the TAN function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_TAN(string expression)
        {
            return "TAN(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the PI (constant) function
        /// </summary>
        public string SQL_PI(string expression)
        {
            // The argument is ignored; PI takes no input and always yields the same text.
            return "PI()";
        }

        /// <summary>
        /// Returns the SQL syntax for the SQUARE function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_SQUARE(string expression)
        {
            // SQUARE is expressed as POW with a fixed exponent of 2, e.g. "x" gives "POW(x,2)".
            return "POW(" + expression + ",2)";
        }

        /// <summary>
        /// Returns the SQL syntax for the RAND function
        /// </summary>
        public string SQL_RAND(string seedExpression)
        {
            // The seed is placed as given; an empty seed yields "RAND()", which takes no seed.
            return "RAND(" + seedExpression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the RADIANS function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_RADIANS(string expression)
        {
            return "RADIANS(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the DEGREES function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_DEGREES(string expression)
        {
            return "DEGREES(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ROUND function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        /// <param name="precision">the number of digits after the decimal point</param>
        /// <param name="truncateValue">denotes if the value has to be truncated, if possible</param>
        public string SQL_ROUND(string expression, string precision, string truncateValue)
        {
            // MySQL ROUND takes only the value and the precision, so truncateValue never reaches
            // the output; callers that need truncation use SQL_TRUNC, which emits TRUNCATE.
            return "ROUND(" + expression + "," + precision + ")"; //no truncation keyword in mysql
        }
        
        /// <summary>
        /// Returns the SQL syntax for the CEILING function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_CEILING(string expression)
        {
            return "CEILING(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the FLOOR function
        /// </summary>
        /// <param name="expression">the numerical expression</param>
        public string SQL_FLOOR(string expression)
        {
            return "FLOOR(" + expression + ")";
        }

        #region Non Standard SQL Scalar Functions

        /// <summary>
        /// Returns the SQL syntax for CONCAT scalar function
        /// </summary>
        /// <param name="expression">the strings to be concatenated</param>
        public string SQL_CONCAT(params string[] expression)
        {
            StringBuilder paramList = new StringBuilder();

            // Same joining rule as SQL_CHAR: empty elements are dropped without a separator, and
            // no arguments give "CONCAT()".
            for (int i = 0; i < expression.Count(); i++)
            {
                if (paramList.Length > 0)
                    paramList.Append(",");

                paramList.Append(expression[i]);
            }

            return "CONCAT(" + paramList + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the TRIM function
        /// </summary>
        /// <param name="expression">the string expression</param>
        public string SQL_TRIM(string expression)
        {
            return "TRIM(" + expression + ")";
        }
        #endregion Non Standard SQL Scalar Functions

        #region Non Standard  SQL Math Functions

        /// <summary>
        /// Returns the SQL syntax for the MOD function
        /// </summary>
        /// <param name="expression">the numeric expression</param>
        /// <param name="expression1">the numeric expression </param>
        public string SQL_MOD(string expression, string expression1)
        {
           // The operands are wrapped in parentheses so that the % result binds as one unit when
           // the fragment is embedded in a larger arithmetic expression, e.g. "(x%2)*3".
           return "(" + expression  + "%" + expression1 + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the POWER function
        /// </summary>
        /// <param name="expression">the numeric expression</param>
        /// <param name="expressionPower">the numeric power expression </param>
        public string SQL_POWER(string expression, string expressionPower)
        {
            return "POW(" + expression + "," + expressionPower + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the REMAINDER function
        /// </summary>
        /// <param name="expression">the numeric expression</param>
        /// <param name="expression1">the numeric expression </param>
        public string SQL_REMAINDER(string expression, string expression1)
        {
            return "MOD(" + expression + "," + expression1 + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the TRUNC function
        /// </summary>
        /// <param name="expression">the string expression</param>
        /// <param name="truncatevalue">the number that denotes the postion of truncation</param>
        public string SQL_TRUNC(string expression, string truncatevalue)
        {
            return "TRUNCATE(" + expression + "," + truncatevalue + ")";
        }

        #endregion Non Standard  SQL Math Functions
        #endregion Standard Math Functions

        #region Plugin from interface

        /// <summary>
        /// Returns the SQL syntax for the statement that fetches a position of a character within a string
        /// </summary>
        /// <param name="expression">the string expression</param>
        /// <param name="searchExpression">the expession to search</param>
        /// <param name="startPosition">the position to begin the search</param>
        /// <param name="occurrenceValue">the occurrence of string within the search expression</param>
        public string SQL_INSTR(string expression, string searchExpression, string startPosition, string occurrenceValue)
        {
            // Only the expression and search expression reach MySQL's two-argument INSTR;
            // startPosition and occurrenceValue are accepted for the interface but never appear in
            // the output, so every call searches from position 1 for the first occurrence.
            return "INSTR(" + expression + "," + searchExpression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ADDMONTH
        /// </summary>
        public string SQL_ADDMONTH(string expression, string incremental)
        {
            // The incremental value is placed after INTERVAL unquoted; a negative number moves the
            // date backwards.
            return "DATE_ADD(" + expression + ", INTERVAL " + incremental + " MONTH)";
        }

        /// <summary>
        /// Returns the SQL syntax for the ADDDAY
        /// </summary>
        public string SQL_ADDDAY(string expression, string incremental)
        {
            return "DATE_ADD(" + expression + ", INTERVAL " + incremental + " DAY)";
        }

        /// <summary>
        /// Returns the SQL syntax for the ADDYEAR
        /// </summary>
        public string SQL_ADDYEAR(string expression, string incremental)
        {
            return "DATE_ADD(" + expression + ", INTERVAL " + incremental + " YEAR)";
        }

        /// <summary>
        /// Returns the SQL syntax for the SOUNDEX
        /// </summary>
        public string SQL_SOUNDEX(string expression)
        {
            return "SOUNDEX(" + expression + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the COALESCE function
        /// </summary>
        /// <param name="expression">the expression to be validated for null</param>
        public string SQL_COALESCE(params string[] expression)
        {
            StringBuilder paramList = new StringBuilder();
            // Same joining rule; an empty array produces "COALESCE()", which MySQL rejects, so at
            // least one expression must be passed.
            for (int i = 0; i < expression.Count(); i++)
            {
                if (paramList.Length > 0)
                    paramList.Append(",");

                paramList.Append(expression[i]);

            }

            return "COALESCE(" + paramList.ToString() + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the ROW_NUMBER function
        /// </summary>
        /// <param name="orderByExpression">this is a column name to be sorted based on which the row number to be partitioned </param>
        /// <param name="partitionByExpression">this is a column name that has to be specified for proper row partition</param>
        public string SQL_ROW_NUMBER(string orderByExpression, string partitionByExpression)
        {
            string rowNumber=string.Empty;
            // An empty or null partition falls back to an ORDER BY-only window; if the order-by is
            // empty the result is an empty string, since ROW_NUMBER without ordering is not
            // generated here. A null order-by is not equal to string.Empty, so it is treated as
            // a supplied expression and concatenated as empty text.
            if (!string.IsNullOrEmpty(partitionByExpression) && orderByExpression != string.Empty)
                rowNumber= "ROW_NUMBER() OVER (PARTITION BY " + partitionByExpression + " ORDER BY " + orderByExpression + ")";
            else if (orderByExpression != string.Empty)
                rowNumber= "ROW_NUMBER() OVER ( ORDER BY " + orderByExpression + ")";
            
            return rowNumber;
        }

        /// <summary>
        /// Returns the SQL syntax for the DATEPART function
        /// </summary>
        /// <param name="interval">the interval value to determine the date part</param>
        /// <param name="expression">the date or datetime expression</param>
        public string SQL_DATEPART(string interval, string expression)
        {
            // Same mapping as SQL_DATENAME: the interval is a DATE_FORMAT format string, and the
            // result is formatted text rather than a number.
            return "DATE_FORMAT(" + expression + "," + interval + ")";
        }

        /// <summary>
        /// Returns the SQL syntax for the BITAND function
        /// </summary>
        /// <param name="expression1">the first numeric expression</param>
        /// <param name="expression2">the second numeric expression</param>
        public string SQL_BITAND(string expression1, string expression2)
        {
            // No parentheses are added around the operands or the result, so precedence in the
            // surrounding SQL decides grouping; wrap the fragment if it is combined with other
            // operators.
            return expression1 + " & " + expression2;
        }

        /// <summary>
        /// Returns the SQL syntax for the SQL_BITOR function
        /// </summary>
        /// <param name="expression1">the first numeric expression</param>
        /// <param name="expression2">the second numeric expression</param>
        public string SQL_BITOR(string expression1, string expression2)
        {
            // As with SQL_BITAND, the result is unparenthesized and relies on the caller for
            // grouping.
            return expression1 + " | " + expression2;
        }

        /// <summary>
        /// Returns the leftmost portion of a string expression
        /// </summary>
        /// <param name="expression">The expression from which to return the leftmost portion.</param>
        /// <param name="iNumChar">The number of characters to return.</param>
        public string SQL_LEFT(string expression, int iNumChar)
        {
            // The count is an int, so it is formatted with the current culture's digits; plain
            // integers have no separators, so the SQL stays valid.
            return "LEFT(" + expression + ", " + iNumChar + ")";
        }

        /// <summary>
        /// Returns the Substring of a String
        /// </summary>
        /// <param name="expression">The expression from which to return the substring.</param>
        /// <param name="iPos">The symbol position to extract from</param>
        /// <param name="iNumChar">The number of characters to return.</param>
        public string SQL_SUBSTR(string expression, int iPos, int iNumChar)
        {
            // MySQL SUBSTRING positions start at 1; a negative iPos counts from the end of the
            // string.
            return "SUBSTRING(" + expression + ", " + iPos + ", " + iNumChar + ")";
        }

        /// <summary>
        /// Returns the rightmost portion of a string expression
        /// </summary>
        /// <param name="expression">The expression from which to return the rightmost portion.</param>
        /// <param name="iNumChar">The number of characters to return.</param>
        public string SQL_RIGHT(string expression, int iNumChar)
        {
            return "RIGHT(" + expression + ", " + iNumChar + ")";
        }
        #endregion Plugin from interface
    }
}
