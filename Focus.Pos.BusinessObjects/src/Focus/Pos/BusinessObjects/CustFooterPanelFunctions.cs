/*
 * Plain data record for one footer panel button within a template layout, carrying its
 * identifiers, label text, font style, background image bytes, colour values and a character.
 * Every property except ShortcutsList is a DataMember, so data contract serialization carries all
 * the others and leaves ShortcutsList out.
 */
using Focus.Infocus.DataStructs;
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    [Serializable()]
    [DataContract()]
    public class CustFooterPanelFunctions
    {
        private int iid;
        private int itemplateid;
        private int ilayoutid;
        private string slayoutname;
        private int ibuttonid;
        private string sbutton;
        private string sbuttonname;
        private string sfontstyle;
        /// <summary>
        /// Image bytes are stored and returned as the same array reference, so changing the array
        /// through either side changes the record.
        /// </summary>
        private byte[] bbackgroundimage;
        [DataMember]
        public int ID { get { return iid;} set { iid = value;} }
        [DataMember]
        public int TemplateID { get { return itemplateid; } set { itemplateid = value; } }
        [DataMember]
        public int LayoutID { get { return ilayoutid; } set { ilayoutid = value; } }
        [DataMember]
        public string LayoutName { get { return slayoutname; } set { slayoutname = value; } }
        [DataMember]
        public int ButtonID { get { return ibuttonid; } set { ibuttonid = value; } }
        [DataMember]
        public string Button { get { return sbutton; } set { sbutton = value; } }
        [DataMember]
        public string ButtonName { get { return sbuttonname; } set { sbuttonname = value; } }
        [DataMember]
        public string FontStyle { get { return sfontstyle; } set { sfontstyle = value; } }
        [DataMember]
        public byte[] BackGroundImage { get { return bbackgroundimage; } set { bbackgroundimage = value; } }
        [DataMember]
        public int BackgroundColorVal { get; set; }
        [DataMember]
        public string BackgroundColor { get; set; }
        [DataMember]
        public int ForeColor { get; set; }
        [DataMember]
        public string Character { get; set; }
        /// <summary>
        /// Not marked DataMember, so after a data contract round trip this is not filled on the
        /// receiving side, and anything that needs it has to set it again.
        /// </summary>
        public CustomLeftPanelDisplay ShortcutsList { get; set; }
    }
}
