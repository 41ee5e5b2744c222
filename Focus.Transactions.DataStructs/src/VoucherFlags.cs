/*
 * Packs forty-three voucher-level yes/no markers into one signed 64-bit field, each bool property
 * owning one bit from 0x1 (UpdateInv) up to 0x40000000000 (WriteLocked). Getters test their bit,
 * and setters OR it in or AND it out. The only coupling between flags is FromTrigger, whose setter
 * also clears the FromWeb bit. The copy constructor duplicates the whole mask at once. A
 * data-contract round trip carries the flags as separate bools, because the mask field is not a
 * data member, and rebuilds the mask through the setters.
 */
using System;
using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Every flag is false after construction because the mask starts at 0. A member missing from a
    /// deserialised data-contract stream also leaves its bit at 0, since no constructor runs and
    /// the field starts zeroed.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class VoucherFlags
    {
		// Private member variables
		private long				m_iFlag;	// Flags


		// Constructors
		public VoucherFlags()
		{

		}

		/// <summary>
		/// Copies the raw mask in one assignment, so all forty-three flags and any other bits of
		/// obj carry over. BodyFlags differs: its copy constructor goes flag by flag. A null obj
		/// raises NullReferenceException.
		/// </summary>
		public VoucherFlags(VoucherFlags obj)
		{
			this.m_iFlag				= 	obj.m_iFlag;
		}

		// properties exposing all the flags
		// available in the structure to client code
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					UpdateInv
		{
			get
			{
				// The test is "> 0" on a signed long, which works because every mask in this class
				// lies below bit 63. A flag placed on the sign bit would give a negative masked
				// value and read as false.
				if((this.m_iFlag & 0x0000000000000001L) > 0)
					return true;
				else
					return false;
			}
			// The L suffix keeps each mask a long, so ~mask clears only its own bit. With the mask
			// at 0x81 (UpdateInv and Approved), setting UpdateInv false gives 0x80.
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000001L;
				else
					this.m_iFlag &= (~0x0000000000000001L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					UpdateFA
		{
			get
			{
				// A separate bit from BodyFlags.UpdateFA; the two masks share no storage and
				// nothing here keeps them in step.
				if((this.m_iFlag & 0x0000000000000002L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000002L;
				else
					this.m_iFlag &= (~0x0000000000000002L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CantEdit
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000004L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000004L;
				else
					this.m_iFlag &= (~0x0000000000000004L);
			}
		}
		/// <summary>
		/// Editing and CantEdit (0x4) are separate bits with no rule between them here, so both can
		/// be true at once.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Editing
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000008L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000008L;
				else
					this.m_iFlag &= (~0x0000000000000008L);
			}
		}
		/// <summary>
		/// Cleared when FromTrigger is set true. Setting FromWeb true does not clear FromTrigger,
		/// so both can be on if FromWeb is assigned last.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					FromWeb
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000010L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000010L;
				else
					this.m_iFlag &= (~0x0000000000000010L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Suspended
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000020L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000020L;
				else
					this.m_iFlag &= (~0x0000000000000020L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Internal
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000040L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000040L;
				else
					this.m_iFlag &= (~0x0000000000000040L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Approved
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000080L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000080L;
				else
					this.m_iFlag &= (~0x0000000000000080L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					PrintAfterSave
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000100L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000100L;
				else
					this.m_iFlag &= (~0x0000000000000100L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					UnsaveInv
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000200L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000200L;
				else
					this.m_iFlag &= (~0x0000000000000200L);
			}
		}
		/// <summary>
		/// Independent of CheckCreditLimit (0x20000); nothing here sets one from the other.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					RequestCrLimit
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000400L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000400L;
				else
					this.m_iFlag &= (~0x0000000000000400L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					SaveInThread
		{
			get
			{
				if((this.m_iFlag & 0x0000000000000800L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000000800L;
				else
					this.m_iFlag &= (~0x0000000000000800L);
			}
		}
		/// <summary>
		/// TDSCertPrepared and TDSPaid (0x2000) are stored independently; setting one does not
		/// imply or clear the other.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					TDSCertPrepared
		{
			get
			{
				if((this.m_iFlag & 0x0000000000001000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000001000L;
				else
					this.m_iFlag &= (~0x0000000000001000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					TDSPaid
		{
			get
			{
				if((this.m_iFlag & 0x0000000000002000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000002000L;
				else
					this.m_iFlag &= (~0x0000000000002000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					PostCashEntry
		{
			get
			{
				if((this.m_iFlag & 0x0000000000004000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000004000L;
				else
					this.m_iFlag &= (~0x0000000000004000L);
			}
		}
		/// <summary>
		/// Bit 15. Under DataContractSerializer's default alphabetical member order, this property
		/// is read before FromWeb. A deserialised object therefore gets FromWeb from the stream
		/// rather than from this setter's side effect.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					FromTrigger
		{
			get
			{
				if((this.m_iFlag & 0x0000000000008000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
				{
					this.m_iFlag |= 0x0000000000008000L;
					// Setting FromTrigger also drops FromWeb. From a mask of 0x18 (FromWeb and
					// Editing), the result is 0x8008. Setting FromTrigger false does not bring
					// FromWeb back.
					this.m_iFlag &= ~0x0000000000000010L;
				}
				else
					this.m_iFlag &= (~0x0000000000008000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CheckNegativeCash
		{
			get
			{
				if((this.m_iFlag & 0x0000000000010000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000010000L;
				else
					this.m_iFlag &= (~0x0000000000010000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CheckCreditLimit
		{
			get
			{
				if((this.m_iFlag & 0x0000000000020000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000020000L;
				else
					this.m_iFlag &= (~0x0000000000020000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CheckOverdueBills
		{
			get
			{
				if((this.m_iFlag & 0x0000000000040000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000040000L;
				else
					this.m_iFlag &= (~0x0000000000040000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CheckNegativeStock
		{
			get
			{
				if((this.m_iFlag & 0x0000000000080000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000080000L;
				else
					this.m_iFlag &= (~0x0000000000080000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CheckNegativeBudget
		{
			get
			{
				if((this.m_iFlag & 0x0000000000100000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000100000L;
				else
					this.m_iFlag &= (~0x0000000000100000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					PostingFromUI
		{
			get
			{
				if((this.m_iFlag & 0x0000000000200000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000200000L;
				else
					this.m_iFlag &= (~0x0000000000200000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CheckReorderLevel
		{
			get
			{
				if((this.m_iFlag & 0x0000000000400000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000400000L;
				else
					this.m_iFlag &= (~0x0000000000400000L);
			}
		}
		/// <summary>
		/// Bit 23. Cancelled, Suspended (0x20) and Draft (0x2000000000) are separate bits, so any
		/// combination of them can be stored.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Cancelled
		{
			get
			{
				if((this.m_iFlag & 0x0000000000800000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000000800000L;
				else
					this.m_iFlag &= (~0x0000000000800000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					AuthByHigherUps
		{
			get
			{
				if((this.m_iFlag & 0x0000000001000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000001000000L;
				else
					this.m_iFlag &= (~0x0000000001000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					CantPrint
		{
			get
			{
				if((this.m_iFlag & 0x0000000002000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000002000000L;
				else
					this.m_iFlag &= (~0x0000000002000000L);
			}
		}
		/// <summary>
		/// A single bit like the rest, 0x4000000 (bit 26); it holds no number.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Version
		{
			get
			{
				if((this.m_iFlag & 0x0000000004000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000004000000L;
				else
					this.m_iFlag &= (~0x0000000004000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					FromUI
		{
			get
			{
				if((this.m_iFlag & 0x0000000008000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000008000000L;
				else
					this.m_iFlag &= (~0x0000000008000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					NoLinkCheck
		{
			get
			{
				if((this.m_iFlag & 0x0000000010000000L) > 0)
					return true;
				else
					return false;
			}
			// One of four No...Check bits (0x10000000, 0x20000000, 0x4000000000, 0x20000000000)
			// that are set and cleared independently; none implies another.
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000010000000L;
				else
					this.m_iFlag &= (~0x0000000010000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					NoBatchCheck
		{
			get
			{
				if((this.m_iFlag & 0x0000000020000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000020000000L;
				else
					this.m_iFlag &= (~0x0000000020000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					FromPDC
		{
			get
			{
				if((this.m_iFlag & 0x0000000040000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000040000000L;
				else
					this.m_iFlag &= (~0x0000000040000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					AlreadyLoaded
		{
			get
			{
				if((this.m_iFlag & 0x0000000080000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				// 0x80000000L is bit 31 as the positive long 2147483648, and its complement is
				// 0xFFFFFFFF7FFFFFFF. Clearing AlreadyLoaded therefore keeps bits 32 and above,
				// such as WMSAllocated and Amended.
				if(value == true)
					this.m_iFlag |= 0x0000000080000000L;
				else
					this.m_iFlag &= (~0x0000000080000000L);
			}
		}
		/// <summary>
		/// Bit 32. This flag and the ten after it need the 64-bit field, since a 32-bit mask could
		/// not hold them.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					WMSAllocated
		{
			get
			{
				if((this.m_iFlag & 0x0000000100000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000100000000L;
				else
					this.m_iFlag &= (~0x0000000100000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Amended
		{
			get
			{
				if((this.m_iFlag & 0x0000000200000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000200000000L;
				else
					this.m_iFlag &= (~0x0000000200000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					DontAdjustBills
		{
			get
			{
				if((this.m_iFlag & 0x0000000400000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000400000000L;
				else
					this.m_iFlag &= (~0x0000000400000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					ChequeReturn
		{
			get
			{
				if((this.m_iFlag & 0x0000000800000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000000800000000L;
				else
					this.m_iFlag &= (~0x0000000800000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					TriggerRaised
		{
			get
			{
				if((this.m_iFlag & 0x0000001000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000001000000000L;
				else
					this.m_iFlag &= (~0x0000001000000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					Draft
		{
			get
			{
				if((this.m_iFlag & 0x0000002000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000002000000000L;
				else
					this.m_iFlag &= (~0x0000002000000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					NoBinCheck
		{
			get
			{
				if((this.m_iFlag & 0x0000004000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000004000000000L;
				else
					this.m_iFlag &= (~0x0000004000000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					DontCheckProdQty
		{
			get
			{
				if((this.m_iFlag & 0x0000008000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000008000000000L;
				else
					this.m_iFlag &= (~0x0000008000000000L);
			}
		}
		/// <summary>
		/// Independent of AuthByHigherUps (0x1000000); this class does not stop both being set.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					RejByHigherUps
		{
			get
			{
				if((this.m_iFlag & 0x0000010000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000010000000000L;
				else
					this.m_iFlag &= (~0x0000010000000000L);
			}
		}
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					NoBarcodeCheck
		{
			get
			{
				if((this.m_iFlag & 0x0000020000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000020000000000L;
				else
					this.m_iFlag &= (~0x0000020000000000L);
			}
		}
		/// <summary>
		/// Highest bit in use, bit 42 (0x40000000000). Bits 43 to 62 remain free for new flags; bit
		/// 63 is excluded for the reason given at the UpdateInv getter.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool					WriteLocked
		{
			get
			{
				if((this.m_iFlag & 0x0000040000000000L) > 0)
					return true;
				else
					return false;
			}
			set
			{
				if(value == true)
					this.m_iFlag |= 0x0000040000000000L;
				else
					this.m_iFlag &= (~0x0000040000000000L);
			}
		}

    }
}
