using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// This is a data contract with no EnumMember marks. ByAll is 0 and the rest count up, so
    /// ByBarcode is 6.
    /// </summary>
    [DataContract(Name = "SearchType")]
	public enum SearchType
	{
		ByAll=0,
		ByCode,
		ByName,
		ByPhone,
        ByAlias,
        ByNone,
        ByBarcode
	}
}
