/*
 * Kinds of form table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    public enum FormTableType
    {
        MainTableData = 0,
        MultiRowData = 1,
        MultiColumnData = 2,
        /// <summary>
        /// Header, Body and Footer reuse the values 0, 1 and 2, so Enum.ToString on such a value
        /// may return either name.
        /// </summary>
        Header = MainTableData,
        Body = MultiRowData,
        Footer = MultiColumnData,
    }
}
