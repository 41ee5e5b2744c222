using System.Collections.Generic;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// A master as the REST master creation (/Masters/CreateMaster) takes it (BLPreferences .2
        /// and .3 post one): its caption, name (no spaces), alias and the master's options, all as
        /// text ("False", "1", the menu "mnuMasters", the module "Core").
        /// </summary>
        public class Fields
        {
            public string Caption { get; set; }
            public string MasterName { get; set; }
            public string Alias { get; set; }
            public string SearchBy { get; set; }
            public string GroupMandatory { get; set; }
            public string iViewId { get; set; }
            public string GroupMenu { get; set; }
            public string Module { get; set; }
            public string AllowRevision { get; set; }
        }

        /// <summary>
        /// The REST master creation's body: the masters to create in data.
        /// </summary>
        public class Mastercreation
        {
            public List<Fields> data { get; set; }
        }
    }
}
