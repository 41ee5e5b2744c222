/*
 * Holds one screen field of a transaction: its id, column mapping, name, the value as entered and
 * the converted value. It has plain get/set properties and no logic.
 */
using System;

namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ScreenData
    {
		// Private member variables
		private int				m_iFieldId;		//FieldID in ExchDetails
		private short			m_iColMap;		// ColMap
		private string			m_strFieldName;	// Field Name
		private decimal			m_dInput;		// Value Entered in TC
		private decimal			m_dVal;			// Converted Value


		// Properties
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int				FieldId
		{
			get
			{
				return this.m_iFieldId;
			}
			set
			{
				this.m_iFieldId = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public short			ColMap
		{
			get
			{
				return this.m_iColMap;
			}
			set
			{
				this.m_iColMap = value;
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal			Input
		{
			get
			{
				return this.m_dInput;
			}
			set
			{
				this.m_dInput = value;
			}
		}
		/// <summary>
		/// Nothing here derives Value from Input; whoever fills the object must set both and keep
		/// them consistent.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal			Value
		{
			get
			{
				return this.m_dVal;
			}
			set
			{
				this.m_dVal = value;
			}
		}
		/// <summary>
		/// Unlike BatchData.BatchNo, a null name is returned as is.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string			FieldName
		{
			get
			{
				return this.m_strFieldName;
			}
			set
			{
				this.m_strFieldName = value;
			}
		}

		// Constructor
		public ScreenData()
		{

		}
    }
}
