/*
 * Evaluates formula strings over named numeric variables, including one conditional form
 * 'condition ? a : b'. Callers register values with AddVar and then call Result, which returns the
 * postfix text and the computed value as strings. Plain formulas go through ToPostfix, a
 * shunting-yard conversion for + - * / and parentheses, and UnaryResult, which evaluates that
 * postfix on the shared stack stkOpt. Conditional formulas convert the condition with
 * TernaryPostfix over && and ||, evaluate each comparison clause through UnaryResult, combine the
 * booleans on bstkOpt and evaluate the chosen branch. Many malformed inputs yield an empty postfix
 * and a value of 0 rather than an exception.
 */
using System;
using System.Collections;
namespace DravaTra.BL
{
    /// <summary>
    /// One named value, used when a formula operand does not parse as a number.
    /// </summary>
    public class Variable
    {
        public string strVar;
        public double dVal;
    }
    public class CFormula
    {
        /// <summary>
        /// Shared working stack: ToPostfix keeps operator chars on it, TernaryPostfix operator
        /// strings, and UnaryResult operand and result strings. Each of them clears it first, so
        /// their runs must not interleave.
        /// </summary>
        Stack stkOpt;
        /// <summary>
        /// Holds 'True'/'False' clause results in TernaryResult; it is separate from stkOpt because
        /// each clause evaluation runs UnaryResult, which clears stkOpt.
        /// </summary>
        Stack bstkOpt;
        string strInput;
        string strResult;
        string strMin;
        /// <summary>
        /// Operand tokens of the last ToPostfix call, in order, with empty entries where delimiters
        /// meet; UnaryResult uses them to cut the separator-free postfix back into operands.
        /// </summary>
        string[] strarr;
        /// <summary>
        /// Comparison clauses of the last TernaryPostfix condition, consumed in order by
        /// TernaryResult.
        /// </summary>
        string[] Tstrarr;
        /// <summary>
        /// Variable entries with unique names, filled by AddVar and searched by eVal.
        /// </summary>
        ArrayList VarList;
        /// <summary>
        /// Starts true and is cleared by ToPostfix when a formula has an operand named qty.
        /// </summary>
        public bool bStaticValue = true;

        public CFormula()
        {
            stkOpt = new Stack();
            bstkOpt = new Stack();
            VarList = new ArrayList();
        }

        /// <summary>
        /// Ranks arithmetic operators for ToPostfix: * and / bind tighter than + and -. Every other
        /// character, including '(' on the stack, ranks 0, so an incoming operator never pops past
        /// an open parenthesis.
        /// </summary>
        int precedence(char ch)
        {
            switch (ch)
            {
                case '^':
                    return 6;
                case '/':
                    return 5;
                case '*':
                    return 5;
                case '+':
                    return 3;
                case '-':
                    return 3;
                case ',':
                    return 0;
                case '.':
                    return 0;
            }
            return 0;
        }
        /// <summary>
        /// Ranks logical operators for TernaryPostfix by first character, so &amp;&amp; (2) binds
        /// tighter than || (1); '(' and anything else rank 0.
        /// </summary>
        int precedence(string cstr)
        {
            switch (cstr[0])
            {
                case '&':
                    return 2;
                case '|':
                    return 1;
            }
            return 0;
        }
        /// <summary>
        /// Converts only the condition, the text before the first '?', to postfix over &amp;&amp;
        /// and ||, leaving each comparison clause as raw characters. As a side effect it fills
        /// Tstrarr with the clauses split on '|' and '&amp;' before spaces are removed. Example:
        /// 'a&gt;1 &amp;&amp; b&lt;2' becomes 'a&gt;1b&lt;2&amp;&amp;'. Returns an empty string on
        /// unbalanced parentheses.
        /// </summary>
        string TernaryPostfix(string strInfix)
        {
            string result = "";
            stkOpt.Clear();
            string str;
            int i = 0;
            string[] ternstrarr = strInfix.Split('?');
            // The added parentheses put '(' on the stack before any operator arrives and make the
            // final ')' flush every pending operator.
            strInfix = "(" + ternstrarr[0] + ")";

            Tstrarr = strInfix.Split('|', '&');

            strInfix = strInfix.Replace(" ", "");

            // A condition starting with * or / is rejected.
            if (strInfix[1] == '*' || strInfix[1] == '/') return "";

            for (i = 0; i < strInfix.Length; i++)
            {
                if (strInfix[i] == '(')
                {
                    stkOpt.Push(strInfix[i].ToString());
                }
                else if (strInfix[i] == ')')
                {
                    do
                    {
                        try
                        {
                            // Popping an empty stack throws, which here means an unmatched ')'.
                            str = stkOpt.Pop().ToString();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        if (str != "(")
                            result += str;
                    } while (str != "(");
                }
                else if (strInfix[i] == '&' || strInfix[i] == '|')
                {
                    string ostr = "";
                    str = "";
                    if (stkOpt.Count == 0)
                    {
                        // Both characters of the operator are consumed, so '&&' and '||' travel as
                        // one token.
                        str += strInfix[i++];
                        str += strInfix[i];
                        stkOpt.Push(str);
                        continue;
                    }
                    ostr = strInfix[i++].ToString() + strInfix[i];
                    while (stkOpt.Count > 0)
                    {
                        try
                        {
                            str = stkOpt.Peek().ToString();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        // Stopping at '(' keeps operators inside a group from popping those
                        // outside it.
                        if (str == "(") break;
                        if (precedence(ostr) > precedence(str))
                            break;
                        else
                        {
                            try
                            {
                                str = stkOpt.Pop().ToString();
                            }
                            catch (Exception)
                            {
                                return "";
                            }
                            result += str;
                        }
                    }
                    stkOpt.Push(ostr);
                }
                else
                {
                    if (strInfix[i] != ' ')
                        result += strInfix[i];
                }
            }
            // Anything left on the stack is an unclosed '(', treated as malformed.
            if (stkOpt.Count != 0)
                return "";
            return result;
        }
        /// <summary>
        /// Evaluates a conditional formula. It walks the condition's postfix character by
        /// character, growing stgr until it equals the next clause from Tstrarr; that clause is
        /// evaluated to 'True' or 'False' by TempResult(string) and pushed on bstkOpt. When stgr
        /// becomes '&amp;&amp;' or '||', the top two booleans are combined. The final boolean picks
        /// the text before or after ':' following the '?', which UnaryResult evaluates. Example:
        /// 'a&gt;1 &amp;&amp; b&lt;2 ? 10 : 20' with a=5, b=1 gives True, True, then True, so 10.
        /// </summary>
        double TernaryResult(string strInfix)
        {
            string stgr = "";
            bool bd1, bd2;
            int j = 0, k = 0;
            bstkOpt.Clear();

            string[] ternstrarr = strInfix.Split('?');
            string str = TernaryPostfix(strInfix);
            if (str == "") return 0;
            if (str == "NaN") return 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != ' ')
                    stgr += str[i];
                // Splitting on both characters of '&&' leaves empty or blank entries between
                // clauses; these are skipped, but never past the last entry.
                while (k < Tstrarr.Length - 1 && (Tstrarr[k] == "" || Tstrarr[k] == " "))
                    k++;

                if (k < Tstrarr.Length)
                {
                    // Parentheses never appear among postfix operands, so they are stripped from
                    // the clause before comparing.
                    Tstrarr[k] = Tstrarr[k].Replace("(", "");
                    Tstrarr[k] = Tstrarr[k].Replace(")", "");

                    if (stgr == Tstrarr[k].Trim())
                    {
                        stgr = TempResult(stgr);
                        bstkOpt.Push(stgr);
                        stgr = "";
                        k++;
                    }
                }

                // Popping order does not matter here, as & and | are symmetric.
                if (stgr == "&&" || stgr == "||")
                {
                    bd1 = Convert.ToBoolean(bstkOpt.Pop());
                    bd2 = Convert.ToBoolean(bstkOpt.Pop());
                    bd1 = TempResult(bd1, bd2, stgr);
                    bstkOpt.Push(bd1.ToString());
                    stgr = "";
                }
            }
            ternstrarr = ternstrarr[1].Split(':');
            bd1 = Convert.ToBoolean(bstkOpt.Pop());
            if (bd1) return UnaryResult(ternstrarr[0].Trim());
            else return UnaryResult(ternstrarr[1].Trim());
        }
        bool TempResult(bool b1, bool b2, string opt)
        {
            if (opt == "&&")
                return b1 & b2;
            else if (opt == "||")
                return b1 | b2;
            return false;
        }
        /// <summary>
        /// Evaluates one comparison clause such as 'a&gt;=2': text before the operator becomes
        /// strLeft, text after it str, each side is evaluated as an arithmetic formula by
        /// UnaryResult, and TempResult(double,double,string) compares them. Returns the bool as
        /// 'True' or 'False' for bstkOpt.
        /// </summary>
        string TempResult(string strInfix)
        {
            int j = 0;
            string stgr = "";
            string str = "";
            string strLeft = "";
            string strOperator = "";

            for (j = 0; j < strInfix.Length; j++)
            {
                if (strInfix[j] == '>' || strInfix[j] == '<' || strInfix[j] == '!' || strInfix[j] == '=')
                {
                    strOperator = strInfix[j].ToString();
                    // A following '=' joins the operator, giving '<=', '>=', '==' or '!='; a lone
                    // '=' or '!' stays one character.
                    if (strInfix[j + 1] == '=')
                    {
                        strOperator += (strInfix[j + 1]).ToString();
                        j++;
                    }
                    strLeft = str;
                    str = "";
                }
                else
                {
                    str += strInfix[j].ToString();
                }
            }
            bool bl = TempResult(UnaryResult(strLeft), UnaryResult(str), strOperator);
            return bl.ToString();
        }
        /// <summary>
        /// Applies one arithmetic operator and pushes the result text onto stkOpt for UnaryResult.
        /// opd1 is the operand popped first, the right side, and opd2 the left side: for '8-3',
        /// opd1=3 and opd2=8 give 5. Division by zero yields 0 rather than infinity.
        /// </summary>
        void TempResult(double opd1, double opd2, char opt)
        {
            double result = 0;
            switch (opt)
            {
                case '*':
                    result = opd1 * opd2;
                    break;
                case '/':
                    result = (opd1 == 0 ? 0 : opd2 / opd1);
                    break;
                case '+':
                    result = opd1 + opd2;
                    break;
                case '-':
                    result = opd2 - opd1;
                    break;
            }
            stkOpt.Push(result.ToString());
        }
        /// <summary>
        /// Looks up a variable by exact name, ignoring one leading '-'; the caller reapplies the
        /// sign. Unknown names evaluate to 0.
        /// </summary>
        double eVal(string strNt)
        {
            if (strNt[0] == '-')
                strNt = strNt.Substring(1);
            for (int i = 0; i < VarList.Count; i++)
            {
                Variable v = (Variable)VarList[i];
                if (v.strVar == strNt)
                    return v.dVal;
            }
            return 0;
        }
        /// <summary>
        /// Compares left (opd1) with right (opd2); any operator not listed, including a lone '=',
        /// gives false.
        /// </summary>
        bool TempResult(double opd1, double opd2, string opt)
        {
            bool result = false;
            if (opt == ">")
                result = (opd1 > opd2 ? true : false);
            else if (opt == "<")
                result = (opd1 < opd2 ? true : false);
            else if (opt == "==")
                result = (opd1 == opd2 ? true : false);
            else if (opt == "!=")
                result = (opd1 != opd2 ? true : false);
            else if (opt == "<=")
                result = (opd1 <= opd2 ? true : false);
            else if (opt == ">=")
                result = (opd1 >= opd2 ? true : false);

            return result;

        }
        /// <summary>
        /// Converts an arithmetic formula to postfix with a shunting-yard pass over + - * / and
        /// parentheses. Operands are copied with no separators, so '2+3*4' becomes '234*+'; the
        /// operand tokens are saved in strarr so UnaryResult can tell them apart. A '-' or '+'
        /// right after '(' is a sign, emitted as '@-' or '$+'. Returns an empty string for two
        /// adjacent operators, a leading * or /, or unbalanced parentheses.
        /// </summary>
        string ToPostfix(string strInfix)
        {
            string result = "";
            stkOpt.Clear();
            char ch;
            int i = 0;
            int k = 0;
            strInfix = "(" + strInfix.Replace(" ", "") + ")";
            // A negated group like '-(a+b)' becomes '0-(a+b)', since the '@' sign marker applies
            // to a single operand only.
            strInfix = strInfix.Replace("(-(", "(0-(");
            strarr = strInfix.Split('(', ')', '/', '*', '+', '-');

            for (i = 0; i < strarr.Length; i++)
                if (strarr[i] == "qty") bStaticValue = false;

            if (strInfix[1] == '*' || strInfix[1] == '/') return "";

            for (i = 0; i < strInfix.Length; i++)
            {
                if (strInfix[i] == '(')
                {
                    stkOpt.Push(strInfix[i]);
                }
                else if (strInfix[i] == ')')
                {
                    do
                    {
                        try
                        {
                            ch = (char)stkOpt.Pop();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        if (ch != '(') result += ch;
                    } while (ch != '(');
                }
                else if (strInfix[i] == '+' || strInfix[i] == '-' || strInfix[i] == '*' || strInfix[i] == '/')
                {
                    // Rejects doubled operators, so '2*-3' has to be written '2*(-3)'.
                    if (strInfix[i + 1] == '+' || strInfix[i + 1] == '-' || strInfix[i + 1] == '*' || strInfix[i + 1] == '/')
                        return "";

                    if (strInfix[i - 1] == '(' && strInfix[i] == '-')
                    {
                        result += '@';
                        result += strInfix[i];
                    }
                    else if (strInfix[i - 1] == '(' && strInfix[i] == '+')
                    {
                        result += '$';
                        result += strInfix[i];
                    }
                    else
                    {
                        if (stkOpt.Count == 0)
                        {
                            stkOpt.Push(strInfix[i]);
                            continue;
                        }
                        while (stkOpt.Count > 0)
                        {
                            try
                            {
                                ch = (char)stkOpt.Peek();
                            }
                            catch (Exception)
                            {
                                return "";
                            }

                            // Pops operators of equal or higher rank first, which makes same-rank
                            // operators left-associative: '8-3-2' gives '83-2-'.
                            if (precedence(strInfix[i]) > precedence(ch))
                                break;
                            else
                            {
                                try
                                {
                                    ch = (char)stkOpt.Pop();
                                }
                                catch (Exception)
                                {
                                    return "";
                                }
                                result += ch;
                            }
                        }
                        stkOpt.Push(strInfix[i]);
                    }
                }
                else
                {
                    // Digits, letters, '.' and any other character are operand text.
                    result += strInfix[i];
                }
            }
            if (stkOpt.Count != 0)
                return "";
            return result;
        }
        /// <summary>
        /// Evaluates an arithmetic formula by scanning the postfix from ToPostfix. Operand
        /// characters gather in strOperand until they equal the next non-empty strarr entry, then
        /// the token is pushed on stkOpt; each operator pops right then left operands, converts
        /// them to numbers, and TempResult pushes the result. Non-numeric tokens are looked up with
        /// eVal. Example: '-5+3' gives '@-53+', tokens '-5' and '3', result -2. Returns 0 for an
        /// empty postfix or if the stack does not end with exactly one value.
        /// </summary>
        double UnaryResult(string strInfix)
        {
            string str, strLeft;
            string strOperand = "";
            int i = 0, neg = 0;
            double opd1, opd2;
            int j = 0, k = 0, stackempty = 0;

            stkOpt.Clear();

            strResult = ToPostfix(strInfix);
            string result = strResult;
            if (result == "") return 0;
            if (result == "NaN") return 0;
            for (j = 0; j < result.Length; j++)
            {
                if (result[j] == '+' || result[j] == '-' || result[j] == '*' || result[j] == '/')
                {
                    // An operand missing because the stack is empty is taken as 0.
                    try
                    {
                        str = (string)stkOpt.Pop();
                    }
                    catch (Exception)
                    {
                        str = "0";
                    }
                    try
                    {
                        strLeft = (string)stkOpt.Pop();
                    }
                    catch (Exception)
                    {
                        strLeft = "0";
                    }
                    try
                    {
                        opd1 = Convert.ToDouble(str);
                    }
                    catch (Exception)
                    {
                        // Non-numeric text is a variable name; a leading '-' marks a signed
                        // operand, so the looked-up value is negated.
                        opd1 = eVal(str);
                        if (str[0] == '-')
                        {
                            opd1 *= -1D;
                        }
                        if (opd1 == System.Double.NaN)
                        {
                            return 0D;
                        }
                    }
                    try
                    {
                        opd2 = Convert.ToDouble(strLeft);
                    }
                    catch (Exception)
                    {
                        opd2 = eVal(strLeft);
                        if (strLeft[0] == '-')
                        {
                            opd2 *= -1D;
                        }
                        if (opd2 == System.Double.NaN)
                        {
                            return 0D;
                        }
                    }
                    TempResult(opd1, opd2, result[j]);
                }
                else
                {
                    // '@' marks a sign: the following '-' is skipped and the next operand gets a
                    // '-' prefix.
                    if (result[j] == '@')
                    {
                        j++;
                        neg = 1;
                        continue;
                    }
                    // A leading '+' sign is dropped.
                    if (result[j] == '$')
                    {
                        j++;
                        continue;
                    }
                    strOperand += result[j];
                    i = 0;
                    while (strarr[k] == "") k++;
                    // The operand is complete only when it matches the next expected token, so
                    // '12' is not split into '1' and '2'.
                    if (strOperand == strarr[k])
                    {
                        if (neg == 1)
                        {
                            neg = 0;
                            strOperand = "-" + strOperand;
                        }
                        stkOpt.Push(strOperand);
                        strOperand = "";
                        k++;
                    }
                }
            }
            // A leftover or missing value means the postfix did not reduce to one result.
            if (stkOpt.Count != 1)
                return 0;
            str = (string)stkOpt.Pop();
            try
            {
                opd1 = Convert.ToDouble(str);
            }
            catch (Exception)
            {
                opd1 = eVal(str);
                if (str[0] == '-')
                {
                    opd1 *= -1D;
                }
            }
            return opd1;
        }
        /// <summary>
        /// Sets a variable's value, updating the entry with the same exact name if present and
        /// appending otherwise, so names stay unique. Values persist for later Result calls on the
        /// same instance.
        /// </summary>
        public void AddVar(string strVar, double dVal)
        {
            bool bFound = false;
            for (int i = 0; i < VarList.Count; i++)
            {
                Variable v = (Variable)VarList[i];
                if (v.strVar == strVar)
                {
                    ((Variable)VarList[i]).dVal = dVal;
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                Variable v = new Variable();
                v.strVar = strVar;
                v.dVal = dVal;
                VarList.Add(v);
            }
        }
        /// <summary>
        /// Returns a two-element array: the postfix text and the value formatted by
        /// double.ToString. A '?' anywhere selects the conditional path, whose postfix covers only
        /// the condition. The postfix is computed once for the returned text and again inside the
        /// evaluation.
        /// </summary>
        public string[] Result(string strInfix)
        {
            bool tern = strInfix.Contains("?");
            if (tern)
            {
                return new string[2] { TernaryPostfix(strInfix), TernaryResult(strInfix).ToString() };
            }
            // Debug.Print is compiled only into builds that define DEBUG.
            System.Diagnostics.Debug.Print("Formula = {0}",strInfix);
            return new string[2] { ToPostfix(strInfix), UnaryResult(strInfix).ToString() };
        }
    }

}
