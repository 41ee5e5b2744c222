/*
 * Holds one shortcut entry: an id, a hotkey name, a character, three captions, font and colour
 * settings, image bytes and an order-type value. Each of these is exposed through a [DataMember]
 * property, so it crosses DataContract serialization. The last four properties hold WPF objects
 * (ImageSource, FontFamily, Brush) and a loaded flag, and they have no [DataMember]. A
 * DataContract round trip therefore drops them, and they come back as null or false.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustShortcutsDisplay
    {
        /// <summary>
        /// Stores the value exposed as ShortcutId. The field name differs from the property name,
        /// and only that property reads or writes it.
        /// </summary>
        private int moduleFunctionId;

        private string hotkeyName;

        private string character;

        private string caption1;

        private string caption2;

        private string caption3;

        private string fontStyle;

        private string backgroundColor;

        private byte[] backgroundImage;

        /// <summary>
        /// Starts at -1 for objects built with new. DataContractSerializer does not run field
        /// initializers when it creates an instance, so a payload without DonotDisplayOrderType
        /// leaves this at 0, not -1.
        /// </summary>
        private int donotDisplayOrderType = -1;

        [DataMember]
        public int ShortcutId
        {
            get
            {
                return moduleFunctionId;
            }
            set
            {
                moduleFunctionId = value;
            }
        }

        [DataMember]
        public string HotKeyName
        {
            get
            {
                return hotkeyName;
            }
            set
            {
                hotkeyName = value;
            }
        }

        [DataMember]
        public string Character
        {
            get
            {
                return character;
            }
            set
            {
                character = value;
            }
        }

        [DataMember]
        public string Caption1
        {
            get
            {
                return caption1;
            }
            set
            {
                caption1 = value;
            }
        }

        [DataMember]
        public string Caption2
        {
            get
            {
                return caption2;
            }
            set
            {
                caption2 = value;
            }
        }

        [DataMember]
        public string Caption3
        {
            get
            {
                return caption3;
            }
            set
            {
                caption3 = value;
            }
        }

        [DataMember]
        public string FontStyle
        {
            get
            {
                return fontStyle;
            }
            set
            {
                fontStyle = value;
            }
        }

        /// <summary>
        /// ForeColor is only an int, while the background colour is held both as an int and as a
        /// string.
        /// </summary>
        [DataMember]
        public int ForeColor { get; set; }

        /// <summary>
        /// BackgroundColorVal (int) and BackgroundColor (string) are stored independently, and
        /// setting one does not update the other.
        /// </summary>
        [DataMember]
        public int BackgroundColorVal { get; set; }

        [DataMember]
        public string BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }

        [DataMember]
        public byte[] BackGroundImage
        {
            get
            {
                return backgroundImage;
            }
            set
            {
                backgroundImage = value;
            }
        }

        [DataMember]
        public int DonotDisplayOrderType
        {
            get { return donotDisplayOrderType; }
            set { donotDisplayOrderType = value; }
        }

        public ImageSource Image { get; set; }

        public bool ImageLoaded { get; set; }

        public FontFamily ButtonFontFamily { get; set; }

        public Brush ButtonBackground { get; set; }
    }
}
