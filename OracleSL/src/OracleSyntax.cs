using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Linq;

namespace OracleSL
{
    ///<summary>
    /// Oracle Syntax Layer Implementation
    ///</summary>
    public class OracleSyntax: SyntaxLayer.ISyntaxLayer
    {
        #region "Singleton Implementation"

        /// <summary>
        /// The singleton instance.
        /// </summary>
        private static volatile OracleSyntax instance;

        /// <summary>
        /// Sync object.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Prevents new instances.
        /// </summary>
        private OracleSyntax()
        {
           
        }

        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static OracleSyntax Instance
        {
            [SuppressMessage("Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity",
                Justification = "Reviewed good usage of object property.")]
            get
            {
                // Double-checked locking: the first test skips the lock once the instance exists,
                // and the second test inside the lock keeps two threads that both saw null from
                // each building one. The field is volatile so a thread never sees a reference to a
                // half-built object.
                if (instance == null)
                {
                    // The lock is taken only on the first calls, so later reads of Instance never
                    // contend.
                    lock (syncRoot)
                        if (instance == null) instance = new OracleSyntax();
                }
                // Every caller shares this one instance; it holds no per-call state, so all
                // methods must stay free of instance fields.
                return instance;
            }
        }


        #endregion
            #region "ISyntaxLayer members"
        /// <summary>
        /// Ensure that function returns a value   
        /// </summary>
        /// <param name="checkExpression"></param>
        /// <param name="replacementValue"></param>
        /// <returns></returns>
        public string SQL_ISNULL(string checkExpression, string replacementValue)
        {
            // NVL evaluates both arguments, unlike COALESCE, which stops at the first non-null
            // one.
            return "NVL(" + checkExpression + "," + replacementValue + ")";
        }

        ///<summary>
        /// Removes leading space
        ///</summary>
        public string SQL_LTRIM(string expression)
        {
            return "LTRIM(" + expression + ")";
        }

        /// <summary>
        /// ASCII - Oracle Syntax
        /// </summary>
        public string SQL_ASCII(string expression)
        {
            return "ASCII(" + expression + ")";
        }

        /// <summary>
        /// CHAR - Oracle Syntax
        /// </summary>
        public string SQL_CHAR(params string[] expression)
        {
            // Only the first argument is used; any further arguments are ignored, and an empty
            // array throws IndexOutOfRangeException.
            return "CHR(" + expression[0] + ")";
        }

        /// <summary>
        /// LEN - Oracle Syntax
        /// </summary>
        public string SQL_LEN(string expression)
        {
            return "LENGTH(" + expression + ")";
        }

        /// <summary>
        /// LOWER - Oracle Syntax
        /// </summary>
        public string SQL_LOWER(string expression)
        {
            return "LOWER(" + expression + ")";
        }

        /// <summary>
        /// UPPER - Oracle Syntax
        /// </summary>
        public string SQL_UPPER(string expression)
        {
            return "UPPER(" + expression + ")";
        }

        /// <summary>
        /// RTRIM - Oracle Syntax
        /// </summary>
        public string SQL_RTRIM(string expression)
        {
            return "RTRIM(" + expression + ")";
        }

        /// <summary>
        /// REVERSE - Oracle Syntax
        /// </summary>
        public string SQL_REVERSE(string expression)
        {
            return "REVERSE(" + expression + ")";
        }

        /// <summary>
        /// SPACE - Oracle Syntax
        /// </summary>
        public string SQL_SPACE(string expression, string length)
        {
            // The pad string is a single space, so the expression is padded on the right with
            // spaces.
            return "RPAD(" + expression + "," + length + ",' ')";
        }

        /// <summary>
        /// SQL_USER - Oracle Syntax
        /// </summary>
        public string SQL_USER()
        {
            return "USER";
        }

        /// <summary>
        /// SQL_CURRENT_TIMESTAMP - Oracle Syntax
        /// </summary>
        public string SQL_CURRENT_TIMESTAMP()
        {
            return "CURRENT_TIMESTAMP";
        }

        /// <summary>
        /// SQL_CURRENT_TIME - Oracle Syntax
        /// </summary>
        public string SQL_CURRENT_TIME()
        {
            // The time is returned as text in 24-hour HH24:MI:SS form, not as a date value, so it
            // compares as a string.
            return "to_char(sysdate,'HH24:MI:SS')";
        }

        /// <summary>
        /// SQL_CURRENT_DATE - Oracle Syntax
        /// </summary>
        public string SQL_CURRENT_DATE()
        {
            return "CURRENT_DATE";
        }

        /// <summary>
        /// SQL_GETDATE - Oracle Syntax
        /// </summary>
        public string SQL_GETDATE()
        {
            return "SYSDATE";
        }

        /// <summary>
        /// SQL_DATENAME - Oracle Syntax
        /// </summary>
        public string SQL_DATENAME(string interval, string dateTimeOffset)
        {
            // The interval is passed straight through as the format argument, so the caller must
            // supply an Oracle format model in quotes, e.g. 'MONTH'.
            return "TO_CHAR(" + dateTimeOffset + "," + interval + ")";
        }

        /// <summary>
        /// SQL_ABS - Oracle Syntax
        /// </summary>
        public string SQL_ABS(string expression)
        {
            return "ABS(" + expression + ")";
        }

        /// <summary>
        /// SQL_SIGN - Oracle Syntax
        /// </summary>
        public string SQL_SIGN(string expression)
        {
            return "SIGN(" + expression + ")";
        }

        /// <summary>
        /// SQL_ACOS - Oracle Syntax
        /// </summary>
        public string SQL_ACOS(string expression)
        {
            return "ACOS(" + expression + ")";
        }

        /// <summary>
        /// SQL_ATAN - Oracle Syntax
        /// </summary>
        public string SQL_ATAN(string expression)
        {
            return "ATAN(" + expression + ")";
        }

        /// <summary>
        /// SQL_COS - Oracle Syntax
        /// </summary>
        public string SQL_COS(string expression)
        {
            return "COS(" + expression + ")";
        }

        /// <summary>
        /// SQL_COT - Oracle Syntax
        /// </summary>
        public string SQL_COT(string expression)
        {
            // Cotangent is built as the reciprocal of TAN, so an argument whose tangent is zero,
            // such as 0, causes a division-by-zero error in the database.
            return "1/TAN(" + expression + ")";
        }

        /// <summary>
        /// SQL_EXP - Oracle Syntax
        /// </summary>
        public string SQL_EXP(string expression)
        {
            return "EXP(" + expression + ")";
        }

        /// <summary>
        /// SQL_LOG - Oracle Syntax
        /// </summary>
        public string SQL_LOG(string expression)
        {
            return "LN(" + expression + ")";
        }

        /// <summary>
        /// SQL_LOG10 - Oracle Syntax
        /// </summary>
        public string SQL_LOG10(string expression)
        {
            // Oracle LOG takes the base first, so LOG(10,x) is the base-10 logarithm; the
            // single-argument natural log is produced by SQL_LOG as LN.
            return "LOG(10," + expression + ")";
        }

        /// <summary>
        /// SQL_SIN - Oracle Syntax
        /// </summary>
        public string SQL_SIN(string expression)
        {
            return "SIN(" + expression + ")";
        }

        /// <summary>
        /// SQL_SQRT - Oracle Syntax
        /// </summary>
        public string SQL_SQRT(string expression)
        {
            return "SQRT(" + expression + ")";
        }

        /// <summary>
        /// SQL_TAN - Oracle Syntax
        /// </summary>
        public string SQL_TAN(string expression)
        {
            return "TAN(" + expression + ")";
        }

        /// <summary>
        /// SQL_PI - Oracle Syntax
        /// </summary>
        public string SQL_PI(string expression)
        {
            // The argument is ignored; pi is returned as a fixed literal with 14 decimal places.
            return "3.14159265358979";
        }

        /// <summary>
        /// SQL_SQUARE - Oracle Syntax
        /// </summary>
        public string SQL_SQUARE(string expression)
        {
            return "POWER(" + expression + ",2)";
        }

        /// <summary>
        /// SQL_RAND - Oracle Syntax
        /// </summary>
        public string SQL_RAND(string seedExpression)
        {
            return "DBMS_RANDOM.VALUE";
        }

        /// <summary>
        /// SQL_RADIANS - Oracle Syntax
        /// </summary>
        public string SQL_RADIANS(string expression)
        {
            return "((" + expression + ")*ACOS(-1)/180)";
        }

        /// <summary>
        /// SQL_DEGREES - Oracle Syntax
        /// </summary>
        public string SQL_DEGREES(string expression)
        {
            return "((" + expression + ")*180/ACOS(-1))";
        }

        /// <summary>
        /// SQL_ROUND - Oracle Syntax
        /// </summary>
        public string SQL_ROUND(string expression, string precision, string truncateValue)
        {
            // Only an empty string falls back to zero decimal places; a null precision still takes
            // the first branch and is concatenated as nothing, leaving ROUND(x,). truncateValue is
            // never read here.
            if (precision != string.Empty)
                    return "ROUND(" + expression + "," + precision + ")";
            else
                    return "ROUND(" + expression + ",0)";
          
        }

        /// <summary>
        /// SQL_CEILING - Oracle Syntax
        /// </summary>
        public string SQL_CEILING(string expression)
        {
            return "CEIL(" + expression + ")";
        }

        /// <summary>
        /// SQL_FLOOR - Oracle Syntax
        /// </summary>
        public string SQL_FLOOR(string expression)
        {
            return "FLOOR(" + expression + ")";
        }

        /// <summary>
        /// SQL_CONCAT - Oracle Syntax
        /// </summary>
        public string SQL_CONCAT(params string[] expression)
        {
            StringBuilder strParam = new StringBuilder();
            // Arguments are joined with commas in the order given. With no arguments the result is
            // CONCAT(), and Oracle CONCAT accepts exactly two arguments, so callers must pass two.
            for (int intCounter = 0; intCounter < expression.Count(); intCounter++)
            {
                // The separator is written only once the buffer holds text, so an empty first
                // argument produces no leading comma and later arguments shift left.
                if (strParam.Length > 0)
                    strParam.Append(",");

                strParam.Append(expression[intCounter]);

            }
            return "CONCAT(" + strParam + ")";
        }

        /// <summary>
        /// SQL_TRIM - Oracle Syntax
        /// </summary>
        public string SQL_TRIM(string expression)
        {
            return "TRIM(" + expression + ")";
        }

        /// <summary>
        /// SQL_ASIN - Oracle Syntax
        /// </summary>
        public string SQL_ASIN(string expression)
        {
            return "ASIN(" + expression + ")";
        }

        /// <summary>
        /// SQL_MOD - Oracle Syntax
        /// </summary>
        public string SQL_MOD(string expression, string expression1)
        {
            return "MOD(" + expression + "," + expression1 + ")";
        }

        /// <summary>
        /// SQL_POWER - Oracle Syntax
        /// </summary>
        public string SQL_POWER(string expression, string expressionPower)
        {
            return "POWER(" + expression + "," + expressionPower + ")";
        }

        /// <summary>
        /// SQL_REMAINDER - Oracle Syntax
        /// </summary>
        public string SQL_REMAINDER(string expression, string expression1)
        {
            return "REMAINDER(" + expression + "," + expression1 + ")";
        }

        /// <summary>
        /// SQL_TRUNC - Oracle Syntax
        /// </summary>
        public string SQL_TRUNC(string expression, string truncatevalue)
        {
            return "TRUNC(" + expression + "," + truncatevalue + ")";
        }

        /// <summary>
        /// SQL_INSTR - Oracle Syntax
        /// </summary>
        public string SQL_INSTR(string expression, string searchExpression, string startPosition, string occurrenceValue)
        {
            // All four INSTR arguments are always emitted, so startPosition and occurrenceValue
            // must not be empty.
            return
                "INSTR(" + expression + "," + searchExpression + "," + startPosition + "," + occurrenceValue + ")";
        }

        /// <summary>
        /// SQL_ADDMONTH - Oracle Syntax
        /// </summary>
        public string SQL_ADDMONTH(string expression, string incremental)
        {
            return "ADD_MONTHS(" + expression + "," + incremental + ")";
        }

        /// <summary>
        /// SQL_ADDDAY - Oracle Syntax
        /// </summary>
        public string SQL_ADDDAY(string expression, string incremental)
        {
            // The increment is appended after the closing parenthesis with no operator, so the
            // caller must pass the sign, e.g. "+5" gives to_date(x, 'DD-MM-YYYY')+5, which adds
            // five days because Oracle date arithmetic counts in days. The input must be text in
            // DD-MM-YYYY form.
            return "to_date(" + expression + ", 'DD-MM-YYYY')" + incremental;
        }

        /// <summary>
        /// SQL_ADDYEAR - Oracle Syntax
        /// </summary>
        public string SQL_ADDYEAR(string expression, string incremental)
        {
            // A year is expressed as twelve months, e.g. incremental "2" gives ADD_MONTHS(x,12*2);
            // the increment is not wrapped in parentheses, so an expression such as "1+1" yields
            // 12*1+1 months.
            return "ADD_MONTHS(" + expression + ",12*" + incremental + ")";
        }

        /// <summary>
        /// SQL_SOUNDEX - Oracle Syntax
        /// </summary>
        public string SQL_SOUNDEX(string expression)
        {
            return "SOUNDEX(" + expression + ")";
        }

        /// <summary>
        /// SQL_COALESCE - Oracle Syntax
        /// </summary>
        public string SQL_COALESCE(params string[] expression)
        {
            StringBuilder strParam = new StringBuilder();
            // Same joining as SQL_CONCAT; COALESCE accepts any number of arguments, but an empty
            // first argument is dropped from the list in the same way.
            for (int intCounter = 0; intCounter < expression.Count(); intCounter++)
            {
                if (strParam.Length > 0)
                    strParam.Append(",");

                strParam.Append(expression[intCounter]);

            }

            return "COALESCE(" + strParam + ")";
        }

        /// <summary>
        /// SQL_ROW_NUMBER - Oracle Syntax
        /// </summary>
        public string SQL_ROW_NUMBER(string orderByExpression, string partitionByExpression)
        {
            string rownumber = string.Empty;

            // Both parts are needed for a partitioned window; when orderByExpression is empty the
            // result is an empty string even if a partition is given, so callers must check for
            // empty before embedding it.
            if (!string.IsNullOrEmpty(partitionByExpression) && (orderByExpression != string.Empty))
                rownumber = "ROW_NUMBER() OVER (PARTITION BY " + partitionByExpression +
                            " ORDER BY " + orderByExpression + ")";
            else if (orderByExpression != string.Empty)
                rownumber = "ROW_NUMBER() OVER ( ORDER BY " + orderByExpression + ")";

            return rownumber;
        }

        /// <summary>
        /// SQL_DATEPART - Oracle Syntax
        /// </summary>
        public string SQL_DATEPART(string interval, string expression)
        {
            // Same as SQL_DATENAME: the interval must already be a quoted Oracle format mask, and
            // the result is text, not a number.
            return "TO_CHAR(" + expression + "," + interval + ")";
        }

        /// <summary>
        /// SQL_BITAND - Oracle Syntax
        /// </summary>
        public string SQL_BITAND(string expression1, string expression2)
        {
            return "BITAND(" + expression1 + ", " + expression2 + ")";
        }

        /// <summary>
        /// SQL_BITOR - Oracle Syntax
        /// </summary>
        public string SQL_BITOR(string expression1, string expression2)
        {
            return "((" + expression1 + ") + (" + expression2 + ") - BITAND(" + expression1 + ", " + expression2 + "))";
        }

        /// <summary>
        /// SQL_LEFT - Oracle application domain
        /// </summary>
        public string SQL_LEFT(string expression, int iNumChar)
        {
            // Oracle strings start at position 1, so this takes the first iNumChar characters.
            return "SUBSTR(" + expression + ", 1, " + iNumChar.ToString() + ")";
        }

        /// <summary>
        /// SQL_RIGHT - Oracle application domain
        /// </summary>
        public string SQL_RIGHT(string expression, int iNumChar)
        {
            // Oracle SUBSTR counts a negative start position back from the end of the string, so
            // the last iNumChar characters come back; e.g. iNumChar 3 gives SUBSTR(x, -3, 3). With
            // iNumChar 0 the fragment becomes SUBSTR(x, 0, 0), which yields no characters.
            return "SUBSTR(" + expression + ", " + (-iNumChar).ToString() + ", " + iNumChar.ToString() + ")";
        }

        /// <summary>
        /// SQL_SUBSTR - Oracle Syntax
        /// </summary>
        public string SQL_SUBSTR(string expression, int iPos, int iNumChar)
        {
            // iPos is 1-based here as in Oracle; a position of 0 is treated by Oracle as 1.
            return "SUBSTR(" + expression + ", " + iPos.ToString() + ", " + iNumChar.ToString() + ")";
        }

        #endregion	
    }
}
