using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// This is a data contract whose members carry EnumMember marks. ByAll is 0 and the rest count up, so
    /// ByBarcode is 6.
    /// </summary>
    [DataContract(Name = "SearchType")]
	public enum SearchType
	{
		[EnumMember]
		ByAll=0,
		[EnumMember]
		ByCode,
		[EnumMember]
		ByName,
		[EnumMember]
		ByPhone,
        [EnumMember]
        ByAlias,
        [EnumMember]
        ByNone,
        [EnumMember]
        ByBarcode
	}
}
