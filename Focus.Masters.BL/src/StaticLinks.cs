using System;
using System.Xml.Serialization;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Linkcompanies
    /// </summary>
    public class Linkcompanies
    {
        /// <summary>
        /// LinkCompany[]
        /// </summary>
        [XmlElement("company")]
        public LinkCompany[] company { get; set; }
    }

    /// <summary>
    /// LinkCompany
    /// </summary>
    public class LinkCompany
    {
        /// <summary>
        /// CompanyCode
        /// </summary>
        public string CompanyCode { get; set; }

        /// <summary>
        /// Childlink[]
        /// </summary>
        public Childlink[] Links { get; set; }

        /// <summary>
        /// LinkCompany[]
        /// </summary>
        public LinkCompany[] companychild { get; set; }
      
        
    }

    /// <summary>
    /// Childlink
    /// </summary>
    public class Childlink
    {

        /// <summary>
        /// Base
        /// </summary>
        public int Base { get; set; }

         /// <summary>
        /// Link
        /// </summary>
        public int Link { get; set; }
        
        /// <summary>
        /// LinkName
        /// </summary>
        public string LinkName { get; set; }
        
        /// <summary>
        /// Value
        /// </summary>
        public int Value { get; set; }
        
        /// <summary>
        /// LinkField
        /// </summary>
        public int LinkField { get; set; }
        
        /// <summary>
        /// FilterFld
        /// </summary>
        public int FilterFld { get; set; }
        
        /// <summary>
        /// Flags
        /// </summary>
        public Flags Flags { get; set; }

        /// <summary>
        /// MoreFlags
        /// </summary>
        public MoreFlags MoreFlags { get; set; }
    }

    /// <summary>
    /// Flags
    /// </summary>
    public class Flags
    {
        /// <summary>
        /// AccountInHeader
        /// </summary>
        public int Account { get; set; }
        
        /// <summary>
        /// Product
        /// </summary>
        public int Product { get; set; }
        
        /// <summary>
        /// Tag1InHeader
        /// </summary>
        public int Tag1 { get; set; }
        
        /// <summary>
        /// Tag2InHeader
        /// </summary>
        public int Tag2 { get; set; }
        
        /// <summary>
        /// Tag3InHeader
        /// </summary>
        public int Tag3 { get; set; }
        
        /// <summary>
        /// Tag4InHeader
        /// </summary>
        public int Tag4 { get; set; }

        /// <summary>
        /// QtyCannotExceed
        /// </summary>
        public int QtyCantExceed { get; set; }

        /// <summary>
        /// AutoLoad
        /// </summary>
        public int AutoLoad { get; set; }

        /// <summary>
        /// BaseCannotBeEdited
        /// </summary>
        public int BaseCantBeEdited { get; set; }

        /// <summary>
        /// Tag5
        /// </summary>
        public int Tag5 { get; set; }

        /// <summary>
        /// Tag6
        /// </summary>
        public int Tag6 { get; set; }

        /// <summary>
        /// Tag7
        /// </summary>
        public int Tag7 { get; set; }

        /// <summary>
        /// Tag8
        /// </summary>
        public int Tag8 { get; set; }

        /// <summary>
        /// LoadFromTheBase
        /// </summary>
        public int LoadFromTheBase { get; set; }

        /// <summary>
        /// LoadOnly
        /// </summary>
        public int LoadOnly { get; set; }
    }

    /// <summary>
    /// More Flags
    /// </summary>
    public class MoreFlags
    {
        /// <summary>
        /// DefaultFor
        /// </summary>
        public int DefaultFor { get; set; }

        /// <summary>
        /// CloseLinkOnExpiry
        /// </summary>
        public int CloseLinkOnExpiry { get; set; }
        
        /// <summary>
        /// LinkOptional
        /// </summary>
        public int LinkOptional { get; set; }
        
        /// <summary>
        /// DonotclubLinkswithacommonBase
        /// </summary>
        public int DonotclubLinkswithacommonBase { get; set; }

        /// <summary>
        /// DoNotAllowSelectionIfLinkFieldsAreNotSelected
        /// </summary>
        public int DoNotAllowSelectionIfLinkFieldsAreNotSelected { get; set; }

        /// <summary>
        /// RecheckBeforeSavingIfTheLinklIsConsumedElseWhereOnTheNetwork
        /// </summary>
        public int RecheckBeforeSavingIfTheLinklIsConsumedElseWhereOnTheNetwork { get; set; }

        /// <summary>
        /// ConsolidateOnDocumentWhenDisplayingInSelection
        /// </summary>
        public int ConsolidateOnDocumentWhenDisplayingInSelection { get; set; }
        
        /// <summary>
        /// BaseCantBeDeleted
        /// </summary>
        public int BaseCantBeDeleted { get; set; }

        /// <summary>
        /// Limitthependinglinksinthepopupbasedondate
        /// </summary>
        public int Limitthependinglinksinthepopupbasedondate { get; set; }

        /// <summary>
        /// Rest
        /// </summary>
        public int Rest { get; set; }
    }

    /// <summary>
    /// The XmlElement attribute writes each AuthCompany as a repeated company element, with no
    /// wrapping array element.
    /// </summary>
    public class Authcompanies
    {
        /// <summary>
        /// AuthCompany[]
        /// </summary>
        [XmlElement("company")]
        public AuthCompany[] company { get; set; }
    }

    /// <summary>
    /// Authorization entries are written as repeated Authorization elements directly inside the
    /// company element.
    /// </summary>
    public class AuthCompany
    {
        /// <summary>
        /// CompanyCode
        /// </summary>
        public string CompanyCode { get; set; }

        /// <summary>
        /// MAuthorization[]
        /// </summary>
        [XmlElement("Authorization")]
        public MAuthorization[] Authorization { get; set; }
    }
}
