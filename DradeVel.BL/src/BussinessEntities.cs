/*
 * Checks strings and text box input against fixed regular expressions: tax and identity numbers,
 * codes, day-month-year dates, amounts, phone and email text. Each string check builds a new Regex
 * into the shared objPattern field and tests its argument. Checks that test Length > 0 first treat
 * empty text as valid, while the rest require a match. Checks wrapped in try/catch log the
 * exception message through SetLog.Log and return false; the others let exceptions, such as those
 * from a null argument, reach the caller. Three methods are UI event handlers that filter or block
 * typed text, and IntToLetters turns a number into a letter sequence.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace DradeVel.BL
{
    public class BussinessEntities
    {
        static bool m_LogFlag = false;
        /// <summary>
        /// Static, so one value is shared by every instance and every caller; it starts as false
        /// until set.
        /// </summary>
        public static bool LogFlag
        {
            get { return m_LogFlag; }
            set { m_LogFlag = value; }
        }

        /// <summary>
        /// Holds the Regex built by the most recent check. Every instance method that uses it
        /// assigns a new pattern before calling IsMatch, so no value carries over between calls;
        /// the TextComposition handler uses its own local instead.
        /// </summary>
        private Regex objPattern = null;

        /// <summary>
        /// Ten characters: five letters, four digits, one letter; the lazy {1}? still means exactly
        /// one. ABCDE1234F passes and ABCD1234F fails. Empty text passes because the Length test
        /// short-circuits the match. A null argument throws out of this method, since nothing here
        /// catches it.
        /// </summary>
        public bool IsValidPAN(string strPAN)
        {
            objPattern = new Regex("^([a-zA-Z]){5}([0-9]){4}([a-zA-Z]){1}?$");
            if (strPAN.Length > 0 && !objPattern.IsMatch(strPAN))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exactly eleven digits, or empty text.
        /// </summary>
        public bool IsValidTIN(string strTIN)
        {
            objPattern = new Regex("^([0-9]){11}?$");
            if (strTIN.Length > 0 && !objPattern.IsMatch(strTIN))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exactly twelve digits, or empty text.
        /// </summary>
        public bool IsValidAadharNo(string strAadhar)
        {
            objPattern = new Regex("^([0-9]){12}?$");
            if (strAadhar.Length > 0 && !objPattern.IsMatch(strAadhar))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uppercases the input, then tries the patterns in turn and returns true at the first
        /// match; it returns false only when every one fails. The first pattern is the general
        /// fifteen-character form, and each later one covers the layout named in the comment above
        /// it.
        /// </summary>
        public bool IsValidGSTIN(string strGSTIN)
        {
            if (!string.IsNullOrWhiteSpace(strGSTIN))
                strGSTIN = strGSTIN.ToUpper();
            objPattern = new Regex("([0-9]){2}([a-zA-Z]){5}([0-9]){4}([a-zA-Z]){1}([a-zA-Z0-9]){1}([a-zA-Z0-9]){1}([a-zA-Z0-9]){1}");
            // The pattern has no anchors but is itself fifteen characters long (2 digits, 5
            // letters, 4 digits, 1 letter, then 3 letters or digits), so with Length == 15 a match
            // must cover the whole string.
            if (strGSTIN.Length == 15 && objPattern.IsMatch(strGSTIN))
            {
                return true;
            }
            else
            {
                // UN Organisation
                objPattern = new Regex("[0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}");
                // The earlier ToUpper matters here: this pattern uses uppercase-only classes such
                // as [A-Z] and [UO], so lowercase input can still match after conversion.
                if (objPattern.IsMatch(strGSTIN))
                {
                    return true;
                }
                else
                {
                    // UN Organisation 02
                    objPattern = new Regex("[0-9]{2}[a-zA-Z]{4}[0-9]{5}[a-zA-Z]{1}[0-9]{1}[Z]{1}[0-9]{1}");
                    if (objPattern.IsMatch(strGSTIN))
                    {
                        return true;
                    }
                    else
                    {
                        // Unique Identity Number
                        objPattern = new Regex("[0-9]{4}[a-zA-Z]{3}[0-9]{5}[N][R][0-9a-zA-Z]{1}");
                        if (objPattern.IsMatch(strGSTIN))
                        {
                            return true;
                        }
                        else
                        {
                            // Govt Depart(other than PSU)
                            objPattern = new Regex("[0-9]{2}[a-zA-Z]{4}[a-zA-Z0-9]{1}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[D]{1}[0-9a-zA-Z]{1}");
                            if (objPattern.IsMatch(strGSTIN))
                            {
                                return true;
                            }
                            else
                            {
                                //PSU
                                objPattern = new Regex("[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[C]{1}[0-9a-zA-Z]{1}");
                                if (objPattern.IsMatch(strGSTIN))
                                {
                                    return true;
                                }
                                else
                                {
                                    //Govt.State Department
                                    objPattern = new Regex("[9][9][0-9]{2}[a-zA-Z]{3}[0-9]{5}[O][S][0-9a-zA-Z]{1}");
                                    if (objPattern.IsMatch(strGSTIN))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same test as the UN-organisation branch of IsValidGSTIN, checked after uppercasing: four
        /// digits, three letters, five digits, U or O, N, then one letter or digit. Unlike the
        /// Length-guarded checks, empty text returns false.
        /// </summary>
        public bool IsValidUIN(string strGSTIN)
        {
            if (!string.IsNullOrWhiteSpace(strGSTIN))
                strGSTIN = strGSTIN.ToUpper();

            // UIN
            objPattern = new Regex("[0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}");
            if (objPattern.IsMatch(strGSTIN))
                return true;
            return false;
        }

        /// <summary>
        /// Uses the same pattern as the first branch of IsValidGSTIN, but without the uppercase
        /// step or the length test. Empty text passes. Any exception, such as a null argument
        /// reaching Length, is logged and reported as false.
        /// </summary>
        public bool IsValidEcomTIN(string sEcomTIN)
        {
            try
            {
                objPattern = new Regex("([0-9]){2}([a-zA-Z]){5}([0-9]){4}([a-zA-Z]){1}([a-zA-Z0-9]){1}([a-zA-Z0-9]){1}([a-zA-Z0-9]){1}");
                if (sEcomTIN.Length > 0 && !objPattern.IsMatch(sEcomTIN))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidEcomTIN: " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Event handler overload for text composition events. It sets Handled to true only when
        /// the composed text matches the fifteen-character pattern, whose fourteenth character must
        /// be Z. A single typed character cannot match, so an ordinary keystroke leaves Handled
        /// false. The local objPattern hides the field, so this handler does not change the shared
        /// Regex.
        /// </summary>
        public void IsValidGSTIN(object sender, TextCompositionEventArgs e)
        {
            Regex objPattern = new Regex("([0-9]){2}([a-zA-Z]){5}([0-9]){4}([a-zA-Z]){1}([a-zA-Z0-9]){1}([Z]){1}([a-zA-Z0-9]){1}");
            e.Handled = objPattern.IsMatch(e.Text);
        }

        /// <summary>
        /// Accepts only digits and dots, with at most one dot: 12.5 and .5 pass, while 1.2.3 and
        /// 12a fail. Empty text passes, because neither loop finds anything to reject.
        /// </summary>
        public bool IsValidNumber(string intputnumber)
        {
            const string allowedChars = ".0123456789";
            for (int i = 0; i < intputnumber.Trim().Length; i++)
            {
                if (allowedChars.IndexOf(intputnumber[i]) == -1)
                {
                    return false;
                }
            }

            int count = 0;
            foreach (var c in intputnumber.ToCharArray())
            {
                if (c == '.')
                    count++;
            }

            if (count > 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// TextChanged handler that rebuilds the TextBox text from its allowed characters: digits,
        /// control characters and the first dot. Typing 1.2.3 leaves 1.23. The filtered text is
        /// written back and the caret position restored.
        /// </summary>
        public void IsValidDecimal(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            int selectionIndex = txtBox.SelectionStart;
            int selectionLength = txtBox.SelectionLength;
            string newText = String.Empty;
            int dotcount = 0;
            foreach (char c in txtBox.Text.ToCharArray())
            {
                // && binds tighter than ||, so the dotcount test applies only to the dot. Digits
                // and control characters are always kept, and a dot is kept only while none has
                // been kept yet.
                if (Char.IsDigit(c) || Char.IsControl(c) || (c == '.') && dotcount == 0)
                {
                    newText += c.ToString();
                    if (c == '.')
                        dotcount++;
                }
            }

            txtBox.Text = newText;
            // Restores the caret to its old index, clamped to the new length because removing
            // characters can leave the text shorter than that index.
            txtBox.SelectionStart = selectionIndex <= txtBox.Text.Length ? selectionIndex : txtBox.Text.Length;
        }

        /// <summary>
        /// Same filter as IsValidDecimal but with no dot allowed, so only digits and control
        /// characters remain: 12.5 becomes 125.
        /// </summary>
        public void IsValidNumberTextBox(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            int selectionIndex = txtBox.SelectionStart;
            int selectionLength = txtBox.SelectionLength;
            string newText = String.Empty;
            foreach (char c in txtBox.Text.ToCharArray())
            {
                if (Char.IsDigit(c) || Char.IsControl(c))
                {
                    newText += c.ToString();

                }
            }

            txtBox.Text = newText;
            txtBox.SelectionStart = selectionIndex <= txtBox.Text.Length ? selectionIndex : txtBox.Text.Length;
        }


        /// <summary>
        /// One or more letters, digits, slashes, backslashes, colons, spaces or hyphens across the
        /// whole string: INV/12-3 passes, INV#12 fails. Empty text passes through the Length test.
        /// </summary>
        public bool IsValidInvoiceNo(string strInvoiceNo)
        {
            objPattern = new Regex(@"^[0-9a-zA-Z/\\\: -]+$");
            if (strInvoiceNo.Length > 0 && !objPattern.IsMatch(strInvoiceNo)) // valid only for checking min length which is mentioned as valid length.
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts a positive number to a letter sequence in bijective base 26, so 1 is A, 26 is Z
        /// and 27 is AA. Tracing 28: it decrements to 27, and 27 % 26 = 1 gives B, then 27 / 26 =
        /// 1. It decrements to 0, which puts A in front, making AB. The next decrement goes below
        /// zero and ends the loop. Zero or a negative value returns an empty string.
        /// </summary>
        public static string IntToLetters(int value)
        {
            string result = string.Empty;
            while (--value >= 0)
            {
                result = (char)('A' + value % 26) + result;
                value /= 26;
            }
            return result;
        }
        /// <summary>
        /// [\s\S] matches any character, so any text of 4 to 10 characters passes, spaces included.
        /// Three or eleven characters fail, and empty text passes.
        /// </summary>
        public bool IsValidHSN(string strHSNCode)
        {
            objPattern = new Regex(@"^[\s\S]{4,10}$");
            if (strHSNCode.Length > 0 && !objPattern.IsMatch(strHSNCode)) // valid only for checking min length which is mentioned as valid length.
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exactly six digits, or empty text.
        /// </summary>
        public bool IsValidPIN(string sPIN)
        {
            objPattern = new Regex("^([0-9]){6}?$");
            if (sPIN.Length > 0 && !objPattern.IsMatch(sPIN)) // valid only for checking min length which is mentioned as valid length.
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The first conditional picks the local part by its first character. It is either a quoted
        /// part closed by an unescaped quote before @, or an unquoted part that starts with a
        /// character from [0-9a-z], never has two dots in a row, and has a letter or digit just
        /// before @. The second conditional picks the domain: a bracketed four-number IP literal
        /// when it starts with [, otherwise dot-ended labels followed by a last label of 2 to 24
        /// characters. Empty text fails, as there is no Length test here.
        /// </summary>
        public bool IsValidEmail(string sEmail)
        {
            objPattern = new Regex(@"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$");
            if (!objPattern.IsMatch(sEmail)) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Anchored only at the start, so the test is that the text begins with a digit: 7 and 7x
        /// pass, x7 fails, and empty text passes.
        /// </summary>
        public bool IsValidDigit(string inputDigit)
        {
            objPattern = new Regex("^([0-9])");
            if (inputDigit.Length > 0 && !objPattern.IsMatch(inputDigit))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The 16-character limit is tested on the raw text, while the pattern runs on the trimmed
        /// text and allows letters, digits, hyphens and slashes. Empty or whitespace-only text
        /// fails, since + needs at least one character.
        /// </summary>
        public bool IsValidVoucherNo(string sVoucherNo) // Functionality implemented based on the input received
        {
            try
            {
                objPattern = new Regex("^[a-zA-Z0-9-/]+$");
                if (sVoucherNo.Length <= 16 && objPattern.IsMatch(sVoucherNo.Trim()))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidVoucherNo: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Accepts dd-MM-yyyy and checks the day against the month. Days 01 to 28 fit any month.
        /// Day 29 needs a month other than 02, or month 02 in a leap year: the last two digits are
        /// a nonzero multiple of 4, or they are 00 and the first two digits are a multiple of 4.
        /// Day 30 needs any month but 02, and day 31 only months 01, 03, 05, 07, 08, 10 and 12, so
        /// 31-04 and 30-02 fail in any year.
        /// </summary>
        public bool IsValidVoucherDate(string sVoucherDate)
        {
            try
            {
                objPattern = new Regex(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$");
                if (objPattern.IsMatch(sVoucherDate))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidVoucherDate: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Accepts exactly the same strings as IsValidVoucherDate, since the pattern is identical.
        /// </summary>
        public bool IsValidVoucherDate2(string sVoucherDate)
        {
            try
            {
                objPattern = new Regex(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$");
                if (objPattern.IsMatch(sVoucherDate))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // This check logs to "DradeVelBL", while every other check here logs to
                // "Focus8GSTBL.log".
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " IsValidVoucherDate2: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// One or more letters or digits; empty text, spaces and punctuation fail.
        /// </summary>
        public bool IsValidPortCode(string sPortCode) // Functionality implemented based on the input received
        {
            try
            {
                objPattern = new Regex("^[a-zA-Z0-9]+$");
                if (objPattern.IsMatch(sPortCode))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidPortCode: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Exactly two letters, in either case.
        /// </summary>
        public bool IsValidCountryCode(string sCountryCode)
        {
            try
            {
                objPattern = new Regex("^[a-zA-Z]{2}$");
                if (objPattern.IsMatch(sCountryCode))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidCountryCode: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// A run of 3 to 7 digits matches through the first alternative, and blank or
        /// whitespace-only text through the second, so empty text passes here.
        /// </summary>
        public bool IsValidShippingBillNo(string sShippingBillNo)
        {
            try
            {
                objPattern = new Regex(@"^[0-9]{3,7}|(^\s*$)$");
                if (objPattern.IsMatch(sShippingBillNo))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidShippingBillNo: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// A two-digit month from 01 to 12 followed directly by a four-digit year beginning 19 or
        /// 20, six digits in all with no separator.
        /// </summary>
        public bool IsValidsReturnPeriod(string sReturnPeriod)
        {
            try
            {
                objPattern = new Regex(@"^((0[1-9]|1[012])((19|20)\d\d))$");
                if (objPattern.IsMatch(sReturnPeriod))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidsReturnPeriod: " + ex.Message);
                return false;
            }
            return false;
        }

        public bool IsValidVehicleNo(string sVehicleNo)
        {
            try
            {
                objPattern = new Regex("^[A-Z|a-z]{2}([A-Z|a-z|0-9]{2,18})$");
                if (sVehicleNo.Length > 0 && !objPattern.IsMatch(sVehicleNo)) 
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidVehicleNo: " + ex.Message);
                return false;
            }
            return true;
        }

        public bool IsValidTaxRatesAmounts(string sTax)
        {
            try
            {
                decimal d = 0.00m;

                // TryParse rejects text that is not a number. The pattern then allows at most two
                // decimals, so "12" and "12.50" pass.
                if (!decimal.TryParse(sTax, out d))//TryParse
                {
                    return false;
                }

                objPattern = new Regex(@"^[0-9]+(\.[0-9]{1,2})?$");
                if (objPattern.IsMatch(sTax))
                {
                    // The pattern has already ruled out signs, spaces and thousands separators
                    // that TryParse would accept. This range then caps the value at thirteen
                    // integer digits, so 9999999999999.99 passes and 10000000000000 fails.
                    if (d >= 0.00m && d <= 9999999999999.99m)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidTaxRatesAmounts: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Two-digit codes 01 to 38, plus 97 and 99. A single digit such as 7 fails, as do 00 and
        /// 39.
        /// </summary>
        public bool IsValidReturnsPOS(string sPOS)
        {
            try
            {
                objPattern = new Regex("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$");
                if (objPattern.IsMatch(sPOS))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidReturnsPOS: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Adds a [1-9] alternative to the IsValidReturnsPOS pattern, so single digits 1 to 9 pass
        /// here, as well as 01 to 38, 97 and 99.
        /// </summary>
        public bool IsValidEwaybillPOS(string sPOS)
        {
            try
            {
                objPattern = new Regex("^(3[0-8]|[12][0-9]|0[1-9]|[1-9]|97|99)$");
                if (objPattern.IsMatch(sPOS))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidEwaybillPOS: " + ex.Message);
                return false;
            }
            return false;
        }

        public bool IsValidSupplyType(string sInput)
        {
            try
            {
                objPattern = new Regex("^(?-i)(I|O)$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidSupplyType: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 1 to 12 without a leading zero. For 10, the [1-9] alternative fails at the end anchor
        /// and 1[012] then matches. 01 and 13 fail.
        /// </summary>
        public bool IsValidSubSupplyType(string sInput)
        {
            try
            {
                objPattern = new Regex("^([1-9]|1[012])$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidSubSupplyType: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Exactly one of the six uppercase codes; lowercase inv fails because of (?-i).
        /// </summary>
        public bool IsValidDocType(string sInput) 
        {
            try
            {
                objPattern = new Regex("^(?-i)(INV|BIL|BOE|CHL|CNT|OTH)$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidDocType: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// A single digit from 1 to 4.
        /// </summary>
        public bool IsValidTransTypeandTransMode(string sInput)
        {
            try
            {
                objPattern = new Regex("^([1-4])$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidTransTypeandTransMode: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Two digits followed by thirteen uppercase letters or digits passes, and so does the
        /// literal URP.
        /// </summary>
        public bool IsValidFromToGSTIN(string sInput)
        {
            try
            {
                objPattern = new Regex("([0-9]{2}[0-9|A-Z]{13}|URP)");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidFromToGSTIN: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Six digits with a nonzero first digit, so 123456 passes and 012345 fails. The parsed
        /// value must then fall between 100000 and 999999.
        /// </summary>
        public bool IsValidFromToPincode(string sInput)
        {
            try
            {
                objPattern = new Regex("^[1-9][0-9]{5}$");
                if (objPattern.IsMatch(sInput))
                {
                    int k = 0;
                    if (!int.TryParse(sInput, out k))
                    {
                        return false; 
                    }

                    if (k < 100000 || k > 999999)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidFromToPincode: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Matches 01 to 38, 1 to 9, 97 or 99, then parses the text. 07 and 7 both parse to 7 and
        /// pass, while 39 and 00 fail the pattern.
        /// </summary>
        public bool IsValidFromToStateCode(string sInput)
        {
            try
            {
                objPattern = new Regex("^(3[0-8]|[12][0-9]|0[1-9]|[1-9]|97|99)$");
                if (objPattern.IsMatch(sInput))
                {
                    int k = 0;
                    if (!int.TryParse(sInput, out k))
                    {
                        return false;
                    }

                    if (k < 1 || k > 99)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidFromToStateCode: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// One to four digits, and the parsed value must then lie between 1 and 4000: 0050 passes
        /// as 50, while 0 and 4001 fail.
        /// </summary>
        public bool IsValidTransDistance(string sInput)
        {
            try
            {
                objPattern = new Regex("^[0-9]{1,4}$");
                if (objPattern.IsMatch(sInput))
                {
                    int k = 0;
                    if (!int.TryParse(sInput, out k))
                    {
                        return false; 
                    }
                    
                    if (k < 1 || k > 4000)
                    {
                        return false; 
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidTransDistance: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Letters, digits, hyphens and slashes, at most 15 characters. The text is not trimmed, so
        /// leading or trailing spaces fail, and empty text fails too.
        /// </summary>
        public bool IsValidTransDocNo(string sInput)
        {
            try
            {
                objPattern = new Regex("^[a-zA-Z0-9-/]+$");
                if (sInput.Length <= 15 && objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidTransDocNo: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Exactly R or O, uppercase only.
        /// </summary>
        public bool IsValidVehicleType(string sInput)
        {
            try
            {
                objPattern = new Regex("^(?-i)(R|O)$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidVehicleType: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Either 2 to 8 digits or a lone 0: 0 and 12345678 pass, while 5 and 123456789 fail.
        /// </summary>
        public bool IsValidEwaybillHSN(string sInput)
        {
            try
            {
                objPattern = new Regex(@"(^[0-9]{2,8}$)|(^0$)");
                if (objPattern.IsMatch(sInput))
                {
                    int k = 0;
                    if (!int.TryParse(sInput, out k))
                    {
                        return false; 
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidEwaybillHSN: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Trims the input first, then requires two digits followed by thirteen uppercase letters
        /// or digits. Lowercase letters fail, since nothing here uppercases the text.
        /// </summary>
        public bool IsValidTransporter(string sInput)
        {
            try
            {
                objPattern = new Regex("^([0-9]{2}[0-9A-Z]{13})$");
                if (objPattern.IsMatch(sInput.Trim()))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValidTransporter: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Any text that contains no double-quote character passes, empty text included.
        /// </summary>
        public bool IsValideInvoiceText(string sInput)
        {
            try
            {
                objPattern = new Regex(@"^([^\""])*$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValideInvoiceText: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// One or two digits, with the lookahead rejecting all-zero values: 5, 05 and 99 pass,
        /// while 0, 00 and 100 fail.
        /// </summary>
        public bool IsValideInvoiceStateCode(string sInput)
        {
            try
            {
                objPattern = new Regex("^(?!0+$)([0-9]{1,2})$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValideInvoiceStateCode: " + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Only digits, 6 to 12 of them; spaces, plus signs and hyphens fail.
        /// </summary>
        public bool IsValideInvoicePhone(string sInput)
        {
            try
            {
                objPattern = new Regex("^([0-9]{6,12})$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValideInvoicePhone: " + ex.Message);
                return false;
            }
            return false;
        }

        public bool IsValideInvoiceEmail(string sInput)
        {
            try
            {
                objPattern = new Regex(@"^[a-zA-Z0-9+_.-]+@[a-zA-Z0-9.-]+$");
                if (objPattern.IsMatch(sInput))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " IsValideInvoiceEmail: " + ex.Message);
                return false;
            }
            return false;
        }
    }
}
