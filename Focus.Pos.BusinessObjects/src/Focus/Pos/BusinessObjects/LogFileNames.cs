/*
 * Supplies log file names and date format strings. Each name property builds a fresh name on every
 * read from a fixed prefix, the current local time and a .txt extension. The time is formatted
 * with DateFormat, giving one file per hour, or with DateFormatMinutes, giving one file per
 * minute.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    public static class LogFileNames
    {
        public const string WritePosLog22 = "WritePosLog22";
        public const string WritePosLog27 = "WritePosLog27";

        /// <summary>
        /// HH is the 24-hour clock. At 14:05 local time, DateFormat yields the date digits followed
        /// by " 14", and DateFormatMinutes adds " 05" after that.
        /// </summary>
        public const string DateFormat = "yyyyMMdd HH";
        public const string DateFormatMinutes = "yyyyMMdd HH mm";
        /// <summary>
        /// MMM takes the current culture's abbreviated month name, so this text varies with the
        /// machine's culture.
        /// </summary>
        public const string DateFormatInLog = "dd-MMM-yyyy HH:mm:ss";

        public static string PosErrorLog
        {
            get
            {
                // DateTime.Now is read on each get, so two reads on either side of an hour
                // boundary give different names. Read the name once when related entries must
                // share a file.
                return string.Format("POSInfoOrErrorLog{0}.txt", DateTime.Now.ToString(DateFormat));
            }
        }

        public static string PosQueryLog
        {
            get
            {
                return string.Format("POSInfoOrQueryLog{0}.txt", DateTime.Now.ToString(DateFormatMinutes));
            }
        }

        public static string RMSPrintLog
        {
            get
            {
                return string.Format("RMSPrintLog{0}.txt", DateTime.Now.ToString(DateFormatMinutes));
            }
        }

        public static string RmsPrintingInputLog
        {
            get
            {
                return string.Format("RmsPrintingInputLog{0}.txt", DateTime.Now.ToString(DateFormatMinutes));
            }
        }

        public static string DayInEndLog
        {
            get
            {
                return string.Format("POSInfoDayInEnd{0}.txt", DateTime.Now.ToString(DateFormat));
            }
        }

        public static string DetailedStepLog
        {
            get
            {
                return string.Format("POSInfoDetailedStepLog{0}.txt", DateTime.Now.ToString(DateFormatMinutes));
            }
        }
        public static string ItemQueryAndResponseLog
        {
            get
            {
                return string.Format("POSInfoItemQueryAndResponseLog{0}.txt", DateTime.Now.ToString(DateFormatMinutes));
            }
        }


        public static string EwardsLog
        {
            get
            {
                return string.Format("EwardsIntegration{0}.txt", DateTime.Now.ToString(DateFormat));
            }
        }
        public static string ZitharaLog
        {
            get
            {
                return string.Format("ZitharaIntegration{0}.txt", DateTime.Now.ToString(DateFormat));
            }
        }
        public static string EwardsLog_SalesReturn
        {
            get
            {
                return string.Format("EwardsSalesReturn{0}.txt", DateTime.Now.ToString(DateFormat));
            }
        }
    }
}
