/*
 * Describes a scheme by SchemeID and SchemeName, with the screen it comes from and its products.
 * The products are held either as a ProductIds string or as a single ProductId, and the two forms
 * are stored independently, with no conversion between them.
 */
using System;




using System.Xml.Serialization;

using System.Diagnostics;

using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
    /// <summary>

    /// Summary description for ItemSchemes.

    /// </summary>

    [Serializable]

    [DataContract]

    public class ItemSchemes

    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private int _iSchemeID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private string _sSchemeName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private int _iFromScreen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private string _sProductIds;

        /// <summary>
        /// _iType has no DebuggerBrowsable attribute and Type has no [DataMember]. Type therefore
        /// shows in the debugger and survives binary serialization, but DataContractSerializer
        /// drops it.
        /// </summary>
        private short _iType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private int _productId;

        [DataMember]

        public int SchemeID

        {

            get { return _iSchemeID; }

            set { _iSchemeID = value; }

        }

        [DataMember]

        public string SchemeName
        {

            get { return _sSchemeName; }

            set { _sSchemeName = value; }

        }

        [DataMember]

        public int FromScreen

        {

            get { return _iFromScreen; }

            set { _iFromScreen = value; }

        }

        [DataMember]

        public string ProductIds
        {

            get { return _sProductIds; }

            set { _sProductIds = value; }

        }

        public short Type
        {

            get { return _iType; }

            set { _iType = value; }

        }
        [DataMember]

        public int ProductId

        {

            get { return _productId; }

            set { _productId = value; }

        }

    }

}
