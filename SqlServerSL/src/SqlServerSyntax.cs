/*
 * Builds SQL Server (T-SQL) expression text for the ISyntaxLayer interface by pasting
 * caller-supplied fragments into function-call templates, without quoting or escaping them. The
 * only shared state is the lazily created singleton, reached through Instance because the
 * constructor is private. Every other member is a stateless string builder, so callers can nest
 * results, for example SQL_UPPER(SQL_TRIM("col")) gives upper(LTRIM(RTRIM(col))). A few methods
 * pick between two templates from their arguments (ROUND, MOD, REMAINDER, ROW_NUMBER), and a few
 * return fixed text with no arguments at all.
 */
using System;
using System.Linq;
using System.Text;

namespace SqlServerSL
{
    /// <summary>
    /// The class holds no per-call state, so the one shared instance can be handed to any caller.
    /// </summary>
    public class SqlServerSyntax : SyntaxLayer.ISyntaxLayer
    {
        /// <summary>
        /// Singleton Objest of the SQL Function
        /// </summary>
        private static volatile SqlServerSyntax instance;
        
        /// <summary>
        /// For thread satey
        /// </summary>
        private static object syncRoot = new Object();
        
        /// <summary>
        /// Default Constructor 
        /// </summary>
        private SqlServerSyntax()
        { 
        }

        /// <summary>
        /// Method to get the singleton instance of the class
        /// </summary>
        public static SqlServerSyntax Instance
        {
            // The first null test skips the lock on every call once the instance exists; volatile
            // on the field keeps other threads from seeing the reference before construction has
            // finished.
            get
            {
                // double-check lock for thread safety.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one was waiting, and a second construction would
                        // replace the shared object.
                        if (instance == null)
                            instance = new SqlServerSyntax();
                    }
                }
                return instance;
            }
        }

        #region ISyntaxLayer Members

        public string SQL_ISNULL(string checkExpression, string replacementValue)
        {
            return ("isnull("+checkExpression+","+ replacementValue +")"); 
        }

        public string SQL_LTRIM(string expression)
        {
           return ("ltrim(" + expression + ")");
        }

        public string SQL_ASCII(string expression)
        {
            return  ("ascii(" + expression + ")");
        }

        /// <summary>
        /// The caller must pass at least one argument, since indexing an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string SQL_CHAR(params string[] expression)
        {
            return ("char("+expression[0]+")");
        }

        public string SQL_LEN(string expression)
        {
            return ("len(" + expression + ")");
        }

        public string SQL_LOWER(string expression)
        {
            return ("lower(" + expression + ")");
        }

        public string SQL_UPPER(string expression)
        {
            return ("upper(" + expression + ")");
        }

        public string SQL_RTRIM(string expression)
        {
            return ("rtrim(" + expression + ")");
        }

        public string SQL_REVERSE(string expression)
        {
            return ("reverse(" + expression + ")");
        }

        /// <summary>
        /// The given expression is placed first, joined by + to the space() call. With
        /// ("'a'","3") this gives 'a'+space(3).
        /// </summary>
        public string SQL_SPACE(string expression, string length)
        {
            return (expression + "+space(" + length + ")");
        }

        public string SQL_USER()
        {
            return ("user");
        }

        public string SQL_CURRENT_TIMESTAMP()
        {
            return ("CURRENT_TIMESTAMP");
        }

        public string SQL_CURRENT_TIME()
        {
            // Style 108 is the hh:mi:ss format code, and the result is converted to the TIME type
            // so the date part is dropped.
            return ("CONVERT(TIME,GETDATE(),108)");
        }

        public string SQL_CURRENT_DATE()
        {
            // Emits the same text as SQL_GETDATE, so the result is a full datetime value.
            return ("getdate()");
        }

        public string SQL_GETDATE()
        {
            return ("getdate()");
        }

        public string SQL_DATENAME(string interval, string dateTimeOffset)
        {
            return ("DATENAME(" + interval + "," + dateTimeOffset + ")");
        }

         #region Numeric Functions
        
        public string SQL_ABS(string expression)
        {
            return ("abs(" + expression + ")");
        }

        public string SQL_SIGN(string expression)
        {
            return ("SIGN(" + expression + ")");
        }

        public string SQL_ACOS(string expression)
        {
            return ("ACOS(" + expression + ")");
        }

        public string SQL_ATAN(string expression)
        {
            return ("ATAN(" + expression + ")");
        }

        public string SQL_COS(string expression)
        {
            return ("COS(" + expression + ")");
        }

        public string SQL_COT(string expression)
        {
            return ("COT(" + expression + ")");
        }

        public string SQL_EXP(string expression)
        {
            return ("EXP(" + expression + ")");
        }

        public string SQL_LOG(string expression)
        {
           return ("LOG(" + expression + ")");
        }

        public string SQL_LOG10(string expression)
        {
            return ("LOG10(" + expression + ")");
        }

        public string SQL_SIN(string expression)
        {
            return ("SIN(" + expression + ")");
        }

        public string SQL_SQRT(string expression)
        {
            return ("SQRT(" + expression + ")");
        }

        public string SQL_TAN(string expression)
        {
            return ("TAN(" + expression + ")");
        }

        public string SQL_PI(string expression)
        {
            return ("PI()");
        }

        public string SQL_SQUARE(string expression)
        {
            return ("SQUARE(" + expression + ")");
        }

        public string SQL_RAND(string seedExpression)
        {
           return ("RAND(" + seedExpression + ")");
        }

        public string SQL_RADIANS(string expression)
        {
            return ("RADIANS(" + expression + ")");
        }

        public string SQL_DEGREES(string expression)
        {
            return ("DEGREES(" + expression + ")");
        }

        public string SQL_ROUND(string expression, string precision, string truncateValue)
        {
            // Passing an empty string leaves out the third argument: ("x","2","") gives
            // ROUND(x,2), and ("x","2","1") gives ROUND(x,2,1).
            if (truncateValue != string.Empty)
                return ("ROUND(" + expression + "," + precision + "," + truncateValue + ")");
            else
                return ("ROUND(" + expression + "," + precision + ")");
        }

        public string SQL_CEILING(string expression)
        {
            return ("CEILING(" + expression + ")");
        }

        public string SQL_FLOOR(string expression)
        {
            return ("FLOOR(" + expression + ")");
        }

        #endregion

        /// <summary>
        /// Each argument is wrapped in single quotes and joined with +, so ("a","b") gives 'a'+'b'.
        /// The arguments are treated as literal text, not as column expressions, and an empty array
        /// returns an empty string.
        /// </summary>
        public string SQL_CONCAT(params string[] expression)
        {
            System.Text.StringBuilder strBuilder = new StringBuilder();
            for (int icount = 0; icount < expression.Count(); icount++)
            {
                // The builder is still empty only before the first element, so this puts a +
                // between elements and never at the start.
                if ( strBuilder.Length > 0 )
                    strBuilder.Append("+");
                strBuilder.Append("'");
                strBuilder.Append(expression[icount]);
                strBuilder.Append("'");
            }
            return strBuilder.ToString();

        }

        public string SQL_TRIM(string expression)
        {
            return ("LTRIM(RTRIM("+expression+"))");
        }

        public string SQL_ASIN(string expression)
        {
            return ("ASIN("+expression+")");
        }

        public string SQL_MOD(string expression, string expression1)
        {
            // The test compares text, so only the exact string "0" takes the fallback and returns
            // the dividend unchanged, while "0.0" still yields the % form. ("7","3") gives
            // FLOOR(7%3).
            if( expression1 != "0" )
                return ("FLOOR(" + expression + "%" + expression1 + ")");
            else
                return expression;

        }

        public string SQL_POWER(string expression, string expressionPower)
        {
            return ("POWER(" + expression + "," + expressionPower + ")");
        }

        public string SQL_REMAINDER(string expression, string expression1)
        {
            // Follows the same "0" rule as SQL_MOD but rounds the modulo to three decimals:
            // ("7.5","2") gives ROUND((7.5%2),3).
            if (expression1 != "0")
                return ("ROUND((" + expression + "%" + expression1 + "),3)");
            else
                return expression;
        }

        public string SQL_TRUNC(string expression, string truncatevalue)
        {
            // A third ROUND argument that is not zero makes SQL Server truncate instead of round,
            // so ("12.345","2") gives ROUND(12.345,2,1), which evaluates to 12.34.
            return ("ROUND(" + expression + "," + truncatevalue + ",1)");
        }

        public string SQL_INSTR(string expression, string searchExpression, string startPosition, string occurrenceValue)
        {
            // In CHARINDEX the first argument is the text being sought and the second is the text
            // searched, so expression is looked for inside searchExpression, starting at
            // startPosition.
            return "CHARINDEX(" + expression + "," + searchExpression + "," + startPosition + ")";
        }

        public string SQL_ADDMONTH(string expression, string incremental)
        {
            // DATEADD takes the part, then the amount, then the date, so incremental goes before
            // expression here and in the two methods that follow.
            return "DATEADD(MONTH," + incremental + "," + expression + ")";
        }

        public string SQL_ADDDAY(string expression, string incremental)
        {
            return "DATEADD(DAY," + incremental + "," + expression  + ")";
        }

        public string SQL_ADDYEAR(string expression, string incremental)
        {
            return "DATEADD(YEAR," + incremental + "," + expression + ")";
        }


        public string SQL_SOUNDEX(string expression)
        {
            return "SOUNDEX(" + expression + ")";
        }

        /// <summary>
        /// Arguments are joined with commas in the order given and wrapped in COALESCE, so
        /// ("a","b","0") gives COALESCE(a,b,0).
        /// </summary>
        public string SQL_COALESCE(params string[] expression)
        {
            System.Text.StringBuilder strBuilder = new StringBuilder();
            for (int icount = 0; icount < expression.Count(); icount++)
            {
                if (strBuilder.Length > 0)
                    strBuilder.Append(",");
                strBuilder.Append(expression[icount]);
                
            }
            return  "COALESCE(" + strBuilder.ToString() + ")";
        }

        public string SQL_ROW_NUMBER(string orderByExpression, string partitionByExpression)
        {
            string expression = string.Empty;
            // With both clauses given, the result numbers rows within each partition. With only
            // the ORDER BY given, it numbers the whole result set. If orderByExpression is empty,
            // the method returns an empty string.
            if( !string.IsNullOrEmpty(partitionByExpression) && orderByExpression != string.Empty )
                expression = "ROW_NUMBER() OVER (PARTITION BY " + partitionByExpression  + " ORDER BY "+ orderByExpression + ")" ;
            else if (orderByExpression != string.Empty)
                expression = "ROW_NUMBER() OVER ( ORDER BY " + orderByExpression + ")";

            return expression;

        }

        public string SQL_DATEPART(string interval, string expression)
        {
            return "DATEPART(" + interval + "," + expression + ")";
        }

        public string SQL_BITAND(string expression1, string expression2)
        {
            // The result is not put in parentheses, so when it is placed inside a larger
            // expression, SQL Server operator precedence decides how it binds. SQL_BITOR behaves
            // the same way.
            return expression1 + " & " + expression2;
        }

        public string SQL_BITOR(string expression1, string expression2)
        {
            return expression1 + " | " + expression2;
        }

        public string SQL_LEFT(string expression, int iNumChar)
        {
            // The character count is an int, so it is written into the text as a number literal,
            // for example ("name", 3) gives LEFT(name, 3).
            return "LEFT(" + expression + ", " + iNumChar.ToString() + ")";

        }

        public string SQL_RIGHT(string expression, int iNumChar)
        {
            return "RIGHT(" + expression + ", " + iNumChar.ToString() + ")";
        }

        public string SQL_SUBSTR(string expression, int iPos, int iNumChar)
        {
            // SUBSTRING counts from 1 in SQL Server, so ("name", 2, 3) returns three characters
            // starting at the second one.
            return "SUBSTRING(" + expression + ", " + iPos.ToString() + ", " + iNumChar.ToString() + ")";
        }

        
        #endregion
    }
}
