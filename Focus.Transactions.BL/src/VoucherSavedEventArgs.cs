/*
 * Carries a saved Transaction and its VoucherPostStatus to event handlers. The constructor stores
 * both, and the two properties read or replace them.
 */
using System;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
namespace Focus.Transactions.BL
{
	public class VoucherSavedEventArgs : EventArgs
	{
		// Variable declaration......
		Transaction m_objTrans = null;
		VoucherPostStatus m_objStat;
		
		#region Constructors.
		public VoucherSavedEventArgs(Transaction objTrans,VoucherPostStatus objStat)
			{
			m_objTrans = objTrans;
			m_objStat = objStat;
			}
		#endregion

		#region Public Functions
			/// <summary>
			/// Because it is settable, a change made by one handler is seen by later handlers that
			/// get the same args object.
			/// </summary>
			public Transaction Trans
				{
				get
					{
					return m_objTrans;
					}
				set
					{
					m_objTrans = value;
					}
				}
			public VoucherPostStatus PostStatus
				{
				get
					{
					return m_objStat;
					}
				set
					{
					m_objStat = value;
					}
				}
			#endregion
		}
}
