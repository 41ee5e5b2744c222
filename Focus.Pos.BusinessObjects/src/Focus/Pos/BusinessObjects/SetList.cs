/*
 * A plain holder pairing a set id, count and type with the SchemeSetsMain data; it has no
 * serialization attributes, and SetCount is stored rather than counted from SetData.
 */
namespace Focus.Pos.BusinessObjects
{
    public class SetList
    {
        private int setId;
        private int setCount;
        private SchemeSetsMain setData;

        public int SetId
        {
            get { return setId; }
            set { setId = value; }
        }

        public int SetCount
        {
            get { return setCount; }
            set { setCount = value; }
        }

        public int SetType
        {
            get; set;
        }

        public SchemeSetsMain SetData
        {
            get { return setData; }
            set { setData = value; }
        }
    }
}
