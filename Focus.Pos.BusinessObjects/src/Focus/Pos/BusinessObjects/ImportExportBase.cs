/*
 * The request object that HomeDeliveryImportExport derives from. It carries raw XML payloads, a
 * filter array, a date range, source and destination location ids, master id data, scheme ids, a
 * file path and sync flags. There is no logic, and every member is a [DataMember] property, so a
 * fresh instance has null collections and strings, zero dates and ids, and false flags. Because
 * the class is a [DataContract], derived contracts serialize these members along with their own.
 */
using System;

using System.Collections.Generic;



using System.Xml.Serialization;

using System.Diagnostics;

using System.Runtime.Serialization;

using Focus.Common.DataStructs;


namespace Focus.Pos.BusinessObjects

{
	/// <summary>

	/// Summary description for ImportExportBase.

	/// </summary>

	[Serializable]

	[DataContract]

	public class ImportExportBase

	{

		/// <summary>
		/// XMLString and MastersXMLString are separate payloads; nothing here parses or validates
		/// either one.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _sXMLString;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private AdvanceFilterQuery[] _AdvanceFilterQueryArray;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private Int64 iStartDate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private Int64 iEndDate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int iSourceLocationId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private int iToLocationId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private string _sMastersXMLString;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private List<MasterIdCollection> _masterIdCollectionData;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

        private List<int> _SchemeIdsList;

		[DataMember]

		public string XMLString

		{

			get { return _sXMLString; }

			set { _sXMLString = value; }

		}

		[DataMember]

		public AdvanceFilterQuery[] AdvanceFilterQueryArray

		{

			get { return _AdvanceFilterQueryArray; }

			set { _AdvanceFilterQueryArray = value; }

		}

		/// <summary>
		/// StartDate and EndDate are plain Int64 values, with no check that StartDate is not after
		/// EndDate.
		/// </summary>
		[DataMember]

		public Int64 StartDate

		{

			get { return iStartDate; }

			set { iStartDate = value; }

		}

		[DataMember]

		public Int64 EndDate

		{

			get { return iEndDate; }

			set { iEndDate = value; }

		}

		[DataMember]

		public int SourceLocationId

		{

			get { return iSourceLocationId; }

			set { iSourceLocationId = value; }

		}

		[DataMember]

		public int ToLocationId

		{

			get { return iToLocationId; }

			set { iToLocationId = value; }

		}

		[DataMember]

		public string MastersXMLString

		{

			get { return _sMastersXMLString; }

			set { _sMastersXMLString = value; }

		}
        
        /// <summary>
        /// The element type is MasterIdCollection, spelled differently from the MasterIdsCollection
        /// class declared beside MasterIds.
        /// </summary>
        [DataMember]

        public List<MasterIdCollection> MasterIdCollectionData
		{

			get { return _masterIdCollectionData; }

			set { _masterIdCollectionData = value; }

		}

		[DataMember]

        public List<int> SchemeIdsList
        {

			get { return _SchemeIdsList; }

			set { _SchemeIdsList = value; }

		}

        [DataMember]

        public bool ForLocalCheck { get; set; }


        [DataMember]

        public bool IsServer { get; set; }

        [DataMember]
        public string ImportExportFilePath { get; set; }

        [DataMember]
        public SyncStatus SynchronizationStatus { get; set; }

        /// <summary>
        /// SyncReceivedDate and EditingLocation share names with HomeDelivery members, but on this
        /// request they are separate values from those on each listed record.
        /// </summary>
        [DataMember]
        public Int64 SyncReceivedDate { get; set; }

        [DataMember]
        public Int32 EditingLocation { get; set; }

        [DataMember]
        public bool LogHeaderQueryExport { get; set; }
    }
}
