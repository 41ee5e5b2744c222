using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class IdNamePair
    {
        public IdNamePair()
        {
        }

        public IdNamePair(int iD, string name)
        {
            ID = iD;
            Name = name;
        }

        public IdNamePair(int iD, string name, object tag)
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
