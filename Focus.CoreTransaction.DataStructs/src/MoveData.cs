using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The stock rows a move can take (clsAssignedUsers.LoadMoveDetails): the rows as arrays of
    /// values and, on the first one, the grid's columns.
    /// </summary>
    [Serializable, DataContract]
    public class MoveData
    {
        [DataMember]
        public object[][] DataArray { get; set; }

        [DataMember]
        public List<GridCustomization> lstTreeCustomization { get; set; }
    }
}
