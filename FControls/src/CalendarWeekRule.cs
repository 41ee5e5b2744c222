/*
 * Serializable, COM-visible rules for a calendar's first week, numbered 0 to 2.
 */
using System;
using System.Runtime.InteropServices;

namespace FControls
{
	[Serializable, ComVisible(true)]
	public enum CalendarWeekRule
	{
		FirstDay,
		FirstFullWeek,
		FirstFourDayWeek,
	}
}
