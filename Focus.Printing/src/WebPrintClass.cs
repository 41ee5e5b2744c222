/*
 * Prints one Transaction through the inherited InvoicePrinting flow. The constructor copies
 * layout, preferences, company, user and language settings into base properties, and PrintVoucher
 * then fills in only the missing field groups from the transaction before calling the base print.
 * Body groups are laid out by column: each TemplateFields holds one value per row, in row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Printing.VoucherPrint;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Printing
{
    /// <summary>
    /// Prints a loaded voucher with a layout for the web client (TransMethods.PrintWebVoucher):
    /// when the caller gives no field groups, the voucher's own header (number, date, the
    /// header's extra fields) and its rows (account/product code, the rows' extra fields, the
    /// amount) are the groups printed.
    /// </summary>
    public class WebPrintClass : InvoicePrinting
    {
        /// <summary>
        /// Read only by GetHeaderGroup and GetBodyGroup in this class.
        /// </summary>
        private readonly Transaction m_objTransaction;

        /// <summary>
        /// Every argument is stored without checks; a null objTransaction fails only later, when a
        /// default group has to be built from it.
        /// </summary>
        public WebPrintClass(Transaction objTransaction, LayoutInformation objLayoutInfo, int iDocumentSetId, string strFileName, CalendarType eCalType,
            PrintPreferences objPrintPreferences, int iCompanyId, int iLoginId, int iAlternateLanguageId, string strUserName, int iFileType,
            Dictionary<string, string> objResourceMessage, List<HeaderGroup> lstHeaderData, List<HeaderGroup> lstBodyData)
        {
            m_objTransaction = objTransaction;
            LayoutInfo = objLayoutInfo;
            DocumentSetId = iDocumentSetId;
            FileName = strFileName;
            DefaultCalendar = eCalType;
            InvoicePreferences = objPrintPreferences;
            CompanyId = iCompanyId;
            UserId = iLoginId;
            AlternateLaguageId = iAlternateLanguageId;
            UserName = strUserName;
            // The cast wraps out-of-range values: 256 becomes 0 and -1 becomes 255.
            FileType = (byte)iFileType;
            ResourceMessage = objResourceMessage;
            HeaderData = lstHeaderData;
            BodyData = lstBodyData;
        }

        /// <summary>
        /// The document set the voucher prints in.
        /// </summary>
        public int DocumentSetId { get; set; }

        public override void PrintVoucher()
        {
            // A caller's list is kept as it is, even when empty; only null makes this method build
            // the default group.
            if (HeaderData == null)
                HeaderData = new List<HeaderGroup> { GetHeaderGroup() };
            if (BodyData == null)
                BodyData = new List<HeaderGroup> { GetBodyGroup() };
            // Runs after the defaults are set, so the base print reads the filled-in groups.
            base.PrintVoucher();
        }

        private HeaderGroup GetHeaderGroup()
        {
            List<TemplateFields> lstFields = new List<TemplateFields>
            {
                new TemplateFields { Name = "Voucher No", Values = new object[] { m_objTransaction.Header.DocNo } },
                new TemplateFields { Name = "Date", DataType = MasterDataType.Date, Values = new object[] { m_objTransaction.Header.Date } }
            };
            // A null HeaderExtra adds nothing; each extra pair becomes one field whose single
            // value is its Tag, with its ID and Name kept.
            lstFields.AddRange((m_objTransaction.HeaderExtra ?? new IdNamePair[0]).Select(p => new TemplateFields { FieldId = p.ID, Name = p.Name, Values = new object[] { p.Tag } }));
            // The header group is tagged with MasterId 2, while the body group is given none.
            return new HeaderGroup("Header", lstFields.ToArray()) { MasterId = 2 };
        }

        private HeaderGroup GetBodyGroup()
        {
            // A null body becomes an empty array, which still yields Code and Amount fields, each
            // with an empty value array.
            TransBody[] arrRows = m_objTransaction.BodyData ?? new TransBody[0];
            List<TemplateFields> lstFields = new List<TemplateFields> { new TemplateFields { Name = "Code", Values = arrRows.Select(r => (object)r.Code).ToArray() } };
            // Collects each extra field name once across all rows; for example, rows with extras
            // {A, B} and {B, C} give A, B and C once each.
            string[] arrExtra = arrRows.Where(r => r.BodyExtra != null).SelectMany(r => r.BodyExtra).Select(p => p.Name).Distinct().ToArray();
            // Each name becomes a column with one value per row, null where a row lacks that field
            // or has no extras, so every column is as long as the row count. If a row has two
            // pairs with the same name, the first pair's Tag is used.
            lstFields.AddRange(arrExtra.Select(strName => new TemplateFields
            {
                Name = strName,
                Values = arrRows.Select(r => r.BodyExtra == null ? null : r.BodyExtra.Where(p => p.Name == strName).Select(p => p.Tag).FirstOrDefault()).ToArray()
            }));
            // Each row's OrigAmount is boxed to object, like the codes, and its column is added
            // last.
            lstFields.Add(new TemplateFields { Name = "Amount", Values = arrRows.Select(r => (object)r.OrigAmount).ToArray() });
            return new HeaderGroup("Body", lstFields.ToArray());
        }
    }
}
