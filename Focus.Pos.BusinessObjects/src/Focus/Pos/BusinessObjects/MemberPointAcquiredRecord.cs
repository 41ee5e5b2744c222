/*
 * Extends MemberPointsAcquired with a selection flag, imported-flag and status text, an amount and
 * a sync-received value, all marked as data members. Only Selected raises PropertyChanged; the
 * other properties are plain auto-properties that notify nothing.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

#endregion Using Directives

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]    
    public class MemberPointAcquiredRecord : MemberPointsAcquired, System.ComponentModel.INotifyPropertyChanged
    {
        #region OnPropertyChanged

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var prop = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
            // Without subscribers the event is null, so the check stops a NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, prop);
        }

        #endregion OnPropertyChanged

        #region Public Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events
       
        #region Constructor
        public MemberPointAcquiredRecord() //Constructor
        {
            //Do nothing
        }
        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Backing field for Selected; the property, not this field, carries DataMember.
        /// </summary>
        private bool _Select;

        [DataMember]
        public string ImportedFlagString { get; set; }
        [DataMember]
        public bool Selected
        {
            get
            {
                return _Select;
            }
            set
            {
                _Select = value;
                // The name is a literal, so renaming Selected means updating this string or
                // listeners stop matching it.
                OnPropertyChanged("Selected");
            }
        }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string StatusString { get; set; }
        #endregion Public Properties
    }   
}
