using System.Collections.Generic;
using System.Data;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// The rows of a table as T (GSTR2AW.cs reads its queries' tables so), through BL_General's mapping.
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            return objBLGen.ConvertToList<T>(dt);
        }
    }
}
