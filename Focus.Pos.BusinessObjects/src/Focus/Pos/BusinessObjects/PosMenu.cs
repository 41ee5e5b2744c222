/*
 * Serializable menu record with an int id, a name and a list of int action ids, each exposed
 * through a property that reads and writes a private field with no checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Pos Menu
    /// </summary>
    [Serializable]
    [DataContract]
    public class PosMenu
    {
        /// <summary>
        /// Not initialized here, so ActionIds is null until a caller or the deserializer assigns a
        /// list; check for null before adding to it.
        /// </summary>
        private List<int> _actionIds;
        private int _Id;
        private string _name;

        /// <summary>
        ///   Menu Id
        ///</summary>
        [DataMember]
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        /// <summary>
        /// Menu Name
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Action Ids
        /// </summary>
        [DataMember]
        public List<int> ActionIds
        {
            get { return _actionIds; }
            set { _actionIds = value; }
        }

    }
}
