using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class MasterStruct
    {
        public string TableName { get; set; }

        public string FieldName { get; set; }

        public string FieldCaption { get; set; }

        public string DefaultValue { get; set; }

        public short DataTypeId { get; set; }

        public short DisplayControlId { get; set; }

        public int LinkMasterId { get; set; }
    }
}
