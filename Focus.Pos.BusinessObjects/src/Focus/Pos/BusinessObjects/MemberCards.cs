using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region Member Cards
    /// <summary>
    /// One card issued to a member; CardNumber is unsigned 64-bit, so numbers up to about 1.8e19
    /// fit, but negative values cannot.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MemberCards
    {
        /// <summary>
        /// Id of the Card
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _id;
        /// <summary>
        /// Member id of the card
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _memberid;
        /// <summary>
        /// Card Type of the member
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cardtype;
        /// <summary>
        /// Name of the card.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _cardyypename;
        /// <summary>
        /// Card No.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UInt64 _cardno;
        /// <summary>
        /// Issue Date.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _issuedateint;
        /// <summary>
        /// Expiry Date
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _expirydateint;
        /// <summary>
        /// Active
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _active;

        /// <summary>
        /// Comma- or otherwise-joined ids are held as one string; parsing rules are left to the
        /// caller.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _deletedcardids;

        /// <summary>
        /// Gets or Set the Value of Card ID
        /// </summary>
        [DataMember]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or Set the the Value of Member ID
        /// </summary>
        [DataMember]
        public int MemberId
        {
            get { return _memberid; }
            set { _memberid = value; }
        }

        /// <summary>
        /// Gets or Set the Value of Card Type.
        /// </summary>
        [DataMember]
        public int CardType
        {
            get { return _cardtype; }
            set { _cardtype = value; }
        }

        /// <summary>
        /// Gets or Set the Value of Card Number.
        /// </summary>
        [DataMember]
        public UInt64 CardNumber
        {
            // UInt64 cannot hold leading zeros, so a card printed as 00123 round-trips as 123.
            get { return _cardno; }
            set { _cardno = value; }
        }

        /// <summary>
        /// Gets or Set the Value of Issue Date.
        /// </summary>
        [DataMember]
        public int IssueDateInt
        {
            get { return _issuedateint; }
            set { _issuedateint = value; }
        }

        /// <summary>
        /// Gets or Set the Value of Expiry Date.
        /// </summary>
        [DataMember]
        public int ExpiryDateInt
        {
            // Stored as int like IssueDateInt; no check here that expiry is after issue.
            get { return _expirydateint; }
            set { _expirydateint = value; }
        }

        /// <summary>
        /// Gets or Set the Value of Card Type Name.
        /// </summary>
        [DataMember]
        public string CardTypeName
        {
            get { return _cardyypename; }
            set { _cardyypename = value; }
        }
        /// <summary>
        /// Gets or Set the Value of Active
        /// </summary>
        [DataMember]
        public bool Active
        {
            // Only this flag marks a card as usable; MemberRecord.ActiveFlag is separate and not
            // tied to it.
            get { return _active; }
            set { _active = value; }
        }

        [DataMember]
        public string DeletedCardIDs
        {
            get { return _deletedcardids; }
            set { _deletedcardids = value; }
        }
    }
    #endregion
}
