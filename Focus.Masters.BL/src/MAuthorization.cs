/*
 * Describes an authorization setup shaped for XmlSerializer: MAuthorization holds a voucher type
 * and its AuthLevel entries. Each level carries condition and message text, a permission string,
 * an AuthFlags set, ordering bytes and one LoginIDs entry.
 */
using System;
using System.Xml.Serialization;

namespace Focus.Masters.BL 
{
    public class MAuthorization
    {
        public int VoucherType { get; set; }

        /// <summary>
        /// XmlElement on an array makes XmlSerializer write each level as a repeated AuthLevel
        /// element directly under the parent, with no wrapping array element.
        /// </summary>
        [XmlElement("AuthLevel")]
        public AuthLevel[] AuthLevel { get; set; }
    }

    public class AuthLevel
    {
        public string Condition { get; set; }
        public string PopupMsg { get; set; }
        
        public string Permission { get; set; }
        
        public AuthFlags Flags { get; set; }
        /// <summary>
        /// Priority, LevelNo and Stage are bytes, so each holds 0 to 255.
        /// </summary>
        public byte Priority { get; set; }
        public byte LevelNo { get; set; }
        public byte Stage { get; set; }

        public LoginIDs LoginIDs { get; set; }

    }

    public class LoginIDs
    {
        public string LoginName { get; set; }
        public byte Type { get; set; }
    }

    public class AuthFlags
    {
        /// <summary>
        /// Each flag is held as a byte rather than a bool.
        /// </summary>
        public byte Fa { get; set; }//Force Auth

        public byte Inventory { get; set; }

        public byte Links { get; set; }

        public byte Email { get; set; }

        public byte AutoAuth { get; set; }//Auto Approve
        public byte FullAuth { get; set; }//Finally Approve or Save

        public byte Alert { get; set; }

        public byte EmailBack { get; set; }//Email Send to Back Level

        public byte SMS { get; set; }

        public byte Links2 { get; set; }

        public byte EmailBackOnFinalApproval { get; set; }

        public byte Ref { get; set; }

        public int Unused { get; set; }
    }
}
