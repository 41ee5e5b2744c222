/*
 * Packs nineteen yes/no markers for a transaction body row into one unsigned 32-bit field, with
 * each bool property owning one bit from 0x1 up to 0x40000. Getters test their bit, and setters
 * set or clear only that bit, so properties can be assigned in any order without disturbing one
 * another. The mask field is not a data member. A data-contract round trip therefore carries each
 * flag as its own bool and rebuilds the mask through the setters. The copy constructor transfers
 * flags one property at a time.
 */
using System;
using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// The mask starts at zero, so a new object, or a deserialised one before its setters run, has
    /// every flag false.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class BodyFlags
    {
		// Private member variables
		private uint				m_iFlag;	// Flags


		// Constructors
		public BodyFlags()
		{

		}

		/// <summary>
		/// Copies fourteen flags property by property. SuspendReservation, FooterRow, PDCConverted,
		/// UpdateFA and ScreenValueInBase are not among them and stay false in the new object. A
		/// null obj2 raises NullReferenceException on the first read.
		/// </summary>
		public BodyFlags(BodyFlags obj2)
		{
			this.SuspendFA			= obj2.SuspendFA;
			this.SuspendInv			= obj2.SuspendInv;
			this.SuspendBase		= obj2.SuspendBase;
			this.SuspendLink		= obj2.SuspendLink;
			this.Void				= obj2.Void;
			this.ForexFlux			= obj2.ForexFlux;
			this.BRS				= obj2.BRS;
			this.PDC				= obj2.PDC;
			this.TransferToPnL		= obj2.TransferToPnL;
			this.InternalIIDST		= obj2.InternalIIDST;
			this.FreeQty			= obj2.FreeQty;
			this.PDCDisc			= obj2.PDCDisc;
			this.ConfirmBins		= obj2.ConfirmBins;
			this.SuspendRef			= obj2.SuspendRef;
		}


		// properties exposing all the flags
		// available in the structure to client code
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SuspendFA
		{
			// Masks out bit 0 and reports whether it is set; every getter below follows this
			// pattern with its own mask. For example, a mask of 0x12 reads SuspendFA as false and
			// SuspendInv as true.
			get
			{
				if((this.m_iFlag & 0x00000001u) != 0)
					return true;
				else
					return false;
			}
			// Setting true ORs the bit in, and setting false ANDs with its complement, so only
			// this bit changes. With the mask at 0x12, setting SuspendFA true gives 0x13, and
			// setting it false again returns 0x12. Repeating either assignment changes nothing.
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000001u;
				else
					this.m_iFlag &= ~(0x00000001u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SuspendInv
		{
			get
			{
				if((this.m_iFlag & 0x00000002u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000002u;
				else
					this.m_iFlag &= ~(0x00000002u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SuspendBase
		{
			get
			{
				if((this.m_iFlag & 0x00000004u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000004u;
				else
					this.m_iFlag &= ~(0x00000004u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SuspendLink
		{
			get
			{
				if((this.m_iFlag & 0x00000008u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000008u;
				else
					this.m_iFlag &= ~(0x00000008u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Void
		{
			get
			{
				if((this.m_iFlag & 0x00000010u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000010u;
				else
					this.m_iFlag &= ~(0x00000010u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					ForexFlux
		{
			get
			{
				if((this.m_iFlag & 0x00000020u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000020u;
				else
					this.m_iFlag &= ~(0x00000020u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					BRS
		{
			get
			{
				if((this.m_iFlag & 0x00000040u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000040u;
				else
					this.m_iFlag &= ~(0x00000040u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					PDC
		{
			get
			{
				if((this.m_iFlag & 0x00000080u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000080u;
				else
					this.m_iFlag &= ~(0x00000080u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					TransferToPnL
		{
			get
			{
				if((this.m_iFlag & 0x00000100u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000100u;
				else
					this.m_iFlag &= ~(0x00000100u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					InternalIIDST
		{
			get
			{
				if((this.m_iFlag & 0x00000200u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000200u;
				else
					this.m_iFlag &= ~(0x00000200u);
			}
		}
		/// <summary>
		/// Holds bit 0x400, ahead of FreeQty and PDCDisc, although the copy constructor assigns it
		/// after them. That order has no effect because each assignment touches a separate bit.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					ConfirmBins
		{
			get
			{
				if((this.m_iFlag & 0x00000400u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000400u;
				else
					this.m_iFlag &= ~(0x00000400u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					FreeQty
		{
			get
			{
				if((this.m_iFlag & 0x00000800u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00000800u;
				else
					this.m_iFlag &= ~(0x00000800u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					PDCDisc
		{
			get
			{
				if((this.m_iFlag & 0x00001000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00001000u;
				else
					this.m_iFlag &= ~(0x00001000u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SuspendRef
		{
			get
			{
				if((this.m_iFlag & 0x00002000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00002000u;
				else
					this.m_iFlag &= ~(0x00002000u);
			}
		}
		/// <summary>
		/// This flag and the four after it, bits 0x4000 through 0x40000, are the ones the copy
		/// constructor skips.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SuspendReservation
		{
			get
			{
				if((this.m_iFlag & 0x00004000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00004000u;
				else
					this.m_iFlag &= ~(0x00004000u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					FooterRow
		{
			get
			{
				if((this.m_iFlag & 0x00008000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00008000u;
				else
					this.m_iFlag &= ~(0x00008000u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					PDCConverted
		{
			get
			{
				if((this.m_iFlag & 0x00010000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00010000u;
				else
					this.m_iFlag &= ~(0x00010000u);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					UpdateFA
		{
			get
			{
				if((this.m_iFlag & 0x00020000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00020000u;
				else
					this.m_iFlag &= ~(0x00020000u);
			}
		}

		/// <summary>
		/// Highest bit in use, 0x40000. No property sets or reads anything above it, so the uint
		/// leaves thirteen bits free for new flags.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					ScreenValueInBase
		{
			get
			{
				if((this.m_iFlag & 0x00040000u) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x00040000u;
				else
					this.m_iFlag &= ~(0x00040000u);
			}
		}

    }
}
