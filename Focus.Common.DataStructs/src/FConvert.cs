using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Conversions shared by every part. A company id carries its financial year: the id is a
    /// number of base-36 digits whose last digit is the year id, so the company code "AB3" is year
    /// 3 of company "AB0", and the ids of one company's years are consecutive.
    /// </summary>
    public static class FConvert
    {
        private const int CODE_BASE = 36;
        private const string CODE_DIGITS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// The year id held in the last base-36 digit of the company id.
        /// </summary>
        public static byte GetYearId(this int iCompanyId)
        {
            return (byte)(iCompanyId % CODE_BASE);
        }

        /// <summary>
        /// The year id a transaction id carries in its bits 56 to 62, as the voucher screen reads
        /// it for the body display (0x0300000000000005 is year 3).
        /// </summary>
        public static int GetYearIdFromTransactionId(long lTransactionId)
        {
            return (int)((lTransactionId & 0x7F00000000000000) >> 56);
        }

        /// <summary>
        /// The suffix of the year's tables of the company, for example "_3" for year 3.
        /// </summary>
        public static string GetSuffix(this int iCompanyId)
        {
            return "_" + GetYearId(iCompanyId);
        }

        private static readonly Random m_objRandom = new Random();

        /// <summary>
        /// A random number from iMin to iMax (both included), as the printers prefix their temp
        /// files with.
        /// </summary>
        public static int RandomNumber(int iMin, int iMax)
        {
            lock (m_objRandom)
                return m_objRandom.Next(iMin, iMax + 1);
        }

        /// <summary>
        /// The date as the database stores it (Date.DateToInt: year, month and day in one int).
        /// </summary>
        public static int DateToInt(this DateTime dtDate)
        {
            return Date.DateToInt(dtDate);
        }

        /// <summary>
        /// The number that follows a document, batch or serial number: the digits at its end are
        /// counted on by one, keeping their width ("B009" gives "B010", "B99" gives "B100"); a
        /// number without digits at its end (or none) gets "1" appended. A number whose digits, or the next
        /// number, do not fit an Int64 gives back the conversion's error text, which callers look for.
        /// </summary>
        public static string GetNextNo(string strNo)
        {
            strNo = strNo ?? string.Empty;
            try
            {
                int iDigitsAt = strNo.Length;
                while (iDigitsAt > 0 && char.IsDigit(strNo[iDigitsAt - 1]))
                    iDigitsAt--;
                string strDigits = strNo.Substring(iDigitsAt);
                if (strDigits.Length == 0)
                    return strNo + "1";
                long lNext = Convert.ToInt64((decimal)Convert.ToInt64(strDigits) + 1);
                return strNo.Substring(0, iDigitsAt) + lNext.ToString().PadLeft(strDigits.Length, '0');
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// True when a piece of text that is put into a query (a table or view, a filter, a field
        /// list, a search text) carries more than one statement, a comment, or a statement that
        /// changes data or schema or runs a procedure.
        /// </summary>
        public static bool IsSqlInjection(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                return false;
            if (strText.Contains(";") || strText.Contains("--") || strText.Contains("/*") || strText.Contains("*/"))
                return true;
            return System.Text.RegularExpressions.Regex.IsMatch(strText,
                @"\b(insert\s+into|delete\s+from|update\s+\S+\s+set|(drop|alter|create)\s+(table|view|database|procedure|proc|function|trigger|index|login|user)|truncate\s+table|exec|execute|shutdown|xp_\w+|sp_\w+)\b",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The three-character company code of a company id, for example 100 gives "02S".
        /// </summary>
        public static string CompanyCodeFromId(this int iCompanyId)
        {
            char[] arrCode = new char[3];
            for (int i = arrCode.Length - 1; i >= 0; i--)
            {
                arrCode[i] = CODE_DIGITS[iCompanyId % CODE_BASE];
                iCompanyId /= CODE_BASE;
            }
            return new string(arrCode);
        }

        /// <summary>
        /// The company id of a company code, the reverse of CompanyCodeFromId.
        /// </summary>
        public static int CompanyIdFromCode(string strCompanyCode)
        {
            int iCompanyId = 0;
            foreach (char chDigit in strCompanyCode.ToUpperInvariant())
            {
                iCompanyId = iCompanyId * CODE_BASE + CODE_DIGITS.IndexOf(chDigit);
            }
            return iCompanyId;
        }

        /// <summary>
        /// Joins the items of a list kept in one string (column lists, selected rows, the fields
        /// of an option row). The same tab as SPLIT_CHAR: callers test a value for SEPARATOR and
        /// then split it on SPLIT_CHAR, and the option search splits its rows on '\t'.
        /// </summary>
        public const string SEPARATOR = "\t";

        /// <summary>
        /// Splits the values packed into one string (captions, search text, option rows).
        /// </summary>
        public const char SPLIT_CHAR = '\t';

        public static byte[] ObjectToByteArray(this object obj)
        {
            if (obj == null)
                return null;
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The font text is shown in where none is set: Segoe UI 11, regular, black on white.
        /// </summary>
        public static FontClass GetDefaultFont()
        {
            return new FontClass() { FontFamily = "Segoe UI", FontSize = 11, FontStyle = 0, FontWeight = 0, Background = -1, Foreground = -16777216 };
        }

        public static object ByteArrayToObject(this byte[] arrBytes)
        {
            if (arrBytes == null || arrBytes.Length == 0)
                return null;
            using (MemoryStream stream = new MemoryStream(arrBytes))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// The Redis server that keeps the sessions (host:port): the appSettings key "RedisServer"
        /// of the program's config file, else this machine's default port.
        /// </summary>
        public static string GetRedisServer()
        {
            string strServer = ConfigurationManager.AppSettings["RedisServer"];
            return string.IsNullOrEmpty(strServer) ? "127.0.0.1:6379" : strServer;
        }

        /// <summary>
        /// The values joined with commas, as they go into an SQL "in (...)" list.
        /// </summary>
        public static string ArrayToCommaSeparated<T>(T[] arrValues)
        {
            return string.Join(",", arrValues);
        }

        public static bool IsNumeric(string strValue)
        {
            double dValue;
            return double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out dValue);
        }

        /// <summary>
        /// The physical (MAC) address of this machine's first working network card, as twelve
        /// hex digits; empty when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            foreach (System.Net.NetworkInformation.NetworkInterface objCard in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (objCard.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                    && objCard.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    return objCard.GetPhysicalAddress().ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Whether the optional logs are written: the appSettings key "WriteLog" of the program's
        /// config file set to true or 1.
        /// </summary>
        public static bool ContainsLog()
        {
            string strValue = ConfigurationManager.AppSettings["WriteLog"];
            return strValue == "1" || string.Equals(strValue, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the program's registry key (HKEY_LOCAL_MACHINE\Software\Focus, as the POS login
        /// keeps it) holds a value of that name, e.g. "writequery" to log the queries.
        /// </summary>
        public static bool ContainsRegValue(string strName)
        {
            return GetRegistryValue(strName) != null;
        }

        /// <summary>
        /// Appends a dated line to the log file beside the program (true once written).
        /// </summary>
        public static bool LogFile(string strFileName, string strMessage)
        {
            string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strFileName);
            File.AppendAllText(strPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strMessage + Environment.NewLine);
            return true;
        }

        /// <summary>
        /// The user's favorites, kept in UserFavorites.xml in the user's application data folder;
        /// null while none were written.
        /// </summary>
        public static UserFavorites ReadFavorites()
        {
            string strPath = FavoritesPath();
            if (!File.Exists(strPath))
                return null;
            using (FileStream stream = File.OpenRead(strPath))
            {
                return (UserFavorites)new XmlSerializer(typeof(UserFavorites)).Deserialize(stream);
            }
        }

        public static void WriteFavorites(UserFavorites objFavorites)
        {
            string strPath = FavoritesPath();
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            using (FileStream stream = File.Create(strPath))
            {
                new XmlSerializer(typeof(UserFavorites)).Serialize(stream, objFavorites);
            }
        }

        private static string FavoritesPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Focus", "UserFavorites.xml");
        }

        /// <summary>
        /// Rounds an amount to a multiple of the step dRoundOffTo: up, down, or to the nearest
        /// multiple (Normal and RoundNearest; halves go away from zero). A step of 0 leaves the
        /// amount as it is.
        /// </summary>
        public static decimal RoundOff(decimal dValue, decimal dRoundOffTo, RoundingType roundingType)
        {
            if (dRoundOffTo == 0m)
                return dValue;
            switch (roundingType)
            {
                case RoundingType.RoundUp:
                    return decimal.Ceiling(dValue / dRoundOffTo) * dRoundOffTo;
                case RoundingType.RoundDown:
                    return decimal.Floor(dValue / dRoundOffTo) * dRoundOffTo;
                default:
                    return decimal.Round(dValue / dRoundOffTo, MidpointRounding.AwayFromZero) * dRoundOffTo;
            }
        }

        /// <summary>
        /// Rounds an amount to iNumPlaces decimal places (a step of 10 to the power of minus
        /// iNumPlaces) the way roundingType says.
        /// </summary>
        public static decimal RoundOff(decimal dValue, int iNumPlaces, RoundingType roundingType)
        {
            decimal dRoundOffTo = 1m;
            for (int i = 0; i < iNumPlaces; i++)
                dRoundOffTo /= 10m;
            return RoundOff(dValue, dRoundOffTo, roundingType);
        }

        /// <summary>
        /// Rounds a value to iNumPlaces decimal places the normal way (halves away from zero).
        /// </summary>
        public static decimal RoundOff(decimal dValue, int iNumPlaces)
        {
            return RoundOff(dValue, iNumPlaces, RoundingType.Normal);
        }

        /// <summary>
        /// A string's whole number (0 when it is empty or no number).
        /// </summary>
        public static int toInt(this string strValue)
        {
            int iValue;
            return int.TryParse(strValue, out iValue) ? iValue : 0;
        }

        /// <summary>
        /// A string's whole number (another name of toInt, as 028's wndBillAdjustment calls it).
        /// </summary>
        public static int ToInt32(this string strValue)
        {
            return strValue.toInt();
        }

        /// <summary>
        /// A time packed as hour * 65536 | minute * 256 | second, shown as "HH:mm".
        /// </summary>
        public static string IntToStringTime(int iTime)
        {
            return string.Format("{0:00}:{1:00}", iTime >> 16, (iTime >> 8) & 0xFF);
        }

        /// <summary>
        /// The table of the company's voucher types (as the option controls list them); the
        /// names are the same in every language.
        /// </summary>
        public static string GetVoucherTable(int iCompanyId, int iLanguageId)
        {
            return "cCore_Vouchers_" + GetYearId(iCompanyId);
        }

        /// <summary>
        /// Turns a boolean value into the text the print preference asks for: 0 Yes / No,
        /// 1 True / False, 2 1 / 0, 3 the given captions (true first). Other values stay as they are.
        /// </summary>
        public static void PrintBooleanAs(int iPrintAs, ref object oValue, string[] arrCaptions)
        {
            if (oValue == null)
                return;
            bool bValue;
            string strValue = Convert.ToString(oValue);
            if (strValue == "1" || strValue == "0")
                bValue = strValue == "1";
            else if (!bool.TryParse(strValue, out bValue))
                return;
            switch (iPrintAs)
            {
                case 0: oValue = bValue ? "Yes" : "No"; break;
                case 1: oValue = bValue ? "True" : "False"; break;
                case 2: oValue = bValue ? "1" : "0"; break;
                case 3:
                    if (arrCaptions != null && arrCaptions.Length > 1)
                        oValue = bValue ? arrCaptions[0] : arrCaptions[1];
                    break;
            }
        }
    

        /// <summary>
        /// The voucher class is the high byte of a voucher type (VoucherType &amp; 0xFF00); the low
        /// byte numbers the voucher types of one class.
        /// </summary>
        private const int VOUCHER_CLASS_MASK = 0xFF00;

        /// <summary>
        /// The classes of the sales side: sales order, quotation, indent, kitchen, delivery and
        /// sales (the sales list of MappingFilter), and 0x0B00, the sales class whose stored
        /// quantities FTransUtils.ProcessAfterLoading keeps.
        /// </summary>
        private static readonly int[] SALES_CLASSES = { 0x0D00, 0x0700, 0x1600, 0x0A00, 0x1D00, 0x1800, 0x0B00 };

        /// <summary>
        /// The classes of the inward side: purchase indent, receipt note, material receipt,
        /// purchase, kitchen and debit note (the purchase list of MappingFilter).
        /// </summary>
        private static readonly int[] INWARD_CLASSES = { 0x0300, 0x1900, 0x2000, 0x0900, 0x0A00, 0x0500 };

        /// <summary>
        /// The classes of stock transfers and of vouchers whose amounts are stored negated. The
        /// source names no voucher class as either, so none is counted yet.
        /// </summary>
        private static readonly int[] TRANSFER_CLASSES = { };
        private static readonly int[] NEGATIVE_CLASSES = { };

        public static bool IsItSales(int iVoucherType)
        {
            return Array.IndexOf(SALES_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        public static bool IsItInwardVoucher(int iVoucherType)
        {
            return Array.IndexOf(INWARD_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        public static bool IsItTransfer(int iVoucherType)
        {
            return Array.IndexOf(TRANSFER_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        public static bool IsItNegative(int iVoucherType)
        {
            return Array.IndexOf(NEGATIVE_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        /// <summary>
        /// An amount held as double, to two places (halves away from zero), as the info panels
        /// show it.
        /// </summary>
        public static double RoundOff(double dValue)
        {
            return Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// RoundOff for amounts held as double.
        /// </summary>
        public static double RoundOff(double dValue, double dRoundOffTo, RoundingType eRoundingType)
        {
            return (double)RoundOff((decimal)dValue, (decimal)dRoundOffTo, eRoundingType);
        }

        /// <summary>
        /// The value of the input pair whose ID is iId, as a number; 0 when there is none.
        /// </summary>
        public static int GetInputValue(IdValuePair[] arrInput, int iId)
        {
            if (arrInput == null)
                return 0;
            foreach (IdValuePair objPair in arrInput)
            {
                if (objPair != null && objPair.ID == iId)
                    return objPair.Value == null || objPair.Value == DBNull.Value ? 0 : Convert.ToInt32(objPair.Value);
            }
            return 0;
        }

        /// <summary>
        /// SQL that adds column sColumn of type sType to table sTable when the table does not
        /// have it yet (NOT NULL when bNotNull).
        /// </summary>
        public static string AlterTableToAddColumnQuery(string sTable, string sColumn, string sType, bool bNotNull)
        {
            return string.Format("IF COL_LENGTH('{0}', '{1}') IS NULL ALTER TABLE {0} ADD [{1}] {2} {3}", sTable, sColumn, sType, bNotNull ? "NOT NULL" : "NULL");
        }

        /// <summary>
        /// The week days chosen for a weekly schedule (seven 1/0 flags, Monday first) packed as
        /// bits, Monday the lowest: Monday and Wednesday give 5.
        /// </summary>
        public static int DaysToValues(int[] arrDayFlags)
        {
            int iValue = 0;
            for (int i = 0; i < arrDayFlags.Length; i++)
            {
                if (arrDayFlags[i] != 0)
                    iValue |= 1 << i;
            }
            return iValue;
        }

        /// <summary>
        /// The week days packed by DaysToValues, as day indexes from 0 (Monday) to 6 (Sunday):
        /// 5 gives { 0, 2 }.
        /// </summary>
        public static int[] ValuesToDays(int iValue)
        {
            List<int> lstDays = new List<int>();
            for (int i = 0; i < 7; i++)
            {
                if ((iValue & (1 << i)) != 0)
                    lstDays.Add(i);
            }
            return lstDays.ToArray();
        }

        /// <summary>
        /// The name with every character that is not a letter or a digit replaced by '_', fit
        /// for menu, object and file names.
        /// </summary>
        public static string GetValidName(string sName)
        {
            return GetValidName(sName, '_');
        }

        /// <summary>
        /// The name with every character that is not a letter or a digit replaced by cReplace.
        /// </summary>
        public static string GetValidName(string sName, char cReplace)
        {
            if (string.IsNullOrEmpty(sName))
                return string.Empty;
            char[] arrName = sName.ToCharArray();
            for (int i = 0; i < arrName.Length; i++)
            {
                if (!char.IsLetterOrDigit(arrName[i]))
                    arrName[i] = cReplace;
            }
            return new string(arrName);
        }

        /// <summary>
        /// The text of an exported attribute as it was: characters XML cannot hold are written as
        /// _xHHHH_ escapes (XmlConvert's encoding), which are decoded here.
        /// </summary>
        public static string GetStringFromXMLCompatableString(string strValue)
        {
            return System.Xml.XmlConvert.DecodeName(strValue);
        }

        /// <summary>
        /// The date as text (Date's own format).
        /// </summary>
        public static string ToDateString(DateTime dtDate)
        {
            return ((Date)dtDate).ToString();
        }

        /// <summary>
        /// The round-off step of a number of decimals: 2 gives 0.01, 0 gives 1.
        /// </summary>
        public static decimal ConvertRoundOff(int iNoDecimal)
        {
            decimal dStep = 1;
            for (int i = 0; i < iNoDecimal; i++)
                dStep /= 10;
            return dStep;
        }

        /// <summary>
        /// Whether the voucher type is a warehouse (WMS) voucher, a WMS voucher that updates
        /// batches, or one whose stock allocation can be released. The source names no voucher
        /// class as any of these, so none is counted yet (as IsItTransfer).
        /// </summary>
        public static bool IsItWMS(int iVoucherType)
        {
            return Array.IndexOf(WMS_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        public static bool IsItWMSBatch(int iVoucherType)
        {
            return Array.IndexOf(WMS_BATCH_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        public static bool CanReleaseAllocation(int iVoucherType)
        {
            return Array.IndexOf(RELEASE_ALLOCATION_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        private static readonly string[] FILTER_CONJUNCTIONS = { "WHERE", "WHERE(", "AND", "AND(", ") AND", ") AND (", "OR", "OR (", ") OR", ") OR (", ")" };
        private static readonly string[] FILTER_OPERATORS = { "=", "<>", "<", ">", "<=", ">=", "=''", "<>''", "LIKE", "NOT LIKE", "LIKE" };
        private static readonly MasterDataType[] FILTER_TEXT_TYPES = { MasterDataType.String, MasterDataType.STRING, MasterDataType.Text, MasterDataType.TYPETEXT,
            MasterDataType.VARCHAR, MasterDataType.Varchar, MasterDataType.TEXTAREA, MasterDataType.BIGSTRING, MasterDataType.EMAIL, MasterDataType.PHONE,
            MasterDataType.URL, MasterDataType.AlphaNumeric, MasterDataType.EditText };

        /// <summary>
        /// The SQL condition ("WHERE …") of stored filter conditions (an authorization level's, a
        /// user's limit), in the ids the advanced filter saves them with (FControls' FilterCommon):
        /// conjunction 0 WHERE, 1 WHERE(, 2 AND, 3 AND(, 4 ) AND, 5 ) AND (, 6 OR, 7 OR (, 8 ) OR,
        /// 9 ) OR (, 10 ); operator 0 =, 1 &lt;&gt;, 2 &lt;, 3 &gt;, 4 &lt;=, 5 &gt;=, 6 is blank, 7 is not
        /// blank, 8 begins with, 9 does not begin with, 10 contains. Name is the column. A text
        /// field compared with a value takes it quoted (N'…', quotes doubled); any other field
        /// takes it as a number (0 when it is none); compared with another field or a formula
        /// (CompareWith other than Value) the stored expression stands as it is. Empty for none.
        /// </summary>
        public static string GetFilterString(AdvanceFilterQuery[] arrFilter)
        {
            if (arrFilter == null || arrFilter.Length == 0)
                return string.Empty;
            System.Text.StringBuilder sbFilter = new System.Text.StringBuilder();
            foreach (AdvanceFilterQuery objFilter in arrFilter)
            {
                if (objFilter == null)
                    continue;
                sbFilter.Append(FILTER_CONJUNCTIONS[objFilter.Conjunction]).Append(' ');
                if (objFilter.Conjunction == 10)
                    continue;
                if (objFilter.Operator == 6 || objFilter.Operator == 7)
                {
                    string strCompare = objFilter.Operator == 6 ? "=" : "<>";
                    sbFilter.AppendFormat("(ISNULL({0}, '') {1} '' OR LEN(LTRIM(RTRIM({0}))) {1} 0) ", objFilter.Name, strCompare);
                    continue;
                }
                string strValue = objFilter.CompareValue ?? string.Empty;
                bool bText = Array.IndexOf(FILTER_TEXT_TYPES, objFilter.iValueType) >= 0;
                sbFilter.Append(objFilter.Operator == 10 ? "LOWER(" + objFilter.Name + ")" : objFilter.Name).Append(' ');
                sbFilter.Append(FILTER_OPERATORS[objFilter.Operator]).Append(' ');
                if (objFilter.CompareWith != (int)CompareWith.Value)
                    sbFilter.Append(strValue);
                else if (!bText)
                {
                    decimal dValue;
                    decimal.TryParse(strValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue);
                    sbFilter.Append(dValue.ToString(CultureInfo.InvariantCulture));
                }
                else if (objFilter.Operator == 8 || objFilter.Operator == 9)
                    sbFilter.Append("N'").Append(strValue.Replace("'", "''")).Append("%'");
                else if (objFilter.Operator == 10)
                    sbFilter.Append("LOWER(N'%").Append(strValue.Replace("'", "''")).Append("%')");
                else
                    sbFilter.Append("N'").Append(strValue.Replace("'", "''")).Append("'");
                sbFilter.Append(' ');
            }
            return sbFilter.ToString();
        }

        private static readonly int[] WMS_CLASSES = { };
        private static readonly int[] WMS_BATCH_CLASSES = { };
        private static readonly int[] RELEASE_ALLOCATION_CLASSES = { };

        /// <summary>
        /// The number before a document, batch or serial number (GetNextNo's reverse): the digits at
        /// its end are counted down by one, keeping their width ("B010" gives "B009"); a number
        /// without digits at its end, or whose digits are all zero, is given back as it is.
        /// </summary>
        public static string GetPrevNo(string strNo)
        {
            strNo = strNo ?? string.Empty;
            int iDigitsAt = strNo.Length;
            while (iDigitsAt > 0 && char.IsDigit(strNo[iDigitsAt - 1]))
                iDigitsAt--;
            string strDigits = strNo.Substring(iDigitsAt);
            long lNo;
            if (strDigits.Length == 0 || !long.TryParse(strDigits, out lNo) || lNo == 0)
                return strNo;
            return strNo.Substring(0, iDigitsAt) + (lNo - 1).ToString().PadLeft(strDigits.Length, '0');
        }

        /// <summary>
        /// Whether the voucher type is a sales or purchase order, a production voucher, or a WMS
        /// voucher that confirms (VTTYPE's classes; the source names no WMS class, so none is
        /// counted yet, as IsItWMS).
        /// </summary>
        public static bool IsItOrder(int iVoucherType)
        {
            int iClass = iVoucherType & VOUCHER_CLASS_MASK;
            return iClass == (int)VTTYPE.SALES_ORDER || iClass == (int)VTTYPE.PURCHASE_ORDER;
        }

        public static bool IsItProduction(int iVoucherType)
        {
            return (iVoucherType & VOUCHER_CLASS_MASK) == (int)VTTYPE.PRODUCTION;
        }

        public static bool IsItWMSConfirm(int iVoucherType)
        {
            return Array.IndexOf(WMS_CONFIRM_CLASSES, iVoucherType & VOUCHER_CLASS_MASK) >= 0;
        }

        private static readonly int[] WMS_CONFIRM_CLASSES = { };

        /// <summary>
        /// The numbers of a comma-separated list ("3,5,8"); blank entries are skipped.
        /// </summary>
        public static int[] CommaSeparatedToArray(string strValues)
        {
            List<int> lstValues = new List<int>();
            foreach (string strValue in (strValues ?? string.Empty).Split(','))
            {
                if (strValue.Trim().Length > 0)
                    lstValues.Add(Convert.ToInt32(strValue.Trim()));
            }
            return lstValues.ToArray();
        }

        /// <summary>
        /// The value of that name under the program's registry key (HKEY_LOCAL_MACHINE\Software\Focus),
        /// null when the key or the value is missing.
        /// </summary>
        public static object GetRegistryValue(string strName)
        {
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Focus", false))
            {
                return regKey == null ? null : regKey.GetValue(strName);
            }
        }

        /// <summary>
        /// A rule condition's comparison as the formula writes it (== != &lt; &gt; &lt;= &gt;=).
        /// </summary>
        public static string GetRuleOperator(RuleOperators eOperator)
        {
            switch (eOperator)
            {
                case RuleOperators.NotEqual: return "!=";
                case RuleOperators.LessThan: return "<";
                case RuleOperators.GreaterThan: return ">";
                case RuleOperators.LessThanOrEqual: return "<=";
                case RuleOperators.GreaterThanOrEqual: return ">=";
                default: return "==";
            }
        }

        /// <summary>
        /// The master type a formula variable reads a field of: a master's variable is written
        /// "m&lt;master type id&gt;.&lt;field&gt;" (no source gives the form); 0 for any other variable.
        /// </summary>
        public static int GetMasterTypeIdFromVariable(string strVariable)
        {
            if (string.IsNullOrEmpty(strVariable))
                return 0;
            int iDot = strVariable.IndexOf('.');
            int iMasterType;
            if (iDot > 1 && char.ToLower(strVariable[0]) == 'm' && int.TryParse(strVariable.Substring(1, iDot - 1), out iMasterType))
                return iMasterType;
            return 0;
        }

        /// <summary>
        /// A batch's quantity (in the base unit) in the row's unit: divided by the row's
        /// conversion factor (base quantity per unit; 0 as 1) and rounded to iDecimals places.
        /// </summary>
        public static decimal BatchRoundOff(decimal dBaseQty, decimal dFactor, int iDecimals)
        {
            return RoundOff(dBaseQty / (dFactor == 0m ? 1m : dFactor), iDecimals);
        }

        /// <summary>
        /// The Excel registered on the machine: the version in its current program id
        /// (Excel.Application\CurVer, "Excel.Application.14" for 2010); none registered is
        /// OfficeOpenSource.
        /// </summary>
        public static Office GetInstalledOfficeVersion()
        {
            using (Microsoft.Win32.RegistryKey objKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Excel.Application\CurVer"))
            {
                string strProgId = objKey == null ? null : Convert.ToString(objKey.GetValue(string.Empty));
                int iVersion;
                if (string.IsNullOrEmpty(strProgId) || !int.TryParse(strProgId.Substring(strProgId.LastIndexOf('.') + 1), out iVersion))
                    return Office.OfficeOpenSource;
                return iVersion <= 14 ? Office.Office2010 : Office.Office2013;
            }
        }
    }
}
