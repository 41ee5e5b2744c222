/*
 * Declares the set of SQL function translations that a database-specific syntax layer supplies, so
 * callers can build function calls without writing one dialect's text themselves. Every member
 * returns a string, and most take their operands as strings. Callers therefore pass SQL text such
 * as column names, literals or the output of another member, and the results can be nested. The
 * contract holds no shared state and requires no order of calls.
 */
namespace SyntaxLayer
{
    /// <summary>
    /// The SQL function translations that each database's syntax layer gives and FDataLayer hands on.
    /// </summary>
    public interface ISyntaxLayer
    {
        string SQL_ABS(string expression);
        string SQL_ACOS(string expression);
        string SQL_ADDDAY(string expression, string incremental);
        string SQL_ADDMONTH(string expression, string incremental);
        string SQL_ADDYEAR(string expression, string incremental);
        string SQL_ASCII(string expression);
        string SQL_ASIN(string expression);
        string SQL_ATAN(string expression);
        string SQL_BITAND(string expression1, string expression2);
        string SQL_BITOR(string expression1, string expression2);
        string SQL_CEILING(string expression);
        /// <summary>
        /// The params arrays accept any number of operands, including none; how zero or one operand
        /// is rendered depends on the implementation.
        /// </summary>
        string SQL_CHAR(params string[] expression);
        string SQL_COALESCE(params string[] expression);
        string SQL_CONCAT(params string[] expression);
        string SQL_COS(string expression);
        string SQL_COT(string expression);
        /// <summary>
        /// The members with no arguments produce an expression that the database evaluates when the
        /// query runs, not a value fixed when the text is built.
        /// </summary>
        string SQL_CURRENT_DATE();
        string SQL_CURRENT_TIME();
        string SQL_CURRENT_TIMESTAMP();
        string SQL_DATENAME(string interval, string dateTimeOffset);
        string SQL_DATEPART(string interval, string expression);
        string SQL_DEGREES(string expression);
        string SQL_EXP(string expression);
        string SQL_FLOOR(string expression);
        string SQL_GETDATE();
        /// <summary>
        /// Start position and occurrence are SQL text here, so they may be computed expressions,
        /// unlike the integer counts taken by LEFT, RIGHT and SUBSTR.
        /// </summary>
        string SQL_INSTR(string expression, string searchExpression, string startPosition, string occurrenceValue);
        string SQL_ISNULL(string checkExpression, string replacementValue);
        /// <summary>
        /// The character count is a C# int, so it is fixed when the query text is built rather than
        /// computed by the database.
        /// </summary>
        string SQL_LEFT(string expression, int iNumChar);
        string SQL_LEN(string expression);
        string SQL_LOG(string expression);
        string SQL_LOG10(string expression);
        string SQL_LOWER(string expression);
        string SQL_LTRIM(string expression);
        string SQL_MOD(string expression, string expression1);
        string SQL_PI(string expression);
        string SQL_POWER(string expression, string expressionPower);
        string SQL_RADIANS(string expression);
        string SQL_RAND(string seedExpression);
        string SQL_REMAINDER(string expression, string expression1);
        string SQL_REVERSE(string expression);
        string SQL_RIGHT(string expression, int iNumChar);
        string SQL_ROUND(string expression, string precision, string truncateValue);
        string SQL_ROW_NUMBER(string orderByExpression, string partitionByExpression);
        string SQL_RTRIM(string expression);
        string SQL_SIGN(string expression);
        string SQL_SIN(string expression);
        string SQL_SOUNDEX(string expression);
        string SQL_SPACE(string expression, string length);
        string SQL_SQRT(string expression);
        string SQL_SQUARE(string expression);
        string SQL_SUBSTR(string expression, int iPos, int iNumChar);
        string SQL_TAN(string expression);
        string SQL_TRIM(string expression);
        string SQL_TRUNC(string expression, string truncatevalue);
        string SQL_UPPER(string expression);
        string SQL_USER();
    }
}
