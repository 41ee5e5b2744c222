/*
 * Cash screens: CashIn is 1, CashOut 2 and CashCollection 3; 0 is unnamed.
 */
using 

System;

namespace Focus.Pos.BusinessObjects
{
	public enum ScreenId
	{
		CashIn=1,
		CashOut=2,
		CashCollection=3
	}
}
