using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FontClass
    {
        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public int FontStyle { get; set; }

        public int FontWeight { get; set; }

        public int Foreground { get; set; }

        public int Background { get; set; }

        public bool UnderLine { get; set; }

        public bool StrikeThrough { get; set; }

        public bool OverLine { get; set; }

        public bool BaseLine { get; set; }
    }
}
