/*
 * Holds one group of on-screen alerts for a screen, tagged with module, screen, purpose and year,
 * and can be serialized either as a data contract or in binary form. The auto-properties never
 * raise PropertyChanged themselves, so code that changes a value must call OnPropertyChanged with
 * that property's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
	[Serializable]
	[DataContract]
	public class AlertTypes : INotifyPropertyChanged
	{
		[DataMember]
		public int ModuleId { get; set;}

    	[DataMember]
		public bool IsExpanded { get; set; }

		[DataMember]
		public AlertPurpose AlertPurpose { get; set; }

		[DataMember]
		public string sAlertPurpose { get; set; }

		[DataMember]
		public int ScreenId { get; set; }

		[DataMember]
		public string ScreenName { get; set; }

		[DataMember]
		public string ScreenResourceName { get; set; }

		[DataMember]
		public string NewCount { get; set; }

		[DataMember]
		public List<OnScreenAlerts> Alerts { get; set; }

		[DataMember]
		public string AlertPurposeText { get; set; }

		/// <summary>
		/// The field: target puts NonSerialized on the event's backing delegate field, so binary
		/// serialization skips the event's subscribers.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string ProperyName)
		{
			if (PropertyChanged != null)
			{PropertyChanged(this, new PropertyChangedEventArgs(ProperyName));}
		}

		[DataMember]
		public int iYearId { get; set; }
	}
}
