/*
 * Builds quality-control document numbers and creates or checks QC requisitions for single
 * transaction lines. GetQualityControlSeries reads the configured segments for a voucher type. It
 * joins each segment's text, taken from voucher data, today's date, product or warehouse columns,
 * separators or linked QC document numbers, into one prefix string, and pads a caller-supplied
 * increment string with zeros. SaveRequistionOnVoucherSave first resolves a series tag for the
 * line through GetFaInvTagId, then checks that mapped tests exist. It then builds the prefix
 * through GetQualityControlSeries or a voucher-based fallback, collects the test rows and saves
 * the requisition with the caller's Database and DbTransaction. ValidateQCDetailsOnUpdate compares
 * an edited line's quantity with its existing requisition and returns a MessagesFromQC value that
 * tells the caller what to do.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;

using Focus.QC.BL;
using Focus.QC.DataStructs;
using Focus.Common.DataStructs;
using System.Data.Common;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Has no fields, so calls share no state; each method creates its own Transactions,
    /// QualityControlBL or QCSeries helpers and takes its database from the caller or the company
    /// id.
    /// </summary>
    public class QC
    {
        /// <summary>
        /// Outcome codes returned by ValidateQCDetailsOnUpdate; stored as a byte and marked with
        /// EnumMember so data-contract serialization carries the member names, and the numeric
        /// values 0 to 3 are fixed here.
        /// </summary>
        public enum MessagesFromQC : byte
        {
            /// <summary>
            /// Returned when no requisition row exists yet for the transaction line.
            /// </summary>
            [System.Runtime.Serialization.EnumMember]
            RaiseQC = 0,
            /// <summary>
            /// Returned when a requisition exists and its stored quantity already equals the new
            /// quantity.
            /// </summary>
            [System.Runtime.Serialization.EnumMember]
            NoChangesRequired = 1,
            /// <summary>
            /// Returned after the stored quantity has been overwritten because no test had been
            /// recorded against the requisition.
            /// </summary>
            [System.Runtime.Serialization.EnumMember]
            UpdateQuantity = 2,
            /// <summary>
            /// Returned when at least one sample-test or total-test header already refers to the
            /// requisition, so the quantity is left unchanged.
            /// </summary>
            [System.Runtime.Serialization.EnumMember]
            TestAlreadyPerformed = 3
        };

        /// <summary>
        /// Returns the QC number prefix as the segments of the series in order, or "" when no
        /// segment rows exist or any exception is raised. Fields supplies the product, warehouse,
        /// line and QC document ids; iInvTag is the master type whose view holds warehouse columns.
        /// sIncrementDefault gets one "0" per SeriesNo character. When arrBodyData or objHeader are
        /// given, voucher values come from them instead of from the saved header and data tables.
        /// </summary>
        public string GetQualityControlSeries(QCSeriesPreferenceFields Fields, int VoucherType, int iInvTag, int iCompanyId, ref string sIncrementDefault, TransBody[] arrBodyData = null, TransHeader objHeader = null)
        {
            // strerror is not an error text: it collects the prefix that is returned at the end.
            int nVoucherType = VoucherType; string strerror = string.Empty, strQry = string.Empty; int iProductId = 0;
            long lTransactionId = 0;
            int iWarehouseId = 0;
            // dr and dbCmd are reused by every query in the method, so the finally block only sees
            // the last command issued.
            IDataReader dr = null; DbCommand dbCmd = null;
            // Stays null until the first segment that reads a transaction field needs it; after
            // that one loaded or built Transaction serves all later such segments.
            Transaction objTransaction = null;
            Transactions objTrans = new Transactions();
            List<QCDocumentNumberSeries> arrQCnumberSeries = new List<QCDocumentNumberSeries>();
            // The database is resolved from the company id here, unlike the other public methods,
            // which take it from the caller.
            Database oDB = DatabaseWrapper.GetDatabase(iCompanyId);
            try
            {
                // These conversions run inside the try, so a value that cannot be converted ends
                // in the catch and yields "".
                iProductId = Convert.ToInt32(Fields.ProductId);
                iWarehouseId = Convert.ToInt32(Fields.WarehouseId);
                lTransactionId = Convert.ToInt64(Fields.TransactionId);
                // When the voucher type has its own rows for the screen, the query returns them
                // joined to that year's voucher master definitions to get iMasterType, with -1
                // where no master matches. Otherwise it returns the generic rows stored under
                // voucher type 0, with iMasterType fixed at 0. That 0 later sends field segments
                // down the Name/Code branch rather than the -1 branch.
                strQry = string.Format(@"
                                    if exists(select * from mQC_DocumentNumberSeries where iVoucherType={0} and iScrenId={2})
                                    begin
                                    select QC.iVoucherType, iSeq ,iType,sField,iStartPos,iNumChars,isnull(QC.iFieldId,-1) iFieldId,ISNULL(MF.iMasterType,-1) iMasterType  
                                    from mQC_DocumentNumberSeries QC
                                    Left Join (SELECT DISTINCT iMasterType " + '|' + @" Case when iPos = 0 then 0X10000000 else 0X20000000 End iFieldId, 
                                    iMasterType,iVoucherType FROM cCore_VoucherMasters_{1}) as MF on MF.iVoucherType = QC.iVoucherType And  
                                    MF.iFieldId =QC.iFieldId 
                                    where QC.iVoucherType={0} And iScrenId={2}
                                    end
                                    else 
                                    begin
                                    select iVoucherType, iSeq,iType,sField,iStartPos,iNumChars,isnull(iFieldId,-1) iFieldId ,0 iMasterType from mQC_DocumentNumberSeries where iVoucherType=0 and iScrenId={2}
                                    end", nVoucherType,
                    FConvert.GetYearId(iCompanyId),
                    Fields.ScreenId);

                arrQCnumberSeries = new List<QCDocumentNumberSeries>();
                dbCmd = oDB.GetSqlStringCommand(strQry);
                dr = oDB.ExecuteReader(dbCmd);

                // Type, Seq, start position and character count are read through Convert.ToByte,
                // so a stored value above 255 throws and the whole method returns "".
                while (dr.Read())
                {
                    QCDocumentNumberSeries objQCs = new QCDocumentNumberSeries();
                    objQCs.VoucherType = Convert.ToInt32(dr["iVoucherType"]);
                    objQCs.Type = (int)Convert.ToByte(dr["iType"]);
                    objQCs.Seq = (int)Convert.ToByte(dr["iSeq"]);
                    objQCs.FieldOrValue = Convert.ToString(dr["sField"]);
                    objQCs.StartingChatacter = (int)Convert.ToByte(dr["iStartPos"]);
                    objQCs.NoOFChatacter = (int)Convert.ToByte(dr["iNumChars"]);
                    objQCs.iFieldId = Convert.ToInt32(dr["iFieldId"]);
                    objQCs.iMasterType = Convert.ToInt32(dr["iMasterType"]);
                    arrQCnumberSeries.Add(objQCs);
                }
                // The reader is closed before the segment loop, which issues its own queries and
                // can reassign dr.
                dr.Close();

                if (arrQCnumberSeries.Count > 0)
                {
                    List<QCDocumentNumberSeries> VoucherTypeQCSeries = new List<QCDocumentNumberSeries>();
                    // This narrows the rows again in memory: rows for the exact voucher type are
                    // kept when any exist, otherwise only the generic type-0 rows. For example, if
                    // the fallback branch of the query returned generic rows, the first filter is
                    // empty and the type-0 filter keeps them all.
                    VoucherTypeQCSeries = arrQCnumberSeries.Where(p => p.VoucherType == nVoucherType).ToList();

                    if (VoucherTypeQCSeries.Count > 0)
                    {
                        arrQCnumberSeries = VoucherTypeQCSeries.ToList();
                    }
                    else
                    {
                        VoucherTypeQCSeries = arrQCnumberSeries.Where(p => p.VoucherType == 0).ToList();
                        arrQCnumberSeries = VoucherTypeQCSeries.ToList();
                    }

                }
                // With no segments nothing is appended, sIncrementDefault is left untouched and ""
                // is returned.
                if (arrQCnumberSeries.Count > 0)
                {
                    // Segments are appended in the order the reader returned them; the Seq value
                    // read above is not used to sort them here.
                    for (int i = 0; i < arrQCnumberSeries.Count; i++)
                    {
                        switch (arrQCnumberSeries[i].Type)
                        {
                            // Constant segments take a value from the voucher itself, chosen by
                            // the label in FieldOrValue; the known labels are handled below and
                            // any other label is read as a transaction field.
                            case (int)QCSeries.Constant:
                                {
                                    switch (arrQCnumberSeries[i].FieldOrValue)
                                    {
                                        // The voucher number is taken from objHeader when one was
                                        // passed, otherwise it is read from the header joined to
                                        // the data row whose body id is Fields.TransactionId;
                                        // nothing is added while TransactionId is zero or
                                        // negative.
                                        case "Voucher No":
                                            {
                                                if (Fields.TransactionId > 0)
                                                {
                                                    string sVoucherNumber = "";
                                                    if (objHeader == null)
                                                    {
                                                        strQry = string.Format(@"select sVoucherNo from tCore_Header{1}  Header
                                                    inner join  tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                        dbCmd = oDB.GetSqlStringCommand(strQry);
                                                        sVoucherNumber = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                                    }
                                                    else
                                                    {
                                                        sVoucherNumber = objHeader.DocNo;
                                                    }
                                                    if (sVoucherNumber.Trim().Length > 0)
                                                    {
                                                        // When the value is shorter than start plus count it
                                                        // is appended whole, otherwise the slice is taken.
                                                        // Example: "SO-0042" with start 3 and count 4 gives
                                                        // length 7, not below 7, so "0042" is appended; with
                                                        // count 5 the limit is 8 and the full "SO-0042" is
                                                        // appended. With count 0 and start 0 the slice is
                                                        // empty, so nothing is added.
                                                        if (sVoucherNumber.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                        {
                                                            strerror += sVoucherNumber.ToString();
                                                        }
                                                        else
                                                        {
                                                            strerror += sVoucherNumber.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        // Appends the voucher's day of month as a plain number
                                        // without zero padding; for example day 7 with start 0 and
                                        // count 2 fails the length test (1 < 2) and appends "7",
                                        // unlike the current-date Day segment below, which appends
                                        // "07".
                                        case "Voucher Date (Day)":
                                            {
                                                if (Fields.TransactionId > 0)
                                                {

                                                    int intVoucherDate = 0;
                                                    if (objHeader == null)
                                                    {
                                                        // The header date is stored as an integer and is
                                                        // converted back to a DateTime through the Date type
                                                        // below.
                                                        strQry = string.Format(@"select iDate from tCore_Header{1} Header
                                                    inner
                                                    join tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                        dbCmd = oDB.GetSqlStringCommand(strQry);
                                                        intVoucherDate = Convert.ToInt32(oDB.ExecuteScalar(dbCmd));
                                                    }
                                                    else
                                                    {
                                                        intVoucherDate = objHeader.Date;
                                                    }
                                                    // Here the DateTime comes from casting a Date built
                                                    // from the integer, while the month, month-name and
                                                    // year cases call IntToDate; both take the integer
                                                    // voucher date under the Gregorian calendar.
                                                    DateTime dtdate = (DateTime)new Date(intVoucherDate, CalendarType.Gregorian);
                                                    int dayOfDate = Convert.ToDateTime(dtdate).Day;
                                                    if (dayOfDate.ToString().Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                    {
                                                        strerror += Convert.ToDateTime(dtdate).Day;
                                                    }
                                                    else
                                                    {
                                                        strerror += Convert.ToDateTime(dtdate).Day.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                    }
                                                }
                                            }
                                            break;
                                        // Same slicing rule as the day case, applied to the month
                                        // number 1 to 12 without zero padding.
                                        case "Voucher Date (Month)":
                                            {
                                                if (Fields.TransactionId > 0)
                                                {

                                                    int intVoucherDate = 0;
                                                    if (objHeader == null)
                                                    {
                                                        strQry = string.Format(@"select iDate from tCore_Header{1} Header
                                                    inner
                                                    join tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                        dbCmd = oDB.GetSqlStringCommand(strQry);
                                                        intVoucherDate = Convert.ToInt32(oDB.ExecuteScalar(dbCmd));
                                                    }
                                                    else
                                                    {
                                                        intVoucherDate = objHeader.Date;
                                                    }
                                                    DateTime dtdate = new Date(CalendarType.Gregorian).IntToDate(intVoucherDate);
                                                    int dayOfMonth = Convert.ToDateTime(dtdate).Month;
                                                    if (dayOfMonth.ToString().Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                    {
                                                        strerror += Convert.ToDateTime(dtdate).Month;
                                                    }
                                                    else
                                                    {
                                                        strerror += Convert.ToDateTime(dtdate).Month.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                    }
                                                }
                                            }
                                            break;
                                        // Uses the full month name from the "MMMM" format, which
                                        // follows the current culture; for example "September"
                                        // with start 0 and count 3 gives "Sep".
                                        case "Voucher Date (Month Name)":
                                            {
                                                if (Fields.TransactionId > 0)
                                                {

                                                    int intVoucherDate = 0;
                                                    if (objHeader == null)
                                                    {
                                                        strQry = string.Format(@"select iDate from tCore_Header{1} Header
                                                    inner
                                                    join tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                        dbCmd = oDB.GetSqlStringCommand(strQry);
                                                        intVoucherDate = Convert.ToInt32(oDB.ExecuteScalar(dbCmd));
                                                    }
                                                    else
                                                    {
                                                        intVoucherDate = objHeader.Date;
                                                    }

                                                    DateTime dtdate = new Date(CalendarType.Gregorian).IntToDate(intVoucherDate);
                                                    if (Convert.ToDateTime(dtdate).ToString("MMMM").Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                    {
                                                        strerror += Convert.ToDateTime(dtdate).ToString("MMMM");
                                                    }
                                                    else
                                                    {
                                                        strerror += Convert.ToDateTime(dtdate).ToString("MMMM").Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                    }
                                                }
                                            }
                                            break;
                                        // The year is appended as the full number; start position
                                        // and character count are not applied to this segment.
                                        case "Voucher Date (Year)":
                                            {
                                                if (Fields.TransactionId > 0)
                                                {
                                                    int intVoucherDate = 0;
                                                    if (objHeader == null)
                                                    {
                                                        strQry = string.Format(@"select iDate from tCore_Header{1} Header
                                                    inner
                                                    join tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                        dbCmd = oDB.GetSqlStringCommand(strQry);
                                                        intVoucherDate = Convert.ToInt32(oDB.ExecuteScalar(dbCmd));
                                                    }
                                                    else
                                                    {
                                                        intVoucherDate = objHeader.Date;
                                                    }
                                                    DateTime dtVoucherDate = new Date(CalendarType.Gregorian).IntToDate(intVoucherDate);

                                                    strerror += Convert.ToDateTime(dtVoucherDate).Year;
                                                }
                                            }
                                            break;
                                        // With a header the abbreviation is looked up directly by
                                        // the header's voucher type; without one it is found
                                        // through the line's header row by body id.
                                        case "Abbreviation":
                                            {
                                                if (Fields.TransactionId > 0)
                                                {
                                                    string sAbbreviation = "";
                                                    if (objHeader == null)
                                                    {
                                                        strQry = string.Format(@"select  voucher.sAbbr from tCore_Header{1} Header
                                                    inner join cCore_Vouchers{1} voucher on  voucher.iVoucherType=Header.iVoucherType
                                                    inner
                                                    join tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                    }
                                                    else
                                                    {
                                                        strQry = string.Format(@"select  voucher.sAbbr from cCore_Vouchers{1} voucher
                                                    Where iVoucherType = {0}", objHeader.VoucherType, FConvert.GetSuffix(iCompanyId));
                                                    }
                                                    // This lookup passes the command type and text
                                                    // straight to ExecuteScalar, so dbCmd is not
                                                    // reassigned by this case.
                                                    sAbbreviation = Convert.ToString(oDB.ExecuteScalar(CommandType.Text, strQry));
                                                    if (sAbbreviation.Trim().Length > 0)
                                                    {
                                                        if (sAbbreviation.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                        {
                                                            strerror += sAbbreviation.ToString();
                                                        }
                                                        else
                                                        {
                                                            strerror += sAbbreviation.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        // Any other label is treated as a transaction field,
                                        // identified by the segment's iFieldId and read through
                                        // Transactions.GetTransactionFieldValue.
                                        default:
                                            {
                                                string voucherNoFromDB = string.Empty;
                                                int nVCType = 0;
                                                if (Fields.TransactionId > 0)
                                                {
                                                    // The transaction is built only once; later field
                                                    // segments reuse it, and its body lines are cut down
                                                    // to the single line whose TransactionId equals
                                                    // Fields.TransactionId.
                                                    if (objTransaction == null)
                                                    {
                                                        if (arrBodyData == null)
                                                        {
                                                            strQry = string.Format(@"select sVoucherNo,iVoucherType from tCore_Header{1} Header
                                                    inner
                                                    join tCore_Data{1} tData on Header.iHeaderId = tData.iHeaderId
                                                    where iBodyId = {0}", Fields.TransactionId, FConvert.GetSuffix(iCompanyId));
                                                            // Without in-memory body data, the voucher number
                                                            // and type are read for the line so the whole
                                                            // voucher can be loaded with LoadVoucher.
                                                            dr = oDB.ExecuteReader(CommandType.Text, strQry);
                                                            if (dr.Read())
                                                            {
                                                                voucherNoFromDB = Convert.ToString(dr[0]);
                                                                nVCType = Convert.ToInt32(dr[1]);

                                                            }
                                                            dr.Close();
                                                            // When no header row is found, continue skips only
                                                            // this segment; objTransaction stays null, so each
                                                            // later field segment repeats this lookup.
                                                            if (nVCType > 0 && voucherNoFromDB != String.Empty)
                                                            {
                                                                objTransaction = objTrans.LoadVoucher(nVCType, voucherNoFromDB, iCompanyId, 1);
                                                                objTransaction.BodyData = objTransaction.BodyData.Where(P => P.TransactionId == lTransactionId).ToArray();
                                                            }
                                                            else
                                                                continue;
                                                        }
                                                        else
                                                        {
                                                            // With in-memory body data a transient Transaction
                                                            // is made from the passed header and the matching
                                                            // line, so unsaved values can take part in the
                                                            // prefix.
                                                            objTransaction = new Transaction();
                                                            objTransaction.Header = objHeader;
                                                            objTransaction.BodyData = arrBodyData.Where(P => P.TransactionId == lTransactionId).ToArray();
                                                        }
                                                    }
                                                    int flag = 0;
                                                    int FieldSettingId = arrQCnumberSeries[i].iFieldId;
                                                    string strFieldValue = "";
                                                    // iMasterType -1 comes from the isnull in the series
                                                    // query when no voucher master matched the field;
                                                    // then the two boolean arguments are true and false.
                                                    // Otherwise they follow whether the label contains
                                                    // "Name" or "Code".
                                                    if (arrQCnumberSeries[i].iMasterType == -1)
                                                    {
                                                        strFieldValue = objTrans.GetTransactionFieldValue(objTransaction, FieldSettingId, 0, ref flag, iCompanyId, true, false).ToString();
                                                    }
                                                    else
                                                    {
                                                        strFieldValue = objTrans.GetTransactionFieldValue(objTransaction, FieldSettingId, 0, ref flag, iCompanyId, arrQCnumberSeries[i].FieldOrValue.Contains("Name"), arrQCnumberSeries[i].FieldOrValue.Contains("Code")).ToString();
                                                    }
                                                    if (strFieldValue != "")
                                                    {
                                                        // Unlike the voucher-number case, a count of 0 here
                                                        // appends the whole value instead of an empty slice.
                                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                                        {
                                                            if (strFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                            {
                                                                // Substring(0, Length) is the whole value, so a
                                                                // value shorter than start plus count is added
                                                                // untouched.
                                                                strerror += strFieldValue.Substring(0, strFieldValue.Length);
                                                            }
                                                            else
                                                            {
                                                                strerror += strFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            strerror += strFieldValue;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                }
                                break;
                            // Repeats the configured text NoOFChatacter times, with "Space"
                            // standing for a blank; for example "0" with count 3 appends "000".
                            // Nothing is added while the prefix is still empty, so filler placed
                            // first in a series is dropped.
                            case (int)QCSeries.Variable:
                                {
                                    if (strerror != "")
                                    {
                                        for (int j = 0; j < arrQCnumberSeries[i].NoOFChatacter; j++)
                                        {
                                            strerror += (arrQCnumberSeries[i].FieldOrValue == "Space") ? " " : arrQCnumberSeries[i].FieldOrValue;
                                        }
                                    }
                                }
                                break;
                            case (int)QCSeries.DateTime:
                                {
                                    // Date segments use the current Gregorian date at the moment
                                    // of the call, not the voucher date.
                                    FDateTime dt = new FDateTime().NowFDateTime(CalendarType.Gregorian);
                                    switch (arrQCnumberSeries[i].FieldOrValue)
                                    {
                                        case "Day":
                                            {
                                                // When the day is shorter than start plus count it
                                                // is zero-padded to two digits; adding the char '0'
                                                // to a string concatenates. For example day 5 with
                                                // start 0 and count 2: "5" has length 1, below 2, so
                                                // "05" is appended; day 25 gives length 2, not below
                                                // 2, so Substring(0,2) gives "25".
                                                if (Convert.ToDateTime(dt.DateTime).Day.ToString().Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                {
                                                    strerror += (dt.Day.ToString().Length == 1 ? '0' + dt.Day.ToString() : dt.Day.ToString());
                                                }
                                                else
                                                {
                                                    strerror += dt.Day.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                }
                                            }
                                            break;
                                        case "Month":
                                            {
                                                if (Convert.ToDateTime(dt.DateTime).Month.ToString().Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                {
                                                    // Same padding rule for the month: March with count
                                                    // 2 becomes "03", and December with count 2 is
                                                    // sliced to "12".
                                                    strerror += (dt.Month.ToString().Length == 1 ? '0' + dt.Month.ToString() : dt.Month.ToString());
                                                }
                                                else
                                                {
                                                    strerror += dt.Month.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                }
                                            }
                                            break;
                                        case "Month Name":
                                            {
                                                // Month name in the current culture, sliced when
                                                // long enough; for example "January" with start 0
                                                // and count 3 appends "Jan".
                                                if (Convert.ToDateTime(dt.DateTime).ToString("MMMM").Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                                {
                                                    strerror += Convert.ToDateTime(dt.DateTime).ToString("MMMM");
                                                }
                                                else
                                                {
                                                    strerror += Convert.ToDateTime(dt.DateTime).ToString("MMMM").Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                }
                                            }
                                            break;
                                        case "Year":
                                            {
                                                // Year slicing: 2024 with start 2 and count 2 gives
                                                // length 4, not below 4, so "24" is appended; with
                                                // start 0 and count 5 the full "2024" is appended.
                                                if (dt.Year.ToString().Length < arrQCnumberSeries[i].StartingChatacter + arrQCnumberSeries[i].NoOFChatacter)
                                                {
                                                    strerror += dt.Year.ToString();
                                                }
                                                else
                                                {
                                                    strerror += dt.Year.ToString().Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                                }
                                            }
                                            break;
                                        default:
                                            { }
                                            break;
                                    }
                                }
                                break;
                            // Separator text is appended as stored, even when it is the first
                            // segment.
                            case (int)QCSeries.Separator:
                                {
                                    strerror += arrQCnumberSeries[i].FieldOrValue;
                                }
                                break;
                            // Adds nothing to the prefix; each SeriesNo segment adds NoOFChatacter
                            // zeros to the ref string, on top of whatever the caller passed in, so
                            // two segments of 3 and 2 add "00000".
                            case (int)QCSeries.SeriesNo:
                                {
                                    for (int j = 0; j < arrQCnumberSeries[i].NoOFChatacter; j++)
                                    {
                                        sIncrementDefault = sIncrementDefault + "0";
                                    }
                                }
                                break;
                            case (int)QCSeries.ProductFieldValues:
                                {
                                    // FieldOrValue is used as the column name to read from the
                                    // product view for Fields.ProductId, limited to rows with
                                    // iTreeId 0.
                                    strQry = string.Format("Select {1} From [vmCore_Product] where iMasterId ={0} And vmCore_Product.iTreeId = 0",
                                    iProductId, arrQCnumberSeries[i].FieldOrValue);
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sFieldValue = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                    sFieldValue = (sFieldValue == null || sFieldValue == "") ? "" : sFieldValue;
                                    if (sFieldValue != "")
                                    {
                                        // Same rule as transaction fields: a positive count slices
                                        // the value or appends it whole when it is too short, and
                                        // a count of 0 appends the whole value.
                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                        {
                                            if (sFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                            {
                                                strerror += sFieldValue.Substring(0, sFieldValue.Length);
                                            }
                                            else
                                            {
                                                strerror += sFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                            }
                                        }
                                        else
                                        {
                                            strerror += sFieldValue;
                                        }
                                    }
                                }
                                break;
                            case (int)QCSeries.WarehouseValues:
                                {
                                    // The warehouse master view name is built from the module and
                                    // master name that cCore_MasterDef stores for iInvTag;
                                    // FieldOrValue then names the column read for
                                    // Fields.WarehouseId.
                                    strQry = string.Format("select 'vm' + sModule + '_' + sMasterName from cCore_MasterDef where iMasterTypeId = {0}", iInvTag);
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sMaster = Convert.ToString(oDB.ExecuteScalar(dbCmd));

                                    strQry = string.Format("Select {1} From {2} where iMasterId ={0}",
                                        iWarehouseId, arrQCnumberSeries[i].FieldOrValue.ToString(),
                                       sMaster);
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sFieldValue = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                    sFieldValue = (sFieldValue == null || sFieldValue == "") ? "" : sFieldValue;
                                    if (sFieldValue != "")
                                    {
                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                        {
                                            if (sFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                            {
                                                strerror += sFieldValue.Substring(0, sFieldValue.Length);
                                            }
                                            else
                                            {
                                                strerror += sFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                            }
                                        }
                                        else
                                        {
                                            strerror += sFieldValue;
                                        }
                                    }
                                }
                                break;
                            // Adds the document number of the test definition given by
                            // Fields.iTestDefHeaderId, using the same positive-count slicing rule.
                            case (int)QCSeries.QCTestDefinitionNo:
                                {
                                    strQry = string.Format(string.Format("select sDocNo from mQC_TestDefinitionHeader where iTestDefHeaderId={0}", Fields.iTestDefHeaderId));
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sFieldValue = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                    if (sFieldValue != "")
                                    {
                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                        {
                                            if (sFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                            {
                                                strerror += sFieldValue.Substring(0, sFieldValue.Length);
                                            }
                                            else
                                            {
                                                strerror += sFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                            }
                                        }
                                        else
                                        {
                                            strerror += sFieldValue;
                                        }
                                    }
                                }
                                break;
                            // Adds the document number of the sample-testing header given by
                            // Fields.SampleCheckHeaderId, read from the company's testing table.
                            case (int)QCSeries.QCDocNo:
                                {
                                    strQry = string.Format(string.Format("select sDocNo from tQC_TestingHeader{0} where iTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), Fields.SampleCheckHeaderId));
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sFieldValue = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                    if (sFieldValue != "")
                                    {
                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                        {
                                            if (sFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                            {
                                                strerror += sFieldValue.Substring(0, sFieldValue.Length);
                                            }
                                            else
                                            {
                                                strerror += sFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                            }
                                        }
                                        else
                                        {
                                            strerror += sFieldValue;
                                        }
                                    }
                                }
                                break;
                            // Adds the document number of the total-test header given by
                            // Fields.TotalcheckId.
                            case (int)QCSeries.QCTotalTestNo:
                                {
                                    strQry = string.Format(string.Format("select sDocNo from tQC_TotalTestHeader{0} where iTotalTestHeaderId={1}", FConvert.GetSuffix(iCompanyId), Fields.TotalcheckId));
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sFieldValue = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                    if (sFieldValue != "")
                                    {
                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                        {
                                            if (sFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                            {
                                                strerror += sFieldValue.Substring(0, sFieldValue.Length);
                                            }
                                            else
                                            {
                                                strerror += sFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                            }
                                        }
                                        else
                                        {
                                            strerror += sFieldValue;
                                        }
                                    }
                                }
                                break;
                            // Adds the requisition number of the requisition header given by
                            // Fields.RequisitionId.
                            case (int)QCSeries.Requisition_No:
                                {
                                    strQry = string.Format(string.Format("select sRequisitionNo from tQC_RequisitionHeader{0} where iReqHeaderId={1}", FConvert.GetSuffix(iCompanyId), Fields.RequisitionId));
                                    dbCmd = oDB.GetSqlStringCommand(strQry);
                                    string sFieldValue = Convert.ToString(oDB.ExecuteScalar(dbCmd));
                                    if (sFieldValue != "")
                                    {
                                        if (arrQCnumberSeries[i].NoOFChatacter > 0)
                                        {
                                            if (sFieldValue.Length < arrQCnumberSeries[i].NoOFChatacter + arrQCnumberSeries[i].StartingChatacter)
                                            {
                                                strerror += sFieldValue.Substring(0, sFieldValue.Length);
                                            }
                                            else
                                            {
                                                strerror += sFieldValue.Substring(arrQCnumberSeries[i].StartingChatacter, arrQCnumberSeries[i].NoOFChatacter);
                                            }
                                        }
                                        else
                                        {
                                            strerror += sFieldValue;
                                        }
                                    }
                                }
                                break;
                            default:
                                { }
                                break;
                        }
                    }
                    // The result is the concatenated segments; it may be "" when every segment
                    // produced nothing.
                    return strerror;
                }
                else
                {
                    return "";
                }

            }
            catch (Exception)
            {
                // Any failure returns an empty prefix; zeros already added to sIncrementDefault
                // before the failure stay in it.
                return "";
            }
            finally
            {
                // Only the last command's connection is checked and closed when still open.
                if (dbCmd != null && dbCmd.Connection.State == ConnectionState.Open)
                {
                    dbCmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Creates a QC requisition for the line arrBodyData[iIndex] when tests are mapped to its
        /// product. iStatus is 0 with bResult true when no test applies, 1 when the save succeeds,
        /// and -1 when the save fails or an exception occurs, with the message in sErrorMsg. All
        /// reads and the save use the caller's db, and the save runs in Trans.
        /// </summary>
        public RequisitionStatus SaveRequistionOnVoucherSave(int iDocumentType, string sBaseVoucherNo, long iTransactionId,
                                                                int iProductId, decimal dQtyAvailable, int iTestDueDate,
                                                                Database db, DbTransaction Trans, int iCompanyId, TransBody[] arrBodyData,
                                                                TransHeader objHeader, int iIndex = 0)
        {
            DbCommand dbCmd = null;
            IDataReader dr = null;
            QcRequisitionHeader objQcReqHeader = new QcRequisitionHeader();
            List<QcRequisitionBody> arrReqBodyDetails = new List<QcRequisitionBody>();
            RequisitionStatus objReqStatus = new RequisitionStatus();
            try
            {
                Transactions objTrans = new Transactions();
                int iDefaultTag = 0;
                // A positive preference value is a tag id; it decides which of the line's tags
                // becomes the series tag used to filter test definitions.
                int QCSeriesPreference = objTrans.GetPreferenceValue(21, 3, db, iCompanyId);
                if (QCSeriesPreference > 0)
                {
                    // GetFaInvTagId queries the database on each call, so up to two lookups run
                    // here. A match on the fixed-asset tag takes the line's FATag, a match on the
                    // inventory tag takes InvTag, and otherwise the line's Tags array is searched
                    // for the same ID.
                    if (QCSeriesPreference == GetFaInvTagId(db, true, iCompanyId).ID)
                    {
                        iDefaultTag = arrBodyData[iIndex].FATag;
                    }
                    else if (QCSeriesPreference == GetFaInvTagId(db, false, iCompanyId).ID)
                    {
                        iDefaultTag = arrBodyData[iIndex].InvTag;
                    }
                    else
                    {
                        if (arrBodyData[iIndex].Tags != null)
                        {
                            for (int i = 0; i < arrBodyData[iIndex].Tags.Length; i++)
                            {
                                if (arrBodyData[iIndex].Tags[i].ID == QCSeriesPreference)
                                {
                                    // Only the first tag with a matching ID is used; when none
                                    // matches, iDefaultTag stays 0 and the tag conditions in the
                                    // queries compare each column with itself, so they always
                                    // pass.
                                    iDefaultTag = Convert.ToInt32(arrBodyData[iIndex].Tags[i].Tag);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Counts test definitions mapped to the product that fit the tag. Tag-wise
                // definitions need a detail row whose iTagValue equals the tag; other definitions
                // need iSeriesTag equal to the tag. With tag 0 both conditions always hold.
                // Example: tag 12 and a non-tag-wise definition with iSeriesTag 0 gives 0 against
                // 12, so that definition is left out.
                string sQry = string.Format(@"select count(*) from mQC_ProductTestMapping 
                        inner join mQC_TestDefinitionHeader 
                        on mQC_TestDefinitionHeader.iTestDefHeaderId=mQC_ProductTestMapping.iTestDefHeaderId and mQC_ProductTestMapping.iProductId= {0} 
                        left join (select mQC_TestDefHeaderTagwiseDetails.iTestDefHeaderId,iTagWiseDetailId,iTagValue from mQC_TestDefHeaderTagwiseDetails
                        inner join mQC_TestDefinitionHeader on mQC_TestDefinitionHeader.iTestDefHeaderId=mQC_TestDefHeaderTagwiseDetails.iTestDefHeaderId and isnull(mQC_TestDefinitionHeader.bQCTagWiseDetails,0)=1
                        inner join mQC_ProductTestMapping on mQC_ProductTestMapping.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId and   mQC_ProductTestMapping.iProductId={0}
                         ) tagwiseDetails 
                        on tagwiseDetails.iTestDefHeaderId=mQC_ProductTestMapping.iTestDefHeaderId
                        where mQC_ProductTestMapping.iProductId={0} 
                                 and  isnull(tagwiseDetails.iTagValue,0)=
								 case when isnull( mQC_TestDefinitionHeader.bQCTagWiseDetails,0)>0 then 
								 case when {1}=0 then isnull(tagwiseDetails.iTagValue,0) else {1} end 
								 else isnull(tagwiseDetails.iTagValue,0) end

                                and isnull( mQC_TestDefinitionHeader.iSeriesTag,0) =  
								case when isnull( mQC_TestDefinitionHeader.bQCTagWiseDetails,0)=0 then 
								
								case when {1} = 0 then isnull( mQC_TestDefinitionHeader.iSeriesTag,0) else {1} end
								else isnull( mQC_TestDefinitionHeader.iSeriesTag,0) end", iProductId, iDefaultTag);
                dbCmd = db.GetSqlStringCommand(sQry);
                // A CommandTimeout of 0 makes ADO.NET wait without limit for the query.
                dbCmd.CommandTimeout = 0;
                // With no matching definition no requisition is saved; status 0 with bResult true
                // tells the caller nothing was needed.
                if (Convert.ToInt32(db.ExecuteScalar(dbCmd)) <= 0)
                {
                    objReqStatus.bResult = true; objReqStatus.iStatus = 0;
                    return objReqStatus;
                }
                else
                {
                    QualityControlBL objQCBL = new QualityControlBL();
                    QCSeries qcSeries = new QCSeries();
                    List<QCDocumentNumberSeries> lstDocName;
                    // When a QC number series is configured for the document type, the prefix is
                    // built from its segments; otherwise it falls back to a prefix taken from the
                    // base voucher number.
                    lstDocName = qcSeries.GetQCDocumentNumberSeries(iDocumentType, iCompanyId, (int)QCSeries.ModuleIdOfQualityControl);
                    string QCNoPrefix = string.Empty;
                    if (lstDocName != null && lstDocName.Count > 0)
                    {
                        QCSeriesPreferenceFields objFields = new QCSeriesPreferenceFields();
                        objFields.ScreenId = 3;// ModuleId - Focus8, Inventory, 3  Quality Control
                        objFields.TransactionId = iTransactionId;
                        objFields.ProductId = iProductId;
                        string sIncrement = string.Empty;
                        // iInvTag is passed as 0 and only the screen, line and product are filled
                        // in Fields. The zeros written to sIncrement are not used afterwards.
                        QCNoPrefix = GetQualityControlSeries(objFields, iDocumentType, 0, iCompanyId, ref sIncrement, arrBodyData, objHeader);
                    }
                    else
                    {
                        QCNoPrefix = objQCBL.GetVoucherPrefix(sBaseVoucherNo, iDocumentType, iCompanyId, db);
                    }

                    // The requisition number is the next free number for this prefix, as produced
                    // by QualityControlBL.
                    objQcReqHeader.RequisitionNo = objQCBL.GetMaxNoForQCRequisition(QCNoPrefix, iCompanyId, db);
                    objQcReqHeader.TransactionId = iTransactionId;
                    // The requisition date is today, stored in the integer form produced by
                    // Date.DateToInt.
                    objQcReqHeader.dDate = Date.DateToInt(DateTime.Now);
                    objQcReqHeader.DocType = iDocumentType;
                    objQcReqHeader.ProductId = iProductId;
                    objQcReqHeader.QtyAvailable = dQtyAvailable;


                    // The series tag is recorded only when the preference is set, even if no tag
                    // on the line matched and iDefaultTag is still 0.
                    if (QCSeriesPreference > 0)
                    {
                        objQcReqHeader.iSeriesTag = iDefaultTag;
                        objQcReqHeader.bConsiderSeriesTag = true;
                    }

                    sQry = string.Empty;
                    // Uses the same product and tag filter as the count query, now returning each
                    // definition's details. Total tests (bTestType 1) get a sample size of 100 and
                    // the label "Total Test", and a null duration type reads as 1.
                    sQry = string.Format(@"select mQC_ProductTestMapping.iTestDefHeaderId,mQC_ProductTestMapping.iProductId,bMandatory,Case When mQC_TestDefinitionHeader.bTestType = 1 Then 100 Else dSampleSize End SumOfSampleSize,isnull(iProductId,0),bTestType
                                ,isnull(iTestDurationType,1) TestDurationType,isnull( iTestDuration,0) TestDuration,isnull(iAllottedTo,0) iAllottedTo,Case when mQC_TestDefinitionHeader.bTestType=0 then 'Sample Test' Else 'Total Test' End TestType
                                ,iSampleSizeType from mQC_ProductTestMapping 
                                inner join mQC_TestDefinitionHeader on mQC_TestDefinitionHeader.iTestDefHeaderId=mQC_ProductTestMapping.iTestDefHeaderId

                                left join (select mQC_TestDefHeaderTagwiseDetails.iTestDefHeaderId,iTagWiseDetailId,iTagValue from mQC_TestDefHeaderTagwiseDetails
                                inner join mQC_TestDefinitionHeader on mQC_TestDefinitionHeader.iTestDefHeaderId=mQC_TestDefHeaderTagwiseDetails.iTestDefHeaderId and isnull(mQC_TestDefinitionHeader.bQCTagWiseDetails,0)=1
                                inner join mQC_ProductTestMapping on mQC_ProductTestMapping.iTestDefHeaderId=mQC_TestDefinitionHeader.iTestDefHeaderId and   mQC_ProductTestMapping.iProductId={0}
                                 ) tagwiseDetails 
                                on tagwiseDetails.iTestDefHeaderId=mQC_ProductTestMapping.iTestDefHeaderId
                                where
                                 mQC_ProductTestMapping.iProductId={0} 
                                 and  isnull(tagwiseDetails.iTagValue,0)=
								 case when isnull( mQC_TestDefinitionHeader.bQCTagWiseDetails,0)>0 then 
								 case when {1}=0 then isnull(tagwiseDetails.iTagValue,0) else {1} end 
								 else isnull(tagwiseDetails.iTagValue,0) end

                                and isnull( mQC_TestDefinitionHeader.iSeriesTag,0) =  
								case when isnull( mQC_TestDefinitionHeader.bQCTagWiseDetails,0)=0 then 
								
								case when {1} = 0 then isnull( mQC_TestDefinitionHeader.iSeriesTag,0) else {1} end
								else isnull( mQC_TestDefinitionHeader.iSeriesTag,0) end", iProductId, iDefaultTag);
                    dbCmd = db.GetSqlStringCommand(sQry);
                    dbCmd.CommandTimeout = 0;
                    dr = db.ExecuteReader(dbCmd);
                    while (dr.Read())
                    {
                        QcRequisitionBody objDetbody = new QcRequisitionBody();
                        objDetbody.TestDefHeaderId = Convert.ToInt32(dr["iTestDefHeaderId"]);
                        objDetbody.MaxSampleSize = Convert.ToDecimal(dr["SumOfSampleSize"]);
                        objDetbody.AllotedTo = Convert.ToInt32(dr["iAllottedTo"]);
                        objDetbody.TestType = Convert.ToString(dr["TestType"]);
                        objDetbody.iSampleSizeType = Convert.ToInt32(dr["iSampleSizeType"]);

                        // Due date is now plus TestDuration: type 0 adds days, type 1 adds hours
                        // and any other type adds minutes. For example duration 48 with type 1 is
                        // 48 hours from now.
                        if (Convert.ToInt32(dr["TestDurationType"]) == 0)
                        {
                            objDetbody.DueDate = Date.DateToInt(DateTime.Now.AddDays(Convert.ToInt32(dr["TestDuration"])));
                        }
                        else if (Convert.ToInt32(dr["TestDurationType"]) == 1)
                        {
                            objDetbody.DueDate = Date.DateToInt(DateTime.Now.AddHours(Convert.ToInt32(dr["TestDuration"])));
                        }

                        else
                        {
                            objDetbody.DueDate = Date.DateToInt(DateTime.Now.AddMinutes(Convert.ToInt32(dr["TestDuration"])));
                        }

                        arrReqBodyDetails.Add(objDetbody);
                    }
                    dr.Close();
                    if (arrReqBodyDetails.Count > 0)
                    {
                        decimal[] reqBodyMaxSampleSize = new decimal[arrReqBodyDetails.Count];
                        decimal reqSampleSize = 0;

                        // Sample size type 0 treats the stored size as a percentage of the
                        // available quantity; type 1 takes it as an absolute quantity; any other
                        // type leaves 0. Example: size 10 with 250 available gives 10 / 100 * 250
                        // = 25; a total test (100) with type 0 gives the whole 250.
                        for (int sampleIndex = 0; sampleIndex < arrReqBodyDetails.Count; sampleIndex++)
                        {
                            if (arrReqBodyDetails[sampleIndex].iSampleSizeType == 0)
                            {
                                reqBodyMaxSampleSize[sampleIndex] = arrReqBodyDetails[sampleIndex].MaxSampleSize / 100 * dQtyAvailable;
                            }
                            else if (arrReqBodyDetails[sampleIndex].iSampleSizeType == 1)
                            {
                                reqBodyMaxSampleSize[sampleIndex] = arrReqBodyDetails[sampleIndex].MaxSampleSize;
                            }
                        }

                        // The header's total sample size is the largest single test sample, not
                        // their sum; for example samples of 25 and 40 give 40.
                        reqSampleSize = reqBodyMaxSampleSize.Max();
                        objQcReqHeader.TotalSampleSize = reqSampleSize;
                        objQcReqHeader.lstRequisitionBobyDetails = arrReqBodyDetails;

                        string RMANo = string.Empty;
                        string BatchNo = string.Empty;
                        // RMA numbers are joined with commas and default to "" when the line has
                        // none; the batch number likewise defaults to "".
                        if (arrBodyData[iIndex].Sales.RMANos != null && arrBodyData[iIndex].Sales.RMANos.Length > 0)
                        {
                            RMANo = string.Join(",", arrBodyData[iIndex].Sales.RMANos);
                        }

                        if (arrBodyData[iIndex].Sales.BatchNo != null)
                        {
                            BatchNo = arrBodyData[iIndex].Sales.BatchNo.ToString();
                        }
                        List<IdNamePair> bodyExtraDetails = new List<IdNamePair>();
                        // Extra body details are copied into a new list so the save receives an
                        // empty list rather than null when the line has none.
                        if (arrBodyData[iIndex].BodyExtra != null && arrBodyData[iIndex].BodyExtra.Length > 0)
                            bodyExtraDetails.AddRange(arrBodyData[iIndex].BodyExtra);
                        objQcReqHeader.iUnitId = arrBodyData[iIndex].Sales.Unit;
                        // The requisition header and its test rows are saved under the caller's
                        // transaction; the returned bResult alone decides between status 1 and -1.
                        objReqStatus = objQCBL.SaveQcRequisitionData(objQcReqHeader, db, Trans, false, iCompanyId, false, RMANo, BatchNo, bodyExtraDetails);

                        if (objReqStatus.bResult)
                        {
                            objReqStatus.iStatus = 1;
                            return objReqStatus;
                        }
                        else
                        {
                            objReqStatus.iStatus = -1;
                            return objReqStatus;
                        }

                    }
                    else
                    {
                        // Reached when the detail query returns no rows; the result is the same as
                        // when no test is mapped.
                        objReqStatus.bResult = true; objReqStatus.iStatus = 0;
                        return objReqStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is turned into a failed status with its message; the caller's
                // transaction is left for the caller to commit or roll back.
                objReqStatus.bResult = false;
                objReqStatus.iStatus = -1;
                objReqStatus.sErrorMsg = ex.Message;
                return objReqStatus;
            }

        }

        /// <summary>
        /// Decides what an edited line needs: RaiseQC when no requisition exists for it,
        /// NoChangesRequired when the stored quantity equals the new one, and TestAlreadyPerformed
        /// when a testing or total-test header refers to its requisition. Otherwise it overwrites
        /// the stored quantity and returns UpdateQuantity. Every statement runs inside Trans, and
        /// the table names carry the year id after an underscore.
        /// </summary>
        public MessagesFromQC ValidateQCDetailsOnUpdate(long iTransactionId, int iProductId, decimal dQtyAvailable,
                                                        int iCompanyId, Database db, DbTransaction Trans)
        {
            int nYearId = FConvert.GetYearId(iCompanyId);
            // The count decides between raising a new QC and checking the existing one.
            string strSQL = string.Format("Select Count(iTransactionId) From tQC_RequisitionHeader_{0} where iTransactionId = {1}", nYearId, iTransactionId);
            if (Convert.ToInt32(db.ExecuteScalar(Trans, CommandType.Text, strSQL)) > 0)
            {
                // The quantity is formatted with the invariant culture so the SQL literal always
                // uses "." as decimal separator; for example 12.5 becomes "12.5" even under a
                // culture that writes "12,5".
                strSQL = string.Format("Select Case when dQtyAvailable = {0} Then 1 else 0 End  From tQC_RequisitionHeader_{1} where iTransactionId = {2}", dQtyAvailable.ToString(System.Globalization.CultureInfo.InvariantCulture), nYearId, iTransactionId);
                if (Convert.ToInt32(db.ExecuteScalar(Trans, CommandType.Text, strSQL)) == 0)
                {
                    // Adds up the testing and total-test headers that refer to any requisition of
                    // this line; UNION ALL keeps both counts even when they are equal, so the sum
                    // is their true total.
                    strSQL = string.Format(@"Select Sum(iCount) From
                                (
                                    Select Count(iReqHeaderId) iCount From tQC_TestingHeader_{0} where iReqHeaderId in (Select iReqHeaderId From tQC_RequisitionHeader_{1} where iTransactionId = {4})
                                    union All
                                    Select Count(iReqHeaderId) iCount From tQC_TotalTestHeader_{2} where iReqHeaderId in (Select iReqHeaderId From tQC_RequisitionHeader_{3} where iTransactionId = {4})
                                ) as QC", nYearId, nYearId, nYearId, nYearId, iTransactionId);
                    if (Convert.ToInt32(db.ExecuteScalar(Trans, CommandType.Text, strSQL)) > 0)
                    {
                        return MessagesFromQC.TestAlreadyPerformed;
                    }
                    else
                    {
                        // The new quantity overwrites the stored one on every requisition row of
                        // the line, again written with invariant formatting.
                        strSQL = string.Format("Update tQC_RequisitionHeader_{0} Set dQtyAvailable = {1} where iTransactionId = {2}", nYearId, dQtyAvailable.ToString(System.Globalization.CultureInfo.InvariantCulture), iTransactionId);
                        return Convert.ToInt32(db.ExecuteScalar(Trans, CommandType.Text, strSQL)) == 0 ? MessagesFromQC.UpdateQuantity : MessagesFromQC.UpdateQuantity;
                    }
                }
            }
            else
                return MessagesFromQC.RaiseQC;
            // Reached only when a requisition exists and its quantity already matches.
            return MessagesFromQC.NoChangesRequired;
        }

        /// <summary>
        /// Reads the tag preference for fixed assets (bFaTag true) or inventory (false) and returns
        /// it as ID, with the master view name in Name. The name is "v" plus the "m" + module + "_"
        /// + master text stored for that master type. ID stays 0 when the preference query fails or
        /// holds no positive value, and Name is then left unset.
        /// </summary>
        private IdNamePair GetFaInvTagId(Database objDB, bool bFaTag, int iCompId)
        {
            int faInvTag = -1; int prodInvTag = -1;
            string faInvField = string.Empty; string prodInvField = string.Empty;

            // A null database is resolved from the company id so the method can be called without
            // one.
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompId);
            IdNamePair objProdFaTag = new IdNamePair();
            objProdFaTag.ID = 0;
            int id = 0;
            int yearid = FConvert.GetYearId(iCompId);
            if (bFaTag)
            {
                if (faInvTag != -1)
                {
                    objProdFaTag.ID = faInvTag;
                    objProdFaTag.Name = faInvField;
                    return objProdFaTag;
                }

            }
            else
            {
                if (prodInvTag != -1)
                {
                    objProdFaTag.ID = prodInvTag;
                    objProdFaTag.Name = prodInvField;
                    return objProdFaTag;
                }

            }
            // Both tags live in preference category 0 and differ only by field id: 0 for the
            // fixed-asset tag, 1 for the inventory tag.
            string strSql = string.Format("select iValue from cCore_PreferenceVal{0} with (ReadUnCommitted) where iCategory = {1} and iFieldId = {2}",
              FConvert.GetSuffix(iCompId), 0,
              bFaTag ? 0 : 1);
            try
            {
                // The empty catch below swallows a failing query, leaving ID at 0 so the name
                // lookup is skipped.
                objProdFaTag.ID = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSql));
                id = objProdFaTag.ID;
                if (bFaTag)
                {
                    faInvTag = id;
                }
                else
                {
                    prodInvTag = id;
                }
            }
            catch { }
            if (id > 0)
            {
                // ExecuteScalar takes the first column of the first row, which is the built "m" +
                // module + "_" + master text; the "v" added next turns it into the view name.
                strSql = string.Format("SELECT 'm' + sModule + '_' + sMasterName, * FROM cCore_MasterDef with (ReadUnCommitted) where iMasterTypeId = {0}",
                    id);
                objProdFaTag.Name = "v" + Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strSql));
                if (bFaTag)
                {
                    faInvField = objProdFaTag.Name;
                }
                else
                {
                    prodInvField = objProdFaTag.Name;
                }

            }

            return objProdFaTag;
        }

    }

}
