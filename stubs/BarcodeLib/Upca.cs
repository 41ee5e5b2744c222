// UPC-A encoder of the BarcodeLib replacement (TYPE.UCC12): 11 digits get their check digit, 12 digits are drawn as given; spells out the 95 modules.
using System;
using System.Text;

namespace BarcodeLib
{
    internal static class Upca
    {
        // Left-half patterns of digits 0-9 (seven modules, odd parity); the right half draws
        // each pattern with dark and light swapped.
        private static readonly string[] s_arrLeft =
        {
            "0001101", "0011001", "0010011", "0111101", "0100011",
            "0110001", "0101111", "0111011", "0110111", "0001011"
        };

        internal static string Encode(string sText)
        {
            if (sText == null || (sText.Length != 11 && sText.Length != 12))
                throw new ArgumentException("UPC-A encodes 11 digits, or 11 digits and their check digit.");
            foreach (char ch in sText)
            {
                if (ch < '0' || ch > '9')
                    throw new ArgumentException("UPC-A encodes digits only.");
            }
            if (sText.Length == 11)
                sText += CheckDigit(sText);

            StringBuilder sbModules = new StringBuilder("101");
            for (int i = 0; i < 6; i++)
                sbModules.Append(s_arrLeft[sText[i] - '0']);
            sbModules.Append("01010");
            for (int i = 6; i < 12; i++)
            {
                foreach (char ch in s_arrLeft[sText[i] - '0'])
                    sbModules.Append(ch == '1' ? '0' : '1');
            }
            sbModules.Append("101");
            return sbModules.ToString();
        }

        // Three times the digits in odd positions (1st, 3rd ... 11th) plus the others; the check
        // digit brings the sum up to a multiple of ten.
        private static char CheckDigit(string sDigits)
        {
            int iSum = 0;
            for (int i = 0; i < 11; i++)
                iSum += (sDigits[i] - '0') * (i % 2 == 0 ? 3 : 1);
            return (char)('0' + (10 - iSum % 10) % 10);
        }
    }
}
