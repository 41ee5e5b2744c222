// Stand-in for Excel's COM automation: a workbook's sheets, by position (from 1) or by name.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Sheets
    {
        private readonly List<KeyValuePair<string, Worksheet>> m_lstSheets = new List<KeyValuePair<string, Worksheet>>();

        public void Add(string sName, Worksheet objSheet)
        {
            m_lstSheets.Add(new KeyValuePair<string, Worksheet>(sName, objSheet));
        }

        /// <summary>A new sheet named "Sheet" and its number, as Excel names it; where it goes is not kept.</summary>
        public Worksheet Add(object Before, object After, object Count, object Type)
        {
            Worksheet objSheet = new Worksheet();
            Add("Sheet" + (m_lstSheets.Count + 1), objSheet);
            return objSheet;
        }

        public Worksheet this[object Index]
        {
            get
            {
                if (Index is int)
                {
                    return m_lstSheets[(int)Index - 1].Value;
                }
                return m_lstSheets.Find(x => x.Key == (string)Index).Value;
            }
        }
    }
}
