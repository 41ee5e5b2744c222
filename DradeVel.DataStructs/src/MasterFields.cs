/*
 * Country records with name, code and ISO alpha-2 code, grouped by FCountryISO into create, update
 * and full lists; MasterFldsCreation is ClsMasterFieldsCreation's flat counterpart, holding
 * MasterFlds.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    public class ISOAlpha2
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string ISOAlpha2Code { get; set; }
    }

    public  class FCountryISO
    {
        /// <summary>
        /// All three lists are null until assigned.
        /// </summary>
        public List<ISOAlpha2> Create { get; set; }
        public List<ISOAlpha2> UpdateISOAlpha2 { get; set; }
        public List<ISOAlpha2> AllCountries { get; set; }
    }

    public class MasterFldsCreation
    {
        public int iMasterTypeId { get; set; }
        public string sMasterName { get; set; }
        public string sTabCaption { get; set; }
        public List<MasterFlds> MasterFlds { get; set; }
    }
}
