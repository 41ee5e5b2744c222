/*
 * Describes one alert entry with its ids, message, purpose, status byte and record id, and keeps
 * its times and snooze as strings. AlertTypes holds a list of these in Alerts. The setters do not
 * notify listeners, so callers invoke OnPropertyChanged after a change.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
	[Serializable]
	[DataContract]
	public class OnScreenAlerts : INotifyPropertyChanged
	{
		[DataMember]
		public int Index { get; set; }

		[DataMember]
		public int AlertId { get; set; }

		[DataMember]
		public int ModuleId { get; set; }

		[DataMember]
		public int ScreenId { get; set; }

		[DataMember]
		public object Params { get; set; }

		[DataMember]
		public string Message { get; set; }

		[DataMember]
		public string DateTime { get; set; }

		[DataMember]
		public string Snooze { get; set; }

		[DataMember]
		public AlertPurpose Purpose { get; set; }
        
		[DataMember]
		public byte Status { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Code { get; set; }

		[DataMember]
		public int RecordId { get; set; }

		[DataMember]
		public string CreatedDateTime { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged with the given name only when at least one handler is attached;
		/// with none attached, the call does nothing.
		/// </summary>
		public void OnPropertyChanged(string ProperyName)
		{
			if (PropertyChanged != null)
			{PropertyChanged(this, new PropertyChangedEventArgs(ProperyName));}
		}

		[DataMember]
		public int iYearId { get; set; }
	}
}
