/*
 * Defines three property bags built on user and menu identifiers, with no logic in any of them.
 * GSTMenus and ObsaRio each carry an iParentId beside their own id and a name. ClsUserRights
 * combines a user id, a menu id and a year id with a set of boolean switches and a day count.
 * Callers set and read every value. An unassigned int reads 0, a bool false and a string null.
 */
namespace TelbeDex
{
    public class GSTMenus
    {
        public int iParentId
        {
            get;
            set;
        }
        public int iMenuId
        {
            get;
            set;
        }
        public string sMenuName
        {
            get;
            set;

        }

        public GSTMenus() { }
    }
    public class ObsaRio
    {
        public int iParentId
        {
            get;
            set;
        }
        public int iUserId
        {
            get;
            set;
        }
        public string sUserName
        {
            get;
            set;
        }

        public ObsaRio() { }
    }
    /// <summary>
    /// A freshly built record has every switch off and both ids at 0, so a caller must fill
    /// iUserId, iMenuId and iYearid before the record identifies anything.
    /// </summary>
    public class ClsUserRights
    {
        public int iUserId
        {
            get;
            set;
        }
        public int iMenuId
        {
            get;
            set;
        }
        public bool bAccess
        {
            get;
            set;
        }
        public bool bAdd
        {
            get;
            set;
        }
        public bool bExcel
        {
            get;
            set;
        }
        public bool bCustomize
        {
            get;
            set;
        }
        public bool bSave
        {
            get;
            set;
        }
        public bool bNotify
        {
            get;
            set;
        }
        public bool bUpload
        {
            get;
            set;
        }
        public bool bFile
        {
            get;
            set;
        }
        public bool bAlerts
        {
            get;
            set;
        }
        public int iYearid
        {
            get;
            set;
        }
        public bool bSMS
        {
            get;
            set;
        }
        public bool bEmail
        {
            get;
            set;
        }
        public bool bDays
        {
            get;
            set;
        }
        /// <summary>
        /// Plain int beside bDays; nothing here links the two or limits the range, so a negative or
        /// zero count is accepted.
        /// </summary>
        public int iNoofDays
        {
            get;
            set;
        }

        public ClsUserRights() { }
    }

}
