using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class IdNameTag
    {
        public IdNameTag()
        {
        }

        public IdNameTag(int iD, string name, object tag)
        {
            ID = iD;
            Name = name;
            Tag = tag;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public object Tag { get; set; }
    }
}
