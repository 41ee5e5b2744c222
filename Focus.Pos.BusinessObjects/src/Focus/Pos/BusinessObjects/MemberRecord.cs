/*
 * Carries one loyalty member as a single flat data contract. It holds identity and contact
 * details, display strings that sit beside their numeric ids, point and redemption figures, card
 * data, expiry flags, primary-member links and wallet settings. Every member is an auto-property
 * with no logic, so every rule about these values lives in the code that fills or reads the
 * record. Value-typed members default to zero or false. Reference-typed ones, including the lists
 * and arrays, stay null until they are assigned or deserialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class MemberRecord
    {
        #region Common Fields
        /// <summary>
        /// IsSelected and ItemKOTStatus are data members like the rest, so a state set on one side
        /// travels with the record to the receiver.
        /// </summary>
        [DataMember]
        public bool IsSelected { get; set; }

        [DataMember]
        public int ItemKOTStatus { get; set; }
        #region CompleteMemberRecord
        [DataMember]
        public int ID { get; set; }

        /// <summary>
        /// MemberTypeId, TitleID and GenderID are numeric ids, while MemberType, Title and Gender
        /// further down are separate strings. Setting one of a pair never updates the other.
        /// </summary>
        [DataMember]
        public int MemberTypeId { get; set; }

        /// <summary>
        /// ActiveFlag is a bool and IsActive is a string. The two are independent and can disagree.
        /// </summary>
        [DataMember]
        public bool ActiveFlag { get; set; }

        [DataMember]
        public short TitleID { get; set; }

        [DataMember]
        public string MemberCode { get; set; }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string MiddleName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public short GenderID { get; set; }

        [DataMember]
        public string Address1 { get; set; }

        [DataMember]
        public string Address2 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public string ZipCode { get; set; }

        [DataMember]
        public string PhoneRes { get; set; }

        [DataMember]
        public string PhoneOff { get; set; }

        [DataMember]
        public string Mobile { get; set; }

        [DataMember]
        public string Telephone { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Fax { get; set; }

        /// <summary>
        /// PointAccumulate, AvaliablePoints and PointsAccumulateOnBill are double, while
        /// MinPointsRequiredToRedem is decimal, so comparing them needs a conversion. The double
        /// values can carry binary rounding; for example, 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        [DataMember]
        public double PointAccumulate { get; set; }

        [DataMember]
        public bool Delivery { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public decimal DistanceFromOutlet { get; set; }

        [DataMember]
        public bool Blocked { get; set; }

        [DataMember]
        public string Reason { get; set; }
        /// <summary>
	    /// Favorite Brand
	    /// </summary>
	    [DataMember]
        public string FavBrand { get; set; }

        /// <summary>
	    /// Profession
	    /// </summary>
	    [DataMember]
        public string Profession { get; set; }

        /// <summary>
	    /// Date of birth
	    /// </summary>
        [DataMember]
        public int DateOfBirthInt { get; set; }

        /// <summary>
	    /// Image
	    /// </summary>
        [DataMember]
        public byte[] MemberImage { get; set; }
        /// <summary>
	    /// Contact Way
	    /// </summary>
        [DataMember]
        public short ContactWay { get; set; }
        /// <summary>
	    /// Member card details
	    /// </summary>
        [DataMember]
        public MemberCards[] MemberCardsRecord { get; set; }
        /// <summary>
        /// Member Name
        /// </summary>
        [DataMember]
        public string MemberName { get; set; }
        /// <summary>
        /// Member Type Name
        /// </summary>
        [DataMember]
        public string MemberType { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        [DataMember]
        public string IsActive { get; set; }
        /// <summary>
        /// Title
        /// </summary>
        [DataMember]
        public string Title { get; set; }
        /// <summary>
        /// Gender
        /// </summary>
        [DataMember]
        public string Gender { get; set; }

        /// <summary>
        /// CreatedDateLong is a long while DateOfBirthInt, LastPurchaseDate and AnniversaryDate are
        /// int, so values cannot move between them without a conversion.
        /// </summary>
        [DataMember]
        public long CreatedDateLong { get; set; }

        /// <summary>
        /// Member expiry in month
        /// </summary>
        [DataMember]
        public int MemberTypeExpiryInMonth { get; set; }

        [DataMember]
        public decimal MinPointsRequiredToRedem { get; set; }

        [DataMember]
        public int CreditSaleAccountId { get; set; }
        /// <summary>
        /// End Date
        /// </summary>
        [DataMember]
        public string MemberExpiry { get; set; }

        /// <summary>
        /// A nullable bool has a third state, null, that is distinct from false. Check HasValue
        /// before reading Value, because reading Value on null throws InvalidOperationException.
        /// </summary>
        [DataMember]
        public Nullable<bool> IsMemberExpiry { get; set; }

        [DataMember]
        public Nullable<bool> IsLastTransactionDateCross { get; set; }

        [DataMember]
        public int PointsExpiryInDays { get; set; }

        [DataMember]
        public double PointRedemptionValue { get; set; }
        /// <summary>
        /// Full Address
        /// </summary>
        [DataMember]
        public string FullAddress { get; set; }
        #endregion

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public double AvaliablePoints { get; set; }

        [DataMember]
        public bool IsFirstTransaction { get; set; }

        [DataMember]
        public double PointsAccumulateOnBill { get; set; }
        #region check membership definition Id || check points exist or not
        [DataMember]
        public int ActiveMemberPointDefinitionId { get; set; }

        [DataMember]
        public int NearestOutlet { get; set; }

        /// <summary>
        /// CardNumber is a string here, while MemberCards.CardNumber is UInt64. Moving a value
        /// between them needs parsing or formatting, and a non-numeric or over-large string will
        /// not fit the UInt64.
        /// </summary>
        [DataMember]
        public string CardNumber { get; set; }

        [DataMember]
        public bool PointsDefinitionExist { get; set; }

        [DataMember]
        public bool PointsDefinitionExistValue { get; set; }
        #endregion

        #region To skip some fileds after doing return function [Loyalty Point]

        /// <summary>
        /// This list stays null until assigned, so readers must allow for a null list as well as an
        /// empty one; the same holds for CriteriaDefinitionList.
        /// </summary>
        [DataMember]
        public List<int> MemberTypeExemptFields { get; set; }
        #endregion

        #region New code for add on points , opeing balance[Rev#858]
        [DataMember]
        public int LastPurchaseDate { get; set; }

        [DataMember]
        public int MemberTypeExpiryAfterYear { get; set; }

        [DataMember]
        public int AnniversaryDate { get; set; }

        [DataMember]
        public int AwardPointsOnSpecialDay { get; set; }

        [DataMember]
        public List<CriteriaDefinition> CriteriaDefinitionList { get; set; }
        #endregion New code for add on points , opeing balance[Rev#858]

        #region Focus Loyalty Links
        /// <summary>
        /// Get or Set the primary member id of the Primary Reference
        /// </summary>
        [DataMember]
        public int PrimaryMemberId { get; set; }

        /// <summary>
        /// A MemberRecord can hold another MemberRecord here. Without reference preservation,
        /// DataContractSerializer writes each nested record in full and throws on a cycle, such as
        /// a record whose PrimaryMemberRecord points back to itself.
        /// </summary>
        [DataMember]
        public MemberRecord PrimaryMemberRecord { get; set; }

        [DataMember]
        public int MemberPointsAccount { get; set; }
        #endregion

        [DataMember]
        public int DefaultMemberId { get; set; }

        [DataMember]
        public int TaxType { get; set; }
        
        [DataMember]
        public string ExemptedId { get; set; }

        /// <summary>
        /// Margin
        /// </summary> 
        [DataMember]
        public decimal ProfitonAveragePurchasePrice { get; set; }

        [DataMember]
        public bool OTPVerificationRequired { get; set; }

        /// <summary>
        /// PrepaidLedgerBalance and PrepaidWalletEnable are separate values, and nothing here ties
        /// the balance to the flag.
        /// </summary>
        [DataMember]
        public decimal PrepaidLedgerBalance { get; set; }

        [DataMember]
        public bool PrepaidWalletEnable { get; set; }

        [DataMember]
        public int CardNumberId { get; set; }

        /// <summary>
        /// CardExpiryDate is an int while MemberExpiry is a string, and each is set on its own.
        /// </summary>
        [DataMember]
        public int CardExpiryDate { get; set; }

        [DataMember]
        public string Referral { get; set; }

        #endregion
    }
}
