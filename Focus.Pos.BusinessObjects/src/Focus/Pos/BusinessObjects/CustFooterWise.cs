/*
 * Holds fifteen numeric default values as one record that can be bound to a view and written by
 * either data contract or XML serialization. Each DefaultValueN property stores into its own
 * private double and then calls OnPropertyChanged with its own name, which raises PropertyChanged
 * so bound views refresh. Values start at 0.0 until set, and no setter checks or clamps what it
 * receives.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    [XmlRoot]
    [Serializable()]
    public class CustFooterWise : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing stores for DefaultValue1 through DefaultValue15, one per property; the number in
        /// each field name matches the property it backs.
        /// </summary>
        private double _iDefaultValue1;
        private double _iDefaultValue2;
        private double _iDefaultValue3;
        private double _iDefaultValue4;
        private double _iDefaultValue5;
        private double _iDefaultValue6;
        private double _iDefaultValue7;
        private double _iDefaultValue8;
        private double _iDefaultValue9;
        private double _iDefaultValue10;
        private double _iDefaultValue11;
        private double _iDefaultValue12;
        private double _iDefaultValue13;
        private double _iDefaultValue14;
        private double _iDefaultValue15;
        /// <summary>
        /// Raises PropertyChanged for the given name only when at least one handler is attached;
        /// with no subscribers the call does nothing beyond allocating the event arguments. Being
        /// protected virtual, a subclass can override it to intercept or add to every notification.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Subscribers receive the sender and the name string passed by each setter; bindings match
        /// that string against the property, so it has to stay identical to the property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Both DataMember and XmlElement are present because the class is written by two
        /// serializers; XmlElement fixes the element type as double for XmlSerializer.
        /// </summary>
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue1
        {
            get { return _iDefaultValue1; }
            // The event is raised on every assignment, even when the new value equals the old one,
            // so setting 5 on a field already holding 5 still notifies listeners.
            set { _iDefaultValue1 = value; OnPropertyChanged("DefaultValue1"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue2
        {
            get { return _iDefaultValue2; }
            set { _iDefaultValue2 = value; OnPropertyChanged("DefaultValue2"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue3
        {
            get { return _iDefaultValue3; }
            set { _iDefaultValue3 = value; OnPropertyChanged("DefaultValue3"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue4
        {
            get { return _iDefaultValue4; }
            set { _iDefaultValue4 = value; OnPropertyChanged("DefaultValue4"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue5
        {
            get { return _iDefaultValue5; }
            set { _iDefaultValue5 = value; OnPropertyChanged("DefaultValue5"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue6
        {
            get { return _iDefaultValue6; }
            set { _iDefaultValue6 = value; OnPropertyChanged("DefaultValue6"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue7
        {
            get { return _iDefaultValue7; }
            set { _iDefaultValue7 = value; OnPropertyChanged("DefaultValue7"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue8
        {
            get { return _iDefaultValue8; }
            set { _iDefaultValue8 = value; OnPropertyChanged("DefaultValue8"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue9
        {
            get { return _iDefaultValue9; }
            set { _iDefaultValue9 = value; OnPropertyChanged("DefaultValue9"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue10
        {
            get { return _iDefaultValue10; }
            set { _iDefaultValue10 = value; OnPropertyChanged("DefaultValue10"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue11
        {
            get { return _iDefaultValue11; }
            set { _iDefaultValue11 = value; OnPropertyChanged("DefaultValue11"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue12
        {
            get { return _iDefaultValue12; }
            set { _iDefaultValue12 = value; OnPropertyChanged("DefaultValue12"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue13
        {
            get { return _iDefaultValue13; }
            set { _iDefaultValue13 = value; OnPropertyChanged("DefaultValue13"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue14
        {
            get { return _iDefaultValue14; }
            set { _iDefaultValue14 = value; OnPropertyChanged("DefaultValue14"); }
        }
        [DataMember()]
        [XmlElement(Type = typeof(double))]
        public double DefaultValue15
        {
            get { return _iDefaultValue15; }
            // The name is a string literal, so renaming this property without updating it would
            // leave bindings on the new name without updates.
            set { _iDefaultValue15 = value; OnPropertyChanged("DefaultValue15"); }
        }
    }
}
