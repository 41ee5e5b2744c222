/*
 * Lists the comparisons a filter can apply, each with a readable label in its Description
 * attribute.
 */
using System.ComponentModel;

namespace FControls
{
	public enum FilterOperator
	{
		/// <summary>
		/// Members count up from 0 at Equalto, so Contains has the value 10.
		/// </summary>
		[Description("Equal to")]
		Equalto,
		[Description("Not Equal to")]
		NotEqualto,
		[Description("Less than")]
		Lessthan,
		[Description("Greater than")]
		Greaterthan,
		[Description("Less than or equal to")]
		Lessthanorequalto,
		[Description("Greater than or equal to")]
		Greaterthanorequalto,
		[Description("Is Blank")]
		IsBlank,
		[Description("Is Not Blank")]
		IsNotBlank,
		[Description("Begin With")]
		BeginWith,
		[Description("Does Not Begin With")]
		DoesNotBeginWith,
		[Description("Contains")]
		Contains
	}
}
