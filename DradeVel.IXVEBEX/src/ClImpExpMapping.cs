/*
 * Holds iMapid plus mapper type and master transaction values, each stored as an int and a string.
 */
using System.Web;

namespace DradeVel.IXVEBEX
{
    public class ClImpExpMapping
    {       
        public int iMapid { get; set; }
        public int iMapperType { get; set; }
        public string sMapperType { get; set; }       

        public int iMasterTransId { get; set; }
        public string sMasterTransName { get; set; }
    }
}
