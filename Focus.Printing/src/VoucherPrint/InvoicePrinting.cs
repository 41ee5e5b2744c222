using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Printing.VoucherPrint
{
    /// <summary>
    /// Prints a layout filled with the caller's data (the template field groups HeaderData and
    /// BodyData) as page images: page n is written to FileName's part before its first '.',
    /// then "_n" and the preferences' file format ("png" when none), and CurrentImagePage is the
    /// number of pages written, which the mailers read back as attachments.
    /// The layout's own design (its html/controls) is not drawn yet: a page shows the layout's
    /// name, then each group's name and its fields, "name: value" for a single value and one
    /// line per row (the fields' values side by side) for several.
    /// </summary>
    public class InvoicePrinting
    {
        private const int PAGE_WIDTH = 794;
        private const int PAGE_HEIGHT = 1123;
        private const int MARGIN = 40;
        private const int LINE_HEIGHT = 18;
        private const int LOGO_HEIGHT = 60;

        /// <summary>
        /// The lines that fit on one page.
        /// </summary>
        public const int LINES_PER_PAGE = (PAGE_HEIGHT - 2 * MARGIN) / LINE_HEIGHT;

        public CalendarType DefaultCalendar { get; set; }

        public int CompanyId { get; set; }

        public int UserId { get; set; }

        public int AlternateLaguageId { get; set; }

        public string UserName { get; set; }

        public Dictionary<string, string> ResourceMessage { get; set; }

        public LayoutInformation LayoutInfo { get; set; }

        public string FileName { get; set; }

        public PrintPreferences InvoicePreferences { get; set; }

        /// <summary>
        /// The output's kind as the callers pass it (1: page images).
        /// </summary>
        public byte FileType { get; set; }

        public List<HeaderGroup> HeaderData { get; set; }

        public List<HeaderGroup> BodyData { get; set; }

        /// <summary>
        /// The company's logo (an image file's bytes), drawn at the top right of the first page.
        /// </summary>
        public byte[] CompanyLogo { get; set; }

        /// <summary>
        /// The approval history printed with the document (008's budget mails hand it the levels'
        /// approvals); nothing here prints it yet.
        /// </summary>
        public Focus.RD.DataStructs.ApprovalHistoryDetail[] ApprovalHistoryData { get; set; }

        /// <summary>
        /// The number of page images the last print wrote.
        /// </summary>
        public int CurrentImagePage { get; protected set; }

        /// <summary>
        /// Prints the layout with the data into the page images.
        /// </summary>
        public virtual void PrintVoucher()
        {
            List<string> lstLines = GetPrintLines();
            int iPages = Math.Max(1, (lstLines.Count + LINES_PER_PAGE - 1) / LINES_PER_PAGE);
            CurrentImagePage = 0;
            for (int iPage = 0; iPage < iPages; iPage++)
            {
                WritePage(lstLines.Skip(iPage * LINES_PER_PAGE).Take(LINES_PER_PAGE).ToList(), iPage == 0, GetPageFileName(iPage + 1));
                CurrentImagePage = iPage + 1;
            }
        }

        /// <summary>
        /// Prints a saved voucher (by type and number) with a layout for the API caller and
        /// answers the page images' file name (as FileName, pages "_n" added), or the reason
        /// after a '!' when the layout or the voucher is not found. An empty sFileName prints to
        /// the temp folder under the layout's name and the voucher number.
        /// </summary>
        public string CallInvoicePrintAPI(int iVoucherType, string sVoucherNo, int iLayoutId, int iLoginId, string sFileName, int iCompanyId)
        {
            LayoutInformation objLayout = new InvoiceLayout().LoadPrintingInvoice(iLayoutId, iCompanyId);
            if (objLayout == null || objLayout.Layout == null)
                return "!Layout not found";

            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            int iYear = FConvert.GetYearId(iCompanyId);
            DataTable dtHeader = Table(objDb, null, string.Format("select * from tCore_Header_{0} where iVoucherType = @p0 and sVoucherNo = @p1", iYear), iVoucherType, sVoucherNo);
            if (dtHeader.Rows.Count == 0)
                return "!Voucher not found";
            DataTable dtBody = Table(objDb, null, string.Format("select * from tCore_Data_{0} where iHeaderId = @p0 order by iBodyId", iYear), dtHeader.Rows[0]["iHeaderId"]);

            CompanyId = iCompanyId;
            UserId = iLoginId;
            LayoutInfo = objLayout;
            if (InvoicePreferences == null)
                InvoicePreferences = new PrintPreferences { FileFormat = "png" };
            FileName = string.IsNullOrEmpty(sFileName) ? Path.GetTempPath() + FConvert.RandomNumber(100000, 999999) + objLayout.Layout.Name + sVoucherNo : sFileName;
            HeaderData = new List<HeaderGroup> { ToGroup("Header", dtHeader) };
            BodyData = new List<HeaderGroup> { ToGroup("Body", dtBody) };
            PrintVoucher();
            return FileName;
        }

        /// <summary>
        /// The file of page iPage (from 1).
        /// </summary>
        public string GetPageFileName(int iPage)
        {
            string strFormat = InvoicePreferences == null || string.IsNullOrEmpty(InvoicePreferences.FileFormat) ? "png" : InvoicePreferences.FileFormat;
            return string.Format("{0}_{1}.{2}", FileName.Split('.')[0], iPage, strFormat);
        }

        /// <summary>
        /// The printed lines: the layout's name, then the header groups and the body groups
        /// (once when the caller gave one list for both).
        /// </summary>
        protected List<string> GetPrintLines()
        {
            List<string> lstLines = new List<string>();
            if (LayoutInfo != null && LayoutInfo.Layout != null)
                lstLines.Add(LayoutInfo.Layout.Name);
            AddGroups(lstLines, HeaderData);
            if (!ReferenceEquals(BodyData, HeaderData))
                AddGroups(lstLines, BodyData);
            return lstLines;
        }

        private void AddGroups(List<string> lstLines, List<HeaderGroup> lstGroups)
        {
            foreach (HeaderGroup objGroup in lstGroups ?? new List<HeaderGroup>())
            {
                TemplateFields[] arrFields = objGroup.Fields ?? new TemplateFields[0];
                lstLines.Add(string.Empty);
                lstLines.Add(objGroup.GroupName);
                int iRows = arrFields.Length == 0 ? 0 : arrFields.Max(f => f.Values == null ? 0 : f.Values.Length);
                if (iRows <= 1)
                {
                    foreach (TemplateFields objField in arrFields)
                        lstLines.Add(objField.Name + ": " + FormatValue(objField, 0));
                    continue;
                }
                lstLines.Add(string.Join(" | ", arrFields.Select(f => f.Name)));
                for (int iRow = 0; iRow < iRows; iRow++)
                    lstLines.Add(string.Join(" | ", arrFields.Select(f => FormatValue(f, iRow))));
            }
        }

        /// <summary>
        /// A field's value in row iRow as printed: blank when missing, Yes/No for a boolean, a
        /// date field's packed date as a date, a zero as the number or blank as the preference
        /// says, decimals with two places.
        /// </summary>
        private string FormatValue(TemplateFields objField, int iRow)
        {
            object objValue = objField.Values != null && iRow < objField.Values.Length ? objField.Values[iRow] : null;
            if (objValue == null || objValue == DBNull.Value)
                return string.Empty;
            if (objValue is bool)
                return (bool)objValue ? "Yes" : "No";
            if ((objField.DataType == MasterDataType.Date || objField.DataType == MasterDataType.DATE) && objValue is int)
                return new Date((int)objValue, DefaultCalendar).ToString();
            if (objValue is int || objValue is long || objValue is short || objValue is byte || objValue is decimal || objValue is double || objValue is float)
            {
                decimal dValue = Convert.ToDecimal(objValue);
                if (dValue == 0 && (InvoicePreferences == null || InvoicePreferences.Print_PrintZeroValueAsNumeric == 0))
                    return string.Empty;
                return dValue == decimal.Truncate(dValue) ? dValue.ToString("0", CultureInfo.InvariantCulture) : dValue.ToString("0.00", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(objValue, CultureInfo.InvariantCulture);
        }

        private static HeaderGroup ToGroup(string strName, DataTable dt)
        {
            return new HeaderGroup(strName, dt.Columns.Cast<DataColumn>().Select(c => new TemplateFields
            {
                Name = c.ColumnName,
                Values = dt.Rows.Cast<DataRow>().Select(dr => dr[c]).ToArray()
            }).ToArray());
        }

        private void WritePage(List<string> lstLines, bool bFirstPage, string strFile)
        {
            using (Bitmap objPage = new Bitmap(PAGE_WIDTH, PAGE_HEIGHT))
            using (Graphics g = Graphics.FromImage(objPage))
            using (Font objFont = new Font(FontFamily.GenericSansSerif, 10f))
            {
                g.Clear(Color.White);
                if (bFirstPage && CompanyLogo != null && CompanyLogo.Length > 0)
                {
                    using (MemoryStream ms = new MemoryStream(CompanyLogo))
                    using (Image objLogo = Image.FromStream(ms))
                    {
                        int iWidth = objLogo.Width * LOGO_HEIGHT / Math.Max(1, objLogo.Height);
                        g.DrawImage(objLogo, PAGE_WIDTH - MARGIN - iWidth, MARGIN, iWidth, LOGO_HEIGHT);
                    }
                }
                for (int i = 0; i < lstLines.Count; i++)
                    g.DrawString(lstLines[i], objFont, Brushes.Black, MARGIN, MARGIN + i * LINE_HEIGHT);
                objPage.Save(strFile, GetImageFormat(Path.GetExtension(strFile)));
            }
        }

        private static ImageFormat GetImageFormat(string strExtension)
        {
            switch (strExtension.TrimStart('.').ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    return ImageFormat.Jpeg;
                case "bmp":
                    return ImageFormat.Bmp;
                case "gif":
                    return ImageFormat.Gif;
                default:
                    return ImageFormat.Png;
            }
        }
    }
}
