using System;
using System.Collections.Generic;
using System.Globalization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Works out a formula of numbers and variables with + - * / and brackets. A variable is the
    /// text between two operators (trimmed), as the formula control lists them; its value is
    /// given with AddVar.
    /// </summary>
    public class FFormula
    {
        private readonly CalendarType m_eCalType;
        private readonly Dictionary<string, double> m_dicVars = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        private string m_strFormula;
        private int m_iPos;

        public FFormula(CalendarType eCalType)
        {
            m_eCalType = eCalType;
        }

        public void AddVar(string strName, double dValue)
        {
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
            double dResult = Sum();
            SkipSpaces();
            if (m_iPos < m_strFormula.Length)
                throw new FormatException("Unexpected '" + m_strFormula[m_iPos] + "' in the formula");
            if (bDate)
                return new Date((int)dResult, m_eCalType).ToString();
            return dResult.ToString(CultureInfo.InvariantCulture);
        }

        private double Sum()
        {
            double dValue = Product();
            while (true)
            {
                SkipSpaces();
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
            if (Take('-'))
                return -Operand();
            if (Take('+'))
                return Operand();
            if (Take('('))
            {
                double dValue = Sum();
                SkipSpaces();
                if (!Take(')'))
                    throw new FormatException("A bracket is not closed in the formula");
                return dValue;
            }
            int iStart = m_iPos;
            while (m_iPos < m_strFormula.Length && "+-*/()".IndexOf(m_strFormula[m_iPos]) < 0)
                m_iPos++;
            string strOperand = m_strFormula.Substring(iStart, m_iPos - iStart).Trim();
            double dNumber;
            if (double.TryParse(strOperand, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumber))
                return dNumber;
            double dVar;
            if (m_dicVars.TryGetValue(strOperand, out dVar))
                return dVar;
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

        private void SkipSpaces()
        {
            while (m_iPos < m_strFormula.Length && char.IsWhiteSpace(m_strFormula[m_iPos]))
                m_iPos++;
        }
    }
}
