/*
 * Bundles one HoldRecallVoid header with its product lines and two lists of extra fields into one
 * data contract; none of the lists is initialized, so each stays null until assigned.
 */
using System;

using System.Collections.Generic;



using System.Xml.Serialization;

using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
	[Serializable]

	[DataContract]

	public class HoldRecallVoidColl

	{
        [DataMember]
        public List<CustLineWise> ProductList { get; set; }

        [DataMember]
        public HoldRecallVoid HoldRecallVoidRecord { get; set; }

        [DataMember]
        public List<CustBodyPanel> BodyExtraFields { get; set; }

        [DataMember]
        public List<DynamicLineWiseFields> FooterExtraFields { get; set; }
    }
}
