/*
 * Pairs a ribbon group ID with the array of RibbonData entries for that group.
 */
using Focus.Common.DataStructs;

namespace FControls
{
	public class RibbonGroupData
	{

		public int iGroupID;
		public RibbonData[] objData;
	}
}
