// Code 128 encoder of the BarcodeLib replacement: picks code sets A, B and C for the text, adds start, check and stop symbols, and spells out the modules.
using System;
using System.Collections.Generic;
using System.Text;

namespace BarcodeLib
{
    internal static class Code128
    {
        // Widths (bar, space, bar, space, bar, space) in modules of symbol values 0-105; each adds up to 11.
        private static readonly string[] s_arrWidths =
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232"
        };
        private const string StopWidths = "2331112";

        private const int StartA = 103;
        private const int StartB = 104;
        private const int StartC = 105;
        private const int SwitchToA = 101;
        private const int SwitchToB = 100;
        private const int SwitchToC = 99;

        internal static string Encode(string sText)
        {
            if (string.IsNullOrEmpty(sText))
                throw new ArgumentException("Code 128 needs at least one character to encode.");
            foreach (char ch in sText)
            {
                if (ch > 127)
                    throw new ArgumentException("Code 128 cannot encode the character '" + ch + "'.");
            }

            List<int> lstValues = new List<int>();
            char cSet;
            int iDigits = DigitRun(sText, 0);
            // Code C packs two digits into one symbol: it pays from a run of four digits, or for a
            // text that is nothing but an even number of digits.
            if (iDigits >= 4 || (iDigits == sText.Length && iDigits % 2 == 0))
            {
                cSet = 'C';
                lstValues.Add(StartC);
            }
            else
            {
                cSet = sText[0] < 32 ? 'A' : 'B';
                lstValues.Add(cSet == 'A' ? StartA : StartB);
            }

            int i = 0;
            while (i < sText.Length)
            {
                if (cSet == 'C')
                {
                    if (DigitRun(sText, i) >= 2)
                    {
                        lstValues.Add((sText[i] - '0') * 10 + (sText[i + 1] - '0'));
                        i += 2;
                        continue;
                    }
                    cSet = sText[i] < 32 ? 'A' : 'B';
                    lstValues.Add(cSet == 'A' ? SwitchToA : SwitchToB);
                    continue;
                }

                iDigits = DigitRun(sText, i);
                if (iDigits >= 6 || (iDigits >= 4 && i + iDigits == sText.Length))
                {
                    // An odd run leaves its first digit in the current set, so that C gets pairs.
                    if (iDigits % 2 == 1)
                    {
                        lstValues.Add(sText[i] - 32);
                        i++;
                    }
                    cSet = 'C';
                    lstValues.Add(SwitchToC);
                    continue;
                }

                char ch = sText[i];
                if (cSet == 'A' && ch >= 96)
                {
                    cSet = 'B';
                    lstValues.Add(SwitchToB);
                }
                else if (cSet == 'B' && ch < 32)
                {
                    cSet = 'A';
                    lstValues.Add(SwitchToA);
                }
                // Set A holds the control characters (0-31) after the capitals; both sets hold 32-95
                // at value ch - 32, and set B holds 96-127 there too.
                lstValues.Add(ch < 32 ? ch + 64 : ch - 32);
                i++;
            }

            // The check symbol: the start value plus each following value times its position, modulo 103.
            int iSum = lstValues[0];
            for (int iPos = 1; iPos < lstValues.Count; iPos++)
                iSum += iPos * lstValues[iPos];
            lstValues.Add(iSum % 103);

            StringBuilder sbModules = new StringBuilder();
            foreach (int iValue in lstValues)
                AppendModules(sbModules, s_arrWidths[iValue]);
            AppendModules(sbModules, StopWidths);
            return sbModules.ToString();
        }

        // Number of digits from iStart on, up to the first non-digit.
        private static int DigitRun(string sText, int iStart)
        {
            int iEnd = iStart;
            while (iEnd < sText.Length && sText[iEnd] >= '0' && sText[iEnd] <= '9')
                iEnd++;
            return iEnd - iStart;
        }

        // Widths alternate bar, space, bar...: a bar is written as '1's, a space as '0's.
        private static void AppendModules(StringBuilder sbModules, string sWidths)
        {
            for (int i = 0; i < sWidths.Length; i++)
                sbModules.Append(i % 2 == 0 ? '1' : '0', sWidths[i] - '0');
        }
    }
}
