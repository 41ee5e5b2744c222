/*
 * Event data naming one master record by type id, record id and name; every value comes from the
 * constructor and can be changed afterwards through its property.
 */
using System;

namespace FControls
{
    public class MasterEditEventArgs : EventArgs
    {
        private int iMasterTypeId = -1;
        private int iMasterId = -1;
        private string m_strName=string.Empty;

        /// <summary>
        /// strName defaults to an empty string when omitted.
        /// </summary>
        public MasterEditEventArgs(System.Int32 iMasterTypeId, System.Int32 iMasterId, string strName="")
        {
            this.iMasterTypeId = iMasterTypeId;
            this.iMasterId = iMasterId;
            m_strName = strName;
        }

        public Int32 MasterTypeId
        {
            get{return iMasterTypeId;}
            set{iMasterTypeId=value;}
        }

        public Int32 MasterId 
        {
            get { return iMasterId; }
            set { iMasterId = value; }
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
    }
}
