/*
 * Carries the second-screen display settings (display type, image as bytes and as a string, video
 * and screen saver paths, and a screen saver timer) as a plain data contract with no change
 * notification.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable, DataContract]
    public class SecondScreenCust
    {
        [DataMember]
        public SecondScreenDisplayType DisplayType { get; set; }
        [DataMember]
        public byte[] DisplayImage { get; set; }
        [DataMember]
        public string VideoPath { get; set; }
        [DataMember]
        public string ScreenSaverPath { get; set; }
        [DataMember]
        public int ScreenSaverTimer { get; set; }
        [DataMember]
        public string DisplayImageString { get; set; }
        #region Constructor
        public SecondScreenCust()
        {

        }
        #endregion
    }
}
