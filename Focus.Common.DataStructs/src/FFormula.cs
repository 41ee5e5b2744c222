/*
 * Evaluates a formula string by recursive descent over a shared cursor. Result resets m_strFormula
 * and m_iPos, then Ternary calls Or, And, Compare, Sum, Product and Operand in turn; each level
 * handles its own operators and calls the next level for its operands, so lower levels bind
 * tighter. Every level reads and advances the same cursor, so one instance must not run two
 * evaluations at once, and a ValueNeeded handler must not call Result on the same instance.
 * Variables set by AddVar persist across calls until ResetVars.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Works out a formula of numbers and variables with + - * / and brackets. A variable is the
    /// text between two operators (trimmed), as the formula control lists them; its value is
    /// given with AddVar or, when none was given, asked for through ValueNeeded (the voucher entry
    /// screen gives the value of a field of the row RowIndex). Comparisons (== != &lt; &gt; &lt;= &gt;=)
    /// give 1 or 0, && and || join them, and c ? a : b picks a when c is not 0.
    /// </summary>
    public class FFormula
    {
        private readonly CalendarType m_eCalType;
        /// <summary>
        /// Lookups ignore case, so "Qty" and "QTY" share one value.
        /// </summary>
        private readonly Dictionary<string, double> m_dicVars = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        private string m_strFormula;
        private int m_iPos;

        public delegate void ValueNeededHandler(object sender, VariablePar objVar);

        public event ValueNeededHandler ValueNeeded;

        /// <summary>
        /// Nothing in this class reads RowIndex; a ValueNeeded handler can read it through the
        /// sender, which is this instance.
        /// </summary>
        public int RowIndex { get; set; }

        public FFormula(CalendarType eCalType)
        {
            m_eCalType = eCalType;
        }

        public void AddVar(string strName, double dValue)
        {
            // The name is trimmed to match the way Operand trims operand text, and setting the
            // same name again overwrites its value.
            m_dicVars[strName.Trim()] = dValue;
        }

        public void ResetVars()
        {
            m_dicVars.Clear();
        }

        /// <summary>
        /// The formula's value as text; with bDate the value is a packed date (Date) and is shown
        /// as that date.
        /// </summary>
        public string Result(string strFormula, bool bDate)
        {
            m_strFormula = strFormula;
            m_iPos = 0;
            double dResult = Ternary();
            SkipSpaces();
            // Anything left after the parse is an error: "1<2<3" parses "1<2" to 1, then stops at
            // the second '<' and throws here.
            if (m_iPos < m_strFormula.Length)
                throw new FormatException("Unexpected '" + m_strFormula[m_iPos] + "' in the formula");
            // The (int) cast truncates toward zero, so 20.9 becomes 20 before the Date is built.
            if (bDate)
                return new Date((int)dResult, m_eCalType).ToString();
            // InvariantCulture keeps '.' as the decimal point, so for example 7/2 gives "3.5".
            return dResult.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A rule's condition whose operands are text ("a==b&&c!=d"): each comparison compares its
        /// two sides as numbers when both are numbers, else as text ignoring case; the conditions
        /// are joined left to right by && and ||. Gives "1" or "0".
        /// </summary>
        public string StringExpressionEvalution(string strExpression)
        {
            string[] arrOps = { "==", "!=", "<=", ">=", "<", ">" };
            // Starting from true joined by && makes the first condition's own value the running
            // result.
            bool bResult = true;
            string strJoin = "&&";
            // The capturing group keeps each && and || as its own element, so "a==b||c==d" splits
            // into "a==b", "||" and "c==d".
            foreach (string strPart in System.Text.RegularExpressions.Regex.Split(strExpression, "(&&|\\|\\|)"))
            {
                if (strPart == "&&" || strPart == "||")
                {
                    strJoin = strPart;
                    continue;
                }
                // Brackets are dropped rather than honoured, so conditions always combine strictly
                // left to right: "a||b&&c" is evaluated as (a||b)&&c.
                string strCond = strPart.Replace("(", "").Replace(")", "");
                bool bCond = false;
                // The two-character operators come first in arrOps so "a<=b" is split at "<=" and
                // not at "<". A part with no operator, such as an empty one, counts as false.
                foreach (string strOp in arrOps)
                {
                    int iAt = strCond.IndexOf(strOp, StringComparison.Ordinal);
                    if (iAt < 0)
                        continue;
                    string strLeft = strCond.Substring(0, iAt).Trim(), strRight = strCond.Substring(iAt + strOp.Length).Trim();
                    double dLeft, dRight;
                    // Both sides are compared as numbers only when both parse. "9<10" is true, but
                    // "9<10a" compares text ordinally and is false because '9' sorts after '1'.
                    // NumberStyles.Any accepts thousands separators, so "1,000==1000" is true.
                    int iCompare = double.TryParse(strLeft, NumberStyles.Any, CultureInfo.InvariantCulture, out dLeft) && double.TryParse(strRight, NumberStyles.Any, CultureInfo.InvariantCulture, out dRight)
                        ? dLeft.CompareTo(dRight) : string.Compare(strLeft, strRight, StringComparison.OrdinalIgnoreCase);
                    bCond = strOp == "==" ? iCompare == 0 : strOp == "!=" ? iCompare != 0 : strOp == "<=" ? iCompare <= 0
                        : strOp == ">=" ? iCompare >= 0 : strOp == "<" ? iCompare < 0 : iCompare > 0;
                    break;
                }
                bResult = strJoin == "&&" ? bResult && bCond : bResult || bCond;
            }
            return bResult ? "1" : "0";
        }

        /// <summary>
        /// The variables of a formula, in the order they stand; with bDistinct each name once.
        /// </summary>
        public string[] GetVariables(string strFormula, bool bDistinct = false)
        {
            List<string> lstVars = new List<string>();
            // Splitting on every operator character matches where Operand stops reading an
            // operand. For "Qty * Rate + 5" this gives Qty and Rate, and the number 5 is skipped.
            foreach (string strPart in strFormula.Split(Operators.ToCharArray()))
            {
                string strOperand = strPart.Trim();
                double dNumber;
                if (strOperand.Length == 0 || double.TryParse(strOperand, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumber))
                    continue;
                // Contains is case-sensitive, unlike the variable dictionary, so "Qty" and "qty"
                // both appear even with bDistinct.
                if (!bDistinct || !lstVars.Contains(strOperand))
                    lstVars.Add(strOperand);
            }
            return lstVars.ToArray();
        }

        /// <summary>
        /// Any of these characters ends an operand. All other characters, spaces included, belong
        /// to it, so "Net Amount" is one variable name.
        /// </summary>
        private const string Operators = "+-*/()?:<>=!&|";

        private double Ternary()
        {
            double dCondition = Or();
            SkipSpaces();
            if (!Take('?'))
                return dCondition;
            // The branches are parsed by Ternary again, so "a?b:c?d:e" nests to the right. Both
            // branches are always evaluated, so a variable in the branch not taken is still
            // resolved and can still throw.
            double dTrue = Ternary();
            SkipSpaces();
            if (!Take(':'))
                throw new FormatException("A ':' is missing in the formula");
            double dFalse = Ternary();
            return dCondition != 0 ? dTrue : dFalse;
        }

        private double Or()
        {
            double dValue = And();
            while (true)
            {
                SkipSpaces();
                if (!Take("||"))
                    return dValue;
                // The right side is always evaluated, so there is no short-circuit; any non-zero
                // value counts as true and the result is 1 or 0.
                double dRight = And();
                dValue = (dValue != 0 || dRight != 0) ? 1 : 0;
            }
        }

        private double And()
        {
            double dValue = Compare();
            while (true)
            {
                SkipSpaces();
                if (!Take("&&"))
                    return dValue;
                // As in Or, the right side is always evaluated before the two sides are combined.
                double dRight = Compare();
                dValue = (dValue != 0 && dRight != 0) ? 1 : 0;
            }
        }

        private double Compare()
        {
            double dLeft = Sum();
            SkipSpaces();
            // The two-character operators are tried before '<' and '>' so "<=" is not read as '<'
            // followed by a stray '='. Equality is exact on doubles, so "0.1+0.2==0.3" gives 0.
            if (Take("=="))
                return dLeft == Sum() ? 1 : 0;
            if (Take("!="))
                return dLeft != Sum() ? 1 : 0;
            if (Take("<="))
                return dLeft <= Sum() ? 1 : 0;
            if (Take(">="))
                return dLeft >= Sum() ? 1 : 0;
            if (Take('<'))
                return dLeft < Sum() ? 1 : 0;
            if (Take('>'))
                return dLeft > Sum() ? 1 : 0;
            return dLeft;
        }

        private double Sum()
        {
            double dValue = Product();
            while (true)
            {
                SkipSpaces();
                // Operators apply left to right, so "10-2-3" gives 5.
                if (Take('+'))
                    dValue += Product();
                else if (Take('-'))
                    dValue -= Product();
                else
                    return dValue;
            }
        }

        private double Product()
        {
            double dValue = Operand();
            while (true)
            {
                SkipSpaces();
                // Division by zero does not throw: double arithmetic gives infinity or NaN, which
                // Result then formats as text.
                if (Take('*'))
                    dValue *= Operand();
                else if (Take('/'))
                    dValue /= Operand();
                else
                    return dValue;
            }
        }

        private double Operand()
        {
            SkipSpaces();
            // Unary signs recurse, so "2*-3" gives -6 and "--2" gives 2.
            if (Take('-'))
                return -Operand();
            if (Take('+'))
                return Operand();
            if (Take('('))
            {
                // A bracket restarts at Ternary, so any full expression, including ?:, may stand
                // inside it.
                double dValue = Ternary();
                SkipSpaces();
                if (!Take(')'))
                    throw new FormatException("A bracket is not closed in the formula");
                return dValue;
            }
            int iStart = m_iPos;
            while (m_iPos < m_strFormula.Length && Operators.IndexOf(m_strFormula[m_iPos]) < 0)
                m_iPos++;
            string strOperand = m_strFormula.Substring(iStart, m_iPos - iStart).Trim();
            double dNumber;
            // Numbers are tried before variables, so a name that parses as a number never reaches
            // AddVar or ValueNeeded. "1e-5" is cut at '-' into "1e", which then is looked up as a
            // variable.
            if (double.TryParse(strOperand, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumber))
                return dNumber;
            double dVar;
            if (m_dicVars.TryGetValue(strOperand, out dVar))
                return dVar;
            // The handler's value is not stored in m_dicVars, so each occurrence of the variable
            // raises the event again; an empty operand never raises it.
            if (ValueNeeded != null && strOperand.Length > 0)
            {
                VariablePar objVar = new VariablePar() { Var = strOperand };
                ValueNeeded(this, objVar);
                if (objVar.Value != null)
                    return Convert.ToDouble(objVar.Value, CultureInfo.InvariantCulture);
            }
            // "2+" or "()" leaves an empty operand and gives the missing-value message.
            throw new FormatException(strOperand.Length == 0 ? "A value is missing in the formula" : "Unknown variable '" + strOperand + "'");
        }

        private bool Take(char ch)
        {
            if (m_iPos < m_strFormula.Length && m_strFormula[m_iPos] == ch)
            {
                m_iPos++;
                return true;
            }
            return false;
        }

        private bool Take(string strOperator)
        {
            // This is an ordinal comparison of the next strOperator.Length characters. Near the
            // end of the text fewer characters remain, and the comparison fails rather than
            // reading past the end.
            if (string.CompareOrdinal(m_strFormula, m_iPos, strOperator, 0, strOperator.Length) == 0)
            {
                m_iPos += strOperator.Length;
                return true;
            }
            return false;
        }

        private void SkipSpaces()
        {
            while (m_iPos < m_strFormula.Length && char.IsWhiteSpace(m_strFormula[m_iPos]))
                m_iPos++;
        }
    }
}
