/*
 * Adds a list of HomeDelivery records to the request fields inherited from ImportExportBase; the
 * list is null until assigned.
 */
using System;

using System.Collections.Generic;



using System.Xml.Serialization;


using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
	/// <summary>

	/// Summary description for HomeDeliveryImportExport.

	/// </summary>

	[Serializable]
    [DataContract]

    public class HomeDeliveryImportExport : ImportExportBase

	{

        [DataMember]
        public List<HomeDelivery> HomeDeliveryList { get; set; }
    }

}
