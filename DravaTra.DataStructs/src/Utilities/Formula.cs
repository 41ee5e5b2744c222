using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace DravaTra.DataStructs.Utilities
{
    /// <summary>
    /// Evaluate formula for given variables
    /// </summary>
    public class Formula
    {
        /// <summary>
        /// stack for operands
        /// </summary>
        Stack stkOpt;
        /// <summary>
        /// boolean stack for ternary operators
        /// </summary>
        Stack bstkOpt;
        /// <summary>
        /// infix expression
        /// </summary>
        string strInput;
        /// <summary>
        /// postfix expression
        /// </summary>
        string strResult;
        /// <summary>
        /// infix tokens
        /// </summary>
        string strMin;
        ///<summary>
        /// splitted string array of infix
        /// </summary>
        string[] strarr;
        /// <summary>
        /// splitted string array of infix (used for ternary operator)
        /// </summary>
        string[] Tstrarr;
        /// <summary>
        /// storing variables for evaulation
        /// </summary>
        ArrayList VarList;
        /// <summary>
        /// Constructor
        /// </summary>
        public Formula()
        {
            //initialize objects
            stkOpt = new Stack();
            // Kept apart from stkOpt because every UnaryResult call clears stkOpt, and the ternary
            // path evaluates each comparison through UnaryResult while condition results are still
            // pending on this stack.
            bstkOpt = new Stack();
            VarList = new ArrayList();
        }
        /// <summary>
        /// return the precedence values for given operators
        /// </summary>
        /// <param name="ch">operator</param>
        /// <returns>precedence value</returns>
        int precedence(char ch)
        {
            // Higher value binds tighter. ToPostfix pops stacked operators while the incoming one
            // is not strictly higher, so equal levels pop first and + - * / associate left to
            // right. '^' ranks highest, but ToPostfix never treats it as an operator, so it stays
            // part of an operand.
            switch (ch)
            {
                case '+':
                case '-':
                    return 3;
                case '*':
                    return 5;
                case '/':
                    return 5;
                case '^':
                    return 6;
                case ',':
                case '.':
                    return 0;
            }
            return 0;
        }
        /// <summary>
        /// return the precedence values for given operators (mainly for ternary operators)
        /// </summary>
        /// <param name="cstr">combination operators like '&&' or '||'</param>
        /// <returns></returns>
        int precedence(string cstr)
        {
            // Only the first character is tested, so "&&" and "&" both rank 2 and "||" ranks 1: &&
            // binds tighter than ||, and anything else ranks 0.
            switch (cstr[0])
            {
                case '&':
                    return 2;
                case '|':
                    return 1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Convert infix expression to postfix expression for ternary operator
        /// </summary>
        /// <param name="strInfix">infix input</param>
        /// <returns>postfix expression</returns>
        string TernaryPostfix(string strInfix)
        {
            string res = "";
            string k;
            int i = 0;
            // Only the condition before '?' becomes postfix here. The branches after it are
            // evaluated later by TernaryResult.
            string[] ternstrarr = strInfix.Split('?');
            // The added outer parentheses make the final ')' flush every operator still stacked,
            // so a well-formed condition leaves the stack empty.
            strInfix = "(" + ternstrarr[0] + ")";
            // Splitting on single '|' and '&' turns "a>1&&b<2" into "(a>1", "", "b<2)", with empty
            // pieces between the doubled characters. TernaryResult skips those pieces and matches
            // the rest against the postfix text.
            strInfix = strInfix.Replace(" ", "");
            Tstrarr = strInfix.Split('|', '&');
            stkOpt.Clear();
            // A condition that opens with '*' or '/' has no left operand, so it is rejected as "",
            // which TernaryResult turns into 0.
            if (strInfix[1] == '*' || strInfix[1] == '/')
            {
                return "";
            }
            for (i = 0; i < strInfix.Length; i++)
            {
                //if number as expression, posting it in stack
                if (strInfix[i] == '(')
                {
                    stkOpt.Push(strInfix[i].ToString());
                }
                else if (strInfix[i] == ')') //if complete expression inside paranthesis, push it in stack
                {
                    do
                    {
                        try
                        {
                            k = (string)stkOpt.Pop();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        if (k != "(")
                        {
                            res += k;
                        }
                    } while (k != "(");
                }
                else if (strInfix[i] == '&' || strInfix[i] == '|') //if operators, check combination
                {
                    string temp = string.Empty;
                    k = "";
                    if (stkOpt.Count == 0)
                    {
                        // Operators are read as two characters, so i moves past both halves of
                        // "&&" or "||"; a single '&' takes the next character with it.
                        k += strInfix[i++].ToString();
                        k += strInfix[i].ToString();
                        stkOpt.Push(k);
                        continue;
                    }
                    //else if precedence of operators in stack is bigger or equal 
                    //pop it out and push them in POSTFIX nifty string :-) 
                    temp = strInfix[i++].ToString();
                    temp += strInfix[i].ToString();
                    do
                    {
                        try
                        {
                            k = (string)stkOpt.Peek();
                        }
                        catch (Exception)
                        {
                            return "";
                        }

                        // An open parenthesis stops the popping, so operators outside a group are
                        // never emitted before the group closes.
                        if (k == "(" || precedence(temp) > precedence(k))
                        {
                            break;
                        }
                        try
                        {
                            k = (string)stkOpt.Pop();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        res += k;


                    } while (stkOpt.Count > 0);
                    //Push the operator itself
                    stkOpt.Push(temp);
                }
                else if (strInfix[i] != ' ') //if plain text, push it to postfix expression as it is
                {
                    res += strInfix[i].ToString();
                }
            }
            // Operators left on the stack mean the parentheses did not balance, and the result is
            // "" rather than a partial postfix.
            if (stkOpt.Count != 0)
                return "";
            return res;
        }
        /// <summary>
        /// Ternary operator's Evaulation
        /// </summary>
        /// <param name="strInfix"></param>
        /// <returns></returns>
        double TernaryResult(string strInfix)
        {
            string strDoubleCharacter = "";
            bool b1, b2;
            int i = 0;
            int j = 0;
            bstkOpt.Clear();
            //split the conditional part from the rest
            string[] ternstrarr = strInfix.Split('?');
            //TernaryPostfix() will convert conditional part i.e before'?' into Postfix exp.
            string strPostfix = TernaryPostfix(strInfix); // return Postfix expression in strPostfix
            // Both invalid markers give 0 rather than an exception.
            if (strPostfix == "")
            {
                return 0;
            }
            if (strPostfix == "NaN")
            {
                return 0;
            }
            //evalautes every expression for single time
            //expression will be evaluated when they are convert to its simple form
            // like a<x becomes 1 | 0 (true or false)

            for (i = 0; i < strPostfix.Length; i++)
            {
                //separting the postfix expression in array
                //like x>a => x>a ,,add;; but if 
                //x>a&&b<4 => x>a,,&&,,b<4,,add||
                if (strPostfix[i] != ' ')
                {
                    // Spaces are dropped so characters collect into the same text as the trimmed
                    // pieces in Tstrarr.
                    strDoubleCharacter = strDoubleCharacter + strPostfix[i].ToString();
                }
                // Stops one short of the end, so j never runs past the last piece even when only
                // empty pieces remain.
                while (j < Tstrarr.Length - 1 && (Tstrarr[j] == "" || Tstrarr[j] == " "))
                {
                    j++;
                }
                //select  only part of expressios either x>a or b>4
                if (j < Tstrarr.Length)
                {
                    Tstrarr[j] = Tstrarr[j].Replace("(", "");
                    Tstrarr[j] = Tstrarr[j].Replace(")", "");
                    // Once the collected characters spell out a whole comparison such as "a>1", it
                    // is evaluated to "True" or "False" and pushed as one boolean.
                    if (strDoubleCharacter == Tstrarr[j].Trim())
                    {
                        //TempResult() evaluates the expression to True or False
                        strDoubleCharacter = TempResult(strDoubleCharacter);
                        //Pushing result in the boolean stack
                        bstkOpt.Push(strDoubleCharacter);
                        strDoubleCharacter = "";
                        j++;
                    }
                }
                // Postfix order ensures both operands of && or || are already on bstkOpt. The two
                // pops give the right side first, which does not matter because both operations
                // are symmetric.
                if (strDoubleCharacter == "&&" || strDoubleCharacter == "||")
                {
                    //Popping two previously evaluated expression result
                    b1 = Convert.ToBoolean((string)bstkOpt.Pop());
                    b2 = Convert.ToBoolean((string)bstkOpt.Pop());
                    // evaulation result in b1
                    b1 = TempResult(b1, b2, strDoubleCharacter);
                    //pushing it in boolean stack
                    bstkOpt.Push(b1.ToString());
                    strDoubleCharacter = "";
                }
            }
            // The text after '?' must contain ':'. The part before ':' is returned when the
            // condition holds, the part after when it fails, and each is evaluated as a plain
            // arithmetic expression.
            ternstrarr = ternstrarr[1].Split(':');
            b1 = Convert.ToBoolean((string)bstkOpt.Pop());
            if (b1 == true)
            {
                return UnaryResult(ternstrarr[0].Trim());
            }
            else
            {
                return UnaryResult(ternstrarr[1].Trim());
            }
        }
        /// <summary>
        /// Any operator other than "&amp;&amp;" or "||" gives false.
        /// </summary>
        bool TempResult(bool b1, bool b2, string opt)
        {
            if (opt == "&&")
            {
                return (b1 & b2);
            }
            else if (opt == "||")
            {
                return (b1 | b2);
            }
            return false;
        }
        /// <summary>
        /// Splits one comparison at its operator: the text before it goes to strLeft and the text
        /// after to strOperand. For "a&gt;=2" with a=3, strOperator is "&gt;=", strLeft is "a",
        /// strOperand is "2", and the result is "True".
        /// </summary>
        string TempResult(string strInfix)
        {
            int i = 0;
            string strLeft = string.Empty, strOperand = string.Empty, strOperator = string.Empty;
            for (i = 0; i < strInfix.Length; i++)
            {
                if (strInfix[i] == '>' || strInfix[i] == '<' || strInfix[i] == '!' || strInfix[i] == '=')
                {
                    strOperator = strInfix[i].ToString();
                    // Looks one character ahead so that "<=", ">=", "==" and "!=" are read as one
                    // operator. A lone "!" or "=" is not matched later, so it compares as false.
                    if (strInfix[i + 1] == '=')
                    {
                        strOperator = strOperator + strInfix[i + 1].ToString();
                        i++;
                    }
                    strLeft = strOperand;
                    strOperand = "";
                    continue;
                }
                strOperand = strOperand + strInfix[i].ToString();
            }
            // Each side is a full arithmetic expression, so "a+1>b" compares the value of a+1 with
            // b.
            bool bResult = TempResult(UnaryResult(strLeft), UnaryResult(strOperand), strOperator);
            return bResult.ToString();
        }
        /// <summary>
        /// opd1 is the top of the stack, which is the right operand, so '/' and '-' reverse the
        /// order. For "10-4", opd1=4 and opd2=10, which gives 6.
        /// </summary>
        void TempResult(double opd1, double opd2, char opt)
        {
            double temp = 0;
            switch (opt)
            {
                case '*':
                    temp = opd1 * opd2;
                    break;
                case '/':
                    //to prevent divide by zero by the function
                    if (opd1 == 0)
                    {
                        temp = 0;
                    }
                    else
                    {
                        temp = opd2 / opd1;
                    }
                    break;
                case '+':
                    temp = opd1 + opd2;
                    break;
                case '-':
                    temp = opd2 - opd1;
                    break;
            }
            // The result goes back on the stack as text, so it is treated like any other operand
            // token.
            stkOpt.Push(temp.ToString());
        }
        double eVal(string strNt)
        {
            // The sign is removed before the name lookup. The caller reapplies it when the token
            // starts with '-'.
            if (strNt[0] == '-')
            {
                strNt = strNt.Substring(1);
            }
            for (int i = 0; i < VarList.Count; i++)
            {
                Variable v = (Variable)VarList[i];
                if (v.strVar == strNt)
                {
                    return v.dVal;
                }
            }
            // An unknown name counts as 0, so a misspelt variable gives 0 rather than an error.
            return 0;
        }
        //returns two operands jugements in boolean form 
        bool TempResult(double opd1, double opd2, string opt)
        {
            bool x = false;
            if (opt == ">")
            {
                x = opd1 > opd2 ? true : false;
            }
            else if (opt == "<")
            {
                x = opd1 < opd2 ? true : false;
            }
            else if (opt == "==")
            {
                x = opd1 == opd2 ? true : false;
            }
            else if (opt == "!=")
            {
                x = opd1 != opd2 ? true : false;
            }
            else if (opt == "<=")
            {
                x = opd1 <= opd2 ? true : false;
            }
            else if (opt == ">=")
            {
                x = opd1 >= opd2 ? true : false;
            }
            return x;
        }
        #region UnaryOperation
        /// <summary>
        /// Convert infix expression in postfix expression
        /// </summary>
        /// <param name="strInfix">infix expression</param>
        /// <returns>postfix expression</returns>
        string ToPostfix(string strInfix)
        {
            string res = "";
            char x = '0';
            int i;
            // The added outer parentheses make the final ')' flush the operator stack, which is
            // the only place leftover operators are emitted.
            strInfix = "(" + strInfix + ")";
            // The postfix text has no separators, so this split records where each operand ends.
            // UnaryResult rebuilds tokens by matching against these pieces in order. For example,
            // "ab+12" gives "", "ab", "12", "".
            strarr = strInfix.Split('(', ')', '/', '*', '+', '-');
            stkOpt.Clear();
            //as my project doest not have to deal with logical expressions
            //i have omitted the other operators used for logical operations
            //you can incorporate as you wish by adding relevant operators in the if() below
            if (strInfix[1] == '*' || strInfix[1] == '/')
            {
                return "";
            }
            for (i = 0; i < strInfix.Length; i++)
            {
                //if number as expression, posting it in stack
                if (strInfix[i] == '(')
                {
                    stkOpt.Push(strInfix[i]);
                }
                else if (strInfix[i] == ')') //if complete expression inside paranthesis, push it in stack
                {
                    do
                    {
                        try
                        {
                            x = (char)stkOpt.Pop();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        if (x != '(')
                        {
                            res += x.ToString();
                        }
                    } while (x != '(');
                }
                //else if operators, check combination
                else if (strInfix[i] == '+' || strInfix[i] == '-' || strInfix[i] == '*' || strInfix[i] == '/')
                {
                    // Two operators in a row, such as "2*-3", are rejected with "". A sign is
                    // accepted only straight after '('.
                    if (strInfix[i + 1] == '+' || strInfix[i + 1] == '-' || strInfix[i + 1] == '*' || strInfix[i + 1] == '/')
                    {
                        return "";
                    }
                    // A sign straight after '(' is unary. '-' is written out as "@-", or as "@"
                    // followed by a stacked '-' when it negates a group, and '+' as "$+" so
                    // UnaryResult can tell it apart from the binary operators.
                    if (strInfix[i - 1] == '(' && strInfix[i] == '-')
                    {
                        res += "@";
                        if (strInfix[i + 1] != '(')
                        {
                            res += strInfix[i].ToString();
                            continue;
                        }
                    }
                    else if (strInfix[i - 1] == '(' && strInfix[i] == '+')
                    {
                        res += "$";
                        res += strInfix[i].ToString();
                        continue;
                    }
                    if (stkOpt.Count == 0)
                    {
                        stkOpt.Push(strInfix[i]);
                        continue;
                    }
                    //else if precedence of operators in stack is bigger or equal 
                    //pop it out and push them in POSTFIX nifty string :-) 
                    do
                    {
                        try
                        {
                            x = (char)stkOpt.Peek();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        // Equal precedence pops, which gives left-to-right evaluation. The '('
                        // marker has precedence 0, so every real operator stops there.
                        if (precedence(strInfix[i]) > precedence(x))
                        {
                            break;
                        }
                        try
                        {
                            x = (char)stkOpt.Pop();
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        res += x.ToString();

                    } while (stkOpt.Count > 0);

                    //Push the operator itself
                    stkOpt.Push(strInfix[i]);
                }
                //if plain text, push it to postfix expression as it is
                else
                {
                    // Everything else goes straight to the output, including digits, letters, '.'
                    // and '^', and it becomes part of an operand.
                    res += strInfix[i].ToString();
                }
            }
            // Operators left over mean unbalanced parentheses, and the result is "".
            if (stkOpt.Count != 0)
                return "";
            //Finally return the postfix expression
            return res;
        }
        /// <summary>
        /// Evaluation of infix expression to a single result
        /// </summary>
        /// <param name="strInfix">infix expression</param>
        /// <returns>evaluated value</returns>
        double UnaryResult(string strInfix)
        {
            string tempCount = "";
            string k;
            string strLeft;
            int i;
            double d1 = 0;
            double d2 = 0;
            bool isNeg = false;
            int j = 0;
            stkOpt.Clear();
            // ToPostfix leaves stkOpt empty on success, so the same stack can then hold operand
            // strings.
            strResult = ToPostfix(strInfix);
            if (strResult == "")
            {
                return 0;
            }
            if (strResult == "NaN")
            {
                return 0;
            }
            for (i = 0; i < strResult.Length; i++)
            {
                // The first pop is the right operand and the second the left. If an operand is
                // missing, its pop fails and it is treated as "0", so "(-5)" stays -5 and a
                // dangling operator reads its missing side as 0.
                if (strResult[i] == '+' || strResult[i] == '-' || strResult[i] == '*' || strResult[i] == '/')
                {
                    try
                    {
                        k = (string)stkOpt.Pop();
                    }
                    catch (Exception)
                    {
                        k = "0";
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
                        // A numeric token is used as is. Any other token is treated as a variable
                        // name, and its sign is applied after the lookup.
                        if (!double.TryParse(Convert.ToString(k), out d1))
                        {
                            d1 = eVal(k);
                            if (k[0] == '-')
                            {
                                d1 *= -1;
                            }
                            if (d1 == double.NaN)
                            {
                                return 0;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        d1 = eVal(k);
                        if (k[0] == '-')
                        {
                            d1 *= -1;
                        }
                        if (d1 == double.NaN)
                        {
                            return 0;
                        }

                    }
                    try
                    {
                        if (!double.TryParse(Convert.ToString(strLeft), out d2))
                        {
                            d2 = eVal(strLeft);
                            if (strLeft[0] == '-')
                            {
                                d2 *= -1;
                            }
                            if (d2 == double.NaN)
                            {
                                return 0;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        d2 = eVal(strLeft);
                        if (strLeft[0] == '-')
                        {
                            d2 *= -1;
                        }
                        if (d2 == double.NaN)
                        {
                            return 0;
                        }
                    }
                    // Worked example: x=5, "x-2" becomes the postfix "x2-". The pops give d1=2 and
                    // d2=5, and 3 is pushed.
                    TempResult(d1, d2, strResult[i]);
                    continue;
                }
                else if (strResult[i] == '@')
                {
                    // A marker followed by '-' skips that sign, so it is not read as an operator,
                    // and applies to the next complete operand. A marker on its own gives the 0
                    // left operand of the '-' stacked for a negated group.
                    if (i + 1 < strResult.Length && strResult[i + 1] == '-')
                    {
                        i++;
                        isNeg = true;
                    }
                    else
                    {
                        stkOpt.Push("0");
                    }
                }
                else if (strResult[i] == '$')
                {
                    i++;
                }
                else if (strResult[i] != ' ')
                {
                    //creating a single string token, as operands doest not contain a single character
                    //they are composed of token joined together, so this helps to do this.
                    tempCount = tempCount + strResult[i].ToString();
                    // Characters build up until they equal the next non-empty piece of strarr. For
                    // "ab+12" this pushes "ab" and then "12".
                    while (strarr[j].Trim() == "")
                    {
                        j++;
                    }
                    if (tempCount == strarr[j].Trim())
                    {
                        if (isNeg == true)
                        {
                            isNeg = false;
                            tempCount = "-" + tempCount;
                        }
                        stkOpt.Push(tempCount);
                        //emptying single string operand
                        tempCount = "";
                        //next 
                        j++;
                    }
                }

            }
            // A well-formed expression leaves exactly one value. Any other count gives 0.
            if (stkOpt.Count != 1)
            {
                return 0;
            }
            k = (string)stkOpt.Pop();
            try
            {
                if (!double.TryParse(Convert.ToString(k), out d1))
                {
                    d1 = eVal(k);
                    if (k[0] == '-')
                    {
                        d1 *= -1;
                    }
                }
            }
            catch (Exception)
            {
                d1 = eVal(k);
                if (k[0] == '-')
                {
                    d1 *= -1;
                }
            }
            return d1;
        }
        #endregion
        /// <summary>
        /// Add a variable
        /// </summary>
        /// <param name="strVar">variable name</param>
        /// <param name="dVal">value</param>
        public void AddVar(string strVar, double dVal)
        {
            // Names match exactly. An existing name has its value replaced, and a new name is
            // appended, so each name appears only once.
            bool bFound = false;
            for (int i = 0; i < VarList.Count; i++)
            {
                if (((Variable)VarList[i]).strVar == strVar)
                {
                    ((Variable)VarList[i]).dVal = dVal;
                    bFound = true;
                    break;
                }
            }
            if (bFound == false)
            {
                Variable v = new Variable();
                v.strVar = strVar;
                v.dVal = dVal;
                VarList.Add(v);
            }
        }
        /// <summary>
        /// Main function to start evaluation
        /// </summary>
        /// <param name="strInfix">infix expression</param>
        /// <returns>evaluation string[] ={postfix,result}</returns>
        public string[] Result(string strInfix)
        {
            // Any '?' sends the whole expression down the conditional path. The first element is
            // then only the postfix of the condition, not of the branches.
            if (strInfix.Contains("?"))
            {
                return new string[] { TernaryPostfix(strInfix), TernaryResult(strInfix).ToString() };
            }
            else
            {
                return new string[] { ToPostfix(strInfix), UnaryResult(strInfix).ToString() };
            }
        }
    }
}
