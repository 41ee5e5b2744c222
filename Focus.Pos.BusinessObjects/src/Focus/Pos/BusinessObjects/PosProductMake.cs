/*
 * How a product is made up, in a data contract, from Product at 0 to DynamicSet at 4; Modifier is
 * pinned to 6, so 5 is unused.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract(Name = "PosProductMake")]
	public enum PosProductMake
	{
		[EnumMember]
		Product,
		[EnumMember]
		Set,
		[EnumMember]
		Kit,
		[EnumMember]
		Combo,
		[EnumMember]
		DynamicSet,
		[EnumMember]
		Modifier = 6
	}
}
